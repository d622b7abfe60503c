/*
 * Holds three compiler options per CNC (block number, code memory size and NvarM) and shows the
 * selected CNC's values in MyWindow.TextBlocks, ComboCodeMem and ComboNvarM. Edits live in those
 * controls rather than in bound rows, so SaveData copies them back into MyData for the CNC last
 * shown, tracked by _LastCncSelect. ShowData calls it before switching CNC, and GetCfg calls it
 * before writing. LoadData, _ImportData, NewConfig and RemoveCnc reset _LastCncSelect to -1, so
 * values left in the controls are not saved into a rebuilt or shifted list.
 */
using System.Collections.Generic;
using System.Xml;
using System.Windows.Controls;

namespace UsConfig
{
    public class UsCompilerOpt
    {
                        
        MainWindow MyWindow;
        List<CompilerOptData> MyData;
        /// <summary>
        /// Index of the CNC whose values the controls show; -1 means the controls hold nothing to
        /// save.
        /// </summary>
        int _LastCncSelect;

        #region constructor
        public UsCompilerOpt(MainWindow _MyWindow)
        {
            _LastCncSelect = -1;
            MyWindow = _MyWindow;
            // The combos are filled once here; _GetMem reads ComboCodeMem's items, so they must
            // exist before importing.
            InitCombo();
        }
        #endregion

        #region config methods

        /// <summary>
        /// Saves into _LastCncSelect, not _CncNumber; the argument only blocks the save when it is
        /// -1.
        /// </summary>
        private void SaveData(int _CncNumber)
        {
            if (_CncNumber == -1 || _LastCncSelect == -1) return;

            MyData[_LastCncSelect].BlockNumber = MyWindow.TextBlocks.Text;
            MyData[_LastCncSelect].CodeMemory = MyWindow.ComboCodeMem.Text;
            MyData[_LastCncSelect].NvarM = MyWindow.ComboNvarM.Text;            
        }

        /// <summary>
        /// Order matters: the shown CNC's edits are saved before _LastCncSelect moves to the new
        /// CNC and the controls are overwritten.
        /// </summary>
        internal void ShowData()
        {
            SaveData(_LastCncSelect);
            _LastCncSelect = MyWindow.CncSelect;
            MyWindow.TextBlocks.Text = MyData[MyWindow.CncSelect].BlockNumber;
            MyWindow.ComboCodeMem.Text = MyData[MyWindow.CncSelect].CodeMemory;
            MyWindow.ComboNvarM.Text = MyData[MyWindow.CncSelect].NvarM;
        }
        #endregion
        #region import config methods

        internal void LoadData()
        {
            _LastCncSelect = -1;
            MyData = new List<CompilerOptData>();            
            for (int cnc = 0; cnc < MyWindow.NumberOfCnc; cnc++)
            {
                CompilerOptData item = new CompilerOptData();
                item.CodeMemory = MyWindow.GetUsParGeneral("CncData", "CodeMemory", cnc);
                item.NvarM = MyWindow.GetUsParGeneral("GeneralData", "NvarM",cnc);
                item.BlockNumber = MyWindow.GetUsParGeneral("GeneralData", "BlockCode", cnc);
                MyData.Add(item);
            }
        }

        internal void _ImportData()
        {
            _LastCncSelect = -1;
            MyData = new List<CompilerOptData>();
            for (int cnc = 0; cnc < MyWindow.NumberOfCnc; cnc++)
            {
                CompilerOptData item = new CompilerOptData();

                // Element 1 of the split result is taken as the value and must read as an integer,
                // or int.Parse throws.
                string[] _Items = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[cnc]._GeneralParameters, "CODEMEMORY");
                int _Val = int.Parse(_Items[1]);
                // The block number has no imported source and gets the default 1000.
                item.BlockNumber = "1000";
                item.CodeMemory = _GetMem(_Val);

                _Items = MyWindow._GetSplit(MyWindow._MyIsoNsCfg[cnc]._GeneralParameters, "NVAR_M");
                item.NvarM = _Items[1];
                                
                MyData.Add(item);
            }
        }

        /// <summary>
        /// Turns a raw memory size into a combo entry: integer division by 1,000,000, anything
        /// under 50 raised to 50, then rounded up to the next listed size. E.g. 120,000,000 gives
        /// 120, between 100 and 150, so "150"; 350,000,000 gives "400"; anything above the last
        /// size gives "1000".
        /// </summary>
        private string _GetMem(int _Val)
        {
            _Val = _Val / 1000000;
            if (_Val < 50) _Val = 50;
            int[] _Mem = new int[MyWindow.ComboCodeMem.Items.Count];
            for (int i = 0; i < _Mem.Length; i++)
                _Mem[i] = int.Parse(MyWindow.ComboCodeMem.Items[i].ToString());

            for(int i=0;i<_Mem.Length - 1;i++)
            {
                if (_Val == _Mem[i]) return _Val.ToString();
                if (_Val > _Mem[i] && _Val < _Mem[i + 1])
                    return _Mem[i + 1].ToString();
            }
            return _Mem[_Mem.Length - 1].ToString();

        }
        #endregion

        #region write config
        internal bool GetCfg(int _CnNumber, XmlNode _UserCnc)
        {
            // The controls still hold the shown CNC's edits, so they are saved before any CNC is
            // written.
            SaveData(MyWindow.CncSelect);
            //GeneralParameters            
            XmlNode _GeneralParameters = _UserCnc.SelectSingleNode("GeneralParameters");
            XmlNode _CncData = _GeneralParameters.SelectSingleNode("CncData");
            MyWindow.CreateAttribute("CodeMemory", MyData[_CnNumber].CodeMemory, _CncData);

            _CncData = _GeneralParameters.SelectSingleNode("GeneralData");
            MyWindow.CreateAttribute("NvarM", MyData[_CnNumber].NvarM, _CncData);
            MyWindow.CreateAttribute("BlockCode", MyData[_CnNumber].BlockNumber, _CncData);
            return true;
        }
        #endregion

        #region private methods

        private void InitCombo()
        {
            // NvarM choices 1 to 10.
            for (int i = 1; i < 11; i++)
                MyWindow.ComboNvarM.Items.Add(i.ToString());

            MyWindow.ComboCodeMem.Items.Add("50");
            MyWindow.ComboCodeMem.Items.Add("100");
            MyWindow.ComboCodeMem.Items.Add("150");
            MyWindow.ComboCodeMem.Items.Add("200");
            MyWindow.ComboCodeMem.Items.Add("250");
            MyWindow.ComboCodeMem.Items.Add("300");
            MyWindow.ComboCodeMem.Items.Add("400");
            MyWindow.ComboCodeMem.Items.Add("500");
            MyWindow.ComboCodeMem.Items.Add("600");
            MyWindow.ComboCodeMem.Items.Add("700");
            MyWindow.ComboCodeMem.Items.Add("800");
            MyWindow.ComboCodeMem.Items.Add("900");
            MyWindow.ComboCodeMem.Items.Add("1000");
        }

        #endregion


        internal void RemoveCnc(int _CncNumber)
        {
            // Reset so the next ShowData does not save the controls into an index that now belongs
            // to another CNC.
            _LastCncSelect = -1;
                        
                      MyData.RemoveAt(_CncNumber);
        }

        #region config methods

        internal void NewConfig()
        {
            //Create array  
            _LastCncSelect = -1;
            MyData = new List<CompilerOptData>();
            AddCnc();
        }

        /// <summary>
        /// Defaults for a new CNC: block 1000, code memory 50, NvarM 10.
        /// </summary>
        internal void AddCnc()
        {
            CompilerOptData item = new CompilerOptData();
            item.BlockNumber = "1000";
            item.CodeMemory = "50";
            item.NvarM = "10";
            MyData.Add(item);
        }


        #endregion
    }
    public class CompilerOptData
    {
        private string _BlockNumber;

        public string BlockNumber
        {
            get { return _BlockNumber; }
            set
            {
                // An empty block number is stored as 1000; null is kept as it is.
                if (value == "") value = "1000";
                _BlockNumber = value;
            }
        }
        public string CodeMemory { get; set; }
        public string NvarM { get; set; }



        
    }
    
}
