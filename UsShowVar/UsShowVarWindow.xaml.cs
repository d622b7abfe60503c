/*
 * Shows up to six variables in a small window, reading one of them every 100 ms on a
 * DispatcherTimer so each value label is refreshed in turn. The variable list comes from an XML
 * show-var file that GetDefault loads through LoadInf and lays out through SetLabel, which also
 * sizes the window and starts the timer. Buttons copy that file to or from a chosen .svf file, and
 * insert or remove a #SHOWVAR block pointing at it inside a chosen G-code file, placed after any
 * leading #MASK= … #END_MASK blocks. The constructor must run InitializeComponent before the
 * methods that touch named controls, and must create MyCmdObj before the style bindings that use
 * it as their source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;

namespace UsShowVar
{
    public partial class UsShowVarWindow : Window
    {
        /// <summary>
        /// SetLabel starts from _STANDARD_HEIGHT, the window height with all six rows, and
        /// subtracts this amount for every row it collapses.
        /// </summary>
        private const double _ROW_HEIGHT = 39d;
        private const double _STANDARD_HEIGHT = 300d;

        private GestUsShowVar MyGestShowVar;
        internal CmdObj MyCmdObj;
        internal StyleProp.PanelStyle MyPanelStyle;
        private Visibility _HiddenButton;

        /// <summary>
        /// The GetAllBinding objects built in SetBinding fill this list, and SetAllStyleBinding
        /// reads it to bind each listed element's Style to a MyCmdObj property.
        /// </summary>
        private List<StyleProp.AutomaticSetBinding> MyObjBind = new List<StyleProp.AutomaticSetBinding>();
        /// <summary>
        /// There is one brush per button, and SetButtonImage reuses it each time a style is
        /// applied.
        /// </summary>
        private ImageBrush _BtnExit = new ImageBrush();
        private ImageBrush _BtnLoad = new ImageBrush();
        private ImageBrush _BtnSave = new ImageBrush();
        private ImageBrush _BtnNew = new ImageBrush();
        private ImageBrush _BtnLink = new ImageBrush();
        private ImageBrush _BtnMenu = new ImageBrush();
        /// <summary>
        /// Holds at most six entries, in file order, and entry i feeds row i of the grid and its
        /// labels.
        /// </summary>
        private List<UsVarInf> MyVarInf = new List<UsVarInf>();
        /// <summary>
        /// SetLabel starts this timer, and GetDefault and closing stop it; each tick reads one
        /// variable.
        /// </summary>
        private DispatcherTimer TimerReadVar = new DispatcherTimer();
        /// <summary>
        /// Index of the next entry ReadVar reads; it wraps to 0 after the last entry.
        /// </summary>
        private int _VarPointer = 0;
        /// <summary>
        /// The run/stop handler sets this flag, and the next tick clears every suspended flag so
        /// that reads which failed are tried again.
        /// </summary>
        private bool _Regen = false;
        /// <summary>
        /// Created only when null; nothing in this class sets it back to null.
        /// </summary>
        internal ConfigWindow MyConfig = null;

        /// <summary>
        /// The call order matters: InitVar and GetDefault need the named controls,
        /// SetAllStyleBinding needs MyCmdObj and the list filled by SetBinding, and InitStyle needs
        /// MyPanelStyle as replaced by DynamicLoadStyles.
        /// </summary>
        public UsShowVarWindow(GestUsShowVar _MyGestShowVar)
        {
            MyGestShowVar = _MyGestShowVar;
            InitializeComponent();
            InitVar();
            GetDefault();
            MyCmdObj = new CmdObj();
            MyPanelStyle = new StyleProp.PanelStyle();
            SetToolTip();
            Translate();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();
            // MyWindow_Closing unsubscribes this handler. A new delegate for the same instance
            // method compares equal, so the -= there removes this one.
            MyGestShowVar.MyManager.MyIsoUs.RunStopChanged += new EventHandler<UsWork.BoolArgs>(MyIsoUs_RunStopChanged);
        }

        /// <summary>
        /// Toggles the four file buttons between Hidden and Visible through HiddenButton.
        /// </summary>
        private void BtnMenu_Click(object sender, RoutedEventArgs e)
        {
            if (HiddenButton == Visibility.Hidden)
                HiddenButton = Visibility.Visible;
            else
                HiddenButton = Visibility.Hidden;
        }

        private void BtnLink_Click(object sender, RoutedEventArgs e)
        {
            LinkShowVar();
        }

        /// <summary>
        /// A second click does nothing while MyConfig still holds the first window.
        /// </summary>
        private void BtnConfig_Click(object sender, RoutedEventArgs e)
        {
            if (MyConfig == null)
            {
                MyConfig = new ConfigWindow(MyGestShowVar);
                MyConfig.Owner = (Window)MyGestShowVar.MyManager.MyIsoUs.Tag;
                MyConfig.Show();
            }
        }

        /// <summary>
        /// Exports the working show-var file by copying it to the chosen name, asking first when
        /// that file already exists (No cancels).
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            UsFileBrowser.MainWindow MyFileBrowser = new UsFileBrowser.MainWindow(MyGestShowVar.ShowVarPath, true, "svf", true, 0);
            MyFileBrowser.Owner = (Window)MyGestShowVar.MyManager.MyIsoUs.Tag;
            if (MyFileBrowser.ShowDialog() == true)
            {
                if (File.Exists(MyFileBrowser.FileName))
                {
                    MessageBoxResult MyResult = MessageBox.Show(StyleProp.Locale.Instance["@_OVERWRITE FILE"], StyleProp.Locale.Instance["@_INFO"], MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    if (MyResult == MessageBoxResult.No)
                        return;
                }
                File.Copy(MyGestShowVar.ShowVarFile, MyFileBrowser.FileName, true);
            }
        }

        /// <summary>
        /// Imports a show-var file by overwriting the working file with it; GetDefault then
        /// rebuilds the list, the labels and the timer.
        /// </summary>
        private void BtnLoad_Click(object sender, RoutedEventArgs e)
        {
            UsFileBrowser.MainWindow MyFileBrowser = new UsFileBrowser.MainWindow(MyGestShowVar.ShowVarPath, false, "svf", true, 0);
            MyFileBrowser.Owner = (Window)MyGestShowVar.MyManager.MyIsoUs.Tag;
            MyFileBrowser.Title = StyleProp.Locale.Instance["@_LOAD SHOW VAR FILE"];
            if (MyFileBrowser.ShowDialog() == true)
            {
                File.Copy(MyFileBrowser.FileName, MyGestShowVar.ShowVarFile, true);
                GetDefault();
            }
        }

        /// <summary>
        /// Only a true value sets _Regen; the flag is read and cleared on the timer's next tick
        /// rather than here.
        /// </summary>
        private void MyIsoUs_RunStopChanged(object sender, UsWork.BoolArgs e)
        {
            if (e.Value)
                _Regen = true;
        }

        private void TimerReadVar_Tick(object sender, EventArgs e)
        {
            ReadVar();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Stops reading, clears the owner's ShowWin reference and detaches the run/stop handler,
        /// so the owner's event no longer reaches this window.
        /// </summary>
        private void MyWindow_Closing(object sender, CancelEventArgs e)
        {
            TimerReadVar.Stop();
            MyGestShowVar.ShowWin = null;
            MyGestShowVar.MyManager.MyIsoUs.RunStopChanged -= new EventHandler<UsWork.BoolArgs>(MyIsoUs_RunStopChanged);
        }

        private void MyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = MyCmdObj;
        }

        internal string MyRevision { get; set; }

        /// <summary>
        /// Applies one visibility to the four file buttons, while BtnMenu and BtnExit keep their
        /// own.
        /// </summary>
        public Visibility HiddenButton
        {
            get { return _HiddenButton; }
            set
            {
                _HiddenButton = value;
                BtnNew.Visibility = value;
                BtnLoad.Visibility = value;
                BtnSave.Visibility = value;
                BtnLink.Visibility = value;
            }
        }

        /// <summary>
        /// Runs two dialogs in order. The first picks the G-code file under
        /// GetPathIsoUs\UsProjects, using the extension stored for the current index (default
        /// "iso"); the second picks the show-var file. If _TestIfLinked returns -1, the second
        /// dialog never opens.
        /// </summary>
        private void LinkShowVar()
        {
            int MyIndexRetMask = 0;
            string MyGcodeFile = null;
            string MyExtension = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("FileExtension", "iso", MyGestShowVar.MyManager.MyIsoUs.GetIndexCnC);

            UsFileBrowser.MainWindow MyFileBrowser = new UsFileBrowser.MainWindow(MyGestShowVar.MyManager.MyIsoUs.GetPathIsoUs + "\\UsProjects", false, MyExtension, false, MyGestShowVar.MyManager.MyIsoUs.GetIndexCnC);
            MyFileBrowser.Owner = (Window)MyGestShowVar.MyManager.MyIsoUs.Tag;
            MyFileBrowser.Title = StyleProp.Locale.Instance["@_LOAD GCODE FILE"];
            if (MyFileBrowser.ShowDialog() != true)
                return;

            MyGcodeFile = MyFileBrowser.FileName;
            MyIndexRetMask = _TestIfLinked(MyGcodeFile);
            if (MyIndexRetMask == -1)
                return;

            MyFileBrowser = new UsFileBrowser.MainWindow(MyGestShowVar.ShowVarPath, false, "svf", true, 0);
            MyFileBrowser.Title = StyleProp.Locale.Instance["@_LOAD SHOW VAR FILE"];
            MyFileBrowser.Owner = (Window)MyGestShowVar.MyManager.MyIsoUs.Tag;
            if (MyFileBrowser.ShowDialog() == true)
                _Link(MyFileBrowser.FileName, MyGcodeFile, MyIndexRetMask);
        }

        /// <summary>
        /// Returns how many leading lines _Link must keep before the #SHOWVAR block, or -1 to stop.
        /// An already linked file, one whose line after the mask blocks (or first line) is
        /// #SHOWVAR, is never relinked in the same pass: any answer but No removes the link, and
        /// the user must link again.
        /// </summary>
        private int _TestIfLinked(string _PathGcode)
        {
            TextReader MyReader = File.OpenText(_PathGcode);
            string MyLastRead;
            int MyIndex = TestInputMask(MyReader, out MyLastRead);
            MyReader.Close();

            if (MyIndex == -1)
                return -1;

            if (MyLastRead == "#SHOWVAR")
            {
                MessageBoxResult MyResult = MessageBox.Show(StyleProp.Locale.Instance["@_FILE ALREADY LINKED"], StyleProp.Locale.Instance["@_INFO"], MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (MyResult != MessageBoxResult.No)
                    _RemoveLink(_PathGcode);
                return -1;
            }

            return MyIndex;
        }

        /// <summary>
        /// Rewrites the file through a .tmp copy. Every #SHOWVAR and #END_SHOWVAR line is dropped,
        /// as is any line containing #PATH= between them; all other lines keep their order.
        /// </summary>
        private void _RemoveLink(string _PathGcode)
        {
            TextWriter MyWriter = File.CreateText(_PathGcode + ".tmp");
            TextReader MyReader = File.OpenText(_PathGcode);
            bool MyInShowVar = false;

            string MyLine;
            while ((MyLine = MyReader.ReadLine()) != null)
            {
                if (MyLine == "#SHOWVAR")
                    MyInShowVar = true;
                else if (MyLine.Contains("#PATH=") & MyInShowVar)
                    continue;
                else if (MyLine == "#END_SHOWVAR")
                    MyInShowVar = false;
                else
                    MyWriter.WriteLine(MyLine);
            }

            MyReader.Close();
            MyWriter.Flush();
            MyWriter.Close();
            // The temporary file replaces the original only after both streams are closed, then it
            // is deleted.
            File.Copy(_PathGcode + ".tmp", _PathGcode, true);
            File.Delete(_PathGcode + ".tmp");
        }

        /// <summary>
        /// Reads the first line. If it lacks #MASK=, the result is 0 (the link goes at the top) and
        /// _LastRead is that line. Otherwise GetMask reads on, and its count is returned, or -1
        /// when the mask is never closed.
        /// </summary>
        private int TestInputMask(TextReader _Input, out string _LastRead)
        {
            string MyLine = _Input.ReadLine();
            _LastRead = MyLine;
            if (MyLine != null && MyLine.Contains("#MASK="))
            {
                int MyIndex;
                string MyLastRead;
                bool MyResult = GetMask(_Input, out MyLastRead, out MyIndex);
                _LastRead = MyLastRead;
                if (!MyResult)
                    return -1;
                return MyIndex;
            }
            return 0;
        }

        /// <summary>
        /// Counts lines starting from the #MASK= line already read (start 1). At #END_MASK it peeks
        /// at the next line: a #MASK= line starts another block, which is counted too, and any
        /// other line is taken back out of the count. Example: #MASK=a, x, #END_MASK, G0 counts 2,
        /// 3, then 4 minus 1 = 3, with _LastRead = "G0". Reaching the end before #END_MASK returns
        /// false.
        /// </summary>
        private bool GetMask(TextReader _Input, out string _LastRead, out int _RetIndex)
        {
            _RetIndex = 1;
            while (true)
            {
                string MyLine = _Input.ReadLine();
                _RetIndex++;
                _LastRead = MyLine;
                if (MyLine == null)
                    return false;

                if (MyLine == "#END_MASK")
                {
                    MyLine = _Input.ReadLine();
                    _RetIndex++;
                    _LastRead = MyLine;
                    if (MyLine != null)
                    {
                        if (MyLine.Contains("#MASK="))
                            continue;
                        // The peeked line belongs after the mask, so it doesn't count toward the
                        // lines kept in front of the link.
                        _RetIndex--;
                    }
                    break;
                }
            }
            return true;
        }

        private void _Link(string _ShowVarFile, string _GcodeFile, int _IndexRetMask)
        {
            MessageBoxResult MyResult = MessageBox.Show(StyleProp.Locale.Instance["@_LINK FILES"], StyleProp.Locale.Instance["@_INFO"], MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (MyResult == MessageBoxResult.No)
                return;

            TextWriter MyWriter = File.CreateText(_GcodeFile + ".tmp");
            TextReader MyReader = File.OpenText(_GcodeFile);
            bool MyLinkWritten = false;

            string MyLine;
            while ((MyLine = MyReader.ReadLine()) != null)
            {
                if (_IndexRetMask > 0)
                {
                    MyWriter.WriteLine(MyLine);
                    _IndexRetMask--;
                }
                else
                {
                    if (!MyLinkWritten)
                    {
                        MyLinkWritten = true;
                        MyWriter.WriteLine("#SHOWVAR");
                        MyWriter.WriteLine("#PATH=" + _ShowVarFile);
                        MyWriter.WriteLine("#END_SHOWVAR");
                    }
                    MyWriter.WriteLine(MyLine);
                }
            }

            MyReader.Close();
            MyWriter.Flush();
            MyWriter.Close();
            File.Copy(_GcodeFile + ".tmp", _GcodeFile, true);
            File.Delete(_GcodeFile + ".tmp");
        }

        /// <summary>
        /// Hides the file buttons at start. When ByClick is false BtnMenu is hidden too, so the
        /// window offers no button to show them.
        /// </summary>
        private void InitVar()
        {
            HiddenButton = Visibility.Hidden;
            if (!MyGestShowVar.ByClick)
                BtnMenu.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Reads one entry per tick. AddrVar -1 reads by name; otherwise it reads by address, from
        /// the G-code variables or, when IsUserGeneric is set, from the user generic variables. A
        /// read that throws marks the entry suspended, and it is skipped until _Regen is set. With
        /// n entries each value refreshes every n × 100 ms, e.g. 600 ms for six.
        /// </summary>
        private void ReadVar()
        {
            if (_Regen)
            {
                _Regen = false;
                for (int i = 0; i < MyVarInf.Count; i++)
                    MyVarInf[i].IsSuspend = false;
            }

            // The timer runs only after SetLabel finds at least one entry, and every Clear follows
            // a Stop, so the list isn't empty here.
            UsVarInf MyVar = MyVarInf[_VarPointer];
            double MyValue = 0d;
            try
            {
                if (!MyVar.IsSuspend)
                {
                    if (MyVar.AddrVar == -1)
                        MyValue = MyGestShowVar.MyManager.MyIsoUs.UsGcodeVariables.ReadVariableByName(MyVar.VarName);
                    else if (!MyVar.IsUserGeneric)
                        MyValue = MyGestShowVar.MyManager.MyIsoUs.UsGcodeVariables.ReadVariableByAddress(MyVar.AddrVar);
                    else
                        MyValue = MyGestShowVar.MyManager.MyIsoUs.UsUserGenericVariables.ReadUserCnCVariable(MyVar.AddrVar);
                }
            }
            catch
            {
                MyVar.IsSuspend = true;
            }

            // A suspended entry stores 0, but _ValueShow leaves its label showing the last value
            // it displayed.
            MyVar.Value = MyValue;
            _ValueShow();
            _VarPointer++;
            if (_VarPointer == MyVarInf.Count)
                _VarPointer = 0;
        }

        /// <summary>
        /// Runs before _VarPointer advances, so it shows the entry ReadVar just read, formatted
        /// with MyIsoUs.NewProvider.
        /// </summary>
        private void _ValueShow()
        {
            if (MyVarInf[_VarPointer].IsSuspend)
                return;

            Label[] MyLabelVal = { Label_Val_0, Label_Val_1, Label_Val_2, Label_Val_3, Label_Val_4, Label_Val_5 };
            if (_VarPointer < MyLabelVal.Length)
                MyLabelVal[_VarPointer].Content = MyVarInf[_VarPointer].Value.ToString(MyGestShowVar.MyManager.MyIsoUs.NewProvider);
        }

        /// <summary>
        /// Stops the timer first so no tick reads the list while it is rebuilt. If the file is
        /// missing, the user is told and the previous list and labels stay, but the timer remains
        /// stopped.
        /// </summary>
        internal void GetDefault()
        {
            TimerReadVar.Stop();
            if (!File.Exists(MyGestShowVar.ShowVarFile))
            {
                MessageBox.Show(StyleProp.Locale.Instance["@_USSHOWVAR.INF NOT FOUND"], StyleProp.Locale.Instance["@_INFO"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                _VarPointer = 0;
                MyVarInf.Clear();
                LoadInf(MyGestShowVar.ShowVarFile);
                SetLabel();
            }
        }

        /// <summary>
        /// Shows all six rows, then hides rows without an entry and sizes the window. At least two
        /// rows keep their height, so a single entry leaves an empty second row. Example: 1 entry
        /// gives 2 rows, rows 2 to 5 at height 0, and 300 − 4 × 39 = 144; 3 entries give 183; 6
        /// give 300.
        /// </summary>
        private void SetLabel()
        {
            Border[] MyBorderDescr = { Border_Descr_0, Border_Descr_1, Border_Descr_2, Border_Descr_3, Border_Descr_4, Border_Descr_5 };
            Border[] MyBorderVal = { Border_Val_0, Border_Val_1, Border_Val_2, Border_Val_3, Border_Val_4, Border_Val_5 };
            Label[] MyLabelDescr = { Label_Descr_0, Label_Descr_1, Label_Descr_2, Label_Descr_3, Label_Descr_4, Label_Descr_5 };

            for (int i = 0; i < MyBorderDescr.Length; i++)
            {
                MyBorderDescr[i].Visibility = Visibility.Visible;
                MyBorderVal[i].Visibility = Visibility.Visible;
            }
            // Row 0 keeps its markup height; rows 1 to 5 return to star sizing before any of them
            // are collapsed again.
            for (int i = 1; i < MyBorderDescr.Length; i++)
                MyGrid.RowDefinitions[i].Height = new GridLength(1d, GridUnitType.Star);

            int MyCount = MyVarInf.Count;
            // An empty list leaves all six rows shown and the timer stopped.
            if (MyCount == 0)
                return;

            for (int i = MyCount; i < MyBorderDescr.Length; i++)
            {
                MyBorderDescr[i].Visibility = Visibility.Hidden;
                MyBorderVal[i].Visibility = Visibility.Hidden;
            }
            for (int i = 0; i < MyCount; i++)
                MyLabelDescr[i].Content = MyVarInf[i].VarDescr;

            int MyVisibleRows = Math.Max(MyCount, 2);
            for (int i = MyVisibleRows; i < MyBorderDescr.Length; i++)
                MyGrid.RowDefinitions[i].Height = new GridLength(0d);
            this.Height = _STANDARD_HEIGHT - (MyBorderDescr.Length - MyVisibleRows) * _ROW_HEIGHT;

            TimerReadVar.Interval = new TimeSpan(0, 0, 0, 0, 100);
            TimerReadVar.Start();
            // Removing the handler before adding it keeps exactly one when GetDefault runs again.
            TimerReadVar.Tick -= new EventHandler(TimerReadVar_Tick);
            TimerReadVar.Tick += new EventHandler(TimerReadVar_Tick);
        }

        /// <summary>
        /// Expects a root UsShowVar with a Revision element (Value attribute) and VarDef elements
        /// carrying Name, Description and TypeVar. Only the first six VarDefs are read. Us_$ means
        /// a lookup by name (address -1), Us_: an address parsed from Name, and Us_K the same
        /// address form flagged user generic. An unknown type or any exception shows the error and
        /// stops, keeping entries already added.
        /// </summary>
        private void LoadInf(string _Path)
        {
            XmlDocument MyDoc = new XmlDocument();
            // With a null resolver, XmlDocument doesn't fetch external resources such as DTDs
            // while loading.
            MyDoc.XmlResolver = null;
            try
            {
                MyDoc.Load(_Path);
                XmlNode MyRoot = MyDoc.SelectSingleNode("UsShowVar");
                XmlNode MyRevisionNode = MyRoot.SelectSingleNode("Revision");
                MyRevision = MyRevisionNode.Attributes.GetNamedItem("Value").Value.ToString();
                XmlNodeList MyVarDefs = MyRoot.SelectNodes("VarDef");
                for (int i = 0; i < MyVarDefs.Count; i++)
                {
                    if (i == 6)
                        break;

                    string MyName = MyVarDefs[i].Attributes.GetNamedItem("Name").Value.ToString();
                    string MyDescription = MyVarDefs[i].Attributes.GetNamedItem("Description").Value.ToString();
                    string MyTypeVar = MyVarDefs[i].Attributes.GetNamedItem("TypeVar").Value.ToString();

                    if (MyTypeVar == "Us_$")
                        MyVarInf.Add(new UsVarInf(MyName, -1, MyDescription, false));
                    else if (MyTypeVar == "Us_:")
                        MyVarInf.Add(new UsVarInf("", int.Parse(MyName), MyDescription, false));
                    else if (MyTypeVar == "Us_K")
                        MyVarInf.Add(new UsVarInf("", int.Parse(MyName), MyDescription, true));
                    else
                    {
                        ShowError();
                        return;
                    }
                }
            }
            catch
            {
                ShowError();
            }
        }

        internal void ShowError()
        {
            MessageBox.Show(StyleProp.Locale.Instance["@_USSHOWVAR.INF ERROR"], StyleProp.Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private void SetToolTip()
        {
            BtnExit.ToolTip = StyleProp.Locale.Instance["@_EXIT"];
            BtnNew.ToolTip = StyleProp.Locale.Instance["@_NEW FILE SHOW VAR"];
            BtnLoad.ToolTip = StyleProp.Locale.Instance["@_LOAD SHOW VAR"];
            BtnSave.ToolTip = StyleProp.Locale.Instance["@_SAVE SHOW VAR"];
            BtnLink.ToolTip = StyleProp.Locale.Instance["@_LINK SHOW VAR FILE"];
            BtnMenu.ToolTip = StyleProp.Locale.Instance["@_SHOW VAR MENU"];
        }

        /// <summary>
        /// Saves the style name for the current GetIndexCnC, then puts that style's four Style
        /// resources on MyCmdObj, where the elements bound by SetAllStyleBinding read them. Failed
        /// resource lookups propagate unchanged; failed image loads are rethrown as a plain
        /// Exception carrying only the original message.
        /// </summary>
        private void SetStyle(string NameStyle)
        {
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyGestShowVar.MyManager.MyIsoUs.GetIndexCnC);

            MyCmdObj.UsGridStyle = (Style)MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsLabelNameAxesStyle = (Style)MyPanelStyle[NameStyle]["LabelNameAxesStyle"];
            MyCmdObj.UsBorderNameAxesStyle = (Style)MyPanelStyle[NameStyle]["BorderStyle"];

            try
            {
                SetButtonImage(NameStyle, "ButtonGenericExit", _BtnExit, BtnExit);
                SetButtonImage(NameStyle, "ButtonLoadGcode", _BtnLoad, BtnLoad);
                SetButtonImage(NameStyle, "ButtonSaveGcode", _BtnSave, BtnSave);
                SetButtonImage(NameStyle, "ButtonUtility", _BtnMenu, BtnMenu);
                SetButtonImage(NameStyle, "ButtonNewGcode", _BtnNew, BtnNew);
                SetButtonImage(NameStyle, "ButtonLinkFile", _BtnLink, BtnLink);
            }
            catch (Exception ex)
            {
                throw new Exception("UsShowVar Image Load Error: " + ex.Message);
            }
        }

        /// <summary>
        /// The style resource is a Label whose Content is an image file name. The name resolves
        /// under UsStyles\Images in the process's current directory, so the result depends on the
        /// working directory.
        /// </summary>
        private void SetButtonImage(string NameStyle, string NameImage, ImageBrush MyBrush, Button MyButton)
        {
            Label MyImageLabel = (Label)MyPanelStyle[NameStyle][NameImage];
            MyBrush.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + MyImageLabel.Content.ToString(), UriKind.Absolute));
            MyButton.Background = MyBrush;
        }

        /// <summary>
        /// Uses the style saved for the current index, or UsGreen.xaml when none is saved.
        /// </summary>
        private void InitStyle()
        {
            SetStyle(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyGestShowVar.MyManager.MyIsoUs.GetIndexCnC));
        }

        /// <summary>
        /// Replaces the PanelStyle created in the constructor with the shared instance from
        /// UsStyles, which SetStyle then indexes.
        /// </summary>
        private void DynamicLoadStyles()
        {
            StyleProp.UsStyles MyStyles = StyleProp.UsStyles.Instance;
            MyPanelStyle = MyStyles.MyPanelStyle;
        }

        /// <summary>
        /// Each entry's BindingName names a MyCmdObj property that the element's Style follows.
        /// Entries must be FrameworkElements, because the result of the cast is used directly.
        /// </summary>
        private void SetAllStyleBinding(List<StyleProp.AutomaticSetBinding> MyList)
        {
            for (int i = 0; i < MyList.Count; i++)
            {
                Binding MyBinding = new Binding(MyList[i].BindingName);
                MyBinding.Source = MyCmdObj;
                FrameworkElement MyElement = MyList[i].GetObjType as FrameworkElement;
                MyElement.SetBinding(FrameworkElement.StyleProperty, MyBinding);
            }
        }

        /// <summary>
        /// Both GetAllBinding objects, one for MyGrid and one for GridButton, get the same
        /// MyObjBind list; the objects themselves aren't kept.
        /// </summary>
        private void SetBinding()
        {
            StyleProp.GetAllBinding MyGetAllBinding = new StyleProp.GetAllBinding(MyGrid, MyObjBind);
            MyGetAllBinding = new StyleProp.GetAllBinding(GridButton, MyObjBind);
        }

        private void Translate()
        {
            Title = StyleProp.Locale.Instance["@_SHOW US VARIABLES"];
        }
    }
}
