/*
 * A WPF dialog where the user picks a color for a button that belongs to another window. The
 * candidate color is held as BtnCurrent's background. Preset buttons, the default button and the
 * RGB plus/minus buttons all change it. _UpdateColors copies a solid brush into the three value
 * labels, and _UpdateFromRGB turns the labels back into a brush. Holding a plus/minus button
 * drives a DispatcherTimer that keeps stepping one channel. Only OK writes the color back to the
 * caller's button, and any close clears GeneralSet._MyColor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using StyleProp;
using System.Windows.Threading;
namespace UsSimulation
{
    /// <summary>
    /// Lógica de interacción para ColorsWindow.xaml
    /// </summary>
    public partial class ColorsWindow : Window
    {
        /// <summary>
        /// Filled by GetAllBinding in SetBinding and then read by SetAllStyleBinding, so those two
        /// calls must keep their order in the constructor.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        private Simulation3D MySimulation3D;
        private Button SetBtnColor;
        private GeneralSettingsWin GeneralSet;
        private string CTitle;
        System.Windows.Media.ImageBrush _BtnOk = new ImageBrush();
        System.Windows.Media.ImageBrush _BtnExit = new ImageBrush();
        /// <summary>
        /// A value of R=0, G=1, B=2 makes SetDefaultBtn use the canvas default brush instead of a
        /// solid color.
        /// </summary>
        Color Default;
        /// <summary>
        /// The label whose channel the repeat timer steps, and the direction of the step (true adds
        /// one, false subtracts one).
        /// </summary>
        Label _LblRgbColor;
        bool _IncMode = false; 
        DispatcherTimer TimerInc = new DispatcherTimer();
        public ColorsWindow(Simulation3D _MySimulation3D, GeneralSettingsWin _GeneralSet, Button _SetBtnColor, string _Title, Color _Default)
        {
            Default = _Default;
            MySimulation3D = _MySimulation3D;
            SetBtnColor = _SetBtnColor;
            GeneralSet = _GeneralSet;
            InitializeComponent();

            CTitle = _Title;
            // Starts from the caller's current brush. If that brush is not a SolidColorBrush,
            // _UpdateColors shows "..." in the labels.
            BtnCurrent.Background = SetBtnColor.Background;
            _UpdateColors();
            LblCurrent.Content = CTitle;

            SetBinding();
            SetAllStyleBinding(MyObjBind);
            SetStyle();
            SetDefaultBtn();

            // The handler is attached here, but the timer only starts in _TimerStart.
            TimerInc.Tick += TimerInc_Tick;
        }

        private void TimerInc_Tick(object sender, EventArgs e)
        {
            // The first tick arrives after the 1500 ms delay set in _TimerStart. From then on the
            // interval is 15 ms, so a held button steps once at once and then repeats quickly.
            TimerInc.Interval = new TimeSpan(0, 0, 0, 0, 15);
            _UpdateColorValue();
        }
        private void BtnDefault_Click(object sender, RoutedEventArgs e)
        {
            Button _Btn = (Button)sender;
            BtnCurrent.Background = _Btn.Background;
            LblCurrent.Content = CTitle + " (Default)";
            _UpdateColors();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Detaches the tick handler and clears the reference GeneralSet keeps in _MyColor.
            TimerInc.Tick -= TimerInc_Tick;
            GeneralSet._MyColor = null;
        }
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Only this path changes the caller's button; Exit and the window's close box leave it
            // as it was.
            SetBtnColor.Background = BtnCurrent.Background;
            Close();
        }
        private void BtnColor_Click(object sender, RoutedEventArgs e)
        {
            _SetCurrent((Button)sender);
        }
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void BtnRedM_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _TimerStart(LblValRed, false); 
        }
        private void BtnRedP_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _TimerStart(LblValRed, true);
        }
        private void BtnGreenM_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _TimerStart(LblValGreen, false);
        }
        private void BtnGreenP_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _TimerStart(LblValGreen, true);
        }
        private void BtnBlueM_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _TimerStart(LblValBlue, false);
        }
        private void BtnBlueP_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _TimerStart(LblValBlue, true);
        }
        /// <summary>
        /// A release on any of the plus/minus buttons ends the auto-repeat.
        /// </summary>
        private void Btn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            TimerInc.Stop();
        }
        private void _TimerStart(Label _Lbl, bool _Inc)
        {
            _LblRgbColor = _Lbl;
            _IncMode = _Inc;
            // Applies one step right away, before the timer's first tick.
            _UpdateColorValue();
            TimerInc.Interval = new TimeSpan(0, 0, 0, 0, 1500);
            TimerInc.Start();
        }
        private void _UpdateColorValue()
        {
            int _Value;
            // When the label shows "..." because the brush is not solid, parsing fails and the
            // plus/minus buttons change nothing.
            if (!int.TryParse(_LblRgbColor.Content.ToString(), out _Value))
                return;
            if (_IncMode)
                _Value++;
            else
                _Value--;

            // Keeps the channel within a byte, so 255 + 1 = 256 is held at 255, and 0 - 1 = -1 is
            // held at 0.
            if (_Value < 0) 
                _Value = 0;
            if (_Value > 255)
                _Value = 255;

            _LblRgbColor.Content = _Value.ToString();
            _UpdateFromRGB();

        }
        /// <summary>
        /// Rebuilds a solid brush from the three labels. If any label does not parse as a byte, the
        /// exception is swallowed and the brush stays as it was.
        /// </summary>
        private void _UpdateFromRGB()
        {
            try
            {
                byte _R = byte.Parse(LblValRed.Content.ToString());
                byte _G = byte.Parse(LblValGreen.Content.ToString());
                byte _B = byte.Parse(LblValBlue.Content.ToString());
                Color _MyColor = new Color();
                _MyColor = Color.FromRgb(_R, _G, _B);
                BtnCurrent.Background = new SolidColorBrush(_MyColor);
            }            
            catch
            {
                
            }
        }
        private void SetDefaultBtn()
        {
            if ((Default.R == 0) && (Default.G == 1) && (Default.B == 2))
                BtnDefault.Background = MySimulation3D._CanvasDefaultColor;
            else
                BtnDefault.Background = new SolidColorBrush(Default);
        }
        private void _SetCurrent(Button _Btn)
        {
            BtnCurrent.Background = _Btn.Background;
            LblCurrent.Content = CTitle + " (" + _Btn.Content + ")";
            _UpdateColors();
        }
        private void _UpdateColors()
        {
            try
            {
                Color _MyColor = new Color();
                // The cast throws for any brush that is not a SolidColorBrush. The catch below
                // then blanks the labels.
                _MyColor = ((System.Windows.Media.SolidColorBrush)BtnCurrent.Background).Color;

                LblValRed.Content = _MyColor.R.ToString();
                LblValGreen.Content = _MyColor.G.ToString();
                LblValBlue.Content = _MyColor.B.ToString();
                LblValRed.IsEnabled = true;

            }
            catch
            {
                LblValRed.Content = "...";
                LblValGreen.Content = "...";
                LblValBlue.Content = "...";
                LblValRed.IsEnabled = false;
            }

            
        }
        private void SetBinding()
        {
            GetAllBinding MyBinding = new GetAllBinding(MyGrid, MyObjBind);
        }
        internal void SetStyle()
        {
            // The style name is read from UsStyles settings under "Style", together with
            // "UsGreen.xaml" and the CNC index. It picks the MyPanelStyle entry whose labels hold
            // image file names.
            string MyStyle = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MySimulation3D.MyIsoUs.GetIndexCnC);

            try
            {
                Label MyImageLabel = (Label)MySimulation3D.MyPanelStyle[MyStyle]["ButtonGenericExit"];
                // The image path is the current directory, then UsStyles\Images, then the file
                // name held in the style label.
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + MyImageLabel.Content.ToString(), UriKind.Absolute)); ;
                BtnExit.Background = _BtnExit;

                MyImageLabel = (Label)MySimulation3D.MyPanelStyle[MyStyle]["ButtonGenericOk"];
                _BtnOk.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + MyImageLabel.Content.ToString(), UriKind.Absolute)); ;
                BtnOk.Background = _BtnOk;
            }
            catch (Exception ex)
            {
                // Any lookup or load failure is rethrown with a prefix, so the exception leaves
                // the constructor.
                throw new Exception("UsEditor Image Load Error: " + ex.Message);
            }

        }
        /// <summary>
        /// For each collected element, binds its Style property to the MyCmdObj property named by
        /// BindingName. MyCmdObj is also set as the element's DataContext.
        /// </summary>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            for (int i = 0; i < MyList.Count; i++)
            {
                Binding myBinding = new Binding(MyList[i].BindingName);
                myBinding.Source = MySimulation3D.MyCmdObj;
                FrameworkElement MyElement = MyList[i].GetObjType as FrameworkElement;
                MyElement.DataContext = MySimulation3D.MyCmdObj;
                MyElement.SetBinding(FrameworkElement.StyleProperty, myBinding);
            }
        }


    }
}
