/*
 * Holds one configured function button: a G-code file path, a run mode, a title, help text, an
 * image, an optional toolbar slot and an optional external input, plus the WPF button that runs
 * the file. SetFunction fills the fields from a FunctionSet XML node, and GetCfg writes them back;
 * $APPPATH is expanded on read and restored on write. Both the button click and the owner's input
 * polling end in RunCode, which reads the file and hands its text to the editor as a script or as
 * MDI. UpdateEnable has to be called on CNC state changes to keep the button enabled or disabled
 * correctly. The constructor needs the owner's MyManager already set, because DataInit goes
 * through the PathGcode setter.
 */
using System;
using System.Xml;
using System.Windows.Controls;
using System.Windows;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace UsFunctions
{
    //**************************************************************************
    public class FunctionCfg
    //**************************************************************************
    {
        /// <summary>
        /// Owner reference; MyManager, MyUsEditor, FunctionsWin, _FirstInsert and MyToolBar are all
        /// reached through it.
        /// </summary>
        private GestUsFunctions MyFunctions = null;
        /// <summary>
        /// Stored upper-cased with $APPPATH already expanded; readers go through PathGcode, which
        /// hides a path whose file is missing.
        /// </summary>
        private string _PathGcode = "";
        private string _ImagePath = "";
        public string Title { get; set; }
        /// <summary>
        /// Toolbar slot index; -1 keeps the button out of the host toolbar and puts it in the
        /// window grid instead. SetFunction falls back to -1 when the attribute is missing or not
        /// an integer.
        /// </summary>
        public int ToolBar { get; set; }
        private string _NameGcode = "";

        /// <summary>
        /// One button per instance, created in the constructor and rebuilt in place by SetButton;
        /// the window grid or the host toolbar holds this same object.
        /// </summary>
        internal Button _MyButton = null;
        /// <summary>
        /// Bit n-1 is set for external input n, as parsed by SetFunction; the mask stays zero until
        /// an ExtInput node gives a number.
        /// </summary>
        private int _ExtInputMask = 0x00;

        public FunctionCfg(GestUsFunctions _MyFunctions)
        {
            MyFunctions = _MyFunctions;
            _MyButton = new Button();
            _MyButton.Click += new RoutedEventHandler(_MyButton_Click);
            DataInit();
        }

        //**************************************************************************
        private void _MyButton_Click(object sender, RoutedEventArgs e)
        //**************************************************************************
        {
            RunCode();
        }
        //**************************************************************************
        public string NameGcode
        //**************************************************************************
        {
            get
            {
                // Reports an empty name when the file is gone, so callers cannot tell an unset
                // path from a deleted file.
                if (!File.Exists(_PathGcode))
                    return "";
                else
                    return Path.GetFileName(_PathGcode);
            }
            set
            {
                this._NameGcode = value;
            }
        }
        //**************************************************************************
        public string PathGcode
        //**************************************************************************
        {
            get
            {
                if (!File.Exists(_PathGcode))
                    return "";
                else
                    return _PathGcode;
            }
            set
            {
                // Upper-casing both the value and the application path lets the $APPPATH token,
                // and the reverse replacement in GetCfg, match however either was typed. For
                // example, $apppath\Gcode\a.nc with application path C:\Us becomes
                // C:\US\GCODE\A.NC.
                value = value.ToUpper();
                value = value.Replace("$APPPATH", MyFunctions.MyManager.MyIsoUs.GetPathIsoUs.ToUpper());
                _PathGcode = value;
            }
        }
        //**************************************************************************
        public string Help
        //**************************************************************************
        {
            // Reads the button state rather than a field; DataInit sets the tooltip to a string,
            // so there is always one to return after construction.
            get { return _MyButton.ToolTip.ToString(); }
            set
            {
                _MyButton.ToolTip = value;
            }
        }
        //**************************************************************************
        public string ImagePath
        //**************************************************************************
        {
            get
            {
                // A missing image file reads as empty, and SetButton then skips the image row.
                if (!File.Exists(_ImagePath))
                    return "";
                else
                    return _ImagePath;
            }
            set
            {
                _ImagePath = value;
            }
        }
        //**************************************************************************
        public string ModeRun { get; set; }
        public string ExtInput { get; set; }

        /// <summary>
        /// Read-only; only SetFunction writes the backing field.
        /// </summary>
        public int ExtInputMask { get { return _ExtInputMask; } }

        //**************************************************************************
        public XmlElement GetCfg(XmlDocument _Doc)
        //**************************************************************************
        {
            // Produces the shape SetFunction reads: Title, ModeRun and ToolBar attributes on
            // FunctionSet, plus PathGcode, Help, Image and ExtInput children, each carrying a
            // Value attribute.
            XmlElement ConfigElement = _Doc.CreateElement("FunctionSet");
            ConfigElement.SetAttribute("Title", Title);
            ConfigElement.SetAttribute("ModeRun", ModeRun);
            ConfigElement.SetAttribute("ToolBar", ToolBar.ToString());

            XmlElement PathGcodeElement = _Doc.CreateElement("PathGcode");
            // PathGcode is upper case, so matching the upper-cased application path turns it back
            // into the $APPPATH form. A missing file is saved as an empty value.
            string SavePath = PathGcode.Replace(MyFunctions.MyManager.MyIsoUs.GetPathIsoUs.ToUpper(), "$APPPATH");
            PathGcodeElement.SetAttribute("Value", SavePath);
            ConfigElement.AppendChild(PathGcodeElement);

            XmlElement HelpElement = _Doc.CreateElement("Help");
            HelpElement.SetAttribute("Value", Help);
            ConfigElement.AppendChild(HelpElement);

            XmlElement ImageElement = _Doc.CreateElement("Image");
            ImageElement.SetAttribute("Value", ImagePath);
            ConfigElement.AppendChild(ImageElement);

            // Rebuilds the button content from the current fields; it may also place the button in
            // the toolbar while _FirstInsert is false.
            SetButton();

            XmlElement InputElement = _Doc.CreateElement("ExtInput");
            InputElement.SetAttribute("Value", ExtInput);
            ConfigElement.AppendChild(InputElement);

            return ConfigElement;
        }
        //**************************************************************************
        public void UpdateEnable()
        //**************************************************************************
        {
            // Three states. Running and not paused disables the button. Paused disables NORMAL
            // functions and enables the others, so a SCRIPT function stays usable during a pause.
            // Neither running nor paused enables the button.
            if (MyFunctions.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun && !MyFunctions.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusPause)
            {
                _MyButton.IsEnabled = false;
            }
            else
                if (MyFunctions.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusPause)
                {
                    if (ModeRun == "NORMAL")
                    {
                        _MyButton.IsEnabled = false;
                    }
                    else
                        _MyButton.IsEnabled = true;
                }
                else
                    if ( !MyFunctions.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun) _MyButton.IsEnabled = true;

        }
        //**************************************************************************
        public void RunCode()
        //**************************************************************************
        {
            string Msg1, Msg2;

            // An empty PathGcode means the configured file does not exist, so the message shows an
            // empty path between the brackets.
            if (PathGcode == "")
            {
                Msg1 = StyleProp.Locale.Instance["@_FILE NOT FOUND"];
                Msg1 = Msg1 + "\n -->[" + PathGcode + "]";
                Msg2 = StyleProp.Locale.Instance["@_ERROR"];
                System.Windows.MessageBox.Show(Msg1, Msg2, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
           
            // The whole file is sent as one string; read errors propagate to the caller.
            string _DataToSend = File.ReadAllText(PathGcode);
            bool _Ret;

            // Any ModeRun other than SCRIPT, including NORMAL, goes to MDI.
            if (ModeRun == "SCRIPT")
                _Ret = MyFunctions.MyUsEditor.RunScriptManagement(_DataToSend);
            else
                _Ret = MyFunctions.MyUsEditor.RunMdiManagement(_DataToSend);

            // A false return from the editor only shows the message; nothing is retried.
            if (!_Ret)
            {
                Msg1 = StyleProp.Locale.Instance["@_FUNCTION NOT EXECUTED"];
                Msg1 = Msg1 + "\n -->[" + PathGcode + "]";
                Msg2 = StyleProp.Locale.Instance["@_ERROR"];
                System.Windows.MessageBox.Show(Msg1, Msg2, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        //**************************************************************************
        private void DataInit()
        //**************************************************************************
        {
            // Defaults for a new, unconfigured function; the PathGcode setter used here needs
            // MyFunctions.MyManager.MyIsoUs to be available.
            ModeRun = "NORMAL";
            ExtInput = "";
            ImagePath = "";
            Help = "...";
            PathGcode = "";
            Title = "...";
            ToolBar = -1;
        }
        //**************************************************************************
        public bool SetFunction(XmlNode _Header)
        //**************************************************************************
        {
            // Title and ModeRun are required: a missing attribute makes GetNamedItem return null,
            // and the dereference throws, which the loaders catch. Both are upper-cased, so
            // ModeRun is compared with NORMAL and SCRIPT in upper case.
            this.Title = _Header.Attributes.GetNamedItem("Title").Value.ToString().ToUpper();
            this.ModeRun = _Header.Attributes.GetNamedItem("ModeRun").Value.ToString().ToUpper();
            try
            {
                // A missing or non-numeric ToolBar is not an error; the function just stays off
                // the toolbar.
                string _ToolBar = _Header.Attributes.GetNamedItem("ToolBar").Value.ToString().ToUpper();
                this.ToolBar = Int32.Parse(_ToolBar);
            }
            catch
            {
                this.ToolBar = -1;
            }

            XmlNode _CNode = _Header.SelectSingleNode("PathGcode");

            // The setter upper-cases the path and expands $APPPATH before the existence check
            // below.
            this.PathGcode = _CNode.Attributes.GetNamedItem("Value").Value.ToString().ToUpper();


            // A missing G-code file rejects the whole function. The message is shown and false is
            // returned before Help, Image, ExtInput or the button are set, and callers drop this
            // instance.
            if (!File.Exists(PathGcode))
            {
                string MsgErrGcode = StyleProp.Locale.Instance["@_FILE NOT FOUND"];
                MsgErrGcode = MsgErrGcode + "\n -->[" + PathGcode + "]";
                string MsgErrGcode1 = StyleProp.Locale.Instance["@_ERROR"];
                System.Windows.MessageBox.Show(MsgErrGcode, MsgErrGcode1, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            _CNode = _Header.SelectSingleNode("Help");

            // Help and Image nodes are required like PathGcode; a missing node makes the attribute
            // lookup throw.
            this.Help = _CNode.Attributes.GetNamedItem("Value").Value.ToString().ToUpper();

            _CNode = _Header.SelectSingleNode("Image");

            this.ImagePath = _CNode.Attributes.GetNamedItem("Value").Value.ToString().ToUpper();

            _CNode = _Header.SelectSingleNode("ExtInput");

            // ExtInput is the only optional child node; without it, ExtInput stays empty and the
            // mask stays zero.
            if (_CNode != null)
            {
                this.ExtInput = _CNode.Attributes.GetNamedItem("Value").Value.ToString().ToUpper();

                // Strips the prefix to get the input number. INPUT 3 leaves 3, giving mask 1 << 2
                // = 0x04, and INPUT 32 gives bit 31. A non-numeric remainder throws from
                // Convert.ToInt32.
                string value = this.ExtInput.Replace("INPUT ", "");
                if ( !string.IsNullOrEmpty( value ) )
                    this._ExtInputMask = 1 << (Convert.ToInt32(value) - 1);
            }

            // The button is built only after every field is known.
            SetButton();

            return true;
        }
        //**************************************************************************
        private string _Split(string _Data)
        //**************************************************************************
        {
            // Returns the text after the single '='; an input with no '=' or with more than one
            // gives an empty string.
            string[] _Res = _Data.Split('=');

            if (_Res.Length != 2) return "";
            else return _Res[1];
        }
        //**************************************************************************
        private void SetButton()
        //**************************************************************************
        {
            // Each call replaces the button content with a two-row grid: the image in the upper
            // row and the title below.
            _MyButton.Background = System.Windows.Media.Brushes.GreenYellow;

            Grid MyGrid = new Grid();
            MyGrid.Margin = new Thickness(0, 0, 0, 0);

            RowDefinition Riga0 = new RowDefinition();
            Riga0.Height = new GridLength(1, GridUnitType.Star);
            MyGrid.RowDefinitions.Add(Riga0);
            RowDefinition Riga1 = new RowDefinition();
            // Star sizes 1 and 0.3 give the title row 0.3/1.3 of the height, about 23%.
            Riga1.Height = new GridLength(0.3, GridUnitType.Star);
            MyGrid.RowDefinitions.Add(Riga1);

            if (!string.IsNullOrEmpty(ImagePath))
            {
                Image MyImage = new Image();

                // An unreadable or invalid image leaves the upper row empty instead of failing the
                // function.
                try
                {
                    MyImage.Source = new BitmapImage(new Uri(ImagePath, UriKind.Absolute));
                    Grid.SetColumn(MyImage, 0);
                    Grid.SetRow(MyImage, 0);
                    MyGrid.Children.Add(MyImage);
                }
                catch
                {
                }               
            }

            Label MyLabel = new Label();
            MyLabel.Foreground = Brushes.Black;
            MyLabel.Content = Title;
            MyLabel.Padding = new Thickness(0);
            MyLabel.FontSize = 10;
            MyLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            Grid.SetColumn(MyLabel, 0);
            Grid.SetRow(MyLabel, 1);

            MyGrid.Children.Add(MyLabel);
            _MyButton.Content = MyGrid;
            _MyButton.Margin = new Thickness(3, 3, 3, 3);
            _MyButton.Cursor = Cursors.Hand;

            // The shared button style comes from the functions window, so it is applied only while
            // that window exists; otherwise the button keeps the background set above.
            if(MyFunctions.FunctionsWin != null )
                _MyButton.Style = MyFunctions.FunctionsWin._ButtonStyle;

            // Toolbar placement needs a slot number and _FirstInsert still false. The window's
            // LoadCfg sets the flag, and functions built after that are neither placed nor added
            // to MyToolBar. MyToolBar is the list the owner refreshes on CNC state changes.
            if (ToolBar != -1)
            {
                if (!MyFunctions._FirstInsert)
                {
                    MyFunctions.MyManager.MyIsoUs.UsUtility.PutInToolBar(ToolBar, _MyButton);
                    MyFunctions.MyToolBar.Add(this);
                }
                    
            }
        }
    }
}
