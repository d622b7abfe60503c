/*
 * Runs configured functions when operators press and release patterns of digital inputs, and opens
 * a window for editing that configuration from the host tile. Load sets the data paths, marks
 * every external input as unused, finds the G-code editor, prepares a 300 ms timer, loads the XML
 * configuration and subscribes to the host's run, pause and script events. CheckFolder must run
 * before LoadCfg1, because it sets the configuration path. The timer tick reads 32 input bits and
 * waits for one function's whole input mask to be high, then runs that function once all those
 * bits have dropped. Opening the window unsubscribes the host events and stops polling.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Controls;
using System.Windows;
using System.IO;
using System.Windows.Media;
using System.Windows.Threading;
using UsPlugIn;
using UsGcodeEditor;

namespace UsFunctions
{
    //**************************************************************************
    public class GestUsFunctions : IUsPlugIn
    //**************************************************************************
    {
        internal UsWindowFunctions FunctionsWin = null;
        private FunctionCfg currentcfg = null;

        /// <summary>
        /// Keyed by the ExtInput text, so only the first function loaded for a given input is kept
        /// and later duplicates are dropped.
        /// </summary>
        internal Dictionary<string, FunctionCfg> _SettedFunctions = new Dictionary<string, FunctionCfg>();
        internal UsPlugInManager MyManager = null;
        
        internal Button TileButton = null;
        
        /// <summary>
        /// Keys 0 to 32 flag which input numbers are taken by a loaded function. LoadCfg1 sets
        /// flags to true but never clears them, so flags from an earlier load stay set.
        /// </summary>
        public Dictionary<int, bool> ComboExtInput = null;

        internal string _PathFunctionsCfg = "";

        internal string _ImagesLocalFolder = "";

        internal List<FunctionCfg> MyToolBar = new List<FunctionCfg>();

        internal UsEditor MyUsEditor = null;

        internal string MyRevision {get;set;}

        private DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Records whether the last successful load found any function, so the host event handlers
        /// know whether to restart polling.
        /// </summary>
        private bool timeractive = false;
        internal bool _FirstInsert = false ;
        //**************************************************************************
        public void Load(UsPlugInManager _MyManager, Button Tile, Label MyLabel)
        //**************************************************************************
        {
            MyManager = _MyManager;
            _ImagesLocalFolder = MyManager.MyIsoUs.GetPathIsoUs + "\\_UsPlugInData\\_UsFunctions\\_Images";
            TileButton = Tile;
            ComboExtInput = new Dictionary<int, bool>();

            // Creates 33 entries with keys 0 to 32, all false, before any configuration is read.
            for( int i=0; i<33; i++ )
            ComboExtInput.Add(i,false);

            Tile.Click += new RoutedEventHandler(Tile_Click);
            Tile.Background = System.Windows.Media.Brushes.Goldenrod;
            MyLabel.Foreground = System.Windows.Media.Brushes.Black;
            
            FindUsGcodeEditor();


            _timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            // Polling stays off until LoadCfg1 finds at least one function with an external input.
            _timer.IsEnabled = false;
            _timer.Tick += new EventHandler(_timer_Tick);

            // CheckFolder must come first: with the path still empty, File.Exists returns false
            // and LoadCfg1 would load nothing.
            CheckFolder();
            LoadCfg1();
            EnableEvent();
        }
        //**************************************************************************
        public void EnableEvent()
        //**************************************************************************
        {
            MyManager.MyIsoUs.RunStopChanged += new EventHandler<UsWork.BoolArgs>(MyIsoUs_RunStopChanged);
            MyManager.MyIsoUs.PauseChanged += new EventHandler<UsWork.PauseArgs>(MyIsoUs_PauseChanged);
            MyManager.MyIsoUs.ScriptChanged += new EventHandler<UsWork.BoolArgs>(MyIsoUs_ScriptChanged);
        }
        //**************************************************************************
        public void DisableEvent()
        //**************************************************************************
        {
            // Removal works with new delegate instances because delegates compare equal when they
            // have the same target and method.
            MyManager.MyIsoUs.RunStopChanged -= new EventHandler<UsWork.BoolArgs>(MyIsoUs_RunStopChanged);
            MyManager.MyIsoUs.PauseChanged -= new EventHandler<UsWork.PauseArgs>(MyIsoUs_PauseChanged);
            MyManager.MyIsoUs.ScriptChanged -= new EventHandler<UsWork.BoolArgs>(MyIsoUs_ScriptChanged);

            // Also stops polling. It restarts only through LoadCfg1 or through a host event while
            // timeractive is true.
            _timer.IsEnabled = false;
        }
        //**************************************************************************
        private void FindUsGcodeEditor()
        //**************************************************************************
        {
            // Only an exact UsEditor type matches, not a subclass. If none is found, MyUsEditor
            // stays null.
            for (int i = 0; i < MyManager.MyIsoUs.UsFrameworkComponents.Count; i++)
            {
                Type t1 = MyManager.MyIsoUs.UsFrameworkComponents[i].GetType();

                if (t1 == typeof(UsGcodeEditor.UsEditor))
                {
                    MyUsEditor = (UsGcodeEditor.UsEditor)MyManager.MyIsoUs.UsFrameworkComponents[i];
                    return;
                }
            }
        }
        //**************************************************************************
        public void LoadCfg1()
        //**************************************************************************
        {
            try
            {
                // When the file is missing, the previously loaded functions and timer state are
                // left untouched.
                if (!File.Exists(_PathFunctionsCfg)) return;

                _SettedFunctions.Clear();

                XmlDocument _MyDoc = new XmlDocument();
                _MyDoc.XmlResolver = null;
                _MyDoc.Load(_PathFunctionsCfg);

                XmlNode _MainFunction = _MyDoc.SelectSingleNode("/UsFunctions");
                XmlNode _MainHeader = _MainFunction.SelectSingleNode("Revision");

                // A missing Revision node or Value attribute throws here. The empty catch below
                // then abandons the load, leaving _SettedFunctions cleared.
                MyRevision = _MainHeader.Attributes.GetNamedItem("Value").Value.ToString();

                XmlNodeList _FunctionList = _MainFunction.SelectNodes("FunctionSet");

                // With no FunctionSet nodes the method returns before the timer block, so
                // timeractive keeps its previous value.
                if (_FunctionList.Count == 0) return;

                for (int j = 0; j < _FunctionList.Count; j++)
                {
                    FunctionCfg _CFunc = new FunctionCfg(this);

                    if (_CFunc.SetFunction(_FunctionList[j]))
                    {
                        if (_CFunc.ExtInput != "")
                        {
                            if (!_SettedFunctions.ContainsKey(_CFunc.ExtInput))
                                _SettedFunctions.Add(_CFunc.ExtInput, _CFunc);
                            // For an ExtInput of "INPUT 5", the split gives "" and "5", so index 5
                            // is flagged. Text without "INPUT " yields a single element, and
                            // indexing [1] throws, which ends the whole load.
                            string[] _Split =_CFunc.ExtInput.Split( new string[] { "INPUT " }, StringSplitOptions.None );

                            int _index = Convert.ToInt32(_Split[1]);
                            ComboExtInput[_index] = true;
                        }
                    }
                }

                if (_SettedFunctions.Count > 0)
                {
                    timeractive = true;
                    _timer.IsEnabled = true;
                }
                else
                    timeractive = false;

            }
            catch
            {
            }
        }
        //**************************************************************************
        void _timer_Tick(object sender, EventArgs e)
        //**************************************************************************
        {
            // The timer is stopped while a tick runs and re-enabled at the end, so each check
            // starts a fresh 300 ms interval.
            _timer.IsEnabled = false;
            int MaskInput0 = 0x00, MaskInput1 = 0x00, MaskInput2 = 0x00, MaskInput3 = 0x00;

            MaskInput0 = MyManager.MyIsoUs.UsInputOutput.ReadGroupDigitalInputs(0);
            MaskInput1 = MyManager.MyIsoUs.UsInputOutput.ReadGroupDigitalInputs(1);
            MaskInput2 = MyManager.MyIsoUs.UsInputOutput.ReadGroupDigitalInputs(2);
            MaskInput3 = MyManager.MyIsoUs.UsInputOutput.ReadGroupDigitalInputs(3);

            // Each group is placed one byte apart. For example, group 0 = 0x04 and group 1 = 0x01
            // give mask 0x00000104, with group 0 in bits 0 to 7 and group 3 in bits 24 to 31.
            UInt32 mask = (UInt32)(MaskInput0 | (MaskInput1 << 8) | (MaskInput2 << 16) | (MaskInput3 << 24));

            if (currentcfg == null)
            {
                foreach (FunctionCfg fc in _SettedFunctions.Values)
                {
                    // A function arms when every bit of its mask is high. With ExtInputMask 0x104
                    // and inputs 0x105, 0x105 & 0x104 = 0x104, which matches. The first match in
                    // dictionary enumeration order wins, and a zero mask always matches.
                    if ( ((UInt32)fc.ExtInputMask & mask) == (UInt32)fc.ExtInputMask )
                    {
                        currentcfg = fc;
                        break;                      
                    }
                }
            }
            else
            {
                // The armed function fires only when none of its bits is still high. With mask
                // 0x104 and inputs 0x100, the result is 0x100, so it keeps waiting.
                if ( (currentcfg.ExtInputMask & mask) == 0x00 )
                {
                    currentcfg.RunCode();
                    // After running, the return skips the re-enable below, so polling stays off
                    // until a host event with Value false arrives while timeractive is set, or
                    // until LoadCfg1 runs again.
                    currentcfg = null;
                    return;                    
                }                   
            } 

            _timer.IsEnabled = true;
        }
        //**************************************************************************
        private void MyIsoUs_ScriptChanged(object sender, UsWork.BoolArgs e)
        //**************************************************************************
        {
            // The same rule applies in all three handlers: polling resumes only when the reported
            // state turns false and functions were loaded. The toolbar is refreshed in every case.
            if (!e.Value && timeractive)
                _timer.IsEnabled = true;
            _UpdateToolBarButton();
        }
        //**************************************************************************
        private void MyIsoUs_PauseChanged(object sender, UsWork.PauseArgs e)
        //**************************************************************************
        {
            if (!e.Value && timeractive)
                _timer.IsEnabled = true;
            _UpdateToolBarButton();
        }
        //**************************************************************************
        private void MyIsoUs_RunStopChanged(object sender, UsWork.BoolArgs e)
        //**************************************************************************
        {
            if (!e.Value && timeractive)
                _timer.IsEnabled = true;
            _UpdateToolBarButton();
        }
        //**************************************************************************
        private void _UpdateToolBarButton()
        //**************************************************************************
        {
            // Lets each toolbar function recompute its enabled state after the host's run, pause
            // or script state changes.
            for (int i = 0; i < MyToolBar.Count; i++)
            {
                MyToolBar[i].UpdateEnable();
            }
        }
        //**************************************************************************
        public void CheckFolder()
        //**************************************************************************
        {
            string _Path = MyManager.MyIsoUs.GetPathIsoUs + "\\_UsPlugInData\\_UsFunctions";

            if (!Directory.Exists(_Path))
                Directory.CreateDirectory(_Path);

            // The configuration path is rebuilt on every call, so both Load and ShowWindow refresh
            // it.
            _PathFunctionsCfg = _Path + "\\_Functions.cfg";

        }
        //**************************************************************************
        private void ShowWindow()
        //**************************************************************************
        {
            // At most one window is open. FunctionsWin is not cleared anywhere here, so a later
            // call returns at this line.
            if (FunctionsWin != null) return;

            CheckFolder();
            // Event handlers and polling are stopped while the window is open, and nothing here
            // turns them back on.
            DisableEvent();

            FunctionsWin = new UsWindowFunctions(this);
            FunctionsWin.Owner = (Window)MyManager.MyIsoUs.Tag;
            FunctionsWin.Show();

            // InitCfg is called only after Show, once the window is owned by the host window.
            FunctionsWin.InitCfg();
        }
        //**************************************************************************
        private void Tile_Click(object sender, RoutedEventArgs e)
        //**************************************************************************
        {
            ShowWindow();
        }
        //**************************************************************************
        public void Close()
        //**************************************************************************
        {
            // Only closes the window. It does not unsubscribe events, stop the timer or reset
            // FunctionsWin.
            if (FunctionsWin != null)
            {
                FunctionsWin.Close();
            }
        }
        //**************************************************************************
        public void Executes()
        //**************************************************************************
        {
            // Behaves the same as a tile click, opening the configuration window if it is not
            // already open.
            ShowWindow();
        }

    }
}
