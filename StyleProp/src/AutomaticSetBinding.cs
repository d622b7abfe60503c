/*
 * Pairs an object with the name of the binding to load for it, both fixed by the constructor and
 * only read back afterwards.
 */
using System;

namespace StyleProp
{
                    /// <summary>
                    /// Permette di contenere in una lista, tutti gli oggetti e le rispettive Binding da caricare
                    /// </summary>
                    public class AutomaticSetBinding
                    {
                        private Object m_ObjType;
                        private String m_BindingName;
                        public AutomaticSetBinding(Object Obj, String BindName)
                        {
                            m_ObjType = Obj;
                            m_BindingName = BindName;
                        }
                        /// <summary>
                        /// Returns the object exactly as it was given, typed as Object, so callers
                        /// cast it to the element type they need.
                        /// </summary>
                        public Object GetObjType
                        {
                            get { return m_ObjType; }
                        }
                        public String BindingName
                        {
                            get { return m_BindingName; }
                        }
                    }
}
