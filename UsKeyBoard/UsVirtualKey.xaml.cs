/*
 * Turns on-screen key buttons into input for the G-code editor or, while the help window is open,
 * into keys for that window. Setting IsoUsProcess adds the control to the shared component list
 * and subscribes to style and registration events. The registration handler finds the editor that
 * PutKeyEditor later writes to. Key_Click handles each press: SHIFT switches letter case on the
 * command object, HELP opens or closes the help, and any other key is sent either as a KeyDown or
 * as text. Styles come from the shared panel style table and reach the buttons through bindings
 * built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using StyleProp;
using UsGcodeEditor;

namespace UsKeyBoard
{
    /// <summary>
    /// Tastiera virtuale: scrive nell'editor G-code, SHIFT maiuscole/minuscole, HELP apre l'help dei codici G
    /// (a help aperto i tasti vanno a WinGcodeHelp.PutKey)
    /// </summary>
    public partial class UsVirtualKey : UserControl
    {
        internal CmdObj MyCmdObj;
        internal PanelStyle MyPanelStyle;
        internal UsWork.IsoUs MyIsoUs;
        internal GcodeHelp MyGcodeHelp;
        internal WinGcodeHelp MyHelp = null;
        UsEditor MyUsEditor;
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        // tasti che l'editor riceve come tasti e non come testo
        static readonly Dictionary<string, Key> _EditorKeys = new Dictionary<string, Key>()
        {
            { "CR", Key.Enter }, { "BACK", Key.Back }, { "ESC", Key.Escape },
            { "UP", Key.Up }, { "DOWN", Key.Down }, { "PAGEUP", Key.PageUp }, { "PAGEDOWN", Key.PageDown }
        };

        public UsVirtualKey()
        {
            // Created before the binding steps because SetAllStyleBinding uses it as the source of
            // every Style binding.
            MyCmdObj = new CmdObj();
            InitializeComponent();
            // Runs after InitializeComponent so that MyGrid exists. DynamicLoadStyles must run
            // before InitStyle because SetStyle reads MyPanelStyle.
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();
        }

        public UsWork.IsoUs IsoUsProcess
        {
            get { return MyIsoUs; }
            set
            {
                MyIsoUs = value;
                // Registering here lets other components find this control in the shared list, in
                // the same way that this control finds the editor in MyIsoUs_UsRegisterComponents.
                MyIsoUs.UsFrameworkComponents.Add(this);
                MyIsoUs.UsSetStyle += new EventHandler<UsWork.StyleArgs>(MyIsoUs_UsSetStyle);
                MyIsoUs.UsRegisterComponents += new EventHandler<UsWork.GenArgs>(MyIsoUs_UsRegisterComponents);
                MyGcodeHelp = new GcodeHelp(MyIsoUs);
            }
        }

        #region Event
        void MyIsoUs_UsSetStyle(object sender, UsWork.StyleArgs e)
        {
            SetStyle(e.NameStyle);
        }

        void MyIsoUs_UsRegisterComponents(object sender, UsWork.GenArgs e)
        {
            // Takes the first component whose exact type is UsEditor, so subclasses do not match.
            // If none is found, MyUsEditor keeps its previous value, and PutKeyEditor does nothing
            // while that value is null.
            for (int i = 0; i < MyIsoUs.UsFrameworkComponents.Count; i++)
            {
                if (MyIsoUs.UsFrameworkComponents[i].GetType() == typeof(UsEditor))
                {
                    MyUsEditor = (UsEditor)MyIsoUs.UsFrameworkComponents[i];
                    return;
                }
            }
        }

        private void Key_Click(object sender, RoutedEventArgs e)
        {
            Button _Btn = (Button)sender;
            string _Key = _Btn.CommandParameter as string;
            // A button without a string CommandParameter sends its caption, so a button showing G
            // sends "G".
            if (_Key == null) _Key = _Btn.Content.ToString();
            switch (_Key)
            {
                // SHIFT and HELP are handled before the help check, so they keep working while the
                // help window is open. If Alpha equals its lowercase form it is switched to upper
                // case, otherwise to lower case.
                case "SHIFT":
                    if (MyCmdObj.Alpha == MyCmdObj.Alpha.ToLower()) MyCmdObj.SetUpper();
                    else MyCmdObj.SetLower();
                    return;
                case "HELP":
                    ShowHelp();
                    return;
            }
            // While the help window is open, every other key goes to it and the editor receives
            // nothing.
            if (MyHelp != null)
            {
                MyHelp.PutKey(_Key);
                return;
            }
            PutKeyEditor(_Key);
        }
        #endregion Event

        #region Methods
        void ShowHelp()
        {
            // A second HELP press closes the open window instead of opening another one.
            if (MyHelp != null)
            {
                MyHelp.Close();
                return;
            }
            MyHelp = new WinGcodeHelp(this);
            // MyIsoUs.Tag must hold the main Window for this cast to succeed.
            MyHelp.Owner = (Window)MyIsoUs.Tag;
            MyHelp.Show();
        }

        /// <summary>
        /// Invia il tasto all'editor come testo (TextInput) o come tasto (KeyDown)
        /// </summary>
        void PutKeyEditor(string _Key)
        {
            if (MyUsEditor == null) return;
            // Focus moves to the editor's text area first, and both kinds of raised event target
            // it, so keys land at its caret.
            IInputElement _Focus = MyUsEditor.GcodeTextEditor.TextArea;
            _Focus.Focus();
            Key _SysKey;
            // Keys listed in _EditorKeys become a KeyDown with timestamp 0 from the text area's
            // PresentationSource; for example, "BACK" raises Key.Back and "CR" raises Enter rather
            // than typing "CR".
            if (_EditorKeys.TryGetValue(_Key, out _SysKey))
            {
                KeyEventArgs _KeyArgs = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual((Visual)_Focus), 0, _SysKey);
                _KeyArgs.RoutedEvent = Keyboard.KeyDownEvent;
                _Focus.RaiseEvent(_KeyArgs);
                return;
            }
            // Every other string is typed as text through a TextInput event, so "X" or "10" is
            // inserted exactly as written.
            TextCompositionEventArgs _TextComp = new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, _Focus, _Key));
            _TextComp.RoutedEvent = TextCompositionManager.TextInputEvent;
            _Focus.RaiseEvent(_TextComp);
        }
        #endregion Methods

        #region Style
        void SetStyle(string NameStyle)
        {
            // In the designer no style is looked up.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            // Reads the entries MainGridStyle and ButtonCommandsStyle of the named style. Bound
            // elements take the new values through the bindings made in SetAllStyleBinding.
            MyCmdObj.UsGridStyle = (Style)MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
        }
        void InitStyle()
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            // The style name comes from the environment setting Style, with UsGreen.xaml used when
            // none is set.
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0));
        }
        void DynamicLoadStyles()
        {
            MyPanelStyle = UsStyles.Instance.MyPanelStyle;
        }
        void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding _MyBind;
            for (int i = 0; i < MyList.Count; i++)
            {
                // Each element gathered into MyObjBind gets its Style bound to the MyCmdObj
                // property named by BindingName, and also gets MyCmdObj as its DataContext.
                _MyBind = new Binding(MyList[i].BindingName);
                _MyBind.Source = MyCmdObj;
                FrameworkElement _MyCh = MyList[i].GetObjType as FrameworkElement;
                _MyCh.DataContext = MyCmdObj;
                _MyCh.SetBinding(FrameworkElement.StyleProperty, _MyBind);
            }
        }
        void SetBinding()
        {
            // MyGrid and MyObjBind are handed to GetAllBinding. The instance is not kept;
            // MyObjBind is what SetAllStyleBinding reads next.
            GetAllBinding _MyAllBind = new GetAllBinding(MyGrid, MyObjBind);
        }
        #endregion Style
    }
}
