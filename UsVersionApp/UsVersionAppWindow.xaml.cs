/*
 * Shows the CNC version string in a small window styled from a shared, named style set. The
 * constructor collects the styleable controls under MyGrid and binds each one's Style to the
 * matching CmdObj property. It then takes the shared panel styles and applies the saved style set,
 * whose CmdObj updates restyle the controls through those bindings. Closing the window clears the
 * owner's reference so another window can be opened.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using System.Windows.Media;





namespace UsVersionApp
{
    public partial class UsVersionAppWindow : Window
    {
        GestUsVersionApp MyGest;

        private System.Windows.Media.ImageBrush _BtnExit = new System.Windows.Media.ImageBrush();
        private StyleProp.PanelStyle MyPanelStyle;
        private CmdObj MyCmdObj;

        private List<StyleProp.AutomaticSetBinding> MyObjBind = new List<StyleProp.AutomaticSetBinding>();
        private System.Globalization.NumberFormatInfo ni = new System.Globalization.NumberFormatInfo();
      

        public UsVersionAppWindow(GestUsVersionApp _MyGest)
        {

            // Inizializo
            MyGest = _MyGest;

            // Versione grafica
            InitializeComponent();

            MyPanelStyle = new StyleProp.PanelStyle();
            MyCmdObj = new CmdObj();

            // Collego stile default ai controlli
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            // Must come before InitStyle, because SetStyle looks style sets up in MyPanelStyle and
            // this line replaces the instance made above with the shared one.
            DynamicLoadStyles();
            InitStyle();

            SetToolTip();

            Translate();

            // Info Trasmissione Sistema
            string tmpLine = MyGest.MyManager.MyIsoUs.MyMaster.GetLink.MyCpu.GetMyFixed.CncVersion;
            // A null or empty version string shows a fixed placeholder instead.
            if (string.IsNullOrEmpty(tmpLine)) LblApp.Content = "No Version Define";            
            else LblApp.Content = tmpLine;
       }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MyWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
           
            // Clearing the reference lets the owner's ShowWindow open a new window later.
            MyGest.VersionAppWin = null;

        }

        private void DynamicLoadStyles()
        {

            StyleProp.UsStyles MyUsStyles = StyleProp.UsStyles.Instance;
            MyPanelStyle = MyUsStyles.MyPanelStyle;

        }

        private void SetToolTip()
        {
            BtnExit.ToolTip = StyleProp.Locale.Instance["@_EXIT"];
           

        }

        private void Translate()
        {
        
        }
        private void InitStyle()
        {
            // Reads the saved style set name for this CNC index, with UsGreen.xaml passed as the
            // default, and applies it.
            SetStyle(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style",
              "UsGreen.xaml", MyGest.MyManager.MyIsoUs.GetIndexCnC));

        }


        internal void SetStyle(string NameStyle)
        {
            // Registro su file environment            
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyGest.MyManager.MyIsoUs.GetIndexCnC);

            // carico tutti gli stili presenti nel file selezionato
            object _Value = new object();
            // Each named entry is cast to Style and stored in CmdObj, whose change notices restyle
            // the bound controls; an entry of another type makes the cast throw.
            _Value = MyPanelStyle[NameStyle][("MainGridStyle")];
            MyCmdObj.UsGridStyle = (Style)_Value;            

            // Pulsanti Comando
            _Value = MyPanelStyle[NameStyle][("ButtonCommandsStyle")];
            MyCmdObj.UsButtonCommandsStyle = (Style)_Value;

            _Value = MyPanelStyle[NameStyle][("PlugInButton")];
            MyCmdObj.UsPlugInButtonStyle = (Style)_Value;
            _Value = MyPanelStyle[NameStyle][("TextBoxStyle")];
            MyCmdObj.UsTextBox = (Style)_Value;
            _Value = MyPanelStyle[NameStyle][("BorderNameAxesStyle")];
            MyCmdObj.UsBorderNameAxesStyle = (Style)_Value;
            _Value = MyPanelStyle[NameStyle][("LabelNameAxesStyle")];
            MyCmdObj.UsLabelNameAxesStyle = (Style)_Value;
            _Value = MyPanelStyle[NameStyle][("LabelStyle")];
            MyCmdObj.UsLabelStyle = (Style)_Value;
            _Value = MyPanelStyle[NameStyle][("LabelCommandsStyle")];
            MyCmdObj.UsLabelCommandsStyle = (Style)_Value;

            try
            {
                // Carico immagini Background               

                _Value = MyPanelStyle[NameStyle][("ButtonGenericExit")];
                // The entry is a Label whose Content holds an image file name.
                Label BtnExitImage = (Label)_Value;
                // Example: with current directory C:\App and content Exit.png, the image loads
                // from C:\App\UsStyles\Images\Exit.png. The path follows the process's current
                // directory.
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + BtnExitImage.Content.ToString(), UriKind.Absolute));

                BtnExit.Background = _BtnExit;

            }
            catch (Exception e)
            {
                // Any failure here is rethrown as a plain Exception carrying only the original
                // message.
                throw new Exception("UsLaserRect Image Load Error: " + e.Message);
            }


        }

        private void SetBinding()
        {
            StyleProp.GetAllBinding MyGetAllBinding = new StyleProp.GetAllBinding(MyGrid, MyObjBind);
        }

        private void SetAllStyleBinding(List<StyleProp.AutomaticSetBinding> MyList)
        {
            Binding BindStyle;
            for (int i = 0; i < MyList.Count; i++)
            {
                // Each entry's BindingName must name a CmdObj property, such as UsLabelStyle, for
                // the Style binding to resolve.
                BindStyle = new Binding(MyList[i].BindingName);
                BindStyle.Source = MyCmdObj;
                // Each object must be a FrameworkElement; otherwise P is null and the next line
                // throws.
                FrameworkElement P = MyList[i].GetObjType as FrameworkElement;
                P.DataContext = MyCmdObj;
                P.SetBinding(FrameworkElement.StyleProperty, BindStyle);
            }
        }





    }

}
