/*
 * Shows machine hour counters in a WPF panel: time powered on and time in run state, each as a
 * partial count for this session and a persisted total. A DispatcherTimer ticks every five seconds
 * and adds five seconds to the counters. The run counters grow only while the CNC status word
 * reports run. Each tick formats the counters as days:hours:minutes and shows them, and about once
 * a minute the totals are saved to a primary and a backup file. Assigning IsoUsProcess hooks up
 * the IsoUs events, builds the file paths and loads the saved totals. Double-clicking the totals
 * area swaps the grid to a reset panel, whose OK button depends on the password level and clears
 * the totals after confirmation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;
using System.Collections.Generic;
using System.Windows.Input;


using UsWork;
using UsPassWord;
using StyleProp;

namespace UsExtendedState
{
    public partial class ExtendedState : UserControl
    {
        /// <summary>
        /// Set through IsoUsProcess. The tick handler reads its status word, so it must be assigned
        /// before the first tick, five seconds after construction.
        /// </summary>
        private IsoUs MyIsoUs;
        private PanelStyle MyPanelStyle;
        private CmdObj MyCmdObj;
        /// <summary>
        /// Only their Source is used, as the on and off pictures for the run, stop and pause LEDs.
        /// SetStyle replaces both with new Image objects, so the indicator images must be
        /// reassigned afterwards.
        /// </summary>
        private Image LedOn;
        private Image LedOff;

        /// <summary>
        /// Index 0 is time on and index 1 is time in run, as days:hours:minutes text for
        /// _WriteTime. For a short while _TotTime also holds the raw lines read from file in
        /// _CreateFile.
        /// </summary>
        private string[] _TotTime = new string[2];
        private string[] _ParTime = new string[2];

        /// <summary>
        /// Primary and backup files in the IsoUs folder. Both get the same two lines: total on
        /// seconds, then total work seconds.
        /// </summary>
        private string _PathFile;
        private string _PathFile_1;

        /// <summary>
        /// Session counters in seconds. They are never saved, so they restart from zero with each
        /// new instance.
        /// </summary>
        private int _ParzOn = 0; //Parziale accedenza
        private int _ParzWork = 0; //Parziale in marcia

        /// <summary>
        /// Totals in seconds, persisted by _SaveData and reloaded by _CreateFile.
        /// </summary>
        private uint _TotOn = 0;  //Totale accensione
        private uint _TotWork = 0; //Totale lavoro

        /// <summary>
        /// Seconds since the last save. Starting at 60 makes the first tick save at once (60+5 ≥
        /// 60). After that, a save happens every twelfth tick, which is every 60 seconds.
        /// </summary>
        private int _CountSave = 60; //Timout file scrittura

        /// <summary>
        /// Filled by SetBinding from MyGrid, then walked by SetAllStyleBinding.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        DispatcherTimer TimerWork = new DispatcherTimer();

        private System.Windows.Media.ImageBrush _BtnOk = new System.Windows.Media.ImageBrush();
        private System.Windows.Media.ImageBrush _BtnExit = new System.Windows.Media.ImageBrush();

        public ExtendedState()
        {
            // Created first because SetAllStyleBinding binds to it and SetStyle writes into it.
            MyCmdObj = new CmdObj();
            InitializeComponent();
            MyPanelStyle = new PanelStyle();
            // Order matters here. Elements are collected and bound to MyCmdObj first. MyPanelStyle
            // is loaded before InitStyle indexes it. SetStyle creates LedOn and LedOff before
            // SetImages reads them.
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();
            Translate();
            SetImages();

            // 5000 ms. The tick handler adds exactly 5 seconds per tick, so the interval and those
            // increments must change together.
            TimerWork.Interval = new TimeSpan(0, 0, 0, 0, 5000);
            TimerWork.Tick += new EventHandler(TimerWork_Tick);
            TimerWork.Start();

            _CheckDimension();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            string _Msg = Locale.Instance["@_RESET TOT COUNTER"];
            string _Caption = Locale.Instance["@_INFO"];
            MessageBoxResult _Msgrslt = MessageBox.Show(_Msg, _Caption, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes, MessageBoxOptions.ServiceNotification);

            if (_Msgrslt == MessageBoxResult.No)
                return;

            // Totals are cleared in memory only. Setting _CountSave to 60 forces the next tick to
            // write the zeros to both files and refresh the displayed totals.
            _TotOn = 0;
            _TotWork = 0;
            _CountSave = 60;

            _RestoreGrid();
        }

        private void PassWord_UsPassWordChanged(object sender, UsPassWordArgs e)
        {
            // A password level of 1 or higher is needed to confirm a reset.
            if (PassWord.PassWordLevelOk >= 1)
                BtnOk.IsEnabled = true;
            else
                BtnOk.IsEnabled = false;
        }
        
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            _RestoreGrid();
        }

        private void TimerWork_Tick(object sender, EventArgs e)
        {
            // Example: after 745 ticks _ParzOn is 3725 s, which is 1 h 2 min 5 s. It is shown as
            // "0:1:2", with no zero padding and leftover seconds dropped.
            _ParzOn += 5;
            _TotOn += 5;
            TimeSpan _Ts = TimeSpan.FromSeconds(_ParzOn);
            _ParTime[0] = _Ts.Days.ToString() + ":" + _Ts.Hours.ToString() + ":" + _Ts.Minutes.ToString();
            // Power-on time always grows, while work time grows only while the CNC status word
            // says run.
            if (MyIsoUs.UsCnCStatusWord.IsStatusRun)
            {
                _ParzWork += 5;
                _TotWork += 5;
            }
            _Ts = TimeSpan.FromSeconds(_ParzWork);
            _ParTime[1] = _Ts.Days.ToString() + ":" + _Ts.Hours.ToString() + ":" + _Ts.Minutes.ToString();

            _Ts = TimeSpan.FromSeconds(_TotOn);
            _TotTime[0] = _Ts.Days.ToString() + ":" + _Ts.Hours.ToString() + ":" + _Ts.Minutes.ToString();
            _Ts = TimeSpan.FromSeconds(_TotWork);
            _TotTime[1] = _Ts.Days.ToString() + ":" + _Ts.Hours.ToString() + ":" + _Ts.Minutes.ToString();

            _WriteTime();

            _CountSave += 5;
            if (_CountSave >= 60)
            {
                _CountSave = 0;
                _SaveData();
            }
            // Restarting reapplies the 5-second interval, counted from this moment.
            TimerWork.Interval = new TimeSpan(0, 0, 0, 0, 5000);
            TimerWork.Start();
        }

        private void MyIsoUs_UsSetStyle(object sender, StyleArgs e)
        {
            // SetStyle replaces LedOn and LedOff, so SetImages reassigns the indicators. They are
            // left in the stop state (stop on, run and pause off) until the next run or pause
            // event.
            this.SetStyle(e.NameStyle);
            SetImages();
        }
        private void MyIsoUs_RunStopChanged(object sender, BoolArgs e)
        {
            RunManagement(e.Value);
        }
        private void MyIsoUs_PauseChanged(object sender, PauseArgs e)
        {
            PauseManagement(e.Value);
        }
        private void TotalReset_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _ShowResetGrid();
        }

        public IsoUs IsoUsProcess
        {
            get { return MyIsoUs; }

            set
            {
                MyIsoUs = value;
                // Registers this control with the IsoUs instance and subscribes to its style,
                // run/stop and pause events.
                MyIsoUs.UsFrameworkComponents.Add(this);
                MyIsoUs.UsSetStyle += new EventHandler<UsWork.StyleArgs>(MyIsoUs_UsSetStyle);
                MyIsoUs.RunStopChanged += new EventHandler<UsWork.BoolArgs>(MyIsoUs_RunStopChanged);
                MyIsoUs.PauseChanged += new EventHandler<UsWork.PauseArgs>(MyIsoUs_PauseChanged);

                _PathFile = MyIsoUs.GetPathIsoUs + @"\_hrs.tim";
                _PathFile_1 = MyIsoUs.GetPathIsoUs + @"\_hrs_1.tim";

                PassWord.MyIso = MyIsoUs;
                PassWord.UsPassWordChanged += new EventHandler<UsPassWordArgs>(PassWord_UsPassWordChanged);
                // Must run after the paths above are set and PassWord is wired, since it reads
                // those files.
                _CreateFile();
            }
        }

        private void _CheckDimension()
        {
            // Portrait or square screens keep the sizes from XAML. Only landscape screens (width
            // greater than height) get these fixed image, button and font sizes.
            if (SystemParameters.PrimaryScreenWidth <= SystemParameters.PrimaryScreenHeight)
                return;

            ImgPause.Width = 28;
            ImgPause.Height = 28;
            ImgRun.Width = 28;
            ImgRun.Height = 28;
            ImgStop.Width = 28;
            ImgStop.Height = 28;
            LblReset.FontSize = 16;
            BtnOk.Width = 30;
            BtnOk.Height = 30;
            BtnExit.Width = 30;
            BtnExit.Height = 30;
            LblStop.FontSize = 14;
            LblRun.FontSize = 14;
            LblPause.FontSize = 14;
            LblParzOn.FontSize = 14;
            LblParzWork.FontSize = 14;
            LblTotOn.FontSize = 14;
            LblTotWork.FontSize = 14;
            TxtParzOn.FontSize = 14;
            TxtParzWork.FontSize = 14;
            TxtTotOn.FontSize = 14;
            TxtTotWork.FontSize = 14;
        }

        private void _RestoreGrid()
        {
            int _I;

            // Columns 0 to 3 hold the counters and column 4 holds the reset panel. Restoring gives
            // the four counter columns equal star widths and collapses column 4 to zero.
            for (_I = 0; _I < 4; _I++)
                GridTimes.ColumnDefinitions[_I].Width = new GridLength(1, GridUnitType.Star);

            GridTimes.ColumnDefinitions[4].Width = new GridLength(0);
        }

        private void _ShowResetGrid()
        {
            int _I;

            // This is the reverse of _RestoreGrid: the counter columns collapse and column 4 fills
            // the grid. The OK button state is re-evaluated from the current password level each
            // time the panel opens.
            for (_I = 0; _I < 4; _I++)
                GridTimes.ColumnDefinitions[_I].Width = new GridLength(0);

            GridTimes.ColumnDefinitions[4].Width = new GridLength(1, GridUnitType.Star);
            if (PassWord.PassWordLevelOk >= 1)
                BtnOk.IsEnabled = true;
            else
                BtnOk.IsEnabled = false;
        }

        private void _SaveData()
        {
            // Totals are written as plain decimal seconds, one per line, in the format _CreateFile
            // parses.
            string[] a = new string[2];
            a[0] = _TotOn.ToString();
            a[1] = _TotWork.ToString();
            // Any write error is swallowed. Counting goes on, and the next save is tried 60
            // seconds later.
            try
            {
                // Because both files get the same content, a damaged primary can be recovered from
                // the backup at the next load.
                File.WriteAllLines(_PathFile, a);
                File.WriteAllLines(_PathFile_1, a);
            }
            catch
            { }
        }

        private void _CreateFile()
        {
            // If only the backup exists, it is copied to rebuild the primary.
            if ((!File.Exists(_PathFile)) && File.Exists(_PathFile_1))
                File.Copy(_PathFile_1, _PathFile, true);

            // If neither file exists, a primary holding "0" and "0" is created.
            if (!File.Exists(_PathFile))
            {
                _TotTime[0] = "0";
                _TotTime[1] = "0";
                File.WriteAllLines(_PathFile, _TotTime);
            }

            // These file operations are outside any try, so an I/O error here propagates out of
            // the IsoUsProcess setter.
            _TotTime = File.ReadAllLines(_PathFile);
            try
            {
                // A non-numeric, negative or missing line (fewer than two lines) throws. The code
                // then falls back to the backup file, or to zero if the backup is also bad or
                // absent.
                _TotOn = uint.Parse(_TotTime[0]);
                _TotWork = uint.Parse(_TotTime[1]);
            }
            catch
            {
                if (!File.Exists(_PathFile_1))
                {
                    _TotOn = 0;
                    _TotWork = 0;
                }
                else
                {
                    _TotTime = File.ReadAllLines(_PathFile_1);
                    try
                    {
                        _TotOn = uint.Parse(_TotTime[0]);
                        _TotWork = uint.Parse(_TotTime[1]);
                    }
                    catch
                    {
                        _TotOn = 0;
                        _TotWork = 0;
                    }
                }
            }
            // _TotTime keeps the raw second counts until the first tick reformats it.
            _ParTime[0] = "0";
            _ParTime[1] = "0";
        }

        private void _WriteTime()
        {
            TxtParzOn.Content = _ParTime[0];
            TxtParzWork.Content = _ParTime[1];
            TxtTotOn.Content = _TotTime[0];
            TxtTotWork.Content = _TotTime[1];
        }

        private void SetImages()
        {
            // Initial state: stop LED on, run and pause LEDs off.
            ImgPause.Source = LedOff.Source;
            ImgRun.Source = LedOff.Source;
            ImgStop.Source = LedOn.Source;
        }

        private void PauseManagement(bool _Value)
        {
            if (!_Value)
                ImgPause.Source = LedOff.Source;
            else
                ImgPause.Source = LedOn.Source;
        }

        private void RunManagement(bool _Value)
        {
            // Run and stop LEDs are always opposite: false lights stop, true lights run.
            if (!_Value)
            {
                ImgRun.Source = LedOff.Source;
                ImgStop.Source = LedOn.Source;
            }
            else
            {
                ImgRun.Source = LedOn.Source;
                ImgStop.Source = LedOff.Source;
            }
        }

        private void Translate()
        {
            // Label texts come from Locale keys, so they follow the active language.
            LblParzOn.Content = Locale.Instance["@_PARZON"];
            LblParzWork.Content = Locale.Instance["@_PARZWORK"];
            LblTotOn.Content = Locale.Instance["@_TOTON"];
            LblTotWork.Content = Locale.Instance["@_TOTWORK"];
            LblReset.Content = Locale.Instance["@_RESET TIMES"];
            return;
        }

        private void InitStyle()
        {
            // In the constructor MyIsoUs is still null, so the style name is read with index 0,
            // and "Green" is the default.
            if (MyIsoUs == null)
                this.SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "Green", 0));
            else
                this.SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "Green", MyIsoUs.GetIndexCnC));
        }

        private void SetStyle(string NameStyle)
        {
            var _TmpObj = new object();

            // The chosen name is stored back at index 0.
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, 0);
            // Styles are looked up by style name and then by key. Assigning them to MyCmdObj
            // restyles every element bound in SetAllStyleBinding.
            _TmpObj = MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsGridStyle = (Style)_TmpObj;

            _TmpObj = MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmdObj.UsLabelCommandsStyle = (Style)_TmpObj;

            _TmpObj = MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)_TmpObj;

            //-------------------------------------------------------
            _TmpObj = MyPanelStyle[NameStyle]["LedOn"];
            // LED and button entries are Labels whose Content is an image file name under
            // UsStyles\Images in the current directory.
            Label _TmpLbl = (Label)_TmpObj;
            string imagepath = Environment.CurrentDirectory + @"\UsStyles\Images\" + _TmpLbl.Content.ToString();
            //-------------------------------------------------------
            _TmpObj = MyPanelStyle[NameStyle]["LedOff"];
            _TmpLbl = (Label)_TmpObj;
            string imagepath2 = Environment.CurrentDirectory + @"\UsStyles\Images\" + _TmpLbl.Content.ToString();
            //-------------------------------------------------------
            LedOn = new Image();
            LedOff = new Image();
            // Any failure loading button or LED images is rethrown as a new exception whose
            // message is prefixed with the control name.
            try
            {
                _TmpObj = MyPanelStyle[NameStyle]["ButtonGenericExit"];
                _TmpLbl = (Label)_TmpObj;
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _TmpLbl.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;

                _TmpObj = MyPanelStyle[NameStyle]["ButtonGenericOk"];
                _TmpLbl = (Label)_TmpObj;
                _BtnOk.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _TmpLbl.Content.ToString(), UriKind.Absolute));
                BtnOk.Background = _BtnOk;

                LedOn.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                LedOff.Source = new BitmapImage(new Uri(imagepath2, UriKind.Absolute));
            }
            catch (Exception E) { throw new Exception("UsExtendedState Image Load Error: " + E.Message); }
        }

        private void DynamicLoadStyles()
        {
            UsStyles Us = UsStyles.Instance;
            MyPanelStyle = Us.MyPanelStyle;
        }

        private void SetBinding()
        {
            GetAllBinding GB = new GetAllBinding(MyGrid, MyObjBind);
        }

        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            int i;
            for (i = 0; i < MyList.Count; i++)
            {
                // Each element's Style is bound to the MyCmdObj property named by its BindingName,
                // for example "UsGridStyle", so assigning that property restyles the element.
                Binding myBnd = new Binding(MyList[i].BindingName) { Source = MyCmdObj };
                var MyFrameElement = MyList[i].GetObjType as FrameworkElement;
                MyFrameElement.DataContext = MyCmdObj;
                MyFrameElement.SetBinding(FrameworkElement.StyleProperty, myBnd);
            }

            return;
        }

    }
}
