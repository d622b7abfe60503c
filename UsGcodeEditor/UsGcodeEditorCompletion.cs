namespace UsGcodeEditor
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Generic;
    using ICSharpCode.AvalonEdit.CodeCompletion;
    using ICSharpCode.AvalonEdit.Editing;
    using ICSharpCode.AvalonEdit.Document;
    using System.Windows.Media;
    using System;
    using System.Xml;

    //Code Completion Manager
    public class MyCodeCompletionCs
    {
        //Grant Access to Gui data
        private UsEditor MyUsEditor; //UsEditor throught cs object for interface access

        //Generic settings
        public CompletionWindow HelpWindow = null;
        private IList<ICompletionData> HelpData = null;

        //Data of help for gcode

        //Gcode help in List<GcodeHelp> elements
        internal List<GcodeHelp> MyGcodeHelp;

        //Local language variables
        private string _Parameters;
        private string _Example;

        //Loading status
        internal bool IsLoaded = false;

        public MyCodeCompletionCs(UsEditor _MyUsEditor)
        {
            //Initialize variables
            MyUsEditor = _MyUsEditor;
            //Load XML definition
            LoadGcodeXml();
            //Get language variables
            _Parameters = StyleProp.Locale.Instance["@_PARAMETERS"];
            _Example = StyleProp.Locale.Instance["@_EXAMPLE"];
        }

        private XmlNodeList GetLanguage(XmlNode _Node)
        {
            //Get language
            string Lang = StyleProp.UsStyles.Instance.MyUsEnvironment.GetValue("Language", "ENG", MyUsEditor.MyIsoUs.GetIndexCnC);
            //Get node
            XmlNodeList MyNodes = _Node.SelectNodes(Lang.ToLower());
            //If not present force english
            if (MyNodes.Count == 0)
            {
                // Fall back to English; if that is also missing, the exception makes the whole
                // load fail.
                MyNodes = _Node.SelectNodes("eng");
                if (MyNodes.Count == 0)
                    throw new Exception("No language definitions for " + Lang);
            }
            return (MyNodes);
        }

        private string[] GetPar(XmlNode _Node)
        {
            //Var
            XmlNodeList lNodes;

            lNodes = _Node.SelectNodes("par");
            //if no param
            if (lNodes.Count == 0) return (null);

            //Start
            string[] temp = new string[lNodes.Count];
            for (int i = 0; i < lNodes.Count; i++)
                temp[i] = lNodes[i].InnerText;
            return (temp);
        }

        private void LoadGcodeXml()
        {
            //Var
            XmlNodeList MyNodes;
            XmlNode lRoot;
            XmlNodeList xmlNodeList;
            
            //Clear content
            MyGcodeHelp = null;
            // Set before loading; the catch resets it to false and MyGcodeHelp to null, so any
            // failure, including a missing language, discards the whole list.
            IsLoaded = true;
            //Load file
            try
            {
                MyGcodeHelp = new List<GcodeHelp>();
                //Open XML file
                XmlDocument xdoc = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by the file are not
                // fetched.
                xdoc.XmlResolver = null;
                //Load from server config path
                xdoc.Load(MyUsEditor.MyIsoUs.GetPathIsoUs + "\\Environment\\GcodeHelp.xml");
                //Select operation
                lRoot = xdoc.SelectSingleNode("/Gcodelist");

                //Get all gcode
                xmlNodeList = lRoot.SelectNodes("Gcode");
                //Check if exist node
                foreach (XmlNode mNode in xmlNodeList)
                {
                    //Save in list
                    GcodeHelp TmpElem = new GcodeHelp();

                    TmpElem.Name = mNode.Attributes.GetNamedItem("name").Value.ToString();
                    TmpElem.Example = mNode.Attributes.GetNamedItem("example").Value.ToString();
                    MyNodes = GetLanguage(mNode);
                    //Only help
                    TmpElem.Help = MyNodes[0].Attributes.GetNamedItem("help").Value.ToString();
                    //Get params
                    string[] MyPars = GetPar(MyNodes[0]);
                    //Manage parameters
                    if (MyPars == null)
                        TmpElem.Par = null;
                    else
                    {
                        TmpElem.Par = new string[MyPars.Length];
                        MyPars.CopyTo(TmpElem.Par, 0);
                        // Only entries with parameters are added; entries without any par element
                        // are left out of the list.
                        MyGcodeHelp.Add(TmpElem);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "GcodeHelp.xml Error", MessageBoxButton.OK, MessageBoxImage.Error);
                MyGcodeHelp = null;
                IsLoaded = false;
            }
        }

        public void CloseWin()
        {
            //Close window
            if (HelpWindow != null)
                HelpWindow.Close();
        }

        internal void FindHelp(bool _Force)
        {
            string TextLine;

            //Check for force
            if (_Force)
            {
                // A forced open moves the start back by one character whatever was typed.
                LoadHelp(1);
                HelpWindow.CloseAutomatically = false;
                return;
            }
            //Get text before cursor
            TextLine = GetToken();
            //Check if nothing to complete
            if (TextLine == null)
            {
                CloseWin();
                return;
            }
            //Check G-code in list
            bool Finded = false;
            for (int i = 0; i < MyGcodeHelp.Count; i++)
            {
                // Skip names shorter than the typed text so Substring cannot run past them. This
                // is a prefix match: "G0" matches "G01".
                if (MyGcodeHelp[i].Name.Length < TextLine.Length) continue;
                //Compare value
                if (TextLine == MyGcodeHelp[i].Name.Substring(0, TextLine.Length))
                {
                    Finded = true;
                    break;
                }
            }
            //If Finded load
            if (Finded || TextLine == "$")
            {
                // "$" alone opens the list for the user variables, which are added with a "$"
                // prefix.
                LoadHelp(TextLine.Length);
                HelpWindow.CloseAutomatically = true;
            }
        }

        private void LoadHelp(int TokenLength)
        {
            //If exist don't load again
            if (HelpWindow != null)
                return;

            //Load help window initialize
            HelpWindow = new CompletionWindow(MyUsEditor.MyTextGcode.TextArea);
            // Filtering happens as the user types; when it leaves no items, the window resizes and
            // closes itself here.
            HelpWindow.SizeChanged += new System.Windows.SizeChangedEventHandler(HelpWindow_SizeChanged);
            int LastOffset = HelpWindow.StartOffset;
            try
            {
                // Move the start back over the typed token so that completing replaces it. For
                // example, caret at offset 10 with token "G0" gives start 8. The start is clamped
                // at 0, and if setting it throws, the old start is kept.
                HelpWindow.StartOffset -= TokenLength;
                if (HelpWindow.StartOffset < 0)
                    HelpWindow.StartOffset = 0;
            }
            catch
            {
                HelpWindow.StartOffset = LastOffset;
            }
            
            //Load complete data
            HelpData = HelpWindow.CompletionList.CompletionData;
            // Every entry here has a non-empty Par array, because LoadGcodeXml only adds entries
            // that have at least one par element, so reading Par[0] below does not hit null.
            for (int i = 0; i < MyGcodeHelp.Count; i++)
            {
                MyCompletionData MyAdd = new MyCompletionData(MyGcodeHelp[i].Name);
                //Add HelpMessage to Gcode
                MyAdd._Description = MyGcodeHelp[i].Help + "\n";
                //Load parameters
                if (MyGcodeHelp[i].Par[0] != "")
                {
                    MyAdd._Description += _Parameters + "\n";
                    for (int a = 0; a < MyGcodeHelp[i].Par.Length; a++)
                        MyAdd._Description += MyGcodeHelp[i].Par[a] + "\n";
                }
                //Add Example
                MyAdd._Description += _Example + ": " + MyGcodeHelp[i].Example;
                HelpData.Add(MyAdd);
            }
            //Add user variables
            if (MyUsEditor.MyIsoUs.UsCompiler.GetUsVariables != null)
            {
                for (int i = 0; i < MyUsEditor.MyIsoUs.UsCompiler.GetUsVariables.Count; i++)
                {
                    // User variables have no help text; the "$" prefix lets typing "$" filter
                    // them.
                    MyCompletionData MyAdd = new MyCompletionData("$" + MyUsEditor.MyIsoUs.UsCompiler.GetUsVariables[i]);
                    //Add HelpMessage to Gcode
                    MyAdd._Description = "";
                    HelpData.Add(MyAdd);
                }
            }
            //Show window
            HelpWindow.Show();
            //Close event
            HelpWindow.Closed += (object sender, EventArgs e) => { HelpWindow = null; };
        }

        private void HelpWindow_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            //Check if remove hint
            if (HelpWindow != null)
            {
                if (HelpWindow.CompletionList.ListBox.Items.Count < 1)
                    CloseWin();
            }
        }

        private string GetToken()
        {
            //Return token in line from caret

            //Get actual caret position
            Caret MyCaret = MyUsEditor.MyTextGcode.TextArea.Caret;
            DocumentLine MyDocLine = MyUsEditor.MyTextGcode.Document.GetLineByNumber(MyCaret.Line);
            // Text from the start of the caret's line up to the caret.
            string TextFrmBeg = MyUsEditor.MyTextGcode.Document.GetText(MyDocLine.Offset, MyCaret.Offset - MyDocLine.Offset);
            //If all line show all command
            if (TextFrmBeg == "")
                return (null);

            //Check comment
            if (TextFrmBeg.IndexOf("//") >= 0 || TextFrmBeg == "")
                return (null);

            //Get Token
            for (int i = TextFrmBeg.Length - 1; i >= 0; i--)
            {
                //Check if is the first char for show all
                if (TextFrmBeg[i] == '.' && i == (TextFrmBeg.Length - 1))
                {
                    //Start on numeric for E0005 token
                    if (i == 0)
                        return (null);
                    //Search numeric value
                    string num;
                    // The dot case: for "X1 G54." this gives num "54" and IniNumeric 4, and
                    // GetOnlyG("X1 G") gives "G", so the token is "G54.". If the letters before
                    // the number are not just "G", the loop carries on and the token runs back to
                    // the last whitespace.
                    int IniNumeric = GetNumeric(TextFrmBeg.Substring(0, i), out num);
                    if (num == null || IniNumeric == 0)
                        return (null);
                    string gval = GetOnlyG(TextFrmBeg.Substring(0, IniNumeric));
                    if (gval == null)
                        return (null);
                    if (gval == "G")
                        return (gval + num + ".");
                }
                //Check if is the end of space
                if (TextFrmBeg[i] <= 32)
                {
                    //Check if the first is steps
                    if (i == TextFrmBeg.Length - 1)
                        return (null);

                    // The token is whatever follows the last character at or below space.
                    return (TextFrmBeg.Substring(i + 1));
                }
            }
            //Send all string
            return (TextFrmBeg);
        }

        private string GetOnlyG(string _Txt)
        {
            string Ret = "";

            //Check if is $ only
            if (_Txt.Length == 1 && _Txt[0] != 'G')
                return (null);
            //Load G with numeric
            for (int i = _Txt.Length - 1; i >= 0; i--)
            {
                //Check if the first is not G
                if (_Txt[i] < 64)
                    return (Ret);
                // Letters are collected from right to left, so the result is reversed. "AG" yields
                // "GA", and only a lone "G" matches the check in GetToken.
                Ret += _Txt[i];
            }
            return (Ret);
        }

        /// <summary>
        /// Returns the index of the first digit of the trailing number and gives that number in
        /// _Val. It returns -1 with _Val null when the text does not end in a digit or is all
        /// digits.
        /// </summary>
        private int GetNumeric(string _Txt, out string _Val)
        {
            _Val = null;
            //Check for Number in line
            for (int i = _Txt.Length - 1; i >= 0; i--)
            {
                if (_Txt[i] > '9' || _Txt[i] < '0')
                {
                    //Check if the end is not numeric
                    if (i == (_Txt.Length - 1))
                        return (-1);
                    _Val = _Txt.Substring(i + 1);
                    //Return pos of first
                    return (i + 1);
                }
            }
            return (-1);
        }
    }

    //Class for load in completion data
    public class MyCompletionData : ICompletionData
    {
        //Description for the help
        internal string _Description;

        public MyCompletionData(string text)
        {
            this.Text = text;
        }

        //Image for forms
        public ImageSource Image
        {
            get { return null; }
        }

        public string Text { get; private set; }

        // Use this property if you want to show a fancy UIElement in the list.
        public object Content
        {
            get { return this.Text; }
        }

        public object Description
        {
            get { return _Description; }
        }

        public double Priority
        {
            get { return 0; }
        }

        public void Complete(TextArea textArea, ISegment completionSegment,
            EventArgs insertionRequestEventArgs)
        {
            // The trailing space ends the token. Since GetToken returns null when the text before
            // the caret ends in whitespace, the list does not reopen right away.
            textArea.Document.Replace(completionSegment, this.Text + " ");
        }
    }
}
