/*
 * Shows a read-only drop-down over a text box that is being edited in a data grid row, so the user
 * can pick one of the supplied strings. The window takes its position from the caller, its width
 * from the caller, and its height from the edited row. Closing the drop-down writes the picked
 * text into the text box and closes the window. Closing then commits the grid row and clears the
 * config window's reference to this window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using StyleProp;

namespace UsCmd
{
    public partial class ComboWin : Window
    {
        private TextBox MyText;
        private CmdConfigWindow MyConfig;
        private Point Position;
        private double MyWidth;
        private DataGridRow EditRow;
        private string[] DataCombo;

        public ComboWin(CmdConfigWindow _MyConfig, Point _Position, double _Width, DataGridRow _EditRow, TextBox _MyText, string[] _DataCombo)
        {
            InitializeComponent();
            MyText = _MyText;
            MyConfig = _MyConfig;
            Position = _Position;
            MyWidth = _Width;
            EditRow = _EditRow;
            DataCombo = _DataCombo;
            InitializeComponent();
            InitCombo();
        }

        /// <summary>
        /// Any closing of the drop-down copies the combo text back, so dismissing it without a new
        /// choice writes the unchanged text.
        /// </summary>
        private void ComboData_DropDownClosed(object sender, EventArgs e)
        {
            MyText.Text = ComboData.Text;
            Close();
        }
        private void WindowCombo_Closing(object sender, CancelEventArgs e)
        {
            // Commits the whole row so the value copied into MyText reaches the bound row.
            MyConfig.MyDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            MyConfig.MyComboWin = null;
        }
        private void WindowCombo_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = MyWidth;
            // Matching the edited row's ActualHeight makes the combo cover just that row.
            this.Height = EditRow.ActualHeight;
            Left = Position.X;
            Top = Position.Y;
        }
        private void InitCombo()
        {
            ComboData.FontFamily = MyText.FontFamily;
            ComboData.FontSize = MyText.FontSize;
            // n stays -1 when no entry equals the current text. For example, with entries
            // {"A","B"} and text "C", no item is selected and the combo shows "C". With text "B",
            // n becomes 1. A duplicate entry resolves to its last position.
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
            // Setting this after filling keeps the user from typing, so the text can only come
            // from the list.
            ComboData.IsReadOnly = true;
        }
    }
}
