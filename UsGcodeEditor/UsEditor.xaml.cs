/*
 * Hosts a G-code text editor built on AvalonEdit and ties it to one IsoUs process object, whose
 * compiler, run state and work-line events drive what the editor shows. Setting IsoUsProcess
 * registers the control and wires editor, compiler and timing events. The later
 * UsRegisterComponents event finds the command bar, 3D simulation and plug-in manager, which many
 * members use afterwards. Text changes start a debounced worker thread that marshals each compile
 * back to the UI thread through the SynchronizationContext captured in the constructor; results
 * enable the start button or flow through ErrorCompiler into squiggly markers and an error window.
 * While a program runs, demand and actual line events move coloured line markers and two progress
 * bars, and run state locks the toolbar and blocks typing.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.ComponentModel.Design;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.AddIn;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System.Windows.Data;
using System.Xml;
using ICSharpCode.SharpDevelop.Editor;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using UsPlugIn;
using System.Windows.Documents;

namespace UsGcodeEditor
{
	/// <summary>
	/// G-code editor control.
	/// </summary>
	public partial class UsEditor : UserControl
	{
		/// <summary>
		/// Caps how many earlier entries AddFavorite keeps after the newly added file, so the
		/// favourites file holds at most 11 lines.
		/// </summary>
		const int MAX_FAVOURITE=10;
		/// <summary>
		/// Empty callback that the GcodeText setter queues on the dispatcher so pending UI work
		/// gets processed while it waits.
		/// </summary>
		private delegate void EmptyDelegate();
        /// <summary>
        /// Raised by _Compile with a null error array on success or the errors on failure; InitVar
        /// subscribes GetErrorsCompiler, so errors become markers here as well.
        /// </summary>
        public event EventHandler<CompileErrorsCs> ErrorCompiler;
        public event EventHandler UpdateFavorites;
        public ICSharpCode.AvalonEdit.TextEditor GcodeTextEditor { get { return MyTextGcode; } }
		/// <summary>
		/// Matches the signature of DependencyObject.SetValue, so progress values can be passed to
		/// Dispatcher.Invoke and applied on the dispatcher thread.
		/// </summary>
		private delegate void UpdateProgressBarDelegate(DependencyProperty dp, object value);
        private System.Windows.Controls.Image _BtnNewMask = new System.Windows.Controls.Image();
	    #region Private Variables
		 	
		  	/// <summary>
		  	/// Brushes and images are created once in InitStyle, and SetStyle only swaps their
		  	/// image sources.
		  	/// </summary>
		  	private ImageBrush _InputMask;
		  	private ImageBrush _BtnLoadGcode;
		  	private ImageBrush _BtnSaveGcode;
		  	private ImageBrush _BtnFavorites;
		  	private ImageBrush _BtnMdi;
		  	private ImageBrush _BtnUtility;
		  	private Image _BtnSearch;
		  	private Image _BtnNew;
		  	private Image _BtnRemoveAllBreakPoints;
		  	private Image _BtnWatch;
		  	private Image _BtnSetting;
		  	private bool _ShowWorkActualLine=false;
		  	private bool _ShowWorkDemandLine=false;
		  internal StyleProp.PanelStyle MyPanelStyle;
		  internal UsWork.IsoUs MyIsoUs;
		  internal CmdObj MyCmdObj;
		  /// <summary>
		  /// Elements whose Style is bound, by property name, to MyCmdObj; SetBinding fills it and
		  /// SetAllStyleBinding applies the bindings.
		  /// </summary>
		  List<StyleProp.AutomaticSetBinding> MyObjBind=new List<StyleProp.AutomaticSetBinding>();
		  internal ShowErrors MyShowErrors=null;
		  /// <summary>
		  /// True between run start and stop; while set, key input and the help button are ignored.
		  /// </summary>
		  bool _RunState=false;
		  /// <summary>
		  /// Debounced compile worker. A new Thread is created for every start, because a finished
		  /// thread cannot be restarted.
		  /// </summary>
		  public Thread CompileThread;
		  /// <summary>
		  /// Suppresses compiler progress events while a compile triggered by typing is pending or
		  /// running; CompileOnReal clears it when it ends.
		  /// </summary>
		  bool BlockEvent=false;
		  /// <summary>
		  /// Countdown start for the debounce; the worker sleeps 10 ms per step, so 100 steps give
		  /// about one second of quiet after the last change.
		  /// </summary>
		  const int PAUSE_COMPILE= 100; 
		  internal InputMaskWindow MyMaskWindow=null;
		  /// <summary>
		  /// Shared by the UI thread and the compile worker. Each text change resets it to
		  /// PAUSE_COMPILE, the worker counts it down, and a non-zero value after a compile means
		  /// the text changed meanwhile.
		  /// </summary>
		  int _TimerCompile= 0;
		  internal UsCommands.UsCommandsBar MyCommands;
		  /// <summary>
		  /// Captured in the constructor, so the constructor must run on the UI thread for compiles
		  /// to be marshalled there.
		  /// </summary>
		  SynchronizationContext mContext;
		  internal string FileExtension;
		  internal ITextMarkerService TextMarkerService;
		  ITextMarker _MarkerErrors;
		  ITextMarker _MarkerDemand;
		  ITextMarker _MarkerActual;
		  internal UsBreakPointsCs MyBreakPoints=null;
		  /// <summary>
		  /// Key.Cancel means no help hotkey is set; help is then looked up on every text change
		  /// instead.
		  /// </summary>
		  Key _ActivationKey;
		  MyCodeCompletionCs MyCodeCompletion;
		  public UsGcodeManagementCs MyUsGcodeManagement;
		  /// <summary>
		  /// Toggle flags for the utility and favourites menus. Their Closed handlers reset them,
		  /// so the next click opens the menu again.
		  /// </summary>
		  private bool _ContextMenu=false;
		  private bool _ContextMenuFav=false;
		  /// <summary>
		  /// Context menu style from the current theme, applied to each favourites menu when it is
		  /// built.
		  /// </summary>
		  Style _SaveStyleContext;
		  int _TotalLinesWork;
		  internal MdiWindows MyMdiWindow=null;
		  internal WatchWindow MyWatchWindow=null;
		  internal UsSimulation.Simulation3D MySimulation;
		  /// <summary>
		  /// Ticks every second while a program runs, updating elapsed and remaining time.
		  /// </summary>
		  DispatcherTimer TimerTime= new DispatcherTimer();
		  int _BufferLen;
		  internal SettingsWindow MySettings;
		  internal FastVisuaWindow MyFastVisuaWindow=null;
		  DateTime _TimeStart;
		  DateTime _TimeCurrent;
		  TimeSpan StartCountDownTime;
		  /// <summary>
		  /// Last actual and demand lines reported during a run; -1 means no actual line since the
		  /// run started. ShowProgressBuffer compares them.
		  /// </summary>
		  int _LastRealLine=-1;
          int _LastDemandLine=-1;
          string _NameStyle;
		  internal UsPlugIn.UsPlugInManager MyUsPlugInManger=null;
		  internal EditMask MyEditMask=null;
		  /// <summary>
		  /// Marker colours default to yellow and cyan; _GetNewColor replaces them when the theme
		  /// provides colours.
		  /// </summary>
		  Color _DemandMarker;
		  Color _ActualMarker;
		  /// <summary>
		  /// Set by _Compile and polled by the GcodeText setter, which waits until the compile it
		  /// started has finished.
		  /// </summary>
		  bool isTerminate=false;
		  /// <summary>
		  /// One-shot flag: when set, the next _Compile keeps the simulation drawing, then clears
		  /// the flag.
		  /// </summary>
		  bool _DontClearDraw=false;
		  /// <summary>
		  /// File name shown before an MDI or script run replaced it; RunStopManager restores it
		  /// when the run stops.
		  /// </summary>
		  string _SaveNameFile="";
		#endregion
        #region External Interface
        #region Constructor
        public UsEditor()
			{
			    // The order of these steps matters. The marker service needs the editor document
			    // that exists after InitializeComponent. MyCmdObj must exist before the style
			    // bindings point at it, and SetBinding fills MyObjBind before SetAllStyleBinding
			    // walks it.
			    InitializeComponent();
			    _DemandMarker=Colors.Yellow;
				_ActualMarker=Colors.Cyan;
				InitializeTextMarkerService();
				MyCmdObj= new CmdObj();
				MyPanelStyle= new StyleProp.PanelStyle();
				SetBinding();
				SetAllStyleBinding(MyObjBind);
				DynamicLoadStyles();
				InitStyle();
				mContext = SynchronizationContext.Current;
				SetToolTip();
				// One-second interval for the run clock.
				TimerTime.Interval= new TimeSpan(0,0,0,0,1000);
				TimerTime.Tick += new EventHandler(TimerTime_Tick);
				StartCountDownTime=TimeSpan.Zero;
			}
		#endregion
        #region UsTimeCalc
		void MyUsTimeCalc_EndCalcTime(object sender, EventArgs e)
		{
			// The finished time estimate becomes the countdown start, and the remaining-time label
			// shows it in full until a run begins.
			StartCountDownTime=MyIsoUs.UsCalcTime.GetTotalTime;
			UpdateTime(StartCountDownTime);
			UsProgress.Value=0;
		}

		/// <summary>
		/// The percentage may arrive off the UI thread, so it is applied through Dispatcher.Invoke
		/// at Background priority, which waits until the value is set.
		/// </summary>
		void MyUsTimeCalc_CalcTimePerc(object sender, GalmeNex.PercArgs e)
		{
			UpdateProgressBarDelegate updatePbDelegate = new UpdateProgressBarDelegate(UsProgress.SetValue);
			double _Val= e.Percentage;
			Dispatcher.Invoke(updatePbDelegate, System.Windows.Threading.DispatcherPriority.Background,
            new object[]{RangeBase.ValueProperty, _Val});
		}

		void MyUsTimeCalc_StartCalcTime(object sender, EventArgs e)
		{
			UsProgress.Value=0;	
		}
		#endregion
		#region GUI Event
		private void TimerTime_Tick(object sender, EventArgs e)
		{
			// Elapsed time since the run started. Only in Run state is the remaining time also
			// shown, as estimate minus elapsed; for example 00:10:00 - 00:02:30 gives "R
			// 00:07:30". Any exception from the subtraction or display is swallowed.
			_TimeCurrent=DateTime.Now;
			TimeSpan _Period=_TimeCurrent-_TimeStart;
			LblTime.Content="T "+CvTime(_Period);
			if(MyIsoUs.MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun==UsWork.TypeRun.Run)
			{
				try
				{
					TimeSpan _TmRes=StartCountDownTime.Subtract(_Period);
					UpdateTime(_TmRes);
				}
				catch{}
			}
		}
		private void HelpF_Click(object sender, RoutedEventArgs e)
		{
			// Toggles the help window: it opens when none is shown and closes otherwise, and does
			// nothing while running or when code completion is off.
			if(_RunState){return;}
			if(MyCodeCompletion==null){return;}
			if(MyCodeCompletion.HelpWindow==null)
			{
				MyCodeCompletion.FindHelp(true);
			}
			else
			{
				MyCodeCompletion.CloseWin();
			}
		}

		private void BtnSetting_Click(object sender, RoutedEventArgs e)
		{
			// Only one settings window at a time. Its owner is the window held in MyIsoUs.Tag,
			// which the other tool windows here use too.
			if(MySettings!=null){return;}
			MySettings= new SettingsWindow(this);
			MySettings.Owner=(Window)MyIsoUs.Tag;
			MySettings.Show();
		}

		private void BtnNewMask_Click(object sender, RoutedEventArgs e)
		{
			LoadFileForMask();
		}
		#endregion
		#region UsSimulation Event
			private void UsDraw_UsSimulationPerc(object sender, UsSimulation.PercArgs e)
			{
				UsProgress.Value=e.Percentage;
			}

			private void UsDraw_UsEndSimulation(object sender, UsSimulation.SimulArgs e)
			{
				UsProgress.Value=0;
			}

			private void UsDraw_UsStartSimulation(object sender, UsSimulation.PercArgs e)
			{
				UsProgress.Value=0;
			}
			#endregion
		#region AvalonEdit Event
			private void TextArea_TextCopied(object sender, TextEventArgs e)
			{
				// The simulation is reset only on the first edit after load; later edits skip the
				// reset until ProgrammModify is cleared again.
				if(!ProgrammModify)MySimulation.ResetData();
				ProgrammModify=true;
			}

			private void TextArea_KeyDown(object sender, KeyEventArgs e)
			{
				// Escape only moves focus to the stop button and does not mark the program
				// modified. Every other key, even one that does not edit, marks it.
				if(e.Key==Key.Escape)
				{
					MyCommands.BtnStop.Focus();
					return ;	
				}
				if(!ProgrammModify)MySimulation.ResetData();
				ProgrammModify=true;
			}
			#endregion
		#region Code Compiler EVENT
			private void UsCodeCompiler_LoadNewBlock(object sender, Compiler.BlockArgs e)
			{
				// Subscribed only while fast view runs in FULL mode; passes each newly compiled
				// block and its start line to the fast view window.
				if(MyFastVisuaWindow!=null)
				{
					MyFastVisuaWindow.EndFile=e.EndFile;
					MyFastVisuaWindow.LineStartBlock=e.NlineaStartBlock;
					MyFastVisuaWindow.LoadBlock(e.GcodeLines,e.NlineaStartBlock);
				}
			}
			#endregion
		#region BUTTON EVENT
			private void BtnFastVis_Checked(object sender, RoutedEventArgs e)
			{
				FastVisuaManager(true);	
			}

			private void BtnFastVis_Unchecked(object sender, RoutedEventArgs e)
			{
				FastVisuaManager(false);
			}

			private void BtnRemoveLineNumber_Checked(object sender, RoutedEventArgs e)
			{
				_RemoveLineNumber(true);	
			}

			private void BtnRemoveLineNumber_Unchecked(object sender, RoutedEventArgs e)
			{
				_RemoveLineNumber(false);
			}

			private void BtnPreview_Checked(object sender, RoutedEventArgs e)
			{
				// Stored per CNC index, so each machine keeps its own preview setting.
				StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("PreviewAfterRun", "True",MyIsoUs.GetIndexCnC);
			}

			private void BtnPreview_Unchecked(object sender, RoutedEventArgs e)
			{
				StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("PreviewAfterRun", "False",MyIsoUs.GetIndexCnC);	
			}
			#endregion
		private void MyIsoUs_PauseChanged(object sender, UsWork.PauseArgs e)
		{
			// Pausing allows MDI input. On unpause, MDI is disabled again only if the machine is
			// still in run status.
			if(e.Value){BtnMdi.IsEnabled=true;return;}
			if(MyIsoUs.UsCnCStatusWord.IsStatusRun){BtnMdi.IsEnabled=false;}
		}

		private void BtnWatch_Click(object sender, RoutedEventArgs e)
		{
			WatchShow();
		}

		private void BtnMdi_Click(object sender, RoutedEventArgs e)
		{
			MdiShow();
		}
		
		private void BtnSearch_Click(object sender, RoutedEventArgs e)
		{
			FindReplaceWindow _Find= new FindReplaceWindow(this,MyTextGcode);
			_Find.ShowDialog();
		}

		private void BtnNew_Click(object sender, RoutedEventArgs e)
		{
			MyUsGcodeManagement.NewFile();
		}
		
		#region Favorite
		private void _Menu_Closed(object sender, RoutedEventArgs e)
		{
			_ContextMenuFav=false;
		}

		private void _Itm_Click(object sender, RoutedEventArgs e)
		{
			// Tag holds the full path set when the favourites menu was built.
			MenuItem Mi=(MenuItem)sender;
			MyExp.IsExpanded=false;
			MyUsGcodeManagement.OpenGcodeFile(Mi.Tag.ToString(),true);
			
		}

		private void BtnFavourites_Click(object sender, RoutedEventArgs e)
		{
			// First click builds and opens the menu. The flag stays false when there are no
			// favourites, so the next click tries again. A second click closes the menu.
			if(!_ContextMenuFav)
			{
			 if(this.CreateContextMenu())_ContextMenuFav=true;
				return;
			}
			if(this.BtnFavorites.ContextMenu==null){return;}
			this.BtnFavorites.ContextMenu.IsOpen=false;
			_ContextMenuFav=false;
		}
		#endregion
		private void BtnSaveGcode_Click(object sender, RoutedEventArgs e)
		{
			MyUsGcodeManagement.OpenSaveBrowser();
			MyExp.IsExpanded=false;
		}
		#region Utility Menu
		private void ContextMenu_Closed(object sender, RoutedEventArgs e)
		{
			_ContextMenu=false;
		}

		private void BtnRemoveAllBreakPoints_Click(object sender, RoutedEventArgs e)
		{
			MyBreakPoints.RemoveAllBreakPoints();
			MyExp.IsExpanded=false;
		}

		private void BtnShowActual_Click(object sender, RoutedEventArgs e)
		{
			ShowWorkActualLine=BtnShowActual.IsChecked;
			MyExp.IsExpanded=false;
		}

		private void BtnShowDemand_Click(object sender, RoutedEventArgs e)
		{
			ShowWorkDemandLine=BtnShowDemand.IsChecked;
			MyExp.IsExpanded=false;
		}

		private void BtnUtility_Click(object sender, RoutedEventArgs e)
		{
			if(!_ContextMenu)
			{
				// The menu is opened and closed by code. The Closed handler resets the flag when
				// the menu closes on its own.
				this.BtnUtility.ContextMenu.IsOpen=true;
				_ContextMenu=true;
				return;
			}
			this.BtnUtility.ContextMenu.IsOpen=false;
			_ContextMenu=false;
		}
		#endregion
		private void BtnLoadGcode_Click(object sender, RoutedEventArgs e)
		{
			MyUsGcodeManagement.OpenLoadBrowser();
			MyExp.IsExpanded=false;
		}
		#region Event From IsoUs
		private void TextArea_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			 try
	         {
	             // GetPositionFromPoint yields no position over empty space; the cast then throws
	             // and the catch skips the click, so breakpoints are set only on text lines.
	             Point _PointLoca = e.GetPosition(MyTextGcode.TextArea);
	             ICSharpCode.AvalonEdit.TextViewPosition _TextPosti = (ICSharpCode.AvalonEdit.TextViewPosition)MyTextGcode.GetPositionFromPoint(_PointLoca);

	             int _Nline= _TextPosti.Line;

					MyBreakPoints.SetBreakPoint(_Nline);
	         }
	         catch { }

		}

		private void MyIsoUs_WorklineRealChanged(object sender, UsWork.GenArgs e)
		{
			// Subscribed only while ShowWorkActualLine is on. It records the line for the buffer
			// bar and moves the actual-line marker.
			_LastRealLine=e.Value;
			ShowActualLineMarker(e.Value);
			ShowProgressBuffer();
		}

		private void MyIsoUs_WorklineDemandChanged(object sender, UsWork.GenArgs e)
		{
			// Always subscribed in InitVar. The demand line feeds the marker, the work progress
			// bar and the buffer bar.
			_LastDemandLine=e.Value;
			ShowDemandLineMarker(e.Value);
			ShowProgressWork(e.Value);
			ShowProgressBuffer();
		}
		#endregion
		private void InputMask_Click(object sender, RoutedEventArgs e)
		{
			// One input mask window at a time; a click while it is open does nothing.
			if(MyMaskWindow==null)
			{
				MyMaskWindow= new InputMaskWindow(this);
				MyMaskWindow.Owner=(Window)MyIsoUs.Tag;
				MyMaskWindow.Show();	
			}
		}
		
		#region Events From Compiler
		private void UsCodeCompiler_CompilerPerc(object sender, Compiler.PercArgs e)
		{
			// Skipped while BlockEvent is set, so debounced compiles during typing do not move the
			// progress bar. Manual and load-time compiles do show progress.
			if(BlockEvent){return;}
			UpdateProgressBarDelegate updatePbDelegate = new UpdateProgressBarDelegate(UsProgress.SetValue);
			double _Val= e.Perc;
            Dispatcher.Invoke(updatePbDelegate, System.Windows.Threading.DispatcherPriority.Background,
            new object[]{RangeBase.ValueProperty, _Val});
		}

		private void UsCodeCompiler_EndCompiler(object sender, Compiler.PercArgs e)
		{
			if(BlockEvent){return;}
			UsProgress.Value=0;
		}

		private void UsCodeCompiler_StartCompiler(object sender, Compiler.PercArgs e)
		{
			if(BlockEvent){return;}
			UsProgress.Value=0;
		}
		#endregion Events From Compiler
		
		private void TextArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if(MyCodeCompletion!=null)
				MyCodeCompletion.CloseWin();
		}

		private void TextArea_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Read-only mode and run state both swallow every key. When neither applies, the
			// configured hotkey opens help and Enter closes the completion window.
			if(GcodeTextReadOnly){e.Handled=true;return;}
			e.Handled=_RunState;
			if(!_RunState)
			{
				if(MyCodeCompletion!=null && _ActivationKey!=Key.Cancel)
					if(e.Key==_ActivationKey)
					{
						MyCodeCompletion.FindHelp(true);
						return;
					}
				if(e.Key==Key.Enter && MyCodeCompletion!=null)
				MyCodeCompletion.CloseWin();
				
			}
			else{return;}
			
			if(StartProtectArea==-1){return;}
			Selection _CurrSel=MyTextGcode.TextArea.Selection;
			if(!_CurrSel.IsEmpty)
			{
				if(!(_CurrSel.StartPosition.Line>EndProtectArea))
				{
					e.Handled=true;
					return;
				}
			}
			Caret _CurrPoint=MyTextGcode.TextArea.Caret;
			if(_CurrPoint.Line>=StartProtectArea && !(_CurrPoint.Line>EndProtectArea))
				e.Handled=true;
		}
		
		private void MyIsoUs_RunStopChanged(object sender, UsWork.BoolArgs e)
		{
			RunStopManager(e.Value);	
		}

		private void GetErrorsCompiler(object sender, CompileErrorsCs e)
		{
			this.ShowErrors(e.Errors);
		}

		private void MyIsoUs_OnCloseComRequest(object sender, UsWork.CloseComArgs e)
		{
			CloseEditor();
		}
		
		void MyIsoUs_UsRegisterComponents(object sender, UsWork.GenArgs e)
		{
			// Matches by exact runtime type, so subclasses of these components are not picked up.
			// MyCommands and MySimulation stay null until this handler runs.
			for(int i=0;i<MyIsoUs.UsFrameworkComponents.Count;i++)
			{
				Type _TypeObj=MyIsoUs.UsFrameworkComponents[i].GetType();
				if(_TypeObj==typeof(UsCommands.UsCommandsBar))
				{
					MyCommands=(UsCommands.UsCommandsBar)MyIsoUs.UsFrameworkComponents[i];	
				}
				if(_TypeObj==typeof(UsSimulation.Simulation3D))
				{
					MySimulation=(UsSimulation.Simulation3D)MyIsoUs.UsFrameworkComponents[i];
				}
				if(_TypeObj==typeof(UsPlugIn.UsPlugInManager))
				{
					MyUsPlugInManger=(UsPlugIn.UsPlugInManager)MyIsoUs.UsFrameworkComponents[i];
				}
			}
			// Creates an unstarted thread so later IsAlive checks have an object to test before
			// the first compile.
			CompileThread= new Thread(new ThreadStart(CompileOnReal));
			// Restores the saved toggles; bool.Parse throws on any stored value other than True or
			// False. Checking fast view here raises its Checked handler, which needs MyCommands
			// and MyUsGcodeManagement already set.
			BtnFastVis.IsChecked=bool.Parse(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("FastVisuaEnabled","False",MyIsoUs.GetIndexCnC));
			BtnPreview.IsChecked=bool.Parse(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("PreviewAfterRun","False",MyIsoUs.GetIndexCnC));
			BtnRemoveLineNumber.IsChecked=bool.Parse(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("RemoveLineNumber","False",MyIsoUs.GetIndexCnC));
			// Subscribing to the simulation needs MySimulation, which is found by the loop above.
			MySimulation.UsDraw.UsStartSimulation+= UsDraw_UsStartSimulation;
			MySimulation.UsDraw.UsEndSimulation+=UsDraw_UsEndSimulation;
			MySimulation.UsDraw.UsSimulationPerc+=UsDraw_UsSimulationPerc;
			MyUsGcodeManagement.NewFile();
			// Buffer size is shown as "B-" plus the value; BufferLen clamps negatives to 0, and 0
			// turns the buffer bar off.
			BufferLen=MyIsoUs.MyMaster.GetLink.MyCpu.GetMyFixed.BufferLen;
			LblBufferData.Content="B-"+BufferLen.ToString();
		}

		private void MyTextGcode_TextChanged(object sender, EventArgs e)
		{
			// Without a hotkey, help is looked up on every change without forcing the window open.
			if(MyCodeCompletion!=null && _ActivationKey==Key.Cancel)
				MyCodeCompletion.FindHelp(false);
				
			PerformCompileThread();
		}

		private void MyIsoUs_UsSetStyle(object sender, UsWork.StyleArgs e)
		{
			SetStyle(e.NameStyle);
			if(MyMaskWindow!=null)
			{
				MyMaskWindow.SetStyle(e.NameStyle);
			}
		}
		#endregion
		#region External Properties
		#region Settings
		internal int SetTimeCalcDefinition
		{
			get
			{
				// Stored as text per CNC index with default "1"; int.Parse throws on a non-numeric
				// value. The setter also passes the value straight to the time calculator.
				int _Calc=int.Parse(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("TimeCalcDefinition","1",MyIsoUs.GetIndexCnC));
				return _Calc;
			}

			set
			{
				StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("TimeCalcDefinition",value.ToString(),MyIsoUs.GetIndexCnC);
				MyIsoUs.MyMaster.GetLink.MyCpu.MyUsTimeCalc.TimeCalcPrecision=value;
			}
		}

		internal bool PreviewAfterLoad
		{
			get;
			set;
		}

		internal int BufferLen
		{
			get
			{
				return _BufferLen;
			}

			set
			{
				// Negative lengths become 0, which makes ShowProgressBuffer return at once.
				if(value<0){value=0;}
				_BufferLen = value;
			}
		}
		#endregion
		public bool GcodeTextReadOnly
		{
			get;
			set;
		}

		public string GcodeText
		{
			get
			{
				return MyTextGcode.Text;
			}

			set
			{
				// Loading text runs in a fixed order. Stop any compile, suspend debounced compiles
				// so the text change does not schedule one, clear simulation and parts, and reset
				// the modified flag before setting the text.
				AbortCompileThread();
				CompileThreadSuspend=true;
				MySimulation.ResetData();
				MyUsGcodeManagement.ResetAllGcodeParts();
				ProgrammModify=false;
				MyTextGcode.Text = value;
				CompileThreadSuspend=false;
				
				// Starts an immediate compile, then pumps the dispatcher at Background priority
				// until _Compile sets isTerminate. _Compile runs on this UI thread through
				// mContext.Send, so pumping lets that callback run, and the setter returns only
				// after the compile is done.
				isTerminate=false;
				ActivateThreadManually();
		  		while(isTerminate==false) System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new EmptyDelegate(delegate { }));
			}
		}
		
		public string GcodeFileName
		{
			get
			{
				return FileName.Content.ToString();
			}
		}
		
		public string FullFileNamePath
		{
			get
			{
				// Null when SetFileName was given a name that is not an existing file.
				if(FileName.Tag==null){return null;}
				return FileName.Tag.ToString();
			}
		}
		
		
		internal string SetFileName
		{
			get
			{
				return FileName.Content.ToString();
			}

			set
			{
				// A value that is not an existing file is shown as given and has no path. An
				// existing file such as a full path ending in part.iso shows "part.iso", with the
				// full path kept in Tag and handed to the command bar.
				if(!File.Exists(value))
				{
					FileName.Content=value;
					FileName.Tag=null;
					MyCommands.SetFileNameToRun=value;
				}
				else
				{
					FileName.Content=Path.GetFileName(value);
					FileName.Tag=value;
					MyCommands.SetFileNameToRun=Path.GetFileName(value);
					MyCommands.SetFileNameToRunTotalPath=value;
					
				}
			}
		}

		public bool ProgrammModify
		{
			get;
			set;
		}

		public int StartProtectArea
		{
			get;
			set;
		}

		public int EndProtectArea
		{
			get;
			set;
		}

		public bool CompileThreadSuspend
		{
			get;
			set;
		}

		public UsWork.IsoUs IsoUsProcess
		{
			get
			{
				return MyIsoUs;
			}

			set
			{
				// Registers this control among the framework components before wiring, so
				// UsRegisterComponents can find it. This must be set before that event fires.
				MyIsoUs = value;
				MyIsoUs.UsFrameworkComponents.Add(this);
				InitIsoUs();
				MyIsoUs.UsSetStyle+=new EventHandler<UsWork.StyleArgs>(MyIsoUs_UsSetStyle);
				MyIsoUs.UsRegisterComponents+=new EventHandler<UsWork.GenArgs>(MyIsoUs_UsRegisterComponents);
			}
		}

		public bool InsertBreakPoints
		{
			get;
			set;
		}

		public int TotalLinesWork
		{
			get
			{
				return _TotalLinesWork;
			}

			set
			{
				// Passes the count on to the fast view, when open, and to the simulation drawing;
				// MySimulation must already be registered.
				_TotalLinesWork = value;
				if(MyFastVisuaWindow!=null){MyFastVisuaWindow.TotalLinesToWork=value;}
				MySimulation.UsDraw.TotalLines=value;
			}
		}

		public bool ShowWorkDemandLine
		{
			get
			{
				return _ShowWorkDemandLine;
			}

			set
			{
				// Persisted per CNC index. Demand events stay subscribed either way;
				// ShowDemandLineMarker checks this flag, and turning it off removes the current
				// marker.
				_ShowWorkDemandLine = value;
				StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("ShowWorkDemandLine",value.ToString(),MyIsoUs.GetIndexCnC);
				if(!value){RemoveMarkerLine(_MarkerDemand);}
			}
		}

		public bool ShowWorkActualLine
		{
			get
			{
				return _ShowWorkActualLine;
			}

			set
			{
				// The setting is always saved. The event is subscribed or unsubscribed only on a
				// real change of the previous value, so the handler is never attached twice.
				StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("ShowWorkActualLine",value.ToString(),MyIsoUs.GetIndexCnC);
				if(value)
				{
					if(_ShowWorkActualLine){return;}
					MyIsoUs.WorklineRealChanged+= MyIsoUs_WorklineRealChanged ;
				}
				else
				{
					RemoveMarkerLine(_MarkerActual);
					if(_ShowWorkActualLine)MyIsoUs.WorklineRealChanged-= MyIsoUs_WorklineRealChanged ;
				}
				_ShowWorkActualLine = value;
			}
		}

		internal bool RunFromMDI
		{
			get;
			set;
		}
		#endregion
		#region Internal Function
		private void _TestFileExtension()
		{
			// An empty extension or one with a character from Path.GetInvalidFileNameChars, such
			// as '|', is reset to "iso" in the stored setting.
			string _Ext=StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("FileExtension","iso",MyIsoUs.GetIndexCnC);
			string _FileName="_Ftest."+_Ext;
			bool _TestExt=IsValidFilename(_FileName);
			if(_Ext==""||!_TestExt)
			{
				StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("FileExtension","iso",MyIsoUs.GetIndexCnC);
			}
		}
		
		private bool IsValidFilename(string testName) {
		  // Builds a regex character class from all characters that are invalid in file names,
		  // escaped; any match makes the name invalid.
		  Regex containsABadCharacter = new Regex("["
		     + Regex.Escape(new String(Path.GetInvalidFileNameChars())) + "]");
		  if (containsABadCharacter.IsMatch(testName)) {
		    return false;
		  };
		  return true;
		}

		private void _RemoveLineNumber(bool _Value)
		{
			if(_Value)
			StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("RemoveLineNumber","True",MyIsoUs.GetIndexCnC);
			else
			StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("RemoveLineNumber","False",MyIsoUs.GetIndexCnC);
			// Persists the option and applies it to the compiler at once, so the next compile uses
			// it.
			MyIsoUs.UsCompiler.UsCodeCompiler.RemoveLineNumber=_Value;
		
		}
		private string CvTime(TimeSpan _Tm)
		{
			// Uses the Hours component, not total hours, so a duration of 25 hours shows as 01.
			// For example, 1 h 5 min 9 s becomes "01:05:09".
			string _Ts1=_Tm.Hours.ToString();
			string _Ts2=_Tm.Minutes.ToString();
			string _Ts3=_Tm.Seconds.ToString();
			if(_Ts1.Length<2){_Ts1="0"+_Ts1;}
			if(_Ts2.Length<2){_Ts2="0"+_Ts2;}
			if(_Ts3.Length<2){_Ts3="0"+_Ts3;}
			string _Res=_Ts1+":"+_Ts2+":"+_Ts3;
			return _Res;
		}
		
		private void UpdateTime(TimeSpan _Tm)
		{
			LblTimeRemained.Content="R "+CvTime(_Tm);	
		}

		private void LoadFileForMask()
		{
			// Only one mask editor at a time. A new file is started first, and a null file name
			// from the management object cancels.
			if(MyEditMask!=null){return;}
			MyUsGcodeManagement.NewFile();
			string _FileGcode=MyUsGcodeManagement.GetGcodeFile();
			if(_FileGcode==null){return;}
			MyEditMask= new EditMask(this,_FileGcode);
			MyEditMask.Owner=(Window)MyIsoUs.Tag;
			MyEditMask.Show();
		}

		private void CloseEditor()
		{
			// A modified program prompts to save before closing, with the dialog shown as a
			// service notification. The compile worker is then stopped and the error window
			// closed.
			if(this.ProgrammModify)
			{
      				String _Msg1=StyleProp.Locale.Instance["@_SAVE GCODE"];
      				String _Info=StyleProp.Locale.Instance["@_INFO"];
      				MessageBoxResult _Resp1=MessageBox.Show( _Msg1,_Info,
						MessageBoxButton.YesNo,MessageBoxImage.Asterisk,MessageBoxResult.Yes,MessageBoxOptions.ServiceNotification);
      				if(_Resp1==MessageBoxResult.Yes)MyUsGcodeManagement.OpenSaveBrowser();
			}
      		AbortCompileThread();
      		if(MyShowErrors!=null){MyShowErrors.Close();}
		}

		private void FastVisuaManager(bool _Activated)
		{
			// When NewFile does not succeed, the toggle is unchecked and nothing else changes.
			if(!MyUsGcodeManagement.NewFile())
			{
				BtnFastVis.IsChecked=false;
				return;
			}
			StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("FastVisuaEnabled",_Activated.ToString(),MyIsoUs.GetIndexCnC);
			
             // The start button is forced off, since any compiled program no longer matches the
             // new mode.
             MyCommands.ForceButtonStartState=false;
             if(_Activated)
             {
			 	// Mode comes from settings with default "full" and is compared in upper case. The
			 	// window is created only if none is open.
			 	string _Mode=StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("ModeFastVisua","full",MyIsoUs.GetIndexCnC);
			 	_Mode=_Mode.ToUpper();
				if(MyFastVisuaWindow==null){
					MyFastVisuaWindow= new FastVisuaWindow(this);
					MyFastVisuaWindow.Owner=(Window)MyIsoUs.Tag;
					MyFastVisuaWindow.SetPosition();
					MyFastVisuaWindow.WindowShow(_Mode);
				}
             	// Only FULL mode streams compiled blocks into the fast view window.
             	if(_Mode=="FULL")
             	{
             		MyIsoUs.UsCompiler.UsCodeCompiler.LoadNewBlock+= UsCodeCompiler_LoadNewBlock;
             		MyIsoUs.UsCompiler.UsCodeCompiler.ActivatesBlockLoadEvent=true;
             	}
             }
             else{
             	try
             	{
             		// Turning fast view off closes the window and unhooks block streaming;
             		// exceptions during shutdown are ignored.
             		if(MyFastVisuaWindow!=null)
             		{
						MyFastVisuaWindow.Close();
						MyIsoUs.UsCompiler.UsCodeCompiler.LoadNewBlock-= UsCodeCompiler_LoadNewBlock;
             		}
             		MyIsoUs.UsCompiler.UsCodeCompiler.ActivatesBlockLoadEvent=false;
             	}
             	catch{}
             }
		}

		public void MdiShow()
		{
			// Works as a toggle: the open MDI window closes, otherwise a new one opens.
			if(MyMdiWindow!=null){MyMdiWindow.Close();return;}
			MyMdiWindow= new MdiWindows(this);
			MyMdiWindow.Owner=(Window)MyIsoUs.Tag;
			MyMdiWindow.Show();			
		}


		public void WatchShow()
		{
			if(MyWatchWindow!=null){MyWatchWindow.Close();return;}
			MyWatchWindow= new WatchWindow(this);
			MyWatchWindow.Owner=(Window)MyIsoUs.Tag;
			MyWatchWindow.Show();			
		}
		#region Favorite
		private bool CreateContextMenu()
		{
			// No favourites file, an empty list, or every listed file missing means no menu, and
			// the method returns false.
			string[] _FavoriteList=this.GetFavorite();
			if(_FavoriteList==null){return false;}
			if(_FavoriteList.Length==0){return false;}
			ContextMenu _ContextMenu= new ContextMenu();
			_ContextMenu.Closed+=new RoutedEventHandler(_Menu_Closed);
			this.BtnFavorites.ContextMenu=_ContextMenu;
			BtnFavorites.ContextMenu.Style=this._SaveStyleContext;
			for(int i=0;i<_FavoriteList.Length;i++)
			{
				try
				{
				// Files deleted since GetFavorite ran are skipped, and a failure on one entry does
				// not stop the rest.
				if(!File.Exists(_FavoriteList[i])){continue;}
				MenuItem _Itm1= new MenuItem();
				// The leading underscore makes the name's first letter the menu access key; the
				// full path goes to Tag and the tooltip.
				_Itm1.Header="_"+Path.GetFileNameWithoutExtension(_FavoriteList[i]);
				_Itm1.Tag=_FavoriteList[i];
				_Itm1.Click+=new RoutedEventHandler(_Itm_Click);
				_Itm1.ToolTip=_FavoriteList[i];
				_Itm1.Cursor=Cursors.Hand;
				_Itm1.Height=35;
				_ContextMenu.Items.Add(_Itm1);
				}
				catch{}
			}
			this.BtnFavorites.ContextMenu.IsOpen=true;
			return true;
		}
		
		
		public string[] GetFavorite()
		{
			try
			{
			  // Favourites are plain text, one path per line, in a fixed file under the IsoUs
			  // folder.
			  string _FilePath=MyIsoUs.GetPathIsoUs + "\\_UsLastFile._us";
			  if(!File.Exists(_FilePath)){return null;}
			  string[] _FavoriteFiles=File.ReadAllLines(_FilePath);
			  if(_FavoriteFiles.Length==0){return null;}
			  // Drops paths that no longer exist, so the result can be an empty array. Any
			  // exception gives null.
			  _FavoriteFiles=_FavoriteFiles.Where(val=>File.Exists(val)).ToArray();
			  return _FavoriteFiles;
			}
			catch{return null;}	
		}
		
		public void AddFavorite(string _File)
		{
					 string savePath= MyIsoUs.GetPathIsoUs + "\\_UsLastFile._us";
					 // Creates an empty list file on first use.
					 if(!File.Exists(savePath)){File.WriteAllText(savePath,"");}
					 string[] _FileSinctro=File.ReadAllLines(savePath);
					 
					 // Keeps most recent first: the new file goes on top and older entries follow,
					 // without duplicates, up to MAX_FAVOURITE. For example, with [A,B,C], adding
					 // B gives [B,A,C].
					 List<string> _NewFile= new List<string>();
					 _NewFile.Add(_File);
					 int _Cont=0;
					 for(int i=0;i<_FileSinctro.Length;i++)
					 {
					 	if(_Cont==MAX_FAVOURITE){break;}
					 	if(_FileSinctro[i]==_File){continue;}
					 	_Cont++;
					 	_NewFile.Add(_FileSinctro[i]);
					 }
					 _FileSinctro=new string[_NewFile.Count];
					 _NewFile.CopyTo(_FileSinctro);
					 File.WriteAllLines(savePath,_FileSinctro);
					 if(UpdateFavorites!=null)UpdateFavorites(this,EventArgs.Empty);
		}
		#endregion
		#region Function Marker
		private void RemoveMarkerLine(ITextMarker _Marker)
		{
			// A null marker is ignored, so callers can pass markers that were never created.
			if(_Marker!=null)
				TextMarkerService.Remove(_Marker);
		}
		private void ShowDemandLineMarker(int _Nline)
		{

		 	if(MyFastVisuaWindow!=null){
		 		MyFastVisuaWindow.CurrentLineShow=_Nline-1;
		 		return;
		 	}
		 	if(!ShowWorkDemandLine){return;}
		 	if(!MyIsoUs.IsoUsModeRun){return;}
		 	if(RunFromMDI){return;}
		     try
		     {
		     	// Only one demand marker exists at a time, because the previous one is removed
		     	// first. A line past the end throws, and the marker reference is cleared.
		     	_Nline++;
		     	RemoveMarkerLine(_MarkerDemand);
		     	DocumentLine thisLine = MyTextGcode.Document.GetLineByNumber(_Nline);
			 _MarkerDemand = TextMarkerService.Create(thisLine.Offset, thisLine.Length);
			 _MarkerDemand.BackgroundColor= _DemandMarker;
			 _MarkerDemand.MarkerTypes= TextMarkerTypes.None;
		     	MyTextGcode.ScrollToLine(_Nline);
			 
		     }
		     catch
		     {
		     	_MarkerDemand=null;
		     }
		}

		private void ShowActualLineMarker(int _Nline)
		{
			// Skipped when the option is off, outside run mode, for MDI runs, or while fast view
			// is open.
			if(!ShowWorkActualLine){return;}
			if(!MyIsoUs.IsoUsModeRun){return;}
			if(RunFromMDI){return;}
			if(MyFastVisuaWindow!=null){return;}
		     try
		     {
		     	_Nline++;
		     	RemoveMarkerLine(_MarkerActual);
		     	DocumentLine thisLine = MyTextGcode.Document.GetLineByNumber(_Nline);
			 _MarkerActual = TextMarkerService.Create(thisLine.Offset, thisLine.Length);
			 _MarkerActual.BackgroundColor= _ActualMarker;
			 _MarkerActual.MarkerTypes= TextMarkerTypes.None;
			 // Scrolls only when the demand marker is off, so the two markers do not both move the
			 // view.
			 if(!ShowWorkDemandLine)MyTextGcode.ScrollToLine(_Nline);
		     }
		     catch
		     {
		     	_MarkerActual=null;
		     }
		}
		private void ShowProgressBuffer()
		{
			// Buffer fill is (demand - actual) × 100 / BufferLen, clamped to 0..100. For example,
			// BufferLen 50, demand 120 and actual 100 give 40%, shown in yellow. Up to 10% is red,
			// up to 60% yellow, and above that green-yellow.
			if(BufferLen==0){return;}
			double _BufferLen=BufferLen;
			// No actual line yet, or an actual line ahead of demand, empties the bar.
			if(_LastRealLine==-1 || _LastRealLine>_LastDemandLine)
			{
				UsProgress1.Value=0;
				return;
			}
			try
			{
			double _Diff=_LastDemandLine-_LastRealLine;
			
			double _Perc=(_Diff*100)/_BufferLen;
			if(_Perc>100){_Perc=100;}
			if(_Perc<0){_Perc=0;}
			UsProgress1.Value=_Perc;
			if(_Perc<=10)
			{
				UsProgress1.Background=Brushes.Red;
				return;
			}
			if(_Perc>10 && _Perc<=60)
			{
				UsProgress1.Background=Brushes.Yellow;
				return;
			}
			if(UsProgress1.Background!=Brushes.GreenYellow)UsProgress1.Background=Brushes.GreenYellow;
			}
			catch
			{
				UsProgress1.Value=0;
			}
		}
		
		private void ShowProgressWork(int _LineNumber)
		{
			if(!MyIsoUs.UsCnCStatusWord.IsStatusRun){return;}
			// The line is reduced by one, then bounded by the document length, or by
			// TotalLinesWork in fast view. Zero or less is ignored.
			_LineNumber--;
			if(MyFastVisuaWindow==null){
				if(_LineNumber>MyTextGcode.Document.LineCount){return;}
			}else{
				if(_LineNumber>TotalLinesWork){return;}
			}
			if(!(_LineNumber>0))return;
			double _LineCount=_LineNumber;
			// Percent is line / TotalLinesWork × 100. For example, an event value of 51 with 200
			// lines gives 25%. A TotalLinesWork of 0 gives infinity, which clamps to 100.
			double _Perc=_LineCount/TotalLinesWork;
			_Perc*=100.0;
			if(_Perc<0){_Perc=0;}
			if(_Perc>100){_Perc=100;}
			UsProgress.Value=_Perc;
		}
		#endregion
		private void RunStopManager(bool State)
		{
			if(!State)
			{
				// On stop, the file name replaced by an MDI or script run is restored, the MDI
				// flag cleared, the clock stopped, and the full estimate shown again.
				if(_SaveNameFile!=""){
					MyCommands.SetFileNameToRun=_SaveNameFile;
					_SaveNameFile="";
				}
				RunFromMDI=false;
				TimerTime.IsEnabled=false;
				UpdateTime(StartCountDownTime);
			}
			if(State)	
			{
				LblTime.Content="T 00:00:00";
				TimerTime.IsEnabled=true;
				_TimeStart=DateTime.Now;
			}
			// Runs on both start and stop: clears the buffer bar and line markers and locks or
			// unlocks the toolbar to match the run state.
			_LastRealLine=-1;
            UsProgress1.Background=Brushes.White;
            UsProgress1.Value=0;
            RemoveMarkerLine(_MarkerDemand);
            RemoveMarkerLine(_MarkerActual);
            _MarkerDemand=null;
            _MarkerActual=null;
			_RunState=State;
			this.BtnLoadGcode.IsEnabled=!State;
			this.BtnSaveGcode.IsEnabled=!State;
			this.BtnFavorites.IsEnabled=!State;
			this.BtnNew.IsEnabled=!State;
			this.BtnNewMask.IsEnabled=!State;
			this.BtnSearch.IsEnabled=!State;
			this.BtnMdi.IsEnabled=!State;
		
			this.BtnFastVis.IsEnabled=!State;
			UsProgress.Value=0;
			InputMask.IsEnabled=!State;
			UsProgress.Value=0;
			// Breakpoints are refreshed only when a run starts.
			if(State && MyBreakPoints!=null)MyBreakPoints.UpdateBreakPoints();
			this.MyExp.IsExpanded=false;
			if(MyFastVisuaWindow != null){MyFastVisuaWindow.EndWork(State);}
		}

		private void ShowErrors(UsWork.IsoUs.UsErrorCompiler[] _Errors)
		{
			// Only squiggly markers are removed, so the demand and actual markers, whose type is
			// None, stay.
			TextMarkerService.RemoveAll((m) => m.MarkerTypes==TextMarkerTypes.SquigglyUnderline);
			 if(_Errors!=null)
			 {
			 	for(int i=0;i<_Errors.Length;i++)
			 	{
			 		// Errors without a positive line get no marker but still appear in the error
			 		// window.
			 		if(_Errors[i].Nline<=0){continue;}
			 		int _Nline=_Errors[i].Nline;
			 		try
			 		{
				     DocumentLine thisLine = MyTextGcode.Document.GetLineByNumber(_Nline);
				     // An error without a token underlines the whole line. Otherwise its first
				     // occurrence on the line is underlined: in "G01 X10 Y20", token "Y20" starts
				     // at index 8. A token not found is marked from the line start with the
				     // token's length.
				     if(_Errors[i].Token=="")
				     _MarkerErrors = TextMarkerService.Create(thisLine.Offset, (thisLine.EndOffset-thisLine.Offset));
				     else
				     {
				     	string _GetLocal=MyTextGcode.Document.GetText(thisLine.Offset, (thisLine.EndOffset-thisLine.Offset));
				     	int _Ind=_GetLocal.IndexOf(_Errors[i].Token);
				     	if(_Ind<0){_Ind=0;}
				     _MarkerErrors=TextMarkerService.Create(thisLine.Offset+_Ind,_Errors[i].Token.Length);
				     }
				     _MarkerErrors.MarkerTypes=TextMarkerTypes.SquigglyUnderline;
				     _MarkerErrors.MarkerColor=Colors.Red;
			 		}
			 		catch
			 		{
			 			// When marking fails, the error is relabelled with line -1 and a generic
			 			// type before it is listed.
			 			_Errors[i].Nline=-1;
						_Errors[i].ErrorType="UNDEFINED ERROR";
			 		}
			 		
			 	}
			 	// The error window is created once and only updated afterwards. A null array
			 	// closes it, while an empty array still opens it.
			 	if(MyShowErrors==null)
			 	{
					MyShowErrors= new ShowErrors(this);
					MyShowErrors.Owner=(Window)MyIsoUs.Tag;
					MyShowErrors.ShowWindowError(this.MyGrid);
					MyTextGcode.Focus();
			 	}
			 	MyShowErrors.UpdateErrors(_Errors);
			 	return;
			 }
			 if(MyShowErrors!=null)MyShowErrors.Close();
		}

		private void InitializeTextMarkerService()
		{
  			// Registered as background renderer and line transformer so marker colours and
  			// underlines are drawn. It is also added to the document's service container when one
  			// exists.
  			TextMarkerService ts= new TextMarkerService(MyTextGcode.Document);
  			MyTextGcode.TextArea.TextView.BackgroundRenderers.Add( ts );
  			MyTextGcode.TextArea.TextView.LineTransformers.Add(ts);
  			IServiceContainer services = (IServiceContainer)MyTextGcode.Document.
                                                ServiceProvider.
                                                GetService(typeof(IServiceContainer));
  			if(services!=null)
  				services.AddService(typeof(ITextMarkerService), ts);
  			TextMarkerService=ts;
		}
		
		private void PerformCompileThread()
		{
			// Suspended loading and fast view mode both skip automatic compiles.
			if(CompileThreadSuspend){return;}
			if(BtnFastVis.IsChecked){return;}
			// Each change restarts the one-second countdown. A worker that is already counting
			// just keeps going from the reset value, so the compile follows the last change.
			_TimerCompile=PAUSE_COMPILE; 
			if(!CompileThread.IsAlive)	
			{
				BlockEvent=true;
		  		CompileThread= new Thread(new ThreadStart(CompileOnReal));
		  		MyCommands.UsTag=CompileThread;
		  		CompileThread.Start();
			}
		}

		internal void ActivateThreadManually()
		{
			if(!CompileThread.IsAlive)	
			{
				// Countdown 1 makes the worker compile without waiting, and progress events are
				// not blocked. This does nothing if a worker is still alive.
				BlockEvent=false;
				_TimerCompile=1;
		  		CompileThread= new Thread(new ThreadStart(CompileOnReal));
		  		MyCommands.UsTag=CompileThread;
		  		CompileThread.Start();
			}
		}

		public bool RunMdiManagement(string _Text)
		{
			// Refused for blank text or while running. Otherwise the text gets six fixed OPT lines
			// in front and is compiled on its own.
			if(_Text.Trim()==""){return false;}
			if(MyIsoUs.UsCnCStatusWord.IsStatusRun){return false;}
			MyCommands.CompileBeforStartOneTime=true;
			
			UsWork.IsoUs.UsErrorCompiler[] _Err=null;
			string _ComTxt=_Text;
			_ComTxt+="\n";
			string _CommandHead="OPT MSTOP -1\n";
			_CommandHead+="OPT MSTART -1\n";
			_CommandHead+="OPT MEND -1\n";
			_CommandHead+="OPT MERROR -1\n";
			_CommandHead+="OPT MPAUSE -1\n";
			_CommandHead+="OPT MGOPAUSE -1\n";
			_CommandHead+=_ComTxt;
			int _LCount;
			_Err=MyIsoUs.UsCompiler.CompileGcode(_CommandHead,true,out _LCount);
			
			if(_Err!=null)
			{
				ShowErrors(_Err);
				return false;
			}
			MyIsoUs.GoNotifyChanged(UsWork.IsoUs.UsNotifyType.UPDATE, "MDI NORMAL",null);
			RunFromMDI=true;
			// The current file name is saved so RunStopManager can restore it after the MDI run
			// stops.
			_SaveNameFile=MyCommands.SetFileNameToRun;
			MyCommands.SetFileNameToRun="MDI NORMAL";
			MyIsoUs.UsGcodeRun.ExecuteGcode(0);
			return true;

		}
		public bool RunScriptManagement(string _Text)
		{
			if(_Text.Trim()==""){return false;}
			// Scripts may run when stopped or paused. On failure the MDI flag and file name are
			// restored at once.
			if(MyIsoUs.UsCnCStatusWord.IsStatusRun && !MyIsoUs.UsCnCStatusWord.IsStatusPause){return false;}
			UsWork.IsoUs.UsErrorCompiler[] _Err=null;
			string _ComTxt=_Text;
			_ComTxt+="\n";
			RunFromMDI=true;
			_SaveNameFile=MyCommands.SetFileNameToRun;
			MyCommands.SetFileNameToRun="MDI SCRIPT";
			if(!MyIsoUs.UsGcodeRun.ExecuteGcodeScript(_ComTxt,ref _Err))
			{
				RunFromMDI=false;
				ShowErrors(_Err);
				MyCommands.SetFileNameToRun=_SaveNameFile;
				return false;	
			}
			MyIsoUs.GoNotifyChanged(UsWork.IsoUs.UsNotifyType.UPDATE, "MDI SCRIPT",null);
			return true;

		}
		

		public bool StartCompileManually()
		{
			// Compiles synchronously on the calling thread and keeps the current simulation
			// drawing.
			AbortCompileThread();
			_DontClearDraw=true;
			return _Compile();
		}
		
		public void AbortCompileThread()
		{
			if(CompileThread!=null)
			{
				// Waits in 1 ms steps until the aborted thread has ended, so no compile overlaps
				// what follows.
				CompileThread.Abort();
				while (CompileThread.IsAlive)
                    Thread.Sleep(1);
			}
		}

		private bool _Compile()
		{
			UsWork.IsoUs.UsErrorCompiler[] _Err=null;
			int _LCount;
			// Compiles the whole document. The simulation drawing is cleared unless the one-shot
			// flag asked to keep it.
			_Err=MyIsoUs.UsCompiler.CompileGcode(MyTextGcode.Text,true,out _LCount);
			if(!_DontClearDraw)MySimulation.UsDraw.Clear();
			_DontClearDraw=false;
			// Set before any early return, so a waiting GcodeText setter is released whatever the
			// result.
			isTerminate=true;
			if(_Err==null)
			{
				// Empty output, and a six-word output whose first word is 59 and last is 2, leave
				// the start button off and return false.
				if(MyIsoUs.UsCompiler.UsCodeCompiler.CodeOut.Count==0)
				{
					MyCommands.ForceButtonStartState=false;
					return false;
				}
				if(MyIsoUs.UsCompiler.UsCodeCompiler.CodeOut.Count==6)
				{
					if(MyIsoUs.UsCompiler.UsCodeCompiler.CodeOut[0]==59 && MyIsoUs.UsCompiler.UsCodeCompiler.CodeOut[5]==2)
					{
						MyCommands.ForceButtonStartState=false;
						return false;
					}
				}
				MyCommands.SetFileNameToRun=SetFileName;
				MyCommands.TotalLines=_LCount;
				MyCommands.ForceButtonStartState=true;
				
				
				// Preview runs once per request, because the flag is cleared here.
				if(PreviewAfterLoad)
				{
				PreviewAfterLoad=false;
				MyCommands.Preview();
				}
				TotalLinesWork=_LCount;
				// A null error array makes ShowErrors close any error window.
				ErrorCompiler(this,new CompileErrorsCs(null));
				return true;
			}
			MyCommands.ForceButtonStartState=false;
			ErrorCompiler(this,new CompileErrorsCs(_Err));
			return false;
		}
		
		internal void CompileOnReal()
		{
			// Phase one counts _TimerCompile down in 10 ms steps and restarts whenever the UI
			// resets it.
			while(true)
			{
				_TimerCompile--;
				if(_TimerCompile<=0){break;}
				System.Threading.Thread.Sleep(10);
			}
			// Phase two compiles synchronously on the UI thread. If a text change reset the
			// counter during the compile, it is zeroed and one more compile follows at once.
			while(true)
			{
				mContext.Send(new SendOrPostCallback(o => _Compile()), null);
				if(_TimerCompile==0){break;}
				_TimerCompile=0;
			}
			BlockEvent=false;	
		}
		#endregion
		#region Workflow Init
		private void InitStyle()
		{
			if(DesignerProperties.GetIsInDesignMode(this)){return;}
			// These objects must exist before SetStyle, which only sets their image sources.
			_InputMask= new ImageBrush();
			_BtnLoadGcode= new ImageBrush();
			_BtnSaveGcode= new ImageBrush();
			_BtnFavorites= new ImageBrush();
			_BtnMdi=new ImageBrush();
			_BtnUtility=new ImageBrush();
			_BtnSearch= new Image();
			_BtnNew= new Image();
			_BtnRemoveAllBreakPoints= new Image();
			_BtnWatch= new Image();
			_BtnSetting= new Image();
			// The style name is stored at index 0, shared by all CNCs, with a default theme file.
			string _StyleName=StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style","UsGreen.xaml",0);
			SetStyle( _StyleName);
			BtnSearch.Header=StyleProp.Locale.Instance["@_SEARCH"];
			BtnNew.Header=StyleProp.Locale.Instance["@_NEW"];
			BtnNewMask.Header=StyleProp.Locale.Instance["@_NEW MASK"];
			BtnShowDemand.Header=StyleProp.Locale.Instance["@_SHOW DEMAND LINE"];
			BtnShowActual.Header=StyleProp.Locale.Instance["@_SHOW ACTUAL LINE"];
			BtnFastVis.Header=StyleProp.Locale.Instance["@_FAST VIEW"];
			BtnRemoveAllBreakPoints.Header=StyleProp.Locale.Instance["@_REMOVE ALL BREAK POINTS"];
			BtnWatch.Header=StyleProp.Locale.Instance["@_WATCH VARIABLES"];
			BtnSetting.Header=StyleProp.Locale.Instance["@_EDITOR SETTINGS"];
			BtnPreview.Header=StyleProp.Locale.Instance["@_EDITOR PREVIEW"];
			BtnRemoveLineNumber.Header=StyleProp.Locale.Instance["@_REMOVE LINE NUMBER"];
		}

		private void DynamicLoadStyles()
		{
			if(!DesignerProperties.GetIsInDesignMode(this))
			{
				// At run time the shared style set replaces the panel style made in the
				// constructor. In the designer, only the grid style comes from local resources.
				StyleProp.UsStyles _UsStyles = StyleProp.UsStyles.Instance;
				MyPanelStyle= _UsStyles.MyPanelStyle;
			}
			else
			{
				MyCmdObj.UsGridStyle = (Style) FindResource("MainGrid");
			}
		}

		private void SetBinding()
		{
			// Passes MyObjBind to GetAllBinding for both grids. The utility context menu is added
			// by hand and bound to UsContextMenuStyle.
			StyleProp.GetAllBinding _Bin= new StyleProp.GetAllBinding(MyGrid,MyObjBind);
			_Bin=new StyleProp.GetAllBinding(GridExp,MyObjBind);
			MyObjBind.Add(new StyleProp.AutomaticSetBinding(this.BtnUtility.ContextMenu,"UsContextMenuStyle"));
		}
		
		private void SetAllStyleBinding(List<StyleProp.AutomaticSetBinding> MyList)
		{
			Binding _Binding;
			for(int i=0;i<MyList.Count;i++)
			{
				// Each element's Style is bound to the MyCmdObj property named in its entry, so
				// SetStyle only has to assign those properties.
				_Binding= new Binding(MyList[i].BindingName);
				_Binding.Source=MyCmdObj;
				FrameworkElement _Frm= MyList[i].GetObjType as FrameworkElement;
				_Frm.DataContext=MyCmdObj;
				_Frm.SetBinding(FrameworkElement.StyleProperty,_Binding);
			}
		}

		private void SetToolTip()
		{
			InputMask.ToolTip=StyleProp.Locale.Instance["@_TOOL TIP INPUT MASK"];
			BtnLoadGcode.ToolTip=StyleProp.Locale.Instance["@_TOOL TIP LOAD GCODE"];
			BtnSaveGcode.ToolTip=StyleProp.Locale.Instance["@_TOOL TIP SAVE GCODE"];
			BtnFavorites.ToolTip=StyleProp.Locale.Instance["@_TOOL TIP LAST FILE"];
			BtnMdi.ToolTip=StyleProp.Locale.Instance["@_TOOL TIP MDI"];
			BtnUtility.ToolTip=StyleProp.Locale.Instance["@_TOOL TIP UTILITY"];
		}
		#endregion
		#region Style	
		private string[] _GetVers(string _Vers)
		{	
 			// Pads the last component with zeros to five digits: "1.0.40" becomes 1, 0, 40000.
 			// "1.0.5" therefore becomes 50000 and ranks above "1.0.40".
 			string[] _Revisions=_Vers.Split('.');
			if(_Revisions[_Revisions.Length-1].Length<5)
			{
				string _PadRevision="";
				for(int i=_Revisions[_Revisions.Length-1].Length;i<5;i++)
				_PadRevision+="0";
				_Revisions[_Revisions.Length-1]+=_PadRevision;
			}
			return _Revisions;
			}
			
		internal bool CompareRevision(string _Rev1s,string _Rev2s)
		{	
 			string[] _Rev1=_GetVers(_Rev1s);			
			string[] _Rev2=_GetVers(_Rev2s);
			// Returns true only if the first version is strictly greater. For example, "1.0.41"
			// against "1.0.40" compares 41000 with 40000 and returns true, while equal versions
			// return false.
			for(int i=0;i<_Rev2.Length;i++)
			{
				int _Rev1Num=int.Parse(_Rev1[i]);
				int _Rev2Num=int.Parse(_Rev2[i]);
				if(_Rev1Num>_Rev2Num)return true;
				if(_Rev1Num<_Rev2Num)return false;
			}
			return false;
		}
		
		private Color GetColor(Brush _Brush)
		{
			// Only SolidColorBrush is handled, through a direct cast.
			return ((SolidColorBrush)_Brush).Color;
		}
		private void _GetNewColor()
		{
			// Only themes whose revision label is above 1.0.40 carry editor colours. Older themes
			// leave the current colours alone.
			object _Res=MyPanelStyle[_NameStyle]["UsFileRevision"];
			Label _Lb=(Label)_Res;
			try
			{
			string _Rev=_Lb.Content.ToString();
			bool _Res1=CompareRevision(_Rev,"1.0.40");
			if(!_Res1){return;}
			_Res=MyPanelStyle[_NameStyle]["UsGcodeForeground"];
			_Lb=(Label)_Res;
			MyTextGcode.Foreground=_Lb.Foreground;
			_Res=MyPanelStyle[_NameStyle]["UsGcodeComment"];
			_Lb=(Label)_Res;
			// Each colour is a label's Foreground. The named colours must exist in the loaded
			// highlighting definition; a failure stops partway, and colours already set stay.
			MyTextGcode.SyntaxHighlighting.NamedHighlightingColors.First(c=>c.Name=="Comment").Foreground=
					new SimpleHighlightingBrush(GetColor(_Lb.Foreground));
			_Res=MyPanelStyle[_NameStyle]["UsGcodeString"];
			_Lb=(Label)_Res;
			MyTextGcode.SyntaxHighlighting.NamedHighlightingColors.First(c=>c.Name=="String").Foreground=
					new SimpleHighlightingBrush(GetColor(_Lb.Foreground));
			_Res=MyPanelStyle[_NameStyle]["UsGcodeDateLiteral"];
			_Lb=(Label)_Res;
			MyTextGcode.SyntaxHighlighting.NamedHighlightingColors.First(c=>c.Name=="DateLiteral").Foreground=
					new SimpleHighlightingBrush(GetColor(_Lb.Foreground));
			_Res=MyPanelStyle[_NameStyle]["UsGcodeDataTypes"];
			_Lb=(Label)_Res;
			MyTextGcode.SyntaxHighlighting.NamedHighlightingColors.First(c=>c.Name=="DataTypes").Foreground=
					new SimpleHighlightingBrush(GetColor(_Lb.Foreground));
			_Res=MyPanelStyle[_NameStyle]["UsGcodeKeywords"];
			_Lb=(Label)_Res;
			MyTextGcode.SyntaxHighlighting.NamedHighlightingColors.First(c=>c.Name=="Keywords").Foreground=
					new SimpleHighlightingBrush(GetColor(_Lb.Foreground));
			_Res=MyPanelStyle[_NameStyle]["UsGcodeBackGround"];
			_Lb=(Label)_Res;
			MyTextGcode.Background=_Lb.Foreground;
			_Res=MyPanelStyle[_NameStyle]["UsGcodeLineNumberColor"];
			_Lb=(Label)_Res;
			MyTextGcode.LineNumbersForeground=_Lb.Foreground;
			_Res=MyPanelStyle[_NameStyle]["UsGcodeDemandMarker"];
			_Lb=(Label)_Res;
			_DemandMarker=GetColor(_Lb.Foreground);
			_Res=MyPanelStyle[_NameStyle]["UsGcodeActualMarker"];
			_Lb=(Label)_Res;
			_ActualMarker=GetColor(_Lb.Foreground);
			}
			catch
			{
				
			}
		}
		private void SetStyle(string NameStyle)
		{
			_NameStyle=NameStyle;
			if(DesignerProperties.GetIsInDesignMode(this)){return;}
			// Open MDI and watch windows follow the new style.
			if(MyMdiWindow!=null){MyMdiWindow.SetStyle(NameStyle);}
			if(MyWatchWindow!=null){MyWatchWindow.SetStyle(NameStyle);}
			
				StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle,0);
				object _Style;
				// Style entries are looked up by key in the named style set and assigned to
				// MyCmdObj, which the bindings made at construction apply to the controls.
				_Style=MyPanelStyle[NameStyle]["MainGridStyle"];
				MyCmdObj.UsGridStyle=(Style)_Style;
	
				_Style=MyPanelStyle[NameStyle]["LabelCommandsStyle"];
				MyCmdObj.UsLabelCommandsStyle=(Style)_Style;
	
				_Style=MyPanelStyle[NameStyle]["BorderAbsStyle"];
				MyCmdObj.UsBorderAbsStyle=(Style)_Style;
	
				_Style=MyPanelStyle[NameStyle]["LabelStyle"];
				MyCmdObj.UsLabelStyle=(Style)_Style;
	
				_Style=MyPanelStyle[NameStyle]["UsProgressBar"];
				MyCmdObj.UsProgressBarStyle=(Style)_Style;
	
				_Style=MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
				MyCmdObj.UsButtonCommandsStyle=(Style)_Style;
				
				_Style=MyPanelStyle[NameStyle]["UsContextMenuStyle"];
				_SaveStyleContext=(Style)_Style;
				MyCmdObj.UsContextMenuStyle=(Style)_Style;
				
				_Style=MyPanelStyle[NameStyle]["TabItemStyle"];
				MyCmdObj.UsTabItemStyle=(Style)_Style;
				
				_Style=MyPanelStyle[NameStyle]["StretchyExpanderTemp"];
				MyExp.Template=(ControlTemplate)_Style;
			try
			{
				_GetNewColor();
				
				// Theme labels hold image file names that are loaded from UsStyles\\Images under
				// the current directory.
				_Style=MyPanelStyle[NameStyle]["ButtonLoadGcode"];
				Label _Lb=(Label)_Style;
				_BtnLoadGcode.ImageSource= new BitmapImage(new Uri(Environment.CurrentDirectory +
					                                              "\\UsStyles\\Images\\"+_Lb.Content.ToString(), UriKind.Absolute));
        		BtnLoadGcode.Background=_BtnLoadGcode;
				
				_Style=MyPanelStyle[NameStyle]["ButtonSaveGcode"];
				_Lb=(Label)_Style;
				_BtnSaveGcode.ImageSource= new BitmapImage(new Uri(Environment.CurrentDirectory +
					                                               "\\UsStyles\\Images\\"+_Lb.Content.ToString(), UriKind.Absolute));
        		BtnSaveGcode.Background=_BtnSaveGcode;
				
				_Style=MyPanelStyle[NameStyle]["ButtonFavorites"];
				_Lb=(Label)_Style;
				_BtnFavorites.ImageSource= new BitmapImage(new Uri(Environment.CurrentDirectory +
					                                               "\\UsStyles\\Images\\"+_Lb.Content.ToString(), UriKind.Absolute));
        		BtnFavorites.Background=_BtnFavorites;
				
				_Style=MyPanelStyle[NameStyle]["ButtonMdi"];
				_Lb=(Label)_Style;
				_BtnMdi.ImageSource= new BitmapImage(new Uri(Environment.CurrentDirectory +
					                                               "\\UsStyles\\Images\\"+_Lb.Content.ToString(), UriKind.Absolute));
        		BtnMdi.Background=_BtnMdi;
				
				_Style=MyPanelStyle[NameStyle]["ButtonUtility"];
				_Lb=(Label)_Style;
				_BtnUtility.ImageSource= new BitmapImage(new Uri(Environment.CurrentDirectory +
					                                               "\\UsStyles\\Images\\"+_Lb.Content.ToString(), UriKind.Absolute));
        		BtnUtility.Background=_BtnUtility;
				
				_BtnSetting.Source=new BitmapImage(new Uri(Environment.CurrentDirectory +
					                                               "\\UsStyles\\Images\\"+_Lb.Content.ToString(), UriKind.Absolute));;
				BtnSetting.Icon=_BtnSetting;
				
				_Style=MyPanelStyle[NameStyle]["ButtonInputMask"];
				_Lb=(Label)_Style;
				_InputMask.ImageSource= new BitmapImage(new Uri(Environment.CurrentDirectory +
					                                               "\\UsStyles\\Images\\"+_Lb.Content.ToString(), UriKind.Absolute));
        		InputMask.Background=_InputMask;

        		_Style=MyPanelStyle[NameStyle]["ButtonSearch"];
        		_Lb=(Label)_Style;
        		_BtnSearch.Source=new BitmapImage(new Uri(Environment.CurrentDirectory +
					                                               "\\UsStyles\\Images\\"+_Lb.Content.ToString(), UriKind.Absolute));;
				BtnSearch.Icon=_BtnSearch;
				
				_Style=MyPanelStyle[NameStyle]["ButtonNewGcode"];
        		_Lb=(Label)_Style;
        		_BtnNew.Source=new BitmapImage(new Uri(Environment.CurrentDirectory +
					                                               "\\UsStyles\\Images\\"+_Lb.Content.ToString(), UriKind.Absolute));;
				BtnNew.Icon=_BtnNew;

				_Style=MyPanelStyle[NameStyle]["ButtonMask"];
        		_Lb=(Label)_Style;
        		_BtnNewMask.Source=new BitmapImage(new Uri(Environment.CurrentDirectory +
					                                               "\\UsStyles\\Images\\"+_Lb.Content.ToString(), UriKind.Absolute));;
				BtnNewMask.Icon=_BtnNewMask;
				
				_Style=MyPanelStyle[NameStyle]["ButtonRemoveBreak"];
        		_Lb=(Label)_Style;
        		_BtnRemoveAllBreakPoints.Source=new BitmapImage(new Uri(Environment.CurrentDirectory +
					                                               "\\UsStyles\\Images\\"+_Lb.Content.ToString(), UriKind.Absolute));;
				BtnRemoveAllBreakPoints.Icon=_BtnRemoveAllBreakPoints;
				
				_Style=MyPanelStyle[NameStyle]["ButtonWatch"];
        		_Lb=(Label)_Style;
        		_BtnWatch.Source=new BitmapImage(new Uri(Environment.CurrentDirectory +
					                                               "\\UsStyles\\Images\\"+_Lb.Content.ToString(), UriKind.Absolute));;
				BtnWatch.Icon=_BtnWatch;
			}
			catch(Exception _Exc)
			{
				// Any load failure is rethrown with only the original message kept.
				throw new Exception("UsEditor Image Load Error: " + _Exc.Message);
			}
		}
		#endregion
        #region IsoUs Event Handler
		
        private void InitIsoUs()
		{
			InitVar();
		}
		#endregion
		
		private void GetKey(string _KeyMode)
		{
			// "NORMAL" means no hotkey. A value such as "F5" splits on 'F' into "" and "5" and
			// selects F5.
			_ActivationKey=Key.Cancel;
			if(_KeyMode=="NORMAL")return;
			HelpF.Visibility=Visibility.Visible;
			HelpF.Content="? " + _KeyMode;
			try
			{
				// A value without 'F' throws and hides the help button. An unmatched number such
				// as F13 leaves the button shown and no hotkey set.
				string[] _Keys=_KeyMode.Split('F');
				switch(_Keys[1])
				{
					case "1":_ActivationKey=Key.F1;break;
					case "2":_ActivationKey=Key.F2;break;
					case "3":_ActivationKey=Key.F3;break;
					case "4":_ActivationKey=Key.F4;break;
					case "5":_ActivationKey=Key.F5;break;
					case "6":_ActivationKey=Key.F6;break;
					case "7":_ActivationKey=Key.F7;break;
					case "8":_ActivationKey=Key.F8;break;
					case "9":_ActivationKey=Key.F9;break;
					case "10":_ActivationKey=Key.F10;break;
					case "11":_ActivationKey=Key.F11;break;
					case "12":_ActivationKey=Key.F12;break;
				}
			}
			catch{HelpF.Visibility=Visibility.Hidden;}
		}

		internal void InitVarFromEnvironment()
		{
			MyIsoUs.MyMaster.GetLink.MyCpu.MyUsTimeCalc.TimeCalcPrecision=SetTimeCalcDefinition;
			string _UseCodeCompletion="NORMAL";
			// Setting text is upper-cased; "DISABLE" turns completion off, and completion that
			// fails to load is dropped.
			_UseCodeCompletion=StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("UseCodeCompletion","normal",MyIsoUs.GetIndexCnC).ToUpper();
			HelpF.Visibility=Visibility.Hidden;
			if(_UseCodeCompletion!="DISABLE")
			{
				GetKey(_UseCodeCompletion);
				MyCodeCompletion= new MyCodeCompletionCs(this);
				if(!MyCodeCompletion.IsLoaded){MyCodeCompletion=null;}
			}
			else MyCodeCompletion=null;
			// Debug mode enables breakpoints through right-click, the related buttons and full
			// debug output in the load configuration; turning it off reverses each of these.
			InsertBreakPoints=bool.Parse(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("DebugActive","False",MyIsoUs.GetIndexCnC));
			if(InsertBreakPoints)
			{
				MyBreakPoints=new UsBreakPointsCs(this);
				this.MyTextGcode.TextArea.MouseRightButtonDown += TextArea_MouseRightButtonDown;
				this.BtnRemoveAllBreakPoints.IsEnabled=true;
				this.BtnWatch.IsEnabled=true;
				MyIsoUs.MyMaster.GetLoadConfig.FullDebug=true;
			}
			else
			{
				MyBreakPoints=null;
				this.MyTextGcode.TextArea.MouseRightButtonDown -= TextArea_MouseRightButtonDown;
				this.BtnRemoveAllBreakPoints.IsEnabled=false;
				this.BtnWatch.IsEnabled=false;
				MyIsoUs.MyMaster.GetLoadConfig.FullDebug=false;
			}
			FileExtension=StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("FileExtension","iso",MyIsoUs.GetIndexCnC);
		}
		private void InitVar()
		{
			// Event wiring comes first, then settings. Marker options are applied through their
			// setters, so the actual-line event gets subscribed here.
			_TestFileExtension();
			this.MyTextGcode.ShowLineNumbers=true;
			MyTextGcode.TextArea.SetUpperCase=true;
            MyTextGcode.TextChanged += MyTextGcode_TextChanged;
            MyTextGcode.TextArea.MouseLeftButtonDown+=TextArea_MouseLeftButtonDown;
            MyTextGcode.TextArea.PreviewKeyDown+=TextArea_PreviewKeyDown;
            MyTextGcode.TextArea.KeyDown+=TextArea_KeyDown;
            MyTextGcode.TextArea.TextCopied+=new EventHandler<TextEventArgs>(TextArea_TextCopied);
            MyIsoUs.OnCloseComRequest += MyIsoUs_OnCloseComRequest;
            MyIsoUs.RunStopChanged += MyIsoUs_RunStopChanged;
            MyIsoUs.PauseChanged += MyIsoUs_PauseChanged;
            MyIsoUs.WorklineDemandChanged+=MyIsoUs_WorklineDemandChanged;

            MyIsoUs.UsCompiler.UsCodeCompiler.StartCompiler+=UsCodeCompiler_StartCompiler;
            MyIsoUs.UsCompiler.UsCodeCompiler.EndCompiler+=UsCodeCompiler_EndCompiler;
            MyIsoUs.UsCompiler.UsCodeCompiler.CompilerPerc+=UsCodeCompiler_CompilerPerc;
            
            this.BtnUtility.ContextMenu.Closed+=new RoutedEventHandler(ContextMenu_Closed);
            //TimeCalc//
            MyIsoUs.MyMaster.GetLink.MyCpu.MyUsTimeCalc.EndCalcTime+= new EventHandler(MyUsTimeCalc_EndCalcTime);
            MyIsoUs.MyMaster.GetLink.MyCpu.MyUsTimeCalc.StartCalcTime+= new EventHandler(MyUsTimeCalc_StartCalcTime);
			MyIsoUs.MyMaster.GetLink.MyCpu.MyUsTimeCalc.CalcTimePerc+= new EventHandler<GalmeNex.PercArgs>(MyUsTimeCalc_CalcTimePerc);
			
			InitVarFromEnvironment();
			
			try
			{
				// A malformed stored value shows a message and falls back to both markers on.
				ShowWorkDemandLine= bool.Parse(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("ShowWorkDemandLine","True",MyIsoUs.GetIndexCnC));
			    ShowWorkActualLine=bool.Parse(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("ShowWorkActualLine","True",MyIsoUs.GetIndexCnC));
			}		
			catch(Exception _Exc)
			{
				MessageBox.Show("Error in UsEnvironmentVar : "+ _Exc.Message,"Gcode Editor Error",MessageBoxButton.OK,MessageBoxImage.Error);
				ShowWorkDemandLine=true;
			    ShowWorkActualLine=true;
			    InsertBreakPoints=false;
			}
			BtnShowDemand.IsChecked=ShowWorkDemandLine;
			BtnShowActual.IsChecked=ShowWorkActualLine;
			MyUsGcodeManagement= new UsGcodeManagementCs(this);
			ErrorCompiler+=new EventHandler<CompileErrorsCs>(GetErrorsCompiler);
			try
			{
			// Highlighting is read from an XSHD file under the IsoUs folder, then theme colours
			// are applied over it. A failure shows a message and keeps the default highlighting.
			string _hlsXml=MyIsoUs.GetPathIsoUs+"\\Environment\\IsoUs.xshd";
			StreamReader _SR= new StreamReader(_hlsXml);
			XmlTextReader _XmlR= new XmlTextReader(_SR);
			MyTextGcode.SyntaxHighlighting = HighlightingLoader.Load(_XmlR, HighlightingManager.Instance);
			_GetNewColor();
			}catch( Exception exc ){MessageBox.Show(exc.Message,"GCode Editor ERROR",MessageBoxButton.OK,MessageBoxImage.Error);}
			
			CompileThreadSuspend=false;
			
			if(!Directory.Exists(MyIsoUs.GetPathIsoUs+
			                     "\\UsProjects"))Directory.CreateDirectory(MyIsoUs.GetPathIsoUs+
			                                                               "\\UsProjects");
			
		}

		public string GetTextAtGcodeLine(int LineNumber)
		{
			try
			{
				 // Line numbers are one-based; any out-of-range line returns an empty string.
				 DocumentLine thisLine = MyTextGcode.Document.GetLineByNumber(LineNumber);
				 return MyTextGcode.Document.GetText(thisLine.Offset, thisLine.EndOffset-thisLine.Offset);
			}
			catch
			{
				return "";
			}
		}

		public void ShowGcodeLine(int LineNumber,string Token)
		{
			// Selects the token's first occurrence on the line, or the whole line when the token
			// is empty or missing. Clearing the length first keeps the old selection length from
			// being applied at the new start.
			if(LineNumber>MyTextGcode.Document.LineCount || LineNumber<0){return;}
			DocumentLine _Tmpp = MyTextGcode.Document.GetLineByNumber(LineNumber);
			
			string _TkStr=MyTextGcode.Document.GetText(_Tmpp.Offset,_Tmpp.EndOffset-_Tmpp.Offset);
			int _Ind1=_TkStr.IndexOf(Token);
			if(Token=="" || _Ind1<0)
			{
			MyTextGcode.SelectionLength=0;
			MyTextGcode.SelectionStart=_Tmpp.Offset;
			MyTextGcode.SelectionLength=_Tmpp.EndOffset-_Tmpp.Offset;}
			else
			{
			MyTextGcode.SelectionLength=0;
			MyTextGcode.SelectionStart=_Tmpp.Offset+_Ind1;
			MyTextGcode.SelectionLength=Token.Length;	
			}
			MyTextGcode.ScrollToLine(LineNumber);
		}		
	}
}
