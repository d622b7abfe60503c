/*
 * Shows the most recent notification of the CNC process in one label and opens a single log window
 * on demand. Setting IsoUsProcess registers the panel and subscribes it to style and notification
 * events. Each notification replaces the label text. Each style change restyles the panel and, if
 * it is open, the log window. Styles reach the elements through bindings to MyCmdObj built in the
 * constructor.
 */
namespace UsNotify {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using StyleProp;
    using UsWork;
    using CmdObj = UsExtendedPanelJog.CmdObj;

    /// <summary>
    /// Pannello notifiche: mostra l'ultima notifica IsoUs (UsNotifyChanged) e apre il log (ShowLogWindow)
    /// </summary>
    public partial class UsNotifyPanel : UserControl {
        internal IsoUs MyIsoUs;
        internal CmdObj MyCmdObj;
        internal PanelStyle MyPanelStyle;
        internal ShowLogWindow MyShowLog = null;
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        public UsNotifyPanel() {
            this.InitializeComponent();
            // Created after InitializeComponent but before SetBinding, since every Style binding
            // uses it as its source.
            this.MyCmdObj = new CmdObj();
            this.SetBinding();
            this.SetAllStyleBinding(this.MyObjBind);
            this.DynamicLoadStyles();
            this.InitStyle();
        }

        public IsoUs IsoUsProcess {
            get { return this.MyIsoUs; }
            set {
                this.MyIsoUs = value;
                this.MyIsoUs.UsFrameworkComponents.Add(this);
                this.MyIsoUs.UsSetStyle += new EventHandler<StyleArgs>(this.MyIsoUs_UsSetStyle);
                this.MyIsoUs.UsNotifyChanged += new EventHandler<UsWork.UsNotify>(this.MyIsoUs_UsNotifyChanged);
            }
        }

        private void MyIsoUs_UsNotifyChanged(object sender, UsWork.UsNotify e) {
            // Builds "type --> description" and appends " : tag" only when the tag is a string.
            // For example, description "A" with tag "B" gives "<type> --> A : B"; tags of any
            // other type are left out.
            String _Text = e.NotifyType.ToString() + " --> " + e.NotifyDescription;
            if (e.Tag is String) {
                _Text = _Text + " : " + e.Tag.ToString();
            }

            this.LabelNotify.Content = _Text;
        }

        private void MyIsoUs_UsSetStyle(object sender, StyleArgs e) {
            this.SetStyle(e.NameStyle);
            // The log window is restyled only while one exists.
            if (this.MyShowLog != null) {
                this.MyShowLog.SetStyle();
            }
        }

        private void BtnLog_Click(object sender, RoutedEventArgs e) {
            // If a log window already exists, it is brought forward instead of a second one being
            // opened.
            if (this.MyShowLog != null) {
                this.MyShowLog.Activate();
                return;
            }

            this.MyShowLog = new ShowLogWindow(this);
            // MyIsoUs.Tag must hold the main Window for this cast to succeed.
            this.MyShowLog.Owner = (Window)this.MyIsoUs.Tag;
            this.MyShowLog.Show();
        }

        private void DynamicLoadStyles() {
            this.MyPanelStyle = UsStyles.Instance.MyPanelStyle;
        }

        private void InitStyle() {
            if (DesignerProperties.GetIsInDesignMode(this)) {
                return;
            }

            // The caption and tooltip come from the locale table. Then the style named by the
            // Style setting is applied, or UsGreen.xaml when the setting is unset.
            this.BtnLog.Content = Locale.Instance["@_LOG"];
            this.BtnLog.ToolTip = Locale.Instance["@_SHOW US LOG MANAGER"];
            this.SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0));
        }

        private void SetStyle(string NameStyle) {
            if (DesignerProperties.GetIsInDesignMode(this)) {
                return;
            }

            // Reads four entries of the named style and assigns them to MyCmdObj, where the
            // bindings pick them up.
            this.MyCmdObj.UsGridStyle = (Style)this.MyPanelStyle[NameStyle]["MainGridStyle"];
            this.MyCmdObj.UsBorderStyle = (Style)this.MyPanelStyle[NameStyle]["BorderMonitorStyle"];
            this.MyCmdObj.UsLabelStyle = (Style)this.MyPanelStyle[NameStyle]["LabelMonitorStyle"];
            this.MyCmdObj.UsButtonCommandsStyle = (Style)this.MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
        }

        private void SetBinding() {
            var _GetAllBinding = new GetAllBinding(this.MyGrid, this.MyObjBind);
        }

        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList) {
            for (int i = 0; i < MyList.Count; i++) {
                // Each collected element binds its Style to the MyCmdObj property named by
                // BindingName and gets MyCmdObj as its DataContext.
                Binding MyBinding = new Binding(MyList[i].BindingName) {
                    Source = this.MyCmdObj
                };

                FrameworkElement MyFrameworkElement = MyList[i].GetObjType as FrameworkElement;
                MyFrameworkElement.DataContext = this.MyCmdObj;
                MyFrameworkElement.SetBinding(FrameworkElement.StyleProperty, MyBinding);
            }
        }
    }
}
