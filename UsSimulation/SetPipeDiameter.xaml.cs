/*
 * Lets the user edit a simulation's pipe diameter and length in a themed dialog. The constructor
 * styles the controls, translates the labels and fills both text boxes from MyRotateSimulation,
 * formatting with the same IsoUs provider that BtnOk_Click parses with. OK writes back each
 * non-blank field, either button closes, and the Closing handler clears the window's reference on
 * the owning Simulation3D.
 */
using StyleProp;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UsSimulation
{
    /// <summary>
    /// Interaction logic for SetPipeDiameter.xaml
    /// </summary>
    public partial class SetPipeDiameter : Window
    {
        Simulation3D MySimulation3D;
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        ImageBrush _BtnOk = new ImageBrush();
        ImageBrush _BtnExit = new ImageBrush();


        public SetPipeDiameter(Simulation3D _MySimulation3D)
        {
            // Stored first because every later setup step reads from MySimulation3D.
            MySimulation3D = _MySimulation3D;
            InitializeComponent();
            // SetBinding hands MyGrid and MyObjBind to GetAllBinding, and SetAllStyleBinding then
            // reads that list, so both must follow InitializeComponent and keep this order.
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            SetStyle();
            Translate();
            PipeDiameter.Text = MySimulation3D.MyRotateSimulation.PipeDiameter.ToString(MySimulation3D.MyIsoUs.NewProvider);
            PipeLength.Text = MySimulation3D.MyRotateSimulation.PipeLength.ToString(MySimulation3D.MyIsoUs.NewProvider);
        }



        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double Value;
                // A blank field leaves the current value unchanged.
                if (PipeDiameter.Text.Trim() != "")
                {
                    // A value that fails to parse throws into the empty catch, so a bad diameter
                    // also skips the length update, yet the window still closes.
                    Value = Double.Parse(PipeDiameter.Text, MySimulation3D.MyIsoUs.NewProvider);
                    MySimulation3D.MyRotateSimulation.PipeDiameter = Value;
                }
                if (PipeLength.Text.Trim() != "")
                {
                    Value = Double.Parse(PipeLength.Text, MySimulation3D.MyIsoUs.NewProvider);
                    MySimulation3D.MyRotateSimulation.PipeLength = Value;
                }
            }
            catch { }
            Close();
        }

        private void WinSetDiamater_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close path: OK, Exit or the window frame.
            MySimulation3D.MySetPipeDiameter = null;
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void GetDoubleNoSign_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox MyTextBox = (TextBox)sender;
            // The event args go to the shared numeric check together with the text already in the
            // box.
            MySimulation3D.MyIsoUs.UsUtility.CheckIsNumeric(e, MyTextBox.Text, true, false);
        }

        private void Translate()
        {
            LblPipeDiameter.Content = Locale.Instance["@_SET PIPE DIAMETER"];
            LblPipeLength.Content = Locale.Instance["@_SET PIPE LENGTH"];
        }

        private void SetBinding()
        {
            GetAllBinding UsBinding = new GetAllBinding(MyGrid, MyObjBind);
        }

        internal void SetStyle()
        {
            // The theme file name comes from the Style setting for the index from GetIndexCnC,
            // falling back to UsGreen.xaml.
            string CurrentThemeName = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MySimulation3D.MyIsoUs.GetIndexCnC);
            try
            {
                // The label's content is an image file name under UsStyles\Images in the current
                // directory, e.g. Exit.png becomes CurrentDirectory\UsStyles\Images\Exit.png.
                Label MyImageLbl = (Label)MySimulation3D.MyPanelStyle[CurrentThemeName]["ButtonGenericExit"];
                this._BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + MyImageLbl.Content.ToString(), UriKind.Absolute));
                this.BtnExit.Background = this._BtnExit;
                MyImageLbl = (Label)MySimulation3D.MyPanelStyle[CurrentThemeName]["ButtonGenericOk"];
                this._BtnOk.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + MyImageLbl.Content.ToString(), UriKind.Absolute));
                this.BtnOk.Background = this._BtnOk;
            }
            catch (Exception Ex)
            {
                // A missing theme entry, a wrong control type or an unreadable image is rethrown
                // with this prefix, so the constructor fails too.
                throw new System.Exception("UsEditor Image Load Error: " + Ex.Message);
            }


        }

        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {

            Binding UsBinding;
            for (int i = 0; i < MyList.Count; i++)
            {

                // Each collected element's Style follows the property named by BindingName on
                // MyCmdObj.
                UsBinding = new Binding(MyList[i].BindingName);
                UsBinding.Source = MySimulation3D.MyCmdObj;

                FrameworkElement MyObj = (MyList[i].GetObjType as FrameworkElement);
                MyObj.DataContext = MySimulation3D.MyCmdObj;
                MyObj.SetBinding(FrameworkElement.StyleProperty, UsBinding);
            }

        }

    }
}
