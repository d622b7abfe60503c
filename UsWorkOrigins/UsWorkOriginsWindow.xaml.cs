/*
 * Runs a WPF window for browsing, activating and editing per-axis work origins, each origin set
 * picked by an index clamped to 0–255. The constructor builds MyCmdObj as the shared binding
 * source, collects the style bindings, loads the styles, and then pushes the starting index to the
 * controller; the steps must run in that order. IndexOrigins is the browsed index, and its setter
 * reloads that set's values from file into MyCmdObj.AxesOriginValue. _OldOrigins caches the last
 * active origins, so controller change events redraw only when a value differs. Every write goes
 * through SetToPosition, which sends values to the CPU and saves them only at password level 1 or
 * higher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UsWork;
using StyleProp;
using UsCommands;

namespace UsWorkOrigins
{
    /// <summary>
    /// Logica di interazione per UsWorkOriginsWindow.xaml
    /// </summary>
    public partial class UsWorkOriginsWindow : Window
    {
        #region VARIABILI
        //----------------------------------------------------
        internal GestUsWorkOrigins MyGestUsWork;
        /// <summary>
        /// Sized from the configured axis count. It is the explicit Source of every style binding
        /// and becomes the DataContext on Loaded, and its AxesOriginValue strings are what _SetIdx
        /// parses back into numbers.
        /// </summary>
        internal CmdObj MyCmdObj;
        internal PanelStyle MyPanelStyle;
        /// <summary>
        /// Each helper receives this window and gets its InitVar call from this window's InitVar.
        /// </summary>
        private UsResetValue MyResetValue;
        private UsSetFromValue MySetFromValue;
        private UsSetActualPosition MySetActualPosition;
        private UsFromFiles MyLoadSave;
        internal UsCommandsBar MyCommandBar;

        /// <summary>
        /// SetBinding fills this list and SetAllStyleBinding reads it, so SetBinding must run first
        /// or no element gets a style binding.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        /// <summary>
        /// The brushes are kept as fields, and each SetStyle call only swaps their ImageSource
        /// before assigning them as button backgrounds.
        /// </summary>
        private ImageBrush _BtnIdxM = new ImageBrush();
        private ImageBrush _BtnIdxP = new ImageBrush();
        private ImageBrush _BtnSetIdx = new ImageBrush();
        private ImageBrush _BtnExit = new ImageBrush();
        private ImageBrush _BtnLoad = new ImageBrush();
        private ImageBrush _BtnSave = new ImageBrush();
        //----------------------------------------------------
        #endregion

        #region COSTRUTTORE
        //----------------------------------------------------
        public UsWorkOriginsWindow(GestUsWorkOrigins _MyGestUsWork)
        {
            // Every later step reaches the controller through this reference, so it must be set
            // before anything else.
            MyGestUsWork = _MyGestUsWork;

            // Named controls used by Translate, SetBinding and the rest exist only after this
            // call.
            InitializeComponent();

            // Must exist before SetAxesName, SetAllStyleBinding and InitVar, because the
            // IndexOrigins setter in InitVar writes origin strings into it.
            MyCmdObj = new CmdObj(MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes, this);
            // DynamicLoadStyles later replaces this instance with the shared StyleProp one.
            MyPanelStyle = new PanelStyle();

            MyResetValue = new UsResetValue(this);
            MySetFromValue = new UsSetFromValue(this);
            MySetActualPosition = new UsSetActualPosition(this);
            MyLoadSave = new UsFromFiles(this);

            // The order matters: SetBinding fills MyObjBind before SetAllStyleBinding uses it,
            // InitVar allocates _OldOrigins, and DynamicLoadStyles must run before InitStyle
            // because SetStyle indexes MyPanelStyle by style name.
            Translate();
            SetBinding();
            SetAxesName();
            InitVar();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();

            // The directory sits under the controller's base path, and CheckWorksOrigins creates
            // it when it is missing.
            PathOrigins = MyGestUsWork.MyManager.MyIsoUs.GetPathIsoUs + "\\_UsPlugInData\\_UsWorksOrigins";
            CheckWorksOrigins();

            SetToolTip();
            // MyCommandBar stays null if no registered component has exactly the UsCommandsBar
            // type.
            GetCommandBar();
            // Activates the index read in InitVar, using the strings that the IndexOrigins setter
            // has already loaded into MyCmdObj.
            _SetIdx();
            // InitVar set _OldOrigins to zeros, so this call redraws only when some active origin
            // is non-zero.
            ShowActualOrigins();
        }
        //----------------------------------------------------
        #endregion

        #region EVENTI
        //----------------------------------------------------
        #region EVENTS PANEL
        //----------------------------------------------------
        /// <summary>
        /// Imposta il testo della checkbox di preset a SET
        /// </summary>
        private void SetPreset_Unchecked(object sender, RoutedEventArgs e)
        {
            // The checkbox label shows SET when unchecked and PRESET when checked.
            SetPreset.Content = Locale.Instance["@_SET"];
        }
        //----------------------------------------------------
        /// <summary>
        /// Imposta il testo della checkbox di preset a PRESET
        /// </summary>
        private void SetPreset_Checked(object sender, RoutedEventArgs e)
        {
            SetPreset.Content = Locale.Instance["@_PRESET"];
        }

        void InputAxis_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox _Temp = (TextBox)sender;

            // Filtering of typed characters is handed to the shared utility, which gets the event
            // together with the text already in the box.
            MyGestUsWork.MyManager.MyIsoUs.UsUtility.CheckIsNumeric(e, _Temp.Text, true, true);
        }
        //----------------------------------------------------
        #endregion

        #region EVENT BUTTON HANDLERS
        //----------------------------------------------------
        /// <summary>
        /// Chiusura della finestra
        /// </summary>
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
        //----------------------------------------------------
        private void MyIsoUs_AxesOriginsValueChanged(object sender, OffsetArgs e)
        {
            // Raised by the controller. ShowActualOrigins redraws only if the active origins
            // differ from the cached copy.
            ShowActualOrigins();
        }
        //----------------------------------------------------
        private void BtnIdxM_Click(object sender, RoutedEventArgs e)
        {
            // The setter clamps, so pressing minus at 0 stays at 0. This only browses and reloads
            // values; BtnSetIdx is what activates the index.
            IndexOrigins--;
        }
        //----------------------------------------------------
        private void BtnIdxP_Click(object sender, RoutedEventArgs e)
        {
            IndexOrigins++;
        }
        //----------------------------------------------------
        private void BtnSetIdx_Click(object sender, RoutedEventArgs e)
        {
            _SetIdx();
        }
        //----------------------------------------------------
        private void _SetIdx()
        {
            // Example: index 3 showing "10.5", "0" and "-2" becomes [10.5, 0, -2], which is sent
            // as origin 3. The strings are parsed with NewProvider, the same provider
            // SetOriginsAxesValues formats with, and a non-numeric string makes double.Parse
            // throw.
            MyGestUsWork.MyManager.MyIsoUs.UsOffsetAndOrigins.IndexOrigin = IndexOrigins;
            LabelIndexSetted.Content = IndexOrigins;

            double[] OriginValues = new double[MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes];
            for (int i = 0; i < MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes; i++) OriginValues[i] = double.Parse(MyCmdObj.AxesOriginValue[i], MyGestUsWork.MyManager.MyIsoUs.NewProvider);

            SetToPosition(OriginValues, IndexOrigins);
        }
        //----------------------------------------------------
        private void MyIsoUs_UsSetStyle(object sender, StyleArgs e)
        {
            SetStyle(e.NameStyle);
        }
        //----------------------------------------------------
        private void MyWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clears the owner's window reference and detaches the origin-change handler added in
            // InitVar.
            MyGestUsWork.WorkWin = null;
            MyGestUsWork.MyManager.MyIsoUs.AxesOriginsValueChanged -= new EventHandler<OffsetArgs>(MyIsoUs_AxesOriginsValueChanged);
        }
        //----------------------------------------------------
        private void MyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The style bindings carry their own Source, so they work before this DataContext is
            // set.
            DataContext = MyCmdObj;
        }
        #endregion

        #region PROPRIETà
        //---------------------------------------------
        private string[] SetOriginsValue
        {
            // The array is replaced as a whole, never per element.
            get
            {
                return MyCmdObj.AxesOriginValue;
            }
            set
            {
                MyCmdObj.AxesOriginValue = value;
            }
        }

        /// <summary>
        /// This is the browsed index. The index actually active in the controller is shown
        /// separately in LabelIndexSetted.
        /// </summary>
        private int _IndexOrigins = 0;
        internal int IndexOrigins
        {
            get
            {
                return _IndexOrigins;
            }
            set
            {
                // Example: 300 becomes 255 and -1 becomes 0. The setter reloads from file even
                // when the value has not changed.
                if (value > 255) value = 255;
                if (value < 0) value = 0;

                _IndexOrigins = value;

                LabelNumberIndex.Content = _IndexOrigins;
                SetOriginsAxesValues();
            }
        }
        #endregion
        //---------------------------------------------
        #region USER_CODE
        //----------------------------------------------------
        /// <summary>
        /// Resetta il vettore degli zero pezzo precedente
        /// </summary>
        internal void _ResetOld()
        {
            // double.MinValue acts as a marker that makes the next ShowActualOrigins see a change
            // and redraw, unless an origin is itself double.MinValue.
            for (int i = 0; i < _OldOrigins.Length; i++) _OldOrigins[i] = double.MinValue;
        }

        /// <summary>
        /// Allocated in InitVar with one slot per configured axis; it must exist before
        /// ShowActualOrigins or _ResetOld runs.
        /// </summary>
        double[] _OldOrigins;
        //----------------------------------------------------
        /// <summary>
        /// Mostra il valore dello zero pezzo
        /// </summary>
        internal void ShowActualOrigins()
        {
            bool changed = false;

            // The loop runs over _OldOrigins.Length, so the returned array needs at least as many
            // entries as there are axes. Every entry is copied even after a change is found, which
            // keeps the cache complete. The redraw shows the browsed IndexOrigins set.
            double[] _Origins = MyGestUsWork.MyManager.MyIsoUs.UsOffsetAndOrigins.GetCurrentOriginSetted();
            for (int i = 0; i < _OldOrigins.Length; i++)
            {
                if (_OldOrigins[i] != _Origins[i]) changed = true;
                _OldOrigins[i] = _Origins[i];
            }

            //se lo zero pezzo è cambiato mostro i valori
            if (changed)
            {
                SetOriginsAxesValues();
            }
        }
        //----------------------------------------------------
        /// <summary>
        /// Imposta l'azzeramento di un asse a mezzo del valore inserito
        /// </summary>
        /// <param name="_OriginValue">Valore dell'asse da impostare</param>
        /// <param name="_OriginIndex">Indice dello zero pezzo</param>
        /// <param name="_AxisIndex">Indice dell'asse</param>
        internal void SetAxisOriginFromValue(double _OriginValue, int _OriginIndex, int _AxisIndex)
        {
            // Reads the whole set for the index, overwrites one axis, and writes the whole set
            // back. Example: [10, 20, 30] with axis 1 set to 5 becomes [10, 5, 30].
            double[] _Val = MyGestUsWork.MyManager.MyIsoUs.UsOffsetAndOrigins.GetCurrentOrigins(_OriginIndex);
            _Val[_AxisIndex] = _OriginValue;

            //memorizzo i parametri nel file
            SetToPosition(_Val, _OriginIndex);
        }
        //----------------------------------------------------
        /// <summary>
        /// Imposta l'azzeramento di un asse alla posizione attuale
        /// </summary>
        /// <param name="_OriginIndex">Indice dello zero pezzo</param>
        /// <param name="_AxisIndex">Indice dell'asse</param>
        internal void SetAxisOriginToCurrentPosition(int _OriginIndex, int _AxisIndex)
        {
            // The axis's demand position becomes its origin, while the other axes keep their
            // stored values.
            double _Pos = MyGestUsWork.MyManager.MyIsoUs.UsAxesValue.ReadDemandPosition(_AxisIndex);
            double[] _Val = MyGestUsWork.MyManager.MyIsoUs.UsOffsetAndOrigins.GetCurrentOrigins(_OriginIndex);
            _Val[_AxisIndex] = _Pos;

            SetToPosition(_Val, _OriginIndex);
        }
        //----------------------------------------------------
        private void SetToPosition(double[] _Val, int _OriginIndex)
        {
            // Values always go to the CPU. SaveZeri runs only at PassWordLevelOk of 1 or more;
            // otherwise the change is sent but not saved. PassWord.MyIso is assigned in InitVar.
            MyGestUsWork.MyManager.MyIsoUs.MyMaster.GetLink.MyCpu.ZeroPezzo(_Val, _OriginIndex);
            //se il livello di sicurezza è all right salvo l'attuale posizione
            if (PassWord.PassWordLevelOk >= 1)
            {
                MyGestUsWork.MyManager.MyIsoUs.MyMaster.GetLink.MyCpu.SaveZeri(null, _OriginIndex);
            }
        }
        //----------------------------------------------------
        /// <summary>
        /// Legge i valori di zero pezzo dal file ed imposta la lista
        /// </summary>
        internal void SetOriginsAxesValues()
        {
            // Reads the browsed index from file and formats each value with NewProvider, so
            // _SetIdx can parse the strings back with the same provider.
            double[] _Val = MyGestUsWork.MyManager.MyIsoUs.UsOffsetAndOrigins.GetOriginsFromUsFile(IndexOrigins);

            string[] res = new string[_Val.Length];
            for (int i = 0; i < _Val.Length; i++)
                res[i] = _Val[i].ToString(MyGestUsWork.MyManager.MyIsoUs.NewProvider);

            SetOriginsValue = res;
        }
        //----------------------------------------------------
        /// <summary>
        /// Individua il command bar
        /// </summary>
        private void GetCommandBar()
        {
            // Matches the exact runtime type, so a subclass is not picked up, and the first match
            // wins.
            for (int i = 0; i < MyGestUsWork.MyManager.MyIsoUs.UsFrameworkComponents.Count; i++)
            {
                Type t = MyGestUsWork.MyManager.MyIsoUs.UsFrameworkComponents[i].GetType();
                if (t == typeof(UsCommandsBar))
                {
                    MyCommandBar = ((UsCommandsBar)MyGestUsWork.MyManager.MyIsoUs.UsFrameworkComponents[i]);
                    return;
                }
            }
        }
        //----------------------------------------------------
        /// <summary>
        /// Setta i nomi degli assi
        /// </summary>
        private void SetAxesName()
        {
            string _app = "";
            // The names are joined with no separator; for example, "X", "Y" and "Z" give "XYZ".
            for (int i = 0; i < MyGestUsWork.MyManager.MyIsoUs.UsConfig.AxesName.Length; i++) _app += MyGestUsWork.MyManager.MyIsoUs.UsConfig.AxesName[i];
            MyCmdObj.AxesName = _app;
        }
        //----------------------------------------------------
        /// <summary>
        /// Imposta i tooltip dei pulsanti
        /// </summary>
        private void SetToolTip()
        {
            BtnIdxM.ToolTip = Locale.Instance["@_INDEX ORIGIN -"];
            BtnIdxP.ToolTip = Locale.Instance["@_INDEX ORIGIN +"];
            BtnSetIdx.ToolTip = Locale.Instance["@_SET ACTUAL INDEX"];
        }
        //----------------------------------------------------
        private void CheckWorksOrigins()
        {
            // The Exists check skips the call when the folder is already there. CreateDirectory
            // also creates any missing parent folders.
            if (!Directory.Exists(PathOrigins)) Directory.CreateDirectory(PathOrigins);
        }

        internal string PathOrigins;
        /// <summary>
        /// Setta lo stile della finestra prendendolo dalle risorse
        /// </summary>
        /// <param name="NameStyle">Nome dello stile da impostare</param>
        private void SetStyle(string NameStyle)
        {
            //------------------------------------------------------
            #region GESTIONE DEI FILE DI STILE ALTERNATIVI
            //------------------------------------------------------
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyGestUsWork.MyManager.MyIsoUs.GetIndexCnC);
            //------------------------------------------------------
            #endregion
            //------------------------------------------------------
            #region APPLICAZIONE ELEMENTI DI STILE ALLA FINESTRA
            //--
            Object _Res_Object;
            //-- Stile per la grid principale
            _Res_Object = MyPanelStyle[NameStyle]["MainGridStyle"];
            // Each resource is cast to Style, so a resource of another type throws
            // InvalidCastException. Elements bound in SetAllStyleBinding pick up these values by
            // property name.
            MyCmdObj.UsGridStyle = (Style)_Res_Object;

            //-- Stile per la checkbox
            _Res_Object = MyPanelStyle[NameStyle]["CheckBoxStyle"];
            MyCmdObj.UsCheckBox = (Style)_Res_Object;

            //-- Stile per l'etichetta dei nomi degli assi
            _Res_Object = MyPanelStyle[NameStyle]["LabelNameAxesStyle"];
            MyCmdObj.UsLabelNameAxesStyle = (Style)_Res_Object;

            //-- Stile per le etichette generiche
            _Res_Object = MyPanelStyle[NameStyle]["LabelHomeStyle"];
            MyCmdObj.UsLabelStyle = (Style)_Res_Object;

            //-- Stile per le etichette dei comandi
            _Res_Object = MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmdObj.UsLabelCommandStyle = (Style)_Res_Object;

            //-- Stile per la border dei nomi degli assi
            _Res_Object = MyPanelStyle[NameStyle]["BorderStyle"];
            MyCmdObj.UsBorderNameAxesStyle = (Style)_Res_Object;

            //-- Stile per la border dell'incremento
            _Res_Object = MyPanelStyle[NameStyle]["BorderInc"];
            MyCmdObj.UsBorderInc = (Style)_Res_Object;

            //-- Stile per l'etichetta dell'incremento
            _Res_Object = MyPanelStyle[NameStyle]["LabelInc"];
            MyCmdObj.UsLabelInc = (Style)_Res_Object;

            //-- Stile per i pulsanti di Comando
            _Res_Object = MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)_Res_Object;

            //-- Stile per i TabItem
            _Res_Object = MyPanelStyle[NameStyle]["TabItemStyle"];
            MyCmdObj.UsTabItemStyle = (Style)_Res_Object;

            //-- Stile per il pulsante di comando PlugIn
            _Res_Object = MyPanelStyle[NameStyle]["PlugInButton"];
            MyCmdObj.UsPlugInButtonStyle = (Style)_Res_Object;

            //-- Stile per la TextBox
            _Res_Object = MyPanelStyle[NameStyle]["TextBoxStyle"];
            MyCmdObj.UsTextBox = (Style)_Res_Object;

            #region Aggiorno Button Generics

            //--------------------------------------
            //-- Ok
            _Res_Object = MyPanelStyle[NameStyle]["ButtonGenericOk"];
            // These label resources hold an image file name in Content, and the URI is built as
            // CurrentDirectory\UsStyles\Images\ followed by that name; for example, "img.png"
            // gives "<cwd>\UsStyles\Images\img.png".
            Label _GenLabel = (Label)_Res_Object;

            _BtnSetIdx.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _GenLabel.Content.ToString(), System.UriKind.Absolute));
            BtnSetIdx.Background = _BtnSetIdx;

            //--------------------------------------
            //-- Exit
            _Res_Object = MyPanelStyle[NameStyle]["ButtonGenericExit"];
            _GenLabel = (Label)_Res_Object;

            _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _GenLabel.Content.ToString(), System.UriKind.Absolute));
            BtnExit.Background = _BtnExit;

            //--------------------------------------
            //-- Aggiorno i Buttons relativi all'indice e lo zero
            try
            {
                //-- BtnIdxP
                _Res_Object = MyPanelStyle[NameStyle]["ButtonFeedInc"];
                _GenLabel = (Label)_Res_Object;

                _BtnIdxP.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _GenLabel.Content.ToString(), System.UriKind.Absolute));
                BtnIdxP.Background = _BtnIdxP;

                //-- BtnIdxM
                _Res_Object = MyPanelStyle[NameStyle]["ButtonFeedDec"];
                _GenLabel = (Label)_Res_Object;

                _BtnIdxM.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _GenLabel.Content.ToString(), System.UriKind.Absolute));
                BtnIdxM.Background = _BtnIdxM;

                //-- BtnLoad
                _Res_Object = MyPanelStyle[NameStyle]["ButtonLoadGcode"];
                _GenLabel = (Label)_Res_Object;

                _BtnLoad.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _GenLabel.Content.ToString(), System.UriKind.Absolute));
                BtnLoad.Background = _BtnLoad;

                //-- BtnSave
                _Res_Object = MyPanelStyle[NameStyle]["ButtonSaveGcode"];
                _GenLabel = (Label)_Res_Object;

                _BtnSave.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _GenLabel.Content.ToString(), System.UriKind.Absolute));
                BtnSave.Background = _BtnSave;
            }
            catch (Exception _ex)
            {
                throw new System.Exception("UsWorkOrigins Image Load Error: " + _ex.Message);
            }

            #endregion

            //------------------------------------------------------
            #endregion
        }
        //----------------------------------------------------
        /// <summary>
        /// Effettua lo stile iniziale della finestra
        /// </summary>
        private void InitStyle()
        {
            // Uses "UsGreen.xaml" when no style has been saved for this CNC index.
            SetStyle(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyGestUsWork.MyManager.MyIsoUs.GetIndexCnC));
        }
        //----------------------------------------------------
        /// <summary>
        /// Effettua il caricamento dinamico degli stili
        /// </summary>
        private void DynamicLoadStyles()
        {
            StyleProp.UsStyles _style = StyleProp.UsStyles.Instance;
            // Swaps the PanelStyle created in the constructor for the shared instance, so SetStyle
            // reads the shared resources.
            MyPanelStyle = _style.MyPanelStyle;
        }
        //----------------------------------------------------
        /// <summary>
        /// Applica gli stili a tutti i componenti della finestra
        /// </summary>
        /// <param name="MyList">Lista degli elementi da collegare agli stili</param>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding Bind;

            for (int i = 0; i < MyList.Count; i++)
            {
                // Binds each element's Style to the MyCmdObj property named by BindingName, so
                // assigning that property in SetStyle restyles the element.
                Bind = new Binding(MyList[i].BindingName) { Source = MyCmdObj };
                FrameworkElement ObjType = MyList[i].GetObjType as FrameworkElement;

                ObjType.SetBinding(FrameworkElement.StyleProperty, Bind);
            }
        }
        //----------------------------------------------------
        /// <summary>
        /// Trova tutti gli elementi interessati e fa il binding 
        /// </summary>
        private void SetBinding()
        {
            GetAllBinding ObjBind;

            //-- Grid Principale
            ObjBind = new GetAllBinding(MyGrid, MyObjBind);

            //-- Grids
            ObjBind = new GetAllBinding(GridActualPosition, MyObjBind);
            ObjBind = new GetAllBinding(GridFromValue, MyObjBind);
            ObjBind = new GetAllBinding(GridResetOrigins, MyObjBind);
            ObjBind = new GetAllBinding(GridFromFiles, MyObjBind);

            //-- TabItems
            MyObjBind.Add(new AutomaticSetBinding(ItemActualPos, "UsTabItemStyle"));
            MyObjBind.Add(new AutomaticSetBinding(ItemFromValue, "UsTabItemStyle"));
            MyObjBind.Add(new AutomaticSetBinding(ItemResetOrigins, "UsTabItemStyle"));
            MyObjBind.Add(new AutomaticSetBinding(ItemFromFiles, "UsTabItemStyle"));
        }

        //----------------------------------------------------
        /// <summary>
        /// Traduzione dei messaggi contenuti nella finestra
        /// </summary>
        private void Translate()
        {
            // The text comes from Locale keys, so the labels follow the current language.
            Title = Locale.Instance["@_WORK ORIGINS MANAGING"];

            LabelOriginIndex.Content = Locale.Instance["@_ORIGIN INDEX"];
            LabelOriginValue.Content = Locale.Instance["@_ORIGIN VALUE"];
            LabelIndexActive.Content = Locale.Instance["@_SETTED"];

            SetPreset.Content = Locale.Instance["@_SET"];
        }
        //----------------------------------------------------
        /// <summary>
        /// Inizializza le variabili di stato
        /// </summary>
        private void InitVar()
        {
            // Must be set before any SetToPosition call checks the password level.
            PassWord.MyIso = MyGestUsWork.MyManager.MyIsoUs;
            MyResetValue.InitVar();
            MySetFromValue.InitVar();
            MySetActualPosition.InitVar();
            MyLoadSave.InitVar();

            // The zero baseline means the first ShowActualOrigins redraws only if an active origin
            // is non-zero.
            _OldOrigins = new double[MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes];
            for (int i = 0; i < _OldOrigins.Length; i++) _OldOrigins[i] = 0;

            // Style changes raised by the controller are routed to SetStyle.
            MyGestUsWork.MyManager.MyIsoUs.UsSetStyle += new EventHandler<StyleArgs>(MyIsoUs_UsSetStyle);
            // The setter also loads that index's values into MyCmdObj, which _SetIdx in the
            // constructor then parses.
            IndexOrigins = MyGestUsWork.MyManager.MyIsoUs.UsOffsetAndOrigins.IndexOrigin;
            LabelIndexSetted.Content = MyGestUsWork.MyManager.MyIsoUs.UsOffsetAndOrigins.IndexOrigin;

            // Detached again in MyWindow_Closing.
            MyGestUsWork.MyManager.MyIsoUs.AxesOriginsValueChanged += new EventHandler<OffsetArgs>(MyIsoUs_AxesOriginsValueChanged);

            // The instance is not kept, so all its effect on MyGrid, based on axis count and
            // gantry configuration, happens in its constructor.
            SetVisibilityAxes _sp = new SetVisibilityAxes(MyGrid, MyGestUsWork.MyManager.MyIsoUs.UsConfig.NumberOfAxes, MyGestUsWork.MyManager.MyIsoUs.UsConfig.AxesGantry);
        }
        /// <summary>
        /// Checks only the direct visual children of the given element, not deeper descendants. It
        /// returns the first child whose Name matches, or null when none does.
        /// </summary>
        internal FrameworkElement GetObjAxis(FrameworkElement _FrameworkObj, string _ObjName)
        {
            int VCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(_FrameworkObj);
            for (int i = 0; i < VCount; i++)
            {
                DependencyObject dpChild = System.Windows.Media.VisualTreeHelper.GetChild(_FrameworkObj, i);
                FrameworkElement element = dpChild as FrameworkElement;

                if (element.Name == _ObjName) return element;
            }

            return null;
        }
        //----------------------------------------------------
        #endregion     
    }
}
