/*
 * Shows one checkbox per positioner that has default parameters, checked when the selected CNC
 * already holds parameters for it. A positioner's number is read from ParAxisIndex, where each
 * positioner spans 50 indices above 1000. Adding or removing a positioner changes the positioner
 * count, taken as the highest index plus one. Custom parameter addresses are then shifted by 50
 * for each positioner gained or lost, and the addresses are recalculated after the axes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace UsConfig
{
    //Posizionatori: spuntato = parametri del posizionatore presenti nel CNC selezionato.
    //Indice asse dei posizionatori = 1000 + 50 * posizionatore + parametro
    public partial class ParPosWin : Window
    {
        private MainWindow MyWindow;

        public ParPosWin(MainWindow _MyWindow)
        {
            MyWindow = _MyWindow;
            InitializeComponent();
            //Un posizionatore per ogni gruppo di parametri di default
            for (int i = 0; MyWindow.MyParMac._GetSingleDefaultFamily(UsParMac.PAR_POSITIONER, i).Count > 0; i++)
            {
                CheckBox _Check = new CheckBox();
                _Check.Margin = new Thickness(5);
                _Check.Content = "P" + i.ToString();
                _Check.Tag = i;
                _Check.IsChecked = _GetPositioner(i);
                _Check.Click += CheckPositioner_Click;
                PanelPositioners.Children.Add(_Check);
            }
        }

        private List<ParMac> MyPar
        {
            // Read on every access, so it always reflects the currently selected CNC.
            get { return MyWindow.MyParMac.MyData[MyWindow.CncSelect].ParMac; }
        }

        private int _GetPosition(ParMac _Par)
        {
            // Integer division: ParAxisIndex "1123" gives (1123 - 1000) / 50 = 2.
            return (int.Parse(_Par.ParAxisIndex) - 1000) / 50;
        }

        private bool _GetPositioner(int _Positioner)
        {
            // True as soon as any positioner parameter maps to this positioner.
            for (int i = 0; i < MyPar.Count; i++)
                if (MyPar[i].ParFamily == UsParMac.PAR_POSITIONER && _GetPosition(MyPar[i]) == _Positioner) return true;
            return false;
        }

        //Numero posizionatori come lo conta il calcolo indirizzi (indice massimo + 1)
        private int _GetPositionerNumber()
        {
            int _Number = 0;
            // The count comes from the highest positioner index, not from how many are present.
            // With only P0 and P2 present it returns 3.
            for (int i = 0; i < MyPar.Count; i++)
                if (MyPar[i].ParFamily == UsParMac.PAR_POSITIONER && _GetPosition(MyPar[i]) + 1 > _Number) _Number = _GetPosition(MyPar[i]) + 1;
            return _Number;
        }

        private void CheckPositioner_Click(object sender, RoutedEventArgs e)
        {
            CheckBox _Check = (CheckBox)sender;
            int _Positioner = (int)_Check.Tag;
            // Taken before the list changes so that the shift can be worked out afterwards.
            int _OldNumber = _GetPositionerNumber();
            if (_Check.IsChecked == true)
                MyPar.AddRange(MyWindow.MyParMac._GetSingleDefaultFamily(UsParMac.PAR_POSITIONER, _Positioner));
            else
                MyWindow.MyParMac.RemoveParPos(_Positioner);
            //I parametri custom seguono l'area dei posizionatori (50 indirizzi per posizionatore)
            int _Offset = (_GetPositionerNumber() - _OldNumber) * 50;
            // Example: with P0 and P1 present the count is 2. Ticking P2 makes it 3, so every
            // custom address of 0 or more moves up by 50. Removing P1 while P2 stays leaves the
            // count at 3, so the offset is 0. Negative addresses are never shifted.
            for (int i = 0; i < MyPar.Count; i++)
            {
                if (MyPar[i].ParFamily != UsParMac.PAR_CUSTOM) continue;
                int _Addr = int.Parse(MyPar[i].ParAddrCnc);
                if (_Addr >= 0) MyPar[i].ParAddrCnc = (_Addr + _Offset).ToString();
            }
            //Indirizzi dei posizionatori dopo gli assi
            MyWindow.MyParMac.CalculateAddress(int.Parse(MyWindow.MyAxesDef.MyData[MyWindow.CncSelect].AxesNumber));
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Clears the owner's reference to this window once it closes.
            MyWindow.MyParMac.MyParPositionerWin = null;
        }
    }
}
