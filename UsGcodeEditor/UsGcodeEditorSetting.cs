/*
 * Settings dialog for the editor, reading and writing its options in the shared environment store
 * under the current CNC index. The constructor runs a fixed sequence: it collects style bindings
 * from the grid and applies them, links the password control, loads the button images, translates
 * the labels, fills the combo lists and finally loads the stored values into them. InitCombo must
 * run before InitData, because InitData indexes into _Definition, which InitCombo creates. OK
 * writes every value back and pushes it into the editor before closing; Exit closes without
 * saving.
 */
namespace UsGcodeEditor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public partial class SettingsWindow : Window
    {
        //Editor environment objective
        private UsEditor MyEditor;
        //Private definition
        private string[] _Definition;
        //Private Binding style definition
        private List<StyleProp.AutomaticSetBinding> MyObjBind = new List<StyleProp.AutomaticSetBinding>();
        //Private Buttons or ImageBrush
        private ImageBrush _BtnOk = new ImageBrush();
        private ImageBrush _BtnExit = new ImageBrush();

        public SettingsWindow(UsEditor _MyEditor)
        {
            //Initialize variables
            MyEditor = _MyEditor;

            //Initialize window
            InitializeComponent();

            //Editor environment
            //Initialize style
            SetBinding();
            // Reads MyObjBind, which SetBinding has just filled, so these two calls must stay in
            // this order.
            SetAllStyleBinding(MyObjBind);

            //Set password status
            PassWord.MyIso = MyEditor.MyIsoUs;
            // Re-evaluates the protected controls whenever the password level changes; the direct
            // TestPassWord call sets their state before any change occurs.
            PassWord.UsPassWordChanged += new EventHandler<UsPassWord.UsPassWordArgs>(PassWord_UsPassWordChanged);
            TestPassWord();

            //Initialize style
            SetStyle();
            Translate();
            InitCombo();
            InitData();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            //Save all data
            SaveData();

            //Close Window
            Close();
        }

        private void PassWord_UsPassWordChanged(object sender, UsPassWord.UsPassWordArgs e)
        {
            TestPassWord();
        }

        /// <summary>
        /// Clears the editor's reference to this window so the editor no longer sees an open
        /// settings window.
        /// </summary>
        private void SettingsWin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //Close window
            MyEditor.MySettings = null;
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A negative password level disables the debug checkbox and the file extension box; any
        /// level of zero or above enables both.
        /// </summary>
        private void TestPassWord()
        {
            //Check level
            if (PassWord.PassWordLevelOk < 0)
            {
                CheckDebugActive.IsEnabled = false;
                TextFileExtension.IsEnabled = false;
            }
            else
            {
                CheckDebugActive.IsEnabled = true;
                TextFileExtension.IsEnabled = true;
            }
        }

        private void InitCombo()
        {
            //Initialize value
            _Definition = new string[6];
            // The position of each name is the value stored in SetTimeCalcDefinition, so
            // reordering this array changes the meaning of saved settings.
            _Definition[0] = "AUTO";
            _Definition[1] = "ULTRA FAST";
            _Definition[2] = "FAST";
            _Definition[3] = "MEDIUM";
            _Definition[4] = "PRECISION";
            _Definition[5] = "HIGH PRECISION";

            for (int i = 0; i < _Definition.Length; i++)
                ComboTimeCalc.Items.Add(_Definition[i]);

            ComboCodeCompletion.Items.Add("NORMAL");
            ComboCodeCompletion.Items.Add("DISABLE");
            ComboCodeCompletion.Items.Add("F1");
            ComboCodeCompletion.Items.Add("F2");
            ComboCodeCompletion.Items.Add("F3");
            ComboCodeCompletion.Items.Add("F4");
            ComboCodeCompletion.Items.Add("F5");
            ComboCodeCompletion.Items.Add("F6");
            ComboCodeCompletion.Items.Add("F7");
            ComboCodeCompletion.Items.Add("F8");
            ComboCodeCompletion.Items.Add("F9");
            ComboCodeCompletion.Items.Add("F10");
            ComboCodeCompletion.Items.Add("F11");
            ComboCodeCompletion.Items.Add("F12");

            ComboGcodeFileBrowser.Items.Add("WINDOWS");
            ComboGcodeFileBrowser.Items.Add("USBROWSER");

            // Fills 20000 to 200000 in steps of 10000, giving 19 entries: (200000 - 20000) / 10000
            // + 1.
            for (int MyVal = 20000; MyVal <= 200000; MyVal += 10000)
                ComboLenFileMax.Items.Add(MyVal.ToString());

            ComboModeFastVisua.Items.Add("FULL");
            ComboModeFastVisua.Items.Add("NORMAL");

        }

        /// <summary>
        /// Stores the matching index of the time calculation name; if the combo text matches no
        /// entry, SetTimeCalcDefinition keeps its previous value.
        /// </summary>
        private void SaveData()
        {
            //Set time calc
            for (int i = 0; i < _Definition.Length; i++)
            {
                if (_Definition[i] == ComboTimeCalc.Text)
                {
                    MyEditor.SetTimeCalcDefinition = i;
                    break;
                }
            }

            //Save all environment data
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("UseCodeCompletion", ComboCodeCompletion.Text, MyEditor.MyIsoUs.GetIndexCnC);
            // Each value is saved as plain text; the checkbox state goes in through ToString,
            // giving "True" or "False", which InitData reads back with bool.Parse.
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("GcodeFileBrowser", ComboGcodeFileBrowser.Text, MyEditor.MyIsoUs.GetIndexCnC);
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("LenFileMaxGcodeText", ComboLenFileMax.Text, MyEditor.MyIsoUs.GetIndexCnC);
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("ModeFastVisua", ComboModeFastVisua.Text, MyEditor.MyIsoUs.GetIndexCnC);
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("FileExtension", TextFileExtension.Text, MyEditor.MyIsoUs.GetIndexCnC);
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("DebugActive", CheckDebugActive.IsChecked.ToString(), MyEditor.MyIsoUs.GetIndexCnC);

            //Initialize variable from environment
            MyEditor.InitVarFromEnvironment();
            // Reads back the values just saved so the G-code management object uses them at once;
            // int.Parse throws if the stored text is not an integer.
            MyEditor.MyUsGcodeManagement.MaxDimFile = int.Parse(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("LenFileMaxGcodeText", "20000", MyEditor.MyIsoUs.GetIndexCnC));
            // Upper-cased so it matches the WINDOWS and USBROWSER entries added in InitCombo.
            MyEditor.MyUsGcodeManagement.BrowserType = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("GcodeFileBrowser", "usbrowser", MyEditor.MyIsoUs.GetIndexCnC).ToUpper();
        }

        private void InitData()
        {
            //Set time calc definition
            int _MyIndex = MyEditor.SetTimeCalcDefinition;
            // An out-of-range stored index falls back to 0, so a stored 7 shows "AUTO".
            if (_MyIndex < 0 || _MyIndex >= _Definition.Length)
                _MyIndex = 0;
            ComboTimeCalc.Text = _Definition[_MyIndex];
            // The lowercase defaults are upper-cased to match the combo entries, so "normal"
            // selects "NORMAL".
            ComboCodeCompletion.Text = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("UseCodeCompletion", "normal", MyEditor.MyIsoUs.GetIndexCnC).ToUpper();
            ComboGcodeFileBrowser.Text = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("GcodeFileBrowser", "usbrowser", MyEditor.MyIsoUs.GetIndexCnC).ToUpper();
            ComboLenFileMax.Text = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("LenFileMaxGcodeText", "20000", MyEditor.MyIsoUs.GetIndexCnC);
            ComboModeFastVisua.Text = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("ModeFastVisua", "full", MyEditor.MyIsoUs.GetIndexCnC).ToUpper();
            CheckDebugActive.IsChecked = bool.Parse(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("DebugActive", "False", MyEditor.MyIsoUs.GetIndexCnC));
            TextFileExtension.Text = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("FileExtension", "iso", MyEditor.MyIsoUs.GetIndexCnC);
        }

        private void Translate()
        {
            //Translate content with locale.xml file
            Title = StyleProp.Locale.Instance["@_EDITOR SETTINGS MANAGER"];
            LblCodeCompletion.Content = StyleProp.Locale.Instance["@_EDITOR CODE COMPLETION"];
            LblGcodeFileBrowser.Content = StyleProp.Locale.Instance["@_EDITOR GCODE FILE BROWSER"];
            LblLenFileMax.Content = StyleProp.Locale.Instance["@_EDITOR LEN FILE MAX"];
            LblModeFastVisua.Content = StyleProp.Locale.Instance["@_EDITOR MODE FAST VISUA"];
            LblTimeCalc.Content = StyleProp.Locale.Instance["@_TIME CALC DEFINITION"];
            CheckDebugActive.Content = StyleProp.Locale.Instance["@_EDITOR DEBUG ACTIVE"];
            LblFileExtension.Content = StyleProp.Locale.Instance["@_EDITOR GCODE FILE EXTENSION"];
        }

        /// <summary>
        /// Binds each collected element's Style property to the property named by BindingName on
        /// the editor's MyCmdObj, which is also set as the element's DataContext.
        /// </summary>
        private void SetAllStyleBinding(List<StyleProp.AutomaticSetBinding> MyList)
        {
            //Bind all element
            Binding MyBind;
            for (int i = 0; i < MyList.Count; i++)
            {
                MyBind = new Binding(MyList[i].BindingName);
                MyBind.Source = MyEditor.MyCmdObj;
                FrameworkElement BindElem = MyList[i].GetObjType as FrameworkElement;
                BindElem.DataContext = MyEditor.MyCmdObj;
                BindElem.SetBinding(FrameworkElement.StyleProperty, MyBind);
            }
        }

        /// <summary>
        /// The constructor receives MyObjBind and the grid; SetAllStyleBinding reads the list
        /// afterwards.
        /// </summary>
        private void SetBinding()
        {
            //Get element
            StyleProp.GetAllBinding ForBind = new StyleProp.GetAllBinding(MyGrid, MyObjBind);
        }

        /// <summary>
        /// The active style name selects a panel style; the Content of a Label stored in that style
        /// gives the image file name for each button. Any failure is rethrown with a "UsEditor
        /// Image Load Error" prefix, which makes the constructor fail.
        /// </summary>
        internal void SetStyle()
        {
            //Prepare panels style
            string UsNameStyle = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyEditor.MyIsoUs.GetIndexCnC);

            //Set buttons
            try
            {
                //Get Exit button
                Label MyButton = (Label)MyEditor.MyPanelStyle[UsNameStyle]["ButtonGenericExit"];
                // Content "Exit.png" would give the absolute path
                // CurrentDirectory\UsStyles\Images\Exit.png.
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + MyButton.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;

                //Get Save button
                MyButton = (Label)MyEditor.MyPanelStyle[UsNameStyle]["ButtonGenericOk"];
                _BtnOk.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + MyButton.Content.ToString(), UriKind.Absolute));
                BtnOk.Background = _BtnOk;
            }
            catch (Exception eg)
            {
                throw new Exception("UsEditor Image Load Error: " + eg.Message);
            }
        }
    }
}
