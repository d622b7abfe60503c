/*
 * Implements a window where the user builds a list of up to six variables to show, loads it from
 * and saves it to the XML file named by GestUsShowVar.ShowVarFile, and styles itself from the
 * owning show window. Each entry is a UsDataShowValues whose first VarName character records its
 * kind: '$' for a named variable, ':' for a numeric address, and 'K' for a "$USER n" generic.
 * AddVar and RemoveVar edit the in-memory _List and clear _FlgSave. _SaveVar writes the list and
 * sets _FlgSave, and LoadInf reads it back, turning the prefix into a TypeVar attribute and back
 * again. On exit, the show window reloads its own defaults from that file.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml;
using System.IO;
using StyleProp;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.ComponentModel;
using UsFileBrowser;

namespace UsShowVar
{
    /// <summary>
    /// Interaction logic for ConfigWindow.xaml
    /// </summary>
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// Number of "$USER n" generics offered in the combo and accepted by GetUserGeneric, so n
        /// runs from 0 to 29.
        /// </summary>
        private const int MAX_NUMBER_USER_GENERIC = 30;

        /// <summary>
        /// Class construct
        /// </summary>
        public ConfigWindow(GestUsShowVar _MyGestShowVar)
        {
            // Assigned first because every later init step reaches the show window and manager
            // through this reference.
            MyGestShowVar = _MyGestShowVar;
            InitializeComponent();
            // SetBinding fills MyObjBind, and SetAllStyleBinding reads it on the next line, so
            // these two calls must stay in this order.
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            InitStyle();
            Translate();
  
            SetToolTip();
            // The grid columns are built before GetDefault sets ItemsSource from the loaded file.
            InitGrid();
            GetDefault();
            InitCombo();

        }

        #region Windows Event
        private void BtnRemove_Click(object sender, RoutedEventArgs e)
        {
            RemoveVar();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            _SaveVar();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            // Asks only when there is something to save and a change has happened since the last
            // save or load. _FlgSave starts true, so a window that was never edited closes without
            // a question.
            if( _List.Count > 0 && !_FlgSave )
            {
                string MyText = Locale.Instance["@_SAVE THE VARIABLES FILE"];
                string MyCaption = Locale.Instance["@_INFO"];
                MessageBoxResult result = MessageBox.Show(MyText, MyCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes )
                    _SaveVar();

            }
            
            
            // Makes the show window reload its variables from the file, so a save made just above
            // takes effect there.
            MyGestShowVar.ShowWin.GetDefault();
            this.Close();
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            AddVar();
        }

        private void TextName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string MyCar = e.Text;
            for (int i = 0; i < MyCar.Length; i++)
            {
                 char MyName = MyCar[i];
 
                 // One character that is not a letter, digit or underscore rejects the whole input
                 // text, not only that character.
                 if (! (Char.IsLetterOrDigit(MyName) || (MyName == '_'))   )
                 {
                        e.Handled = true;
                        break;
                 }

            }
            
        }

        private void TextAddr_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox AddTextBox = (TextBox)sender;
            // The shared numeric check decides, through e, whether the typed text is accepted.
            MyGestShowVar.MyManager.MyIsoUs.UsUtility.CheckIsNumeric(e, AddTextBox.Text, false, false);
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            // Clears the show window's reference to this window, so that window can tell that no
            // config window is open.
            MyGestShowVar.ShowWin.MyConfig = null;
        }
        #endregion

        #region Internal Method
        private ObservableCollection<UsDataShowValues> DataValues
        {
            get
            {
                return _DataValues;
            }
        }


        private void InitCombo()
        {
            // Editable, so a name can be typed as well as picked from the list.
            TextName.IsEditable = true;

            if (MyGestShowVar.MyManager.MyIsoUs.UsCompiler.GetUsVariables != null)
            {
                for (int i = 0; i < MyGestShowVar.MyManager.MyIsoUs.UsCompiler.GetUsVariables.Count; i++)
                    TextName.Items.Add(MyGestShowVar.MyManager.MyIsoUs.UsCompiler.GetUsVariables[i]);
            }

            // Adds "$USER 0" to "$USER 29" after the compiler's variables. AddVar turns these
            // entries into K-prefixed names through GetUserGeneric.
            for (int i = 0; i < MAX_NUMBER_USER_GENERIC; i++)
                TextName.Items.Add("$USER " + i);
        }

        private void RemoveVar()
        {
            // A negative index means no row is selected, so there is nothing to remove.
            if (GridVar.SelectedIndex < 0)
                return;

            string MyText = Locale.Instance["@_REMOVE THE VARIABLE"];
            string MyCaption = Locale.Instance["@_INFO"];
            MessageBoxResult result = MessageBox.Show(MyText, MyCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.No)
                return;

            try
            {
                // The grid shows _List directly, so the selected index is also the list index.
                _List.RemoveAt(GridVar.SelectedIndex);
                // _List is a plain List, which does not notify the grid of changes, so ItemsSource
                // is set to null and back to force a redraw.
                GridVar.ItemsSource = null;
                GridVar.ItemsSource = _List;
                _FlgSave = false;
            }
            catch
            { 
            }
        }

        internal void GetDefault()
        {
            // A missing file is not an error. The list just starts empty.
            if (!File.Exists(MyGestShowVar.ShowVarFile ))
                return;

            try
            {
                LoadInf(MyGestShowVar.ShowVarFile);
            }
            catch
            {
                // Any failure while reading the file is shown through the show window's error
                // display instead of being thrown.
                MyGestShowVar.ShowWin.ShowError();
            }
        }

        /// <summary>
        /// Load the file
        /// </summary>
        /// <param name="_Path">Full Path File Name</param>
        private void LoadInf(string _Path)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            // XmlResolver is null, so no external resources are fetched while the file loads.
            xmldoc.Load(_Path);

            XmlNode MainNode = xmldoc.SelectSingleNode("UsShowVar");

            //Revision
            XmlNode Node_Revision = MainNode.SelectSingleNode("Revision");


            //List
            XmlNodeList MyNodeList = MainNode.SelectNodes("VarDef");

            int MyCnt = MyNodeList.Count;

            for (int i = 0; i < MyCnt; i++)
            {

                // Reads no more than the first six VarDef entries, which matches the six-entry
                // limit in AddVar.
                if (i == 6)
                {
                    break;
                }

                // The Name, Description and TypeVar attributes are required. If one is missing,
                // GetNamedItem returns null, and the exception is handled in GetDefault.
                string Name = MyNodeList[i].Attributes.GetNamedItem("Name").Value.ToString();
                string Description = MyNodeList[i].Attributes.GetNamedItem("Description").Value.ToString();

                string TypeVar = MyNodeList[i].Attributes.GetNamedItem("TypeVar").Value.ToString();

                UsDataShowValues UsRecord = new UsDataShowValues();
                UsRecord.Description = Description;

                // Puts back the type prefix that _SaveVar removed. For example, Name "COUNT" with
                // TypeVar "Us_$" becomes "$COUNT", and Name "5" with "Us_K" becomes "K5".
                if (TypeVar == "Us_$")
                    Name = "$" + Name;
                if (TypeVar == "Us_:")
                    Name = ":" + Name;

                if (TypeVar == "Us_K")
                    Name = "K" + Name;

                UsRecord.VarName = Name;


                // Entries are added to whatever _List already holds. Nothing clears it before
                // loading.
                _List.Add(UsRecord);

            }

            GridVar.ItemsSource = null;
            GridVar.ItemsSource = _List;
        }


        private void _SaveVar()
        {

            // With an empty list, nothing is written, and the file is not emptied.
            if (_List.Count == 0)
                return;

            string MyText = Locale.Instance["@_OVERWRITE FILE"];
            string MyCaption = Locale.Instance["@_INFO"];
            MessageBoxResult result = MessageBox.Show(MyText, MyCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.No )
                return;



            XmlDocument MyXmlDoc = new XmlDocument();

            XmlNode MyNodeBase = MyXmlDoc.CreateElement("UsShowVar");
            MyXmlDoc.AppendChild(MyNodeBase);

            //Revision
            XmlElement MyElement = MyXmlDoc.CreateElement("Revision");
            // The root holds a Revision element that takes its value from the show window,
            // followed by one VarDef per entry.
            MyElement.SetAttribute("Value", MyGestShowVar.ShowWin.MyRevision);
            MyNodeBase.AppendChild(MyElement);
            
            //List
            for (int i = 0; i < _List.Count; i++)
            {
                XmlElement MyListElement = MyXmlDoc.CreateElement("VarDef");
                // The first character of VarName becomes the type tag and the rest becomes Name.
                // For example, ":120" is saved as TypeVar "Us_:" and Name "120". LoadInf reverses
                // this.
                string TypeVar = "Us_" + _List[i].VarName[0];
                string Name = _List[i].VarName.Remove(0, 1);
                MyListElement.SetAttribute("Name", Name);
                MyListElement.SetAttribute("Description", _List[i].Description);
                MyListElement.SetAttribute("TypeVar", TypeVar);

                MyNodeBase.AppendChild(MyListElement);
            }



            // The file is replaced completely with the current list.
            MyXmlDoc.Save(MyGestShowVar.ShowVarFile);
            _FlgSave = true;
        }

        private void InitGrid()
        {
            string MyVar = Locale.Instance["@_VARIABLE NAME"];
            string MyDes = Locale.Instance["@_VARIABLE DESCRIPTION"];


            DataValues.Clear();
            // Description takes 70% of the width and the name 30%. The widths are set below with
            // star units, which share out the width that is free.
            DataGridTextColumn MyColumn1 = new DataGridTextColumn()
            {
                Header = MyDes,
                Binding = new Binding("Description")
            };

            DataGridTextColumn MyColumn2 = new DataGridTextColumn()
            {
                Header = MyVar,
                Binding = new Binding("VarName")
            };


            GridVar.CanUserReorderColumns = false;
            GridVar.CanUserResizeColumns = false;
            GridVar.CanUserSortColumns = false;
            GridVar.CanUserAddRows = false;

            GridVar.Columns.Add(MyColumn1);
            GridVar.Columns.Add(MyColumn2);

            GridVar.Columns[0].Width = new DataGridLength(0.7, DataGridLengthUnitType.Star);
            GridVar.Columns[1].Width = new DataGridLength(0.3, DataGridLengthUnitType.Star);

            GridVar.HeadersVisibility = DataGridHeadersVisibility.Column;

            // Rows cannot be edited in place. Changes are made only through AddVar and RemoveVar.
            GridVar.IsReadOnly = true;
        }

        private void SetToolTip()
        {
            BtnAdd.ToolTip = Locale.Instance["@_ADD VAR"];
            BtnRemove.ToolTip = Locale.Instance["@_REMOVE VAR"];
            BtnExit.ToolTip = Locale.Instance["@_EXIT"];
            BtnSave.ToolTip = Locale.Instance["@_SAVE DEFAULT SHOW VAR"];
        }

        /// <summary>
        /// Set The Style
        /// </summary>
        /// <param name="NameStyle"></param>
        internal void SetStyle(string NameStyle)
        {
            //Change the var Style
            MyGrid1.Style = MyGestShowVar.ShowWin.MyGrid.Style;
            // Both grids take the show window's grid style so the two windows look the same.
            MyGrid.Style = MyGestShowVar.ShowWin.MyGrid.Style;
            // Stores the chosen style name in the environment settings under the index of the
            // current CNC.
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyGestShowVar.MyManager.MyIsoUs.GetIndexCnC);

            object MyFindObject;
            Label MyLabelObject;


            //Button Generic ADD
            MyFindObject = MyGestShowVar.ShowWin.MyPanelStyle[NameStyle]["ButtonGenericAdd"];
            // The style dictionary entry is a Label whose Content is an image file name. The name
            // is looked up under UsStyles\Images in the current directory.
            MyLabelObject = (Label)MyFindObject;
            _BtnAdd.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + MyLabelObject.Content.ToString(), UriKind.Absolute));
            BtnAdd.Background = _BtnAdd;

            //Button Generic REMOVE
            MyFindObject = MyGestShowVar.ShowWin.MyPanelStyle[NameStyle]["ButtonGenericRemove"];
            MyLabelObject = (Label)MyFindObject;
            _BtnRemove.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(Environment.CurrentDirectory + "\\UsStyles\\Images\\" + MyLabelObject.Content.ToString(), UriKind.Absolute));
            BtnRemove.Background = _BtnRemove;



            
            //Commands buttons
            MyFindObject = MyGestShowVar.ShowWin.MyPanelStyle[NameStyle]["ButtonCommandsStyle"];
            // This and the text box style are stored on the shared command object that the
            // elements' Style properties are bound to in SetAllStyleBinding.
            MyGestShowVar.ShowWin.MyCmdObj.UsButtonCommandsStyle = (Style)MyFindObject;

            MyGestShowVar.ShowWin.MyCmdObj.UsTextBox = (Style)MyGestShowVar.ShowWin.MyPanelStyle[NameStyle]["TextBoxStyle"];

            // The Exit and Save buttons reuse the backgrounds of the matching buttons on the show
            // window instead of loading their own images.
            BtnExit.Background = MyGestShowVar.ShowWin.BtnExit.Background;
            BtnSave.Background = MyGestShowVar.ShowWin.BtnSave.Background;


        }


        /// <summary>
        /// Init all style and required objects
        /// </summary>
        private void InitStyle()
        {
            // Uses the stored style name, or "UsGreen.xaml" when none is stored, read with index
            // 0.
            SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml", 0));

        }

        /// <summary>
        /// Set all style element binding on window
        /// </summary>
        /// <param name="MyList"></param>
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding MyBinding;

            for (int i = 0; i < MyList.Count; i++)
            {
                // Each element's Style is bound to the MyCmdObj property named by BindingName.
                // Styles placed on MyCmdObj by SetStyle therefore reach these elements through the
                // binding.
                MyBinding = new Binding(MyList[i].BindingName);
                MyBinding.Source = MyGestShowVar.ShowWin.MyCmdObj;
                FrameworkElement MyElement = MyList[i].GetObjType as FrameworkElement;
                MyElement.DataContext = MyGestShowVar.ShowWin.MyCmdObj;
                MyElement.SetBinding(FrameworkElement.StyleProperty, MyBinding);
            }

        }

        /// <summary>
        /// Check and set all binding type
        /// </summary>
        private void SetBinding()
        {

            // Both grids are scanned into the same MyObjBind list, so elements from both windows
            // areas get style bindings.
            GetAllBinding MyGetBind = new GetAllBinding(MyGrid, MyObjBind);
            MyGetBind = new GetAllBinding(MyGrid1, MyObjBind);
        }


        private void Translate()
        {
            Title               = Locale.Instance["@_CONFIG SHOW US VARIABLES"];
            LabelName.Content   = Locale.Instance["@_VARIABLE NAME"];
            LabelAddr.Content   = Locale.Instance["@_VARIABLE ADDRESS"];
            LabelDescr.Content  = Locale.Instance["@_VARIABLE DESCRIPTION"];
        }


        /// <summary>
        /// Get the user generic values $USER [0..29]
        /// </summary>
        /// <param name="_Name"></param>
        /// <param name="_GetName"></param>
        /// <returns></returns>
        private bool GetUserGeneric(string _Name, out string _GetName)
        {
            _GetName = null;

            try
            {
                // Splits on single spaces, so "$USER 7" gives two parts, while "$USER  7" with two
                // spaces gives three and fails.
                string[] Vect = _Name.Split(new char[] { ' ' });

                if (Vect.Length != 2)
                    return false;

                if (Vect[0] != "$USER")
                    return false;

                
                
                bool Found = false;
                
                // The number must match i.ToString() exactly for some i from 0 to 29. So "07" and
                // "30" are rejected, and "7" is accepted.
                for (int i = 0; i < MAX_NUMBER_USER_GENERIC  ; i++)
                {
                    if (Vect[1] == i.ToString())
                        Found = true;
                }

                if (!Found)
                    return false;


                // For example, "$USER 7" becomes "K7", the form stored in VarName and in the file.
                _GetName =  "K" + Vect[1];

                return true;
            }
            catch
            {
                return false;
            }
        }

        private void AddVar()
        {
            // The name is upper-cased before any checks, so duplicates are compared without regard
            // to case as typed.
            string MyVn = TextName.Text.Trim().ToUpper();
            string MyAd = TextAddr.Text.Trim();

            // Allows no more than six entries, the same limit LoadInf applies when reading.
            if (  _List.Count == 6  )
            {
                string MyText = Locale.Instance["@_MAX NUMBER VARIABLES"];
                string MyCaption = Locale.Instance["@_ERROR"];
                MessageBox.Show(MyText, MyCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Exactly one of name or address must be filled. Both filled, or both empty (the next
            // check), is rejected.
            if ( (MyVn != "") && (MyAd != "")  )
            {
                string MyText = Locale.Instance["@_ONLY NAME OR ADDRESS"];
                string MyCaption = Locale.Instance["@_ERROR"];
                MessageBox.Show(MyText, MyCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if((MyVn == "")  && (MyAd == "") )
            {
                string MyText = Locale.Instance["@_NAME OR ADDRESS"];
                string MyCaption = Locale.Instance["@_ERROR"];
                MessageBox.Show(MyText, MyCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            string MyUg;
            for (int i = 0; i < _List.Count; i++)
            {
                // Builds a candidate VarName for each form and compares it with each entry. A
                // name, an address, or a "$USER n" that maps to the same K name counts as already
                // inserted.
                if (  _List[i].VarName == "$" + MyVn || _List[i].VarName == ":" + MyAd || (GetUserGeneric(MyVn, out MyUg) && _List[i].VarName == MyUg) )
                {
                    string MyText = Locale.Instance["@_VARIABLE ALREADY INSERTED"];
                    string MyCaption = Locale.Instance["@_ERROR"];
                    MessageBox.Show(MyText, MyCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                    
                }
            }

            bool IsUserGeneric = false;

            // A name that starts with '$' can only be a "$USER n" generic. Any other '$' name is
            // rejected, because plain names get their '$' added below.
            if (MyVn != "" && MyVn.Substring(0, 1) == "$")
            {
                // On success, MyVn is replaced by its K form, so it must not be given the '$'
                // prefix again.
                if( !GetUserGeneric(MyVn, out MyVn) )
                {
                    string MyText = Locale.Instance["@_VARIABLE USER GENERIC NOT FOUND"];
                    string MyCaption = Locale.Instance["@_ERROR"];
                    MessageBox.Show(MyText, MyCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                IsUserGeneric = true;
            }

            UsDataShowValues MyNewItem = new UsDataShowValues();
            
            // The description is taken as typed, without trimming, and may be empty.
            MyNewItem.Description = TextDescr.Text;

            if (MyVn != "")
            {
                if ( !IsUserGeneric)
                    MyNewItem.VarName = "$" + MyVn;
                else
                    MyNewItem.VarName = MyVn;
            }
            else
                MyNewItem.VarName = ":" + MyAd;

            // The grid is refreshed as in RemoveVar, and the list is marked as unsaved.
            _List.Add(MyNewItem);
            
            GridVar.ItemsSource = null;
            GridVar.ItemsSource = _List;

            _FlgSave = false;

        }


        #endregion


        #region properties && fields
        private List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        private ImageBrush _BtnAdd = new ImageBrush();
        private ImageBrush _BtnRemove = new ImageBrush();

        private GestUsShowVar MyGestShowVar;

        private ObservableCollection<UsDataShowValues> _DataValues = new ObservableCollection<UsDataShowValues>();
        private List<UsDataShowValues> _List = new List<UsDataShowValues>();


        /// <summary>
        /// True while _List matches the file. It is cleared by every add or remove and set again by
        /// _SaveVar.
        /// </summary>
        private bool _FlgSave = true;
        

        #endregion

    }

    #region Public Class
    /// <summary>
    /// One grid row: a free-text description and a VarName whose first character gives its kind
    /// ('$', ':' or 'K').
    /// </summary>
    public class UsDataShowValues
    {
        public string Description
        {
            get;
            set;
        }
        public string VarName
        {
            get;
            set;
        }
    }
    #endregion
}
