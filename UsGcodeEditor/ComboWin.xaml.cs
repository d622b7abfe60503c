/*
 * Shows a drop-down of the allowed texts for one InputMaskWindow grid cell, placed over that cell
 * and sized to its width and row height. Picking an entry closes the list, writes the chosen text
 * into the cell's TextBox and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace UsGcodeEditor
{
    /// <summary>
    /// Scelta del valore di una variabile enum della maschera, sopra la cella in modifica di InputMaskWindow.
    /// </summary>
    public partial class ComboWin : Window
    {
        private TextBox MyText;
        private InputMaskWindow MyMaskWindow;
        private Point Position;
        private double MyWidth;
        private DataGridRow EditRow;
        private string[] DataCombo;

        public ComboWin(InputMaskWindow _MyMaskWindow, Point _Position, double _Width, DataGridRow _EditRow, string[] _DataCombo, TextBox _MyText)
        {
            MyText = _MyText;
            MyMaskWindow = _MyMaskWindow;
            Position = _Position;
            MyWidth = _Width;
            EditRow = _EditRow;
            DataCombo = _DataCombo;
            InitializeComponent();
            InitCombo();
        }

        private void ComboData_DropDownClosed(object sender, EventArgs e)
        {
            MyText.Text = ComboData.Text;
            Close();
        }
        /// <summary>
        /// Clears the owner's reference, then commits the row so the new text reaches the bound
        /// item. If EditRow has no DataGrid owner, the lookup gives null and no commit happens.
        /// </summary>
        private void WindowCombo_Closing(object sender, CancelEventArgs e)
        {
            MyMaskWindow.MyComboWin = null;
            DataGrid MyDataGrid = (DataGrid)ItemsControl.ItemsControlFromItemContainer(EditRow);
            if (MyDataGrid != null) MyDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }
        private void WindowCombo_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = MyWidth;
            this.Height = EditRow.ActualHeight;
            Left = Position.X;
            Top = Position.Y;
        }
        /// <summary>
        /// Preselects the entry equal to the cell's text. With duplicates the last match wins; with
        /// no match the text stays but nothing is selected.
        /// </summary>
        private void InitCombo()
        {
            ComboData.FontFamily = MyText.FontFamily;
            ComboData.FontSize = MyText.FontSize;
            int n = -1;
            for (int i = 0; i < DataCombo.Length; i++)
            {
                ComboData.Items.Add(DataCombo[i]);
                if (DataCombo[i] == MyText.Text)
                    n = i;
            }
            ComboData.Text = MyText.Text;
            if (n != -1)
                ComboData.SelectedIndex = n;
            ComboData.IsReadOnly = true;
        }
    }
}
