/*
 * Shows a text log file in a window and lets the user switch between the current log and its
 * ".Bak" backup with one toggle button. The constructor's order matters: controls are created,
 * their style bindings are collected and bound to the panel's command object, the exit image and
 * texts are set, and only then is the log path read and the current log loaded. The toggle
 * button's Tag records which file is shown. Closing the window clears the panel's reference to it.
 */
namespace UsNotify {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using StyleProp;
    using System.IO;
    using System.Collections.Generic;

    /// <summary>
    /// Logica di interazione per ShowLogWindow.xaml
    /// </summary>
    public partial class ShowLogWindow : Window {
        /// <summary>
        /// Filled by GetAllBinding in SetBinding and read by SetAllStyleBinding, so SetBinding has
        /// to run first.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        private UsNotifyPanel MyNotify;
        private String _PathLog;
        private ImageBrush _BtnExit = new ImageBrush();

        public ShowLogWindow(UsNotifyPanel _MyNotify) {
            this.MyNotify = _MyNotify;
            this.InitializeComponent();
            this.SetBinding();
            this.SetAllStyleBinding(this.MyObjBind);
            this.SetStyle();
            this.Translate();
            this._PathLog = this.MyNotify.MyIsoUs.UsLogFile.PathUsLog;
            // The backup is checked only once, when the window opens; if it is missing, the toggle
            // stays hidden for the window's whole life.
            if (!System.IO.File.Exists(this._PathLog + ".Bak")) {
                this.BtnBack.Visibility = System.Windows.Visibility.Hidden;
            }

            this.LoadLog(false);
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e) {
            var _But = (Button)sender;
            // LoadLog stores the Tag as an int, so ToString gives "2" or "1". For example, with
            // the current log shown the Tag is 2, so a click loads path + ".Bak" and sets the Tag
            // to 1.
            if (_But.Tag.ToString() == "2") {
                this.LoadLog(true);
            } else {
                this.LoadLog(false);
            }
        }

        private void ShowWin_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            this.MyNotify.MyShowLog = null;
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void LoadLog(Boolean _Back) {
            // Clearing first means a missing file leaves the box empty instead of still showing
            // the previous file.
            this.TextLog.Text = "";

            String _File = this._PathLog;
            // The label and Tag flip before the file is checked, so a later click still toggles
            // even after a failed load.
            if (!_Back) {
                this.BtnBack.Content = "2";
                this.BtnBack.Tag = 2;
            } else {
                _File = _File + ".Bak";
                this.BtnBack.Content = "1";
                this.BtnBack.Tag = 1;
            }

            if (!System.IO.File.Exists(_File)) {
                String _Temp = Locale.Instance["@_FILE NOT FOUND"];
                _Temp = _Temp + "\n" + _File;
                String _Err = Locale.Instance["@_ERROR"];
                System.Windows.MessageBox.Show(_Temp, _Err, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            this.TextLog.Text = System.IO.File.ReadAllText(_File);
        }

        private void Translate() {
            this.Title = Locale.Instance["@_SHOW US LOG MANAGER"];
            this.BtnExit.ToolTip = Locale.Instance["@_EXIT"];
        }

        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList) {
            for (int i = 0; i < MyList.Count; i++) {
                Binding MyBinding = new Binding(MyList[i].BindingName) {
                    Source = this.MyNotify.MyCmdObj
                };

                // With `as`, any entry that is not a FrameworkElement becomes null, and the next
                // line then throws.
                FrameworkElement MyFrameworkElement = MyList[i].GetObjType as FrameworkElement;
                MyFrameworkElement.DataContext = this.MyNotify.MyCmdObj;
                MyFrameworkElement.SetBinding(FrameworkElement.StyleProperty, MyBinding);
            }
        }

        private void SetBinding() {
            var _GetAllBinding = new GetAllBinding(this.MyGrid, this.MyObjBind);
        }

        internal void SetStyle() {
            // The style file name falls back to "UsGreen.xaml" when no value is stored.
            string _N = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", this.MyNotify.MyIsoUs.GetIndexCnC);
            try {
                // The entry must be a Label whose Content names an image under UsStyles\Images in
                // the current directory. Any failure is rethrown with only its message, so the
                // constructor throws as well.
                object x = this.MyNotify.MyPanelStyle[_N]["ButtonGenericExit"];
                Label Tp = (Label)x;
                this._BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + Tp.Content.ToString(), UriKind.Absolute));
                this.BtnExit.Background = this._BtnExit;
            } catch (Exception Ex) {
                throw new Exception("UsNotify Image Load Error: " + Ex.Message);
            }
        }
    }
}
