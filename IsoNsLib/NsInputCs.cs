/*
 * Serves the LIB input commands on the current form: AddInput creates a named CombineInput, while
 * InputSetValue and InputProp change it, each UI change passing through MyGest.mContext.Send. A
 * value is literal or, with IsVar 1, read from the ISO variables of VarCpu[0]. An input name not
 * found makes the setters do nothing and return true; false marks a rejected value, a duplicate
 * name or an unknown property.
 */
using System.Windows.Forms;

namespace IsoNsLib
{
    // Input numerici (CombineInput: NumericUpDown + "Set") del form LIB
    public class NsInputCs
    {
        GestIsoNsLib MyGest;

        public NsInputCs(GestIsoNsLib MyG)
        {
            MyGest = MyG;
        }

        internal bool AddInput(string InputName)
        {
            // A duplicate name is refused before anything is created; CheckForm then makes sure a
            // form exists, and any exception while building the input returns false.
            if (MyGest.MyNsForm.IfInputExists(InputName) != null) return false;
            try
            {
                MyGest.MyNsForm.CheckForm();
                MyGest.mContext.Send(o => new CombineInput(MyGest.MyNsForm.MyNsForm, InputName, MyGest), null);
            }
            catch { return false; }
            return true;
        }

        // IsVar=1: PropValue e' l'indirizzo della variabile ISO che contiene il valore
        bool GetValue(int PropValue, int IsVar, out double Value)
        {
            // With PropValue 5: IsVar 1 gives VarIsoNs[5], any other IsVar gives 5.0. An address
            // outside the array returns false.
            double[] MyVar = MyGest.MyMaster.GetLink.MyCpu.VarCpu[0].VarIsoNs;
            Value = PropValue;
            if (IsVar != 1) return true;
            if (PropValue < 0 || PropValue >= MyVar.Length) return false;
            Value = MyVar[PropValue];
            return true;
        }

        internal bool InputSetValue(string InputName, int PropValue, int IsVar)
        {
            CombineInput MyInput = MyGest.MyNsForm.IfInputExists(InputName);
            // A missing input is not an error for the caller.
            if (MyInput == null) return true;
            double Val;
            if (!GetValue(PropValue, IsVar, out Val)) return false;
            MyGest.mContext.Send(o => MyInput.ISetValue = Val, null);
            return true;
        }

        internal bool InputProp(string InputName, string Prop, int PropValue, int IsVar)
        {
            CombineInput MyInput = MyGest.MyNsForm.IfInputExists(InputName);
            if (MyInput == null) return true;
            double Val;

            switch (Prop)
            {
                case "VISIBLE":
                    MyGest.mContext.Send(o => MyInput.IVisible = MyGest.ConvToBool(PropValue), null);
                    break;
                case "ENABLED":
                    MyGest.mContext.Send(o => MyInput.IEnabled = MyGest.ConvToBool(PropValue), null);
                    break;
                case "AUTOSET":
                    MyGest.mContext.Send(o => MyInput.IAutoSet = MyGest.ConvToBool(PropValue), null);
                    break;
                case "WIDTH":
                    PropValue = MyGest.LimValue(10, 10000, PropValue);
                    MyGest.mContext.Send(o => MyInput.IWidth = PropValue, null);
                    break;
                case "LEFT":
                    MyGest.mContext.Send(o => MyInput.ILeft = PropValue, null);
                    break;
                case "TOP":
                    MyGest.mContext.Send(o => MyInput.ITop = PropValue, null);
                    break;
                case "DIMFONT":
                    PropValue = MyGest.LimValue(6, 100, PropValue);
                    MyGest.mContext.Send(o => MyInput.IDimFont = PropValue, null);
                    break;
                case "NDECIMAL":
                    MyGest.mContext.Send(o => MyInput.INdecimal = PropValue, null);
                    break;
                case "ALIGN":
                    // Values 0, 1 and 2 give Left, Right and Center of HorizontalAlignment, after
                    // LimValue with bounds 0 and 2.
                    HorizontalAlignment Al = (HorizontalAlignment)MyGest.LimValue(0, 2, PropValue);
                    MyGest.mContext.Send(o => MyInput.ITextAlign = Al, null);
                    break;
                case "BACKCOLOR":
                    // A negative colour index is ignored; GetColor throwing on an index above 15
                    // is swallowed.
                    if (PropValue < 0) break;
                    try { MyGest.mContext.Send(o => MyInput.IBackColor = MyGest.MyNsColor.GetColor(PropValue), null); }
                    catch { }
                    break;
                case "FORECOLOR":
                    if (PropValue < 0) break;
                    try { MyGest.mContext.Send(o => MyInput.IForeColor = MyGest.MyNsColor.GetColor(PropValue), null); }
                    catch { }
                    break;
                case "DEST":
                    // DEST takes the address itself, not the variable's content, so it needs IsVar
                    // and an address inside VarIsoNs; 0 or less is stored as tag "@-1", while 12
                    // becomes "@12".
                    if (IsVar == 0) return false;
                    if (PropValue >= MyGest.MyMaster.GetLink.MyCpu.VarCpu[0].VarIsoNs.Length) return false;
                    string StrVal = PropValue <= 0 ? "@-1" : "@" + PropValue.ToString();
                    MyGest.mContext.Send(o => MyInput.ITag = StrVal, null);
                    break;
                case "MIN":
                    // MIN, MAX and INCREMENT accept either a literal or a variable's content
                    // through GetValue.
                    if (!GetValue(PropValue, IsVar, out Val)) return false;
                    MyGest.mContext.Send(o => MyInput.IMin = Val, null);
                    break;
                case "MAX":
                    if (!GetValue(PropValue, IsVar, out Val)) return false;
                    MyGest.mContext.Send(o => MyInput.IMax = Val, null);
                    break;
                case "INCREMENT":
                    if (!GetValue(PropValue, IsVar, out Val)) return false;
                    MyGest.mContext.Send(o => MyInput.IIncrement = Val, null);
                    break;
                default:
                    return false;
            }
            return true;
        }
    }
}
