/*
 * User control with the plug-in toggle button and label; it also owns the state shared with the
 * loader and popup form: the definition list, the instance array and the styles. Assigning
 * IsoUsProcess hooks the host events and registers this control as toolbar 0's handler and grid.
 * It then runs the loader. When the host raises UsRegisterComponents, the control builds, shows
 * and registers the popup form. Clicking the button toggles the popup. ShowPlugIn and PlugInClose
 * find an entry by name and call its instance. Style changes copy style objects from the shared
 * panel styles into MyCmdObj, which the bindings read, and onto MyLabel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using UsWork;
using static UsWork.UsUtilityCs;
using StyleProp;

namespace UsPlugIn
{
    public partial class UsPlugInManager : UserControl
    {
        /// <summary>
        /// Used to show all Plug-In in a interface (Button and other opportunity). 
        /// See Also: UsPlugInForm
        /// </summary>
        
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();

        /// <summary>
        /// The host; its Tag must be the host Window for the form's registration and for owner
        /// assignment.
        /// </summary>
        public IsoUs MyIsoUs;
        internal CmdObj MyCmdObj;

        /// <summary>
        /// Filled by UsPlugInLoader. Index i here matches MyUsPlugIn[i] and the button's Tag.
        /// </summary>
        public List<UsPlugInDef> MyListPlugIn = new List<UsPlugInDef>();

        internal PanelStyle MyPanelStyle;
        private UsPlugInLoader _MyPlugInLoaded;
        /// <summary>
        /// Count of elements placed on the toolbar grid, capped at four.
        /// </summary>
        private int _ToolBarPos = 0;
        public enum ExpandDirectionType { Top, Bottom };
        internal UsPlugInManager.ExpandDirectionType _ExpandDirection;
        internal UsPlugInForm MyUsPlugInForm = null;
        /// <summary>
        /// Null until the form activates plug-ins; a slot stays null when its instance could not be
        /// created.
        /// </summary>
        public IUsPlugIn[] MyUsPlugIn;
        /// <summary>
        /// Highest toolbar column used so far, with -1 meaning none.
        /// </summary>
        private Int32 _LastPosition = -1;
        /// <summary>
        /// The expand direction defaults to Bottom. The button's style binding is set before the
        /// shared panel styles are loaded and the saved style is applied.
        /// </summary>
        public UsPlugInManager()
        {
            InitializeComponent();
            _ExpandDirection = UsPlugInManager.ExpandDirectionType.Bottom;	//Mette a priori il comanda dei PlugIn in Bottom
            MyCmdObj = new CmdObj();
            MyPanelStyle = new PanelStyle();
            this.SetBinding();
            this.SetAllStyleBinding(MyObjBind);
            this.DynamicLoadStyles();
            this.InitStyle();
        }

        #region Click

        #endregion
        #region Private Functions
            private void MyIsoUs_UsRegisterComponents(object sender, GenArgs e)
            {
                // The form constructor does the activation, button layout and autorun. Show fires
                // Loaded, which hides it again, and RegisterUs then hooks the host window.
                MyUsPlugInForm = new UsPlugInForm(this);
                MyUsPlugInForm.Show();
                MyUsPlugInForm.RegisterUs();
            }
            /// <summary>
            /// Returns false once four elements are placed. A new highest position gives columns 0
            /// to position one star each and column 4 the rest of five stars: position 1 gives 1*,
            /// 1* and 3*. Afterwards, the label font shrinks in 0.5 steps until _TestMis passes.
            /// </summary>
            private bool PlugInAddInToolBar(Grid _ToolGrid, UIElement _Element, Int32 _Position)
            {
                if (_ToolBarPos == 4) return false;
                _Element = MyIsoUs.UsUtility.SetElementParameters(_Element, 0, _Position);
                if (_Position > _LastPosition)
                {
                    _LastPosition = _Position;
                    SplitColoumn(_Position + 1);
                }
                _ToolBarPos++;
                Grid.SetColumn(_Element, _Position);
                Grid.SetRow(_Element, 0);
                _ToolGrid.Children.Add(_Element);
                _ToolGrid.UpdateLayout();
                while (!_TestMis()) MyLabel.FontSize -= 0.5;
                return true;
            }
            /// <summary>
            /// Passes when the label's actual width is at least the measured text width plus 10.
            /// </summary>
            private bool _TestMis()
            {
                System.Windows.Size MyS = MeasureText(MyLabel.Content.ToString(), MyLabel.FontFamily, MyLabel.FontStyle, MyLabel.FontWeight, MyLabel.FontStretch, MyLabel.FontSize);
                if (MyLabel.ActualWidth < MyS.Width + 10) return false;
                else return true;
            }
            private System.Windows.Size MeasureTextSize(string text, System.Windows.Media.FontFamily fontFamily, System.Windows.FontStyle fontStyle, System.Windows.FontWeight fontWeight, System.Windows.FontStretch fontStretch, double fontSize)
            {
                var formattedText = new System.Windows.Media.FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface(fontFamily, fontStyle, fontWeight, fontStretch), fontSize, System.Windows.Media.Brushes.Black);
                return new System.Windows.Size(formattedText.Width, formattedText.Height);
            }
            /// <summary>
            /// Width is the sum of each character's glyph advance times the font size, and height
            /// is the tallest advance height. When the typeface has no glyph typeface, it falls
            /// back to FormattedText measurement.
            /// </summary>
            private System.Windows.Size MeasureText(string text, System.Windows.Media.FontFamily fontFamily, System.Windows.FontStyle fontStyle, System.Windows.FontWeight fontWeight, System.Windows.FontStretch fontStretch, double fontSize)
            {
                System.Windows.Media.Typeface typeface = new System.Windows.Media.Typeface(fontFamily, fontStyle, fontWeight, fontStretch);

                System.Windows.Media.GlyphTypeface glyphTypeface;

                if (!typeface.TryGetGlyphTypeface(out glyphTypeface))
                {
                    return MeasureTextSize(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize);
                }

                double totalWidth = 0;
                double totalHeight = 0;

                for (int n = 0; n < text.Length; n++)
                {
                    ushort glyphIndex = glyphTypeface.CharacterToGlyphMap[text[n]];
                    double width = glyphTypeface.AdvanceWidths[glyphIndex] * fontSize;
                    double height = glyphTypeface.AdvanceHeights[glyphIndex] * fontSize;

                    if (height > totalHeight)
                    {
                        totalHeight = height;
                    }

                    totalWidth += width;
                }

                return new System.Windows.Size(totalWidth, totalHeight);
            }
            /// <summary>
            /// Columns 0 to _Nc-1 share equally, and column 4 takes what remains of five stars.
            /// MyGrid needs at least five column definitions.
            /// </summary>
            private void SplitColoumn(Int32 _Nc)
            {
                for (int i = 0; i < _Nc; i++) this.MyGrid.ColumnDefinitions[i].Width = new System.Windows.GridLength(1, GridUnitType.Star);
                this.MyGrid.ColumnDefinitions[4].Width = new System.Windows.GridLength(5 - _Nc, GridUnitType.Star);
            }
        #endregion
        #region Metodi
            public ExpandDirectionType ExpandDirection
            {
                get { return _ExpandDirection; }
                set { _ExpandDirection = value; }
            }
            /// <summary>
            /// Reads false when no form exists or it is hidden. Setting true repositions the form,
            /// fades it in, and tries to make the host window its owner, ignoring any failure.
            /// Setting it while no form exists does nothing.
            /// </summary>
            public Boolean PlugInShow
            {
                get
                {
                    if (MyUsPlugInForm == null) return false;
                    if (MyUsPlugInForm.Visibility == Visibility.Hidden) return false;
                    return true;
                }
                set
                {
                    if (MyUsPlugInForm == null) return;
                    if (value == false) MyUsPlugInForm.Visibility = Visibility.Hidden;
                    else
                    {
                        MyUsPlugInForm.SetPosition();
                        MyUsPlugInForm.PlugInShow();
                        try
                        {
                            MyUsPlugInForm.Owner = (Window)this.MyIsoUs.Tag;
                        }
                        catch
                        {
                        }
                    }
                }
            }
        #endregion
        #region Metodi exported
            public IsoUs IsoUsProcess
            {
                get { return MyIsoUs; }
                set
                {
                    // The definitions are loaded only after the toolbar handler and grid are
                    // registered. The label text comes from the locale key "@_PLUG IN".
                    MyIsoUs = value;
                    MyIsoUs.UsRegisterComponents += new EventHandler<GenArgs>(MyIsoUs_UsRegisterComponents);
                    MyIsoUs.UsUtility.UsToolBars[0].UsToolBar = new AddInToolBar(PlugInAddInToolBar);
                    MyIsoUs.UsUtility.UsToolBars[0].UsToolBarGrid = MyGrid;
                    MyIsoUs.UsFrameworkComponents.Add(this);
                    MyIsoUs.UsSetStyle += new EventHandler<UsWork.StyleArgs>(MyIsoUs_UsSetStyle);
                    _MyPlugInLoaded = new UsPlugInLoader(this);

                    MyLabel.Content = (StyleProp.Locale.Instance["@_PLUG IN"]);
                }
            }
            private void MyIsoUs_UsSetStyle(object sender, UsWork.StyleArgs e)
            {
                SetStyle(e.NameStyle);
            }
            private void BtnPlugIn_Click(object sender, RoutedEventArgs e)
            {
                PlugInShow = !PlugInShow;
            }
            /// <summary>
            /// Finds the first entry with that name. Once instances exist, entries whose instance
            /// is null are skipped. Index stays -1 when nothing matches.
            /// </summary>
            internal Boolean PlugInExists(string Name, out Int32 Index)
            {
                Index = -1;
                if (MyListPlugIn == null) return false;
                for (int i = 0; i < MyListPlugIn.Count; i++)
                {
                    if (MyListPlugIn[i].Name == Name && (MyUsPlugIn == null || MyUsPlugIn[i] != null))
                    {
                        Index = i;
                        return true;
                    }
                }
                return false;
            }
            /// <param name="PlugInName">Contiene il nome del PlugIn che si vuole visualizzare</param>
            /// <returns>Ritorna True se ha trovato il Plug In richiamato</returns>
            public Boolean ShowPlugIn(String PlugInName)
            {
                // Returns false before the form has created instances or when no live entry has
                // that name; otherwise it runs the plug-in and returns true.
                Int32 MyIndex;
                if (!PlugInExists(PlugInName, out MyIndex) || MyUsPlugIn == null) return false;
                MyUsPlugIn[MyIndex].Executes();
                return true;
            }
            public Boolean PlugInClose(String PlugInName)
            {
                Int32 MyIndex;
                // Same lookup rules as ShowPlugIn, but it calls the plug-in's Close.
                if (!PlugInExists(PlugInName, out MyIndex) || MyUsPlugIn == null) return false;
                MyUsPlugIn[MyIndex].Close();
                return true;
            }
        #endregion
        #region Gestione Stili
            /// <summary>
            /// Outside the designer the shared UsStyles panel styles replace the empty PanelStyle
            /// made in the constructor; in the designer only the button style is taken from the
            /// local "PlugInButton" resource.
            /// </summary>
            private void DynamicLoadStyles()
            {
                //Verifico DesignerMode
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    StyleProp.UsStyles MyAux = StyleProp.UsStyles.Instance;
                    MyPanelStyle = MyAux.MyPanelStyle;
                }
                else { MyCmdObj.UsPlugInButtonStyle = (Style)this.FindResource("PlugInButton"); }
            }
            private void InitStyle()
            {
                if (DesignerProperties.GetIsInDesignMode(this)) return;
                // Reads the saved "Style" value at index 0, defaulting to "UsGreen.xaml".
                SetStyle(StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Style", "UsGreen.xaml",0));
            }
            /// <summary>
            /// MainGridStyle becomes CmdObj.UsGridStyle, which styles the form's grid, and
            /// PlugInButton styles the toggle button. UsPlugInLabel must be a Label whose
            /// appearance is copied onto MyLabel. Copying FontSize replaces any size that
            /// PlugInAddInToolBar reduced.
            /// </summary>
            private void SetStyle(String NameStyle)
            {
                if (DesignerProperties.GetIsInDesignMode(this)) return;
                StyleProp.UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle,0);        // Memorizzo lo stile corrente
                Object MyObj = MyPanelStyle[NameStyle]["MainGridStyle"];
                MyCmdObj.UsGridStyle = (Style)MyObj;

                MyObj = MyPanelStyle[NameStyle]["PlugInButton"];
                MyCmdObj.UsPlugInButtonStyle = (Style)MyObj;

                MyObj = MyPanelStyle[NameStyle]["UsPlugInLabel"];
                Label MyPlug = (Label)MyObj;
                this.MyLabel.FontSize = MyPlug.FontSize;
                this.MyLabel.Foreground = MyPlug.Foreground;
                this.MyLabel.FontFamily = MyPlug.FontFamily;
                this.MyLabel.Background = MyPlug.Background;
                this.MyLabel.BorderBrush = MyPlug.BorderBrush;
                this.MyLabel.BorderThickness = MyPlug.BorderThickness;
                this.MyLabel.FontWeight = MyPlug.FontWeight;
                this.MyLabel.Padding = MyPlug.Padding;
                this.MyLabel.Opacity = MyPlug.Opacity;
                this.MyLabel.OpacityMask = MyPlug.OpacityMask;
            }
            /// <summary>
            /// Binds each listed element's Style to the named MyCmdObj property, so assigning that
            /// property restyles the element.
            /// </summary>
            private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
            {
                for (int i = 0; i < MyList.Count; i++)
                {
                    Binding MyBind = new Binding(MyList[i].BindingName);
                    MyBind.Source = MyCmdObj;
                    FrameworkElement MyTo = MyList[i].GetObjType as FrameworkElement;
                    MyTo.DataContext = MyCmdObj;
                    MyTo.SetBinding(FrameworkElement.StyleProperty, MyBind);
                }
            }
            private void SetBinding()
            {
                MyObjBind.Add(new AutomaticSetBinding(this.BtnPlugIn, "UsPlugInButtonStyle"));
            }
        #endregion

    }
    
}
