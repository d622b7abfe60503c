/*
 * Runs a set of commands loaded from an XML config file and binds them to 32 digital inputs, four
 * hardware keys and output LEDs. Load prepares styles, folders, three timers and the config, then
 * subscribes to the host's key and run-state events. One timer polls input group 0 every 300 ms
 * and fires the delegate mapped to a bit that has just turned on. A second timer reads output
 * group 0 and switches the LEDs on LED commands. Host run, pause and script events re-arm the
 * timers. Opening the config window unsubscribes these events and stops input polling.
 */
using System.Windows.Controls;
using System.Windows;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Xml;
using System.Collections.Generic;
using UsWork;
using UsPlugIn;
using System.Windows.Threading;
using StyleProp;

namespace UsCmd
{
    public class GestUsCmd : IUsPlugIn
    {
        internal UsPlugInManager MyManager;

        internal Image LedOn;
        internal Image LedOff;
        internal Style _ButtonStyle;

        /// <summary>
        /// Both poll timers tick every 300 ms. They are created stopped, and only _CheckEnableTimer
        /// starts them.
        /// </summary>
        private DispatcherTimer _TimerInputs = new DispatcherTimer();
        private DispatcherTimer _TimerOutputs = new DispatcherTimer();
        internal UsWindowCmd CmdWin = null;
        /// <summary>
        /// Set to true only after LoadCfg finishes reading a config file that contains commands.
        /// </summary>
        internal bool _FirstInsert = false;

        internal string _ImagesLocalFolder;
        internal string _PathCmdCfg;
        internal string _PathCmdBin;
        internal Button TileButton;
        internal CmdObj MyCmdObj;
        /// <summary>
        /// Each entry is refreshed through UpdateEnable in _UpdateToolBarButton whenever the run
        /// state changes.
        /// </summary>
        internal List<CmdCfg> MyToolBar = new List<CmdCfg>();

        /// <summary>
        /// Holds the commands whose SetCmd succeeded, in file order. LongClickIndex indexes this
        /// list.
        /// </summary>
        internal List<CmdCfg> _SettedCmd = new List<CmdCfg>();
        /// <summary>
        /// The subset of _SettedCmd with ExtOutputVal &gt; -1. Its count decides whether the output
        /// timer runs.
        /// </summary>
        internal List<CmdCfg> _cmdLedOut = new List<CmdCfg>();

        /// <summary>
        /// The input word from the previous poll. XOR against the new word yields the bits that
        /// changed.
        /// </summary>
        private int _OldInput = 0;
        private int _CurrentInput = 0;
        internal delegate void DInputOn();
        /// <summary>
        /// One slot per bit of the 32-bit input word. A null slot means the bit has no command.
        /// </summary>
        internal DInputOn[] MyInputOn = new DInputOn[32];
        internal List<int> MyOutputOn = new List<int>();

        internal delegate void DHwFOn();
        /// <summary>
        /// Slots 0..3 serve hardware keys 1..4. A null slot ignores that key.
        /// </summary>
        internal DHwFOn[] MyHwFOn = new DHwFOn[4];

        /// <summary>
        /// Ticks every 100 ms. LongClick_Tick treats 15 ticks, about 1.5 s, as a long press.
        /// </summary>
        internal DispatcherTimer LongClick = new DispatcherTimer();
        private int _TimeLongClick;

        internal StyleProp.PanelStyle MyPanelStyle;
        public bool ActiveOutput = false;
        internal bool IsLongClick = false;
        private int LongClickIndex;
        internal bool HwDisabled = false;
        /// <summary>
        /// Cleared while a diagnostic run is active. Both poll handlers return at once while it is
        /// false.
        /// </summary>
        internal bool EnableTimer = true;

        /// <summary>
        /// The order of steps matters here. _ImagesLocalFolder must be set before _CheckFolders
        /// creates that folder. _CheckFolders sets _PathCmdCfg, which LoadCfg reads. LoadCfg then
        /// starts whichever timers the loaded commands need.
        /// </summary>
        public void Load(UsPlugInManager _MyManager, Button Tile, Label MyLabel)         
        {
            MyManager = _MyManager;
            MyCmdObj = new CmdObj();
            MyPanelStyle = new PanelStyle();
            DynamicLoadStyles();
            InitStyle();
            _ImagesLocalFolder = MyManager.MyIsoUs.GetPathIsoUs + "\\_UsPlugInData\\_UsCmd\\_Images";
            TileButton = Tile;            
            Tile.Click += Tile_Click;
            Tile.Background = Brushes.DarkGray;
            MyLabel.Foreground = Brushes.Black;
            _TimerInputs.Interval = new System.TimeSpan(0, 0, 0, 0, 300);
            _TimerInputs.Stop();
            _TimerInputs.IsEnabled = false;
            _TimerInputs.Tick += _Timer_Tick;
            _TimerOutputs.Interval = new System.TimeSpan(0, 0, 0, 0, 300);
            _TimerOutputs.Stop();
            _TimerOutputs.IsEnabled = false;
            _TimerOutputs.Tick += _TimerOutputs_Tick;
            LongClick.Interval = new System.TimeSpan(0, 0, 0, 0, 100);
            LongClick.Stop();
            LongClick.IsEnabled = false;
            LongClick.Tick += LongClick_Tick;
            _CheckFolders();
            LoadCfg();
            EnableEvents();
        }
        
        /// <summary>
        /// After StartLongClick resets the counter, the 15th tick marks the press as long. It then
        /// stops counting and shows the parameters of the pressed command.
        /// </summary>
        private void LongClick_Tick(object sender, System.EventArgs e)
        {
            _TimeLongClick++;
            if (_TimeLongClick >= 15)
            {
                IsLongClick = true;
                LongClick.Stop();
                _SettedCmd[LongClickIndex].ShowPar();
            }            
        }

        private void MyIsoUs_HwKey1Press(object sender, BoolArgs e)
        {
            // Only the press (Value true) runs the key's command. The release is ignored.
            if (!e.Value)
                return;
            MyHwFOn[0]?.Invoke();
        }

        private void MyIsoUs_HwKey2Press(object sender, BoolArgs e)
        {
            if (!e.Value)
                return;
            MyHwFOn[1]?.Invoke();
        }

        private void MyIsoUs_HwKey3Press(object sender, BoolArgs e)
        {
            if (!e.Value)
                return;
            MyHwFOn[2]?.Invoke();
        }

        private void MyIsoUs_HwKey4Press(object sender, BoolArgs e)
        {
            if (!e.Value)
                return;
            MyHwFOn[3]?.Invoke();
        }

        private void _TimerOutputs_Tick(object sender, System.EventArgs e)
        {
            if (!EnableTimer)
                return;
            // Disabling the timer during the read keeps ticks from piling up. Any exception from
            // the read or from the LED update is caught, so polling resumes below.
            _TimerOutputs.IsEnabled = false;
            try
            {
                if (_cmdLedOut.Count > 0)
                {
                    int a = MyManager.MyIsoUs.UsInputOutput.ReadGroupDigitalOutputs(0);
                    ButtonColorChange(a);
                }
            }
            catch
            {
            }
            _TimerOutputs.IsEnabled = true;
        }

        /// <summary>
        /// Each LED command tests its own bit. For example, output 4 (binary 100) with ExtOutputVal
        /// 2 gives 4 &amp; 4 = 4, so the LED is on. With ExtOutputVal 1 it gives 4 &amp; 2 = 0, so
        /// the LED is off.
        /// </summary>
        public void ButtonColorChange(int output)
        {
            for (int i = 0; i < _cmdLedOut.Count; i++)
            {
                CmdCfg MyCmdCfg = _cmdLedOut[i];
                int n = output & (1 << MyCmdCfg.ExtOutputVal);
                if (n == 0)
                    MyCmdCfg.StateLed(false);
                else
                    MyCmdCfg.StateLed(true);
            }
        }

        /// <summary>
        /// Detects rising edges. For example, old 0b0001 and current 0b0011 give stateChanged
        /// 0b0010. Bit 1 rose, so MyInputOn[1] runs if it is set. Falling bits are ignored. The
        /// scan stops at the lowest mapped rising bit and halts input polling before invoking it,
        /// and polling resumes only when _CheckEnableTimer runs again.
        /// </summary>
        private void _Timer_Tick(object sender, System.EventArgs e)
        {
            if (!EnableTimer)
                return;

            _CurrentInput = MyManager.MyIsoUs.UsInputOutput.ReadGroupDigitalInputs(0);
            if (_CurrentInput != _OldInput)
            {
                int stateChanged = _CurrentInput ^ _OldInput;
                // The new word is stored before any command runs, so a bit that stays on does not
                // fire again on the next poll.
                _OldInput = _CurrentInput;
                int serchedBit = 1;
                for (int i = 0; i < 32; i++)
                {
                    if ((serchedBit & stateChanged) != 0)
                    {
                        if (MyInputOn[i] != null)
                        {
                            if ((serchedBit & _CurrentInput) != 0)
                            {
                                StopTimerInputs();
                                MyInputOn[i].Invoke();
                                return;
                            }
                        }
                    }
                    serchedBit <<= 1;
                }
            }
        }

        private void Tile_Click(object sender, RoutedEventArgs e)
        {
            ShowWindow();
        }

        private void MyIsoUs_ScriptChanged(object sender, BoolArgs e)
        {
            // When Value is false, the input and output timers are re-armed and hardware keys are
            // restored. In both cases the toolbar is refreshed and every command's Close is
            // called.
            if (!e.Value)
            {
                _CheckEnableTimer();
                RestoreHwCommands();
            }
            else
            {
            }

            _UpdateToolBarButton();
        }

        private void MyIsoUs_PauseChanged(object sender, PauseArgs e)
        {
            // Here the re-arm happens on Value true, the opposite polarity to the script and run
            // handlers.
            if (e.Value)
            {
                _CheckEnableTimer();
                RestoreHwCommands();
            }
            else
            {
            }
            _UpdateToolBarButton();
        }
        private void MyIsoUs_RunStopChangedWithType(object sender, TypeRunArgs e)
        {
            // Only the start of a diagnostic run turns polling off. Starting any other run type
            // leaves EnableTimer as it is.
            if (e.TypeRun == (int)TypePanelRun.Diagnostica)     //Diagnostica(4)
            {
                if (e.Value == true)
                {
                    EnableTimer = false;                 
                }
            }


            // Any stop, of any run type, turns polling back on and re-arms the timers.
            if (!e.Value)
            {
                EnableTimer = true;
                _CheckEnableTimer();
                RestoreHwCommands();                
            }
            else
            {
            }
            _UpdateToolBarButton();
        }

        /// <summary>
        /// Read from the Revision element in LoadCfg and written back unchanged by SaveCfg.
        /// </summary>
        private string CmdXmlRevision
        {
            get;
            set;
        }

        internal void DisableHwCommands()
        {
            HwDisabled = true;
        }
        private void RestoreHwCommands()
        {
            HwDisabled = false;
        }
        private void StartTimerInputs()
        {
            _TimerInputs.IsEnabled = true;
            _TimerInputs.Start();
        }

        private void StopTimerInputs()
        {
            _TimerInputs.Stop();
            _TimerInputs.IsEnabled = false;
        }

        internal void StopTimerOutput()
        {
            _TimerOutputs.Stop();
            _TimerOutputs.IsEnabled = false;
        }
        internal void StartTimerOutput()
        {
            _TimerOutputs.IsEnabled = true;
            _TimerOutputs.Start();
        }

        /// <summary>
        /// Resets the flag and the tick count, so every press is timed from zero.
        /// </summary>
        internal void StartLongClick(int _Index)
        {
            LongClickIndex = _Index;
            IsLongClick = false;
            _TimeLongClick = 0;
            LongClick.IsEnabled = true;
            LongClick.Start();
        }

        internal void StopLongClick()
        {
            LongClick.Stop();
            LongClick.IsEnabled = false;
        }
        private void DynamicLoadStyles()
        {
            UsStyles MyUsStyles = UsStyles.Instance;
            MyPanelStyle = MyUsStyles.MyPanelStyle;
        }
        private void SetStyle(string NameStyle)
        {
            // Stores the chosen style name for this CNC index, then pulls the named resources out
            // of that style's dictionary.
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyManager.MyIsoUs.GetIndexCnC);
            Label _ImageApp;

            MyCmdObj.UsGridStyle = (Style)MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            _ButtonStyle = (Style)MyPanelStyle[NameStyle]["PlugInButton"];
            MyCmdObj.UsLabelStyle = (Style)MyPanelStyle[NameStyle]["LabelStyle"];
            MyCmdObj.UsLabelNameAxesStyle = (Style)MyPanelStyle[NameStyle]["LabelNameAxesStyle"];
            // The LED image files are resolved under UsStyles\Images in the current directory. A
            // missing LedOn or LedOff entry is rethrown with a prefix. A bitmap that fails to load
            // is ignored, and that Image keeps no Source.
            try
            {
                _ImageApp = (Label)MyPanelStyle[NameStyle]["LedOn"];
                string _FileImageSetup = System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _ImageApp.Content.ToString();

                _ImageApp = (Label)MyPanelStyle[NameStyle]["LedOff"];
                string _FileImageReset = System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _ImageApp.Content.ToString();

                LedOn = new Image();
                LedOff = new Image();

                try
                {
                    LedOn.Source = new BitmapImage(new System.Uri(_FileImageSetup, System.UriKind.Absolute));
                    LedOff.Source = new BitmapImage(new System.Uri(_FileImageReset, System.UriKind.Absolute));
                }
                catch (System.Exception)
                {
                }
            }
            catch (System.Exception er)
            {
                throw new System.Exception("UsFunctions Image Load Error: " + er.Message);
            }
        }
        private void InitStyle()
        {
            // Falls back to "UsGreen.xaml" when the environment holds no style for this CNC index.
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyManager.MyIsoUs.GetIndexCnC));
        }

        internal void EnableEvents()
        {
            MyManager.MyIsoUs.HwKey1Press += MyIsoUs_HwKey1Press;
            MyManager.MyIsoUs.HwKey2Press += MyIsoUs_HwKey2Press;
            MyManager.MyIsoUs.HwKey3Press += MyIsoUs_HwKey3Press;
            MyManager.MyIsoUs.HwKey4Press += MyIsoUs_HwKey4Press;
            MyManager.MyIsoUs.RunStopChangedWithType += MyIsoUs_RunStopChangedWithType;
            MyManager.MyIsoUs.PauseChanged += MyIsoUs_PauseChanged;
            MyManager.MyIsoUs.ScriptChanged += MyIsoUs_ScriptChanged;
        }

        /// <summary>
        /// Mirrors EnableEvents. It also stops input polling and marks the hardware keys disabled,
        /// but it leaves the output LED timer running.
        /// </summary>
        internal void DisableEvents()
        {
            MyManager.MyIsoUs.HwKey1Press -= MyIsoUs_HwKey1Press;
            MyManager.MyIsoUs.HwKey2Press -= MyIsoUs_HwKey2Press;
            MyManager.MyIsoUs.HwKey3Press -= MyIsoUs_HwKey3Press;
            MyManager.MyIsoUs.HwKey4Press -= MyIsoUs_HwKey4Press;
            MyManager.MyIsoUs.RunStopChangedWithType -= MyIsoUs_RunStopChangedWithType;
            MyManager.MyIsoUs.PauseChanged -= MyIsoUs_PauseChanged;
            MyManager.MyIsoUs.ScriptChanged -= MyIsoUs_ScriptChanged;
            StopTimerInputs();
            DisableHwCommands();
        }

        /// <summary>
        /// Allows one window at a time. The host events are detached before the window opens, so
        /// inputs and keys do nothing while it is shown.
        /// </summary>
        private void ShowWindow()
        {
            if (CmdWin != null)
                return;
            _CheckFolders();
            DisableEvents();
            CmdWin = new UsWindowCmd(this);
            CmdWin.Owner = (Window)MyManager.MyIsoUs.Tag;
            CmdWin.Show();

            CmdWin.InitCfg();
        }
        public void Executes()
        {
            ShowWindow();
        }
        /// <summary>
        /// Detaches the tick handlers, so ticks of the timers no longer reach this class.
        /// </summary>
        public void Close()
        {
            _TimerInputs.Tick -= _Timer_Tick;
            _TimerOutputs.Tick -= _TimerOutputs_Tick;
            if (CmdWin != null)
                CmdWin.Close();
        }

        internal void SaveCfg()
        {
            // An empty command list writes nothing. The user is asked whether to delete the
            // existing file, and only Yes deletes it.
            if (_SettedCmd.Count == 0)
            {
                string Messaggio = Locale.Instance["@_US CMD NOT CONFIGURED"];
                string Titolo = Locale.Instance["@_WARNING"];
                MessageBoxResult result = MessageBox.Show(Messaggio, Titolo, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Yes)
                    File.Delete(_PathCmdCfg);
                return;
            }

            // A command with an empty CmdBinName aborts the whole save. The message shows its
            // 1-based position, for example "[3]" for index 2.
            for(int i = 0; i < _SettedCmd.Count; i++)
            {
                if (_SettedCmd[i].CmdBinName == "")
                {
                    string Messaggio = Locale.Instance["@_US CMD NOT FOUND"];
                    string Titolo = Locale.Instance["@_ERROR"];
                    Messaggio += "\n[" + (i + 1).ToString() + "]" + _SettedCmd[i].Title;
                    MessageBoxResult result = MessageBox.Show(Messaggio, Titolo, MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }                
            }

            // Builds a UsCmd root with a Revision element, then one element per command in list
            // order.
            XmlDocument _xmlDoc = new XmlDocument();
            XmlNode _xmlRoot = _xmlDoc.CreateElement("UsCmd");
            _xmlDoc.AppendChild(_xmlRoot);

			XmlElement _xmlRevision = _xmlDoc.CreateElement("Revision");
			_xmlRevision.SetAttribute("Value", CmdXmlRevision);
			_xmlRoot.AppendChild(_xmlRevision);

			for (int j = 0; j < _SettedCmd.Count; j++)
            {
                XmlElement _XmlCmd = _SettedCmd[j].GetCfg(_xmlDoc);
                _xmlRoot.AppendChild(_XmlCmd);
            }
            
            _xmlDoc.Save(_PathCmdCfg);
            // Reloading rebuilds the input, key and LED tables from the file just saved.
            LoadCfg();
        }
        
        internal void LoadCfg()
        {
            try
            {
                // The tables are cleared first. A missing file, or a file with no CmdSet, returns
                // before _CheckEnableTimer with nothing mapped.
                for (int i = 0; i < MyInputOn.Length; i++)
                    MyInputOn[i] = null;
                for (int i = 0; i < MyHwFOn.Length; i++)
                    MyHwFOn[i] = null;
                _SettedCmd.Clear();
                _cmdLedOut.Clear();

                if (!File.Exists(_PathCmdCfg))
                    return;

                XmlDocument _xmlDoc = new XmlDocument();
                _xmlDoc.Load(_PathCmdCfg);
                XmlNode _xmlRoot = _xmlDoc.SelectSingleNode("/UsCmd");

				XmlNode _xmlRevision = _xmlRoot.SelectSingleNode("Revision");
				// A file without a Revision element fails here. The exception is shown in the
				// message box below.
				CmdXmlRevision = _xmlRevision.Attributes.GetNamedItem("Value").Value.ToString();

				XmlNodeList _xmlCmdList = _xmlRoot.SelectNodes("CmdSet");
                if (_xmlCmdList.Count == 0)
                    return;

                for (int i = 0; i < _xmlCmdList.Count; i++)
                {
                    // Commands whose SetCmd returns false are skipped. Each command receives its
                    // position in the file.
                    CmdCfg MyCmdCfg = new CmdCfg(this, i);
                    if (MyCmdCfg.SetCmd(_xmlCmdList[i]))
                    {
                        _SettedCmd.Add(MyCmdCfg);
                        if(MyCmdCfg.ExtOutputVal > -1)
                            _cmdLedOut.Add(MyCmdCfg);
                    }
                }

                _CheckEnableTimer();
                RestoreHwCommands();
                _FirstInsert = true;
            }
            catch (System.Exception er)
            {
                MessageBox.Show(er.Message, Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Input polling restarts only if at least one input slot holds a command. The output timer
        /// runs, and ActiveOutput is true, only when LED commands exist.
        /// </summary>
        internal void _CheckEnableTimer()      //Chiamato cambio Script Change - Pause Change e RunStop Change
        {
            StopTimerInputs();
            for (int i = 0; i < MyInputOn.Length; i++)
            {
                if (MyInputOn[i] != null)
                {
                    StartTimerInputs();
                    break;
                }
            }

            StopTimerOutput();
            if (_cmdLedOut.Count > 0)
            {
                ActiveOutput = true;
                StartTimerOutput();
            }
            else
                ActiveOutput = false;
        }

        /// <summary>
        /// Creates the binary and data folders when they are missing, and sets the config file path
        /// that LoadCfg and SaveCfg use.
        /// </summary>
        internal void _CheckFolders()
        {
            _PathCmdBin = MyManager.MyIsoUs.GetPathIsoUs + "\\_CmdBinary";
            if (!Directory.Exists(_PathCmdBin))
                Directory.CreateDirectory(_PathCmdBin);
            string _PathData = MyManager.MyIsoUs.GetPathIsoUs + "\\_UsPlugInData\\_UsCmd";
            if (!Directory.Exists(_PathData))
                Directory.CreateDirectory(_PathData);
            _PathCmdCfg = _PathData + "\\_Cmd.cfg";
            if (!Directory.Exists(_ImagesLocalFolder))
                Directory.CreateDirectory(_ImagesLocalFolder);
        }
        /// <summary>
        /// Refreshes each toolbar button's enabled state, then calls Close on every loaded command.
        /// </summary>
        private void _UpdateToolBarButton()
        {
            for (int i = 0; i < MyToolBar.Count; i++)
                MyToolBar[i].UpdateEnable();

            for (int i = 0; i < _SettedCmd.Count; i++)
                _SettedCmd[i].Close();
        }
    }

}
