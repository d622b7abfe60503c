/*
 * Keeps an ordered list of G-code files and runs them one after another on the CNC, showing each
 * file's name and a "worked" mark in a grid. StartList opens the first file through FindFileToRun.
 * The editor's ErrorCompiler event then either stops the list with a message or calls GoFile,
 * which starts the program or a preview. When a standard run stops, RunStopManager marks that file
 * worked and opens the next one. After a preview, the end of the simulation starts a two-second
 * timer that runs the program. The list is reloaded from a config file when the window is built
 * and saved back when it closes; machine error notifications or the Stop button end the sequence.
 */
namespace UsRunList
{
    using StyleProp;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    /// <summary>
    /// Logica di interazione per UsWindowsRunList.xaml
    /// </summary>
    public partial class UsWindowsRunList : Window
    {
        /// <summary>
        /// Filled by SetBinding with entries found in the four grids, then read by
        /// SetAllStyleBinding to bind each element's Style to a property of MyCmdObj.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        private GestUsRunList MyUsRunList;
        internal CmdObj MyCmdObj;
        internal PanelStyle MyPanelStyle;
        /// <summary>
        /// One brush per button, kept for the window's lifetime; SetStyle only swaps their
        /// ImageSource.
        /// </summary>
        private ImageBrush _BtnExit = new ImageBrush();
        private ImageBrush _BtnStart = new ImageBrush();
        private ImageBrush _BtnStop = new ImageBrush();
        private ImageBrush _BtnAdd = new ImageBrush();
        private ImageBrush _BtnRemove = new ImageBrush();
        private ImageBrush _BtnUp = new ImageBrush();
        private ImageBrush _BtnDown = new ImageBrush();
        /// <summary>
        /// Items source of MyDataGrid; the list order is the run order.
        /// </summary>
        private List<UsRunListPar> GcodeList = new List<UsRunListPar>();
        private string FileExtension;
        private DoubleAnimation _Anim;
        /// <summary>
        /// Index of the next file to open. After FindFileToRun it is one past the file currently
        /// loaded, which is why the handlers use _PuntList - 1 for the current file.
        /// </summary>
        private int _PuntList = 0;
        /// <summary>
        /// True only while a list run is in progress; every event handler checks it so that runs
        /// and compiles started elsewhere are ignored.
        /// </summary>
        private bool _StartList = false;
        /// <summary>
        /// One-shot delay between the end of a preview simulation and starting the real program.
        /// </summary>
        private DispatcherTimer TimerRun = new DispatcherTimer();
        /// <summary>
        /// Read from the "PreviewAfterRun" setting. When true, the preview checkbox is shown and
        /// GoFile stops after compiling.
        /// </summary>
        private bool PREVIEW = false;

        /// <summary>
        /// Order matters here: controls must exist before tooltips and texts are set, SetBinding
        /// must fill MyObjBind before SetAllStyleBinding reads it, and DynamicLoadStyles must
        /// replace MyPanelStyle before InitStyle and AddGcodeList read styles from it. The four
        /// event subscriptions are removed again in RunList_Win_Closing.
        /// </summary>
        public UsWindowsRunList(GestUsRunList _MyUsRunList)
        {
            this.MyUsRunList = _MyUsRunList;
            this.InitializeComponent();
            MyCmdObj = new CmdObj();
            MyPanelStyle = new PanelStyle();
            SetToolTip();
            Translate();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();
            LoadCfg();
            AddGcodeList();
            // Default "iso"; it is passed to the file browser in AddFile to filter the files
            // offered.
            FileExtension = UsStyles.Instance.MyUsEnvironment.GetValue("FileExtension", "iso", MyUsRunList.MyManager.MyIsoUs.GetIndexCnC);
            MyUsRunList.MyManager.MyIsoUs.RunStopChangedWithType += MyIsoUs_RunStopChangedWithType;
            MyUsRunList.MyManager.MyIsoUs.UsNotifyChanged += MyIsoUs_UsNotifyChanged;
            MyUsRunList.MyUsEditor.ErrorCompiler += MyUsEditor_ErrorCompiler;
            MyUsRunList.MySimulation.UsDraw.UsEndSimulation += UsDraw_UsEndSimulation;
            PREVIEW = Convert.ToBoolean(UsStyles.Instance.MyUsEnvironment.GetValue("PreviewAfterRun", "False", MyUsRunList.MyManager.MyIsoUs.GetIndexCnC));
            if (PREVIEW)
                CheckPreview.Visibility = Visibility.Visible;
            // 2000 ms between the end of the simulation and RunProgram in TimerRun_Tick.
            TimerRun.Interval = new TimeSpan(0, 0, 0, 0, 2000);
            TimerRun.Tick += TimerRun_Tick;
            this.DataContext = MyCmdObj;
            MyCmdObj.UsRunListEnable = true;
        }

        /// <summary>
        /// Error, interference and arc-error notifications all end the list; other notification
        /// types are ignored.
        /// </summary>
        private void MyIsoUs_UsNotifyChanged(object sender, UsWork.UsNotify e)
        {
            if (e.NotifyType == UsWork.IsoUs.UsNotifyType.Error ||
                e.NotifyType == UsWork.IsoUs.UsNotifyType.Interferences ||
                e.NotifyType == UsWork.IsoUs.UsNotifyType.ArcError)
                StopList();
        }

        /// <summary>
        /// Stopping first makes the timer fire once per simulation. The handler is added back
        /// because GoFile removed it before the preview, so the end of this real run can advance
        /// the list again.
        /// </summary>
        private void TimerRun_Tick(object sender, EventArgs e)
        {
            TimerRun.Stop();
            MyUsRunList.MyCommandBar.RunProgram();
            MyUsRunList.MyManager.MyIsoUs.RunStopChangedWithType += MyIsoUs_RunStopChangedWithType;
        }

        /// <summary>
        /// If the simulation produced no G-code elements, the timer is not started and no run
        /// follows.
        /// </summary>
        private void UsDraw_UsEndSimulation(object sender, UsSimulation.SimulArgs e)
        {
            if (!_StartList)
                return;
            if (e.TotalGcodeElements == 0)
                return;
            TimerRun.Start();
        }

        /// <summary>
        /// A null Errors collection is treated as a successful compile. With errors, the list stops
        /// and the message names entry _PuntList - 1, the file just opened by FindFileToRun.
        /// </summary>
        private void MyUsEditor_ErrorCompiler(object sender, UsGcodeEditor.CompileErrorsCs e)
        {
            if (!_StartList)
                return;
            if (e.Errors == null)
                GoFile();
            else
            {
                _StartList = false;
                BtnStart.IsEnabled = true;
                if (_PuntList > 0)
                {
                    string ss = Locale.Instance["@_ERROR GCODE FROM LIST"];
                    ss += "\n" + GcodeList[_PuntList - 1].FileName;
                    string Caption = Locale.Instance["@_ERROR"];
                    System.Windows.MessageBox.Show(ss, Caption, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void MyIsoUs_RunStopChangedWithType(object sender, UsWork.TypeRunArgs e)
        {
            if (e.TypeRun != UsPar.UsCs.TypeRunCs.StdRun) //lo start esegue da se il prog
                return;
            RunStopManager(e.Value);
        }

        /// <summary>
        /// Row editing is refused, so the IsWorked checkbox and the names can only change through
        /// code.
        /// </summary>
        private void BtnRemove_Click(object sender, RoutedEventArgs e)
        {
            RemoveFile();
        }

        private void BtnDown_Click(object sender, RoutedEventArgs e)
        {
            MoveFile(false);
        }

        private void BtnUp_Click(object sender, RoutedEventArgs e)
        {
            MoveFile(true);
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            AddFile();
        }

        private void _DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Cancel = true;
        }

        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            StopList();
        }

        private void BtnStart_Click(object sender, RoutedEventArgs e)
        {
            StartList();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Saves the list, then detaches every handler added in the constructor, so the shared
        /// manager, editor and simulation objects stop calling into this closed window. Clearing
        /// RunListWin drops the owner's reference to it.
        /// </summary>
        private void RunList_Win_Closing(object sender, CancelEventArgs e)
        {
            SaveCfg();
            TimerRun.Stop();
            MyUsRunList.MyManager.MyIsoUs.RunStopChangedWithType -= MyIsoUs_RunStopChangedWithType;
            MyUsRunList.MyUsEditor.ErrorCompiler -= MyUsEditor_ErrorCompiler;
            MyUsRunList.MySimulation.UsDraw.UsEndSimulation -= UsDraw_UsEndSimulation;
            MyUsRunList.MyManager.MyIsoUs.UsNotifyChanged -= MyIsoUs_UsNotifyChanged;
            MyUsRunList.RunListWin = null;
        }

        /// <summary>
        /// Passing null to BeginAnimation removes the running animation, so the local FontSize of
        /// 18 takes effect again.
        /// </summary>
        private void StopAnimation()
        {
            LblGcodeInRun.BeginAnimation(Label.FontSizeProperty, null);
            LblGcodeInRun.FontSize = 18;
        }

        /// <summary>
        /// The label's font size pulses from 8 to 18 over 0.5 s and back, repeating until
        /// StopAnimation is called.
        /// </summary>
        private void StartAnimation()
        {
            _Anim = new DoubleAnimation();
            _Anim.From = 8;
            _Anim.To = 18;
            _Anim.Duration = new Duration(TimeSpan.FromSeconds(.5));
            _Anim.AutoReverse = true;
            _Anim.RepeatBehavior = RepeatBehavior.Forever;
            LblGcodeInRun.BeginAnimation(Label.FontSizeProperty, _Anim);
        }

        //gestisce la preview non avviando  il programma
        private void GoFile()
        {
            // The background compile is aborted before running or previewing.
            MyUsRunList.MyUsEditor.AbortCompileThread();
            // In preview-only mode nothing is started. Removing the run/stop handler keeps a later
            // stop from advancing the list.
            if (PREVIEW)
            {
                MyUsRunList.MyManager.MyIsoUs.RunStopChangedWithType -= MyIsoUs_RunStopChangedWithType;
                return;
            }//solo preview
            // The handler is removed so the preview's own run/stop changes do not advance the
            // list. The real run then comes from UsDraw_UsEndSimulation and TimerRun_Tick.
            if (CheckPreview.IsChecked == true)
            {
                MyUsRunList.MyManager.MyIsoUs.RunStopChangedWithType -= MyIsoUs_RunStopChangedWithType;
                MyUsRunList.MyCommandBar.Preview();
            }//preview e start
            else
                MyUsRunList.MyCommandBar.RunProgram();
        }

        //trova file da eseguire
        private void FindFileToRun()
        {
            // When every file has been opened, the run is finished and the UI goes back to idle.
            // Example with 3 files: after the third is opened _PuntList is 3, so the next call
            // ends the list.
            if (_PuntList == GcodeList.Count)
            {
                _StartList = false;
                BtnStart.IsEnabled = true;
                MyCmdObj.UsRunListEnable = true;
                LblGcodeInRun.Content = "....";
                StopAnimation();
            }
            else
            {
                // Only loads the file. Running it continues in MyUsEditor_ErrorCompiler, which
                // calls GoFile.
                MyUsRunList.MyUsEditor.MyUsGcodeManagement.OpenGcodeFile(GcodeList[_PuntList].FullPath, false, false);
                LblGcodeInRun.Content = GcodeList[_PuntList].FileName;
                _PuntList++;
            }
        }

        //gestione state
        private void RunStopManager(bool _State)
        {
            // Only the stop transition (false) matters. Example: with 3 files, after the first run
            // ends _PuntList is 1, so entry 0 is marked worked, entry 1 is opened and _PuntList
            // becomes 2.
            if (!_State)
            {
                if (_PuntList > 0)
                {
                    GcodeList[_PuntList - 1].IsWorked = true;
                    RefreshList();
                }
                if (_StartList)
                    FindFileToRun();
            }
        }

        //salva configurazione
        private void SaveCfg()
        {
            // An empty list removes the config file instead of writing one with only the preview
            // flag.
            if (GcodeList.Count == 0)
            {
                if (File.Exists(MyUsRunList._PathListCfg))
                    File.Delete(MyUsRunList._PathListCfg);
                return;
            }
            // Format: first line is the preview checkbox state as text, then one full path per
            // line; two files give three lines.
            string[] Data = new string[GcodeList.Count + 1];
            Data[0] = CheckPreview.IsChecked.ToString();
            for (int i = 0; i < GcodeList.Count; i++)
                Data[i + 1] = GcodeList[i].FullPath;
            File.WriteAllLines(MyUsRunList._PathListCfg, Data);
        }

        //rimuove file dalla lista
        private void RemoveFile()
        {
            // The list cannot be changed while the CNC is running.
            if (MyUsRunList.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun) return;
            if (MyDataGrid.SelectedIndex < 0) return;
            string ss = Locale.Instance["@_REMOVE GCODE FROM LIST"];
            ss += "\n" + GcodeList[MyDataGrid.SelectedIndex].FileName;
            string Caption = Locale.Instance["@_WARNING"];
            MessageBoxResult Msg = System.Windows.MessageBox.Show(ss, Caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (Msg == MessageBoxResult.No) return;
            // The grid index matches the list index because sorting is disabled in AddGcodeList.
            GcodeList.RemoveAt(MyDataGrid.SelectedIndex);
            RefreshList();
        }

        //sposta file nella lista
        private void MoveFile(bool _Direction)
        {
            if (MyUsRunList.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun) return;
            if (MyDataGrid.SelectedIndex < 0) return;
            if (_Direction) // direzione su
            {
                // Up needs an index of at least 1; down is refused on the last row.
                if (MyDataGrid.SelectedIndex < 1) return;
                MoveUpDown(MyDataGrid.SelectedIndex, MyDataGrid.SelectedIndex - 1);
            }
            else
            {
                if (MyDataGrid.SelectedIndex == (GcodeList.Count - 1)) return;
                MoveUpDown(MyDataGrid.SelectedIndex, MyDataGrid.SelectedIndex + 1);
            }
        }

        //esegue swap
        private void MoveUpDown(int _Source, int _Dest)
        {
            // Swaps only FullPath and FileName between the two entries; the entries stay in place
            // and keep their own IsWorked values.
            string ss = GcodeList[_Dest].FullPath;
            string Name = GcodeList[_Dest].FileName;
            GcodeList[_Dest].FullPath = GcodeList[_Source].FullPath;
            GcodeList[_Dest].FileName = GcodeList[_Source].FileName;
            GcodeList[_Source].FullPath = ss;
            GcodeList[_Source].FileName = Name;
            RefreshList();
            // The selection follows the moved file, so repeated clicks keep moving the same entry.
            MyDataGrid.SelectedIndex = _Dest;
        }

        //aggiunge file nella lista
        private void AddFile()
        {
            // The browser opens at the "UsProjects" folder under the IsoUs path and is filtered by
            // FileExtension. Nothing checks for duplicates, so the same file can be added more
            // than once.
            UsFileBrowser.MainWindow FileManagementDialog = new UsFileBrowser.MainWindow(MyUsRunList.MyManager.MyIsoUs.GetPathIsoUs +
                "\\UsProjects", false, FileExtension, false, MyUsRunList.MyManager.MyIsoUs.GetIndexCnC);
            FileManagementDialog.Owner = this;
            if (FileManagementDialog.ShowDialog() == true)
            {
                UsRunListPar Puntatore = new UsRunListPar();
                Puntatore.FullPath = FileManagementDialog.FileName;
                // The grid shows the name without folder or extension; FullPath is what gets
                // opened and saved.
                Puntatore.FileName = Path.GetFileNameWithoutExtension(FileManagementDialog.FileName);
                Puntatore.IsWorked = false;
                GcodeList.Add(Puntatore);
                RefreshList();
            }
        }


        //istanzia griglia
        private void RefreshList()
        {
            // Neither List nor UsRunListPar raises change notifications, so the grid only shows
            // edits to GcodeList when its ItemsSource is detached and set again.
            MyDataGrid.ItemsSource = null;
            MyDataGrid.Items.Clear();
            MyDataGrid.ItemsSource = GcodeList;
        }

        private void AddGcodeList()
        {
            #region Griglia

            string ss = Locale.Instance["@_LIST FILE WORKED"];
            string TagFname = Locale.Instance["@_LIST FILE NAME"];

            // The style name is read with index 0 here, not with GetIndexCnC as in InitStyle.
            string NameStyle = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);

            MyDataGrid.Margin = new Thickness(1, 1, 1, 1);
            MyDataGrid.AutoGenerateColumns = false;

            DataGridCheckBoxColumn _CheckBoxColumn = new DataGridCheckBoxColumn()
            {
                Header = ss,
                Binding = new Binding("IsWorked")
            };

            DataGridTextColumn _TextColumn = new DataGridTextColumn()
            {
                Header = TagFname,
                Binding = new Binding("FileName")
            };

            MyDataGrid.Background = Brushes.Transparent;
            MyDataGrid.MinRowHeight = 35;
            MyDataGrid.CanUserReorderColumns = false;
            MyDataGrid.CanUserResizeColumns = false;
            MyDataGrid.CanUserSortColumns = false;
            MyDataGrid.CanUserAddRows = false;
            MyDataGrid.Columns.Add(_CheckBoxColumn);
            MyDataGrid.Columns.Add(_TextColumn);
            // Star widths 1 and 2 give the checkbox column one third of the width and the name
            // column two thirds.
            MyDataGrid.Columns[0].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            MyDataGrid.Columns[1].Width = new DataGridLength(2, DataGridLengthUnitType.Star);
            MyDataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            MyDataGrid.BeginningEdit += _DataGrid_BeginningEdit;
            MyDataGrid.ItemsSource = GcodeList;
            #endregion

            #region Loads and Sets Styles
            object res = MyPanelStyle[NameStyle]["UsDataGridCellStyle"];
            object sRes = MyPanelStyle[NameStyle]["UsGridViewHeaderStyle"];
            MyDataGrid.CellStyle = (Style)res;
            MyDataGrid.ColumnHeaderStyle = (Style)sRes;
            #endregion
        }

        //carica configurazione
        private void LoadCfg()
        {
            // With no config file the list starts empty.
            if (!File.Exists(MyUsRunList._PathListCfg)) return;
            string[] Data = File.ReadAllLines(MyUsRunList._PathListCfg);
            try
            {
                // An empty file makes Data[0] throw, and a first line that is not a boolean makes
                // Parse throw; both go to the catch, which resets to an empty list.
                CheckPreview.IsChecked = bool.Parse(Data[0]);
                for (int i = 1; i < Data.Length; i++)
                {
                    // Paths that no longer exist are skipped silently, so the saved list can
                    // shrink on the next close.
                    if (!File.Exists(Data[i]))
                        continue;
                    UsRunListPar Puntatore = new UsRunListPar();
                    Puntatore.FullPath = Data[i];
                    Puntatore.FileName = Path.GetFileNameWithoutExtension(Data[i]);
                    Puntatore.IsWorked = false;
                    GcodeList.Add(Puntatore);
                }
            }
            catch
            {
                CheckPreview.IsChecked = false;
                GcodeList.Clear();
            }
        }

        //stop
        private void StopList()
        {
            // The UI is reset even when no list is running; the rest only runs while one is
            // active.
            MyCmdObj.UsRunListEnable = true;
            LblGcodeInRun.Content = "....";
            StopAnimation();
            if (!_StartList)
                return;
            _StartList = false;
            TimerRun.Stop();
            // Removing and then adding leaves exactly one subscription, whether or not GoFile had
            // removed it. Removing a missing handler does nothing, while adding twice would run
            // RunStopManager twice per stop.
            MyUsRunList.MyManager.MyIsoUs.RunStopChangedWithType -= MyIsoUs_RunStopChangedWithType;
            MyUsRunList.MyManager.MyIsoUs.RunStopChangedWithType += MyIsoUs_RunStopChangedWithType;
            MyUsRunList.MyManager.MyIsoUs.UsGcodeRun.StopGcode();
            BtnStart.IsEnabled = true;
            MyUsRunList.MyManager.MyIsoUs.GoNotifyChanged(UsWork.IsoUs.UsNotifyType.Info, "@_STOP FROM LIST PRESSED", null);
        }

        //start
        private void StartList()
        {
            // An empty list does nothing and leaves the controls enabled.
            if (GcodeList.Count == 0)
                return;
            MyCmdObj.UsRunListEnable = false;
            // All worked marks are cleared so every file is shown as pending again before the
            // first one is opened.
            for (int i = 0; i < GcodeList.Count; i++)
                GcodeList[i].IsWorked = false;
            RefreshList();
            MyUsRunList.MyManager.MyIsoUs.GoNotifyChanged(UsWork.IsoUs.UsNotifyType.Info, "@_START FROM LIST PRESSED", null);
            _PuntList = 0;
            _StartList = true;
            BtnStart.IsEnabled = false;
            FindFileToRun();
            StartAnimation();
        }

        //Change style
        private void SetStyle(string NameStyle)
        {
            // The chosen style name is stored per CNC index and is read back by InitStyle.
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyUsRunList.MyManager.MyIsoUs.GetIndexCnC);
            object res;
            Label MyLabel;
            res = MyPanelStyle[NameStyle]["MainGridStyle"];
            // These four MyCmdObj properties are the binding sources set up in SetAllStyleBinding,
            // so assigning them restyles the bound elements.
            MyCmdObj.UsGridStyle = (Style)res;
            res = MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmdObj.UsButtonCommandsStyle = (Style)res;
            res = MyPanelStyle[NameStyle]["LabelNameAxesStyle"];
            MyCmdObj.UsLabelNameAxesStyle = (Style)res;
            res = MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmdObj.UsLabelCommandStyle = (Style)res;
            try
            {
                // Each button entry is a Label whose Content is an image file name under
                // CurrentDirectory\UsStyles\Images. Any failure is rethrown as a plain Exception
                // carrying the original message.
                res = MyPanelStyle[NameStyle]["ButtonGenericExit"];
                MyLabel = (Label)res;
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" +
                    MyLabel.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;

                res = MyPanelStyle[NameStyle]["ButtonStart"];
                MyLabel = (Label)res;
                _BtnStart.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" +
                    MyLabel.Content.ToString(), UriKind.Absolute));
                BtnStart.Background = _BtnStart;

                res = MyPanelStyle[NameStyle]["ButtonStop"];
                MyLabel = (Label)res;
                _BtnStop.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" +
                    MyLabel.Content.ToString(), UriKind.Absolute));
                BtnStop.Background = _BtnStop;
                res = MyPanelStyle[NameStyle]["ButtonGenericMoveUp"];

                MyLabel = (Label)res;
                _BtnUp.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" +
                    MyLabel.Content.ToString(), UriKind.Absolute));
                BtnUp.Background = _BtnUp;

                res = MyPanelStyle[NameStyle]["ButtonGenericMoveDown"];
                MyLabel = (Label)res;
                _BtnDown.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" +
                    MyLabel.Content.ToString(), UriKind.Absolute));
                BtnDown.Background = _BtnDown;

                res = MyPanelStyle[NameStyle]["ButtonGenericAdd"];
                MyLabel = (Label)res;
                _BtnAdd.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" +
                    MyLabel.Content.ToString(), UriKind.Absolute));
                BtnAdd.Background = _BtnAdd;

                res = MyPanelStyle[NameStyle]["ButtonGenericRemove"];
                MyLabel = (Label)res;
                _BtnRemove.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" +
                    MyLabel.Content.ToString(), UriKind.Absolute));
                BtnRemove.Background = _BtnRemove;
                // The checkbox text takes the label's colour so it matches the current style.
                CheckPreview.Foreground = LblGcodeInRun.Foreground;
            }
            catch (Exception ex) { throw new Exception("UsRunList Image Load Error: " + ex.Message); }
        }

        private void InitStyle()
        {
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyUsRunList.MyManager.MyIsoUs.GetIndexCnC));
        }

        private void DynamicLoadStyles()
        {
            UsStyles MyStyle = UsStyles.Instance;
            // Replaces the PanelStyle created in the constructor with the one held by the shared
            // UsStyles instance.
            MyPanelStyle = MyStyle.MyPanelStyle;
        }

        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding MyBinding;
            for (int i = 0; i < MyList.Count; i++)
            {
                // BindingName is a property path on MyCmdObj. Binding the element's Style to it
                // means later changes in SetStyle apply at once.
                MyBinding = new Binding(MyList[i].BindingName);
                MyBinding.Source = MyCmdObj;
                FrameworkElement ObjBind = MyList[i].GetObjType as FrameworkElement;
                ObjBind.SetBinding(FrameworkElement.StyleProperty, MyBinding);
            }
        }

        private void SetBinding()
        {
            // Each GetAllBinding is given the same MyObjBind list together with one of the four
            // grids; SetAllStyleBinding later reads that list.
            GetAllBinding MyFind = new GetAllBinding(MyGrid, MyObjBind);
            MyFind = new GetAllBinding(MyGrid1, MyObjBind);
            MyFind = new GetAllBinding(MyGrid2, MyObjBind);
            MyFind = new GetAllBinding(MyGrid3, MyObjBind);
        }

        private void Translate()
        {
            // Texts come from Locale by "@_" keys, as do the tooltips and message boxes.
            Title = Locale.Instance["@_USRUN FROM LIST"];
            CheckPreview.Content = Locale.Instance["@_PREVIEW"];
        }

        //usato per tooltips
        private void SetToolTip()
        {
            BtnExit.ToolTip = Locale.Instance["@_EXIT"];
            BtnStart.ToolTip = Locale.Instance["@_RUN LIST"];
            BtnStop.ToolTip = Locale.Instance["@_STOP LIST"];
            BtnUp.ToolTip = Locale.Instance["@_LIST MOVE UP"];
            BtnDown.ToolTip = Locale.Instance["@_LIST MOVE DOWN"];
            BtnAdd.ToolTip = Locale.Instance["@_LIST ADD GCODE"];
            BtnRemove.ToolTip = Locale.Instance["@_LIST REMOVE GCODE"];
        }
    }

    /// <summary>
    /// One grid row: FullPath is opened and saved, FileName is shown in the grid, and IsWorked is
    /// set by RunStopManager once that file's run has stopped.
    /// </summary>
    public class UsRunListPar
    {
        public string FullPath { get; set; }
        public string FileName { get; set; }
        public bool IsWorked { get; set; }

    }
}
