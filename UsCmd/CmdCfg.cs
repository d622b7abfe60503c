/*
 * Represents one configurable command shown as a WPF toolbar button. SetCmd reads a command node
 * from XML, fills the properties, hooks the command to an input or handwheel slot in the owning
 * GestUsCmd, and then calls _SetButton to build the button. GetCfg writes the same properties back
 * into an equivalent node. A click, an external input or a handwheel ends in _RunCommand, which
 * hands the binary name, a mode code and the parameter values to the command manager reached
 * through MyCmd. UpdateEnable and StateLed are called from outside to keep the button state and
 * its LED in step with the machine status.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.IO;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using StyleProp;

namespace UsCmd
{
    public class CmdCfg
    {
        /// <summary>
        /// Owning manager; its folders, slot arrays, styles, LED images and status objects are read
        /// and written throughout, so it must be set before any property setter runs.
        /// </summary>
        internal GestUsCmd MyCmd;
        private string _ImagePath;
        internal System.Windows.Controls.Button _MyButton;
        private string _CmdBinName;//nombre del ejecutable asociado al comando
        /// <summary>
        /// Position of this command in the owner, passed back to StartLongClick so the owner knows
        /// which button started the press.
        /// </summary>
        private int Index;
        /// <summary>
        /// Fixed "." decimal and "," group separators, so parameter values are parsed and written
        /// the same way whatever the machine culture is; for example "1,234.5" parses to 1234.5.
        /// </summary>
        internal System.Globalization.NumberFormatInfo NewProvider = new System.Globalization.NumberFormatInfo();
        private string[] _CmdParametersName;
        /// <summary>
        /// Open parameter window, if any; ShowPar uses it to allow only one window at a time.
        /// </summary>
        internal CmdParWindow MyParWindow = null;
        internal System.Windows.Controls.Image ImgLed;
        /// <summary>
        /// Zero-based output number taken from ExtOutput, or -1 when the command has no output; a
        /// value above -1 makes _SetButton add an LED image.
        /// </summary>
        public int ExtOutputVal = -1;
        //-----------------------------------------------------
        public CmdCfg(GestUsCmd _MyCmd, int _Index)//constructor del comando
        {
            // MyCmd and _MyButton are set before _DataInit because its ImagePath setter reads the
            // owner's image folder and its Help setter writes the button tooltip.
            MyCmd = _MyCmd;
            Index = _Index;
            _MyButton = new Button();
            NewProvider.NumberDecimalSeparator = ".";
            NewProvider.NumberGroupSeparator = ",";
            _DataInit();
            FitPar = "....";
        }
        //-------------------------------------------------------
        private void _MyButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)//evento que detecta que el boton del comando está pulsado
        {
            // PreviewMouseDown is raised before Click, so the owner's long-click timer is already
            // running when _MyButton_Click decides whether to run the command.
            if (e.LeftButton == MouseButtonState.Pressed) MyCmd.StartLongClick(Index);
        }
        //---------------------------------------------------------
        private void _MyButton_MouseRightButtonDown(object sender,MouseButtonEventArgs e)//Evento que detecta que se ha pulsado el boton derecho del raton
        {
            ShowPar();
        }
        //------------------------------------------------------------
        private void _MyButton_Click(object sender, RoutedEventArgs e)//Evento que detecta que se ha hecho el click sobre el boton del comando
        {
            // A press the owner has marked as a long click only clears the flag and does not run
            // the command; a short press runs it.
            MyCmd.StopLongClick();//Para el timer que marca el inicio del modo longclick
            if (MyCmd.IsLongClick) MyCmd.IsLongClick = false;
            else _RunCommand();//Ejecuta el comando asociado
        }
        //-------------------------------------------------------------
        public string CmdBinName
        {
            get
            {
                // The getter doubles as an existence check: with a path of C:\Cmd and name ABC it
                // looks for C:\Cmd\ABC.usb and returns "" if that file is missing, so callers test
                // for "" rather than calling File.Exists themselves.
                if (!File.Exists(MyCmd._PathCmdBin + "\\" + _CmdBinName + ".usb")) return "";///si el ejecutable del comando no se encuentra, retorna vacio
                else return _CmdBinName;
            }
            set
            {
                 _CmdBinName=value;
            }
        }
        //------------------------------------------------------------------
        public double[] CmdParamatersValue { get; set; }//valor/es del parámetro del comando. Mirar CmdMang.cs
        //-----------------------------------------------------------------//los nombres de los parametros
        public string[] CmdParametersName
        {
            get
            {
                return _CmdParametersName;
            }
            set
            {
                // The names are also pushed to the owner's shared command object, so whichever
                // command sets them last is the one the owner holds.
                _CmdParametersName = value;
                MyCmd.MyCmdObj.ParametersName = value;
            }
        }
        //---------------------------------------------------------------
        public string Help
        {
            get
            {
                return _MyButton.ToolTip.ToString();
            }
            set
            {
                _MyButton.ToolTip = value;//el texto de ayuda es mostrado en el tooltip del boton
            }
        }
        //---------------------------------------------------------------
        public string FitPar{ get; set; }//el ajuste del parámetro, es decir si es entero o con 4 decimales
        public string Title{ get; set; }//El texto del comando mostrado en la barra de botones
        public int ToolBar { get; set; }//la barra de botones de la aplicación ultrasoft donde se coloca el comando
        internal string ImagePath//La dirección en la que se encuentra la imagen a mostrar en el botón del comando
        {
            get
            {
                // Returns "" when the file is missing; because the setter always prepends the
                // folder, an empty value gives a folder path, which File.Exists reports as false,
                // so it also reads back as "".
                if (!File.Exists(_ImagePath)) return "";
                else return _ImagePath;
            }
            set
            {
                // Only a file name is expected here; GetCfg strips the folder again with
                // Path.GetFileName, so load and save round-trip the name.
                _ImagePath = MyCmd._ImagesLocalFolder + "\\" + value;
            }
        }//--------------------------------------------------------------
        public string FullImagePath { get; set; }//el nombre del fichero con la imagen
        public string ModeRun { get; set; }//el modo de ejecución del comando
        public string ExtInput { get; set; }//Como se solicita la ejecución del comando
        public string ExtOutput { get; set; }//Como trata el comando las salidas que puede generar
        //------------------------------------------------------------------
        internal void ShowPar()//Mostrar la ventana con los parámetros del comando
        {
            // Commands without parameters never open the window, and a second request is ignored
            // while a window is already open.
            if ((CmdParamatersValue == null))
                return;
            if (MyParWindow != null) return;
            MyParWindow = new CmdParWindow(this);
            // The window's owner is the main window, reached through the Tag of the manager's
            // object and cast to Window.
            MyParWindow.Owner = (Window)MyCmd.MyManager.MyIsoUs.Tag;
            MyParWindow.Show();
        }
        //-------------------------------------------------------------------
        internal void Close()
        {
            if (MyParWindow != null) MyParWindow.Close();
        }
        //----------------------------------------------
        internal bool _RunCommand()//Ejecuta el comando
        {
            bool Async; 
            if (CmdBinName == "")
            {
                string SAux = Locale.Instance["@_FILE NOT FOUND"];
                SAux = SAux + "\n -->CMD[" + CmdBinName + "]";
                string SAux2 = Locale.Instance["@_ERROR"];
                MessageBox.Show(SAux, SAux2,MessageBoxButton.OK,MessageBoxImage.Hand);//comprueba que el ejecutable del comando está disponible
                return false;
            }
            int ERes = 0;
            // NOCKRUN, NOCKSCRIPT and TASK2 run synchronously; every other mode, including the
            // default RUN, runs asynchronously.
            if ((ModeRun == "NOCKRUN") || (ModeRun=="NOCKSCRIPT")||(ModeRun== "TASK2")) Async = false; else Async = true;//se comprueba si se debe ejecutar asincronamente
            if ((ModeRun == "SCRIPT") || (ModeRun == "NOCKSCRIPT")) ERes = 1;//Solo se pueden ejecutar comandos de tipo SCRIPT si el CNC está en status parada
            // The else belongs to the inner if, so TASK2 gives a code of 3 only while the status
            // reports run and 0 otherwise. For example, SCRIPT gives Async true and code 1,
            // NOCKSCRIPT gives Async false and code 1, and RUN gives Async true and code 0.
            if (ModeRun == "TASK2") if (MyCmd.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun)ERes=3;//Solo se ejecuta si la máquina está en ejecución
                else{
                    ERes = 0;
                }
            UsWork.UsCmdManagerCs.CmdResult ResCmd = MyCmd.MyManager.MyIsoUs.UsCmdManager.RunCmd(CmdBinName, ERes, CmdParamatersValue, Async);
            // Any result other than CmdRunOk shows an error and returns false; RunFromInput
            // depends on that false.
            if (ResCmd != UsWork.UsCmdManagerCs.CmdResult.CmdRunOk)
            {
                 string SAux = Locale.Instance["@_CMD NOT EXECUTED"];
                 SAux = SAux + "\n -->CMD[" + CmdBinName + "]";
                 string SAux2 = Locale.Instance["@_ERROR"];
                 MessageBox.Show(SAux, SAux2, MessageBoxButton.OK, MessageBoxImage.Hand);
                 return false;
            }
            return true; 
        }
        //------------------------------------------------------
        internal bool SetCmd(XmlNode _Header)
        {
            // Attributes and child nodes are read with no null checks, so a missing one throws and
            // ends in the catch below, which shows the exception text. Properties already set
            // before the failure keep their new values.
            try
            {
                Title = _Header.Attributes.GetNamedItem("Title").Value.ToString().ToUpper();
                ModeRun = _Header.Attributes.GetNamedItem("ModeRun").Value.ToString().ToUpper();
                string SAux = _Header.Attributes.GetNamedItem("ToolBar").Value.ToString().ToUpper();
                ToolBar = Int32.Parse(SAux);
                XmlNode Node = _Header.SelectSingleNode("CmdBinName");
                string SAux2=Node.Attributes.GetNamedItem("Value").Value.ToString().ToUpper();
                // Assigning and then reading back through the getter checks that the binary
                // exists; the message shows the requested name because the getter now returns "".
                CmdBinName = SAux2;//solo correcto si existe
                if (CmdBinName == "")
                {
                    string SAux3 = Locale.Instance["@_FILE NOT FOUND"];
                    SAux3 = SAux3 + "\n -->CMD[" + SAux2 + "]";
                    string SAux4 = Locale.Instance["@_ERROR"];
                    MessageBox.Show(SAux3, SAux4, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
                Node = _Header.SelectSingleNode("Help");
                Help = Node.Attributes.GetNamedItem("Value").Value.ToString().ToUpper();
                Node = _Header.SelectSingleNode("Image");
                ImagePath = Node.Attributes.GetNamedItem("Value").Value.ToString().ToUpper();
                Node = _Header.SelectSingleNode("ExtInput");
                ExtInput = Node.Attributes.GetNamedItem("Value").Value.ToString().ToUpper();
                // Values are upper-cased before they are tested, so matching is case-insensitive.
                // "INPUT 5" becomes 5, then slot 4 of MyInputOn, which will call RunFromInput;
                // only INPUT 1 to 32 are accepted.
                if (ExtInput.Contains("INPUT"))//si su ejecución depende de una entrada
                {
                    string Saux = ExtInput.Replace("INPUT ", "");
                    int NAux;
                    try
                    {
                        NAux = Int32.Parse(Saux);
                    }
                    catch
                    {
                        // A malformed number returns false with no message, unlike the other
                        // failures.
                        return false;
                    }
                    NAux = NAux - 1;
                    if ((NAux < 0) || (NAux > 31)) return false;
                    MyCmd.MyInputOn[NAux] = new GestUsCmd.DInputOn(RunFromInput);
                }
                else
                {
                    if (ExtInput.Contains("WHCF"))//si su ejecución depende de un handWheel
                    {
                        string Saux = ExtInput.Replace("WHCF ","");
                        int NAux;
                        try
                        {
                            NAux = Int32.Parse(Saux);
                        }
                        catch
                        {
                            return false;
                        }
                        NAux = NAux - 1;
                        // Handwheels are numbered 1 to 4; "WHCF 2" registers RunFromHw in
                        // MyHwFOn[1].
                        if ((NAux < 0) || (NAux > 3)) return false;
                        MyCmd.MyHwFOn[NAux] = new GestUsCmd.DHwFOn(RunFromHw);
                    }
                }
                Node = _Header.SelectSingleNode("ExtOutput");
                // ExtOutput is optional. If the node is absent, the value "" from _DataInit is
                // kept and ExtOutputVal stays -1.
                if (Node != null)
                {
                    ExtOutput = Node.Attributes.GetNamedItem("Value").Value.ToString().ToUpper();
                    if (ExtOutput.Contains("OUTPUT"))
                    {
                        string Saux = ExtOutput.Replace("OUTPUT ", "");
                        int NAux;
                        try
                        {
                            NAux = Int32.Parse(Saux);
                        }
                        catch
                        {
                            return false;
                        }
                        NAux = NAux - 1;
                        // "OUTPUT 32" gives ExtOutputVal 31; any value outside 1 to 32 fails the
                        // whole load.
                        if ((NAux < 0) || (NAux > 31)) return false;
                        ExtOutputVal = NAux;
                    }
                }

                XmlNodeList NodeL = _Header.SelectNodes("CmdParameter");
                // With no CmdParameter nodes both arrays become null. This disables ShowPar, and
                // GetCfg then writes no parameter nodes.
                if (NodeL.Count > 0)
                {
                    CmdParamatersValue = new double[NodeL.Count];
                    CmdParametersName = new string[NodeL.Count];
                }
                else
                {
                    CmdParamatersValue = null;
                    CmdParametersName = null;
                }
                for(int il=0;il<NodeL.Count;il++)//Se actualizan los parámetros del comando
                {
                    string Saux=NodeL[il].Attributes.GetNamedItem("Value").Value.ToString();
                    CmdParametersName[il] =NodeL[il].Attributes.GetNamedItem("Name").Value.ToString();
                    try
                    {
                        // The value is parsed with the fixed provider, so "2.5" is read as 2.5 on
                        // every culture.
                        CmdParamatersValue[il] = Double.Parse(Saux, NewProvider);
                    }
                    catch
                    {
                        return false;
                    }
                }
                // The button is built only after every field is loaded, because the layout depends
                // on ImagePath, ExtOutputVal, Title and ToolBar.
                _SetButton();
            }
            catch (Exception e)
            {
                string SAux = Locale.Instance["@_ERROR"];
                MessageBox.Show(e.Message, SAux, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            return true;
        }
        //--------------------------------------------------------
        internal void RunFromHw()//Lanza la ejecución del comando caso de que se trate de un comando asociado a un handWheel
        {
            // Handwheel requests are dropped while the owner has handwheels disabled.
            if (MyCmd.HwDisabled) return;
            _RunCommand();
        }
        //--------------------------------------------------------
        internal void RunFromInput()//Lanza la ejecución del comando caso de que se trate de un comando asociado a una entrada
        {
            // When the run fails, the owner's enable timer is checked, and a failure also still
            // shows the error message from _RunCommand.
            if (!_RunCommand()) MyCmd._CheckEnableTimer();
        }
        //--------------------------------------------------------
        private void _SetButton()//rutina que actualiza y maqueta el botón del comando
        {
            // MainG stacks the picture area over the title with star heights 1 and 0.4, so the
            // picture takes about 71% and the title about 29%. UGrid is a fixed 150 by 100 area
            // split 30/90/30 pixels across three columns.
            Grid MainG = new Grid();
            Grid UGrid = new Grid();
            MainG.Margin = new Thickness(0, 0, 0, 0);
            UGrid.Margin = new Thickness(0, 0, 0, 0);
            UGrid.Height = 100;
            UGrid.Width = 150;
            RowDefinition RowDef = new RowDefinition();
            RowDef.Height = new GridLength(1, GridUnitType.Star);
            MainG.RowDefinitions.Add(RowDef);
            RowDef = new RowDefinition();
            RowDef.Height = new GridLength(0.4, GridUnitType.Star);
            MainG.RowDefinitions.Add(RowDef);
            ColumnDefinition ColDef = new ColumnDefinition();
            ColDef.Width = new GridLength(0.2, GridUnitType.Star);
            UGrid.ColumnDefinitions.Add(ColDef);
            ColDef = new ColumnDefinition();
            ColDef.Width = new GridLength(0.6, GridUnitType.Star);
            UGrid.ColumnDefinitions.Add(ColDef);
            ColDef = new ColumnDefinition();
            ColDef.Width = new GridLength(0.2, GridUnitType.Star);
            UGrid.ColumnDefinitions.Add(ColDef);
            if (ImagePath !="")
            {
                System.Windows.Controls.Image MyImage = new System.Windows.Controls.Image();
                try
                {
                    MyImage.Source = new BitmapImage(new System.Uri(ImagePath, UriKind.Absolute));
                    Grid.SetColumn(MyImage, 1);
                    Grid.SetRow(MyImage, 0);
                    UGrid.Children.Add(MyImage);
                }
                catch { }
            }
            if (ExtOutputVal > -1)
            {
                ImgLed = new System.Windows.Controls.Image();
                ImgLed.Source = MyCmd.LedOff.Source;
                // With an image, the LED sits in the top right of the narrow right column; without
                // one, it takes the middle column.
                if (ImagePath != "")
                {
                    ImgLed.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    ImgLed.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    ImgLed.Stretch = Stretch.Uniform;
                    Grid.SetColumn(ImgLed, 2);
                    Grid.SetRow(ImgLed, 0);
                }
                else
                {
                    Grid.SetColumn(ImgLed, 1);
                    Grid.SetRow(ImgLed, 0);
                }
                UGrid.Children.Add(ImgLed);
            }
            // The Viewbox, which scales the fixed 150 by 100 grid to the button size, is added
            // only when there is an image or an LED; otherwise the button shows only its title.
            if ((string.IsNullOrEmpty(ImagePath)) && (ExtOutputVal == -1))
            {
            }
            else
            {
                Viewbox MyView = new Viewbox();
                MyView.Margin = new Thickness(0, 0, 0, 0);
                Grid.SetColumn(UGrid, 0);
                Grid.SetRow(UGrid, 0);
                MyView.Child = UGrid;
                MainG.Children.Add(MyView);
            }
            Label MyL = new Label();
            MyL.Style = MyCmd.MyCmdObj.UsLabelStyle;
            MyL.Content = Title;
            MyL.Padding = new Thickness(0);
            MyL.FontSize = 10;
            MyL.HorizontalAlignment=System.Windows.HorizontalAlignment.Center;
            Grid.SetColumn(MyL, 0);
            Grid.SetRow(MyL, 1);
            MainG.Children.Add(MyL);
            _MyButton.Content = MainG;
            _MyButton.Margin = new Thickness(3, 3, 3, 3);
            _MyButton.Cursor = System.Windows.Input.Cursors.Hand;
            _MyButton.Style = MyCmd._ButtonStyle;
            // ToolBar -1, the default from _DataInit, means the button is not placed on any
            // toolbar.
            if (ToolBar != -1)
                if (!MyCmd._FirstInsert)
                {
                    MyCmd.MyManager.MyIsoUs.UsUtility.PutInToolBar(ToolBar, _MyButton);//Esto coloca el boton del comando en la barra de herramientas asociada, eso no coloca el boton físicamente en la barra de herramientas, ya que para eso lo que hay que hacer es un reajuste de la toolbar. Mirar CmdMang.cs Uso de MyCmd.MyToolBar
                    MyCmd.MyToolBar.Add(this);
                }
            // Handlers are attached on each call to _SetButton.
            _MyButton.MouseRightButtonDown += new MouseButtonEventHandler(_MyButton_MouseRightButtonDown);
            _MyButton.PreviewMouseDown += new MouseButtonEventHandler(_MyButton_PreviewMouseDown);
            _MyButton.Click += new RoutedEventHandler(_MyButton_Click);
        }
        //------------------------------------------------------
        public void StateLed(bool state)//estado del led del botón del comando: state True-> On, False->Off
        {
            // Commands without an output have no LED, so the call does nothing for them.
            if (ImgLed == null) return;
            if (state) ImgLed.Source = MyCmd.LedOn.Source; else ImgLed.Source = MyCmd.LedOff.Source;
        }
        //------------------------------------------------------
        private void _DataInit()//inicialización del comando asociado
        {
            // Defaults used until SetCmd runs. ToolBar -1 keeps the button off every toolbar, and
            // the empty ImagePath reads back as "".
            ModeRun = "RUN";
            ExtInput = "";
            ExtOutput = "";
            ImagePath = "";
            Help = "...";
            CmdBinName = "";
            Title = "...";
            ToolBar = -1;
        }
        //---------------------------------------------------------
        internal XmlElement GetCfg(XmlDocument _Doc)
        {
            // Writes the node shape that SetCmd reads. Because the CmdBinName and ImagePath
            // getters return "" for missing files, a missing binary or image is saved as an empty
            // value.
            XmlElement Node = _Doc.CreateElement("CmdSet");
            Node.SetAttribute("Title", Title);
            Node.SetAttribute("ModeRun", ModeRun);
            Node.SetAttribute("ToolBar", ToolBar.ToString());
            XmlElement NodeC = _Doc.CreateElement("CmdBinName");
            NodeC.SetAttribute("Value", CmdBinName);
            Node.AppendChild(NodeC);
            NodeC = _Doc.CreateElement("Help");
            NodeC.SetAttribute("Value", Help);
            Node.AppendChild(NodeC);
            NodeC = _Doc.CreateElement("Image");
            NodeC.SetAttribute("Value", System.IO.Path.GetFileName(ImagePath));
            Node.AppendChild(NodeC);
            NodeC = _Doc.CreateElement("ExtInput");
            NodeC.SetAttribute("Value", ExtInput);
            Node.AppendChild(NodeC);
            NodeC = _Doc.CreateElement("ExtOutput");
            NodeC.SetAttribute("Value", ExtOutput);
            Node.AppendChild(NodeC);

            if (CmdParamatersValue != null)
            {
                for (int il = 0; il < CmdParamatersValue.Length; il++)
                {
                    XmlElement NodeP = _Doc.CreateElement("CmdParameter");
                    NodeP.SetAttribute("Name", CmdParametersName[il]);
                    // Written with the same fixed provider used to parse it, so a saved value
                    // reads back unchanged on any culture.
                    NodeP.SetAttribute("Value", CmdParamatersValue[il].ToString(NewProvider));
                    Node.AppendChild(NodeP);
                }
            }
            return Node;
        }
        //-----------------------------------------------------
        internal void UpdateEnable()//actualiza el Enable del boton del comando
        {
            // Checked in this order. A TASK2 command is enabled while running. Otherwise, running
            // without pause disables the button. A pause disables only NORMAL commands and enables
            // the others. A status that is not running enables the button.
            if ((ModeRun == "TASK2") && (MyCmd.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun))
            {
                _MyButton.IsEnabled = true;
            }
            else
                if ((MyCmd.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun) && (!MyCmd.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusPause))
                {
                    _MyButton.IsEnabled = false;
                }
                else
                    if (MyCmd.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusPause)
                    {
                        if (ModeRun == "NORMAL")
                        {
                            _MyButton.IsEnabled = false;
                        }
                        else { _MyButton.IsEnabled = true; }
                    }
                    else
                        if (!MyCmd.MyManager.MyIsoUs.UsCnCStatusWord.IsStatusRun) _MyButton.IsEnabled = true;
        }
    }
}
