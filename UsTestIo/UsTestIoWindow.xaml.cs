/*
 * A WPF window for testing digital I/O. It shows digital inputs and outputs as LED images and
 * refreshes them every 100 ms through a dispatcher timer, with buttons that page or step through
 * them. A left click on an output label asks DigitalOutputs to set that output, and a right click
 * on any label opens an inline text box to rename it. Element styles are bound to properties of
 * MyCmdObj, which SetStyle fills from the chosen PanelStyle entry; the constructor order matters
 * because SetStyle needs MyCmdObj and MyPanelStyle, and the LED images exist before the I/O
 * helpers are built. On close, edited descriptions can be written back to the XML configuration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Win32;
using UsPlugIn;
using UsWork;
using StyleProp;

namespace UsTestIo
{
    public partial class UsTestIoWindow : Window
    {
        /// <summary>
        /// Owner of this window; Window_Closing clears its TestIoWin reference so the owner knows
        /// the window is gone.
        /// </summary>
        internal GestUsTestIo MyTestIo;
        /// <summary>
        /// Binding source for the Style of every collected element; SetStyle swaps its style
        /// properties to restyle the whole window.
        /// </summary>
        internal CmdObj MyCmdObj;
        PanelStyle MyPanelStyle;
        string[] _MyNamesOutputs;
        /// <summary>
        /// Both helpers receive this window in their constructors, so they are created only after
        /// the styles and LED images are set up.
        /// </summary>
        internal DigitalInputs MyDigitalInputs;
        internal DigitalOutputs MyDigitalOutputs;
        // led style
        internal Image LedOn = new Image();
        /// <summary>
        /// LedOn and LedOff have their Source set in SetStyle from the style's LedOn and LedOff
        /// entries.
        /// </summary>
        internal Image LedOff = new Image();

        /// <summary>
        /// Each brush gets its image in SetStyle; the page and step brushes are shared between the
        /// matching input and output buttons.
        /// </summary>
        ImageBrush _BtnExit = new ImageBrush();
        ImageBrush _BtnCancel = new ImageBrush();
        ImageBrush _BtnOk = new ImageBrush();

        ImageBrush _BtnInputPageP = new ImageBrush();
        ImageBrush _BtnInputPageM = new ImageBrush();
        ImageBrush _BtnInputM = new ImageBrush();
        ImageBrush _BtnInputP = new ImageBrush();

        // Gestione Binding e style
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        /// <summary>
        /// Polls the I/O state on the UI thread, so the Tick handler can touch controls directly.
        /// </summary>
        DispatcherTimer TimerReadIO = new DispatcherTimer();
        /// <summary>
        /// When true, Window_Closing calls SaveCfgIO before tearing down; the field is internal so
        /// other code in the assembly can set it.
        /// </summary>
        internal bool _SaveCfg = false;

        //===============================================================================
        public UsTestIoWindow(GestUsTestIo _MyTestIo)
        {
            // Assigned first because nearly every later step reads MyTestIo.MyManager.MyIsoUs.
            this.MyTestIo = _MyTestIo;

            InitializeComponent();
            // The description editor (text box plus OK/Cancel) starts hidden and is shown only
            // while renaming a label.
            InputFieldVisibility(Visibility.Hidden);

            // Must exist before SetAllStyleBinding, which uses it as both binding source and
            // DataContext.
            MyCmdObj = new CmdObj(this);

            MyPanelStyle = new PanelStyle();

            // gestione binding e style
            SetBinding();
            SetAllStyleBinding(MyObjBind);

            // Replaces the PanelStyle created above with the shared one from UsStyles; InitStyle
            // reads MyPanelStyle, so this call must come first.
            DynamicLoadStyles();
            InitStyle();
            SetToolTip();
            Translate();
            // init names outputs
            _MyNamesOutputs = MyTestIo.MyManager.MyIsoUs.UsConfig.GetNamesDigitalOutputs;

            // Created after InitStyle so LedOn and LedOff already have their images.
            MyDigitalInputs = new DigitalInputs(this);
            MyDigitalOutputs = new DigitalOutputs(this);

            // A 100 ms interval, so inputs and outputs are read about ten times per second.
            TimerReadIO.Interval = new TimeSpan(0, 0, 0, 0, 100);
            TimerReadIO.Start();
            TimerReadIO.Tick += new EventHandler(TimerReadIO_Tick);

            // Gives the PassWord type the same IsoUs instance used by this window.
            PassWord.MyIso = MyTestIo.MyManager.MyIsoUs;
        }

        // Labels set Out
        void LblOutput_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The cast assumes the handler is attached only to Label controls.
            Label Lbl = (Label)sender;
            MyDigitalOutputs.SetResOutput(Lbl);
        }

        void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // The first character of TextDescr.Tag routes the edit: "I" goes to the input helper,
            // and anything else to the output helper. Tag must be a non-empty value here.
            if (TextDescr.Tag.ToString().Substring(0, 1) == "I")
                MyDigitalInputs.GetNewDescription();
            else
                MyDigitalOutputs.GetNewDescription();
        }

        void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            InputFieldVisibility(Visibility.Hidden);
        }

        /// <summary>
        /// Cancels the whole text composition if any character in it is '=', so no '=' can be typed
        /// into a description.
        /// </summary>
        void TextDescr_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string str = e.Text;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (c == '=')
                {
                    e.Handled = true;
                    break;
                }
            }
        }

        void LblInput_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Label Lbl = (Label)sender;
            // Abilito la scrittura nel TextBox
            MyDigitalInputs.ChangeNameInput(Lbl);
        }

        void LblOutput_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Label Lbl = (Label)sender;
            // Abilito la scrittura nel TextBox
            MyDigitalOutputs.ChangeNameOutput(Lbl);
        }

        // Buttons
        void BtnOutputPageP_Click(object sender, RoutedEventArgs e)
        {
            // The page buttons move by 16 and the single-step buttons by 1. Each delta is passed
            // to SetNrOutputs or SetNrInputs.
            MyDigitalOutputs.SetNrOutputs(16);
        }

        void BtnOutputPageM_Click(object sender, RoutedEventArgs e)
        {
            MyDigitalOutputs.SetNrOutputs(-16);
        }

        void BtnOutputM_Click(object sender, RoutedEventArgs e)
        {
            MyDigitalOutputs.SetNrOutputs(-1);
        }

        void BtnOutputP_Click(object sender, RoutedEventArgs e)
        {
            MyDigitalOutputs.SetNrOutputs(1);
        }

        void BtnInputPageP_Click(object sender, RoutedEventArgs e)
        {
            MyDigitalInputs.SetNrInputs(16);
        }

        void BtnInputPageM_Click(object sender, RoutedEventArgs e)
        {
            MyDigitalInputs.SetNrInputs(-16);
        }

        void BtnInputM_Click(object sender, RoutedEventArgs e)
        {
            MyDigitalInputs.SetNrInputs(-1);
        }

        void BtnInputP_Click(object sender, RoutedEventArgs e)
        {
            MyDigitalInputs.SetNrInputs(1);
        }

        void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Saves first, then clears the owner's reference, then stops the timer and detaches its
        /// handler so no further ticks run.
        /// </summary>
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_SaveCfg)
                SaveCfgIO();

            MyTestIo.TestIoWin = null;

            TimerReadIO.Stop();
            // A new delegate for the same method on the same instance compares equal, so this
            // removes the handler added in the constructor.
            TimerReadIO.Tick -= new EventHandler(TimerReadIO_Tick);
        }

        /// <summary>
        /// Each tick reads inputs, then outputs.
        /// </summary>
        void TimerReadIO_Tick(object sender, EventArgs e)
        {
            MyDigitalInputs.ReadInputs();
            MyDigitalOutputs.ReadOutputs();
        }

        // Funzioni interne
        internal void PassWordRequired()
        {
            string msg = Locale.Instance["@_PASSWORD REQUIRED"];
            string caption = Locale.Instance["@_WARNING"];
            MessageBox.Show(msg, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Shows or hides the text box and both confirm buttons together.
        /// </summary>
        internal void InputFieldVisibility(Visibility _Vis)
        {
            TextDescr.Visibility = _Vis;
            BtnCancel.Visibility = _Vis;
            BtnOk.Visibility = _Vis;
        }

        /// <summary>
        /// Rewrites the DigitalInputs and DigitalOutputs sections of the current CNC's block in the
        /// configuration file from the names held in UsConfig.
        /// </summary>
        public void SaveCfgIO()
        {
            string NameIsoUsFile, PathTestIoFile;
            NameIsoUsFile = MyTestIo.MyManager.MyIsoUs.GetNameConfigIsoUs;
            PathTestIoFile = MyTestIo.MyManager.MyIsoUs.GetPathIsoUs + "\\" + NameIsoUsFile;

            XmlDocument xDoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            xDoc.XmlResolver = null;
            xDoc.Load(PathTestIoFile);
            XmlNode N0, N1, N2;

            N0 = xDoc.SelectSingleNode("UsConfiguration");
            // The CNC block is chosen by index, e.g. index 1 selects UserCnc_1 under
            // UsConfiguration. If a node is missing, SelectSingleNode returns null and the next
            // call throws.
            N1 = N0.SelectSingleNode("UserCnc_" + MyTestIo.MyManager.MyIsoUs.GetIndexCnC.ToString());
            // Inputs
            N2 = N1.SelectSingleNode("DigitalInputs");
            // RemoveAll drops both the child elements and the attributes of the section before it
            // is rebuilt.
            N2.RemoveAll();
            for (int i = 0; i < MyTestIo.MyManager.MyIsoUs.UsConfig.GetNamesDigitalInputs.Length; i++)
            {
                // Null names are skipped, so the saved indices can be sparse: names {"A", null,
                // "C"} produce Input elements with Index 0 and 2 only.
                if (MyTestIo.MyManager.MyIsoUs.UsConfig.GetNamesDigitalInputs[i] != null)
                {
                    XmlElement El = xDoc.CreateElement("Input");
                    El.SetAttribute("Index", i.ToString());
                    El.SetAttribute("Description", MyTestIo.MyManager.MyIsoUs.UsConfig.GetNamesDigitalInputs[i]);
                    N2.AppendChild(El);
                }
            }

            // Outputs
            N2 = N1.SelectSingleNode("DigitalOutputs");
            N2.RemoveAll();
            for (int i = 0; i < MyTestIo.MyManager.MyIsoUs.UsConfig.GetNamesDigitalOutputs.Length; i++)
            {
                if (MyTestIo.MyManager.MyIsoUs.UsConfig.GetNamesDigitalOutputs[i] != null)
                {
                    XmlElement El = xDoc.CreateElement("Output");
                    El.SetAttribute("Index", i.ToString());
                    El.SetAttribute("Description", MyTestIo.MyManager.MyIsoUs.UsConfig.GetNamesDigitalOutputs[i]);
                    N2.AppendChild(El);
                }
            }
            // Overwrites the same file it loaded.
            xDoc.Save(PathTestIoFile);
        }

        // Programma style caricato

        void DynamicLoadStyles()
        {
            UsStyles Styles = UsStyles.Instance;

            MyPanelStyle = Styles.MyPanelStyle;
        }

        void Translate()
        {
            this.Title = Locale.Instance["@_TEST IO MANAGER"];
            LblDI.Content = Locale.Instance["@_DI"];
            LblDO.Content = Locale.Instance["@_DO"];
        }

        void SetToolTip()
        {
            BtnExit.ToolTip = Locale.Instance["@_EXIT"];

            BtnInputP.ToolTip = Locale.Instance["@_INPUT P"];
            BtnInputM.ToolTip = Locale.Instance["@_INPUT M"];
            BtnInputPageP.ToolTip = Locale.Instance["@_INPUT PAGE P"];
            BtnInputPageM.ToolTip = Locale.Instance["@_INPUT PAGE M"];

            BtnOutputP.ToolTip = Locale.Instance["@_OUTPUT P"];
            BtnOutputM.ToolTip = Locale.Instance["@_OUTPUT M"];
            BtnOutputPageP.ToolTip = Locale.Instance["@_OUTPUT PAGE P"];
            BtnOutputPageM.ToolTip = Locale.Instance["@_OUTPUT PAGE M"];

            BtnCancel.ToolTip = Locale.Instance["@_CANCEL NEW DESCRIPTION"];
            BtnOk.ToolTip = Locale.Instance["@_CONFIRM NEW DESCRIPTION"];
        }

        void InitStyle()
        {
            // Reads the last style name stored for this CNC index, falling back to "UsGreen.xaml".
            string _NameStyle = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyTestIo.MyManager.MyIsoUs.GetIndexCnC);
            SetStyle(_NameStyle);
        }

        internal void SetStyle(string NameStyle)
        {
            // setto la nuova stringa ultimo stile
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyTestIo.MyManager.MyIsoUs.GetIndexCnC);

            // Looks up by style name, then by resource key; each cast fails if the entry is not a
            // Style.
            Object _oStyle = MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsGridStyle = (Style)_oStyle;

            _oStyle = MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)_oStyle;

            _oStyle = MyPanelStyle[NameStyle]["TextBoxStyle"];
            MyCmdObj.UsTextBox = (Style)_oStyle;

            _oStyle = MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmdObj.UsLabelCommandsStyle = (Style)_oStyle;

            // Sezione per immagini bottoni button
            try
            {
                // Sezione per immagini bottoni button
                _oStyle = MyPanelStyle[NameStyle]["ButtonGenericExit"];
                // Image entries are Labels whose Content is a file name, resolved under
                // UsStyles\Images in the process's current directory rather than the executable's
                // folder.
                Label _imgLab = (Label)_oStyle;
                _BtnExit.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _imgLab.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;

                _oStyle = MyPanelStyle[NameStyle]["ButtonGenericOk"];
                _imgLab = (Label)_oStyle;
                _BtnOk.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _imgLab.Content.ToString(), UriKind.Absolute));
                BtnOk.Background = _BtnOk;

                _oStyle = MyPanelStyle[NameStyle]["ButtonGenericRemove"];
                _imgLab = (Label)_oStyle;
                _BtnCancel.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _imgLab.Content.ToString(), UriKind.Absolute));
                BtnCancel.Background = _BtnCancel;

                _oStyle = MyPanelStyle[NameStyle]["ButtonGenericPageDown"];
                _imgLab = (Label)_oStyle;
                _BtnInputPageP.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _imgLab.Content.ToString(), UriKind.Absolute));
                BtnInputPageP.Background = _BtnInputPageP;
                BtnOutputPageP.Background = _BtnInputPageP;

                _oStyle = MyPanelStyle[NameStyle]["ButtonGenericPageUp"];
                _imgLab = (Label)_oStyle;
                _BtnInputPageM.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _imgLab.Content.ToString(), UriKind.Absolute));
                BtnInputPageM.Background = _BtnInputPageM;
                BtnOutputPageM.Background = _BtnInputPageM;

                _oStyle = MyPanelStyle[NameStyle]["ButtonFeedInc"];
                _imgLab = (Label)_oStyle;
                _BtnInputP.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _imgLab.Content.ToString(), UriKind.Absolute));
                BtnInputP.Background = _BtnInputP;
                BtnOutputP.Background = _BtnInputP;

                _oStyle = MyPanelStyle[NameStyle]["ButtonFeedDec"];
                _imgLab = (Label)_oStyle;
                _BtnInputM.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _imgLab.Content.ToString(), UriKind.Absolute));
                BtnInputM.Background = _BtnInputM;
                BtnOutputM.Background = _BtnInputM;

                _oStyle = MyPanelStyle[NameStyle]["LedOn"];
                _imgLab = (Label)_oStyle;
                string _Led1 = Environment.CurrentDirectory + @"\UsStyles\Images\" + _imgLab.Content.ToString();
                _oStyle = MyPanelStyle[NameStyle]["LedOff"];
                _imgLab = (Label)_oStyle;
                string _Led2 = Environment.CurrentDirectory + @"\UsStyles\Images\" + _imgLab.Content.ToString();
                LedOn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_Led1, UriKind.Absolute));
                LedOff.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_Led2, UriKind.Absolute));
            }
            catch (Exception _ex)
            {
                // Any load failure is rethrown as a new exception carrying only the original
                // message.
                throw new System.Exception("UsTestIo Image Load Error: " + _ex.Message);
            }
            // Assigns the property its own value, so its setter runs again after the style
            // properties have been replaced.
            MyCmdObj.DigitalInputStatus = MyCmdObj.DigitalInputStatus;
        }

        void SetBinding()
        {
            GetAllBinding MyGbind;
            // Each call adds the elements found in its grid to MyObjBind; only that side effect is
            // used, since MyGbind is overwritten each time.
            MyGbind = new GetAllBinding(MyGrid, MyObjBind);
            MyGbind = new GetAllBinding(MyGridInputs, MyObjBind);
            MyGbind = new GetAllBinding(MyGridOutputs, MyObjBind);
        }

        void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding MyB;
            for (int i = 0; i < MyList.Count; i++)
            {
                // The binding path comes from each element's BindingName, resolved against
                // MyCmdObj.
                MyB = new Binding(MyList[i].BindingName);
                MyB.Source = MyCmdObj;
                // Aggiunge il binding solo al FrameworkElement della lista
                FrameworkElement _FwkEl = MyList[i].GetObjType as FrameworkElement;
                _FwkEl.DataContext = MyCmdObj;
                _FwkEl.SetBinding(FrameworkElement.StyleProperty, MyB);
            }
        }
    }
}
