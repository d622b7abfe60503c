/*
 * The control lets the operator type G-code and send it to a UsEditor component either as MDI
 * commands or as a script, and it restyles itself through a CmdObj whose Style properties are
 * bound to the controls in MyGrid. The constructor creates CmdObj, collects the bindings, binds
 * each control's Style to CmdObj, loads the shared panel styles and applies the saved style name.
 * Assigning IsoUsProcess later registers the control, subscribes to the process events and
 * restores the last text. MyUsEditor is only set when UsRegisterComponents fires. From then on,
 * run/stop and script events enable or disable the two buttons, and _IsThis marks whether the
 * current run was started from this panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using StyleProp;
using UsWork;
using UsGcodeEditor;

namespace UsExtendedMDI
{
   	/// <summary>
   	/// Holds the styles that the controls bind to; each setter raises PropertyChanged so that a
   	/// bound control restyles as soon as SetStyle assigns a new value.
   	/// </summary>
   	public class CmdObj : INotifyPropertyChanged
	{
        private Style _UsGridStyle;
        private Style _UsLabelCommandsStyle;
        private Style _UsButtonCommandsStyle;
        private Style _UsLabelAbsStyle;
        private Style _UsLabelStyle;
        private Style _UsTextBox;

        public CmdObj()
        {
            
        }

        public Style UsTextBox
        {
            get { return _UsTextBox; }
            set { _UsTextBox = value; OnPropertyChanged("UsTextBox"); }
        }

        public Style UsLabelStyle
        {
            get { return _UsLabelStyle; }
            set { _UsLabelStyle = value; OnPropertyChanged("UsLabelStyle"); }
        }

        public Style UsLabelAbsStyle
        {
            get { return _UsLabelAbsStyle; }
            set { _UsLabelAbsStyle = value; OnPropertyChanged("UsLabelAbsStyle"); }
        }

        public Style UsGridStyle
        {
            get { return _UsGridStyle; }
            set { _UsGridStyle = value; OnPropertyChanged("UsGridStyle"); }
        }

        public Style UsLabelCommandsStyle
        {
            get { return _UsLabelCommandsStyle; }
            set { _UsLabelCommandsStyle = value; OnPropertyChanged("UsLabelCommandsStyle"); }
        }

        public Style UsButtonCommandsStyle
        {
            get { return _UsButtonCommandsStyle; }
            set { _UsButtonCommandsStyle = value; OnPropertyChanged("UsButtonCommandsStyle"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name passed must match the property name exactly, because the bindings built in
        /// SetAllStyleBinding look properties up by the string in BindingName.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
	}
	
	public partial class MDI : System.Windows.Controls.UserControl
	{
		#region VARS
		
        /// <summary>
        /// Filled by the GetAllBinding constructor in SetBinding, then read by SetAllStyleBinding.
        /// </summary>
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        /// <summary>
        /// Created once in InitStyle; SetStyle only replaces their ImageSource, so both must exist
        /// before the first SetStyle call.
        /// </summary>
        private ImageBrush _BtnRun;
        private ImageBrush _BtnRunScript;

        private IsoUs MyIsoUs;
        private PanelStyle MyPanelStyle;
        private UsEditor MyUsEditor;
        private CmdObj MyCmdObj;

        /// <summary>
        /// True from a button click until the run stops, so RunManagement can tell a run started
        /// here from one started elsewhere.
        /// </summary>
        private bool _IsThis = false;
        private string _LastUsed = null;

        #endregion VARS

        #region PUBLIC_METHODS

        /// <summary>
        /// CmdObj must exist before the bindings use it as their source, and InitializeComponent
        /// must run before MyGrid and the buttons are touched. InitStyle runs after
        /// SetAllStyleBinding so that its style assignments reach the controls. MyIsoUs is still
        /// null here, so InitStyle reads the style stored under index 0.
        /// </summary>
        public MDI()
        {
            MyCmdObj = new CmdObj();

            InitializeComponent();

            MyPanelStyle = new PanelStyle();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();
            Translate();

            _CheckDimensions();
        }

        private void BtnRunScript_Click(object sender, RoutedEventArgs e)
        {
            RunScriptManagement();
        }

        private void BtnRun_Click(object sender, RoutedEventArgs e)
        {
            RunMdiManagement();
        }

        private void MyIsoUs_UsRegisterComponents(object sender, GenArgs e)
        {
            FindUsGcodeEditor();
        }

        private void MyIsoUs_ScriptChanged(object sender, BoolArgs e)
        {
            RunManagement(e.Value);
        }

        private void MyIsoUs_UsSetStyle(object sender, StyleArgs e)
        {
           SetStyle(e.NameStyle);
        }

        /// <summary>
        /// Both buttons follow the event flag, then RefreshButtons may switch Run off again while
        /// the CNC is paused.
        /// </summary>
        private void MyIsoUs_AllAxesReadyChanged(object sender, BoolArgs e)
        {
            BtnRun.IsEnabled = e.Value;
            BtnRunScript.IsEnabled = e.Value;
            RefreshButtons();
        }

        private void MyIsoUs_RunStopChanged(object sender, BoolArgs e)
        {
            RunManagement(e.Value);
        }

        #endregion PUBLIC_METHODS

        #region PROPERTIES

        public IsoUs IsoUsProcess
        {
            get { return MyIsoUs; }
            // Adding this control to UsFrameworkComponents lets other components find it.
            // CheckAxes, RefreshButtons and _GetLastGcodeString all read MyIsoUs, so they must
            // follow the assignment.
            set
            {
                MyIsoUs = value;

                MyIsoUs.UsFrameworkComponents.Add(this);

                MyIsoUs.UsSetStyle += new EventHandler<StyleArgs>(MyIsoUs_UsSetStyle);
                MyIsoUs.RunStopChanged += new EventHandler<BoolArgs>(MyIsoUs_RunStopChanged);
                MyIsoUs.ScriptChanged += new EventHandler<BoolArgs>(MyIsoUs_ScriptChanged);
                MyIsoUs.AllAxesReadyChanged += new EventHandler<BoolArgs>(MyIsoUs_AllAxesReadyChanged);
                MyIsoUs.UsRegisterComponents += new EventHandler<GenArgs>(MyIsoUs_UsRegisterComponents);

                CheckAxes();
                RefreshButtons();
                _GetLastGcodeString();
            }
        }

        #endregion PROPERTIES

        #region PRIVATE_METHODS


        /// <summary>
        /// On a landscape screen, heights above 768 give 38-unit buttons and 12-point labels, and
        /// lower heights give 32 and 10; for example 1920x1080 gives 38 and 12, and 1366x768 gives
        /// 32 and 10.
        /// </summary>
        private void _CheckDimensions()
        {
            if (SystemParameters.PrimaryScreenWidth > SystemParameters.PrimaryScreenHeight)
            {
                double mySize, myLabelSize;
              
                if (SystemParameters.PrimaryScreenHeight > 768)
                {
                    myLabelSize = 12.00;
                    mySize = 38.0;
                }
                else
                {
                    myLabelSize = 10.00;
                    mySize = 32.0;
                }

                BtnRun.Width = mySize;
                BtnRun.Height = mySize;
                BtnRunScript.Width = mySize;
                BtnRunScript.Height = mySize;

                LabelRun.FontSize = myLabelSize;
                LabelRunScript.FontSize = myLabelSize;
                LabelTitle.FontSize = myLabelSize;
            }
            else
            {
                // A portrait screen narrower than 1080 keeps the XAML layout; a wider one adds 15
                // units of spacing between each label and its button.
                if (SystemParameters.PrimaryScreenWidth < 1080)
                    return;

                LabelRun.Margin = new Thickness(0, 15, 0, 0);
                LabelRunScript.Margin = new Thickness(0, 15, 0, 0);
                BtnRun.Margin = new Thickness(0, 0, 0, 15);
                BtnRunScript.Margin = new Thickness(0, 0, 0, 15);
            }

        }

        /// <summary>
        /// _IsThis is set before the editor call so that RunManagement, if the run starts, treats
        /// it as started here; a false return clears the flag and skips saving the text.
        /// </summary>
        private void RunScriptManagement()
        {
            _LastUsed = MyTextMdi.Text; 
            _IsThis = true;
            if (!MyUsEditor.RunScriptManagement(MyTextMdi.Text))
                _IsThis = false;
            else
                _SaveText(); 
        }

        private void RunMdiManagement()
        {
            _LastUsed = MyTextMdi.Text; 
            _IsThis = true;
            if (!MyUsEditor.RunMdiManagement(MyTextMdi.Text))
                _IsThis = false;
            else
                _SaveText(); 
        }

        /// <summary>
        /// Replaces the PanelStyle created in the constructor with the shared one, which SetStyle
        /// indexes by style name and then by key.
        /// </summary>
        private void DynamicLoadStyles()
        {
            UsStyles MyStyle = UsStyles.Instance;
            MyPanelStyle = MyStyle.MyPanelStyle;
        }

        /// <summary>
        /// Line breaks become "(CR)" so that multi-line text is stored as one value for the current
        /// CNC index; for example "G0 X0\r\nG1 X10" is stored as "G0 X0(CR)G1 X10", and
        /// _GetLastGcodeString reverses this.
        /// </summary>
        void _SaveText()
        {
            if (_LastUsed == null)
                return;

            string myLastUsed=_LastUsed;

            myLastUsed = myLastUsed.Replace("\r\n","(CR)");

            UsStyles.Instance.MyUsEnvironment.SetValue("MdiLastGcodeUsed", myLastUsed, MyIsoUs.GetIndexCnC);
        }

        void _GetLastGcodeString()
        {
            try{
                // The text is uppercased on restore, so lowercase input comes back uppercase; any
                // exception while reading leaves the box empty.
                string myLastString = UsStyles.Instance.MyUsEnvironment.GetValue("MdiLastGcodeUsed", "", MyIsoUs.GetIndexCnC).ToUpper();

                myLastString = myLastString.Replace("(CR)", "\r\n");

                MyTextMdi.Text = myLastString;
            }catch{
                MyTextMdi.Text = "";
            }
        }

        /// <summary>
        /// Takes the first component whose exact type is UsEditor; because the comparison is type
        /// equality, a subclass of UsEditor is not matched.
        /// </summary>
        private void FindUsGcodeEditor()
        {
            int i;

            for (i = 0; i < MyIsoUs.UsFrameworkComponents.Count; i++)
            {
                Type MyType = MyIsoUs.UsFrameworkComponents[i].GetType();

                if (MyType == typeof(UsEditor))
                {
                    MyUsEditor = (UsEditor)MyIsoUs.UsFrameworkComponents[i];
                    break;
                }
            }

        }

		/// <summary>
		/// A run started elsewhere only clears RunFromMDI. A run started here disables both
		/// buttons. A stop from any source clears _IsThis and RunFromMDI and re-enables both
		/// buttons, after which RefreshButtons may switch Run off again.
		/// </summary>
		private void RunManagement( bool _Value )
		{
			if (!_IsThis && _Value )
			{
				
				MyUsEditor.RunFromMDI = false;
				return;
			}
			
			if( _Value )
			{

				BtnRun.IsEnabled = false;
				
				BtnRunScript.IsEnabled = false;
				
				RefreshButtons();
			}
			else
			{
				
				_IsThis = false;
				
				MyUsEditor.RunFromMDI = false;
				
				BtnRun.IsEnabled = true;
				
				BtnRunScript.IsEnabled = true;
				
				RefreshButtons();
			}
		}
        /// <summary>
        /// The style name is saved under index 0 until a process is attached, and under that
        /// process's CNC index afterwards.
        /// </summary>
        private void SetStyle(string NameStyle)
        {
            if(MyIsoUs==null)
                UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, 0);
            else
                UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyIsoUs.GetIndexCnC);
         
            // Assigning to CmdObj pushes each style through the bindings to the controls whose
            // BindingName matches.
            MyCmdObj.UsGridStyle = (Style)MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsLabelCommandsStyle = (Style)MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)MyPanelStyle[NameStyle]["ButtonCommandsStyle"];

            // The Label content of each button entry names an image file under UsStyles\Images in
            // the current directory; any lookup, cast or load failure is rethrown with the prefix
            // "UsEditor Image Load Error: ".
            try
            {
                //LOAD STYLE BUTTONS
                object MyObj=MyPanelStyle[NameStyle]["ButtonStart"];
				Label MyLabel = (Label)MyObj;
                _BtnRun.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + MyLabel.Content.ToString(), UriKind.Absolute));
                BtnRun.Background = _BtnRun;

                MyObj = MyPanelStyle[NameStyle]["ButtonScript"];
				MyLabel = (Label)MyObj;
                _BtnRunScript.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + MyLabel.Content.ToString(), UriKind.Absolute));
                BtnRunScript.Background = _BtnRunScript;
            }
            catch (Exception e)
            {
                throw new Exception("UsEditor Image Load Error: " + e.Message);
            }

            // RefreshButtons reads MyIsoUs, so it is skipped while the control is still being
            // constructed.
            if (MyIsoUs != null)
                RefreshButtons();

		}
		
		/// <summary>
		/// Only the side effect is needed: the GetAllBinding constructor fills MyObjBind from
		/// MyGrid, and the object itself is not kept.
		/// </summary>
		private void SetBinding()
		{
			GetAllBinding MyBinding;
			MyBinding = new GetAllBinding(MyGrid,MyObjBind);
		}
		
		/// <summary>
		/// For each entry, the element's Style is bound to the CmdObj property named by
		/// BindingName, and its DataContext is set to the same CmdObj.
		/// </summary>
		private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
		{
			int i;
			Binding Bind;
			
			for(i=0;i<MyList.Count;i++)
			{
				Bind = new Binding(MyList[i].BindingName);
				Bind.Source = MyCmdObj;
				System.Windows.FrameworkElement MyUserControl = MyList[i].GetObjType as System.Windows.FrameworkElement;
				MyUserControl.DataContext = MyCmdObj;
				MyUserControl.SetBinding(System.Windows.FrameworkElement.StyleProperty, Bind);
			}
				
		}
		
        /// <summary>
        /// The buttons mirror AllAxesReady at the moment the process is attached.
        /// </summary>
        private void CheckAxes()
        {
            BtnRun.IsEnabled = MyIsoUs.UsAxesHomingEnable.AllAxesReady;
            BtnRunScript.IsEnabled = MyIsoUs.UsAxesHomingEnable.AllAxesReady;

            RefreshButtons();
        }

        /// <summary>
        /// Only ever disables: Run goes off when all axes are ready and the CNC is paused, and the
        /// script button is left unchanged.
        /// </summary>
        private void RefreshButtons()
        {
            if (MyIsoUs.UsAxesHomingEnable.AllAxesReady)
            {
                if (MyIsoUs.UsCnCStatusWord.IsStatusPause)
                    BtnRun.IsEnabled = false;
            }

        }

        private void Translate()
        {
            LabelRun.Content = Locale.Instance["@_START"];
            LabelRunScript.Content = Locale.Instance["@_START SCRIPT"];
            LabelTitle.Content = Locale.Instance["@_MDI COMMANDS"];
        }

        /// <summary>
        /// "Green" is the fallback when no style is stored; during construction MyIsoUs is null, so
        /// index 0 is read.
        /// </summary>
        private void InitStyle()
        {
            _BtnRun = new ImageBrush();
            _BtnRunScript = new ImageBrush();

            if (MyIsoUs == null)
                SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "Green", 0));
            else
                SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "Green", MyIsoUs.GetIndexCnC));
        }
		
		#endregion PRIVATE_METHODS
    }
}
