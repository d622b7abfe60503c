/*
 * Provides a WPF window where the operator enables and homes the machine's axes, either one axis
 * at a time or all axes through the buttons whose names end in 999. The constructor makes a CmdObj
 * as the binding source for styles and creates the enable and home managers, which receive the
 * button clicks. It then collects the named elements from the grid, hides the rows and controls
 * past the configured axis count, locks gantry slave axes and applies the stored style. Buttons
 * are found by name in MyObjBind, and the axis index is parsed from the text after "_Axis_". A
 * button's Tag holds its axis index, or -1 when SetButtonState must keep it disabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using UsWork;
using StyleProp;

namespace UsHoming
{
    /// <summary>
    /// UsHomingWindow.xaml 的互動邏輯
    /// </summary>
    public partial class UsHomingWindow : Window
    {
        /// <summary>
        /// Info button last passed to ShowInfo; LocationChanged reuses it to reposition the open
        /// info window.
        /// </summary>
        Button LastButton;
        /// <summary>
        /// These brushes are reused across style changes; SetStyle only replaces their ImageSource,
        /// and BtInfo is shared by all nine info buttons.
        /// </summary>
        ImageBrush BtStp = new ImageBrush();
        ImageBrush BtExit = new ImageBrush();
        ImageBrush BtInfo = new ImageBrush();
        /// <summary>
        /// Percent of the window height that one axis row takes; SetAxesName uses it to shrink the
        /// window for unused rows.
        /// </summary>
        const double _REDUCTION_PERC = 5.0;
        internal GestUsHoming MyGestUsHoming;
        internal CmdObj MyCmdObj;
        /// <summary>
        /// Recreated on every SetStyle from the LED image names of the chosen style.
        /// </summary>
        internal Image LedOn, LedOff;

        //命令的專屬Style
        internal PanelStyle MyPanelStyle;
        /// <summary>
        /// Name of the style applied most recently.
        /// </summary>
        internal string LastStyle;
        internal UsEnableManager MyEnableManager;
        internal UsHomeManager MyHomeManager;

        /// <summary>
        /// Null while no info window is open; ShowInfo creates it, closes it and resets it to null.
        /// </summary>
        internal UsHomingInfo MyInfo;
        /// <summary>
        /// Filled by SetBinding; every lookup of a control by name searches this list, so it must
        /// be filled before the steps that read it.
        /// </summary>
        internal List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

     public  UsHomingWindow(GestUsHoming _MyGestUsHoming)  
        {
            // 初始化。
            MyGestUsHoming = _MyGestUsHoming;
            // Must run before anything that touches the named controls from the XAML.
            InitializeComponent();
            //命令初始化

            MyCmdObj = new CmdObj(MyGestUsHoming.MyManager.MyIsoUs.UsConfig.NumberOfAxes, this);
            // Replaced by the shared style set in DynamicLoadStyles.
            MyPanelStyle = new PanelStyle();

            //建立調整使用物件
            MyEnableManager = new UsEnableManager(this);
            MyHomeManager = new UsHomeManager(this);

            Translate();
            // Hooks the style and notify events on the machine object; MyWindow_Closing removes
            // them again.
            InitVar();
            // Fills MyObjBind, which SetAxesName, SetAllStyleBinding and SetAxesGantry all search.
            SetBinding();
            SetAxesName();
            SetAllStyleBinding(MyObjBind);     //找出所需物件
            // Must precede InitStyle, because SetStyle indexes MyPanelStyle by style name.
            DynamicLoadStyles();
            InitStyle();                // 初始 style。
            // Runs after SetAxesName so the gantry caption and Tag -1 overwrite the axis caption
            // and index set there.
            SetAxesGantry();  //檢查GANTRY

            // Refreshed last, once Tags are final, so gantry-locked buttons stay disabled.
            MyEnableManager.RefreshEnable();
            MyHomeManager.RefreshHome();

        }

        //每次移動都要檢查是否有開啟InfoWindow
        private void MyWindow_LocationChanged(object sender, EventArgs e)
        {
            // ForceClose is false, so moving the window moves the info window to follow the last
            // button instead of closing it.
            if ( MyInfo != null) ShowInfo(LastButton, false);
        }

       //主要滑鼠+按鈕事件--------------------------START
        private void Info_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the info button of the axis already shown closes the info window; any other
            // info button moves it.
            ShowInfo((Button)sender, true);
        }
        private void Enable_Axis_999_Click(object sender, RoutedEventArgs e)
        {
            // The all-axes buttons bypass GetAxisIndex and go straight to the sequence methods.
            MyEnableManager.StartEnableSeq();
         }
        private void Home_Axis_999_Click(object sender, RoutedEventArgs e)
        {
            MyHomeManager.StartHomeSeq();
        }
        private void StopHoming_Click(object sender , RoutedEventArgs e)
        {
            // Stops both the enable and the homing activity at once.
            MyEnableManager.StopEnableAll();
            MyHomeManager.StopHomingAll();
        }
        private void Enable_Axis_Click(object sender, RoutedEventArgs e)
        {
            Button TempPB = (Button)sender;
            // For example, "Enable_Axis_3" gives 3; a name without "_Axis_" gives -1 and the click
            // is ignored.
            int i = GetAxisIndex(TempPB.Name);
            if (i < 0) return;
            MyEnableManager.StartEnable(i);
        }
        private void Home_Axis_Click(object sender, RoutedEventArgs e)
        {
            Button TempPB = (Button)sender;
            int i = GetAxisIndex(TempPB.Name);
            if (i < 0) return;
            MyHomeManager.StartHoming(i);
        }
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        //主要滑鼠+按鈕事件--------------------------END




        //主要視窗事件--------------------------START
        private void MyWindow_Closing(object sender, CancelEventArgs e)
        {
            // The refresh timers are stopped before the event handlers are detached.
            MyHomeManager.HomeRefreshTimer(false);
            MyEnableManager.EnableRefreshTimer(false);
            MyGestUsHoming.MyManager.MyIsoUs.UsSetStyle -=
                new EventHandler<StyleArgs>(MyIsoUs_UsSetStyle);
            MyGestUsHoming.MyManager.MyIsoUs.AxisEnabledChanged -=
                new EventHandler<HomingEnableArgs>(MyEnableManager.MyIsoUs_AxisEnabledChanged);
            MyGestUsHoming.MyManager.MyIsoUs.AxisHomeChanged -=
                new EventHandler<HomingEnableArgs>(MyHomeManager.MyIsoUs_AxisHomeChanged);
            MyGestUsHoming.MyManager.MyIsoUs.UsSetStyle -= new EventHandler<StyleArgs>(MyIsoUs_UsSetStyle);
            MyGestUsHoming.MyManager.MyIsoUs.UsNotifyChanged -= new EventHandler<UsNotify>(MyIsoUs_UsNotifyChanged);
            // Clearing HomeWin tells the owner that this window is gone.
            MyGestUsHoming.HomeWin = null;
        }
        private void MyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The DataContext is set only once the window has loaded.
            this.DataContext = MyCmdObj;
        }
    
        //主要視窗事件--------------------------END




        //AXES中事件--------------------------START

        private void MyIsoUs_UsSetStyle(object sender, StyleArgs e)
        {
            SetStyle(e.NameStyle);
        }
        private void MyIsoUs_UsNotifyChanged(object sender, UsNotify e)
        {
            // A home notification from the machine halts any running enable and homing sequences.
            if (e.NotifyType == IsoUs.UsNotifyType.Home)
            {
                MyEnableManager.StopEnableAll();
                MyHomeManager.StopHomingAll();
            }
        }

       //AXES中事件--------------------------END



        //設定GANTRY對應軸無法編輯
        private void SetAxesGantry()
        {
            // Builds one parameter name per axis, "GANTRY_" followed by that axis's configured
            // name.
            string[] Axes_Name = new string[MyGestUsHoming.MyManager.MyIsoUs.UsConfig.NumberOfAxes];
            int Value =0;

            for (int i = 0; i < Axes_Name.Length ; i++)
                Axes_Name[i] = "GANTRY_" + MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[i];

            for (int i = 0; i < Axes_Name.Length; i++)
            {
                // An axis with no such parameter is not part of a gantry and is skipped.
                if (MyGestUsHoming.MyManager.MyIsoUs.UsMachineParameters.GetParameterValueByName(Axes_Name[i], out Value) == false) continue;
                // A value equal to the axis's own index also leaves it alone; any other value is
                // read as the index of the axis it follows.
                if (Value == i) continue;
                // For example, axis 2 with value 1 gets a disabled enable button, Tag -1, and the
                // caption of the translated gantry word plus the name of axis 1.
                Button PB = GetButtonInstance("Enable_Axis_",i);
                PB.Tag = -1;
                PB.IsEnabled = false;
                string str_temp = Locale.Instance["@_GANTRY"] + " " + MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[Value];
                PB.Content = str_temp;
                
                // The home button keeps IsEnabled here, but Tag -1 makes SetButtonState disable it
                // from then on.
                PB = GetButtonInstance("Home_Axis_", i);
                PB.Tag = -1;
                PB.Content = str_temp;
            }
        }
        private void ShowInfo(Button _Te, bool ForceClose)
        {
            LastButton = _Te;
            int Index= GetAxisIndex(_Te.Name);
            // PointToScreen gives device pixels, and TransformFromDevice turns them into
            // device-independent units for positioning the info window.
            Point temp = _Te.PointToScreen(new Point(0, 0));   //可以算出左上角為軸距左上角的距離
            PresentationSource source = PresentationSource.FromVisual(MyGestUsHoming.MyManager);
            temp = source.CompositionTarget.TransformFromDevice.Transform(temp);
            // Aims at the vertical middle of the button.
            temp.Y += _Te.ActualHeight / 2;

            if (MyInfo == null)
            {
                MyInfo = new UsHomingInfo(this, temp,Index);
                MyInfo.Owner = this;
                MyInfo.Show();
            }
            else if (Index == MyInfo.AxisIndex && ForceClose)
            {
                MyInfo.Close();
                MyInfo = null;
            }
            else MyInfo.InfoMove(temp,Index);
        }
        internal bool CheckIfCncNotInRun()
        {
            //如果CNC狀態是RUN回FALSE
            if (MyGestUsHoming.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun) return false;
            return true;
        }
        internal Button GetButtonInstance(string _ButtonName, int _Index) 
        {
            // For example, "Home_Axis_" and 4 give "Home_Axis_4"; only elements whose exact type
            // is Button match, and null is returned when none does.
            _ButtonName = _ButtonName + _Index.ToString();
            for (int i = 0; i < MyObjBind.Count; i++)
            {
                object TempObj = MyObjBind[i].GetObjType;
                Type ObjType = TempObj.GetType();
                if (ObjType == typeof(Button))
                {
                    Button TempPB = (Button)TempObj;
                    if (TempPB.Name == _ButtonName) return TempPB;
                }
            }
            return null;
        }
        internal void SetButtonState(string _ButtonName, int _Index, bool _State)
        {
            Button TempPB = GetButtonInstance(_ButtonName, _Index);
            if (TempPB != null)
            {
                // A button without a Tag is left as it is; SetAxesName sets Tags only on visible
                // per-axis buttons.
                if (TempPB.Tag == null) return ;
                // Tag -1 marks a gantry-locked axis, which stays disabled whatever state is asked
                // for.
                if ((int)TempPB.Tag == -1) _State = false;
                TempPB.IsEnabled = _State;
            }
        }
        void InitVar()
        {
            //全部
            MyEnableManager.InitVar();
            // Both managers are initialised before the window subscribes to the machine events.
            MyHomeManager.InitVar();
            MyGestUsHoming.MyManager.MyIsoUs.UsSetStyle += new EventHandler<StyleArgs>(MyIsoUs_UsSetStyle);
            MyGestUsHoming.MyManager.MyIsoUs.UsNotifyChanged += new EventHandler<UsNotify>(MyIsoUs_UsNotifyChanged);
        }
        /// <summary>動態初始全部Style。</summary>
        void DynamicLoadStyles()
        {
            UsStyles TempStyleInit = UsStyles.Instance;
            // From here on MyPanelStyle is the shared instance held by UsStyles.
            MyPanelStyle = TempStyleInit.MyPanelStyle;
        }
        /// <summary>指定style 或依照使用者之前使用記錄初始style 。</summary>
        void InitStyle()
        {
            // Reads the style last saved for this CNC index, falling back to "UsGreen.xaml", and
            // applies it through SetStyle.
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml",
                MyGestUsHoming.MyManager.MyIsoUs.GetIndexCnC));
        }

        private void SetStyle(string NameStyle)
        {
            // In the designer no styles are loaded, so nothing is applied.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            // An open info window is restyled as well.
            if (MyInfo != null) MyInfo.SetStyle(NameStyle);

            LastStyle = NameStyle;

            //記錄
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle,
                MyGestUsHoming.MyManager.MyIsoUs.GetIndexCnC);


            //------------------------------
            MyCmdObj.UsGridStyle = (Style)MyPanelStyle[NameStyle]["MainGridStyle"];
            // Each of these CmdObj properties is a binding source named in MyObjBind, so setting
            // them restyles the bound elements.
            MyCmdObj.UsBorderNameAxesStyle = (Style)MyPanelStyle[NameStyle]["BorderNameAxesStyle"];
            MyCmdObj.UsLabelNameAxesStyle = (Style)MyPanelStyle[NameStyle]["LabelNameAxesStyle"];
            MyCmdObj.UsPlugInButtonStyle = (Style)MyPanelStyle[NameStyle]["PlugInButton"];
            MyCmdObj.UsLabelStyle = (Style)MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsTabItemStyle = (Style)MyPanelStyle[NameStyle]["TabItemStyle"];
            Storyboard STb = (Storyboard)MyPanelStyle[NameStyle]["ButtonActivated"];
            // Each manager gets its own clone of the storyboard, targeted at its own all-axes
            // button, so the two animations don't share one target.
            MyHomeManager.SeqHomingGo = STb.Clone();
            Storyboard.SetTarget(MyHomeManager.SeqHomingGo, Home_Axis_999);
            MyEnableManager.SeqEnablingGo = STb.Clone();
            Storyboard.SetTarget(MyEnableManager.SeqEnablingGo, Enable_Axis_999);
 
            //讀取燈號
            Label TempLabel = (Label)MyPanelStyle[NameStyle]["LedOn"];
            // The LED file name is the Content of a Label resource in the style, resolved under
            // UsStyles\Images in the current directory.
            string UsLedOnPath = Environment.CurrentDirectory + @"\UsStyles\Images\" + TempLabel.Content.ToString();
            TempLabel = (Label)MyPanelStyle[NameStyle]["LedOff"];
            string UsLedOffPath = Environment.CurrentDirectory + @"\UsStyles\Images\" + TempLabel.Content.ToString();
            LedOn = new Image();
            LedOff = new Image();
            try
            {
                LedOn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(UsLedOnPath, UriKind.Absolute));
                LedOff.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(UsLedOffPath, UriKind.Absolute));
            }
            catch (Exception e1)
            {
                // A failed LED image load is rethrown with the "Homing Image Load Error" prefix.
                throw new Exception("Homing Image Load Error: " + e1.Message);
            }

            //更換按鈕樣式
            TempLabel = (Label)MyPanelStyle[NameStyle]["ButtonStop"];
            // The stop, exit and info images are loaded without that wrapping.
            BtStp.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + TempLabel.Content.ToString(), UriKind.Absolute));
            Stop_Axis_999.Background = BtStp;
            TempLabel = (Label)MyPanelStyle[NameStyle]["ButtonGenericExit"];
            BtExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + TempLabel.Content.ToString(), UriKind.Absolute));
            BtnExit.Background = BtExit;
            TempLabel = (Label)MyPanelStyle[NameStyle]["ButtonGenericInfo"];
            BtInfo.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + TempLabel.Content.ToString(), UriKind.Absolute));

            // The nine info buttons get their image whatever the axis count is.
            Info_Axis_0.Background = BtInfo;
            Info_Axis_1.Background = BtInfo;
            Info_Axis_2.Background = BtInfo;
            Info_Axis_3.Background = BtInfo;
            Info_Axis_4.Background = BtInfo;
            Info_Axis_5.Background = BtInfo;
            Info_Axis_6.Background = BtInfo;
            Info_Axis_7.Background = BtInfo;
            Info_Axis_8.Background = BtInfo;


            MyCmdObj.SetHome = MyCmdObj.SetHome;
            MyCmdObj.SetEnable = MyCmdObj.SetEnable;
        }
        void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            //所有與style相關的物件都Binding  

            for (int i = 0; i < MyList.Count; i++)
            {
                // Binds each element's Style to the CmdObj property named by its BindingName.
                Binding MyBinding = new Binding(MyList[i].BindingName);
                MyBinding.Source = MyCmdObj;
                FrameworkElement MyFrameworkElement = MyList[i].GetObjType as FrameworkElement;
                MyFrameworkElement.SetBinding(FrameworkElement.StyleProperty, MyBinding);
            }
        }
        void SetBinding()
        {
            // The object is created only for its effect on MyObjBind, which it receives.
            new GetAllBinding(MyGrid,MyObjBind);
        }
      
        /// <summary>依據語言確定文字內容。</summary>
        void Translate()
        {
            // The texts come from Locale by key, in the current language.
            Title = Locale.Instance["@_HOMING AND ENABLE"];
            Home_Axis_999.Content = Locale.Instance["@_HOMING ALL"];
            LabelStop.Content = Locale.Instance["@_HOMESTOP"];
            Enable_Axis_999.Content = Locale.Instance["@_ENABLE ALL"];
            LabelExit.Content = Locale.Instance["@_EXIT"];
        }

        int GetAxisIndex(string Name)
        {
            //字串搜尋為_Axis_然後後面取數字出來(Enable_Axis_999)
            int temp = Name.IndexOf(@"_Axis_");
            if (temp < 0) return -1;

            // For example, "Enable_Axis_999" leaves "999", which parses to 999; int.Parse throws
            // if the rest isn't a number.
            Name = Name.Remove(0, temp + @"_Axis_".Length); //取出_ 後字串 比如說_Axis_8 會取出 8
            return int.Parse(Name);
        }
        void SetAxesName()
        {
            int AxesCount = MyGestUsHoming.MyManager.MyIsoUs.UsConfig.NumberOfAxes;
            // Keeps row 0 and one row per configured axis; with 6 axes, 3 rows are removed
            // starting at row 7.
            GridAxes.RowDefinitions.RemoveRange(AxesCount+1, 9 - AxesCount);
  
            double AxesHeight = this.Height * _REDUCTION_PERC / 100;
            // With a height of 800 and 6 axes, each row counts as 40, so the window shrinks by
            // 120.
            this.Height -= AxesHeight * (9 - AxesCount);
            
            for (int i = 0; i < MyObjBind.Count; i++)
            {
                object TempObj = MyObjBind[i].GetObjType;
                Type ObjType = TempObj.GetType();
                if (ObjType == typeof(Border))
                {
                    Border TempBorder= (Border)TempObj;
                    int Index = GetAxisIndex(TempBorder.Name.ToString());
                    // Borders not tied to an axis are left untouched.
                    if (Index == -1) continue;
                    if (Index < AxesCount) continue;
                    // Borders of axes past the configured count are collapsed.
                    TempBorder.Visibility = Visibility.Collapsed;      //將超過的軸長隱藏
                }
                if (ObjType == typeof(Label))
                {
                  
                    Label TempLabel = (Label)TempObj;
                    int Index = GetAxisIndex(TempLabel.Name.ToString());
                    if (Index == -1) continue;
                    if (Index >= AxesCount) { TempLabel.Visibility = Visibility.Collapsed; }
                    else
                    {
                        // Axis labels show the configured axis name.
                        TempLabel.Content = MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[Index];
                    }

                }
                if (ObjType == typeof(Button))
                {
                    Button TempPB = (Button)TempObj;
                    int Index = GetAxisIndex(TempPB.Name.ToString());
                    // The all-axes buttons and buttons without an axis in their name are skipped.
                    if (Index == 999 || Index == -1) continue;              //999為ALL 略掉
                    if (Index >= AxesCount) { TempPB.Visibility = Visibility.Collapsed; }   //將超過軸數的按鈕隱藏
                    else
                    {
                        // Info buttons keep their image and get no text or Tag.
                        if (TempPB.Name.Contains("Info_")) continue;
                        // The XAML Content is used as a Locale key, and the axis name is appended
                        // to the translation.
                        string str = Locale.Instance[TempPB.Content.ToString()];
                        TempPB.Content = str + MyGestUsHoming.MyManager.MyIsoUs.UsConfig.AxesName[Index];
                        // The Tag holds the axis index that SetButtonState and SetAxesGantry later
                        // rely on.
                        TempPB.Tag = Index;
                    }
                }
            }
        }

    }
}
