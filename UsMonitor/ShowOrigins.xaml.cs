/*
 * Popup that lists one row per configured axis, showing the axis name and a value formatted to
 * three decimals. The kind chosen at construction decides the source: 0 reads the active offset, 2
 * the parameters of the selected head, and any other value the active origin. The rows are built
 * in code and added to the same style binding list as the XAML elements. That list is bound to the
 * monitor's CmdObj, so the popup follows the monitor's style. SetOrigins and SetOffset are public,
 * so the values can be reread while the popup is open.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using StyleProp;
using CmdObj = UsExtendedPanelJog.CmdObj;

namespace UsMonitor
{
    /// <summary>
    /// Popup del monitor con i valori per asse: 0 = offset, 1 = origini, 2 = offset testa (H)
    /// </summary>
    public partial class ShowOrigins : Window
    {
        private UsMonitorPanel MyMonitor;
        private int _Kind;
        private Label[] _LabelValue;
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        public ShowOrigins(UsMonitorPanel _MyMonitor, int _ShowKind, Point _Position)
        {
            MyMonitor = _MyMonitor;
            _Kind = _ShowKind;
            InitializeComponent();
            Left = _Position.X;
            Top = _Position.Y;
            // The rows must exist before SetBinding and SetAllStyleBinding, because building them
            // adds the generated labels to MyObjBind.
            CreateAxesRows();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            // Kind 0 shows offsets; 1, 2 and any other value go to SetOrigins.
            if (_Kind == 0) SetOffset();
            else SetOrigins();
        }

        /// <summary>
        /// Rilegge origini (1) o offset testa (2) attivi
        /// </summary>
        public void SetOrigins()
        {
            int _Axes = MyMonitor.MyIsoUs.UsConfig.NumberOfAxes;
            // The array starts as all zeros, so with no selected head (-1) every axis shows 0.000.
            double[] _Values = new double[_Axes];
            if (_Kind == 2)
            {
                int _Head = MyMonitor.MyIsoUs.UsToolsHeadsTable.SelectHead;
                // The title is set even when the head is -1, which gives "H -1".
                LabelTitle.Content = "H " + _Head.ToString();
                if (_Head != -1)
                    for (int i = 0; i < _Axes; i++) _Values[i] = MyMonitor.MyIsoUs.UsToolsHeadsTable.GetHeadParameter(i);
            }
            else
            {
                LabelTitle.Content = Locale.Instance["@_ORIGIN"] + " " + MyMonitor.MyIsoUs.UsOffsetAndOrigins.IndexOrigin.ToString();
                // Replaces the zero array with the values returned for the current origin index.
                _Values = MyMonitor.MyIsoUs.UsOffsetAndOrigins.GetCurrentOriginSetted();
            }
            ShowValues(_Values);
        }

        /// <summary>
        /// Rilegge gli offset attivi
        /// </summary>
        public void SetOffset()
        {
            LabelTitle.Content = Locale.Instance["@_OFFSET"] + " " + MyMonitor.MyIsoUs.UsOffsetAndOrigins.IndexOffset.ToString();
            ShowValues(MyMonitor.MyIsoUs.UsOffsetAndOrigins.GetCurrentOffsetSetted());
        }

        private void ShowValues(double[] _Values)
        {
            // Iterates over the labels built at construction, so _Values needs at least
            // NumberOfAxes entries. A value of 12.5 is shown as 12.500, with the decimal separator
            // taken from NewProvider.
            for (int i = 0; i < _LabelValue.Length; i++)
                _LabelValue[i].Content = _Values[i].ToString("0.000", MyMonitor.MyIsoUs.NewProvider);
        }

        private void CreateAxesRows()
        {
            string[] _Names = MyMonitor.MyIsoUs.UsConfig.AxesName;
            // For 3 axes this gives 3 rows and 12 entries in MyObjBind. AxesName needs at least
            // NumberOfAxes names.
            _LabelValue = new Label[MyMonitor.MyIsoUs.UsConfig.NumberOfAxes];
            for (int i = 0; i < _LabelValue.Length; i++)
            {
                GridValues.RowDefinitions.Add(new RowDefinition());
                Border _BorderName = new Border();
                Label _LabelName = new Label() { Content = _Names[i] };
                _BorderName.Child = _LabelName;
                Border _BorderValue = new Border();
                _LabelValue[i] = new Label();
                _BorderValue.Child = _LabelValue[i];
                MyObjBind.Add(new AutomaticSetBinding(_BorderName, "UsBorderStyle1"));
                MyObjBind.Add(new AutomaticSetBinding(_LabelName, "UsLabelStyle1"));
                MyObjBind.Add(new AutomaticSetBinding(_BorderValue, "UsBorderStyle1"));
                MyObjBind.Add(new AutomaticSetBinding(_LabelValue[i], "UsLabelStyle1"));
                // The name border keeps the default column 0, and the value border goes to column
                // 1.
                Grid.SetRow(_BorderName, i);
                Grid.SetRow(_BorderValue, i);
                Grid.SetColumn(_BorderValue, 1);
                GridValues.Children.Add(_BorderName);
                GridValues.Children.Add(_BorderValue);
            }
        }

        private void SetBinding()
        {
            GetAllBinding MyGetAllBinding = new GetAllBinding(MyGrid, MyObjBind);
        }

        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            for (int Ctn = 0; Ctn < MyList.Count; Ctn++)
            {
                Binding binding = new Binding(MyList[Ctn].BindingName);
                // Binds to the monitor's CmdObj rather than to one of its own, so changing that
                // object's styles also restyles this popup.
                binding.Source = MyMonitor.MyCmdObj;
                FrameworkElement MyObj = MyList[Ctn].GetObjType as FrameworkElement;
                MyObj.DataContext = MyMonitor.MyCmdObj;
                MyObj.SetBinding(FrameworkElement.StyleProperty, binding);
            }
        }
    }
}
