/*
 * Shows a combo box over a DataGrid cell being edited, placed at the given point with the given
 * width and sized to the row height. It is preloaded with the choice list and the cell's current
 * text. Closing the drop-down copies the choice into the cell's TextBox and closes the window.
 * Closing commits the row edit and clears MainWindow's reference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace UsConfig
{
    //Combo sopra la cella in modifica di DataGridParam (tipo di trasformazione, livello password)
    public partial class ComboWin : Window
    {
        private TextBox MyText;
        private MainWindow MyWindow;
        private Point Position;
        private double MyWidth;
        private DataGridRow EditRow;
        private string[] DataCombo;

        public ComboWin(MainWindow _MyWindow, Point _Position, double _Width, DataGridRow _EditRow, TextBox _MyText, string[] _DataCombo)
        {
            MyText = _MyText;
            MyWindow = _MyWindow;
            Position = _Position;
            MyWidth = _Width;
            EditRow = _EditRow;
            DataCombo = _DataCombo;
            InitializeComponent();
            InitCombo();
        }

        /// <summary>
        /// Closing the drop-down without a new choice copies back the unchanged text.
        /// </summary>
        private void ComboData_DropDownClosed(object sender, EventArgs e)
        {
            MyText.Text = ComboData.Text;
            Close();
        }
        private void WindowCombo_Closing(object sender, CancelEventArgs e)
        {
            // The row is committed here so the value written to MyText reaches the bound item.
            MyWindow.DataGridParam.CommitEdit(DataGridEditingUnit.Row, true);
            MyWindow.MyComboWin = null;
        }
        private void WindowCombo_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = MyWidth;
            this.Height = EditRow.ActualHeight;
            Left = Position.X;
            Top = Position.Y;
        }
        private void InitCombo()
        {
            ComboData.FontFamily = MyText.FontFamily;
            ComboData.FontSize = MyText.FontSize;
            // n stays -1 when the current text is not in the list; then only Text is shown and
            // nothing is selected. With duplicate entries, the last match wins.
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
