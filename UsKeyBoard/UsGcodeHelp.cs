/*
 * Shows a window that lists G-code entries from the shared MyGcodeHelp list in a DataGrid and lets
 * the user pick one, by double-click or by keys passed in through PutKey. The picked entry's name
 * is typed into the UsEditor found among the framework components. The constructor binds element
 * styles to the shared CmdObj, applies the saved style, builds the grid columns and locates the
 * editor, in that order. Navigation keys move the grid selection, and typed letters build a search
 * prefix that a 2-second timer clears. Grid row indices are used directly as MyGcodeList indices,
 * so grid order and list order must match.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using StyleProp;
using UsGcodeEditor;



namespace UsKeyBoard
{
    /// <summary>
    /// Logica di interazione per WinGcodeHelp.xaml
    /// </summary>
	public partial class WinGcodeHelp : Window
	{
        /// <summary>
        /// Owner object that supplies the shared CmdObj, the help list, the style dictionaries and
        /// the component list; its MyHelp is cleared when this window closes.
        /// </summary>
        UsVirtualKey MyVirtualKey;
        ImageBrush _BtnExit = new ImageBrush();
        UsEditor MyUsEditor;
        System.Windows.Threading.DispatcherTimer TimerFind = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Filled by SetBinding with the elements whose Style SetAllStyleBinding binds.
        /// </summary>
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        /// <summary>
        /// Search prefix built from typed letters; ESC and each timer tick empty it.
        /// </summary>
        string _Find = "";  
		public WinGcodeHelp(UsVirtualKey _MyVirtualKey)
		{
            MyVirtualKey = _MyVirtualKey;
			this.InitializeComponent();
            this.DataContext = MyVirtualKey.MyCmdObj;
            SetToolTip();
            SetBinding();
            // Must follow SetBinding, which fills MyObjBind; InitStyle then assigns the styles
            // these bindings show.
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();
            AddHelp();
            // Must run before any _PutHelp call, because _PutHelp types into the editor found
            // here.
            FindUsGcodeEditor();
            TimerFind.Interval = new TimeSpan(0, 0, 0, 0, 2000);
            TimerFind.Tick += new EventHandler(TimerFind_Tick);

        }
        /// <summary>
        /// The tick does not stop the timer, so while it runs the prefix is cleared every 2000 ms
        /// and the next letter starts a new search.
        /// </summary>
        void TimerFind_Tick(object sender, EventArgs e)
        {
            _Find="";
        }
        private void WinHelp_Loaded(object sender, RoutedEventArgs e)
        {
            // get the available screen width
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            // For a 1920-pixel screen and an 800-pixel window, Left becomes 960 - 400 = 560, which
            // centers the window horizontally.
            double WinHelpWidth = this.Width / 2;
            // center the window horizontally at the top of the screen
            this.Left = screenWidth / 2 - WinHelpWidth ;
            this.Top = 5;
        }
       
        #region Event
        private void MyDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Type MyType = e.OriginalSource.GetType();
            // Only double-clicks that land on a TextBlock or a Grid insert text; clicks on other
            // visual parts of the grid do nothing.
            if (MyType != typeof(TextBlock) && MyType != typeof(Grid)) return ;
            _PutHelp();
        }
        private void WinHelp_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Drops the owner's reference to this window once it closes.
            MyVirtualKey.MyHelp = null;
        }
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion Event
        #region Methods

        #region Keyboard
        /// <summary>
        /// Named keys move the selection or insert the selected entry, ESC clears the search, and
        /// single characters extend the search prefix; other multi-character names are ignored.
        /// </summary>
        internal void PutKey(string _Key)
        {
            int _First;
            int _Last;
            switch (_Key)
            {
                case "ESC":
                    _Find = "";
                    TimerFind.Stop();
                    break;
                case "UP":
                    // Also stops when nothing is selected (index -1).
                    if (MyDataGrid.SelectedIndex <= 0) return;
                    MyDataGrid.SelectedIndex--;
                    MyDataGrid.ScrollIntoView(MyDataGrid.Items[MyDataGrid.SelectedIndex]);
                    break;
                case "DOWN":
                    // Keeps the selection from moving past the last row; an empty grid also
                    // returns here because both sides are -1, and with nothing selected DOWN
                    // selects row 0.
                    if (MyDataGrid.SelectedIndex == MyDataGrid.Items.Count - 1) return;
                    MyDataGrid.SelectedIndex++;
                    MyDataGrid.ScrollIntoView(MyDataGrid.Items[MyDataGrid.SelectedIndex]);
                    break;
                case "PAGEUP":
                    // With _First 10 and _Last 19 from _GetFirstLast, the decrement gives 18; the
                    // top visible row 10 is selected and the view scrolls to offset 10 - (18 - 10)
                    // = 2, one page back.
                    _GetFirstLast(out _First, out _Last);
                    _Last--;
                    MyDataGrid.SelectedIndex = _First;
                    _Scroll(_First - (_Last - _First)); 
                    break;
                case "PAGEDOWN":
                    // In the same example row 18, just below the visible rows 10 to 17, is
                    // selected and becomes the scroll offset.
                    _GetFirstLast(out _First, out _Last);
                     _Last--;
                    MyDataGrid.SelectedIndex = _Last;
                    _Scroll(_Last);
                    break;
                case "CR":
                    _PutHelp(); 
                    break;
                default:
                    if (_Key.Length > 1) return;
                    _FindAlpha(_Key.ToUpper());
                    break;

            }


        }
        /// <summary>
        /// Appends the letter to the prefix and selects the first entry in list order whose Name
        /// starts with the whole prefix; the comparison is case-sensitive against the uppercased
        /// key. Typing G and then 0 before a tick looks for a Name that begins with G0, and with no
        /// match the selection stays as it was.
        /// </summary>
        void _FindAlpha(string _Key)
        {
            TimerFind.Start();
            TimerFind.Interval = new TimeSpan(0, 0, 0, 0, 2000);
            _Find += _Key;
            int _Select = -1;
            for (int i = 0; i < MyVirtualKey.MyGcodeHelp.MyGcodeList.Count;i++)
            {
                // Names shorter than the prefix are skipped so that Substring never reads past
                // their end.
                if (_Find.Length > MyVirtualKey.MyGcodeHelp.MyGcodeList[i].Name.Length) continue;
                string _TmpFind = MyVirtualKey.MyGcodeHelp.MyGcodeList[i].Name.Substring(0, _Find.Length);
                if (_TmpFind == _Find)
                {
                    _Select = i;
                    break;
                }
            }
            if (_Select == -1) return;
           
            MyDataGrid.SelectedIndex = _Select;
            MyDataGrid.ScrollIntoView(MyDataGrid.Items[MyDataGrid.SelectedIndex]);

        }
         
        void _Scroll(int _Value)
        {
            Decorator border = VisualTreeHelper.GetChild(MyDataGrid, 0) as Decorator;
            if (border != null)
            {
                ScrollViewer scroll = border.Child as ScrollViewer;
                if (scroll != null) 
                    scroll.ScrollToEnd();
                scroll.ScrollToVerticalOffset(_Value);
            }
        }
        /// <summary>
        /// Treats the scroll state as row indices: _First is the top offset and _Last adds the
        /// viewport height plus one, both truncated to int. Needs a ScrollViewer inside the grid's
        /// visual tree.
        /// </summary>
        void _GetFirstLast(out int _First,out int _Last)
        {
            ScrollViewer myScrollViewer = FindVisualChild<ScrollViewer>(MyDataGrid);
            _First = (int)myScrollViewer.VerticalOffset;
            _Last = (int)myScrollViewer.VerticalOffset + (int)myScrollViewer.ViewportHeight+1;
        }
        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of type T,
        /// checking each child before its subtree; returns null for a null root or when nothing
        /// matches.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }

                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        #endregion Keyboard
        #region HELP
        /// <summary>
        /// Types the selected entry's Name into the editor by focusing its text area and raising a
        /// TextInput event there, so the text arrives as if it were keyed in. Does nothing when no
        /// row is selected.
        /// </summary>
        void _PutHelp()
        {
            if (MyDataGrid.SelectedIndex < 0) return;
            IInputElement _Focus = MyUsEditor.GcodeTextEditor.TextArea; 
            string _Txt = MyVirtualKey.MyGcodeHelp.MyGcodeList[MyDataGrid.SelectedIndex].Name;
            _Focus.Focus();
            TextCompositionEventArgs _TextComp = new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, _Focus, _Txt));
            _TextComp.RoutedEvent = TextCompositionManager.TextInputEvent;
            _Focus.RaiseEvent(_TextComp);
            _Focus.Focus();
        }
        
        /// <summary>
        /// Takes the first component whose exact runtime type is UsEditor, so subclasses do not
        /// match; MyUsEditor stays null when none is found.
        /// </summary>
        void FindUsGcodeEditor()
        {
            for(int i=0;i<MyVirtualKey.MyIsoUs.UsFrameworkComponents.Count;i++)
            {
                Type tmp = MyVirtualKey.MyIsoUs.UsFrameworkComponents[i].GetType();
                if (tmp == typeof(UsEditor))
                {
                    MyUsEditor = (UsEditor)MyVirtualKey.MyIsoUs.UsFrameworkComponents[i];
                    return;
                }
            }
            MyUsEditor = null;
        }

        void AddHelp()
        {
            string _NameG = Locale.Instance["@_G ISTR"];
            string _NamePar = Locale.Instance["@_G PAR"];
            string _NameHelp = Locale.Instance["@_G HELP"];
            string _NameExample = Locale.Instance["@_G EXAMPLE"];
            // The saved style name, UsGreen.xaml by default, picks the MyPanelStyle dictionary
            // that supplies the cell and header styles below.
            string nameStyle = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);
            MyDataGrid.Margin = new Thickness(1, 1, 1, 1);
            MyDataGrid.AutoGenerateColumns = false;
            System.Windows.Controls.DataGridTextColumn _MyColumn1 = new System.Windows.Controls.DataGridTextColumn();
            _MyColumn1.Header = _NameG;
           _MyColumn1.FontSize = 12;
            _MyColumn1.Binding = new System.Windows.Data.Binding("Name");
            System.Windows.Controls.DataGridTextColumn _MyColumn2 = new System.Windows.Controls.DataGridTextColumn();
            _MyColumn2.Header = _NamePar;
            _MyColumn2.FontSize = 10;
            _MyColumn2.Binding = new System.Windows.Data.Binding("Par");
            System.Windows.Controls.DataGridTextColumn _MyColumn3 = new System.Windows.Controls.DataGridTextColumn();
            _MyColumn3.Header = _NameHelp;
            _MyColumn3.FontSize = 10;
            _MyColumn3.Binding = new System.Windows.Data.Binding("Help");
            System.Windows.Controls.DataGridTextColumn _MyColumn4 = new System.Windows.Controls.DataGridTextColumn();
            _MyColumn4.Header = _NameExample;
            _MyColumn4.FontSize = 10;
            _MyColumn4.Binding = new System.Windows.Data.Binding("Example");
            MyDataGrid.Background = Brushes.Transparent;
            MyDataGrid.MinRowHeight = 35;
            MyDataGrid.CanUserReorderColumns = false;
            MyDataGrid.CanUserResizeColumns = false;
            // Sorting stays off because _PutHelp and _FindAlpha use grid row indices directly as
            // MyGcodeList indices.
            MyDataGrid.CanUserSortColumns = false;
            MyDataGrid.CanUserAddRows = false;  
            MyDataGrid.Columns.Add(_MyColumn1);
            MyDataGrid.Columns.Add(_MyColumn2);
            MyDataGrid.Columns.Add(_MyColumn3);
            MyDataGrid.Columns.Add(_MyColumn4);
            // Star widths split the space in the ratio 0.6 : 1.5 : 1 : 1; out of a total of 4.1,
            // the name column gets about 15% and the parameter column about 37%.
            MyDataGrid.Columns[0].Width =new System.Windows.Controls. DataGridLength(0.6, System.Windows.Controls.DataGridLengthUnitType.Star);
            MyDataGrid.Columns[1].Width = new System.Windows.Controls.DataGridLength(1.5, System.Windows.Controls.DataGridLengthUnitType.Star);
            MyDataGrid.Columns[2].Width = new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star);
       MyDataGrid.Columns[3].Width = new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star);
            MyDataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            MyDataGrid.MouseDoubleClick += new MouseButtonEventHandler(MyDataGrid_MouseDoubleClick);
            MyDataGrid.ItemsSource = MyVirtualKey.MyGcodeHelp.MyGcodeList;
            object _CellStyle = MyVirtualKey.MyPanelStyle[nameStyle]["UsDataGridCellStyle"];
            object _ColumnHeaderStyle = MyVirtualKey.MyPanelStyle[nameStyle]["UsGridViewHeaderStyle"];
            MyDataGrid.CellStyle = (System.Windows.Style )_CellStyle;
            MyDataGrid.ColumnHeaderStyle = (System.Windows.Style)_ColumnHeaderStyle;
             
        }
        #endregion HELP

        #region Style
        /// <summary>
        /// Saves the style name, then gives the named dictionary's grid and button styles to the
        /// shared CmdObj, whose PropertyChanged restyles the elements bound to those properties.
        /// </summary>
        void SetStyle(string NameStyle)
        {
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle,0);
            object _MyObj0 = MyVirtualKey.MyPanelStyle[NameStyle]["MainGridStyle"];
            MyVirtualKey.MyCmdObj.UsGridStyle = (Style)_MyObj0;

            _MyObj0 = MyVirtualKey.MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyVirtualKey.MyCmdObj.UsButtonCommandsStyle = (Style)_MyObj0;

            #region Directory
            try
            {
                // The ButtonGenericExit resource is a Label whose Content names an image file
                // under UsStyles\Images in the current directory; that image becomes the exit
                // button background.
                _MyObj0 = MyVirtualKey.MyPanelStyle[NameStyle]["ButtonGenericExit"];
                Label _MyFind0 = (Label)_MyObj0;
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + _MyFind0.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;

                
            }
            catch (Exception MyExc)
            {
                // A failure in the lookup, the cast or the image load is rethrown, keeping only
                // the original message.
                throw new Exception("UsMachineParameters Image Load Error: " + MyExc.Message);
            }
            #endregion Directory

        
        }
        void InitStyle()
        {
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml",0));
        }
        void DynamicLoadStyles()
        {
            UsStyles _MyStyles = UsStyles.Instance;
        }
        /// <summary>
        /// Binds each listed element's Style to the CmdObj property named by its BindingName, with
        /// CmdObj set as the explicit binding source.
        /// </summary>
        void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            System.Windows.Data.Binding _MyBind;
            for (int i = 0; i < MyList.Count; i++)
            {
                _MyBind = new System.Windows.Data.Binding(MyList[i].BindingName);
                _MyBind.Source = (MyVirtualKey.MyCmdObj);
                System.Windows.FrameworkElement _MyCh = MyList[i].GetObjType as System.Windows.FrameworkElement;
                _MyCh.SetBinding(System.Windows.FrameworkElement.StyleProperty, _MyBind);
            }
        }

        void SetBinding()
        {
            GetAllBinding _MyAllBind = new GetAllBinding(MyGrid, MyObjBind);
        } 
        #endregion Style
        #region ToolTip
        private void SetToolTip()
        {
            BtnExit.ToolTip = Locale.Instance["@_EXIT"];
        }
        #endregion ToolTip
        #endregion Methods
    }
}
