/*
 * Keeps one list of user alarms per CNC and shows the list of the CNC at MyWindow.CncSelect in
 * DataGridUserAlarms. MyData is built empty by NewConfig, read from the session XML by LoadData,
 * or taken from _MyIsoNsCfg by _ImportData. GetCfg writes it back as Alarm elements. Alarm codes
 * always equal list positions. When written, each description gets an "(E<code>)" prefix, and
 * loading removes that prefix again.
 */
using System;
using StyleProp;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace UsConfig
{
    /// <summary>
    /// Every grid method indexes MyData with MyWindow.CncSelect, so that index must name an
    /// existing entry.
    /// </summary>
    public class UsUserAlarms
    {
        private MainWindow MyWindow;
        /// <summary>
        /// Entry n corresponds to the UserCnc_n node of the session XML.
        /// </summary>
        internal List<UserMaster> MyData;            //Lista Alarm per ogni cnc !!

        public UsUserAlarms(MainWindow _MyWindow)
        {
            MyWindow = _MyWindow;


        }

        /// <summary>
        /// Cancels any edit that starts in the column displayed first, so that column cannot be
        /// edited while the others can.
        /// </summary>
        void DataGridUserAlarms_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (e.Column.DisplayIndex == 0)
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Drops all data and starts with one CNC that has no alarms. CncSelect must be 0 for the
        /// RefreshList that follows.
        /// </summary>
        internal void NewConfig()
        {
            //creo la lista con il numero di cnc
            MyData = new List<UserMaster>();
            AddCnc();
        }

        /// <summary>
        /// Unlike pauses, a new CNC gets no default alarms.
        /// </summary>
        internal void AddCnc()
        {
            //aggiungo un nuovo modello con parametri vuoti !
            MyData.Add(new UserMaster());

            MyData[MyData.Count - 1].ParUser = new List<ParUser>();

            RefreshList();          //Refresh !
        }

        /// <summary>
        /// Removes the selected alarm of the current CNC after a Yes/No confirmation that shows its
        /// code.
        /// </summary>
        internal void RemoveAlarm()
        {
            // Does nothing when no row is selected.
            if (MyWindow.DataGridUserAlarms.SelectedIndex == -1) return;

            string Mex = Locale.Instance["@_CFG REMOVE THE PARAMETER"];

            Mex = Mex + "\n" +
                  MyData[MyWindow.CncSelect].ParUser[MyWindow.DataGridUserAlarms.SelectedIndex].UserAlarmCode.ToString();


            string PopUpTitle = Locale.Instance["@_WARNING"];

            MessageBoxResult ChoosedButton = MessageBox.Show(Mex,
                  PopUpTitle,
                  MessageBoxButton.YesNo,
                  MessageBoxImage.Warning);

            // A Yes/No box returns only Yes or No, so anything past this line means Yes.
            if (ChoosedButton == MessageBoxResult.No) return;

            MyData[MyWindow.CncSelect].ParUser.RemoveAt(MyWindow.DataGridUserAlarms.SelectedIndex);

            // Renumbering keeps codes equal to positions, which GetCfg relies on to write matching
            // (E<n>) prefixes.
            _RenumList();
            RefreshList();          //Refresh !

        }

        /// <summary>
        /// Appends a placeholder alarm to the current CNC, then selects it and scrolls to it.
        /// </summary>
        internal void AddAlarm()
        {
            ParUser ua = new ParUser();

            ua.UserAlarmDescription = ".....";
            // The current count is the next free position. With 4 alarms, the new code is 4.
            ua.UserAlarmCode = MyData[MyWindow.CncSelect].ParUser.Count;

            MyData[MyWindow.CncSelect].ParUser.Add(ua);

            RefreshList();

            // Selection must come after RefreshList, because the new row only exists in the grid
            // after rebinding.
            MyWindow.DataGridUserAlarms.SelectedIndex = MyData[MyWindow.CncSelect].ParUser.Count - 1;
            MyWindow.DataGridUserAlarms.ScrollIntoView(MyData[MyWindow.CncSelect].ParUser[MyWindow.DataGridUserAlarms.SelectedIndex]);
        }

        /// <summary>
        /// Renumbers only the list of the CNC at CncSelect.
        /// </summary>
        private void _RenumList()
        {
            for (int k = 0; k < MyData[MyWindow.CncSelect].ParUser.Count; k++)
                MyData[MyWindow.CncSelect].ParUser[k].UserAlarmCode = k;
        }

        private void RefreshList()
        {

            // Clearing ItemsSource first forces a rebind of the unchanged List instance.
            // Items.Clear is only allowed while ItemsSource is null.
            MyWindow.DataGridUserAlarms.ItemsSource = null;
            MyWindow.DataGridUserAlarms.Items.Clear();
            MyWindow.DataGridUserAlarms.ItemsSource = MyData[MyWindow.CncSelect].ParUser;

        }

        //Visualizzo le proprietà !
        internal void ShowData()
        {
            //Adatto i testi delle Intestazioni delle colonne !
            for (int k = 0; k < MyWindow.DataGridUserAlarms.Columns.Count; k++)
                MyWindow.DataGridUserAlarms.Columns[k].Header = Locale.Instance[MyWindow.DataGridUserAlarms.Columns[k].Header.ToString()];

            //Variabili impostazione DataGrid
            string JPStyle = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);

            MyWindow.DataGridUserAlarms.AutoGenerateColumns = false;
            MyWindow.DataGridUserAlarms.Background = System.Windows.Media.Brushes.Transparent;
            MyWindow.DataGridUserAlarms.MinRowHeight = 35;
            MyWindow.DataGridUserAlarms.CanUserReorderColumns = false;
            MyWindow.DataGridUserAlarms.CanUserResizeColumns = false;
            MyWindow.DataGridUserAlarms.CanUserSortColumns = false;
            MyWindow.DataGridUserAlarms.CanUserAddRows = false;
            MyWindow.DataGridUserAlarms.HeadersVisibility = DataGridHeadersVisibility.Column;

            MyWindow.DataGridUserAlarms.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(DataGridUserAlarms_BeginningEdit);

            MyWindow.DataGridUserAlarms.ItemsSource = MyData[MyWindow.CncSelect].ParUser;

            Object DataGridCellStyle = MyWindow.MyPanelStyle[JPStyle]["UsDataGridCellStyle"];
            Object DataGridColumnHeaderStyle = MyWindow.MyPanelStyle[JPStyle]["UsGridViewHeaderStyle"];

            MyWindow.DataGridUserAlarms.CellStyle = (Style)DataGridCellStyle;
            MyWindow.DataGridUserAlarms.FontSize = 14;

            for (int k = 0; k < MyWindow.DataGridUserAlarms.Columns.Count; k++)
            {
                // Every column must be a DataGridTextColumn, or this cast throws.
                DataGridTextColumn myCb = (DataGridTextColumn)MyWindow.DataGridUserAlarms.Columns[k];
                myCb.FontSize = 14;
            }
            MyWindow.DataGridUserAlarms.ColumnHeaderStyle = (Style)DataGridColumnHeaderStyle;
        }

        //Caricamento dei dati del file
        internal void LoadData()
        {
            // /UsConfiguration/UserCnc_n/DefineAlarms/Alarm[i++]

            

            MyData = new List<UserMaster>();

            XmlNode UsConfiguration = MyWindow._XmlUsCfg.SelectSingleNode("UsConfiguration");

            for (int n = 0; n < MyWindow.NumberOfCnc; n++)
            {
                MyData.Add(new UserMaster());
                MyData[n].ParUser = new List<ParUser>();

                // Each UserCnc_n node and its DefineAlarms child must exist; a missing node makes
                // the next call throw.
                XmlNode UserCnc = UsConfiguration.SelectSingleNode("UserCnc_" + n.ToString());
                XmlNode DefineAlarm = UserCnc.SelectSingleNode("DefineAlarms");
                XmlNodeList Alarms = DefineAlarm.SelectNodes("Alarm");

                for (int k = 0; k < Alarms.Count; k++)
                {
                    ParUser ua = new ParUser();
                    // The prefix to remove is built from the alarm's position. "(E2) Door open" at
                    // position 2 becomes "Door open".
                    string Search = "(E" + MyData[n].ParUser.Count.ToString() + ")";
                    // A prefix whose number differs from the position is kept. Replace removes
                    // every occurrence of the matching text, not only a leading one.
                    ua.UserAlarmDescription = Alarms[k].InnerText.Replace(Search, "").Trim();
                    ua.UserAlarmCode = MyData[n].ParUser.Count;

                    MyData[n].ParUser.Add(ua);
                }
            }
        }

        /// <summary>
        /// Rebuilds MyData from the alarm strings in _MyIsoNsCfg and strips prefixes the same way
        /// LoadData does.
        /// </summary>
        internal void _ImportData()
        {

            MyData = new List<UserMaster>();
            for (int n = 0; n < MyWindow.NumberOfCnc; n++)
            {
                MyData.Add(new UserMaster());
                MyData[n].ParUser = new List<ParUser>();

                for (int k = 0; k < MyWindow._MyIsoNsCfg[n]._DefineAlarms.Count; k++)
                {
                    ParUser ua = new ParUser();
                    string Search = "(E" + MyData[n].ParUser.Count.ToString() + ")";
                    ua.UserAlarmDescription = MyWindow._MyIsoNsCfg[n]._DefineAlarms[k].Replace(Search, "").Trim();
                    ua.UserAlarmCode = MyData[n].ParUser.Count;

                    MyData[n].ParUser.Add(ua);
                }
            }
        }


        //Ritorna i dati in un Xml di sessione !
        internal bool GetCfg(int _CnNumber, XmlNode _UserCnc)
        {

            // /UsConfiguration/UserCnc_n/DefineAlarms/Alarm[i++]

            XmlNode DefineAlarm = _UserCnc.SelectSingleNode("DefineAlarms");

            for (int k = 0; k < MyData[_CnNumber].ParUser.Count; k++)
            {
                // _UserCnc must belong to _XmlUsCfg, because elements created by one XmlDocument
                // cannot be appended into another.
                XmlElement Alarm = MyWindow._XmlUsCfg.CreateElement("Alarm");
                // Writes the position as an "(E<n>) " prefix. Entry 3 with "Low air" becomes "(E3)
                // Low air", and LoadData strips the prefix again.
                Alarm.InnerText = "(E" + k.ToString() + ") " + MyData[_CnNumber].ParUser[k].UserAlarmDescription;
                DefineAlarm.AppendChild(Alarm);
            }

            // Always returns true.
            return true;
        }

    }

    /// <summary>
    /// User alarm list of one CNC.
    /// </summary>
    public class UserMaster
    {
        public List<ParUser> ParUser { get; set; }
    }

    /// <summary>
    /// One alarm row: the code equals its position, and the description is stored without its
    /// (E&lt;n&gt;) prefix.
    /// </summary>
    public class ParUser
    {
        public int UserAlarmCode {get;set;}
        public string UserAlarmDescription { get; set; }
    }


}
