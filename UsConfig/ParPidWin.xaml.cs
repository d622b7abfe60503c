/*
 * Shows one checkbox per axis of the selected CNC, checked when that axis already has PID
 * parameters. Ticking a box appends that axis's default PID parameters to the selected CNC's list,
 * and clearing it removes them. Either way the owner's parameter list is refreshed. On close the
 * window clears the owner's reference to itself.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace UsConfig
{
    //Parametri PID per asse: spuntato = parametri PID dell'asse presenti nel CNC selezionato
    public partial class ParPidWin : Window
    {
        private MainWindow MyWindow;

        public ParPidWin(MainWindow _MyWindow)
        {
            MyWindow = _MyWindow;
            InitializeComponent();
            // The axis names are comma separated, and the loop count comes from AxesNumber, so
            // AxesName must hold at least that many names.
            AxesDef _Axes = MyWindow.MyAxesDef.MyData[MyWindow.CncSelect];
            string[] _Names = _Axes.AxesName.Split(',');
            for (int i = 0; i < int.Parse(_Axes.AxesNumber); i++)
            {
                CheckBox _Check = new CheckBox();
                _Check.Margin = new Thickness(5);
                _Check.Content = "PID " + _Names[i];
                // The axis index is kept in Tag and cast back to int in CheckAxis_Click.
                _Check.Tag = i;
                _Check.IsChecked = MyWindow.MyParMac._CheckFamily(UsParMac.PAR_PID, MyWindow.MyParMac.MyData[MyWindow.CncSelect], i);
                _Check.Click += CheckAxis_Click;
                PanelAxes.Children.Add(_Check);
            }
        }

        private void CheckAxis_Click(object sender, RoutedEventArgs e)
        {
            CheckBox _Check = (CheckBox)sender;
            int _Axis = (int)_Check.Tag;
            if (_Check.IsChecked == true)
            {
                List<ParMac> _Pid = MyWindow.MyParMac._GetSingleDefaultFamily(UsParMac.PAR_PID, _Axis);
                MyWindow.MyParMac.MyData[MyWindow.CncSelect].ParMac.AddRange(_Pid);
            }
            else
                MyWindow.MyParMac.RemoveParPID(_Axis);
            // Runs after both adding and removing, so the visible list matches MyData.
            MyWindow.MyParMac.RefreshList();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Clears the owner's reference to this window once it closes.
            MyWindow.MyParMac.MyParPidWin = null;
        }
    }
}
