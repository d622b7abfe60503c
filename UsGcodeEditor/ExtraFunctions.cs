using System;
using System.Collections.Generic;
using System.Windows;
using StyleProp;
using ICSharpCode.AvalonEdit;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using UsWork;
using System.Windows.Data;
using System.Text.RegularExpressions;
using ICSharpCode.AvalonEdit.Document;
using System.Windows.Media;
using System.Media;

namespace UsGcodeEditor
{
    /* -------------------------------------------------------------------------------------- */

    public class EditVarMaskCs
    {
        public string VarName { get; set; }
        public string VarDescr { get; set; }
        /// <summary>
        /// ValMin, ValMax, ValDef and NrDecimal are only stored here; nothing in this class checks
        /// the range or rounds to the decimals.
        /// </summary>
        public double ValMin { get; set; }
        public double ValMax { get; set; }
        public double ValDef { get; set; }
        public int NrDecimal { get; set; }
        /// <summary>
        /// Created together with the object, so a new mask never has a null enum list and callers
        /// can add entries straight away.
        /// </summary>
        public List<EditMaskEnumCs> Enums = new List<EditMaskEnumCs>();
    }

    /* ----------------------------------------- */

    public class EditMaskEnumCs
    {
        public string EnumDescr { get; set; }
        public double EnumValue { get; set; }
    }

    /* -------------------------------------------------------------------------------------- */

    /// <summary>
    /// Logica di interazione per FastVisuaWindow.xaml
    /// </summary>
    public partial class FastVisuaWindow : Window
    {
        /// <summary>
        /// Handed to GetAllBinding with MyGrid in SetBinding, then walked by SetAllStyleBinding, so
        /// SetBinding has to run first.
        /// </summary>
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        UsEditor MyUsEditor;
        int _CurrentLineShow;
        int _TotalLines;
        /// <summary>
        /// Text of the block loaded with StartLine 0, which EndWork puts back into the text box on
        /// reset.
        /// </summary>
        string _SaveFirstBlock;
        /// <summary>
        /// Text of a later block held back by LoadBlock; null means no block is waiting.
        /// </summary>
        string _Parking = null;
        /// <summary>
        /// Line at which the parked block starts; it becomes StartLineBlockInWork when the parked
        /// text is shown.
        /// </summary>
        int _StartLineParking;       
        internal int LineStartBlock { get; set; }        

        /// <summary>
        /// Owner window taken from MyIsoUs.Tag in WindowShow; its size and location events re-run
        /// SetPosition until this window closes.
        /// </summary>
        System.Windows.Window _Ts;

        /// <summary>
        /// InitializeComponent must create MyGrid and the labels before the binding calls use them.
        /// Setting CurrentLineShow to 0 calls ShowLine(-1), which returns at once because
        /// ModeFastVisua is still false.
        /// </summary>
        public FastVisuaWindow(UsEditor _MyUsEditor)
        {
            MyUsEditor = _MyUsEditor;
            InitializeComponent();
            SetBinding();
            SetAllStyleBinding(MyObjBind);
            InitStyle();
            Translate();
            CurrentLineShow = 0;
            TotalLinesToWork = 0;
        }


        private void _Ts_LocationChanged(object sender, EventArgs e)
        {
            SetPosition();
        }

        private void _Ts_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetPosition();
        }
       
       
        /// <summary>
        /// RealWidth, RealHeight, RealPosLeft and RealPosTop pass straight through to the window's
        /// own size and position; SetPosition writes through them.
        /// </summary>
        internal double RealWidth
        {
            get
            {
                return this.Width;
            }
            set
            {
                this.Width = value;
            }
        }

        /* ----------------------------------- */

        internal double RealHeight
        {
            get
            {
               
                    return this.Height;
              
            }
            set
            {
                this.Height = value;

            }
        }

        /* ----------------------------------- */

        internal double RealPosLeft
        {
            get
            {
                return this.Left;
            }
            set
            {
                this.Left = value;
            }
        }

        /* ----------------------------------- */

        internal double RealPosTop
        {
            get
            {
                return this.Top;
            }
            set
            {
                this.Top = value;
            }
        }

        /* ----------------------------------- */

        public int CurrentLineShow
        {
            get
            {
                return _CurrentLineShow;
            }
            set
            {
                // The label shows the 1-based number, while ShowLine gets a 0-based index: setting
                // 5 shows "5" and marks index 4.
                _CurrentLineShow = value;
                ShowActLine.Content = value;
                ShowLine(value - 1);/* Numero della linea viene incrementato con variabile NBlock*/

            }
        }

        /* ----------------------------------- */

        private int StartLineBlockInWork { get; set; }      

        /// <summary>
        /// Set by WindowShow; while false, ShowLine and LoadBlock do nothing.
        /// </summary>
        private bool ModeFastVisua { get; set; }

        /* ----------------------------------- */

        public int TotalLinesToWork
        {
            get
            {
                return _TotalLines;
            }
            set
            {
                // The getter returns one less than the value set, while the label shows the value
                // itself: setting 120 shows "120" and the getter returns 119. The constructor's 0
                // stores -1.
                _TotalLines = value-1;
                ShowTotalLines.Content = value;
            }
        }

        /* ----------------------------------- */

        public bool EndFile { get; set; } 

        /* ----------------------------------- */

        internal void EndWork(bool _value)
        {
            // Resets only in full mode and only when called with false: the first block comes
            // back, the view scrolls to the top, any parked block is dropped and the marker is
            // hidden. With true nothing changes.
            if (ModeFastVisua && !_value)
            {
                /* Azzeramento di Fast Visua */               
               MyTextFastVisua.Text = _SaveFirstBlock;
               MyTextFastVisua.ScrollToHome();
               _Parking = null;
               this.MarkerBorder.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /* ----------------------------------- */

        ///* Da Compiler viene informato per il numero di linea di flash all'interno della shell da visualizzare */
        private void ShowLine(int _Line)
        {
            if (!ModeFastVisua) return;
            /* Figo modo di colorare la riga corrente inserendo un rettangolo al posto della orribile linea
             * sotto statica e che non segue il carattere 
             *************************************************************************************/
            try
            {
                // Turns the absolute line into an index within the block now on screen: with
                // StartLineBlockInWork 200 and _Line 215, LineStB is 15.
                int LineStB = _Line - this.StartLineBlockInWork;
                // Once the index reaches the compiled block count with EndFile set, the flag is
                // cleared. If a block is parked, its text and start line replace the shown ones
                // and no marker is drawn for this call. With nothing parked, the code falls
                // through and tries to mark the line.
                if (LineStB >= MyUsEditor.MyIsoUs.UsCompiler.UsCodeCompiler.NblockCompiler &&
                    EndFile == true)
                {
                    EndFile = false;
                    if (_Parking != null)
                    {
                        /* Rovinerei la prima pagina */
                        MyTextFastVisua.Text = _Parking;
                        this.StartLineBlockInWork = _StartLineParking;
                        return;
                    }

                }
                // The marker is placed over the rectangle of the line's first character and given
                // that line's height. An index outside the text throws, the empty catch swallows
                // it, and the marker stays where it was.
                int i = MyTextFastVisua.GetCharacterIndexFromLineIndex(LineStB);
                Rect r = MyTextFastVisua.GetRectFromCharacterIndex(i);
                this.MarkerBorder.Margin = new Thickness(r.Left, r.Top, 0, 0);
                this.MarkerBorder.Height = r.Height;
                MyTextFastVisua.ScrollToLine(LineStB);
                // Becomes visible on the first successful placement; EndWork hides it again.
                if (this.MarkerBorder.Visibility == System.Windows.Visibility.Hidden)
                    this.MarkerBorder.Visibility = System.Windows.Visibility.Visible;
            }
            catch { }
        }

        /* ----------------------------------- */

        /* Viene passato il blocco codice intero 
        * Gcode di lavoro si inizia a visualizzare quando si incontra il primo blocco G
        */
        internal void LoadBlock(string[] _Block, int StartLine)
        {
            if (!ModeFastVisua) return;
            // Blocks are ignored while TypeRun is above zero as well as outside full mode.
            if (MyUsEditor.MyIsoUs.MyMaster.GetLink.MyCpu.MyCpuCore.TypeRun > 0) return;
            /* Ricostruisco la stringa da visualizzare */
            string SC = "";
            // Every line gets a trailing "\n", so lines "A", "B", "C" become "A\nB\nC\n".
            for (int i = 0; i < _Block.Length; i++) SC = SC + _Block[i] + "\n";
            if (StartLine == 0) _SaveFirstBlock = SC;
            // A block already parked is moved onto the display before a newer block with a
            // non-zero start takes its place in the parking fields.
            if (_Parking != null && StartLine > 0)
            {
                /* Era arrivato il finefile premeno il concatenato potrebbe aver caricato subito il secondo blocco, cosa da non fare */
                /* Ripristino il contenuto parking */
               MyTextFastVisua.Text = _Parking;
               this.StartLineBlockInWork = _StartLineParking;
            }
            if (StartLine == 0)
            {
                /* Primo blocco */
                MyTextFastVisua.Text = SC;
                this.StartLineBlockInWork = StartLine;
            }
            else
            {
                _Parking = SC;
                _StartLineParking = StartLine;        
            }
        }

        /* ----------------------------------- */

        private void Translate()
        {
            LabelActLine.Content = Locale.Instance["@_ACTUAL LINE"];
            LabelTotalLines.Content = Locale.Instance["@_TOTAL LINES"];
        }

        /* ----------------------------------- */

        private void InitStyle()
        {
            // In the designer the style lookup is skipped.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;
            // Reads the "Style" entry for this CNC index, passing "Green" along, and hands the
            // result to SetStyle, which stores it under the same key and index.
            this.SetStyle(UsStyles.Instance.MyUsEnvironment.GetValue("Style", "Green", MyUsEditor.MyIsoUs.GetIndexCnC));
        }

        /* ----------------------------------- */

        internal void SetStyle(string NameStyle)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;
            UsStyles.Instance.MyUsEnvironment.SetValue("Style", NameStyle, MyUsEditor.MyIsoUs.GetIndexCnC);
        }

        /* ----------------------------------- */

        internal void SetPosition()
        {


            /* Prendo i riferimenti del btntestdim e bd interno */

            System.Windows.Point ptsMain = MyUsEditor.BtnTestDim1.PointToScreen(new System.Windows.Point(0d, 0d));/*PointToScreen prende i punti da fuori una finestra e riporta al vero dato VirutalStack*/
            PresentationSource source = PresentationSource.FromVisual(MyUsEditor);
            System.Windows.Point pts1 = source.CompositionTarget.TransformFromDevice.Transform(ptsMain);
            ptsMain = MyUsEditor.BtnTestDim.PointToScreen(new System.Windows.Point(0d, 0d));/*PointToScreen prende i punti da fuori una finestra e riporta al vero dato VirutalStack*/
            System.Windows.Point pts = source.CompositionTarget.TransformFromDevice.Transform(ptsMain);

            // Example: pts1 (100,50) and pts (600,400) give H = |50-400-1| = 351, W = 500, Left
            // 100 and Top 51. The one-unit shift keeps the top edge just below the first button.
            double H = Math.Abs(pts1.Y - pts.Y - 1);
            double W = Math.Abs(pts1.X - pts.X);

            this.RealHeight = H;
            this.RealWidth = W;
            this.RealPosLeft = pts1.X;
            this.RealPosTop = pts1.Y + 1;


        }

        /* ----------------------------------- */

        //Da qui parte WindowShow
        internal void WindowShow(string _Mode)
        {
            // Fades the window in from almost transparent to fully opaque over half a second.
            System.Windows.Media.Animation.DoubleAnimation MyA = new System.Windows.Media.Animation.DoubleAnimation();
            MyA.From = 0.05;
            MyA.To = 1.0;
            MyA.Duration = new System.Windows.Duration(System.TimeSpan.FromSeconds(0.500000));
            this.BeginAnimation(Window.OpacityProperty, MyA);
            /* FastVisua finestra */
            _Ts = (System.Windows.Window)MyUsEditor.MyIsoUs.Tag;
            _Ts.SizeChanged += _Ts_SizeChanged;
            _Ts.LocationChanged += _Ts_LocationChanged;
            // Only "FULL" turns on line tracking. Any other mode hides the text box and leaves the
            // two counters, which are still updated by their setters.
            if (_Mode == "FULL")
            {
                this.ModeFastVisua = true;
            }
            else
            {
                this.ModeFastVisua = false;
                this.MyTextFastVisua.Visibility = System.Windows.Visibility.Hidden;
            }
            this.Show();

        }

        /* ----------------------------------- */

        private void FastVisuaWin_Closed(object sender, EventArgs e)
        {
            /* var._Ts non ha nessun parent visto che è un window */
            _Ts.SizeChanged -= _Ts_SizeChanged;
            // Clearing MyFastVisuaWindow drops the editor's reference to this closed window.
            _Ts.LocationChanged -= _Ts_LocationChanged;
            MyUsEditor.MyFastVisuaWindow = null;
        }
        /* Binding dei valori della finestra */
        private void SetBinding()
        {
            // The GetAllBinding instance is not kept after construction.
            GetAllBinding Ga = new GetAllBinding(this.MyGrid, MyObjBind);
        }

        /* ----------------------------------- */

        /* Binding dinamico degli stili */
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding b;
            // Binds each element's Style to the MyCmdObj property named by BindingName and makes
            // MyCmdObj its DataContext. Every entry must hold a FrameworkElement, because the
            // as-cast gives null otherwise.
            for (int i = 0; i < MyList.Count; i++)
            {
                b = new Binding(MyList[i].BindingName);
                b.Source = MyUsEditor.MyCmdObj;
                FrameworkElement el = MyList[i].GetObjType as FrameworkElement;
                el.DataContext = MyUsEditor.MyCmdObj;
                el.SetBinding(FrameworkElement.StyleProperty, b);
            }
        }
      
    }

    /* --------------------- */

    /*---------------------------------------------------------------------------  --------------------------------------------------------------------------- */
    public partial class FindReplaceWindow : System.Windows.Window
    {
        List<AutomaticSetBinding> MyObjBind = new List<AutomaticSetBinding>();
        UsEditor MyUsEditor;
        /// <summary>
        /// Static, so the last search text and options carry over to the next dialog: Window_Closed
        /// saves them and the constructor loads them.
        /// </summary>
        static string textToFind = "";
        static bool wholeWord = true;
        static bool searchUp = false;

        TextEditor editor;
        public FindReplaceWindow(UsEditor _MyUsEditor, TextEditor editor)
        {
            MyUsEditor = _MyUsEditor;
            InitializeComponent();

            this.editor = editor;
            // Both find boxes start with the saved text, but on close only txtFind2, the box used
            // by the replace actions, is saved.
            txtFind.Text = txtFind2.Text = textToFind;
            cbWholeWord.IsChecked = wholeWord;
            cbSearchUp.IsChecked = searchUp;
            Translate();
            SetBinding();
            SetAllStyleBinding(MyObjBind);


        }

        /* ----------------------------------- */

        private void Translate()
        {
            Text_To_Find.Text = Locale.Instance["@_TEXT TO FIND"];
            Text_To_Find_0.Text = Text_To_Find.Text;
            Replace_With.Text = Locale.Instance["@_REPLACE WITH"];
            Find_1.Content = Locale.Instance["@_FIND NEXT"];
            Find_0.Content = Find_1.Content;
            Replace_1.Content = Locale.Instance["@_REPLACE"];
            Replace_All.Content = Locale.Instance["@_REPLACE ALL"];
            cbWholeWord.Content = Locale.Instance["@_MATCH WHOLE WORD"];
            cbSearchUp.Content = Locale.Instance["@_SEARCH UP"];
            BtnExit.Content = Locale.Instance["@_EXIT"];
            ItemFind.Header = Locale.Instance["@_FIND"];
            ItemReplace.Header = Replace_1.Content;
        }
        /* ----------------------------------- */

        private void SetBinding()
        {
            // Each pair links an element to the MyCmdObj property that SetAllStyleBinding binds to
            // its Style.
            MyObjBind.Add(new AutomaticSetBinding(this.MyGrid, "UsGridStyle"));
            MyObjBind.Add(new AutomaticSetBinding(this.ItemFind, "UsTabItemStyle"));
            MyObjBind.Add(new AutomaticSetBinding(this.ItemReplace, "UsTabItemStyle"));

        }

        /* ----------------------------------- */

        /* Binding dinamico degli stili */
        private void SetAllStyleBinding(List<AutomaticSetBinding> MyList)
        {
            Binding b;
            for (int i = 0; i < MyList.Count; i++)
            {
                b = new Binding(MyList[i].BindingName);
                b.Source = MyUsEditor.MyCmdObj;
                FrameworkElement el = MyList[i].GetObjType as FrameworkElement;
                el.DataContext = MyUsEditor.MyCmdObj;
                el.SetBinding(FrameworkElement.StyleProperty, b);
            }
        }



        private void Window_Closed(object sender, EventArgs e)
        {
            textToFind = txtFind2.Text;
            // IsChecked is a nullable bool, and comparing with true turns an undetermined state
            // into false.
            wholeWord = cbWholeWord.IsChecked == true;
            searchUp = cbSearchUp.IsChecked == true;
        }

        private void FindNextClick(object sender, RoutedEventArgs e)
        {
            // Beeps only when the text holds no match anywhere, after the search has wrapped
            // around.
            if (!FindNext(txtFind.Text))
                SystemSounds.Beep.Play();
        }

        private void FindNext2Click(object sender, RoutedEventArgs e)
        {
            if (!FindNext(txtFind2.Text))
                SystemSounds.Beep.Play();
        }

        private void ReplaceClick(object sender, RoutedEventArgs e)
        {
            Regex regex = GetRegEx(txtFind2.Text);
            string selectedText = editor.Text.Substring(editor.SelectionStart, editor.SelectionLength);
            Match match = regex.Match(selectedText);
            bool replacedSomething = false;
            // Replaces only when the whole selection is one match: with "G1" as search text, a
            // selection of "G1" is replaced but "G10" is not. It then moves to the next match and
            // beeps only if nothing was replaced and no match follows.
            if (match.Success && match.Index == 0 && match.Length == selectedText.Length)
            {
                editor.Document.Replace(editor.SelectionStart, editor.SelectionLength, txtReplace.Text);
                replacedSomething = true;
            }
            if (!FindNext(txtFind2.Text) && !replacedSomething)
                SystemSounds.Beep.Play();
        }

        private void ReplaceAllClick(object sender, RoutedEventArgs e)
        {
            // Matches are found in the text as it was before the first change and always left to
            // right, so each later index is shifted by the running offset. Example: replacing "X"
            // with "XY" adds 1 per hit, so a match at original index 10 is replaced at 11 after
            // one earlier hit. BeginChange and EndChange group all edits into one undo step.
            editor.SelectionLength = 0;
            Regex regex = GetRegEx(txtFind2.Text, true);
            int offset = 0;
            editor.BeginChange();
            foreach (Match match in regex.Matches(editor.Text))
            {
                editor.Document.Replace(offset + match.Index, match.Length, txtReplace.Text);
                offset += txtReplace.Text.Length - match.Length;
            }
            editor.EndChange();
        }

        bool FindNext(string textToFind)
        {
            Regex regex = GetRegEx(textToFind);
            // Searching up starts at the selection start, and RightToLeft finds the match ending
            // before it. Searching down starts after the selection, so the current match is not
            // found again.
            int selectionStart = regex.Options.HasFlag(RegexOptions.RightToLeft)
            ? editor.SelectionStart
            : editor.SelectionStart + editor.SelectionLength;
            Match match = regex.Match(editor.Text, selectionStart);
            // With no hit from the caret, the search wraps around to the end or the start of the
            // text.
            if (!match.Success)  // start again from beginning or end
            {
                if (regex.Options.HasFlag(RegexOptions.RightToLeft))
                    match = regex.Match(editor.Text, editor.Text.Length);
                else
                    match = regex.Match(editor.Text, 0);
            }
            if (match.Success)
            {
                editor.Select(match.Index, match.Length);
                // Turns the match offset into a line and column so the editor can scroll to it.
                TextLocation loc = editor.Document.GetLocation(match.Index);
                editor.ScrollTo(loc.Line, loc.Column);
            }
            return match.Success;
        }

        /// <summary>
        /// With leftToRight true, Search up is ignored. Escape makes the text literal, so "G0.5"
        /// matches only itself. \b stops "X1" from matching inside "X10", and when the text begins
        /// or ends with a non-word character, a word character must sit next to it.
        /// </summary>
        Regex GetRegEx(string textToFind, bool leftToRight = false)
        {
            RegexOptions options = RegexOptions.None;
            if (cbSearchUp.IsChecked == true && !leftToRight)
                options |= RegexOptions.RightToLeft;
            string searchPattern = Regex.Escape(textToFind);
            if (cbWholeWord.IsChecked == true)
                searchPattern = @"\b" + searchPattern + @"\b";
            return new Regex(searchPattern, options);
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /* Seleziona la ricerca per hide e show dei pulsanti UP e DOWN*/
        private void tabMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The tab at index 1 hides both checkboxes, yet their checked state still reaches
            // GetRegEx, so hidden options keep shaping replace searches.
            if (this.tabMain.SelectedIndex == 1)
            {
                this.cbSearchUp.Visibility=Visibility.Hidden;
                this.cbWholeWord.Visibility=Visibility.Hidden ;
            }
            else
            {
                cbSearchUp.Visibility = Visibility.Visible;
                cbWholeWord.Visibility = Visibility.Visible;
            }
        }

       
    }
}
