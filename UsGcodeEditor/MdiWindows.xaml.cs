/*
 * A WPF window lets the user type G-code or a script, send it to the editor's CNC runner, and stop
 * it, enabling or disabling its Start, Start Script and Exit buttons as the run state and axis
 * readiness change. The constructor binds control styles to the editor's command object,
 * subscribes to three runner events, loads button images for the saved style, and restores the
 * last submitted text. The _IsThis flag records whether a run was started from this window; a run
 * start reported while it is false closes the window. On close the last submission is saved, the
 * editor's window reference is cleared and the handlers are removed.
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
using System.ComponentModel;

namespace UsGcodeEditor
{
    /// <summary>
    /// Logica di interazione per MdiWindows.xaml
    /// </summary>
    public partial class MdiWindows : Window
    {
        UsEditor MyUsEditor;
        /// <summary>
        /// Passed to GetAllBinding together with MyGrid in SetBinding, then read by
        /// SetAllStyleBinding to bind each element's Style.
        /// </summary>
        List<StyleProp.AutomaticSetBinding> MyObjBind = new List<StyleProp.AutomaticSetBinding>();
        /// <summary>
        /// These brushes are created once in InitStyle, and SetStyle only swaps their ImageSource,
        /// so SetStyle must not run before InitStyle.
        /// </summary>
        ImageBrush _BtnExit;
        ImageBrush _BtnRun;
        ImageBrush _BtnRunScript;
        ImageBrush _BtnStop;

        /// <summary>
        /// Set just before this window submits text, and cleared when the editor refuses the
        /// submission or a run-stop event with false arrives; RunManagement uses it to tell this
        /// window's runs from others.
        /// </summary>
        bool _IsThis= false;

        /// <summary>
        /// Holds the text of the last submission; it stays null until Start or Start Script is
        /// pressed, and then _SaveText leaves the stored value untouched.
        /// </summary>
        string _LastUsed = null;

        public MdiWindows(UsEditor _MyUsEditor)
        {
            MyUsEditor = _MyUsEditor;

			// InitializeComponent must come first because SetBinding, the style and translation
			// steps all use MyGrid, the buttons and the labels it creates.
			InitializeComponent();

            SetBinding();
            SetAllStyleBinding(MyObjBind);

            InitStyle();
            Translate();

            CheckAxes();
            _GetLastGcodeString();
        }

        /// <summary>
        /// A script start or end is handled exactly like a G-code run start or end.
        /// </summary>
        private void MyIsoUs_ScriptChanged(object sender, UsWork.BoolArgs e)
        {
            RunManagement(e.Value);
        }

        private void BtnRunScript_Click(object sender, RoutedEventArgs e)
        {
            RunScriptManagement();
        }

        private void BtnRun_Click(object sender, RoutedEventArgs e)
        {
            RunMdiManagement();
        }

        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            MyUsEditor.MyIsoUs.UsGcodeRun.StopGcode();
        }

        /// <summary>
        /// Both start buttons follow axis readiness, and RefreshButtons may then disable Start
        /// again while the CNC is paused.
        /// </summary>
        private void MyIsoUs_AllAxesReadyChanged(object sender, UsWork.BoolArgs e)
        {
            BtnRun.IsEnabled = e.Value;
            BtnRunScript.IsEnabled = e.Value;

            RefreshButtons();
        }

        private void MyIsoUs_RunStopChanged(object sender, UsWork.BoolArgs e)
        {
            RunManagement(e.Value);
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Saving happens before the handlers are detached, and the editor's window reference
            // is cleared so the editor no longer reaches a closed window.
            _SaveText();

            MyUsEditor.MyMdiWindow = null;

            // A new delegate instance still removes the subscription because delegates compare
            // equal by target and method.
            MyUsEditor.MyIsoUs.RunStopChanged -= new EventHandler<UsWork.BoolArgs>(MyIsoUs_RunStopChanged);
            MyUsEditor.MyIsoUs.ScriptChanged -= new EventHandler<UsWork.BoolArgs>(MyIsoUs_ScriptChanged);
            MyUsEditor.MyIsoUs.AllAxesReadyChanged -= new EventHandler<UsWork.BoolArgs>(MyIsoUs_AllAxesReadyChanged);
        }

        private void MyTextMdi_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            MyTextMdi.SelectionStart = 0;
            MyTextMdi.SelectionLength = MyTextMdi.Text.Length;
        }

        /// <summary>
        /// Line breaks are turned into the "(CR)" token so multi-line text is stored as one value,
        /// for example "G0 X10\r\nG1 Y5" becomes "G0 X10(CR)G1 Y5"; _GetLastGcodeString reverses
        /// this.
        /// </summary>
        private void _SaveText()
        {
            if (_LastUsed == null) return;

            string Conv = _LastUsed;
            Conv = Conv.Replace("\r\n", "(CR)");
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("MdiLastGcodeUsed", Conv, MyUsEditor.MyIsoUs.GetIndexCnC);
        }

        private void _GetLastGcodeString()
        {
            try
            {
                // The stored text is upper-cased on load, so lowercase commands come back in
                // uppercase; any exception while reading leaves the box empty.
                string Conv = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("MdiLastGcodeUsed", "", MyUsEditor.MyIsoUs.GetIndexCnC).ToUpper();
                Conv = Conv.Replace("(CR)", "\r\n");
                MyTextMdi.Text = Conv;
            }
            catch
            {
                MyTextMdi.Text = "";
            }
        }

        #region Private Function
        /// <summary>
        /// Three cases: a start not from this window closes it; a start from this window locks
        /// Start, Exit and Start Script; an end (false) clears _IsThis and RunFromMDI and unlocks
        /// all three.
        /// </summary>
        private void RunManagement(bool _Value)
        {
            if (!_IsThis & _Value)
            {
                MyUsEditor.RunFromMDI = false;
                Close();
            }
            else if (_Value)
            {
                BtnRun.IsEnabled = false;
                BtnExit.IsEnabled = false;
                BtnRunScript.IsEnabled = false;

                RefreshButtons();
            }
            else
            {
                _IsThis = false;
                MyUsEditor.RunFromMDI = false;

                BtnRun.IsEnabled = true;
                BtnExit.IsEnabled = true;
                BtnRunScript.IsEnabled = true;

                RefreshButtons();
            }
        }

        private void RunScriptManagement()
        {
            _LastUsed = MyTextMdi.Text;

            // The flag is set before the call so a start event raised while the editor is still
            // handling the text is treated as this window's; it is reset when the editor returns
            // false.
            _IsThis = true;
            if (!MyUsEditor.RunScriptManagement(MyTextMdi.Text)) _IsThis = false;
        }

        private void RunMdiManagement()
        {
            _LastUsed = MyTextMdi.Text;

            _IsThis = true;
            if (!MyUsEditor.RunMdiManagement(MyTextMdi.Text)) _IsThis = false;
        }

        /// <summary>
        /// Builds one line per compiler error from its ErrorType; an empty array shows an empty
        /// message box.
        /// </summary>
        private void ShowErrors(UsWork.IsoUs.UsErrorCompiler[] MyErr)
        {
            string ErrorStr = "";
            for (int index = 0; index < MyErr.Length; index++)
                ErrorStr += MyErr[index].ErrorType + "\n";

            MessageBox.Show(ErrorStr, StyleProp.Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Error);
        }
        
        private void CheckAxes()
        {
            // Sets the initial state of both start buttons from axis readiness; Exit is left
            // enabled.
            BtnRun.IsEnabled = MyUsEditor.MyIsoUs.UsAxesHomingEnable.AllAxesReady;
            BtnRunScript.IsEnabled = MyUsEditor.MyIsoUs.UsAxesHomingEnable.AllAxesReady;

            RefreshButtons();
        }

        /// <summary>
        /// Translate message
        /// </summary>
        private void Translate()
        {
            LabelRun.Content = StyleProp.Locale.Instance["@_START"];
            LabelRunScript.Content = StyleProp.Locale.Instance["@_START SCRIPT"];
            LabelStop.Content = StyleProp.Locale.Instance["@_STOP"];

            BtnExit.ToolTip = StyleProp.Locale.Instance["@_EXIT"];

            this.Title = StyleProp.Locale.Instance["@_MDI COMMANDS"];
        }

        #region Style Management
        private void InitStyle()
        {
            _BtnExit = new ImageBrush();
            _BtnRun = new ImageBrush();
            _BtnRunScript = new ImageBrush();
            _BtnStop = new ImageBrush();

            #region Event Initialize
            // Events are subscribed before the design-mode check, so they are attached even when
            // image loading is skipped.
            MyUsEditor.MyIsoUs.RunStopChanged += new EventHandler<UsWork.BoolArgs>(MyIsoUs_RunStopChanged);
            MyUsEditor.MyIsoUs.ScriptChanged += new EventHandler<UsWork.BoolArgs>(MyIsoUs_ScriptChanged);
            MyUsEditor.MyIsoUs.AllAxesReadyChanged += new EventHandler<UsWork.BoolArgs>(MyIsoUs_AllAxesReadyChanged);
            #endregion

            if (DesignerProperties.GetIsInDesignMode(this)) return;

            //Lettura del Valore xml
            SetStyle(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "Green", MyUsEditor.MyIsoUs.GetIndexCnC));
        }

        /// <summary>
        /// Set panel style
        /// </summary>
        /// <param name="NameStyle">style name</param>
        internal void SetStyle(string NameStyle)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            //Save Style Name
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyUsEditor.MyIsoUs.GetIndexCnC);
            try
            {
                //Set Command Style
                Label MyTmpSrc = (Label)(MyUsEditor.MyPanelStyle[NameStyle])["ButtonGenericExit"];
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + MyTmpSrc.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;

                MyTmpSrc = (Label)(MyUsEditor.MyPanelStyle[NameStyle])["ButtonStop"];
                _BtnStop.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + MyTmpSrc.Content.ToString(), UriKind.Absolute));
                BtnStop.Background = _BtnStop;

                MyTmpSrc = (Label)(MyUsEditor.MyPanelStyle[NameStyle])["ButtonStart"];
                _BtnRun.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + MyTmpSrc.Content.ToString(), UriKind.Absolute));
                BtnRun.Background = _BtnRun;

                MyTmpSrc = (Label)(MyUsEditor.MyPanelStyle[NameStyle])["ButtonScript"];
                _BtnRunScript.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + MyTmpSrc.Content.ToString(), UriKind.Absolute));
                BtnRunScript.Background = _BtnRunScript;
            }
            catch (Exception ex)
            {
                // Any lookup, cast or load failure is rethrown with this prefix and RefreshButtons
                // is skipped; the original exception is not kept as an inner exception.
                throw (new Exception("UsEditor Image Load Error: " + ex.Message));
            }

            RefreshButtons();
        }

        private void RefreshButtons()
        {
            // Start is disabled only when all axes are ready and the CNC is paused; this method
            // never enables any button.
            if(MyUsEditor.MyIsoUs.UsAxesHomingEnable.AllAxesReady)
            {
                if (MyUsEditor.MyIsoUs.UsCnCStatusWord.IsStatusPause) BtnRun.IsEnabled = false;
            }
        }
        #endregion
        #region Binding Management
        private void SetBinding()
        {
            StyleProp.GetAllBinding _MyAllBind = new StyleProp.GetAllBinding(MyGrid, MyObjBind);
        }

        /// <summary>
        /// Ricerca tutti gli elementi da modificare nella struttura dell'oggetto grafico e setta il Binding
        /// utilizzando il parametro testuale "Value.Nomeelemento"
        /// </summary>
        /// <param name="MyList">Elementi da associare</param>
        private void SetAllStyleBinding(List<StyleProp.AutomaticSetBinding> MyList)
        {
            for (int index = 0; index < MyList.Count; index++)
            {
                // The binding path comes from the element's BindingName and its source is the
                // editor's command object, so the element's Style follows that property.
                Binding MyBind = new Binding(MyList[index].BindingName);
                MyBind.Source = MyUsEditor.MyCmdObj;

                FrameworkElement MyElm = MyList[index].GetObjType as FrameworkElement;

                MyElm.DataContext = MyUsEditor.MyCmdObj;

                MyElm.SetBinding(FrameworkElement.StyleProperty, MyBind);
            }
        }
        #endregion
        #endregion
    }
}
