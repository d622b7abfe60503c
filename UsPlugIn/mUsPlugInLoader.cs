/*
 * Reads plug-in definitions from the manager's UsPlugIn.cfg XML file into the manager's
 * MyListPlugIn, then creates a button for each entry that asks for one. The constructor does both
 * steps at once. Loading tries the UserCnc section for the host's current CNC index first, and
 * falls back to section 0 only when that section or its Set elements are missing. Each Set element
 * must pass CheckPlugIn before it is appended. A Set without a ToolBar attribute gets ToolBar="-1"
 * written into the document, and the file is saved after the pass.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml;

namespace UsPlugIn
{
    public class UsPlugInLoader
    {
        /// <summary>
        /// Class for Load, Check, Assign specified Plug In in the start up process of Plug In Manager
        /// See Also: UsPlugInManager
        /// See Also: UsPlugInDef
        /// </summary>
        
        private UsPlugInManager MyManager;

        /// <summary>
        /// LoadPlugIn must run before InstallPlugIn, because InstallPlugIn walks the list that
        /// loading fills. If the cfg file is absent, the list stays empty and no buttons are made.
        /// </summary>
        public UsPlugInLoader(UsPlugInManager _MyManager)
        {
            this.MyManager = _MyManager;
            this.LoadPlugIn();     // Load the Definition of Plug In
            this.InstallPlugIn();  // Install the Definition of Plug In
        }

        private void InstallPlugIn()
        {
            for (int i = 0; i < this.MyManager.MyListPlugIn.Count; i++)
            {
                if (this.MyManager.MyListPlugIn[i].ButtonVisible)
                {
                    // The button's Tag holds the list index i, which is also the entry's index in
                    // the manager's MyUsPlugIn array. For index 3 the Name becomes
                    // "UsPlugIn_Set_3".
                    this.MyManager.MyListPlugIn[i].Button = new System.Windows.Controls.Button();
                    this.MyManager.MyListPlugIn[i].Button.Tag = i;
                    this.MyManager.MyListPlugIn[i].Button.Margin = new Thickness(3, 3, 3, 3);
                    this.MyManager.MyListPlugIn[i].Button.BorderThickness = new Thickness(0);
                    this.MyManager.MyListPlugIn[i].Button.Cursor = System.Windows.Input.Cursors.Hand;
                    this.MyManager.MyListPlugIn[i].Button.Name = "UsPlugIn_Set_" + i.ToString();
                }
                else this.MyManager.MyListPlugIn[i].Button = null;
            }
        }
        /// <summary>
        /// An Enable value that bool.Parse rejects counts as disabled and returns false with no
        /// message; a missing file or a repeated name shows a message box and also returns false.
        /// While MyUsPlugIn is still null, PlugInExists matches any earlier entry by name alone, so
        /// the first Set with a given name is kept.
        /// </summary>
        private bool CheckPlugIn(string _Name, string _Path, string _IsEnabled)
        {
            Int32 MyIndex;
            try
            {
                Boolean MyEnable = bool.Parse(_IsEnabled);
                if (MyEnable == false) return false;
            }
            catch { return false; }
            if (!File.Exists(_Path))
            {
                MessageBox.Show("UsPlugInLoader: File not exists [" + _Path, "ERROR !!!!");
                return false;
            }
            else
                if (this.MyManager.PlugInExists(_Name, out MyIndex))
                {
                    MessageBox.Show("UsPlugInLoader: Plug In Name Duplicate [" + _Name, "ERROR !!!!");
                    return false;
                }
                else return true;
        }
        /// <summary>
        /// Returns false only when the UserCnc_&lt;index&gt; element or its Set children are
        /// missing; for index 2 it reads /UsPlugIn/UserCnc_2/Set. It returns true even if no Set
        /// passes the checks, so the fallback to section 0 happens only for a missing section.
        /// </summary>
        private bool _LoadSection(string _PathCfg, int _Index)
        {
            Boolean MyReturn = false;
            XmlDocument myDoc = new XmlDocument();
            myDoc.Load(_PathCfg);
            XmlNode MyNode = myDoc.SelectSingleNode("/UsPlugIn"); //Seleziona la sezione
            XmlNodeList MyNodeList = MyNode.SelectNodes("UserCnc_" + _Index.ToString());
            if (MyNodeList.Count == 0) return false;
            else
            {
                XmlNodeList MyNodeListSet = MyNodeList[0].SelectNodes("Set");
                if (MyNodeListSet.Count == 0) return false;
                else
                {
                    try
                    {
                        for (int i = 0; i < MyNodeListSet.Count; i++)
                        {
                            // Name, Path, NameSpace, Autorun, Button and Enable are required. If
                            // one is missing, or a bool or int parse fails, the outer catch
                            // replaces the error with a generic exception and ends the load.
                            // Entries appended before that point stay in the list.
                            String MyName = MyNodeListSet[i].Attributes.GetNamedItem("Name").Value.ToString();
                            String MyImage, MyPath, MyNameSpace, MyAutorun, MyButton, MyEnable, MyTitle, MyToolBar;
                            // Image and Title are handled together: if either one is missing, both
                            // become empty.
                            try
                            {
                                MyImage = MyNodeListSet[i].Attributes.GetNamedItem("Image").Value.ToString();
                                MyTitle = MyNodeListSet[i].Attributes.GetNamedItem("Title").Value.ToString();
                            }
                            catch
                            {
                                MyImage = "";
                                MyTitle = "";
                            }
                            MyPath = MyNodeListSet[i].Attributes.GetNamedItem("Path").Value.ToString();
                            MyNameSpace = MyNodeListSet[i].Attributes.GetNamedItem("NameSpace").Value.ToString();
                            MyAutorun = MyNodeListSet[i].Attributes.GetNamedItem("Autorun").Value.ToString();
                            MyButton = MyNodeListSet[i].Attributes.GetNamedItem("Button").Value.ToString();
                            MyEnable = MyNodeListSet[i].Attributes.GetNamedItem("Enable").Value.ToString();
                            // ToolBar is optional. -1 means the button goes into the form's grid
                            // instead of a toolbar slot. The default is also written into the
                            // in-memory document, and MyReturn marks it for one save after the
                            // loop.
                            try
                            {
                                MyToolBar = MyNodeListSet[i].Attributes.GetNamedItem("ToolBar").Value.ToString();
                            }
                            catch
                            {
                                MyToolBar = "-1";
                                XmlElement myXmlElement = (XmlElement)MyNodeListSet[i];
                                myXmlElement.SetAttribute("ToolBar", "-1");
                                MyReturn = true;
                            }
                            if (CheckPlugIn(MyName, MyPath, MyEnable))
                            {
                                this.MyManager.MyListPlugIn.Add(new UsPlugInDef());
                                this.MyManager.MyListPlugIn[this.MyManager.MyListPlugIn.Count - 1].Name = MyName;
                                this.MyManager.MyListPlugIn[this.MyManager.MyListPlugIn.Count - 1].Image = MyImage;
                                this.MyManager.MyListPlugIn[this.MyManager.MyListPlugIn.Count - 1].Title = MyTitle;
                                this.MyManager.MyListPlugIn[this.MyManager.MyListPlugIn.Count - 1].Path = MyPath;
                                this.MyManager.MyListPlugIn[this.MyManager.MyListPlugIn.Count - 1].NameSpace = MyNameSpace;
                                this.MyManager.MyListPlugIn[this.MyManager.MyListPlugIn.Count - 1].AutoRun = bool.Parse(MyAutorun);
                                this.MyManager.MyListPlugIn[this.MyManager.MyListPlugIn.Count - 1].ButtonVisible = bool.Parse(MyButton);
                                this.MyManager.MyListPlugIn[this.MyManager.MyListPlugIn.Count - 1].AddToFav = int.Parse(MyToolBar);
                            }
                        }
                    }
                    catch
                    {
                        throw new System.Exception("UsPlugInLoader: Generic Error in UsPlugIn.cfg");
                    }
                    // The save runs only after a loop that did not throw, and it writes back to
                    // the same path.
                    if (MyReturn) myDoc.Save(_PathCfg);
                    return true;
                }
            }

        }
        private void LoadPlugIn()
        {
            // The file lives in the host's IsoUs folder; if it does not exist, nothing is loaded.
            string PathCfg = this.MyManager.MyIsoUs.GetPathIsoUs + @"\UsPlugIn.cfg";
            if (!File.Exists(PathCfg)) return;
            if (!_LoadSection(PathCfg, this.MyManager.MyIsoUs.GetIndexCnC))
            {
                // Section 0 acts as the default when the current CNC index has no section.
                _LoadSection(PathCfg, 0);       //Se non ce il config uso il "Default"
            }
        }
    }
}
