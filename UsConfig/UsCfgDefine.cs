/*
 * Keeps, for each configured CNC, a list of named defines, each with a value and a description,
 * and shows the list of the CNC picked by MyWindow.CncSelect in DataGridDefine. NewConfig and
 * AddCnc build lists for a blank setup, LoadData fills them from the UsConfiguration XML, and
 * _ImportData fills them from comma-separated strings. GetCfg writes one CNC's list back as Define
 * elements. MyData must be filled before ShowData, AddDefine, RemoveDefine or GetCfg run, since
 * each indexes it by CNC number. While a cell at display index 0 or 2 is edited, its text box is
 * hooked so typed text goes through MyWindow.MyUtility.CheckIsVar, the Space key is blocked and
 * letters are upper-cased.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace UsConfig
{
    public class UsCfgDefine
    {

        MainWindow MyWindow;

        /// <summary>
        /// Indexed by CNC number; entry n holds the defines of the n-th CNC, and the grid is bound
        /// to entry MyWindow.CncSelect.
        /// </summary>
        internal List<DefineMaster> MyData;
        /// <summary>
        /// The cell editor whose input is being filtered; this first box is never shown and only
        /// gives the first unhook in DataGridDefine_PreparingCellForEdit a harmless target.
        /// </summary>
        TextBox MyText = new TextBox();
        /// <summary>
        /// True while the edited cell is at display index 2 and false at index 0; it is passed to
        /// CheckIsVar with each typed text.
        /// </summary>
        bool _FlgVar = false;
        #region constructor
        public UsCfgDefine(MainWindow _MyWindow)
        {
            MyWindow = _MyWindow;
        }
        #endregion

        /// <summary>
        /// Passes each typed text, the editor's current text and the column flag to CheckIsVar
        /// before the text box takes the input.
        /// </summary>
        private void MyText_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            MyWindow.MyUtility.CheckIsVar(e, MyText.Text, _FlgVar);
        }

        /// <summary>
        /// Only the columns at display index 0 and 2 get the input hooks; other columns are edited
        /// without them.
        /// </summary>
        private void DataGridDefine_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            if (e.Column.DisplayIndex == 0 || e.Column.DisplayIndex == 2)
            {
                // Detaching from the previous editor first keeps a single set of handlers on the
                // box currently in edit.
                if (MyText != null)
                {
                    MyText.PreviewTextInput -= MyText_PreviewTextInput;
                    MyText.PreviewKeyDown -= MyText_PreviewKeyDown;
                    MyText = null;
                }
                _FlgVar = false;
                // Index 2 turns the flag on; index 0 keeps the false set just above.
                if (e.Column.DisplayIndex == 2) _FlgVar = true;
                MyText = (TextBox)e.EditingElement;
                MyText.PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(MyText_PreviewTextInput);
                MyText.PreviewKeyDown += MyText_PreviewKeyDown;
                // The box upper-cases letters itself, so text stored from this cell is in
                // capitals.
                MyText.CharacterCasing = CharacterCasing.Upper;
            }
        }

        void MyText_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marking Space handled stops the key before it turns into text input, so no space can
            // be typed.
            if (e.Key == System.Windows.Input.Key.Space) e.Handled = true;
        }

        #region config methods
        /// <summary>
        /// Starts a configuration with a single CNC holding an empty define list.
        /// </summary>
        internal void NewConfig()
        {
            //Create array  
            MyData = new List<DefineMaster>();
            AddCnc();
        }

        /// <summary>
        /// Appends an empty list for a new CNC and rebinds the grid, which still shows the
        /// CncSelect entry rather than the new one.
        /// </summary>
        internal void AddCnc()
        {
            MyData.Add(new DefineMaster());
            MyData[MyData.Count - 1].ParDefine = new List<ParDefine>() { };
            RefreshList();
        }

        /// <summary>
        /// Removes the selected row after a Yes/No prompt that names it; with no selection (index
        /// -1) nothing happens. The grid index equals the list index because ShowData turns off
        /// sorting and reordering.
        /// </summary>
        internal void RemoveDefine()
        {
            if (MyWindow.DataGridDefine.SelectedIndex == -1) return;

            string str = StyleProp.Locale.Instance["@_CFG REMOVE THE PARAMETER"];
            str += "\n" + MyData[MyWindow.CncSelect].ParDefine[MyWindow.DataGridDefine.SelectedIndex].DefineName;
            string strTitle = StyleProp.Locale.Instance["@_WARNING"];
            MessageBoxResult result = MessageBox.Show(str, strTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.No) return;
            MyData[MyWindow.CncSelect].ParDefine.RemoveAt(MyWindow.DataGridDefine.SelectedIndex);            
            RefreshList();
        }

        internal void AddDefine()
        {
            ParDefine oElement = new ParDefine();
            // The default name uses the count before adding, e.g. three existing defines give
            // DEF_3.
            oElement.DefineName = "DEF_" + (MyData[MyWindow.CncSelect].ParDefine.Count).ToString();
            oElement.DefineDescription = ".....";
            oElement.DefineValue = "0";
            MyData[MyWindow.CncSelect].ParDefine.Add(oElement);
            RefreshList();
            // The new row is the last one, so it is selected and scrolled into view for editing at
            // once.
            MyWindow.DataGridDefine.SelectedIndex = MyData[MyWindow.CncSelect].ParDefine.Count - 1;
            MyWindow.DataGridDefine.ScrollIntoView(MyData[MyWindow.CncSelect].ParDefine[MyWindow.DataGridDefine.SelectedIndex]);
        }
        /// <summary>
        /// A List&lt;T&gt; sends no change notices, so the grid is unbound, cleared and bound again
        /// to show adds and removes; Items.Clear is only allowed once ItemsSource is null.
        /// </summary>
        private void RefreshList()
        {
            MyWindow.DataGridDefine.ItemsSource = null;
            MyWindow.DataGridDefine.Items.Clear();
            MyWindow.DataGridDefine.ItemsSource = MyData[MyWindow.CncSelect].ParDefine;   
        }


        /// <summary>
        /// Sets up the grid once MyData exists: translates each header using its current text as
        /// the locale key, locks sorting, resizing, reordering and row adding, binds the selected
        /// CNC's list and applies cell and header styles.
        /// </summary>
        internal void ShowData()
        {
            for (int c = 0; c < MyWindow.DataGridDefine.Columns.Count  ; c++)
                MyWindow.DataGridDefine.Columns[c].Header = StyleProp.Locale.Instance[MyWindow.DataGridDefine.Columns[c].Header.ToString()];

           // Style set name from the environment settings, with a default when none is stored; it
           // selects the entry in MyPanelStyle.
           string y = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0);
            MyWindow.DataGridDefine.AutoGenerateColumns = false;
            MyWindow.DataGridDefine.Background = Brushes.Transparent;
            MyWindow.DataGridDefine.MinRowHeight = 35;

            MyWindow.DataGridDefine.CanUserReorderColumns = false;
            MyWindow.DataGridDefine.CanUserResizeColumns = false;
            MyWindow.DataGridDefine.CanUserSortColumns = false;
            MyWindow.DataGridDefine.CanUserAddRows = false;
            MyWindow.DataGridDefine.HeadersVisibility = DataGridHeadersVisibility.Column;
            MyWindow.DataGridDefine.PreparingCellForEdit += DataGridDefine_PreparingCellForEdit;

            MyWindow.DataGridDefine.ItemsSource = MyData[MyWindow.CncSelect].ParDefine;

            var CellStyle = MyWindow.MyPanelStyle[y]["UsDataGridCellStyle"];
            var HeaderTitle = MyWindow.MyPanelStyle[y]["UsGridViewHeaderStyle"];
            MyWindow.DataGridDefine.CellStyle = (Style)CellStyle;
            MyWindow.DataGridDefine.FontSize = 14;
            // Every column is cast to DataGridTextColumn, so each column in this grid must be a
            // text column or the cast throws.
            for (int i = 0; i < MyWindow.DataGridDefine.Columns.Count; i++)
            {
                DataGridTextColumn item = (DataGridTextColumn)MyWindow.DataGridDefine.Columns[i];
                item.FontSize = 14;
            }
            MyWindow.DataGridDefine.ColumnHeaderStyle = (Style)HeaderTitle;
        }
        #endregion
        #region import config methods

        /// <summary>
        /// Rebuilds MyData from UsConfiguration/UserCnc_n/SystemDefine/Define nodes for n from 0 to
        /// NumberOfCnc-1; a missing node or a missing Name, Value or Description attribute throws
        /// NullReferenceException.
        /// </summary>
        internal void LoadData()
        {
            MyData = new List<DefineMaster>();
            XmlNode _UsVariables = MyWindow._XmlUsCfg.SelectSingleNode("UsConfiguration");
            for (int cnc = 0; cnc < MyWindow.NumberOfCnc; cnc++)
            {
                MyData.Add(new DefineMaster());
                MyData[cnc].ParDefine = new List<ParDefine>() { };
                XmlNode _UserCnc = _UsVariables.SelectSingleNode("UserCnc_" + cnc.ToString());
                XmlNode _SystemDefine = _UserCnc.SelectSingleNode("SystemDefine");
                XmlNodeList _Items = _SystemDefine.SelectNodes("Define");

                for (int i = 0; i < _Items.Count; i++)
                {
                    ParDefine oElement = new ParDefine();
                    oElement.DefineName = _Items[i].Attributes.GetNamedItem("Name").Value.ToString();
                    oElement.DefineValue = _Items[i].Attributes.GetNamedItem("Value").Value.ToString();
                    oElement.DefineDescription = _Items[i].Attributes.GetNamedItem("Description").Value.ToString();
                    MyData[cnc].ParDefine.Add(oElement);
                }
            }
        }

        /// <summary>
        /// Builds MyData from _MyIsoNsCfg[n]._SystemDefine, splitting each entry on commas, e.g.
        /// "X1,5,Offset" gives name X1, value 5, description Offset. Fewer than three parts throws,
        /// and parts after the third are dropped.
        /// </summary>
        internal void _ImportData() 
        {
            MyData = new List<DefineMaster>();
           
            for (int cnc = 0; cnc < MyWindow.NumberOfCnc; cnc++)
            {
                MyData.Add(new DefineMaster());
                MyData[cnc].ParDefine = new List<ParDefine>() { };                    

                for (int i = 0; i < MyWindow._MyIsoNsCfg[cnc]._SystemDefine.Count; i++)
                {
                    ParDefine oElement = new ParDefine();
                    string[] _Items = MyWindow._MyIsoNsCfg[cnc]._SystemDefine[i].Split(new char[] { ',' });
                    oElement.DefineName = _Items[0];
                    oElement.DefineValue = _Items[1];
                    oElement.DefineDescription = _Items[2];
                    MyData[cnc].ParDefine.Add(oElement);
                }
            }
        }
        #endregion
        #region write config
        /// <summary>
        /// Appends one Define element per row of CNC _CnNumber, in list order, to the existing
        /// SystemDefine child of _UserCnc; children already there are kept, and the method returns
        /// true in every case.
        /// </summary>
        internal bool GetCfg(int _CnNumber,XmlNode _UserCnc)
        {
            XmlNode _SystemDefine = _UserCnc.SelectSingleNode("SystemDefine");

            for (int i = 0; i < MyData[_CnNumber].ParDefine.Count; i++)
            {
                XmlElement itemDefine = MyWindow._XmlUsCfg.CreateElement("Define");                
                itemDefine.SetAttribute("Name", MyData[_CnNumber].ParDefine[i].DefineName);
                itemDefine.SetAttribute("Value", MyData[_CnNumber].ParDefine[i].DefineValue);
                itemDefine.SetAttribute("Description", MyData[_CnNumber].ParDefine[i].DefineDescription);
                _SystemDefine.AppendChild(itemDefine);
            }         
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Holder for one CNC's define list; the list starts null and is set by the code that creates
    /// the holder.
    /// </summary>
    public class DefineMaster
    {
        public List<ParDefine> ParDefine { get; set; }


        public DefineMaster() { }
    }
    /// <summary>
    /// One define row; the value is kept as a string just like the name and description.
    /// </summary>
    public class ParDefine
    {
        

        public string DefineName { get; set; }
        public string DefineDescription { get; set; }
        public string DefineValue { get; set; }
    }

    
}
