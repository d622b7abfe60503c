/*
 * Edits one variable of a mask, together with the mask's name, on working copies and writes them
 * back only when OK succeeds. The constructor picks the variable by index from MaskVar, binds the
 * window's styles to the editor's CmdObj, loads the button images for the stored style and fills
 * the fields. LoadVar copies the values into text boxes and the enum entries into new objects;
 * SaveVar parses everything before touching the mask. After a save the owning EditMask refreshes
 * its grid, and on close its MyModifyMask reference is cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UsGcodeEditor
{
    /// <summary>
    /// Modifica di una variabile di maschera (e del nome della maschera) scelta in EditMask.
    /// </summary>
    public partial class ModifyMask : Window
    {
        /// <summary>
        /// The editor that opened this window; it supplies the number format provider, the panel
        /// styles and the CmdObj used for style bindings.
        /// </summary>
        private EditMask MyEditMask;
        private EditNameMaskCs MyNameMask;
        private EditVarMaskCs MyVar;
        /// <summary>
        /// Copies of the variable's enum entries shown in GridEnums. Edits land here and reach
        /// MyVar.Enums only in SaveVar.
        /// </summary>
        private List<EditMaskEnumCs> _Enums = new List<EditMaskEnumCs>();
        private List<StyleProp.AutomaticSetBinding> MyObjBind = new List<StyleProp.AutomaticSetBinding>();
        private ImageBrush _BtnExit = new ImageBrush();
        private ImageBrush _BtnOk = new ImageBrush();

        /// <summary>
        /// _Index must be a valid position in _MyNameMask.MaskVar, or the indexer throws before the
        /// window is built. InitializeComponent must run before the style and load steps, because
        /// they use the named controls.
        /// </summary>
        public ModifyMask(EditMask _MyEditMask, EditNameMaskCs _MyNameMask, int _Index)
        {
            MyEditMask = _MyEditMask;
            MyNameMask = _MyNameMask;
            MyVar = _MyNameMask.MaskVar[_Index];
            InitializeComponent();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            SetStyle(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", MyEditMask.MyUsEditor.MyIsoUs.GetIndexCnC));
            Translate();
            LoadVar();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // On a failed save the window stays open with the entered text, so the user can
            // correct it.
            if (!SaveVar())
            {
                MessageBox.Show(StyleProp.Locale.Instance["@_MASK VAR DEFINE ERROR"], StyleProp.Locale.Instance["@_ERROR"], MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            MyEditMask.UpdateGrid();
            Close();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clearing the owner's reference lets EditMask open a new ModifyMask later.
        /// </summary>
        private void ModifyMaskWin_Closed(object sender, EventArgs e)
        {
            MyEditMask.MyModifyMask = null;
        }

        /// <summary>
        /// Numbers are formatted with the editor's provider so SaveVar can parse them back with the
        /// same provider.
        /// </summary>
        private void LoadVar()
        {
            IFormatProvider _Prov = MyEditMask.MyUsEditor.MyIsoUs.NewProvider;
            TextMaskName.Text = MyNameMask.MaskName;
            TextVarName.Text = MyVar.VarName;
            TextVarDescr.Text = MyVar.VarDescr;
            TextValMin.Text = MyVar.ValMin.ToString(_Prov);
            TextValMax.Text = MyVar.ValMax.ToString(_Prov);
            TextValDef.Text = MyVar.ValDef.ToString(_Prov);
            TextNrDecimal.Text = MyVar.NrDecimal.ToString();
            for (int i = 0; i < MyVar.Enums.Count; i++)
                _Enums.Add(new EditMaskEnumCs { EnumDescr = MyVar.Enums[i].EnumDescr, EnumValue = MyVar.Enums[i].EnumValue });
            GridEnums.ItemsSource = _Enums;
        }

        /// <summary>
        /// Commits any pending enum row first and returns false if that fails. All four numbers are
        /// parsed before anything is written, so one bad entry leaves the mask untouched; "1,5"
        /// fails under a provider whose decimal separator is '.'. NumberStyles.Float accepts a
        /// sign, a decimal point, an exponent and surrounding spaces, but no thousands separators.
        /// </summary>
        private bool SaveVar()
        {
            IFormatProvider _Prov = MyEditMask.MyUsEditor.MyIsoUs.NewProvider;
            double _Min, _Max, _Def;
            int _Dec;
            if (!GridEnums.CommitEdit(DataGridEditingUnit.Row, true)) return false;
            if (!double.TryParse(TextValMin.Text, System.Globalization.NumberStyles.Float, _Prov, out _Min) ||
                !double.TryParse(TextValMax.Text, System.Globalization.NumberStyles.Float, _Prov, out _Max) ||
                !double.TryParse(TextValDef.Text, System.Globalization.NumberStyles.Float, _Prov, out _Def) ||
                !int.TryParse(TextNrDecimal.Text, out _Dec)) return false;
            MyNameMask.MaskName = TextMaskName.Text;
            MyVar.VarName = TextVarName.Text;
            MyVar.VarDescr = TextVarDescr.Text;
            MyVar.ValMin = _Min;
            MyVar.ValMax = _Max;
            MyVar.ValDef = _Def;
            MyVar.NrDecimal = _Dec;
            // The enum list is replaced rather than merged, so the variable ends up with exactly
            // the rows held in the grid.
            MyVar.Enums.Clear();
            MyVar.Enums.AddRange(_Enums);
            return true;
        }

        private void Translate()
        {
            Title = StyleProp.Locale.Instance["@_MODIFY MASK VAR"];
            LblMaskName.Content = StyleProp.Locale.Instance["@_MASK NAME"];
            LblVarName.Content = StyleProp.Locale.Instance["@_VARIABLE NAME"];
            LblVarDescr.Content = StyleProp.Locale.Instance["@_DESCRIPTION"];
            LblValMin.Content = StyleProp.Locale.Instance["@_MIN VALUE"];
            LblValMax.Content = StyleProp.Locale.Instance["@_MAX VALUE"];
            LblValDef.Content = StyleProp.Locale.Instance["@_DEFAULT VALUE"];
            LblNrDecimal.Content = StyleProp.Locale.Instance["@_DECIMAL NUMBER"];
            ColumnEnumDescr.Header = StyleProp.Locale.Instance["@_DESCRIPTION"];
            ColumnEnumValue.Header = StyleProp.Locale.Instance["@_VALUE"];
            BtnExit.ToolTip = StyleProp.Locale.Instance["@_EXIT"];
        }

        #region Style
        /// <summary>
        /// Does nothing in the designer. Button images come from UsStyles\Images under the current
        /// directory, named by the Content of the style's ButtonGenericExit and ButtonGenericOk
        /// labels. Any failure there is rethrown as a new exception carrying the original message
        /// after a fixed prefix.
        /// </summary>
        private void SetStyle(string NameStyle)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            StyleProp.PanelStyle MyPanelStyle = MyEditMask.MyUsEditor.MyPanelStyle;
            try
            {
                Label _Content = (Label)MyPanelStyle[NameStyle]["ButtonGenericExit"];
                _BtnExit.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Content.Content.ToString(), UriKind.Absolute));
                BtnExit.Background = _BtnExit;
                _Content = (Label)MyPanelStyle[NameStyle]["ButtonGenericOk"];
                _BtnOk.ImageSource = new BitmapImage(new Uri(Environment.CurrentDirectory + @"\UsStyles\Images\" + _Content.Content.ToString(), UriKind.Absolute));
                BtnOk.Background = _BtnOk;
            }
            catch (Exception ex)
            {
                throw new Exception("UsEditor Image Load Error: " + ex.Message);
            }
            GridEnums.CellStyle = (Style)MyPanelStyle[NameStyle]["UsDataGridCellStyle"];
            GridEnums.ColumnHeaderStyle = (Style)MyPanelStyle[NameStyle]["UsGridViewHeaderStyle"];
        }

        private void SetBinding()
        {
            MyObjBind.Add(new StyleProp.AutomaticSetBinding(MyGrid, "UsGridStyle"));
            MyObjBind.Add(new StyleProp.AutomaticSetBinding(BtnExit, "UsButtonCommandsStyle"));
            MyObjBind.Add(new StyleProp.AutomaticSetBinding(BtnOk, "UsButtonCommandsStyle"));
        }

        /// <summary>
        /// Binds each listed element's Style to the CmdObj property named in its entry, so later
        /// changes to that property restyle the element without reopening the window.
        /// </summary>
        private void SetAllStyleBinding(List<StyleProp.AutomaticSetBinding> MyList)
        {
            for (int i = 0; i < MyList.Count; i++)
            {
                Binding _Temp = new Binding(MyList[i].BindingName);
                _Temp.Source = MyEditMask.MyUsEditor.MyCmdObj;
                FrameworkElement obj = MyList[i].GetObjType as FrameworkElement;
                obj.DataContext = MyEditMask.MyUsEditor.MyCmdObj;
                obj.SetBinding(FrameworkElement.StyleProperty, _Temp);
            }
        }
        #endregion
    }
}
