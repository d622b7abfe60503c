/*
 * Keeps, for each CNC, a list of alarms made of a code, a description and an error/warning flag,
 * and shows the selected CNC's list in DataGridCnAlarms. Every list starts with copies of the
 * default alarms the constructor reads once from UsDefault.xml. Those leading rows cannot be
 * removed, while user rows after them can be added and removed. LoadData and _ImportData lay
 * stored alarm texts over the defaults by position and append any extra ones. GetCfg writes each
 * row as text tagged (En) or (Wn), where n is 500 plus the row position; because the tag comes
 * from the position both when written and when read, a saved list loads back row for row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml;
using System.IO;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Media;

namespace UsConfig
{
    public class UsCnAlarms
    {

        MainWindow MyWindow;

        internal List<CnAlarmMaster> MyData;
        /// <summary>
        /// Default alarms in file order; its length is the number of protected leading rows in
        /// every CNC list. It stays null when UsDefault.xml is missing, and methods that read it
        /// then throw.
        /// </summary>
        private List<CnParAlarm> _DefaultData;

        #region constructor
        public UsCnAlarms(MainWindow _MyWindow)
        {
            MyWindow = _MyWindow;
            // Defaults are loaded before any CNC list is built, because NewConfig, AddCnc,
            // LoadData and _ImportData all copy them.
            _LoadDefaultAlarms();
        }
        #endregion



        /// <summary>
        /// Cancels editing of the first column, so alarm codes set by this class cannot be typed
        /// over.
        /// </summary>
        private void DataGridCnAlarms_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (e.Column.DisplayIndex == 0)
                e.Cancel = true;
        }

        #region config methods
        internal void NewConfig()
        {
            //Create array  
            MyData = new List<CnAlarmMaster>();
            AddCnc();
        }

        /// <summary>
        /// Each new CNC gets its own copies of the default rows, so a flag or description edited on
        /// one CNC leaves the other CNCs and the defaults unchanged.
        /// </summary>
        internal void AddCnc()
        {
            MyData.Add(new CnAlarmMaster());
            MyData[MyData.Count - 1].CnParAlarm = new List<CnParAlarm>() { };

            for (int i = 0; i < _DefaultData.Count; i++)
            {
                CnParAlarm _item = new CnParAlarm();
                _item.CnAlarmCode = _DefaultData[i].CnAlarmCode;
                _item.CnAlarmDescription = _DefaultData[i].CnAlarmDescription;
                _item.CnIsWarning = _DefaultData[i].CnIsWarning;
                MyData[MyData.Count - 1].CnParAlarm.Add(_item);
            }
            RefreshList();
        }

        internal void RemoveAlarm()
        {
            if (MyWindow.DataGridCnAlarms.SelectedIndex == -1) return;

            // Rows below the default count are defaults and are only reported, not removed; e.g.
            // with 20 defaults, rows 0 to 19 stay and row 20 is the first removable one.
            if (MyWindow.DataGridCnAlarms.SelectedIndex < _DefaultData.Count) 
            {
                string str = StyleProp.Locale.Instance["@_CFG CAN NOT REMOVE THE PARAMETER"];
                string strTitle = StyleProp.Locale.Instance["@_WARNING"];                
                MessageBox.Show(str, strTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                string str = StyleProp.Locale.Instance["@_CFG REMOVE THE PARAMETER"];
                str += "\n" + MyData[MyWindow.CncSelect].CnParAlarm[MyWindow.DataGridCnAlarms.SelectedIndex].CnAlarmCode.ToString();
                string strTitle = StyleProp.Locale.Instance["@_WARNING"];
                MessageBoxResult result = MessageBox.Show(str, strTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.No) return;
                MyData[MyWindow.CncSelect].CnParAlarm.RemoveAt(MyWindow.DataGridCnAlarms.SelectedIndex);
                // Removal shifts later rows up, so the codes are reset to each row's position
                // before the grid is rebound.
                _RenumList();
                RefreshList();
            }          
        }

        /// <summary>
        /// Sets each code of the selected CNC's list to its row position, 0 to Count-1.
        /// </summary>
        void _RenumList()
        {
            for (int i = 0; i < MyData[MyWindow.CncSelect].CnParAlarm.Count; i++)
                MyData[MyWindow.CncSelect].CnParAlarm[i].CnAlarmCode = i;
        }

        /// <summary>
        /// The new alarm's code is the count before adding, which is also its row position, and it
        /// starts as an error rather than a warning.
        /// </summary>
        internal void AddAlarm()
        {
            CnParAlarm oElement = new CnParAlarm();
            oElement.CnAlarmDescription = ".....";
            oElement.CnAlarmCode = MyData[MyWindow.CncSelect].CnParAlarm.Count;
            oElement.CnIsWarning = false;
            MyData[MyWindow.CncSelect].CnParAlarm.Add(oElement);
            RefreshList();
            MyWindow.DataGridCnAlarms.SelectedIndex = MyData[MyWindow.CncSelect].CnParAlarm.Count - 1;
            MyWindow.DataGridCnAlarms.ScrollIntoView(MyData[MyWindow.CncSelect].CnParAlarm[MyWindow.DataGridCnAlarms.SelectedIndex]);

            
        }

        /// <summary>
        /// The check box Tag holds the row it belongs to (see CnParAlarm.Index), so the flag is
        /// written straight onto that row; a Tag that is not a CnParAlarm throws on the cast.
        /// </summary>
        internal void IsWarning(CheckBox _Check,bool _State)
        {
            CnParAlarm oAlarmTag = (CnParAlarm)_Check.Tag;
           

            oAlarmTag.CnIsWarning = _State;
        }

        #endregion

        #region load config

        /// <summary>
        /// The install folder comes from the registry value and falls back to the current directory
        /// when that value is missing; the defaults file is read from its Environment subfolder.
        /// </summary>
        private void _LoadDefaultAlarms()
        {
            string strPath = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Velrazo\ISONS\InstallPathUs", "ISONS",
                                       Environment.CurrentDirectory) ?? Environment.CurrentDirectory;

            strPath += "\\Environment\\UsDefault.xml";

            if (!File.Exists(strPath))
            {
                MyWindow._FileNotFound(strPath);
                return;
            }
            XmlDocument _UsDefault = new XmlDocument();
            _UsDefault.Load(strPath);

            // Each CncAlarm node yields the items MyWindow.GetLanguage returns for it; every item
            // needs Alarm and IsWarning attributes, and IsWarning must read true or false or
            // bool.Parse throws.
            XmlNode _Machine = _UsDefault.SelectSingleNode("/AxesMachineParameters");            
            XmlNodeList _Alarms = _Machine.SelectNodes("CncAlarm");
            _DefaultData = new List<CnParAlarm>();
            foreach (XmlNode _Alarm in _Alarms)
            { 
                XmlNodeList _Items = MyWindow.GetLanguage(_Alarm);

                for (int i = 0; i < _Items.Count; i++)
                {
                    CnParAlarm _item = new CnParAlarm();
                    string _AlarmString = _Items[i].Attributes.GetNamedItem("Alarm").Value.ToString();
                    string _IsWarning = _Items[i].Attributes.GetNamedItem("IsWarning").Value.ToString();
                    // The tag to strip is built from the item's position within its own CncAlarm
                    // node, e.g. the third item strips (E502); a tag with a different number stays
                    // in the description.
                    string _ToRemove = "(E" + (i + 500).ToString() + ")";
                    // Codes run across all nodes and start at 1, e.g. the first item gets 1 and
                    // the tenth gets 10.
                    _item.CnAlarmCode = _DefaultData.Count + 1; //i=0 is NONE do not include
                    _item.CnAlarmDescription = _AlarmString.Replace(_ToRemove, "").Trim();
                    _item.CnIsWarning = bool.Parse(_IsWarning);
                    _DefaultData.Add(_item);
                }  
            }
            
        }
        /// <summary>
        /// Rebinding is needed because List&lt;T&gt; sends no change notices; Items.Clear is only
        /// valid after ItemsSource is null.
        /// </summary>
        private void RefreshList()
        {
            MyWindow.DataGridCnAlarms.ItemsSource = null;
            MyWindow.DataGridCnAlarms.Items.Clear();
            MyWindow.DataGridCnAlarms.ItemsSource = MyData[MyWindow.CncSelect].CnParAlarm;   
        }            

       
        /// <summary>
        /// Same grid setup as the defines grid, with the first column locked through BeginningEdit
        /// and a grid font size of 12.
        /// </summary>
        internal void ShowData()
        {
            for (int c = 0; c < MyWindow.DataGridCnAlarms.Columns.Count; c++)
                MyWindow.DataGridCnAlarms.Columns[c].Header = StyleProp.Locale.Instance[MyWindow.DataGridCnAlarms.Columns[c].Header.ToString()];

            string y = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);
            MyWindow.DataGridCnAlarms.AutoGenerateColumns = false;
            MyWindow.DataGridCnAlarms.Background = Brushes.Transparent;
            MyWindow.DataGridCnAlarms.MinRowHeight = 35;

            MyWindow.DataGridCnAlarms.CanUserReorderColumns = false;
            MyWindow.DataGridCnAlarms.CanUserResizeColumns = false;
            MyWindow.DataGridCnAlarms.CanUserSortColumns = false;
            MyWindow.DataGridCnAlarms.CanUserAddRows = false;
            MyWindow.DataGridCnAlarms.HeadersVisibility = DataGridHeadersVisibility.Column;
            MyWindow.DataGridCnAlarms.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(DataGridCnAlarms_BeginningEdit);

            MyWindow.DataGridCnAlarms.ItemsSource = MyData[MyWindow.CncSelect].CnParAlarm;

            var CellStyle = MyWindow.MyPanelStyle[y]["UsDataGridCellStyle"];
            var HeaderTitle = MyWindow.MyPanelStyle[y]["UsGridViewHeaderStyle"];
            MyWindow.DataGridCnAlarms.CellStyle = (Style)CellStyle;
            MyWindow.DataGridCnAlarms.FontSize = 12;
            // The loop stops before the last column, so that column is not cast to
            // DataGridTextColumn and keeps its own font size.
            for (int i = 0; i < MyWindow.DataGridCnAlarms.Columns.Count - 1; i++)
            {
                DataGridTextColumn item = (DataGridTextColumn)MyWindow.DataGridCnAlarms.Columns[i];
                item.FontSize = 14;
            }
           
            MyWindow.DataGridCnAlarms.ColumnHeaderStyle = (Style)HeaderTitle;
        }
        #endregion
        #region import config methods

        /// <summary>
        /// First gives each CNC fresh copies of the defaults, then reads the
        /// UsConfiguration/UserCnc_n/CnAlarms/Alarm texts and lays them over those rows by
        /// position.
        /// </summary>
        internal void LoadData()
        {
            MyData = new List<CnAlarmMaster>();
            XmlNode _UsVariables = MyWindow._XmlUsCfg.SelectSingleNode("UsConfiguration");
            for (int cnc = 0; cnc < MyWindow.NumberOfCnc; cnc++)
            {
                MyData.Add(new CnAlarmMaster());
                MyData[cnc].CnParAlarm = new List<CnParAlarm>() { };
                for (int i = 0; i < _DefaultData.Count; i++)
                {
                    CnParAlarm _item = new CnParAlarm();
                    _item.CnAlarmCode = _DefaultData[i].CnAlarmCode;
                    _item.CnAlarmDescription = _DefaultData[i].CnAlarmDescription;
                    _item.CnIsWarning = _DefaultData[i].CnIsWarning;
                    MyData[cnc].CnParAlarm.Add(_item);
                }
            }

            int _Codigo = 0;
            for (int cnc = 0; cnc < MyWindow.NumberOfCnc; cnc++)
            {
                XmlNode _UserCnc = _UsVariables.SelectSingleNode("UserCnc_" + cnc.ToString());
                XmlNode _CnAlarms = _UserCnc.SelectSingleNode("CnAlarms");
                XmlNodeList _Items = _CnAlarms.SelectNodes("Alarm");
                //Start with 1 = NONE default
                _Codigo = 0;

                for (int i = 0; i < _Items.Count; i++)
                {
                    _Codigo++;                    
                    // plc is 500 plus the item's position, e.g. the first Alarm checks for (E500)
                    // or (W500), the same tag GetCfg writes for row 0.
                    int plc = _Codigo - 1 + 500;
                    string _ErrorCode = "(E" + (plc).ToString() + ")";
                    string _WarningCode = "(W" + (plc).ToString() + ")";
                    bool _IsWarning = false;
                    string _AlarmDescription = "";
                    // The second character decides the kind: 'E' means error and anything else a
                    // warning; text shorter than two characters throws.
                    if (_Items[i].InnerText[1] == 'E')
                        _AlarmDescription = _Items[i].InnerText.Replace(_ErrorCode, "").Trim();
                    else
                    {
                        _IsWarning = true;
                        _AlarmDescription = _Items[i].InnerText.Replace(_WarningCode, "").Trim();
                    }


                    // Inside the existing rows, the stored description and flag replace those at
                    // the same position, e.g. with 20 rows the fifth Alarm updates row 4.
                    if (_Codigo <= MyData[cnc].CnParAlarm.Count)
                    {
                        
                        if(_AlarmDescription == MyData[cnc].CnParAlarm[i].CnAlarmDescription)
                            MyData[cnc].CnParAlarm[i].CnIsWarning = _IsWarning;
                        else
                        {
                            MyData[cnc].CnParAlarm[i].CnAlarmDescription = _AlarmDescription;
                            MyData[cnc].CnParAlarm[i].CnIsWarning = _IsWarning;
                        }
                            
                    }
                    else
                    {
                        // Past the end, a row is appended whose code is the count before adding,
                        // e.g. the 21st Alarm after 20 rows gets code 20.
                        CnParAlarm item = new CnParAlarm();
                        if (_Items[i].InnerText[1] == 'E')
                            item.CnAlarmDescription = _Items[i].InnerText.Replace(_ErrorCode, "").Trim();
                        else
                        {
                            item.CnAlarmDescription = _Items[i].InnerText.Replace(_WarningCode, "").Trim();
                            _IsWarning = true;
                        }
                        item.CnAlarmCode = MyData[cnc].CnParAlarm.Count;
                        item.CnIsWarning = _IsWarning;
                        MyData[cnc].CnParAlarm.Add(item);
                    }                    
                }
            }
        }

        /// <summary>
        /// Same overlay as LoadData, but the texts come from _MyIsoNsCfg[n]._CnAlarms, and both the
        /// E and the W tag for the position are stripped before comparing.
        /// </summary>
        internal void _ImportData()
        {
            MyData = new List<CnAlarmMaster>();
            int _Codigo = 0;

            for (int cnc = 0; cnc < MyWindow.NumberOfCnc; cnc++)
            {
                MyData.Add(new CnAlarmMaster());
                MyData[cnc].CnParAlarm = new List<CnParAlarm>() { };
                for (int i = 0; i < _DefaultData.Count; i++)
                {
                    CnParAlarm _item = new CnParAlarm();
                    _item.CnAlarmCode = _DefaultData[i].CnAlarmCode;
                    _item.CnAlarmDescription = _DefaultData[i].CnAlarmDescription;
                    _item.CnIsWarning = _DefaultData[i].CnIsWarning;
                    MyData[cnc].CnParAlarm.Add(_item);
                }
            }
            _Codigo = 0;
            for (int cnc = 0; cnc < MyWindow.NumberOfCnc; cnc++)
            {
                _Codigo = 0;
                for (int i = 0; i < MyWindow._MyIsoNsCfg[cnc]._CnAlarms.Count; i++)
                {
                    _Codigo++;                    
                    int plc = _Codigo - 1 + 500;
                    string _ErrorCode = "(E" + (plc).ToString() + ")";
                    string _WarningCode = "(W" + (plc).ToString() + ")";                    
                    string _AlarmDescription = MyWindow._MyIsoNsCfg[cnc]._CnAlarms[i].Replace(_ErrorCode, "").Replace(_WarningCode, "").Trim();

                    if (_Codigo <= MyData[cnc].CnParAlarm.Count)
                    {                        
                        // The flag is set whatever the description, true for any second character
                        // other than 'E'.
                        MyData[cnc].CnParAlarm[i].CnIsWarning = MyWindow._MyIsoNsCfg[cnc]._CnAlarms[i][1] != 'E';
                        if (_AlarmDescription != MyData[cnc].CnParAlarm[i].CnAlarmDescription)
                            MyData[cnc].CnParAlarm[i].CnAlarmDescription = _AlarmDescription;                        
                    }
                    else
                    {
                        CnParAlarm item = new CnParAlarm();
                        bool _IsWarning = false;
                        if (MyWindow._MyIsoNsCfg[cnc]._CnAlarms[i][1] == 'E')
                            item.CnAlarmDescription = MyWindow._MyIsoNsCfg[cnc]._CnAlarms[i].Replace(_ErrorCode, "").Trim();
                        else
                        {
                            item.CnAlarmDescription = MyWindow._MyIsoNsCfg[cnc]._CnAlarms[i].Replace(_WarningCode, "").Trim();
                            _IsWarning = true;
                        }
                        item.CnAlarmCode = MyData[cnc].CnParAlarm.Count;
                        item.CnIsWarning = _IsWarning;
                        MyData[cnc].CnParAlarm.Add(item);
                    }
                }
            }
        }
        #endregion
        #region write config
        /// <summary>
        /// Appends one Alarm element per row to the existing CnAlarms child of _UserCnc, e.g. row 0
        /// as an error with text Door open becomes (E500) Door open. The tag comes from the row
        /// position, not CnAlarmCode, and the method returns true in every case.
        /// </summary>
        internal bool GetCfg(int _CnNumber, XmlNode _UserCnc)
        {
            XmlNode _CnAlarms = _UserCnc.SelectSingleNode("CnAlarms");

            for (int i = 0; i < MyData[_CnNumber].CnParAlarm.Count; i++)
            {
                XmlElement _Alarm = MyWindow._XmlUsCfg.CreateElement("Alarm");
                int plc = i + 500;
                if(!MyData[_CnNumber].CnParAlarm[i].CnIsWarning)
                    _Alarm.InnerText = "(E" + (plc).ToString() + ") " + MyData[_CnNumber].CnParAlarm[i].CnAlarmDescription;
                else
                    _Alarm.InnerText = "(W" + (plc).ToString() + ") " + MyData[_CnNumber].CnParAlarm[i].CnAlarmDescription;
                
                _CnAlarms.AppendChild(_Alarm);
            }
            return true;
        }
        #endregion
    }
    /// <summary>
    /// Holder for one CNC's alarm rows; the list starts null and is set by the code that creates
    /// the holder.
    /// </summary>
    public class CnAlarmMaster
    {
        public List<CnParAlarm> CnParAlarm { get; set; }


        public CnAlarmMaster() { }
    }
    public class CnParAlarm
    {
       
        /// <summary>
        /// Returns the row itself, so a binding can hand the whole row to a control, as IsWarning
        /// expects through the check box Tag.
        /// </summary>
        public CnParAlarm Index
        {
            get
            {
                return this;
            }
        }
        public int CnAlarmCode { get; set; }
        public string CnAlarmDescription { get; set; }
        public bool CnIsWarning { get; set; }
    }

    
}
