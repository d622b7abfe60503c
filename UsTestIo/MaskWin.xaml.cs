/*
 * Edits the mask of one USB IO channel in a small WPF window. On load it copies the mask enable
 * and type tables from UsConfig into MyTestIo and shows the channel's current values in ckEnable
 * and the three radio buttons. MyTestIo.Ninput picks the side: any value other than -1 means the
 * input at that index, and -1 means the output at MyTestIo.NOutput. When the window closes it
 * writes the controls back, sends three SetIoMask commands for that channel, stores the entry in
 * UsConfig and clears the owner's MyMaskWin.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using StyleProp;

namespace UsTestIo
{
    /// <summary>
    /// Interaction logic for MaskWin.xaml
    /// </summary>
    public partial class MaskWin : Window
    {
        /// <summary>
        /// Owner window; every read and write of the mask tables, the command object and MyCmdObj
        /// goes through it.
        /// </summary>
        UsTestIoWindow MyIsoUs;
        /// <summary>
        /// Filled by SetBinding and then walked by SetAllStyleBinding, so it must be populated
        /// before the style bindings are made.
        /// </summary>
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        
        /// <summary>
        /// InitializeComponent must run first so that MyGrid and MyLabel exist. SetBinding must run
        /// before SetAllStyleBinding, which would otherwise find an empty list and bind nothing.
        /// </summary>
        public MaskWin(UsTestIoWindow _MyIsoUs)
        {
            this.MyIsoUs = _MyIsoUs;
            InitializeComponent();

            SetBinding();
            SetAllStyleBinding(MyObjBind);
        }

        /// <summary>
        /// Applying happens only on close, so the checkbox and radio buttons have no effect on the
        /// device until the window is closed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The same test as in Window_Loaded picks the input or output branch, so both handlers
            // work on the same table and index.
            if (MyIsoUs.MyTestIo.Ninput != -1)
            {
                // Comparing with true maps an unchecked or indeterminate (null) checkbox to false.
                MyIsoUs.MyTestIo.InputMaskEnable[MyIsoUs.MyTestIo.Ninput] = ckEnable.IsChecked==true ? true : false;
                // If no radio button is checked, the stored type keeps the value it had when the
                // window was loaded.
                if (rbReset.IsChecked == true)
                    MyIsoUs.MyTestIo.InputMaskType[MyIsoUs.MyTestIo.Ninput] = (int)USBIO.MaskType.Reset;
                if (rbSet.IsChecked == true)
                    MyIsoUs.MyTestIo.InputMaskType[MyIsoUs.MyTestIo.Ninput] = (int)USBIO.MaskType.Set;
                if (rbInvert.IsChecked == true)
                    MyIsoUs.MyTestIo.InputMaskType[MyIsoUs.MyTestIo.Ninput] = (int)USBIO.MaskType.Invert;

                // Mask의 상태를 Applay 합니다.
                // 여기에서... 결정되어 입력 작업을 완료 합니다.

                // Mask Apply!!!!
                if (ckEnable.IsChecked == true)
                {
                    // Exactly one of the three ifs matches a type just set from a radio button.
                    // The other two types are sent disabled first and the chosen type is sent
                    // enabled last.
                    if (MyIsoUs.MyTestIo.InputMaskType[MyIsoUs.MyTestIo.Ninput] == (int)USBIO.MaskType.Reset)
                    {
                        // Example: Ninput = 3 with Reset chosen and enabled sends (3,false,Set),
                        // then (3,false,Invert), then (3,true,Reset).
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.Ninput, false,
                            (int)USBIO.MaskType.Set);
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.Ninput, false,
                            (int)USBIO.MaskType.Invert);
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.Ninput, true,
                            (int)USBIO.MaskType.Reset);
                    }

                    if (MyIsoUs.MyTestIo.InputMaskType[MyIsoUs.MyTestIo.Ninput] == (int)USBIO.MaskType.Set)
                    {
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.Ninput, false,
                            (int)USBIO.MaskType.Reset);
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.Ninput, false,
                            (int)USBIO.MaskType.Invert);
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.Ninput, true,
                            (int)USBIO.MaskType.Set);
                    }

                    if (MyIsoUs.MyTestIo.InputMaskType[MyIsoUs.MyTestIo.Ninput] == (int)USBIO.MaskType.Invert)
                    {
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.Ninput, false,
                            (int)USBIO.MaskType.Reset);
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.Ninput, false,
                            (int)USBIO.MaskType.Set);
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.Ninput, true,
                            (int)USBIO.MaskType.Invert);
                    }
                }
                else
                {
                    // With the mask disabled, all three types are sent disabled, whatever type is
                    // stored.
                    MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.Ninput, false,
                       (int)USBIO.MaskType.Reset);
                    MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.Ninput, false,
                        (int)USBIO.MaskType.Set);
                    MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.Ninput, false,
                        (int)USBIO.MaskType.Invert);
                }


                // The edited entry is copied back into UsConfig only after the commands have been
                // sent, so the saved configuration matches what was sent.
                MyIsoUs.MyTestIo.MyManager.MyIsoUs.UsConfig.GetInputsMaskEnable[MyIsoUs.MyTestIo.Ninput] =
                    MyIsoUs.MyTestIo.InputMaskEnable[MyIsoUs.MyTestIo.Ninput];
                MyIsoUs.MyTestIo.MyManager.MyIsoUs.UsConfig.GetInputsMaskType[MyIsoUs.MyTestIo.Ninput] =
                    MyIsoUs.MyTestIo.InputMaskType[MyIsoUs.MyTestIo.Ninput];
            }
            else
            {
                // Output branch: the same steps as for inputs, but it indexes by NOutput and uses
                // the Output* mask types.
                MyIsoUs.MyTestIo.OutputMaskEnable[MyIsoUs.MyTestIo.NOutput] = ckEnable.IsChecked == true ? true : false;
                // Radio choices map to the Output* variants here, so an entry that held the plain
                // Reset value is rewritten as OutputReset once Reset is selected.
                if (rbReset.IsChecked == true)
                    MyIsoUs.MyTestIo.OutputMaskType[MyIsoUs.MyTestIo.NOutput] = (int)USBIO.MaskType.OutputReset;
                if (rbSet.IsChecked == true)
                    MyIsoUs.MyTestIo.OutputMaskType[MyIsoUs.MyTestIo.NOutput] = (int)USBIO.MaskType.OutputSet;
                if (rbInvert.IsChecked == true)
                    MyIsoUs.MyTestIo.OutputMaskType[MyIsoUs.MyTestIo.NOutput] = (int)USBIO.MaskType.OutputInvert;

                // Mask의 상태를 Applay 합니다.
                // 여기에서... 결정되어 입력 작업을 완료 합니다.

                // Mask Apply!!!!
                if (ckEnable.IsChecked == true)
                {
                    if (MyIsoUs.MyTestIo.OutputMaskType[MyIsoUs.MyTestIo.NOutput] == (int)USBIO.MaskType.OutputReset)
                    {
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.NOutput, false,
                            (int)USBIO.MaskType.OutputSet);
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.NOutput, false,
                            (int)USBIO.MaskType.OutputInvert);
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.NOutput, true,
                            (int)USBIO.MaskType.OutputReset);
                    }

                    if (MyIsoUs.MyTestIo.OutputMaskType[MyIsoUs.MyTestIo.NOutput] == (int)USBIO.MaskType.OutputSet)
                    {
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.NOutput, false,
                            (int)USBIO.MaskType.OutputReset);
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.NOutput, false,
                            (int)USBIO.MaskType.OutputInvert);
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.NOutput, true,
                            (int)USBIO.MaskType.OutputSet);
                    }

                    if (MyIsoUs.MyTestIo.OutputMaskType[MyIsoUs.MyTestIo.NOutput] == (int)USBIO.MaskType.OutputInvert)
                    {
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.NOutput, false,
                            (int)USBIO.MaskType.OutputSet);
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.NOutput, false,
                            (int)USBIO.MaskType.OutputReset);
                        MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.NOutput, true,
                            (int)USBIO.MaskType.OutputInvert);
                    }
                }
                else
                {
                    // With the mask disabled, all three output types are sent disabled, whatever
                    // type is stored.
                    MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.NOutput, false,
                       (int)USBIO.MaskType.OutputReset);
                    MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.NOutput, false,
                        (int)USBIO.MaskType.OutputSet);
                    MyIsoUs.MyTestIo.MyManager.MyIsoUs.MyMaster.GetCommand.SetIoMask(MyIsoUs.MyTestIo.NOutput, false,
                        (int)USBIO.MaskType.OutputInvert);
                }


                // As with inputs, UsConfig is updated only after the commands for this output have
                // been sent.
                MyIsoUs.MyTestIo.MyManager.MyIsoUs.UsConfig.GetOutputsMaskEnable[MyIsoUs.MyTestIo.NOutput] =
                    MyIsoUs.MyTestIo.OutputMaskEnable[MyIsoUs.MyTestIo.NOutput];
                MyIsoUs.MyTestIo.MyManager.MyIsoUs.UsConfig.GetOutputsMaskType[MyIsoUs.MyTestIo.NOutput] =
                    MyIsoUs.MyTestIo.OutputMaskType[MyIsoUs.MyTestIo.NOutput];
            }

            
            
            // Cleared last, after all commands and configuration writes for this channel are done.
            MyIsoUs.MyMaskWin = null;
        }

        /// <summary>
        /// Loads both mask tables for the chosen side into MyTestIo before the controls are set, so
        /// SetRadioButton reads current configuration values.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (MyIsoUs.MyTestIo.Ninput != -1)
            {
                MyIsoUs.MyTestIo.InputMaskEnable = MyIsoUs.MyTestIo.MyManager.MyIsoUs.UsConfig.GetInputsMaskEnable;
                MyIsoUs.MyTestIo.InputMaskType = MyIsoUs.MyTestIo.MyManager.MyIsoUs.UsConfig.GetInputsMaskType;
                // Type 0 selects the input tables in SetRadioButton, and any other value selects
                // the output tables.
                SetRadioButton(MyIsoUs.MyTestIo.Ninput, 0);
            }
            else
            {
                MyIsoUs.MyTestIo.OutputMaskEnable = MyIsoUs.MyTestIo.MyManager.MyIsoUs.UsConfig.GetOutputsMaskEnable;
                MyIsoUs.MyTestIo.OutputMaskType = MyIsoUs.MyTestIo.MyManager.MyIsoUs.UsConfig.GetOutputsMaskType;
                SetRadioButton(MyIsoUs.MyTestIo.NOutput, 1);
            }
        }

        /// <summary>
        /// Sets ckEnable from the enable table and checks the radio button that matches the stored
        /// type. A type that matches none of the tested values leaves every radio button as it was
        /// in the XAML.
        /// </summary>
        private void SetRadioButton(int idx, int Type)
        {
            if (Type == 0)  // input
            {
                ckEnable.IsChecked = MyIsoUs.MyTestIo.InputMaskEnable[idx];
                // 3가지의 종류 중의 어떤 Mask가 설정되었는 지를 살펴야 겠지요.
                if(MyIsoUs.MyTestIo.InputMaskType[idx]==(int)USBIO.MaskType.Reset)
                    rbReset.IsChecked = true;
                if (MyIsoUs.MyTestIo.InputMaskType[idx] == (int)USBIO.MaskType.Set)
                    rbSet.IsChecked = true;
                if (MyIsoUs.MyTestIo.InputMaskType[idx] == (int)USBIO.MaskType.Invert)
                    rbInvert.IsChecked = true;
            }
            else                 // Output
            {
                ckEnable.IsChecked = MyIsoUs.MyTestIo.OutputMaskEnable[idx];
                // On the output side a stored plain Reset is also shown as Reset, next to
                // OutputReset. Plain Set and Invert are not handled this way and leave their
                // buttons unchecked.
                if (MyIsoUs.MyTestIo.OutputMaskType[idx] == (int)USBIO.MaskType.OutputReset ||
                    MyIsoUs.MyTestIo.OutputMaskType[idx] == (int)USBIO.MaskType.Reset)
                    rbReset.IsChecked = true;
                if (MyIsoUs.MyTestIo.OutputMaskType[idx] == (int)USBIO.MaskType.OutputSet)
                    rbSet.IsChecked = true;
                if (MyIsoUs.MyTestIo.OutputMaskType[idx] == (int)USBIO.MaskType.OutputInvert)
                    rbInvert.IsChecked = true;
            }
        }

        #region StyleProperty Binding
        /// <summary>
        /// Passes MyObjBind to GetAllBinding, first for MyGrid and then for MyLabel. Only the list
        /// matters afterwards, because the GetAllBinding objects themselves are not kept.
        /// </summary>
        private void SetBinding()
        {
            GetAllBinding AllFrame = new GetAllBinding(MyGrid, MyObjBind);
            AllFrame = new GetAllBinding(MyLabel, MyObjBind);
        }

        /// <summary>
        /// For each entry in the list, binds the element's Style to the property named by
        /// BindingName on the owner's MyCmdObj.
        /// </summary>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding MyBinding;

            for (int i = 0; i < MyList.Count; i++)
            {
                // The binding path is the entry's BindingName, resolved against the explicit
                // Source set on the next line.
                MyBinding = new Binding(MyList[i].BindingName);
                MyBinding.Source = this.MyIsoUs.MyCmdObj;

                // Each entry's GetObjType must be a FrameworkElement, because the as cast yields
                // null otherwise.
                FrameworkElement TypeTransform = MyList[i].GetObjType as FrameworkElement;
                TypeTransform.DataContext = this.MyIsoUs.MyCmdObj;
                // Binding StyleProperty lets a change to that property on MyCmdObj restyle the
                // element while the window is open.
                TypeTransform.SetBinding(FrameworkElement.StyleProperty, MyBinding);
            }
        }

        #endregion
    }
}
