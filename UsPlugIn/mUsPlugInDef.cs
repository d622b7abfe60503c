/*
 * Holds one plug-in entry read from the configuration: display image and title, assembly path and
 * type name, startup and button flags, its created button and its toolbar slot.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace UsPlugIn
{
    public class UsPlugInDef
    {
        public string Image { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Path { get; set; }
        public string NameSpace { get; set; }
        public bool AutoRun { get; set; }
        public bool ButtonVisible { get; set; }
        public Button Button { get; set; }
        public Int32 AddToFav { get; set; }
    }
}
