/*
 * Keeps one list of pause codes per CNC and shows the list of the CNC at MyWindow.CncSelect in
 * DataGridPause. MyData is built by NewConfig (one CNC filled from the default XML file), by
 * LoadData (from the session XML) or by _ImportData (from _MyIsoNsCfg). GetCfg writes it back as
 * Pause elements. Each pause code equals its position in the list. Add and remove keep that true
 * by assigning the next count or by renumbering. Only descriptions are written out, and codes are
 * rebuilt by position on load.
 */
using System;
using StyleProp;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace UsConfig
{
    /// <summary>
    /// Every method indexes MyData with MyWindow.CncSelect, so that index must name an existing
    /// entry before any grid operation.
    /// </summary>
    public class UsPauseCode
    {
        private MainWindow MyWindow;
        /// <summary>
        /// Entry n corresponds to the UserCnc_n node of the session XML.
        /// </summary>
        internal List<PauseMaster> MyData;            //Lista Pause per ogni cnc !!

        public UsPauseCode(MainWindow _MyWindow)
        {
            MyWindow = _MyWindow;
        }

        /// <summary>
        /// Cancels any edit that starts in the column displayed first, so that column cannot be
        /// edited while the others can.
        /// </summary>
        void DataGridPause_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (e.Column.DisplayIndex == 0)
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Drops all loaded data and starts over with a single CNC. RefreshList then reads
        /// MyData[CncSelect], so CncSelect must be 0 here.
        /// </summary>
        internal void NewConfig()
        {
            //creo la lista con il numero di cnc
            MyData = new List<PauseMaster>();
            AddCnc();
        }

        /// <summary>
        /// The new CNC is appended at the end. RefreshList still shows the CNC at CncSelect, which
        /// may not be the new one.
        /// </summary>
        internal void AddCnc()
        {
            //aggiungo un nuovo modello con parametri vuoti !
            MyData.Add(new PauseMaster());

            // The list must exist before _LoadDefaultPar, which always appends to the last entry
            // of MyData.
            MyData[MyData.Count - 1].ParPause = new List<ParPause>();

            _LoadDefaultPar();      //Se c'ero già non faccio nulla, se lo devo allocare lo faccio subito
            RefreshList();          //Refresh !
        }

        /// <summary>
        /// Fills the last CNC entry with the default pauses listed under
        /// AxesMachineParameters/PauseCode of the default file. If the file is missing, the entry
        /// stays empty.
        /// </summary>
        private void _LoadDefaultPar()
        {
            //Se non esiste lo creo di default altrimenti uso quello utente !

            string PFile = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Velrazo\ISONS\InstallPathUs", "ISONS", Environment.CurrentDirectory) ?? Environment.CurrentDirectory;
            PFile += @"\Environment\UsDefault.xml";

            if (!File.Exists(PFile))
            {
                // Reports the missing path through the window and leaves the pause list empty.
                MyWindow._FileNotFound(PFile);
                return;
            }


            XmlDocument PXmlCfgNew = new XmlDocument();
            PXmlCfgNew.Load(PFile);

            //Parametri generali
            XmlNode MacParamNew = PXmlCfgNew.SelectSingleNode("AxesMachineParameters");

            // Both AxesMachineParameters and PauseCode must exist; if either is absent, the next
            // call throws a NullReferenceException.
            XmlNode CodePause = MacParamNew.SelectSingleNode("PauseCode");

            // The node list comes from the window's GetLanguage for this node. Each returned node
            // becomes one pause.
            XmlNodeList PList = MyWindow.GetLanguage(CodePause);

            for (int k = 0; k < PList.Count; k++)
            {

                ParPause pp = new ParPause();
                // The code is the position in the node list, so the defaults are numbered 0, 1, 2
                // and so on.
                pp.PauseCode = k;
                // Each node must carry a "Pause" attribute; otherwise GetNamedItem returns null
                // and this line throws.
                pp.PauseDescription = PList[k].Attributes.GetNamedItem("Pause").Value.ToString();

                MyData[MyData.Count - 1].ParPause.Add(pp);
            }
        }

        /// <summary>
        /// Removes the selected row of the current CNC after a Yes/No confirmation that shows its
        /// code.
        /// </summary>
        internal void RemovePause()
        {
            // Does nothing when no row is selected.
            if (MyWindow.DataGridPause.SelectedIndex == -1) return;

            string Mex = Locale.Instance["@_CFG REMOVE THE PARAMETER"];

            Mex = Mex + "\n" +
                  MyData[MyWindow.CncSelect].ParPause[MyWindow.DataGridPause.SelectedIndex].PauseCode.ToString();


            string PopUpTitle = Locale.Instance["@_WARNING"];

            MessageBoxResult ChoosedButton = MessageBox.Show(Mex,
                  PopUpTitle,
                  MessageBoxButton.YesNo,
                  MessageBoxImage.Warning);

            // A Yes/No box returns only Yes or No, so anything past this line means Yes.
            if (ChoosedButton == MessageBoxResult.No) return;

            MyData[MyWindow.CncSelect].ParPause.RemoveAt(MyWindow.DataGridPause.SelectedIndex);

            // Renumbering keeps codes equal to positions: removing code 1 from 0,1,2 leaves 0,1,
            // and the former 2 becomes 1.
            _RenumList();
            RefreshList();          //Refresh !

        }

        /// <summary>
        /// Appends a placeholder row to the current CNC, then selects the row and scrolls to it.
        /// </summary>
        internal void AddPause()
        {
            ParPause pp = new ParPause();

            pp.PauseDescription = ".....";
            // The current count is the next free position. With 3 pauses, the new code is 3.
            pp.PauseCode = MyData[MyWindow.CncSelect].ParPause.Count;

            MyData[MyWindow.CncSelect].ParPause.Add(pp);

            RefreshList();

            // Selection must come after RefreshList, because the new row only exists in the grid
            // after rebinding.
            MyWindow.DataGridPause.SelectedIndex = MyData[MyWindow.CncSelect].ParPause.Count - 1;
            MyWindow.DataGridPause.ScrollIntoView(MyData[MyWindow.CncSelect].ParPause[MyWindow.DataGridPause.SelectedIndex]);
        }

        /// <summary>
        /// Renumbers only the list of the CNC at CncSelect.
        /// </summary>
        private void _RenumList()
        {
            for (int k = 0; k < MyData[MyWindow.CncSelect].ParPause.Count; k++)
                MyData[MyWindow.CncSelect].ParPause[k].PauseCode = k;
        }

        private void RefreshList()
        {

            // Clearing ItemsSource first forces a rebind. A List raises no change notifications,
            // and assigning the same list again would not be seen as a change.
            MyWindow.DataGridPause.ItemsSource = null;
            // Items.Clear is only allowed while ItemsSource is null, so it must come between the
            // two assignments.
            MyWindow.DataGridPause.Items.Clear();
            MyWindow.DataGridPause.ItemsSource = MyData[MyWindow.CncSelect].ParPause;

        }

        //Visualizzo le proprietà !
        internal void ShowData()
        {
            //Adatto i testi delle Intestazioni delle colonne !
            for (int k = 0; k < MyWindow.DataGridPause.Columns.Count; k++)
                MyWindow.DataGridPause.Columns[k].Header = Locale.Instance[MyWindow.DataGridPause.Columns[k].Header.ToString()];

            //Variabili impostazione DataGrid
            string JPStyle = UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);

            MyWindow.DataGridPause.AutoGenerateColumns = false;
            MyWindow.DataGridPause.Background = System.Windows.Media.Brushes.Transparent;
            MyWindow.DataGridPause.MinRowHeight = 35;
            MyWindow.DataGridPause.CanUserReorderColumns = false;
            MyWindow.DataGridPause.CanUserResizeColumns = false;
            MyWindow.DataGridPause.CanUserSortColumns = false;
            MyWindow.DataGridPause.CanUserAddRows = false;
            MyWindow.DataGridPause.HeadersVisibility = DataGridHeadersVisibility.Column;

            MyWindow.DataGridPause.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(DataGridPause_BeginningEdit);

            MyWindow.DataGridPause.ItemsSource = MyData[MyWindow.CncSelect].ParPause;

            Object DataGridCellStyle = MyWindow.MyPanelStyle[JPStyle]["UsDataGridCellStyle"];
            Object DataGridColumnHeaderStyle = MyWindow.MyPanelStyle[JPStyle]["UsGridViewHeaderStyle"];

            MyWindow.DataGridPause.CellStyle = (Style)DataGridCellStyle;
            MyWindow.DataGridPause.FontSize = 14;

            for (int k = 0; k < MyWindow.DataGridPause.Columns.Count; k++)
            {
                // Every column must be a DataGridTextColumn, or this cast throws.
                DataGridTextColumn myCb = (DataGridTextColumn)MyWindow.DataGridPause.Columns[k];
                myCb.FontSize = 14;
            }
            MyWindow.DataGridPause.ColumnHeaderStyle = (Style)DataGridColumnHeaderStyle;
        }

        //Caricamento dei dati del file
        internal void LoadData()
        {
            // /UsConfiguration/UserCnc_n/CodePause/Pause

            XmlNode UsConfiguration = MyWindow._XmlUsCfg.SelectSingleNode("UsConfiguration");

            MyData = new List<PauseMaster>();
            for (int n = 0; n < MyWindow.NumberOfCnc; n++)
            {
                MyData.Add(new PauseMaster());
                MyData[n].ParPause = new List<ParPause>();

                // Each UserCnc_n node and its CodePause child must exist; a missing node makes the
                // next call throw.
                XmlNode UserCnc = UsConfiguration.SelectSingleNode("UserCnc_" + n.ToString());
                XmlNode CodePause = UserCnc.SelectSingleNode("CodePause");
                XmlNodeList Pause = CodePause.SelectNodes("Pause");

                for (int k = 0; k < Pause.Count; k++)
                {
                    ParPause ua = new ParPause();
                    ua.PauseDescription = Pause[k].InnerText;
                    // Codes are not read from the file. They are given by position, like the codes
                    // GetCfg leaves out when writing.
                    ua.PauseCode = MyData[n].ParPause.Count;

                    MyData[n].ParPause.Add(ua);
                }
            }
        }

        /// <summary>
        /// Rebuilds MyData from the pause strings in _MyIsoNsCfg. That array needs one entry for
        /// each of the NumberOfCnc CNCs.
        /// </summary>
        internal void _ImportData()
        {

            MyData = new List<PauseMaster>();
            for (int n = 0; n < MyWindow.NumberOfCnc; n++)
            {
                MyData.Add(new PauseMaster());
                MyData[n].ParPause = new List<ParPause>();

                for (int k = 0; k < MyWindow._MyIsoNsCfg[n]._CodePause.Count; k++)
                {
                    ParPause ua = new ParPause();
                    ua.PauseDescription = MyWindow._MyIsoNsCfg[n]._CodePause[k];
                    ua.PauseCode = MyData[n].ParPause.Count;

                    MyData[n].ParPause.Add(ua);
                }
            }
        }


        //Ritorna i dati in un Xml di sessione !
        internal bool GetCfg(int _CnNumber, XmlNode _UserCnc)
        {

            // /UsConfiguration/UserCnc_n/CodePause/Pause

            XmlNode CodePause = _UserCnc.SelectSingleNode("CodePause");

            for (int k = 0; k < MyData[_CnNumber].ParPause.Count; k++)
            {
                // The element is created by _XmlUsCfg, so _UserCnc must belong to that document;
                // otherwise AppendChild throws.
                XmlElement Alarm = MyWindow._XmlUsCfg.CreateElement("Pause");
                Alarm.InnerText = MyData[_CnNumber].ParPause[k].PauseDescription;
                CodePause.AppendChild(Alarm);
            }

            // Always returns true.
            return true;
        }
    }

    /// <summary>
    /// Pause list of one CNC.
    /// </summary>
    public class PauseMaster
    {
        public List<ParPause> ParPause{ get; set; }
    }

    /// <summary>
    /// One pause row: the code equals its position, and the description is the editable text.
    /// </summary>
    public class ParPause
    {
        public int PauseCode { get; set; }
        public string PauseDescription { get; set; }


    }




}
