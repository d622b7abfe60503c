/*
 * A WPF control that shows up to nine buttons, one for each existing file path listed in
 * "_UsLastFile._us" under the IsoUs path, and opens the clicked file through the UsEditor's G-code
 * management. Assigning IsoUsProcess registers the control, subscribes to the style, run/stop and
 * component-registration events, and fills the buttons. The registration event locates the
 * UsEditor, whose UpdateFavorites event then refreshes the list again. Style names resolve to
 * Style objects in PanelStyle, which are stored on CmdObj and reach the grid elements through
 * bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using StyleProp;
using UsGcodeEditor;
using UsWork;


namespace UsExtendedFavorites
{
    /// <summary>
    /// Logica di interazione per Favorites.xaml
    /// </summary>
    public partial class Favorites : UserControl
    {
        CmdObj MyCmdObj;
        PanelStyle MyPanelStyle;
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        UsEditor MyUsEditor;
        private IsoUs MyIsoUs;

        /// <summary>
        /// Fixed at nine to match Fav_0 to Fav_8 and the cap of nine in _GetFavorites.
        /// </summary>
        readonly Button[] _FavBtn = new Button[9];

        public Favorites()
        {
            MyCmdObj = new CmdObj();
            InitializeComponent();

            MyPanelStyle = new PanelStyle();
            // SetBinding hands MyObjBind to GetAllBinding, so it runs before SetAllStyleBinding
            // reads that list.
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            DynamicLoadStyles();

            // MyIsoUs is still null here, so the style is read and stored at index 0.
            InitStyle();
            // Fills _FavBtn, so it must come before _CheckDimension, which dereferences each slot.
            _SetNamesBtn();           
            _CheckDimension();
        }

        void MyUsEditor_UpdateFavorites(object sender, EventArgs e)
        {
            _GetFavorites();
        }

        void MyIsoUs_RunStopChanged(object sender, BoolArgs e)
        {
            bool enable = false;
            // A true value disables every button and a false value enables them.
            if (!e.Value) enable = true;
            for (int i = 0; i < _FavBtn.Length; i++) _FavBtn[i].IsEnabled = enable;
        }

        void MyIsoUs_UsSetStyle(object sender, StyleArgs e)
        {
            SetStyle(e.NameStyle);
        }

        void MyIsoUs_UsRegisterComponents(object sender, GenArgs e)
        {
            FindUsGcodeEditor();
        }

        void Favorites_Click(object sender, RoutedEventArgs e)
        {
            Button MyButton = (Button)sender;
            // Tag holds the full path written by _GetFavorites, while Content shows only the file
            // name.
            MyUsEditor.MyUsGcodeManagement.OpenGcodeFile(MyButton.Tag.ToString(),true);
        }

        public IsoUs IsoUsProcess
        {
            set
            {
                MyIsoUs = value;
                MyIsoUs.UsFrameworkComponents.Add(this);
                MyIsoUs.UsSetStyle += MyIsoUs_UsSetStyle;
                MyIsoUs.RunStopChanged += MyIsoUs_RunStopChanged;
                MyIsoUs.UsRegisterComponents += MyIsoUs_UsRegisterComponents;
                // The list is filled as soon as the path source is known, before any
                // UpdateFavorites event.
                _GetFavorites();
            }
            get { return MyIsoUs; }
        }

        private void _CheckDimension()
        {
            // Screens taller than 768 pixels keep the default font size, and smaller ones get size
            // 10.
            if (SystemParameters.PrimaryScreenHeight > 768) return;
            for (int i = 0; i < _FavBtn.Length; i++) _FavBtn[i].FontSize = 10;
        }

        private void _SetNamesBtn()
        {
            _FavBtn[0] = Fav_0;
            _FavBtn[1] = Fav_1;
            _FavBtn[2] = Fav_2;
            _FavBtn[3] = Fav_3;
            _FavBtn[4] = Fav_4;
            _FavBtn[5] = Fav_5;
            _FavBtn[6] = Fav_6;
            _FavBtn[7] = Fav_7;
            _FavBtn[8] = Fav_8;

            for (int i = 0; i < _FavBtn.Length; i++) _FavBtn[i].Click += Favorites_Click;
        }

        private void _GetFavorites()
        {
            string[] MyResult;

            MyResult = _GetFiles();

            // Hiding all buttons first clears stale entries from a longer earlier list. For
            // example, 12 paths show buttons 0 to 8, and 4 paths show 0 to 3 with 4 to 8 hidden.
            for (int i = 0; i < _FavBtn.Length; i++) _FavBtn[i].Visibility = Visibility.Hidden;

            if (MyResult == null) return;

            int Count = 9;

            if (MyResult.Length < 9) Count = MyResult.Length;

            for (int i = 0; i < Count; i++)
            {
                _FavBtn[i].Visibility = Visibility.Visible;
                _FavBtn[i].Tag = MyResult[i];
                _FavBtn[i].Content = Path.GetFileNameWithoutExtension(MyResult[i]);
                _FavBtn[i].ToolTip = MyResult[i];
            }
        }

        public string[] _GetFiles()
        {
            try
            {
                string piFileName = MyIsoUs.GetPathIsoUs + "\\_UsLastFile._us";
                // Check File Exist
                if (!File.Exists(piFileName)) return null;
                string[] lines = File.ReadAllLines(piFileName);
                if (lines.Length == 0) return null;
                // Lines that do not name an existing file are dropped while file order is kept, so
                // the result can be an empty array, which leaves every button hidden.
                lines = lines.Where(val =>{return File.Exists(val);}).ToArray();
                return lines;
            }
            catch
            {
                // A read or path failure is treated like a missing list, and the caller hides all
                // buttons.
                return null;
            }
        }

        private void FindUsGcodeEditor()
        {
            // Int search plugin
            for (int i = 0; i < MyIsoUs.UsFrameworkComponents.Count; i++)
            {
                Type watchType = MyIsoUs.UsFrameworkComponents[i].GetType();
                // The exact type match skips subclasses of UsEditor, and only the first match is
                // subscribed.
                if (watchType == typeof(UsEditor))
                {
                    MyUsEditor = (UsEditor)MyIsoUs.UsFrameworkComponents[i];
                    MyUsEditor.UpdateFavorites += MyUsEditor_UpdateFavorites;
                    return;
                }
            }
        }

        private void SetStyle(string NameStyle)
        {
            // The style name is saved under "Style" for the current CNC index, or for index 0 when
            // no IsoUs is set.
            if (MyIsoUs == null) UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, 0);
            else UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyIsoUs.GetIndexCnC);
            object temp = MyPanelStyle[NameStyle]["MainGridStyle"];
            // Assigning to CmdObj raises PropertyChanged, which restyles every element bound to
            // that property name.
            MyCmdObj.UsGridStyle = (Style)temp;
            temp = MyPanelStyle[NameStyle]["PlugInButton"];
            MyCmdObj.UsPlugInButtonStyle = (Style)temp;
        }

        private void InitStyle()
        {
            // "Green" is passed as the default argument to GetValue.
            if (MyIsoUs == null) SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "Green", 0));
            else SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "Green", MyIsoUs.GetIndexCnC));
        }

        private void SetBinding()
        {
            GetAllBinding MyAllBinding = new GetAllBinding(MyGrid, MyObjBind);
        }

        // Dynamic Load Style ------------------------------------------
        private void DynamicLoadStyles()
        {
            UsStyles MyUsStyles = UsStyles.Instance;
            MyPanelStyle = MyUsStyles.MyPanelStyle;
        }

        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            for (int i = 0; i < MyList.Count; i++)
            {
                // Each element's Style is bound to the CmdObj property named by BindingName, such
                // as "UsGridStyle".
                Binding MyBinding = new Binding(MyList[i].BindingName) { Source = MyCmdObj };
                FrameworkElement MyFrameworkElement = MyList[i].GetObjType as FrameworkElement;
                MyFrameworkElement.DataContext = MyCmdObj;
                MyFrameworkElement.SetBinding(FrameworkElement.StyleProperty, MyBinding);
              
            }
        }
    }

    /// <summary>
    /// Holds the current grid and button styles that the control's elements bind to.
    /// </summary>
    public class CmdObj : System.ComponentModel.INotifyPropertyChanged
    {
         private Style _UsPlugInButtonStyle;
         public Style UsPlugInButtonStyle
        {
            get { return _UsPlugInButtonStyle; }
            set
            {
                _UsPlugInButtonStyle = value;
                OnPropertyChanged("UsPlugInButtonStyle");
            }
        }


        private Style _UsGridStyle;
        public Style UsGridStyle
        {
            get { return _UsGridStyle; }
            set
            {
                _UsGridStyle = value;
                OnPropertyChanged("UsGridStyle");
            }
        }

        // Procedures and function
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Sends the property name so that only bindings on that property are refreshed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }


}
