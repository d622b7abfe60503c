/*
 * Provides a pop-up window for manual jogging of the axis selected on the host UsJog panel. From
 * it the user can send the axis to a typed target, step the handwheel multiplier, and switch
 * between absolute and incremental jog. The constructor fills the style-binding list, binds
 * styles, subscribes to AbsRelChanged and computes the screen position, which Loaded then applies.
 * Closing clears the host's reference to the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using StyleProp;
using UsWork;
using CmdObj = UsExtendedPanelJog.CmdObj;
namespace UsPanelJog
{
    /// <summary>
    /// Interaction logic for ManualCommands.xaml
    /// </summary>
    public partial class ManualCommands : Window
    {
        UsJog MyJog;
        /// <summary>
        /// Top-left corner of the host grid in device-independent units. It is computed by
        /// SetPosition during construction and applied in Loaded.
        /// </summary>
        Point _targetPoints;
        /// <summary>
        /// Starts empty. SetBinding fills it from MyGrid, then SetAllStyleBinding binds each
        /// entry's Style.
        /// </summary>
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        public ManualCommands(UsJog _MyJog)
        {
            MyJog = _MyJog;
            InitializeComponent();
            // Must run before SetAllStyleBinding, which would otherwise loop over an empty list.
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            InitStyle();
            InitIsoUs();
            SetToolTip();
            SetPosition();
        }
       private void BtnGoMan_Click(object sender, RoutedEventArgs e)
        {
            if (GoManValue.Text == "") return;
            double dbl_value;
            // Empty or unparsable input is ignored. Decimal and thousands separators follow
            // MyJog.MyIsoUs.NewProvider, and exponent notation is accepted.
            if (!double.TryParse(GoManValue.Text, NumberStyles.Float | NumberStyles.AllowThousands, MyJog.MyIsoUs.NewProvider, out dbl_value)) return;
            MyJog.MyIsoUs.UsAxesManualJog.MoveAxisToTarget(dbl_value, MyJog.MyIsoUs.UsAxesManualJog.SelectAxisForJog);
        }
       private void GoManValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            MyJog.MyIsoUs.UsUtility.CheckIsNumeric(e, GoManValue.Text, true, true);
        }
       private void MyManualCommands_Loaded(object sender, RoutedEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden; 
            // Places the window over the host grid's top-left corner and matches the grid's width.
            this.Top = _targetPoints.Y;
            this.Left = _targetPoints.X;
            this.Width = MyJog.MyGrid.ActualWidth;
        }
       private void BtnSelInc_Click(object sender, RoutedEventArgs e)
        {
            int int_temp = MyJog.MyIsoUs.UsAxesManualJog.HandWheelMultiplier;
            // A zero multiplier is treated as 1, so it becomes 10 instead of staying at 0.
            if(int_temp==0) int_temp=1;
            int_temp *= 10;
            // This makes the multiplier cycle 1, 10, 100, 1000, then 1, because 1000 * 10 = 10000
            // exceeds 1000 and resets to 1.
            if (int_temp > 1000) int_temp = 1;
            MyJog.MyIsoUs.UsAxesManualJog.HandWheelMultiplier = int_temp;
        }
       private void MyManualCommands_Closed(object sender, EventArgs e)
        {
            // Lets the host know the window is closed so it no longer holds this instance.
            MyJog.MyManualWindow = null;
        }
        private void AbsIncJog_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled keeps the checkbox from toggling itself. IsChecked is set
            // only in InitIsoUs and MyIsoUs_AbsRelChanged, so the shown state follows
            // AbsoluteRelativeJog.
            e.Handled = true;
            MyJog.MyIsoUs.UsAxesManualJog.AbsoluteRelativeJog = !MyJog.MyIsoUs.UsAxesManualJog.AbsoluteRelativeJog;
        }
        private void SetCkBox()
        {
            // Checked shows the incremental label; unchecked shows the absolute label.
            if (AbsIncJog.IsChecked == true) AbsIncJog.Content = Locale.Instance["@_INC"]; else AbsIncJog.Content = Locale.Instance["@_ABS"];
        }
        void MyIsoUs_AbsRelChanged(object sender, UsWork.BoolArgs e)
        {
            AbsIncJog.IsChecked = e.Value;
            SetCkBox();
        }
        void SetPosition()
        {
            Point _sourcePoints = MyJog.MyGrid.PointToScreen(new Point(0,0));
            PresentationSource pres = PresentationSource.FromVisual(MyJog.MyGrid);
            // PointToScreen returns device pixels. TransformFromDevice converts them to WPF units,
            // so Top and Left stay correct on scaled displays.
            _targetPoints = pres.CompositionTarget.TransformFromDevice.Transform(_sourcePoints);
        }
        void SetToolTip()
        {
            AbsIncJog.ToolTip = Locale.Instance["@_TOOL TIP ABS INC JOG"];
            BtnSelInc.ToolTip = Locale.Instance["@_TOOL TIP SEL INC"];
            BtnGoMan.ToolTip = Locale.Instance["@_TOOL TIP GO MAN"];
        }
        void InitStyle()
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            // Reads the stored style name for this CNC index, defaulting to "Green", and writes it
            // back through SetStyle.
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "Green", MyJog.MyIsoUs.GetIndexCnC));
            BtnGoMan.Background = MyJog._BtnGoMan;
            BtnSelInc.Background = MyJog._BtnSelP;
        }
        void InitIsoUs()
        {
            MyJog.MyIsoUs.AbsRelChanged += new EventHandler<UsWork.BoolArgs>(MyIsoUs_AbsRelChanged);
            AbsIncJog.IsChecked = MyJog.MyIsoUs.UsAxesManualJog.AbsoluteRelativeJog;
            if (AbsIncJog.IsChecked == true) AbsIncJog.Content = Locale.Instance["@_INC"]; else AbsIncJog.Content = Locale.Instance["@_ABS"];
            // Enables the go button only if the selected axis is enabled in the status word when
            // the window opens.
            BtnGoMan.IsEnabled = MyJog.MyIsoUs.UsCnCStatusWord.IsStatusEnableAxes[MyJog._AxisIndexSelected];  

        }
        internal void SetStyle(string NameStyle)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyJog.MyIsoUs.GetIndexCnC);
        }
        void SetBinding()
        {
            // The GetAllBinding constructor fills MyObjBind from MyGrid; the instance itself is
            // not kept.
            GetAllBinding MyBind = new GetAllBinding(MyGrid, MyObjBind);
        }
        void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding styleBinding = null;
            for (int i = 0; i < MyList.Count; i++)
            {
                styleBinding = new Binding(MyList[i].BindingName);
                styleBinding.Source = MyJog.MyCmdObj;
                // Each entry's GetObjType must be a FrameworkElement. Its Style is bound to the
                // property named by BindingName on MyCmdObj, which is also set as its DataContext.
                FrameworkElement temp = MyList[i].GetObjType as FrameworkElement;
                temp.DataContext = MyJog.MyCmdObj;
                temp.SetBinding(FrameworkElement.StyleProperty, styleBinding);
            }
        }
    }
}
