/*
 * Turns the G-code text open in the editor into a numbered M or HM function. The constructor binds
 * control styles to a CmdObj, applies the saved style, translates labels, then builds and creates
 * the two source folders under the IsoUs path. On OK, CompileMHM checks the password level and the
 * macro number, then CompileM or CompileHM saves the editor text into the matching folder before
 * asking UsMHMfunctions to generate the function and showing the outcome. Closing the window
 * clears the plugin's MhMWin reference, so a new window can be opened later.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Input;

using static UsWork.IsoUs;
using StyleProp;
using UsGcodeEditor;
using System.IO;

namespace UsMHM
{
    /// <summary>
    /// Interaction logic for UsMHMWindow.xaml
    /// </summary>
    public partial class UsMHMWindow : Window
    {
        /// <summary>
        /// Back-reference to the plugin, which supplies the manager, the found editor, and the
        /// MhMWin field that is reset on close.
        /// </summary>
        private GestUsMHM               MyUsMhM;
        /// <summary>
        /// Binding source for control styles: SetStyle fills its style properties, and controls
        /// bind their Style to them by name.
        /// </summary>
        private   CmdObj                MyCmdObj;
        private StyleProp.PanelStyle    MyPanelStyle;
        /// <summary>
        /// These brushes are kept as fields so each SetStyle call reassigns their ImageSource
        /// instead of creating new brushes.
        /// </summary>
        private ImageBrush _BtnExit = new ImageBrush();
        private ImageBrush _BtnOk = new ImageBrush();

        /// <summary>
        /// Filled by GetAllBinding in SetBinding and read by SetAllStyleBinding.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();  // Lista degli elementi che hanno associato nel nome del controllo la proprietà "_Style"

        public UsMHMWindow(GestUsMHM _MyUsMhM)
        {
            MyUsMhM = _MyUsMhM;

            InitializeComponent();

            // The order matters: MyCmdObj must exist before it becomes the binding source,
            // SetBinding must fill MyObjBind before SetAllStyleBinding reads it, and
            // DynamicLoadStyles must swap in the shared PanelStyle before InitStyle indexes it.
            MyCmdObj = new CmdObj();
            MyPanelStyle = new PanelStyle();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();
            InitStyle();
            SetToolTip();
            Translate();

            // Gives the password element access to IsoUs; CompileMHM later reads its
            // PassWordLevelOk.
            PassWord.MyIso = MyUsMhM.MyManager.MyIsoUs;
            PathSourceM = MyUsMhM.MyManager.MyIsoUs.GetPathIsoUs + "\\UsProjects\\_Source_M";
            PathSourceHM = MyUsMhM.MyManager.MyIsoUs.GetPathIsoUs + "\\UsProjects\\_Source_HM";
            // The extension is read per CnC index with "iso" as the default, and it is stored
            // without a leading dot.
            FileExtension = UsStyles.Instance.MyUsEnvironment.GetValue("FileExtension", "iso", MyUsMhM.MyManager.MyIsoUs.GetIndexCnC).ToString();


            // Runs only after both paths are set, so SaveSource has existing target folders.
            TestFolder();
        }




        #region "Events Handler"

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            CompileMHM();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        // permette solo i caratteri numerici
        private void GetIntNoSign_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox MyTB = (TextBox)sender;
            // The filtering decision is delegated to UsUtility, which gets the event args and the
            // text already in the box.
            MyUsMhM.MyManager.MyIsoUs.UsUtility.CheckIsNumeric(e, MyTB.Text, false, false);
        }


        #endregion

        private void MhMManager_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // ShowWindow returns early while MhMWin is non-null, so without this reset the plugin
            // could never show the window again.
            MyUsMhM.MhMWin = null;
        }

        #region "Members"

        private string PathSourceM { get; set; }
        private string PathSourceHM { get; set; }
        private string FileExtension { get; set; }

        #endregion 

        private void TestFolder()
        {
            if (System.IO.Directory.Exists(PathSourceM) == false)
                System.IO.Directory.CreateDirectory(PathSourceM);

            if (System.IO.Directory.Exists(PathSourceHM) == false)
                System.IO.Directory.CreateDirectory(PathSourceHM);

        }

        private void CompileMHM()
        {
            int MacroNumber = 0;

            // A password level below 1 blocks generation and shows only a warning.
            if (PassWord.PassWordLevelOk < 1)
            {
                string Msg = Locale.Instance["@_PASSWORD REQUIRED"];
                string Cap = Locale.Instance["@_WARNING"];
                MessageBox.Show(Msg, Cap, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            if (TextNrMacro.Text.Trim() == "")
            {
                string Msg = Locale.Instance["@_MHM NO NUMBER"];
                string Cap = Locale.Instance["@_ERROR"];
                MessageBox.Show(Msg, Cap, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                try
                {
                    // The trimmed text must parse as an Int32; non-numeric or out-of-range text
                    // goes to the catch. For example, " 12 " becomes 12.
                    MacroNumber = Int32.Parse(TextNrMacro.Text.Trim());
                }
                catch
                {
                    string Msg = Locale.Instance["@_MHM NO NUMBER"];
                    string Cap = Locale.Instance["@_ERROR"];
                    MessageBox.Show(Msg, Cap, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // IsChecked is a nullable bool, so when it is null the fallback (IsChecked ==
                // true) yields false. Both null and unchecked lead to HM.
                if (RadioM.IsChecked ?? RadioM.IsChecked == true) CompileM(MacroNumber);
                else CompileHM(MacroNumber);

            }



        }

        private void CompileM(int _MacroNumber)
        {
            // For example, macro 12 with extension iso gives "Us_M12.iso".
            string MFuncName = "Us_M" + _MacroNumber.ToString() + "." + FileExtension;
            // The source is saved before generation, so the file is written even when generation
            // then reports errors.
            SaveSource(MFuncName, PathSourceM);
            UsErrorCompiler[] Errors;
            MyUsMhM.MyManager.MyIsoUs.UsMHMfunctions.GenerateMFunction(_MacroNumber, MyUsMhM.MyUsGcodeEditor.MyUsGcodeManagement.GetGcodeText, out Errors);
            string _Tag = "M" + _MacroNumber.ToString();
            // Only a null Errors array counts as success; any returned array, even an empty one,
            // is reported as an error.
            if (Errors != null) MessageGenerate(false, _Tag);
            else MessageGenerate(true, _Tag);

        }
        /// <summary>
        /// The message is the localized text plus " --&gt; " and the tag. For example, a failure
        /// for macro 12 shows the error text followed by " --&gt; M12".
        /// </summary>
        private void MessageGenerate(bool _Res, string _Tag)
        {
            if (_Res == false)
            {
                string Msg = Locale.Instance["@_MHM GENERATED ERROR"];
                Msg = Msg + " --> " + _Tag;
                string Cap = Locale.Instance["@_ERROR"];
                MessageBox.Show(Msg, Cap, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                string Msg = Locale.Instance["@_MHM GENERATED OK"];
                Msg = Msg + " --> " + _Tag;
                string Cap = Locale.Instance["@_INFO"];
                MessageBox.Show(Msg, Cap, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void CompileHM(int _MacroNumber)
        {
            // Same naming as CompileM with an HM prefix. For example, 7 with extension iso gives
            // "Us_HM7.iso", saved in the HM folder.
            string HMFuncName = "Us_HM" + _MacroNumber.ToString() + "." + FileExtension;
            SaveSource(HMFuncName, PathSourceHM);
            UsErrorCompiler[] Errors;
            MyUsMhM.MyManager.MyIsoUs.UsMHMfunctions.GenerateHMFunction(_MacroNumber, MyUsMhM.MyUsGcodeEditor.MyUsGcodeManagement.GetGcodeText, out Errors);
            string _Tag = "HM" + _MacroNumber.ToString();
            if (Errors != null) MessageGenerate(false, _Tag);
            else MessageGenerate(true, _Tag);
            
        }
        private void SaveSource(string _FuncName, string _PathMHM)
        {
            // The folder and name are joined with a backslash, with no separator check on the
            // folder path.
            string SaveFileName = _PathMHM + "\\" + _FuncName;
            MyUsMhM.MyUsGcodeEditor.MyUsGcodeManagement.SaveGcodeFile(SaveFileName, true);
        }


        #region "Sets the personal properties styles for this Window"

        /// <summary>
        /// Replaces the PanelStyle created in the constructor with the shared one held by UsStyles.
        /// </summary>
        private void DynamicLoadStyles()
        {
            UsStyles xPropStyles = UsStyles.Instance;
            MyPanelStyle = xPropStyles.MyPanelStyle;
        }

        /// <summary>
        /// Traduce le label della finestra
        /// </summary>
        private void Translate()
        {
            this.Title = Locale.Instance["@_MHM MANAGER"];
            LblNrMacro.Content = Locale.Instance["@_MACRO NUMBER"];
        }

        /// <summary>
        /// Inserisce i ToolTip
        /// </summary>
        private void SetToolTip()
        {
            this.BtnExit.ToolTip = Locale.Instance["@_EXIT"];
            this.BtnOk.ToolTip = Locale.Instance["@_MHM GENERATES"];
        }


        /// <summary>
        /// Carica lo stile al lancio del programma principale
        /// </summary>
        private void InitStyle()
        {

            // Uses "UsGreen.xaml" when no style is stored for this CnC index.
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyUsMhM.MyManager.MyIsoUs.GetIndexCnC));
        }


        /// <summary>
        /// Cambia Stile al programma principale
        /// </summary>
        /// <param name="NameStyle"></param>
        internal void SetStyle(string NameStyle)
        {

            // The chosen style name is written back to the environment for this CnC index before
            // it is applied.
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyUsMhM.MyManager.MyIsoUs.GetIndexCnC);
            

            #region "Imposta tipologia e apparenza dinamicamente ai controlli"

           // Each entry is looked up by style name and then by key, and it is cast to Style, so a
           // non-Style entry throws InvalidCastException.
           object MainGridStyle = MyPanelStyle[NameStyle]["MainGridStyle"];
                        MyCmdObj.UsGridStyle =(Style)MainGridStyle;

            object ButtonCommandsStyle = MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
                        MyCmdObj.UsButtonCommandsStyle = (Style)ButtonCommandsStyle;

            object TextBoxStyle = MyPanelStyle[NameStyle]["TextBoxStyle"];
                        MyCmdObj.UsTextBox = (Style)TextBoxStyle;

            object LabelCommandsStyle = MyPanelStyle[NameStyle]["LabelCommandsStyle"];
                        MyCmdObj.UsLabelCommandsStyle = (Style)LabelCommandsStyle;

            #endregion


            // Carica Icone comuni come Ok, Exit etc
            try
            {
                      // The Label's Content is the image file name, resolved under UsStyles\Images
                      // in the current directory.
                      object ButtonGenericExit = MyPanelStyle[NameStyle]["ButtonGenericExit"];
                Label    ButtonExit = (Label)ButtonGenericExit;
                _BtnExit.ImageSource = new BitmapImage(new Uri(System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + ButtonExit.Content.ToString(), UriKind.Absolute));
                this.BtnExit.Background = _BtnExit;

                      object ButtonGenericOk = MyPanelStyle[NameStyle]["ButtonGenericOk"];
                Label    ButtonOk = (Label)ButtonGenericOk;
                _BtnOk.ImageSource = new BitmapImage(new Uri(System.Environment.CurrentDirectory + "\\UsStyles\\Images\\" + ButtonOk.Content.ToString(), UriKind.Absolute));
                this.BtnOk.Background = _BtnOk;
            }
            catch (Exception ex) {
                // Any load or cast failure is rethrown as a plain Exception whose message carries
                // the prefix and the inner message.
                throw new Exception("UsMHM Image Load Error: " + ex.Message);
            }



        }




        /// <summary>
        /// Esegue il binding dinamico fra MyCmdObj e le proprietà dei controlli
        /// </summary>
        private void SetBinding()
        {
            // The GetAllBinding constructor does the work by scanning MyGrid and adding entries to
            // MyObjBind.
            GetAllBinding MyGetAll = new GetAllBinding(MyGrid, MyObjBind);
        }
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {

            for (int i = 0; i < MyList.Count; i++)
            {
                // The binding path is the entry's BindingName resolved against MyCmdObj, so each
                // control's Style follows the matching CmdObj property.
                System.Windows.Data.Binding myBind = new System.Windows.Data.Binding(MyList[i].BindingName);
                myBind.Source = MyCmdObj;
                FrameworkElement t = MyList[i].GetObjType as FrameworkElement;
                // The DataContext is also set to MyCmdObj, in addition to the binding's explicit
                // Source.
                t.DataContext = MyCmdObj;
                t.SetBinding(FrameworkElement.StyleProperty, myBind);
            }

        }


  


        #endregion


    }
}
