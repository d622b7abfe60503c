/*
 * Opens and saves G-code programs for one editor, and turns optional header blocks at the top of a
 * file into an editable form. On open, a first line with #MASK= is parsed into UsParamMaskCs
 * objects. The file is then rewritten into a ".tmp" copy whose top lines list each variable as an
 * assignment between marker comments. A #SHOWVAR block after it names a file that is copied, and
 * its path is kept. The editor loads that rewritten copy. On save, the header blocks are rebuilt
 * from MyMask and the show-var path and put in place of the generated area, so the file reopens
 * the same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using System.ComponentModel;

namespace UsGcodeEditor
{
    /// <summary>
    /// Drives one UsEditor: its text box, protect-area bounds, compile thread and file name. The
    /// mask list and show-var path describe the file currently loaded and are cleared by
    /// ResetAllGcodeParts.
    /// </summary>
    public class UsGcodeManagementCs
    {
        /// <summary>
        /// Gets the gcode text.
        /// </summary>
        /// <value>The gcode text.</value>
        public string GetGcodeText { get { return MyUsEditor.MyTextGcode.Text; } }
  
        /// <summary>
        /// Masks parsed from the open file, in file order; each mask's variable offset is the
        /// running total of NumberOfVariable over the masks before it.
        /// </summary>
        internal List<UsParamMaskCs> MyMask = new List<UsParamMaskCs>();
        #region Variables
        UsEditor MyUsEditor;
        /// <summary>
        /// Localized message texts, looked up once in the constructor.
        /// </summary>
        string OpenTitle;
        string MessageError;
        string CaptionError;
        string CncInRun;
        string DeleteFile;
        string Info;
        string FileToBig;
        string SaveInfo;
        string SaveTitle;
        string VarMaskError;
        /// <summary>
        /// Configured destination the show-var file is copied to on open; null when the setting is
        /// missing or holds the literal "NULL".
        /// </summary>
        string _ShowVarFile = null;
        /// <summary>
        /// Path of the file being opened; GetMask and GetShowVar build their ".tmp" and ".tmp1"
        /// names from it.
        /// </summary>
        internal string LastPathGcodeFile;
        /// <summary>
        /// Size limit in thousands of bytes above which opening asks for confirmation; 0 or less
        /// turns the check off.
        /// </summary>
        internal int MaxDimFile;
        /// <summary>
        /// Show-var path read from the open file's header, written back by SaveGcodeFile.
        /// </summary>
        string _ActualShowVarPath = null;
        
        /// <summary>
        /// Uppercased selector: "WINDOWS" uses the system dialogs, "USBROWSER" (the default) the
        /// custom browser, and any other value makes the browse methods do nothing.
        /// </summary>
        internal string BrowserType;
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="UsGcodeManagementCs"/> class.
        /// </summary>
        /// <param name="_MyUsEditor">My us editor.</param>
        public UsGcodeManagementCs(UsEditor _MyUsEditor)
        {
            MyUsEditor = _MyUsEditor;
            BrowserType = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("GcodeFileBrowser", "USBROWSER", MyUsEditor.MyIsoUs.GetIndexCnC).ToUpper();
  
            try
            {
                // A setting that is not an integer falls back to the same 20000 default.
                MaxDimFile = Int32.Parse(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("LenFileMaxGcodeText", "20000", MyUsEditor.MyIsoUs.GetIndexCnC));
            }
            catch
            {
                MaxDimFile = 20000;
            }

            SaveTitle = StyleProp.Locale.Instance["@_SAVE GCODE FILE"];
            OpenTitle = StyleProp.Locale.Instance["@_OPEN GCODE FILE"];
            MessageError = StyleProp.Locale.Instance["@_FILE NOT FOUND"];
            CaptionError = StyleProp.Locale.Instance["@_ERROR"];
            CncInRun = StyleProp.Locale.Instance["@_CNC IN RUN"];
            DeleteFile = StyleProp.Locale.Instance["@_DELETE CURRENT FILE"];
            Info = StyleProp.Locale.Instance["@_INFO"];
            FileToBig = StyleProp.Locale.Instance["@_FILE TO BIG"];
            VarMaskError = StyleProp.Locale.Instance["@_MASK VAR DEFINE ERROR"];
            SaveInfo = StyleProp.Locale.Instance["@_OVERWRITE FILE"];
            // The setting name carries the one-based CNC number, e.g. index 0 reads
            // NameShowVarFileInfo_1.
            string g =  (MyUsEditor.MyIsoUs.GetIndexCnC + 1).ToString(); 
            _ShowVarFile = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("NameShowVarFileInfo_"+g, "NULL", MyUsEditor.MyIsoUs.GetIndexCnC);
            if (_ShowVarFile == "NULL") _ShowVarFile = null;
        }

        /// <summary>
        /// Returns the chosen path, or null when the dialog is cancelled or BrowserType matches
        /// neither known value.
        /// </summary>
        internal string GetGcodeFile()
        {
            if (BrowserType == "WINDOWS")
            {
                // Configure open file dialog box
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.DefaultExt = "*." + MyUsEditor.FileExtension; // Default file extension
                dlg.FileName = "*." + MyUsEditor.FileExtension; // Default file name
                dlg.Filter = "Gcode (*." + MyUsEditor.FileExtension + ")|*." + MyUsEditor.FileExtension;
                dlg.Title = OpenTitle;

                // Show open file dialog box
                Nullable<bool> result = dlg.ShowDialog();
                // Process open file dialog box results
                if (result == true)
                {// Open document
                    return dlg.FileName;
                }
            }
            else if (BrowserType == "USBROWSER")
            {
                // Custom browser opened on the UsProjects folder under the application path,
                // filtered on the editor's extension.
                UsFileBrowser.MainWindow MyBrowser = new UsFileBrowser.MainWindow(MyUsEditor.MyIsoUs.GetPathIsoUs + "\\UsProjects", false, MyUsEditor.FileExtension, false, MyUsEditor.MyIsoUs.GetIndexCnC);
                MyBrowser.Owner = (Window)MyUsEditor.MyIsoUs.Tag;
                Nullable<bool> Result = MyBrowser.ShowDialog();
                if (Result == true)
                    return MyBrowser.FileName;
            }

            return null;
        }
        internal void OpenLoadBrowser()
        {
            string _FileGcode = GetGcodeFile();
            if (_FileGcode != null)
                OpenGcodeFile(_FileGcode, true);
        }
        /// <summary>
        /// Does nothing when the editor is empty. The system-dialog branch saves with CheckIfExists
        /// false, while the custom-browser branch passes true so that SaveGcodeFile asks before
        /// overwriting.
        /// </summary>
        internal void OpenSaveBrowser()
        {
            if (MyUsEditor.MyTextGcode.Text == "") return;

            if (BrowserType == "WINDOWS")
            {
                // Configure save file dialog box
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.DefaultExt = "*." + MyUsEditor.FileExtension; // Default file extension
                dlg.FileName = "*." + MyUsEditor.FileExtension; // Default file name
                dlg.Filter = "Gcode (*." + MyUsEditor.FileExtension + ")|*." + MyUsEditor.FileExtension;
                dlg.Title = SaveTitle;

                // Show save file dialog box
                Nullable<bool> result = dlg.ShowDialog();
                // Process save file dialog box results
                if (result == true)
                {// Save document
                    SaveGcodeFile(dlg.FileName, false);
                }
            }
            else if (BrowserType == "USBROWSER")
            {
                UsFileBrowser.MainWindow MyBrowser = new UsFileBrowser.MainWindow(MyUsEditor.MyIsoUs.GetPathIsoUs + "\\UsProjects", true, MyUsEditor.FileExtension, false, MyUsEditor.MyIsoUs.GetIndexCnC, MyUsEditor.SetFileName);
                // The browser is owned by the main window only while that window is active.
                if (((Window)MyUsEditor.MyIsoUs.Tag).IsActive) MyBrowser.Owner = (Window)MyUsEditor.MyIsoUs.Tag;
                Nullable<bool> Result = MyBrowser.ShowDialog();
                if (Result == true)
                {
                    SaveGcodeFile(MyBrowser.FileName, true);

                }
            }

        }
        /// <summary>
        /// Returns false and leaves the text alone when the CNC is running or the user keeps the
        /// current text. Any non-empty text triggers the prompt, whether modified or not.
        /// </summary>
        internal bool NewFile()
        {
            // *** TEST CNC IN RUN
            if (MyUsEditor.MyIsoUs.UsCnCStatusWord.IsStatusRun)
            {
                MessageBox.Show(CncInRun, CaptionError, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            if (MyUsEditor.MyTextGcode.Text != "")
            {// This documents holds changes. Show dialog.
                MessageBoxResult result = MessageBox.Show(DeleteFile, Info, MessageBoxButton.YesNo, MessageBoxImage.Information);
                if (result == MessageBoxResult.No) return false;
            }
            MyUsEditor.SetFileName = "New." + MyUsEditor.FileExtension;
            MyUsEditor.MyTextGcode.Clear();
            ResetAllGcodeParts();
            return true;
        }
        /// <summary>
        /// Returns null when there are no masks; otherwise one #MASK=/#END_MASK block per mask in
        /// list order, the same layout GetMask parses.
        /// </summary>
        private string GetMaskHeaderDefinition()
        {
            string outStr = null;
            for (int i = 0; i < MyMask.Count; i++)
            {
                outStr += "#MASK=" + MyMask[i].MaskName + "\r\n";
                outStr += MyMask[i].GetHeader();
                outStr += "#END_MASK\r\n";
            }
            return outStr;
        }
        /// <summary>
        /// Null when the loaded file had no show-var block.
        /// </summary>
        private string GetShowVarHeaderDefinition()
        {
            if (_ActualShowVarPath == null) return null;
            return "#SHOWVAR\r\n#PATH=" + _ActualShowVarPath + "\r\n#END_SHOWVAR\r\n";
        }
        /// <summary>
        /// Drops every per-file part: masks, breakpoints, the protect area (-1 means none) and the
        /// show-var path. It also hides the input mask panel.
        /// </summary>
        internal void ResetAllGcodeParts()
        {
            MyMask.Clear();
            if (MyUsEditor.MyBreakPoints != null) MyUsEditor.MyBreakPoints.RemoveAllBreakPoints();
            MyUsEditor.StartProtectArea = -1;
            _ActualShowVarPath = null;
            MyUsEditor.InputMask.Visibility = Visibility.Hidden;
        }
        public void SaveGcodeFile(string _PathGcodeFile, bool CheckIfExists)
        {
            SaveGcodeFile(_PathGcodeFile, CheckIfExists, true);
        }
        /// <summary>
        /// With AddToFavorite false, the file is written but the editor's file name and modified
        /// flag stay unchanged.
        /// </summary>
        public void SaveGcodeFile(string _PathGcodeFile, bool CheckIfExists, bool AddToFavorite)
        {
            // The prompt appears only when CheckIfExists is true and the target already exists;
            // answering No writes nothing.
            if (CheckIfExists & File.Exists(_PathGcodeFile))
            { // file esistente chiedo se sovrascrivere
                MessageBoxResult result = MessageBox.Show(SaveInfo,Info , MessageBoxButton.YesNo, MessageBoxImage.Information);
                if (result == MessageBoxResult.No) return;
                
            }
            if(AddToFavorite)
                MyUsEditor.AddFavorite(_PathGcodeFile);
            string MaskTxt = GetMaskHeaderDefinition();
            string ShVar = GetShowVarHeaderDefinition();
            string Eheader = MaskTxt + ShVar;
            if (Eheader == null)
                MyUsEditor.MyTextGcode.Save(_PathGcodeFile);
            else
            {
                // When a generated mask area is present, the saved body starts after its last
                // line, so the assignment lines are replaced by the rebuilt header definitions.
                int OffSetStart = 0;
                if (MyUsEditor.StartProtectArea >= 0)
                {
                    DocumentLine MM2 = MyUsEditor.MyTextGcode.Document.GetLineByNumber(MyUsEditor.EndProtectArea);
                    // EndOffset excludes the line terminator, and the +2 steps over a CRLF pair.
                    // Example: if the end marker line ends at offset 120, the body starts at 122.
                    OffSetStart = MM2.EndOffset + 2;
                }
                else
                    OffSetStart = 0;
                string Body = MyUsEditor.MyTextGcode.Text.Substring(OffSetStart);
                string BodyVirtual = Eheader + Body;
                // The header goes before the body, so reopening finds #MASK= or #SHOWVAR on the
                // first lines again.
                File.WriteAllText(_PathGcodeFile, BodyVirtual);
            }
            if(AddToFavorite)
            {
                MyUsEditor.SetFileName = _PathGcodeFile;
                MyUsEditor.ProgrammModify = false;
            }
        }
        /// <summary>
        /// Opens the gcode file.
        /// </summary>
        /// <param name="_PathGcodeFile">The _ path gcode file.</param>
        /// <param name="CheckCode">if set to <c>true</c> [check code].</param>
        public void OpenGcodeFile(string _PathGcodeFile, bool CheckCode)
        {
            OpenGcodeFile(_PathGcodeFile, CheckCode, true);
        }
        /// <summary>
        /// Checks come first: the external hook, the run state, file existence and the discard
        /// prompt, before any state changes. After the compile thread is suspended, each early
        /// return clears CompileThreadSuspend again.
        /// </summary>
        public void OpenGcodeFile(string _PathGcodeFile, bool CheckCode, bool AddToFavorite)
        {
            bool IsShowVar = false;
            //chiamata a evento
            try
            {
                // An external loader may veto the open or supply a different path; an exception
                // from it is swallowed and the original path is used.
                if (MyUsEditor.MyIsoUs.MyExternalLoadGcode != null)
                {
                    string FileOut = null;
                    bool CanOpen = MyUsEditor.MyIsoUs.MyExternalLoadGcode(_PathGcodeFile, out FileOut);
                    if (!CanOpen) return;
                    _PathGcodeFile = FileOut;
                }
            }
            catch { }
            
            // test cnc in run
            if (MyUsEditor.MyIsoUs.UsCnCStatusWord.IsStatusRun)
            {
                MessageBox.Show(CncInRun, CaptionError, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Collapses each doubled backslash into one, except in paths that begin with a double
            // backslash (UNC paths), whose prefix must stay.
            if (_PathGcodeFile.Substring(0, 2) != @"\\")
                _PathGcodeFile = _PathGcodeFile.Replace(@"\\", @"\");
            if (!File.Exists(_PathGcodeFile))
            {
                MessageBox.Show(MessageError + " [" + _PathGcodeFile + "]", CaptionError, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            #region TEST PROGRAMM MODIFIED AND ASK TO SAVE!!
            // With CheckCode true, any non-empty editor text asks before it is replaced.
            if (CheckCode && MyUsEditor.MyTextGcode.Text != "")
            {// This documents holds changes. Show dialog.
                MessageBoxResult result = MessageBox.Show(DeleteFile, Info, MessageBoxButton.YesNo, MessageBoxImage.Information);
                if (result == MessageBoxResult.No)
                    return;
            }
            #endregion
            if(AddToFavorite)
                MyUsEditor.AddFavorite(_PathGcodeFile);
            // Any running compile is stopped and further compiles are held while the text is
            // replaced.
            MyUsEditor.AbortCompileThread();
            MyUsEditor.CompileThreadSuspend = true;
            MyUsEditor.MySimulation.ResetData();
            MyUsEditor.SetFileName = _PathGcodeFile;
            // Must be set before TestInputMask and TestShowVar, which write their temporary files
            // next to this path.
            LastPathGcodeFile = _PathGcodeFile;

            // Skipped in fast mode, where SetRapidWork compiles the file instead of loading it.
            // Length uses integer division by 1000: with the default 20000, a 19,999,999-byte file
            // gives 19999 and opens without asking, while 20,000,000 bytes prompts.
            if ((MaxDimFile > 0) & (!MyUsEditor.BtnFastVis.IsChecked))
            {
                FileInfo MyFile = new FileInfo(_PathGcodeFile);
                if ((MyFile.Length / 1000) >= MaxDimFile)
                {
                    MessageBoxResult result = MessageBox.Show(FileToBig, Info, MessageBoxButton.YesNo, MessageBoxImage.Information);
                    if (result == MessageBoxResult.No)
                    {
                        MyUsEditor.CompileThreadSuspend = false;
                        return;
                    }
               }
            }
            ResetAllGcodeParts();
            MyUsEditor.MyIsoUs.UsCompiler.UsCodeCompiler.UseFileTokens = false;
            // A stale .tmp from an earlier open is removed, because TestShowVar and the load below
            // treat its presence as the rewritten copy from this open.
            if (File.Exists(_PathGcodeFile + ".tmp")) File.Delete(_PathGcodeFile + ".tmp");
            // -1 means a mask was found in fast mode and the open is aborted; 0 means no mask; 1
            // means a mask header was found, with the .tmp written on success or removed on
            // failure.
            int RetInputMask = TestInputMask(_PathGcodeFile);

              // errore opzione veloce ed input mask
            if (RetInputMask == -1)
            {
                MyUsEditor.CompileThreadSuspend = false;
                return;
            } 

            // Reads the .tmp when one exists, so a show-var block that follows a mask block is
            // still found; 1 means a #SHOWVAR line was met.
            int RetShowVar = TestShowVar(_PathGcodeFile);
            if (RetShowVar == -1)
            {
                MyUsEditor.CompileThreadSuspend = false;
                return;
            }
            if (RetShowVar == 1) IsShowVar = true;
  
            MyUsEditor.ProgrammModify = false;
            if (!MyUsEditor.BtnFastVis.IsChecked)
            {
                // per sicurezza forzo a vai facendo non sul blocco
                MyUsEditor.MyCommands.SetModeRunBlock = false;

                // Loads the plain file when no header was found; otherwise loads the rewritten
                // .tmp, which is deleted once loaded.
                if ((RetInputMask == 0) & (RetShowVar == 0))
                    MyUsEditor.MyTextGcode.Load(_PathGcodeFile);
                else // ci sta il tmp
                {
                    if (File.Exists(_PathGcodeFile + ".tmp"))
                    {
                        MyUsEditor.MyTextGcode.Load(_PathGcodeFile + ".tmp");
                        File.Delete(_PathGcodeFile + ".tmp");
                    }
                    else
                    {
                        // No .tmp means header parsing failed. The raw file is shown with all
                        // per-file parts cleared, and the show-var plugin is not opened.
                        ResetAllGcodeParts();
                        IsShowVar = false;
                        MyUsEditor.MyTextGcode.Load(_PathGcodeFile);
                    }
                }

                MyUsEditor.CompileThreadSuspend = false;
                if (MyUsEditor.BtnPreview.IsChecked)
                    MyUsEditor.PreviewAfterLoad = true;
                MyUsEditor.ActivateThreadManually();

            }
            else
            {
                SetRapidWork(_PathGcodeFile);
            }
            try
            {
                // Failures while opening the plugin are swallowed; the text is already loaded by
                // then.
                if (IsShowVar) OpenShowVar();
            }
            catch { }
        }
        
        /// <summary>
        /// Closes any open instance of the plugin before showing it again. Returns quietly when
        /// there is no plugin manager, and shows an error when the plugin cannot be shown.
        /// </summary>
        private void OpenShowVar()
        {
            if (MyUsEditor.MyUsPlugInManger == null) return;
            MyUsEditor.MyUsPlugInManger.PlugInClose("UsShowVar");
            if (!MyUsEditor.MyUsPlugInManger.ShowPlugIn("UsShowVar"))
            {
                System.Windows.MessageBox.Show(StyleProp.Locale.Instance["@_PLUG IN SHOW VAR NOT FOUND"],
        StyleProp.Locale.Instance["@_ERROR"], System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Compiles the file directly instead of loading its text. A null error array means
        /// success, and Lin then holds the line count used as the run-block total. On errors,
        /// TotalLinesWork becomes -1 and the start button is not forced.
        /// </summary>
        internal void SetRapidWork(string _PathFile)
        {
            int Lin = 0;
            UsWork.IsoUs.UsErrorCompiler[] Err = MyUsEditor.MyIsoUs.UsCompiler.CompileGcodeFromBlock(_PathFile, true, out Lin);
            if (Err == null)
            {
                MyUsEditor.SetFileName = _PathFile;
                MyUsEditor.MyCommands.ForceButtonStartState = true;
                MyUsEditor.MyCommands.SetModeRunBlock = true;
                MyUsEditor.MyCommands.TotalLines = Lin;
                MyUsEditor.TotalLinesWork = Lin;
            }
            else
            {
                MyUsEditor.MyCommands.ForceButtonStartState = false;
                MyUsEditor.TotalLinesWork = -1;
                MyUsEditor.MyIsoUs.GoNotifyChanged(UsWork.IsoUs.UsNotifyType.Error, "@_COMPILE BLOCK GCODE ERROR", _PathFile);
                System.Windows.MessageBox.Show(StyleProp.Locale.Instance["@_GCODE ERRORS FOUND"],
               StyleProp.Locale.Instance["@_ERROR"], System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

            }
        }
        /// <summary>
        /// Only the first line is examined: a line containing #MASK= starts the mask header.
        /// Returns -1 in fast mode, which is refused with an error. Returns 1 whenever a mask
        /// header is present, even if parsing failed (the .tmp is then removed), and 0 otherwise.
        /// </summary>
        private int TestInputMask(string _PathGcodeFile)
        {
            string LineReaxd;
            TextReader file = File.OpenText(_PathGcodeFile);
            LineReaxd = file.ReadLine();
            if (LineReaxd != null)
            {// eseguo su prima linea per controllare se Temperoraney
                if (LineReaxd.Contains("#MASK="))
                {
                    if (MyUsEditor.BtnFastVis.IsChecked)
                    { // errore opzione veloce ed input mask 
                        file.Close();
                        System.Windows.MessageBox.Show(StyleProp.Locale.Instance["@_MASK NOT FAST VISUA"],StyleProp.Locale.Instance["@_ERROR"],System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return -1;
                    }
                    AddMask(LineReaxd);

                    bool Ok = GetMask(file);
                    file.Close();
                    if (Ok)
                        MyUsEditor.InputMask.Visibility = Visibility.Visible;
                    else
                    {
                        if (File.Exists(_PathGcodeFile + ".tmp"))
                            File.Delete(_PathGcodeFile + ".tmp");
                    }
                    return 1;
                }
            }
            file.Close();
            MyUsEditor.InputMask.Visibility = Visibility.Hidden;
            return 0;
        }
        /// <summary>
        /// When a .tmp exists, its lines up to //# END MASK AREA are kept as Header, so the next
        /// read is the first line after the generated area. A #SHOWVAR line there makes GetShowVar
        /// write a .tmp1 of header plus remaining body. Returns 1 whether or not that succeeded,
        /// and 0 when no block is present.
        /// </summary>
        private int TestShowVar(string _PathGcodeFile)
        {
            string LineReaxd;
            bool ISTMP = false;
            TextReader file;
            string Header = null;

            if (File.Exists(_PathGcodeFile + ".tmp"))
            {
                file = File.OpenText(_PathGcodeFile + ".tmp");
                ISTMP = true;
            }
            else
                file = File.OpenText(_PathGcodeFile);

            #region legge zona commento input mask 
            try
            {
                if (ISTMP)
                {
                    while (true)
                    {
                        LineReaxd = file.ReadLine();
                        if (LineReaxd == "//# END MASK AREA")
                        {
                            Header += LineReaxd;
                            break;
                        }
                        // Lines are joined with \n and the end marker gets no trailing break,
                        // because WriteLine adds one when the header is written back.
                        Header += LineReaxd + "\n";
                    }
                }
            }
            catch 
            {
                return 0; 
            }
            #endregion 
            LineReaxd = file.ReadLine();
            if (LineReaxd != null)
            {// eseguo su prima linea per controllare se Temperoraney
                if (LineReaxd == "#SHOWVAR")
                {
                    bool Ok = GetShowVar(file, Header);
                    file.Close();
                    if (!Ok)
                    {
                        if (File.Exists(_PathGcodeFile + ".tmp1"))
                            File.Delete(_PathGcodeFile + ".tmp1");
                    }
                    else
                    {
                        // The .tmp1 replaces the .tmp, so the load step in OpenGcodeFile only ever
                        // reads the .tmp.
                        File.Copy(_PathGcodeFile + ".tmp1",_PathGcodeFile + ".tmp",true);
                        File.Delete(_PathGcodeFile + ".tmp1");
                    }
                    return 1;
                }
            }
            file.Close();
            return 0;
        }
        #region SHOWVAR
        #region GESTIONE SHOWVAR
        /// <summary>
        /// Reads the block up to #END_SHOWVAR. End of file first returns false, and so does a
        /// #PATH= naming a missing file; later #PATH= lines overwrite earlier ones. On success, the
        /// rest of the input is written after _MaskHeader to LastPathGcodeFile + ".tmp1".
        /// </summary>
        private bool GetShowVar(TextReader _Input, string _MaskHeader)
        {
            while (true)
            {
                string TempLine = _Input.ReadLine();
                if (TempLine == null)
                    return false;
                if (TempLine == "#END_SHOWVAR")
                {
                    break;
                }
                if (TempLine.Contains("#PATH="))
                {
                    // Replacing the marker with a space and trimming keeps only the path text,
                    // e.g. "#PATH= x.var " becomes "x.var".
                    string LocalPath = TempLine.Replace("#PATH=", " ").Trim();
                    if (!File.Exists(LocalPath))
                    {
                        System.Windows.MessageBox.Show(StyleProp.Locale.Instance["@_SHOW VAR FILE NOT FOUND"],
                   StyleProp.Locale.Instance["@_ERROR"], System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return false;
                    }
                    _ActualShowVarPath = LocalPath;
                    // When a destination is configured, the named file is copied over it,
                    // replacing any earlier copy.
                    if (_ShowVarFile != null)
                        File.Copy(LocalPath, _ShowVarFile, true);
                }

            }
            TextWriter file = File.CreateText(LastPathGcodeFile + ".tmp1");
            if (_MaskHeader != null) file.WriteLine(_MaskHeader);
            while (true)
            {
                string TempLine = _Input.ReadLine();
                if (TempLine == null)
                    break;
                file.WriteLine(TempLine);
            }

            
            file.Close();
            return true;
        }
        #endregion GESTIONE SHOWVAR
        #endregion SHOWVAR
        #region INPUT MASK
        #region GESTIONE INPUT MASK
        /// <summary>
        /// Strips the #MASK= marker to get the name, and starts the new mask's variable offset at
        /// the sum of NumberOfVariable over masks already in MyMask.
        /// </summary>
        private void AddMask(string _Name)
        {
            _Name = _Name.Replace("#MASK=", " ").Trim();
            UsParamMaskCs Ins;
            int OffSet = 0;
            for (int i = 0; i < MyMask.Count; i++)
                OffSet += MyMask[i].NumberOfVariable;

            Ins = new UsParamMaskCs(OffSet, _Name, MyUsEditor);
            MyMask.Add(Ins);
        }

        /// <summary>
        /// Parses the definitions that follow the first #MASK= line, then writes LastPathGcodeFile
        /// + ".tmp" with a generated area and the rest of the file. Returns false after an error
        /// box when the file ends before #END_MASK or a definition is malformed; no .tmp is written
        /// then.
        /// </summary>
        private bool GetMask(TextReader _Input)
        {
            string TempLine;
            while (true)
            {
                TempLine = _Input.ReadLine();
                if (TempLine == null)
                {
                    System.Windows.MessageBox.Show(VarMaskError,
         CaptionError, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return false;
                }
                if (TempLine == "#END_MASK")
                {
                    // Looks at the line after #END_MASK: another #MASK= opens a new mask and
                    // parsing continues. Any other line, or null at end of file, ends parsing and
                    // stays in TempLine as the first body line.
                    TempLine = _Input.ReadLine();
                    if (TempLine != null)
                    {
                        if (TempLine.Contains("#MASK="))
                        {
                            AddMask(TempLine);
                            continue;
                        }
                    }
                    break;
                }
                // DEFVAR and DEFENUM lines always belong to the most recently added mask, which
                // exists because AddMask runs before this method.
                if (TempLine.IndexOf("#DEFVAR=") >= 0)
                {
                    TempLine = TempLine.Replace("#DEFVAR=", " ").Trim();

                    if (!MyMask[MyMask.Count - 1].AddVariable(TempLine))
                    {
                        System.Windows.MessageBox.Show(VarMaskError,
                        CaptionError, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return false;
                    }
                }
                // Format: #DEFENUM=description,name,default, then #ENUM=name,value lines up to
                // #END_DEFENUM; exactly three and two comma fields are required.
                if (TempLine.IndexOf("#DEFENUM=") >= 0)
                {// defenum
                    TempLine = TempLine.Replace("#DEFENUM=", " ").Trim();
                    string[] Var = TempLine.Split(',');
                    if (Var.Length != 3)
                    {
                        System.Windows.MessageBox.Show(VarMaskError,
             CaptionError, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return false;

                    }

                    // leggo i valori 
                    List<string> EnumName = new List<string>();
                    List<string> EnumVal = new List<string>();
                    while (true)
                    {
                        TempLine = _Input.ReadLine();
                        if (TempLine == "#END_DEFENUM")
                            break;
                        if (TempLine == null || TempLine.IndexOf("#ENUM=") < 0)
                        {
                            System.Windows.MessageBox.Show(VarMaskError,
         CaptionError, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            return false;
                        }
                        TempLine = TempLine.Replace("#ENUM=", " ").Trim();
                        string[] ValEnum = TempLine.Split(',');
                        if (ValEnum.Length != 2)
                        {
                            System.Windows.MessageBox.Show(VarMaskError,
         CaptionError, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            return false;
                        }
                        EnumName.Add(ValEnum[0]);
                        EnumVal.Add(ValEnum[1]);
                    }
                    int DefEnumVal;
                    // The default must parse as an integer; AddVarEnum then matches its text
                    // against the enum values.
                    if (!Int32.TryParse(Var[2], out DefEnumVal) || !MyMask[MyMask.Count - 1].AddVarEnum(Var[0], Var[1], DefEnumVal, EnumName, EnumVal))
                    {
                        System.Windows.MessageBox.Show(VarMaskError,
         CaptionError, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        return false;
                    }
                }
            }
            TextWriter file = File.CreateText(LastPathGcodeFile + ".tmp");
            // aggiungo area gestita
            MyUsEditor.StartProtectArea = 0;

            file.WriteLine("//# INIT MASK AREA");
            int LineNumber = 1;
            for (int i = 0; i < MyMask.Count; i++)
            {

                for (int j = 0; j < MyMask[i].MyMaskVar.Count; j++)
                {
                    string VarName = MyMask[i].MyMaskVar[j].VarName;
                    string Description = MyMask[i].MyMaskVar[j].Descr;
                    string ValDef = MyMask[i].MyMaskVar[j].ValDef;
                    file.WriteLine(VarName + "=" + ValDef + " //" + Description);
                    LineNumber++;
                    MyMask[i].MyMaskVar[j].Nline = LineNumber;
                }
                for (int j = 0; j < MyMask[i].MyMaskEnum.Count; j++)
                {
                    string VarName = MyMask[i].MyMaskEnum[j].VarName;
                    string Description = MyMask[i].MyMaskEnum[j].Descr;
                    string ValDef = MyMask[i].MyMaskEnum[j].ValDef;
                    file.WriteLine(VarName + "=" + ValDef + " //" + Description);
                    LineNumber++;
                    MyMask[i].MyMaskEnum[j].Nline = LineNumber;

                }
            }
            MyUsEditor.EndProtectArea = LineNumber + 1;
            file.WriteLine("//# END MASK AREA");

            // The body line already read after #END_MASK is written first; at end of file it is
            // null, and an empty line is written.
            file.WriteLine(TempLine);
            while (true)
            {
                TempLine = _Input.ReadLine();
                if (TempLine == null)
                    break;
                file.WriteLine(TempLine);
            }
            file.Close();
            return true;
        }

        #endregion 
        #endregion INPUT MASK
    }

    /// <summary>
    /// Holds one mask's variable and enum definitions. _Index numbers them in order of addition
    /// across both lists, and GetHeader writes them back as the #DEFVAR/#DEFENUM text GetMask
    /// reads.
    /// </summary>
    public class UsParamMaskCs
    {
        #region Variables
        UsEditor MyUsEditor;
        int _Index = 0;
        List<MaskVar> _MyMaskVar = new List<MaskVar>();
        List<MaskEnum> _MyMaskEnum = new List<MaskEnum>();
        #endregion
        public UsParamMaskCs(int _OffsetVvar, string _Name, UsEditor _MyUsEditor)
        {
            MyUsEditor = _MyUsEditor;
            MyOffset = _OffsetVvar;
            MaskName = _Name;
        }
        #region Proprietà esterna
        internal List<MaskEnum> MyMaskEnum { get { return _MyMaskEnum; } }
        internal List<MaskVar> MyMaskVar { get { return _MyMaskVar; } }
        internal string MaskName { get; set; }
        internal int NumberOfVariable { get; set; }
        internal int MyOffset { get; set; }
        #endregion
        /// <summary>
        /// Writes all variables before all enums, so a header that interleaved them comes back
        /// regrouped. Returns null for a mask with no definitions. Field order matches what
        /// AddVariable and GetMask parse.
        /// </summary>
        internal string GetHeader()
        {
            string outStr = null;
            for (int i = 0; i < MyMaskVar.Count; i++)
            {// var inty
                outStr += "#DEFVAR=";
                outStr += MyMaskVar[i].Descr + ",";
                outStr += MyMaskVar[i].VarName + ",";
                outStr += MyMaskVar[i].ValMin + ",";
                outStr += MyMaskVar[i].ValMax + ",";
                outStr += MyMaskVar[i].ValDef + ",";
                outStr += MyMaskVar[i].Ndecimal + "\r\n";
            }

            for (int i = 0; i < MyMaskEnum.Count; i++)
            {// var inty
                outStr += "#DEFENUM=";
                outStr += MyMaskEnum[i].Descr + ",";
                outStr += MyMaskEnum[i].VarName + ",";
                outStr += MyMaskEnum[i].ValDef + "\r\n";
                for (int j = 0; j < MyMaskEnum[i].EnumValues.Length; j++)
                {
                    outStr += "#ENUM=" + MyMaskEnum[i].EnumNames[j] + ",";
                    outStr += MyMaskEnum[i].EnumValues[j] + "\r\n";
                }
                outStr += "#END_DEFENUM\r\n";

            }
            return outStr;
        }

        /// <summary>
        /// Compares the decimal text of Value with each entry; returns the first matching index, or
        /// -1.
        /// </summary>
        private int GetIndexEnum(int Value, string[] _Values)
        {

            string FoundEnum = Value.ToString();
            for (int j = 0; j < _Values.Length; j++)
            {
                if (FoundEnum == _Values[j])
                    return j;
            }
            return -1;

        }
        /// <summary>
        /// Collapses "$$" to "$" in the name and copies the lists to arrays. ValDef is the value
        /// text at the default's index, and an unknown default falls back to the first value.
        /// Example: default 5 with values 0,5,10 gives index 1 and ValDef "5"; default 7 gives "0".
        /// With no values, EnumValx[0] throws and the method returns false.
        /// </summary>
        internal bool AddVarEnum(string Description, string VarName, int DefaultValue, List<string> EnumName, List<string> EnumVal)
        {
            VarName = VarName.Replace("$$", "$");
            string[] EnumNamex = new string[EnumName.Count];
            string[] EnumValx = new string[EnumName.Count];
            try
            {
                for (int i = 0; i < EnumName.Count; i++)
                {
                    EnumNamex[i] = EnumName[i];
                    EnumValx[i] = EnumVal[i];
                }
                // cerco indice del default value
                DefaultValue = GetIndexEnum(DefaultValue, EnumValx);
                if (DefaultValue == -1) DefaultValue = 0;
                MaskEnum MyMaskEnumx = new MaskEnum();
                MyMaskEnumx.Descr = Description;
                MyMaskEnumx.ValDef = EnumValx[DefaultValue];
                MyMaskEnumx.VarName = VarName;
                MyMaskEnumx.EnumNames = EnumNamex;
                MyMaskEnumx.EnumValues = EnumValx;
                MyMaskEnumx.Index = _Index++;
                _MyMaskEnum.Add(MyMaskEnumx);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Needs exactly six comma-separated fields: description, name, min, max, default and
        /// decimals, kept as text without range checks. A comma inside the description therefore
        /// rejects the line. "$$" in the name becomes "$".
        /// </summary>
        internal bool AddVariable(string _VarParam)
        {
            string[] Var = _VarParam.Split(',');
            if (Var.Length != 6)
                return false;
            MaskVar Ins = new MaskVar();
            try
            {
                Ins.Descr = Var[0];
                Ins.VarName = Var[1].Replace("$$", "$");
                Ins.ValMin = Var[2];
                Ins.ValMax = Var[3];
                Ins.ValDef = Var[4];
                Ins.Ndecimal = Var[5];
                Ins.Index = _Index++;
                _MyMaskVar.Add(Ins);
            }
            catch
            {
                return false;
            }
            return true;
        }

    }
    /// <summary>
    /// One enum definition; EnumNames and EnumValues are parallel arrays, and Nline is its line in
    /// the generated mask area.
    /// </summary>
    public class MaskEnum
    {
        public string Descr { get; set; }
        public string VarName { get; set; }
        public string[] EnumNames { get; set; }
        public string[] EnumValues { get; set; }
        public string ValDef { get; set; }
        public int Nline { get; set; }
        public int Index { get; set; }
    }
    /// <summary>
    /// One variable definition with its limits and decimals as text; Nline is its line in the
    /// generated mask area.
    /// </summary>
    public class MaskVar
    {
        public string Descr { get; set; }
        public string VarName { get; set; }
        public string ValMin { get; set; }
        public string ValMax { get; set; }
        public string ValDef { get; set; }
        public string Ndecimal { get; set; }
        public int Nline { get; set; }
        public int Index { get; set; }
    }
}
