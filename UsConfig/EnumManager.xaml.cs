/*
 * Edits a machine parameter's enum list and its IsEnum flag, which is stored as the string "TRUE"
 * or "FALSE", directly on the ParMac object. The grid shows MyPar.ParEnums itself. Add and remove
 * commit the pending edit first and then rebind the grid. Closing commits, clears MainWindow's
 * reference and refreshes the parameter list so changes appear there.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using StyleProp;

namespace UsConfig
{
    //Modifica l'elenco Enum (descrizione, valore) di un parametro macchina
    public partial class EnumManager : Window
    {
        private MainWindow MyWindow;
        private ParMac MyPar;

        public EnumManager(MainWindow _MyWindow, ParMac _MyPar)
        {
            MyWindow = _MyWindow;
            MyPar = _MyPar;
            InitializeComponent();
            Title = MyPar.ParName;
            // Column headers in XAML hold Locale keys that are replaced by their translated text.
            for (int i = 0; i < DataGridEnum.Columns.Count; i++) DataGridEnum.Columns[i].Header = Locale.Instance[DataGridEnum.Columns[i].Header.ToString()];
            CheckIsEnum.IsChecked = MyPar.IsEnum == "TRUE";
            RefreshList();
        }

        private void RefreshList()
        {
            // Clearing ItemsSource before reassigning the same collection forces the grid to
            // rebuild its rows.
            DataGridEnum.ItemsSource = null;
            DataGridEnum.ItemsSource = MyPar.ParEnums;
        }

        private void CheckIsEnum_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsEnum.IsChecked == true) MyPar.IsEnum = "TRUE"; else MyPar.IsEnum = "FALSE";
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            DataGridEnum.CommitEdit(DataGridEditingUnit.Row, true);
            // The new entry gets a placeholder description and a value equal to the count before
            // adding. For example, with 3 entries the new value is "3".
            MyPar.ParEnums.Add(new EnumCs(".....", MyPar.ParEnums.Count.ToString()));
            RefreshList();
            DataGridEnum.SelectedIndex = MyPar.ParEnums.Count - 1;
        }

        private void BtnRemove_Click(object sender, RoutedEventArgs e)
        {
            if (DataGridEnum.SelectedIndex == -1) return;
            // Commits before removing, so a pending edit is not lost or applied to a shifted row.
            DataGridEnum.CommitEdit(DataGridEditingUnit.Row, true);
            MyPar.ParEnums.RemoveAt(DataGridEnum.SelectedIndex);
            RefreshList();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            DataGridEnum.CommitEdit(DataGridEditingUnit.Row, true);
            MyWindow.MyEnumManager = null;
            MyWindow.MyParMac.RefreshList();
        }
    }
}
