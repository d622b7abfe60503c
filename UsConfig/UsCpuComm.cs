/*
 * Keeps one CpuData record of link and controller settings per CNC and moves it between that list
 * and the window's communication controls. ShowData first writes the controls back into the entry
 * shown last (_LastCncSelect), then fills them from the entry at MyWindow.CncSelect, so switching
 * CNC keeps the edits made on screen. The list is rebuilt by NewConfig, LoadData (saved XML
 * attributes) or _ImportData (imported parameter lines), each resetting _LastCncSelect to -1 so no
 * old index is saved into. GetCfg writes one entry back as XML attributes under the same names
 * LoadData reads, and the radio and CPU type events keep the Ethernet and RS232 groups enabled to
 * match.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using System.Windows.Controls;
using StyleProp;

using System.Xml;

namespace UsConfig
{
    public class UsCpuComm
    {
        private MainWindow MyWindow;
        /// <summary>
        /// One entry per CNC, indexed like MyWindow.CncSelect; replaced as a whole by NewConfig,
        /// LoadData and _ImportData.
        /// </summary>
        internal List<CpuData> MyData;
        /// <summary>
        /// Index of the entry whose values are currently on screen, or -1 when nothing has been
        /// shown since the list was rebuilt or an entry removed; SaveData writes only to this
        /// index.
        /// </summary>
        int _LastCncSelect;
        /// <summary>
        /// True from construction until ShowType consumes it, so the first CPU type selection
        /// change is ignored.
        /// </summary>
        private bool _FirstTime;
        //
        public UsCpuComm(MainWindow _MyWindow)
        {
            _FirstTime = true;
            MyWindow = _MyWindow;
            _LastCncSelect = -1;
            InitComboCom();
            MyWindow.RadioEthernet.Checked += new RoutedEventHandler(RadioEthernet_Checked);
            MyWindow.RadioEthernet.Unchecked += new RoutedEventHandler(RadioEthernet_Unchecked);
            MyWindow.RadioRs232.Checked += new RoutedEventHandler(RadioRs232_Checked);
            MyWindow.RadioRs232.Unchecked += new RoutedEventHandler(RadioRs232_Unchecked);
            MyWindow.ComboCpuType.SelectionChanged += new SelectionChangedEventHandler(ComboCpuType_SelectionChanged);
        }
        #region events_gestion
        //-------------------------------------------------------
        void ComboCpuType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change of the CPU type combo resets link, process and fixed address fields to that
            // type's defaults, except for the first change after construction.
            ShowType();
        }
        //-------------------------------------------------------
        void RadioRs232_Unchecked(object sender, RoutedEventArgs e)
        {
            MyWindow.GroupRs232.IsEnabled = false;
        }
        //-------------------------------------------------------
        void RadioRs232_Checked(object sender, RoutedEventArgs e)
        {
            // Selecting RS232 enables its group and disables the Ethernet group; the Unchecked
            // handler of the other radio only disables, so the pair of handlers keeps exactly one
            // group enabled.
            MyWindow.GroupRs232.IsEnabled = true;
            MyWindow.GroupEthernet.IsEnabled = false;
        }
        //-------------------------------------------------------
        void RadioEthernet_Unchecked(object sender, RoutedEventArgs e)
        {
            MyWindow.GroupEthernet.IsEnabled = false;
        }
        //-------------------------------------------------------
        void RadioEthernet_Checked(object sender, RoutedEventArgs e)
        {
            // Mirror of the RS232 handler: Ethernet group on, RS232 group off.
            MyWindow.GroupEthernet.IsEnabled = true;
            MyWindow.GroupRs232.IsEnabled = false;
        }
        #endregion
        //-------------------------------------------------------
        void InitComboCom()
        {
            // Port choices 1 to 255 as text; SaveData stores whatever text is selected.
            for (int i = 1; i < 256; i++) MyWindow.ComboCom.Items.Add(i.ToString());
            //
            MyWindow.ComboBaud.Items.Add("4800");
            MyWindow.ComboBaud.Items.Add("9600");
            MyWindow.ComboBaud.Items.Add("19200");
            MyWindow.ComboBaud.Items.Add("38400");
            MyWindow.ComboBaud.Items.Add("57600");
            MyWindow.ComboBaud.Items.Add("115200");
            //
            MyWindow.ComboTimeScanner.Items.Add("10");
            MyWindow.ComboTimeScanner.Items.Add("50");
            MyWindow.ComboTimeScanner.Items.Add("100");
            MyWindow.ComboTimeScanner.Items.Add("150");
            MyWindow.ComboTimeScanner.Items.Add("200");
            MyWindow.ComboTimeScanner.Items.Add("250");
            MyWindow.ComboTimeScanner.Items.Add("300");
            MyWindow.ComboTimeScanner.Items.Add("400");
            MyWindow.ComboTimeScanner.Items.Add("500");
            MyWindow.ComboTimeScanner.Items.Add("600");
            MyWindow.ComboTimeScanner.Items.Add("700");
            MyWindow.ComboTimeScanner.Items.Add("800");
            MyWindow.ComboTimeScanner.Items.Add("900");
            MyWindow.ComboTimeScanner.Items.Add("1000");
            //
            for (int i = 0; i < MyWindow.MyCncTypes.Count; i++) MyWindow.ComboCpuType.Items.Add(MyWindow.MyCncTypes[i].Name);
            // CPU type names are listed in MyCncTypes order so GetFixedByCpuName can find them by
            // the same text; process choices are 0 to 7 and are saved as SegmentFixed.
            for (int i2 = 0; i2 < 8; i2++) MyWindow.ComboProcess.Items.Add(i2.ToString());
        }
        //-------------------------------------------------------
        private void SaveData(int _CncNumber)
        {
            // Nothing is saved before any entry has been shown, or right after the list was
            // rebuilt or shrunk. The values go to _LastCncSelect, the entry the controls were
            // filled from, not to the index passed in.
            if (_CncNumber == -1 || _LastCncSelect == -1) return;
            MyData[_LastCncSelect].CncType  = MyWindow.ComboCpuType.Text;
            MyData[_LastCncSelect].ComRs232 = MyWindow.ComboCom.Text;
            MyData[_LastCncSelect].Buad = MyWindow.ComboBaud.Text;
            //
            if (MyWindow.RadioEthernet.IsChecked == true)
            {
                // The link type code is ETHFAST when Ethernet is chosen with the fast box ticked,
                // ETH when Ethernet without it, and RS232 for anything else.
                if (MyWindow.CheckFastEthernet.IsChecked == true) MyData[_LastCncSelect].ComType = "ETHFAST"; else MyData[_LastCncSelect].ComType = "ETH";
            }
            else
                MyData[_LastCncSelect].ComType = "RS232";
           

            MyData[_LastCncSelect].IpAddr = MyWindow.TextIp4.Text + "." + MyWindow.TextIp3.Text + "." + MyWindow.TextIp2.Text + "." + MyWindow.TextIp1.Text; 
            MyData[_LastCncSelect].Port = MyWindow.TextPort.Text;
            MyData[_LastCncSelect].SegmentFixed = MyWindow.ComboProcess.Text;
            MyData[_LastCncSelect].TimeOutEth = MyWindow.TextTimeoutEth.Text;
            MyData[_LastCncSelect].TimeOutRs232 = MyWindow.TextTimeoutRs232.Text;
            MyData[_LastCncSelect].TimerScanner = MyWindow.ComboTimeScanner.Text;
            MyData[_LastCncSelect].AddressFixed = MyWindow.TextFixed.Text;
        }
        //-------------------------------------------------------
        private CncType GetFixedByCpuName(string _CncType)
        {
            // Exact, case-sensitive name match over MyCncTypes; an unknown name falls back to the
            // first type, so MyCncTypes must not be empty.
            for (int i = 0; i < MyWindow.MyCncTypes.Count; i++)
            {
                if (_CncType == MyWindow.MyCncTypes[i].Name) return MyWindow.MyCncTypes[i];
            }
            return MyWindow.MyCncTypes[0];
        }
        //-------------------------------------------------------
        private void SetTypeCom(CncType _Cnc, string _Type)
        {
            // Ethernet group and radio are enabled only for types that support Ethernet.
            MyWindow.GroupEthernet.IsEnabled = _Cnc.UseEthernet;
            MyWindow.RadioEthernet.IsEnabled = _Cnc.UseEthernet;
            //
            MyWindow.CheckFastEthernet.IsChecked = false;
            MyWindow.RadioEthernet.IsChecked = false;
            MyWindow.RadioRs232.IsChecked = false;

            // The choice comes from the stored ComType of the selected entry.
            switch(MyData[MyWindow.CncSelect].ComType)
            {
                case "ETHFAST":
                    MyWindow.CheckFastEthernet.IsChecked = true;
                    MyWindow.RadioEthernet.IsChecked = true;
                    break;
                case "ETH":
                    MyWindow.RadioEthernet.IsChecked = true;
                    break;
                case "RS232":
                    MyWindow.RadioRs232.IsChecked = true;
                    break;
            }
            return;
        }
        //-------------------------------------------------------
        internal void ShowData()
        {
            // Saving happens before _LastCncSelect moves, so the edits land in the entry they were
            // made for.
            SaveData(_LastCncSelect);
            _LastCncSelect = MyWindow.CncSelect;

            MyWindow.RadioEthernet.IsEnabled = true;
            // IpAddr has four non-empty dot-separated parts whenever it went through its setter,
            // so indexes 0 to 3 exist; the first part goes to TextIp4.
            string[] _Ip4 = MyData[MyWindow.CncSelect].IpAddr.Split('.');
            MyWindow.TextIp1.Text = _Ip4[3];
            MyWindow.TextIp2.Text = _Ip4[2];
            MyWindow.TextIp3.Text = _Ip4[1];
            MyWindow.TextIp4.Text = _Ip4[0];
            //
            MyWindow.TextPort.Text = MyData[MyWindow.CncSelect].Port;
            MyWindow.TextTimeoutEth.Text = MyData[MyWindow.CncSelect].TimeOutEth;
            //
            MyWindow.ComboCom.Text = MyData[MyWindow.CncSelect].ComRs232;
            MyWindow.ComboBaud.Text = MyData[MyWindow.CncSelect].Buad;
            MyWindow.TextTimeoutRs232.Text = MyData[MyWindow.CncSelect].TimeOutRs232;
            //
            MyWindow.ComboTimeScanner.Text = MyData[MyWindow.CncSelect].TimerScanner;
            // Setting the CPU type can raise a selection change and so ShowType; SetTypeCom,
            // TextFixed and ComboProcess.Text are applied after it, so the stored values rather
            // than the type defaults end up on screen.
            MyWindow.ComboCpuType.Text = MyData[MyWindow.CncSelect].CncType;
            MyWindow.TextFixed.Text = MyData[MyWindow.CncSelect].AddressFixed;

            // The stored CPU type's capabilities decide which controls are enabled; an unknown
            // name uses the first type.
            CncType _CncFisso = GetFixedByCpuName(MyData[MyWindow.CncSelect].CncType);
            SetTypeCom(_CncFisso, MyData[MyWindow.CncSelect].ComType);

            // The process choice is enabled only for types that support more than one process.
            MyWindow.ComboProcess.IsEnabled = _CncFisso.UseMultiProcess;
            MyWindow.RadioEthernet.IsEnabled = _CncFisso.UseEthernet;

            int _iFixed;
            int.TryParse(MyData[MyWindow.CncSelect].AddressFixed, out _iFixed);
            MyWindow.ComboProcess.Text = MyData[MyWindow.CncSelect].SegmentFixed;
        }
        //-------------------------------------------------------
        private void ShowType()
        {
            // Every later change with a selection overwrites the link choice, process and fixed
            // address with the new type's defaults.
            if (_FirstTime) { _FirstTime = false; return; }
            if (MyWindow.ComboCpuType.SelectedIndex < 0) return;
            // The name is read from the item list at SelectedIndex rather than from Text, which
            // may not yet show the new selection while SelectionChanged runs.
            string _CpuName = MyWindow.ComboCpuType.Items[MyWindow.ComboCpuType.SelectedIndex].ToString();
            CncType _MyType = GetFixedByCpuName(_CpuName);
            MyWindow.GroupEthernet.IsEnabled = _MyType.UseEthernet;
            MyWindow.RadioEthernet.IsEnabled = _MyType.UseEthernet;
            // Ethernet is preselected when the type supports it, otherwise RS232; the radio
            // handlers then set the group states.
            if (_MyType.UseEthernet)
                MyWindow.RadioEthernet.IsChecked = true;
            else
                MyWindow.RadioRs232.IsChecked = true;
            //
            MyWindow.ComboProcess.IsEnabled = _MyType.UseMultiProcess;
            // Process goes back to 0 and the fixed address to the type's default value.
            MyWindow.ComboProcess.Text = "0";
            MyWindow.TextFixed.Text = _MyType.AddressFixed.ToString();
        }
        //-------------------------------------------------------
        internal void RemoveCnc(int _CncNumber)
        {
            // Entries after the removed one shift down, so the on-screen values must not be saved
            // by index on the next ShowData; -1 skips that save.
            _LastCncSelect = -1;
            MyData.RemoveAt(_CncNumber);
        }
        //-------------------------------------------------------
        internal void NewConfig()
        {
            _LastCncSelect = -1;
            // A new configuration starts with a single CNC using the defaults from AddCnc.
            MyData = new List<CpuData>();
            AddCnc();
        }
        //-------------------------------------------------------
        internal void AddCnc()
        {
            // The name, fixed address and Ethernet or RS232 choice come from the first CPU type;
            // the remaining values are fixed defaults, the same ones the CpuData setters use for
            // empty text.
            CpuData _MyData = new CpuData();
            _MyData.AddressFixed = MyWindow.MyCncTypes[0].AddressFixed.ToString();
            _MyData.ComRs232 = "1";
            _MyData.Buad = "115200";
            //
            if (MyWindow.MyCncTypes[0].UseEthernet)
                _MyData.ComType = "ETH";
            else
                _MyData.ComType = "RS232";
             
            _MyData.IpAddr = "10.0.0.80";
            _MyData.Port = "6000";
            _MyData.SegmentFixed = "0";
            _MyData.TimeOutEth = "5000";
            _MyData.TimeOutRs232 = "1000";
            _MyData.TimerScanner = "300";
            _MyData.CncType = MyWindow.MyCncTypes[0].Name;
            MyData.Add(_MyData);
        }
        //-------------------------------------------------------
        internal void LoadData()
        {
            _LastCncSelect = -1;
            MyData = new List<CpuData>();
            // One entry per CNC index 0 to NumberOfCnc-1, read with the section and key names
            // GetCfg writes; empty values fall back to the CpuData setter defaults.
            for (int i = 0; i < MyWindow.NumberOfCnc; i++)
            {
                CpuData _MyData = new CpuData();
                _MyData.ComType = MyWindow.GetUsParGeneral("LinkData", "LinkType", i);
                _MyData.IpAddr  = MyWindow.GetUsParGeneral("LinkData", "IpAddr", i);
                _MyData.Port = MyWindow.GetUsParGeneral("LinkData", "Port", i);
                _MyData.TimeOutEth = MyWindow.GetUsParGeneral("LinkData", "TimeOutEth", i);
                _MyData.ComRs232 = MyWindow.GetUsParGeneral("LinkData", "ComRs232", i);
                _MyData.Buad = MyWindow.GetUsParGeneral("LinkData", "Baud", i);
                _MyData.TimeOutRs232 = MyWindow.GetUsParGeneral("LinkData", "TimeOutRs232", i);
                _MyData.TimerScanner = MyWindow.GetUsParGeneral("CncData", "TimerScanner", i);
                _MyData.SegmentFixed = MyWindow.GetUsParGeneral("CncData", "SegmentFixed", i);
                _MyData.AddressFixed = MyWindow.GetUsParGeneral("CncData", "AddressFixed", i);
                _MyData.CncType = MyWindow.GetUsParGeneral("CncData", "CncType", i);
                //
                MyData.Add(_MyData);
            }
        }
        //-------------------------------------------------------
        internal void _ImportData()
        {
            _LastCncSelect = -1;
            MyData = new List<CpuData>();
            for (int i = 0; i < MyWindow.NumberOfCnc; i++)
            {
                CpuData _MyData = new CpuData();
                // Each parameter is looked up by keyword and its value taken from index 1 of the
                // split result.
                string[] _Split = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "COMTYPE");
                _MyData.ComType = _Split[1];
                _Split = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "IPADDR");
                _MyData.IpAddr = _Split[1];
                _Split = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "PORT");
                _MyData.Port = _Split[1];
                _Split = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "TIMEOUTETH"); 
                _MyData.TimeOutEth = _Split[1];
                // The COMRS232 entry carries two values: port at index 1 and baud rate at index 2.
                _Split = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "COMRS232"); 
                _MyData.ComRs232  = _Split[1];
                _MyData.Buad = _Split[2];
                _Split = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "TIMEOUTRS232"); 
                _MyData.TimeOutRs232 = _Split[1];
                _Split = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "TIMERSCANNER");
                _MyData.TimerScanner = _Split[1];
                _Split = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "SEGMENTFIXED"); 
                _MyData.SegmentFixed = _Split[1];
                _Split = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "ADDRESSFIXED");
                // Imported data has no CPU type name, so it is derived from the fixed address just
                // read.
                _MyData.AddressFixed = _Split[1];
                //
                _MyData.CncType = _GetCncType(_MyData.AddressFixed);
                //
                MyData.Add(_MyData);
            }
        }
        //
        //-------------------------------------------------------
        private string _GetCncType(string _AddressFixed)
        {
            // The text must be a decimal integer, as int.Parse throws otherwise, and is compared
            // with hex constants: two exact matches, then a lower bound, then the fallback. For
            // example the text 8389632 equals 0x800400 and gives NGQ, while a value below
            // 0x40100C00 that matches neither exact value gives NG35.
            int _Add = int.Parse(_AddressFixed);

            if (_Add == 0x800400) return "NGQ";
            if (_Add == 0x20000E00) return "NGMEVO";
            if (_Add >= 0x40100C00) return "NGWARP";
            return "NG35";
        }
        //-------------------------------------------------------
        internal bool GetCfg(int _CnNumber, XmlNode _UserCnc)
        {
            //
     
            SaveData(MyWindow.CncSelect);
            // The SaveData just before flushes the controls into MyData, so pending edits are
            // written even when _CnNumber is not the selected CNC. The CNC node must already
            // contain GeneralParameters with LinkData and CncData children; the attribute names
            // match what LoadData reads back.
            XmlNode _GenPar = _UserCnc.SelectSingleNode("GeneralParameters");
            XmlNode _LinkData = _GenPar.SelectSingleNode("LinkData");
  
            MyWindow.CreateAttribute("LinkType", MyData[_CnNumber].ComType, _LinkData);
            MyWindow.CreateAttribute("IpAddr", MyData[_CnNumber].IpAddr, _LinkData);
            MyWindow.CreateAttribute("Port", MyData[_CnNumber].Port, _LinkData);
            MyWindow.CreateAttribute("TimeOutEth", MyData[_CnNumber].TimeOutEth, _LinkData);
            MyWindow.CreateAttribute("ComRs232", MyData[_CnNumber].ComRs232, _LinkData);
            MyWindow.CreateAttribute("Baud", MyData[_CnNumber].Buad, _LinkData);
            MyWindow.CreateAttribute("TimeOutRs232", MyData[_CnNumber].TimeOutRs232, _LinkData);
            //
            _LinkData = _GenPar.SelectSingleNode("CncData");
            MyWindow.CreateAttribute("TimerScanner", MyData[_CnNumber].TimerScanner, _LinkData);
            MyWindow.CreateAttribute("SegmentFixed", MyData[_CnNumber].SegmentFixed, _LinkData);
            MyWindow.CreateAttribute("AddressFixed", MyData[_CnNumber].AddressFixed, _LinkData);
            MyWindow.CreateAttribute("CncType", MyData[_CnNumber].CncType, _LinkData);
            // The shown code returns true on every path that does not throw.
            return true;

        }
    }
    //--------------------------------------------------------
    public class CpuData
    {
        /// <summary>
        /// ETHFAST, ETH or RS232 when written by SaveData or AddCnc; loaded or imported values are
        /// stored as given.
        /// </summary>
        public string ComType { get; set; }
        private string _IpAddr;
        public string IpAddr 
        { 
            get
            {
                return _IpAddr;
            }
            set
            {
                // Accepts only text of four dot-separated parts, none empty; anything else becomes
                // 10.0.0.80. For example 1.2.3 has three parts and 10..0.1 has an empty part, so
                // both are replaced; parts are not checked for being numbers.
                string[] _s = value.Split('.');
                if(_s.Length != 4)
                {
                    value = "10.0.0.80";
                }
                else
                {
                    // Stays true only when every part is non-empty.
                    bool _VallesLenErr = true;
                    for (int i = 0; i < 4; i++)
                    {
                        if (_s[i] == "") _VallesLenErr = false;
                    }
                    if (!_VallesLenErr) value = "10.0.0.80";
                }
                _IpAddr = value;
            }
        }
        private string _Port;
        public string Port 
        {
            get
            {
                return _Port;
            }
            set
            {
                // Empty text becomes the default port 6000; the timeout and scanner setters below
                // do the same with their own defaults (5000, 1000 and 300).
                if (value == "") value = "6000";
                _Port = value;
            }
        }
        private string _TimeOutEth;
        public string TimeOutEth 
        {
            get
            {
                return _TimeOutEth;
            }
            set
            {
                if (value == "") value = "5000";
                _TimeOutEth = value;
            }
        }
        public string ComRs232 { get; set; }
        /// <summary>
        /// Baud rate as text, written to and read from the Baud attribute.
        /// </summary>
        public string Buad { get; set; }
        private string _TimeOutRs232;
        public string TimeOutRs232 
        {
            get
            {
                return _TimeOutRs232;
            }
            set
            {
                if (value == "") value = "1000";
                _TimeOutRs232 = value;
            }
        }
        private string _TimerScanner;
        public string TimerScanner 
        {
            get
            {
                return _TimerScanner;
            }
            set
            {
                if (value == "") value = "300";
                _TimerScanner = value;
            }
        }
        /// <summary>
        /// Process number and fixed address are kept as text; _GetCncType parses AddressFixed as a
        /// decimal integer.
        /// </summary>
        public string SegmentFixed { get; set; }
        public string AddressFixed { get; set; }
        public string CncType { get; set; }
        //
        public CpuData()
        {

        }
    }
}
