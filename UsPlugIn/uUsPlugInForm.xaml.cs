/*
 * Popup window that creates each configured plug-in from its assembly, lays out their buttons in a
 * grid, and anchors itself beside the manager's plug-in button. The constructor binds and applies
 * the style, then builds the MyUsPlugIn array parallel to MyListPlugIn. After that it fills the
 * grid and passes each plug-in its button and label, then runs the autorun entries. The window
 * hides itself on Loaded; the manager later shows it with a fade and repositions it. RegisterUs
 * hooks the host window so the popup follows moves and resizes. A close request from the host
 * closes every plug-in and then the window, and closing clears the manager's reference to the
 * form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using StyleProp;
using static UsWork.UsUtilityCs;

namespace UsPlugIn
{
    public partial class UsPlugInForm : Window
    {
        /// <summary>
        /// Contains all informations about position and dimensions of Plug In
        /// See Also: UsPlugInDef
        /// </summary>

        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        private UsPlugInManager MyManager;
        /// <summary>
        /// Width-to-height ratio fixed by PageDimension; SetPosition uses it to keep the
        /// proportions when it widens the window.
        /// </summary>
        private double Rapp_W;
        /// <summary>
        /// ActivatePlugIn must come before AddButtons and AutoRunPlugIn, since both index
        /// MyUsPlugIn by list position.
        /// </summary>
        public UsPlugInForm(UsPlugInManager _MyManager)
        {
            MyManager = _MyManager;
            InitializeComponent();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            InitStyle();
            ActivatePlugIn();
            AddButtons();
            AutoRunPlugIn();
        }
        internal double RealPosLeft
        {
            get { return this.Left; }
            set { this.Left = value; }
        }
        internal double RealPosTop
        {
            get { return this.Top; }
            set { this.Top = value; }
        }
        #region Click

            private void _Ts_LocationChanged(object sender, EventArgs e)
            {
                SetPosition();
            }
            private void _Ts_SizeChanged(object sender, SizeChangedEventArgs e)
            {
                SetPosition();
            }
            /// <summary>
            /// The window is shown by the manager during registration, so hiding it here keeps it
            /// invisible until PlugInShow is called.
            /// </summary>
            private void PlugInWindows_Loaded(object sender, RoutedEventArgs e)
            {
                this.Visibility = Visibility.Hidden;
            }
            private void MyIsoUs_OnCloseComRequest(object sender, UsWork.CloseComArgs e)
            {
                this.CloseAllPlugIn();
            }
            /// <summary>
            /// Clearing the manager's reference makes the manager's PlugInShow read false and
            /// ignore later sets.
            /// </summary>
            private void Window_Closing(object sender, CancelEventArgs e)
            {
                MyManager.MyUsPlugInForm = null;
                MyManager.MyIsoUs.OnCloseComRequest -= new EventHandler<UsWork.CloseComArgs>(MyIsoUs_OnCloseComRequest);
            }
        #endregion

        #region Funzioni
            /// <summary>
            /// The host's Tag is cast to Window, so the cast throws if Tag holds anything else.
            /// Every host resize or move re-runs SetPosition to keep the popup anchored.
            /// </summary>
            internal void RegisterUs()
            {
                MyManager.MyIsoUs.OnCloseComRequest += new EventHandler<UsWork.CloseComArgs>(MyIsoUs_OnCloseComRequest);
                Window MyIso = (Window)MyManager.MyIsoUs.Tag;
                MyIso.SizeChanged += new SizeChangedEventHandler(_Ts_SizeChanged);
                MyIso.LocationChanged += new EventHandler(_Ts_LocationChanged);
            }
            /// <summary>
            /// Each instance is created with Activator.CreateInstanceFrom, using the entry's Path
            /// as the assembly file and NameSpace as the type name. Slot i of MyUsPlugIn always
            /// matches list entry i. If creation throws, the slot stays null and a message box
            /// names the path; if the type is not an IUsPlugIn, the "as" cast leaves the slot null
            /// with no message. Later loops skip null slots.
            /// </summary>
            private void ActivatePlugIn()
            {
                if (MyManager.MyListPlugIn == null) return;
                if (MyManager.MyListPlugIn.Count == 0) return;
                MyManager.MyUsPlugIn = new IUsPlugIn[MyManager.MyListPlugIn.Count];
                List<string> MyFaultedPlugIn = new List<string>(); 
                System.Runtime.Remoting.ObjectHandle MyHandle;
                for (int i = 0; i < MyManager.MyListPlugIn.Count; i++)
                {
                    try
                    {
                        MyHandle = Activator.CreateInstanceFrom(MyManager.MyListPlugIn[i].Path, MyManager.MyListPlugIn[i].NameSpace);
                        MyManager.MyUsPlugIn[i] = MyHandle.Unwrap() as IUsPlugIn;
                    }
                    catch
                    {
                        MyFaultedPlugIn.Add(MyManager.MyListPlugIn[i].Path);
                        MessageBox.Show("Plug In Set Error : " + MyManager.MyListPlugIn[i].Path + " - NameSpace: " + MyManager.MyListPlugIn[i].NameSpace,"IsoUs ERROR!!", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }
            }
            /// <summary>
            /// Rows are the ceiling of visible buttons over columns. For example, 7 buttons in 3
            /// columns gives 7/3 = 2, and 2*3 = 6 &lt; 7, so 3 rows and a height of 199.98. The
            /// count includes every ButtonVisible entry, even those sent to a toolbar or whose
            /// activation failed.
            /// </summary>
            private void PageDimension()
            {
            Int32 MyTotButton = GetPlugInVisible();
            Int32 RowCount = MyTotButton / MyGridPlug.ColumnDefinitions.Count;
            if (RowCount * MyGridPlug.ColumnDefinitions.Count < MyTotButton) RowCount++;
            this.Height = 66.66 * RowCount;
            Rapp_W = this.Width / this.Height;
            for (int i = 0; i < RowCount; i++)
            {
                RowDefinition MyRow = new RowDefinition();
                MyRow.Height = new GridLength(1, GridUnitType.Star);
                MyGridPlug.RowDefinitions.Add(MyRow);
            }
        }
            private Int32 GetPlugInVisible()
            {
            Int32 MyTot = 0;
                for (int i = 0; i < MyManager.MyListPlugIn.Count; i++)
                {
                    if (MyManager.MyListPlugIn[i].ButtonVisible) MyTot++;
                }
                return MyTot;
            }
            /// <summary>
            /// ColCount and RowCount track the next free grid cell. Entries without an instance are
            /// skipped entirely. Visible entries with AddToFav -1 take a grid cell, while the
            /// others are handed to the host toolbar at slot AddToFav. Every visible entry gets the
            /// image-and-label content and a Load call with its button and label.
            /// </summary>
            private void AddButtons()
            {
            PageDimension();
            Int32 ColCount = 0;
            Int32 RowCount = 0;
            for (int i = 0; i < MyManager.MyListPlugIn.Count; i++)
                {
                if (MyManager.MyUsPlugIn[i] == null) continue;
                if (MyManager.MyListPlugIn[i].ButtonVisible)
                    {
                    if (MyManager.MyListPlugIn[i].AddToFav == -1)
                    {
                        Grid.SetColumn(MyManager.MyListPlugIn[i].Button, ColCount);
                        Grid.SetRow(MyManager.MyListPlugIn[i].Button, RowCount);
                        MyGridPlug.Children.Add(MyManager.MyListPlugIn[i].Button);
                        MyGridPlug.UpdateLayout();
                        ColCount++;
                    }
                  
                    // Incremento le locazioni del Grid
                  
                    if (ColCount == MyGridPlug.ColumnDefinitions.Count)
                    {
                        // The wrap check also runs for toolbar entries, but ColCount only moves
                        // for grid entries, so it cannot wrap twice in a row.
                        RowCount++;
                        ColCount = 0;
                    }

                       // Two star rows of 1 and 0.5 give the image two thirds of the button height
                       // and the label one third.
                       Grid myGrid1 = new Grid();
                       myGrid1.Margin = new Thickness(0);
                       RowDefinition MyRow1G1 = new RowDefinition();
                       MyRow1G1.Height = new GridLength(1, GridUnitType.Star);
                       myGrid1.RowDefinitions.Add(MyRow1G1);
                       RowDefinition MyRow2G1 = new RowDefinition();
                       MyRow2G1.Height = new GridLength(0.5, GridUnitType.Star);
                       myGrid1.RowDefinitions.Add(MyRow2G1);
                       Image myImage1 = new Image();
                           try
                           {
                               // Images are read from UsPlugIn\Images under the process's current
                               // directory. Any failure is swallowed, and the button then shows
                               // only the label.
                               myImage1.Source = new BitmapImage(new Uri(System.Environment.CurrentDirectory + @"\UsPlugIn\Images\" + MyManager.MyListPlugIn[i].Image, UriKind.Absolute));
                               
                               Grid.SetColumn(myImage1, 0);
                               Grid.SetRow(myImage1, 0);
                               myGrid1.Children.Add(myImage1);
                           }
                           catch { };
                           // Label
                           Label myLabel1 = new Label();
                           // The Title is used as a key into the Locale lookup, not shown
                           // directly.
                           myLabel1.Content = (StyleProp.Locale.Instance[MyManager.MyListPlugIn[i].Title]);
                           myLabel1.Padding = new Thickness(0);
                           myLabel1.FontSize = 10;
                           myLabel1.HorizontalAlignment = HorizontalAlignment.Center;
                           
                           Grid.SetColumn(myLabel1, 0);
                           Grid.SetRow(myLabel1, 1);
                           myGrid1.Children.Add(myLabel1);
                       MyManager.MyListPlugIn[i].Button.Content = myGrid1;
                       
                      // The plug-in receives its button and label only after the content is built,
                      // so it can change both.
                      MyManager.MyUsPlugIn[i].Load(MyManager, MyManager.MyListPlugIn[i].Button, myLabel1);
                      if(MyManager.MyListPlugIn[i].AddToFav != -1)
                      MyManager.MyIsoUs.UsUtility.PutInToolBar(MyManager.MyListPlugIn[i].AddToFav, MyManager.MyListPlugIn[i].Button);
                }
                else MyManager.MyUsPlugIn[i].Load(MyManager, null, null);
            }
        }
            private void AutoRunPlugIn()
            {
            // Runs after every Load call, in list order, and only for entries whose instance
            // exists.
            for (int i = 0; i < MyManager.MyListPlugIn.Count; i++)
                {
                    if (MyManager.MyListPlugIn[i].AutoRun && MyManager.MyUsPlugIn[i] != null) MyManager.MyUsPlugIn[i].Executes();
                }
            }
        #endregion

        #region Gestione Stili
            /// <summary>
            /// Binds each element's Style to the named property of the manager's shared MyCmdObj.
            /// The manager's SetStyle assigns UsGridStyle there, which is what styles this form's
            /// grid.
            /// </summary>
            private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
            {
                for (int i = 0; i < MyList.Count; i++)
                {
                    Binding MyBind = new Binding(MyList[i].BindingName);
                    MyBind.Source = MyManager.MyCmdObj;
                    FrameworkElement MyTo = MyList[i].GetObjType as FrameworkElement;
                    MyTo.DataContext = MyManager.MyCmdObj;
                    MyTo.SetBinding(FrameworkElement.StyleProperty, MyBind);
                }
            }
            private void InitStyle()
            {
                // Skipped in the designer; otherwise it reads the saved "Style" value for the
                // current CNC index, defaulting to "UsGreen.xaml".
                if (DesignerProperties.GetIsInDesignMode(this)) return;
                SetStyle(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyManager.MyIsoUs.GetIndexCnC));
            }
            private void SetBinding()
            {
                MyObjBind.Add(new AutomaticSetBinding(this.MyGridPlug, "UsGridStyle"));
            }
            private void SetStyle(String NameStyle)
            {
                // Stores the style name under the current CNC index, while the manager stores its
                // own under index 0.
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyManager.MyIsoUs.GetIndexCnC);        // Memorizzo lo stile corrente
                Object MyObj = MyManager.MyPanelStyle[NameStyle]["MainGridStyle"];
            }
        #endregion

        /// <summary>
        /// If the popup is narrower than the manager's button, it takes that width, and the height
        /// follows the ratio. With Rapp_W 3 and a 240-wide button, the result is 240 by 80. Screen
        /// points are converted from device pixels with TransformFromDevice so DPI scaling is
        /// respected. The right edge is placed 1 unit left of BtnTestDim. For Bottom, the top
        /// aligns with BtnTestDim; for Top, the window sits above it by the button height plus its
        /// own height.
        /// </summary>
        internal void SetPosition()
        {
            if (this.Width < MyManager.BtnPlugIn.ActualWidth)
            {
                this.Width = MyManager.BtnPlugIn.ActualWidth;
                this.Height = this.Width / Rapp_W;
            }
            // UsPointIn   Point punto di partenza
            System.Windows.Point UsPointIn = MyManager.BtnPlugIn.PointToScreen(new System.Windows.Point(0, 0));
            PresentationSource presenter = PresentationSource.FromVisual(MyManager);
            System.Windows.Point MyPointIn = presenter.CompositionTarget.TransformFromDevice.Transform(UsPointIn);
            // Punto di partenza trovato
            UsPointIn = MyManager.BtnTestDim.PointToScreen(new System.Windows.Point(0, 0));
            System.Windows.Point MyPointIn2 = presenter.CompositionTarget.TransformFromDevice.Transform(UsPointIn);
            if (MyManager.ExpandDirection == UsPlugInManager.ExpandDirectionType.Bottom)
                this.RealPosTop = MyPointIn2.Y;
            if (MyManager.ExpandDirection == UsPlugInManager.ExpandDirectionType.Top)
                this.RealPosTop = MyPointIn2.Y -MyManager.BtnPlugIn.ActualHeight-this.ActualHeight;
            this.RealPosLeft = MyPointIn2.X - this.Width - 1;
        }

        internal void PlugInShow()
        {
            // The window is made visible first, then opacity fades from 0.05 to 1 over half a
            // second.
            this.Visibility = Visibility.Visible;
            DoubleAnimation MyAnimation = new DoubleAnimation();
            MyAnimation.From = 0.05;
            MyAnimation.To = 1;
            MyAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            this.BeginAnimation(OpacityProperty, MyAnimation);
        }
        /// <summary>
        /// After each existing plug-in is closed, Close triggers Window_Closing, which clears the
        /// manager's reference.
        /// </summary>
        private void CloseAllPlugIn()
        {
            if (MyManager.MyUsPlugIn != null)
            for (int i = 0; i < MyManager.MyUsPlugIn.Length; i++)
            {
                if (MyManager.MyUsPlugIn[i] == null) continue;
                MyManager.MyUsPlugIn[i].Close();
            }
            this.Close();
        }
    }
}
