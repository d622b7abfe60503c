/*
 * Keeps one GeneralData record per CNC (user variable count, chosen digital inputs, override
 * maximum, per-axis decimal values, log size) and moves it between that list and the general
 * settings controls. As in UsCpuComm, ShowData saves the controls into the entry shown last before
 * showing MyWindow.CncSelect, and rebuilding or shrinking the list resets _LastCncSelect to -1.
 * The input choice uses ten combos inside GridNinputs found by their Tag 0 to 9, of which the
 * first N are enabled and saved, N being the value of ComboNinputs. LoadData, _ImportData and
 * GetCfg read and write the same fields from saved XML, from imported parameters or into XML.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;

namespace UsConfig
{
    public class UsGeneral
    {
        private MainWindow MyWindow;
        /// <summary>
        /// One entry per CNC, indexed like MyWindow.CncSelect.
        /// </summary>
        private List<GeneralData> MyData;
        /// <summary>
        /// Entry currently on screen, or -1 so the next ShowData skips saving.
        /// </summary>
        private int _LastCncSelect;
        //
        public UsGeneral(MainWindow _MyWindow)
        {
            _LastCncSelect = -1;
            MyWindow = _MyWindow;
            InitCombo();
            MyWindow.ComboNinputs.SelectionChanged += new SelectionChangedEventHandler(ComboNinputs_SelectionChanged);
        }
        //-------------------------------------------------------------------
        void ComboNinputs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the input count re-enables exactly that many input combos.
            EnableCombo();
        }
        //
        internal void RemoveCnc(int _CncNumber)
        {
            // Removing shifts later indexes down, so the next ShowData must not save by the old
            // index.
            _LastCncSelect = -1;
            MyData.RemoveAt(_CncNumber);
        }
        //
        internal void NewConfig()
        {
            _LastCncSelect = -1;
            MyData = new List<GeneralData>();
            AddCnc();
        }
        //
        internal void AddCnc()
        {
            // New CNC defaults: no inputs, override 1024, NvarUser 0, VisuaZeri 3,3,3 (written as
            // NdecimalAxesValue) and log size 100000.
            GeneralData _MyData = new GeneralData();
            _MyData.Inputs = "";
            _MyData.MaxOverride = "1024";
            _MyData.NvarUser = "0";
            _MyData.VisuaZeri = "3,3,3";
            _MyData.LogDimension = "100000";
            MyData.Add(_MyData);
        }
        //
        //-------------------------------------------------------------------
        private void EnableCombo()
        {
            ComboBox _MyCombo;
            //
            for (int i = 0; i < 10; i++)
            {
                _MyCombo = _GetCombo(i);
                _MyCombo.IsEnabled = false;
            }
            // ComboNinputs holds 0 to 10 in order, so SelectedIndex equals the chosen count: index
            // 3 enables the combos tagged 0, 1 and 2.
            for (int i = 0; i < MyWindow.ComboNinputs.SelectedIndex; i++)
            {
                _MyCombo = _GetCombo(i);
                _MyCombo.IsEnabled = true;
            }
            //
        }
        //-------------------------------------------------------------------
        private string GetNinputs()
        {
            // Count 0 gives an empty string; otherwise the first N combo texts are joined with
            // commas and the trailing comma removed, so 5, 7 and 12 give 5,7,12.
            if (MyWindow.ComboNinputs.Text == "0") return "";
            int _iMax = int.Parse(MyWindow.ComboNinputs.Text);
            string _MyStr = "";
            for (int i = 0; i < _iMax; i++)
            {
                ComboBox j = _GetCombo(i);
                _MyStr = _MyStr + j.Text + ",";
            }
            _MyStr = _MyStr.Remove(_MyStr.Length - 1);
            return _MyStr;
        }
 


        ComboBox _GetCombo(int _Tag)
        {
            // Only direct visual children of GridNinputs are searched, comparing each ComboBox Tag
            // as text with the number, and null is returned when none matches. Callers use the
            // result without a null check, so combos tagged 0 to 9 must be direct children of that
            // grid.
            int _MaxChild = VisualTreeHelper.GetChildrenCount(MyWindow.GridNinputs);
            for (int i = 0; i < _MaxChild; i++)
            {
                DependencyObject _MyObject = VisualTreeHelper.GetChild(MyWindow.GridNinputs, i);
                if (_MyObject is ComboBox)
                {
                    ComboBox _MyComboBox = _MyObject as ComboBox;
                    if (_MyComboBox.Tag != null)
                    {
                        if (_MyComboBox.Tag.ToString() == _Tag.ToString()) return _MyComboBox;
                    }
                }
            }
            return null;
        }
        //-------------------------------------------------------------------
        private void SetInputs(string _Data)
        {
            for (int i = 0; i < 10; i++)
            {
                ComboBox _MyCombo = _GetCombo(i);
                _MyCombo.IsEnabled = false;
            }
            // All ten combos are disabled first and empty input means count 0. A non-empty string
            // enables and fills one combo per comma-separated value, so it may hold at most ten
            // values.
            if (_Data == "") { MyWindow.ComboNinputs.Text = "0"; return; }
            string[] _MyData = _Data.Split(',');
            MyWindow.ComboNinputs.Text = _MyData.Length.ToString();
            for (int i = 0; i < _MyData.Length; i++)
            {
                ComboBox _MyCombo = _GetCombo(i);
                _MyCombo.IsEnabled = true;
                _MyCombo.Text = _MyData[i];
            }
        }
        //-------------------------------------------------------------------
        private void SaveData(int _CncNumber)
        {
            if (_CncNumber == -1 || _LastCncSelect == -1) return;
            // A user variable count of 0 is stored as an empty string, the same as an import
            // without a READ_USER value.
            if(MyWindow.ComboNvaUser.Text == "0") MyData[_LastCncSelect].NvarUser = ""; else MyData[_LastCncSelect].NvarUser = MyWindow.ComboNvaUser.Text;
            MyData[_LastCncSelect].Inputs = GetNinputs();
            MyData[_LastCncSelect].MaxOverride = MyWindow.ComboMaxOverride.Text;
            //
            string _MyStr = "";
            // The screen edits one value for all axes, so it is repeated ComboAxesNumber times: 3
            // axes and value 4 give 4,4,4.
            int _iNum = int.Parse(MyWindow.ComboAxesNumber.Text);
            for (int i = 0; i < _iNum; i++) _MyStr = _MyStr + MyWindow.ComboVisuaZeri.Text + ",";
            _MyStr = _MyStr.Remove(_MyStr.Length - 1);
            MyData[_LastCncSelect].VisuaZeri = _MyStr;
            MyData[_LastCncSelect].LogDimension = MyWindow.ComboLogDimension.Text;
        }
        //-------------------------------------------------------------------
        internal void ShowData()
        {
            // The previous entry is saved before _LastCncSelect moves to the new selection.
            SaveData(_LastCncSelect);
            _LastCncSelect = MyWindow.CncSelect;

            MyWindow.ComboNvaUser.Text = MyData[MyWindow.CncSelect].NvarUser;
            SetInputs(MyData[MyWindow.CncSelect].Inputs);
            MyWindow.ComboMaxOverride.Text = MyData[MyWindow.CncSelect].MaxOverride;
            // Only the first per-axis value is shown, matching how SaveData repeats one value for
            // every axis.
            string[] _Tmp = MyData[MyWindow.CncSelect].VisuaZeri.Split(',');
            MyWindow.ComboVisuaZeri.Text = _Tmp[0];
            MyWindow.ComboLogDimension.Text = MyData[MyWindow.CncSelect].LogDimension;
        }
        //-------------------------------------------------------------------
        private void InitCombo()
        {
            ComboBox _MyComboBox;
            // Each of the ten input combos gets the choices 1 to 256, so the tagged combos in
            // GridNinputs must already exist when the constructor runs.
            for (int i = 1; i < 257; i++)
            {
                for (int i2 = 0; i2 < 10; i2++)
                {
                    _MyComboBox = _GetCombo(i2);
                    _MyComboBox.Items.Add(i.ToString());
                }
            }
            // User variable choices 0 to 30 and input counts 0 to 10; the order of the count list
            // makes SelectedIndex equal to the count.
            for (int i = 0; i < 31; i++) MyWindow.ComboNvaUser.Items.Add(i.ToString());
            for (int i = 0; i < 11; i++) MyWindow.ComboNinputs.Items.Add(i.ToString());
            // Initial texts 1 to 10, so the combo tagged i shows i+1.
            for (int i = 0; i < 10; i++)
            {
                _MyComboBox = _GetCombo(i);
                _MyComboBox.Text = (i + 1).ToString();
            }
            MyWindow.ComboMaxOverride.Items.Add("1024");
            MyWindow.ComboMaxOverride.Items.Add("4096");
            for (int i = 1; i < 7; i++) MyWindow.ComboVisuaZeri.Items.Add(i.ToString());
            MyWindow.ComboLogDimension.Items.Add("100000");
            MyWindow.ComboLogDimension.Items.Add("250000");
            MyWindow.ComboLogDimension.Items.Add("500000");
            MyWindow.ComboLogDimension.Items.Add("1000000");
            MyWindow.ComboLogDimension.Items.Add("2000000");
        }
        //
        //-------------------------------------------------------------------
        internal void LoadData()
        {
            _LastCncSelect = -1;
            MyData = new List<GeneralData>();
            // Each CNC's values are read with the section and key names GetCfg writes.
            for (int i = 0; i < MyWindow.NumberOfCnc; i++)
            {
                GeneralData _MyData = new GeneralData();
                _MyData.NvarUser = MyWindow.GetUsParGeneral("EventsData", "UserGeneric", i);
                _MyData.Inputs = MyWindow.GetUsParGeneral("EventsData", "DigitalInputs", i);
                _MyData.MaxOverride = MyWindow.GetUsParGeneral("GeneralData", "MaxOverride", i);
                _MyData.VisuaZeri = MyWindow.GetUsParGeneral("AxesData", "NdecimalAxesValue", i);
                _MyData.LogDimension = MyWindow.GetUsParGeneral("GeneralData", "UsLogDimension", i);
                MyData.Add(_MyData);
            }
        }

        //-------------------------------------------------------------------
        internal void _ImportData()
        {
            _LastCncSelect = -1;
            MyData = new List<GeneralData>();
            for (int i = 0; i < MyWindow.NumberOfCnc; i++)
            {
                GeneralData _MyData = new GeneralData();
                string[] _Split = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters,"READ_USER");
                _MyData.NvarUser = "";
                // READ_USER is optional: without a value after the keyword NvarUser stays empty.
                if(_Split.Length > 1)_MyData.NvarUser = _Split[1];
                 //
                _Split = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "READ_INPUT");
                _MyData.Inputs = "";
                if (_Split.Length > 1)
                {
                    // Every value after the READ_INPUT keyword is rejoined with commas, so split
                    // parts READ_INPUT, 4, 9 give 4,9.
                    for (int i2 = 1; i2 < _Split.Length; i2++) _MyData.Inputs = _MyData.Inputs + _Split[i2] + ",";
                    _MyData.Inputs = _MyData.Inputs.Remove(_MyData.Inputs.Length - 1);
                }
                 //
                _Split = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "MAXVPER");
                _MyData.MaxOverride = "1024";
                // A missing MAXVPER value keeps the default 1024.
                if (_Split.Length > 1) _MyData.MaxOverride = _Split[1];

                _Split = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[i]._GeneralParameters, "NDECIMALQUOTE");
                _MyData.VisuaZeri = "";
                // NDECIMALQUOTE values are rejoined the same way; when none follow the keyword
                // VisuaZeri stays empty.
                for (int i2 = 1; i2 < _Split.Length; i2++) _MyData.VisuaZeri = _MyData.VisuaZeri + _Split[i2] + ",";
                if (_MyData.VisuaZeri.Length > 0) _MyData.VisuaZeri = _MyData.VisuaZeri.Remove(_MyData.VisuaZeri.Length - 1);
                // Imported parameters carry no log size, so the default is used.
                _MyData.LogDimension = "100000";
                MyData.Add(_MyData);
            }
        }
        //
        internal bool GetCfg(int _CnNumber, XmlNode _UserCnc)
        {
            //
            SaveData(MyWindow.CncSelect);
            // The SaveData just before flushes pending edits into MyData. GeneralParameters must
            // already contain EventsData, GeneralData and AxesData children to receive the
            // attributes.
            XmlNode _GenPar = _UserCnc.SelectSingleNode("GeneralParameters");
            XmlNode _LinkData = _GenPar.SelectSingleNode("EventsData");
            MyWindow.CreateAttribute("UserGeneric", MyData[_CnNumber].NvarUser, _LinkData);
            MyWindow.CreateAttribute("DigitalInputs", MyData[_CnNumber].Inputs, _LinkData);

            _LinkData = _GenPar.SelectSingleNode("GeneralData");
            MyWindow.CreateAttribute("MaxOverride", MyData[_CnNumber].MaxOverride, _LinkData);
            MyWindow.CreateAttribute("UsLogDimension", MyData[_CnNumber].LogDimension, _LinkData);
            _LinkData = _GenPar.SelectSingleNode("AxesData");
            MyWindow.CreateAttribute("NdecimalAxesValue", MyData[_CnNumber].VisuaZeri, _LinkData);
            //-------

            return true;

        }
    }
    //-----------------------------------------
    public class GeneralData
    {
        /// <summary>
        /// All values are kept as the text shown in the combos.
        /// </summary>
        public string LogDimension { get; set; }
        public string NvarUser { get; set; }
        public string Inputs { get; set; }
        public string MaxOverride { get; set; }
        public string VisuaZeri { get; set; }
    }
}
