using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UsCmd
{
    /// <summary>
    /// Interaction logic for CmdParWindow.xaml
    /// </summary>
    public partial class CmdParWindow : Window
    {
        /// <summary>
        /// CmdCfg
        /// </summary>
        private CmdCfg MyCfg = null;

        /// <summary>
        /// Image Buttons
        /// </summary>
        private ImageBrush _BtnExit = new ImageBrush();
        private ImageBrush _BtnOk = new ImageBrush();

        /// <summary>
        /// Objects To Bind to translate all strings in all language
        /// </summary>
        List<StyleProp.AutomaticSetBinding> MyObjBind = new List<StyleProp.AutomaticSetBinding>();

        /// <summary>
        /// Matrice dei TextBox per l'inserimento dei dati
        /// </summary>
        private TextBox[] _ParValue;
        /// <summary>
        /// Matrice di visibilità delle Grid
        /// </summary>
        private Visibility[] _GridVis = new Visibility[10];

        /// <summary>
        /// MyCmd is read through MyCfg, so MyCfg must be set before the data context.
        /// _SetVisibility uses the TxtPar boxes and MyGrid, so it must follow InitializeComponent.
        /// </summary>
        public CmdParWindow(CmdCfg _MyCfg)
        {
            // Sources
            MyCfg = _MyCfg;

            // Data Context
            this.DataContext = MyCmd.MyCmdObj;

            // Align to All Component
            this.InitializeComponent();

            // SetVisibility
            _SetVisibility();

            // Tool Tip
            SetToolTip();

            //Translate Command 
            Translate();

            // Set All Bindings
            SetBinding();
            // Set All Style Bindings
            SetAllStyleBinding(MyObjBind);

            // Init Style Command
            InitStyle();

            // Init Message
            _InitMessage();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            _CopyPar();
            this.Close();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clears the back-reference held by the CmdCfg, whichever way the window is closed.
        /// </summary>
        private void WinPar_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MyCfg.MyParWindow = null;
        }

        /// <summary>
        /// Classe GestUsCmd
        /// </summary>
        private GestUsCmd MyCmd
        {
            get { return (MyCfg.MyCmd); }
        }

        private void GetDouble_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox sd = (TextBox)sender;
            MyCmd.MyManager.MyIsoUs.UsUtility.CheckIsNumeric(e, sd.Text, true, true);
        }
        private void _InitMessage()
        {
            MyCmd.MyCmdObj.ParametersName = MyCfg.CmdParametersName;
        }

        /// <summary>
        /// Parses each box with MyCfg.NewProvider, the same provider used to fill the boxes, so the
        /// number format round-trips. Text that fails to parse leaves the old value without notice.
        /// </summary>
        private void _CopyPar()
        {
            for (int i = 0; MyCfg.CmdParamatersValue != null && i < MyCfg.CmdParamatersValue.Length; i++)
            {
                try
                {
                    MyCfg.CmdParamatersValue[i] = double.Parse(_ParValue[i].Text, MyCfg.NewProvider);
                }
                catch
                {
                }
            }
            // SaveCfg writes and reloads the whole command list, not just these parameters, and it
            // runs even when the parameter array is null.
            MyCmd.SaveCfg();
            this.Close();
        }

        /// <summary>
        /// With no parameter array, the method returns before _ParValue is created and GridVis is
        /// published.
        /// </summary>
        private void _SetVisibility()
        {
            if (MyCfg.CmdParamatersValue == null) return;

            // Inizializzo la matrice
            _ParValue = new TextBox[10];
            _ParValue[0] = TxtPar1;
            _ParValue[1] = TxtPar2;
            _ParValue[2] = TxtPar3;
            _ParValue[3] = TxtPar4;
            _ParValue[4] = TxtPar5;
            _ParValue[5] = TxtPar6;
            _ParValue[6] = TxtPar7;
            _ParValue[7] = TxtPar8;
            _ParValue[8] = TxtPar9;
            _ParValue[9] = TxtPar10;

            // Azzero la visibilità delle righe
            for (int i = 0; i < _GridVis.Length; i++) _GridVis[i] = Visibility.Hidden;
                
            // rendo visibili le entry date
            for(int i = 0 ; i < MyCfg.CmdParamatersValue.Length ; i ++)
            {
                // Only ten boxes exist and this line sits outside the try, so more than ten
                // parameters throws IndexOutOfRangeException.
                _GridVis[i] = Visibility.Visible;
                try
                {
                    _ParValue[i].Text = MyCfg.CmdParamatersValue[i].ToString(MyCfg.NewProvider);
                }
                catch
                {
                    // Any formatting failure shows 0.
                    _ParValue[i].Text = "0";
                }
            }
            double CurH = 0;
            // Removes unused parameter rows from the highest index down so lower indices stay
            // valid; the last row is never removed. With 12 rows and 3 parameters, rows 10 down to
            // 3 go and the window shrinks by 8 × 30 = 240.
            for (int i = MyGrid.RowDefinitions.Count - 2; i >= MyCfg.CmdParamatersValue.Length; i--)
            {
                MyGrid.RowDefinitions.RemoveAt(i);
                CurH += 30;
            }
            this.Height -= CurH;
            // The array is assigned as a whole, after every entry is set.
            MyCmd.MyCmdObj.GridVis = _GridVis;
        }

        /// <summary>
        /// Inizializzazione dello stile attivo + caricamento delle immagini
        /// </summary>
        /// <param name="NameStyle">Nome dello stile</param>
        private void SetStyle(String NameStyle)
        {
            // Stili
            StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyCmd.MyManager.MyIsoUs.GetIndexCnC);
            Object temp;
            Label L1;

            // SetStyles
            temp = MyCmd.MyPanelStyle[NameStyle]["MainGridStyle"];
            MyCmd.MyCmdObj.UsGridStyle = (Style)temp;
            temp = MyCmd.MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            MyCmd.MyCmdObj.UsButtonCommandsStyle = (Style)temp;
            temp = MyCmd.MyPanelStyle[NameStyle]["TextBoxStyle"];
            MyCmd.MyCmdObj.UsTextBox = (Style)temp;
            temp = MyCmd.MyPanelStyle[NameStyle]["LabelCommandsStyle"];
            MyCmd.MyCmdObj.UsLabelCommandsStyle = (Style)temp;

            // Set Image Button
            try
            {
                temp = MyCmd.MyPanelStyle[NameStyle]["ButtonGenericExit"];
                L1 = (Label)temp;
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + L1.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;

                temp = MyCmd.MyPanelStyle[NameStyle]["ButtonGenericOk"];
                L1 = (Label)temp;
                _BtnOk.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + L1.Content.ToString(), UriKind.Absolute));
                BtnOk.Background = _BtnOk;
            }
            catch (Exception MyEx) { throw new Exception("UsCmd Image Load Error: " + MyEx.Message); }
        }

        /// <summary>
        /// Inizializzazione dello stile + caricamento delle immagini
        /// </summary>
        private void InitStyle()
        {
            SetStyle(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyCmd.MyManager.MyIsoUs.GetIndexCnC));
        }

        /// <summary>
        /// Set all style Binding objects
        /// </summary>
        /// <param name="MyList"></param>
        private void SetAllStyleBinding(List<StyleProp.AutomaticSetBinding> MyList)
        {
            // Apply Binding
            for (int i = 0; i < MyList.Count; i++)
            {
                // Now Set the Button Style for the changing of the language
                Binding binding = new Binding(MyList[i].BindingName);
                binding.Source = MyCmd.MyCmdObj;
                var button = MyList[i].GetObjType as FrameworkElement;
                button.SetBinding(FrameworkElement.StyleProperty, binding);
            }
        }

        /// <summary>
        /// Set All Bindings
        /// </summary>
        private void SetBinding()
        {
            // Get all Objects with Bindings
            StyleProp.GetAllBinding temp = new StyleProp.GetAllBinding(MyGrid, MyObjBind);
        }

        /// <summary>
        /// Translate all static Strings
        /// </summary>
        private void Translate()
        {
            this.Title = StyleProp.Locale.Instance["@_US CMD PARAMETERS INPUT"];
        }

        /// <summary>
        /// Set Tool Tip to all object with Tool Tip
        /// </summary>
        private void SetToolTip()
        {
            BtnExit.ToolTip = StyleProp.Locale.Instance["@_EXIT"];
            BtnOk.ToolTip = StyleProp.Locale.Instance["@_US CMD PAR CONFIRM"];
        }
    }
}
