/*
 * Holds plug-in descriptions: UsPlugInList owns a public list of UsDefPlugIn entries, each a set
 * of plain settable properties with no checks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace UsPluginInstall 
{
   public class UsPlugInList 
    {
       public List<UsDefPlugIn> PlugIn = new List<UsDefPlugIn>();
       public  UsPlugInList()
       {

       }
    }
    public class UsDefPlugIn
    {
        /// <summary>
        /// Starts at -1 until a caller assigns a value; the setter stores any value unchanged.
        /// </summary>
        private int _ToolBar;
        public UsDefPlugIn()
        {
            _ToolBar = -1;

        }

        public string Name { get; set; }
        public string Document { get; set; }
        public string Version { get; set; }
        public string Image { get; set; }
        public string Title { get; set; }
        public string RealTitle { get; set; }
        public string Path { get; set; }
        public string NameSpace { get; set; }
        public string SetupFile { get; set;}
        /// <summary>
        /// A WPF Image control, separate from the Image string property.
        /// </summary>
        public  Image Picture { get; set; }
        public bool Autorun { get; set; }
        public bool Button { get; set; }
        public bool Enable { get; set; }
        public int ToolBar
        {
            get
            {
                return _ToolBar;
            }
            set
            {
                _ToolBar = value;
            }
        }
    }
}
