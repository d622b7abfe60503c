/*
 * Shows the configured functions as a grid of buttons and opens the configuration editor.
 * Construction sets localized texts, binds styled elements to MyCmdObj, applies the stored style
 * and subscribes to run and pause changes. InitCfg, called by the owner after Show, reads the
 * functions file into this window's own list and places the buttons that have no toolbar slot.
 * Closing removes the subscriptions, clears the owner's FunctionsWin and makes the owner reload
 * the file and resume events, so edits reach input polling only after the window closes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using StyleProp;

namespace UsFunctions
{
    public partial class UsWindowFunctions : Window
    {
        private GestUsFunctions MyFunctions = null;

        /// <summary>
        /// Holds the current styles; the elements collected by SetBinding have their Style bound to
        /// its properties.
        /// </summary>
        internal CmdObj MyCmdObj = null;
        internal PanelStyle MyPanelStyle = null;

        private ImageBrush _BtnExit = new ImageBrush();
        private ImageBrush _BtnConfig = new ImageBrush();

        /// <summary>
        /// Style for function buttons; SetStyle sets it and FunctionCfg.SetButton reads it through
        /// the owner.
        /// </summary>
        internal Style _ButtonStyle = null;

        internal List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        /// <summary>
        /// This window's own FunctionCfg objects, separate from the owner's input dictionary; every
        /// function that loads is kept, with or without an input.
        /// </summary>
        internal List<FunctionCfg> _SettedFunctions = new List<FunctionCfg>();

        /// <summary>
        /// Set once the configuration editor has been opened; BtnConfig_Click checks it before
        /// creating another.
        /// </summary>
        internal FuncConfigWindow MyConfig = null;
        internal string MyRevision { get; set; }
        //**************************************************************************
        public UsWindowFunctions(GestUsFunctions _MyFunctions)
        //**************************************************************************
        {
            MyFunctions = _MyFunctions;
            
            InitializeComponent();
            
            // Order matters: SetBinding fills MyObjBind before SetAllStyleBinding reads it, and
            // DynamicLoadStyles replaces MyPanelStyle before InitStyle looks styles up in it.
            MyCmdObj = new CmdObj();
            MyPanelStyle = new PanelStyle();
            SetToolTip();
            Translate();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();

            // The list is still empty here, since InitCfg runs after construction.
            UpdateAllButtonsStatus();

            // Both subscriptions are removed in FunWin_Closing.
            MyFunctions.MyManager.MyIsoUs.RunStopChanged += new EventHandler<UsWork.BoolArgs>(MyIsoUs_RunStopChanged);
            MyFunctions.MyManager.MyIsoUs.PauseChanged += new EventHandler<UsWork.PauseArgs>(MyIsoUs_PauseChanged);            
        }
        //**************************************************************************
        private void MyIsoUs_PauseChanged(object sender, UsWork.PauseArgs e)
        //**************************************************************************
        {           
            UpdateAllButtonsStatus();
        }
        //**************************************************************************
        private void MyIsoUs_RunStopChanged(object sender, UsWork.BoolArgs e)
        //**************************************************************************
        {
            UpdateAllButtonsStatus();
        }

        //**************************************************************************
        private void BtnConfig_Click(object sender, RoutedEventArgs e)
        //**************************************************************************
        {
            // A second click while MyConfig is set does nothing.
            if (MyConfig != null)
                return;

            MyConfig = new FuncConfigWindow(MyFunctions);
            MyConfig.Owner = this;
            MyConfig.Show(); 
        }
        //**************************************************************************
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        //**************************************************************************
        {
            this.Close();
        }
        //**************************************************************************
        private void FunWin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        //**************************************************************************
        {
            MyFunctions.MyManager.MyIsoUs.RunStopChanged -= new EventHandler<UsWork.BoolArgs>(MyIsoUs_RunStopChanged);
            MyFunctions.MyManager.MyIsoUs.PauseChanged -= new EventHandler<UsWork.PauseArgs>(MyIsoUs_PauseChanged);

            // Clearing it lets ShowWindow open a new window.
            MyFunctions.FunctionsWin = null;

            // Reverses ShowWindow's DisableEvent. CheckFolder sets the file path, LoadCfg1 reloads
            // the possibly edited file into the owner's input dictionary, and EnableEvent resumes
            // events.
            MyFunctions.CheckFolder();
            MyFunctions.LoadCfg1();
            MyFunctions.EnableEvent();
        }

        //**************************************************************************
        private void UpdateAllButtonsStatus()
        //**************************************************************************
        {
            for (int i = 0; i < _SettedFunctions.Count; i++)
                    _SettedFunctions[i].UpdateEnable();
        }

        //**************************************************************************
        internal void InitCfg()
        //**************************************************************************
        {
            LoadCfg();
            AddButtons();
        }
        //**************************************************************************
        internal void AddButtons()
        //**************************************************************************
        {
            // With no functions, the grid keeps whatever it held.
            if (_SettedFunctions.Count == 0) return;

            MyGrid1.Children.Clear();

            int _cc = 0;
            int _rc = 0;

            for (int _count = 0; _count < _SettedFunctions.Count; _count++)
            {
                // Functions with a toolbar slot belong to the host toolbar, not to this grid.
                if (_SettedFunctions[_count].ToolBar >= 0)
                {
                    continue;   
                }

                // Fills row by row; with 3 columns, four free buttons land at (0,0), (1,0), (2,0)
                // and then (0,1).
                Grid.SetColumn(_SettedFunctions[_count]._MyButton, _cc);
                Grid.SetRow(_SettedFunctions[_count]._MyButton, _rc);
                
                // Add throws when the button already has a visual parent; such a button is skipped
                // but still uses up a cell.
                try
                {
                    MyGrid1.Children.Add(_SettedFunctions[_count]._MyButton);
                }
                catch
                {
                }
                MyGrid1.UpdateLayout();

                _cc++;

                if (_cc == MyGrid1.ColumnDefinitions.Count)
                {
                    _rc++;
                    _cc = 0;
                }                  
            }
        }
        //**************************************************************************
        private void LoadCfg()
        //**************************************************************************
        {
            try
            {
                // Same parse as the owner's LoadCfg1, but every valid function is kept whether or
                // not it has an input.
                if (!File.Exists(MyFunctions._PathFunctionsCfg)) return;

                XmlDocument _MyDoc = new XmlDocument();
                _MyDoc.XmlResolver = null;
                _MyDoc.Load(MyFunctions._PathFunctionsCfg);

                XmlNode _MainFunction = _MyDoc.SelectSingleNode("/UsFunctions");
                XmlNode _MainHeader = _MainFunction.SelectSingleNode("Revision");

                MyRevision = _MainHeader.Attributes.GetNamedItem("Value").Value.ToString();

                XmlNodeList _FunctionList = _MainFunction.SelectNodes("FunctionSet");

                if (_FunctionList.Count == 0) return;

                for (int j = 0; j < _FunctionList.Count; j++)
                {
                    FunctionCfg _CFunc = new FunctionCfg(MyFunctions);

                    if (_CFunc.SetFunction(_FunctionList[j]))
                        _SettedFunctions.Add(_CFunc);
                }
            }
            catch
            {
            }
            // Reached after a complete parse or a caught exception, but not after the early
            // returns for a missing file or an empty list. From then on, FunctionCfg.SetButton
            // stops placing toolbar buttons.
            MyFunctions._FirstInsert = true ;
        }
        //**************************************************************************
        private void SetStyle(string NameStyle)
        //**************************************************************************
        {
            // Stores the chosen style name for this CNC index before looking up the named
            // resources.
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyFunctions.MyManager.MyIsoUs.GetIndexCnC);

            MyCmdObj.UsGridStyle = (Style)(MyPanelStyle[NameStyle]["MainGridStyle"]);
            MyCmdObj.UsButtonCommandsStyle = (Style)(MyPanelStyle[NameStyle]["ButtonCommandsStyle"]);

            _ButtonStyle = (Style)(MyPanelStyle[NameStyle]["PlugInButton"]);

            MyCmdObj.UsLabelNameAxesStyle = (Style)(MyPanelStyle[NameStyle]["LabelNameAxesStyle"]);

            // Image failures are rethrown with a plug-in prefix; since InitStyle runs in the
            // constructor, a style lacking either entry stops window construction.
            try
            {
                Label MyToolTip = (Label)(MyPanelStyle[NameStyle]["ButtonGenericExit"]);
                // The image file name is the Content of a Label in the style, resolved under
                // UsStyles\Images in the current directory.
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory
                                                             + @"\UsStyles\Images\" + MyToolTip.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;

                MyToolTip = (Label)(MyPanelStyle[NameStyle]["ButtonUtility"]);
                _BtnConfig.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory
                                                             + @"\UsStyles\Images\" + MyToolTip.Content.ToString(), UriKind.Absolute));
                BtnConfig.Background = _BtnConfig;
            }
            catch (Exception myEx)
            {
                throw new Exception("UsFunctions Image Load Error: " + myEx.Message);
            }
        }
        //**************************************************************************
        private void InitStyle()
        //**************************************************************************
        {
            // UsGreen.xaml is the fallback when no style is stored for this CNC index.
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml",  MyFunctions.MyManager.MyIsoUs.GetIndexCnC));
        }
        //**************************************************************************
        private void DynamicLoadStyles()
        //**************************************************************************
        {
            UsStyles MyStyles = UsStyles.Instance;
            MyPanelStyle = MyStyles.MyPanelStyle;
        }

        //**************************************************************************
        // --------------BINDING -----------------------------------
        //**************************************************************************
        //**************************************************************************
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        //**************************************************************************
        {
            for (int i = 0; i < MyList.Count; i++)
            {
                // Binds each collected element's Style to the MyCmdObj property named by its
                // BindingName.
                Binding _Style = new Binding(MyList[i].BindingName);
                _Style.Source = MyCmdObj;
                FrameworkElement MyObj = MyList[i].GetObjType as FrameworkElement;
                MyObj.SetBinding(FrameworkElement.StyleProperty, _Style);
            }
        }
        //**************************************************************************
        private void SetBinding()
        //**************************************************************************
        {
            // The list handed over here is the one SetAllStyleBinding walks next; the local itself
            // is not used again.
            GetAllBinding _Bind = new GetAllBinding(MyGrid, MyObjBind);
        }
        //**************************************************************************
        // --------------BINDING END -----------------------------------
        //**************************************************************************

        //**************************************************************************
        private void Translate()
        //**************************************************************************
        {
            // The window title comes from the locale table.
            this.Title = Locale.Instance["@_US FUNCTIONS MANAGER"];
        }
        //**************************************************************************
        private void SetToolTip()
        //**************************************************************************
        {
            // Tooltip texts come from the locale table.
            BtnExit.ToolTip = Locale.Instance["@_EXIT"];
            BtnConfig.ToolTip = Locale.Instance["@_US FUNCTIONS CONFIG"];
        }
    }
}
