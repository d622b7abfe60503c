// Stand-in for AvalonEdit's ICSharpCode.AvalonEdit (TextEditor and its options), written from the calls and the XAML
// of the G-code editor (UsGcodeEditor); not the real library. TextEditor is a control holding a TextDocument and showing it
// in its TextArea (a WPF TextBox).
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]
[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit.Editing")]

namespace ICSharpCode.AvalonEdit
{
    public struct TextViewPosition
    {
        public TextViewPosition(int line) { Line = line; }
        public int Line { get; }
    }

    /// <summary>Editor options set in XAML; kept as data.</summary>
    public class TextEditorOptions
    {
        public bool AllowScrollBelowDocument { get; set; }
        public int ColumnRulerPosition { get; set; }
        public bool CutCopyWholeLine { get; set; }
        public bool EnableVirtualSpace { get; set; }
        public bool HighlightCurrentLine { get; set; }
        public bool ShowBoxForControlCharacters { get; set; }
        public bool ShowColumnRuler { get; set; }
        public bool ShowEndOfLine { get; set; }
        public bool ShowSpaces { get; set; }
    }

    public class TextEditor : ContentControl
    {
        public TextEditor()
        {
            Document = new TextDocument();
            TextArea = new TextArea(Document);
            TextArea.SetBinding(BackgroundProperty, new Binding("Background") { Source = this });
            TextArea.SetBinding(ForegroundProperty, new Binding("Foreground") { Source = this });
            TextArea.SetBinding(PaddingProperty, new Binding("Padding") { Source = this });
            Content = TextArea;
            Document.TextChanged += (s, e) => TextChanged?.Invoke(this, EventArgs.Empty);
        }

        public TextDocument Document { get; }
        public TextArea TextArea { get; }
        public TextEditorOptions Options { get; set; } = new TextEditorOptions();
        public IHighlightingDefinition SyntaxHighlighting { get; set; }
        /// <summary>
        /// ShowLineNumbers is kept as data only, so the TextArea shows no line numbers.
        /// AvalonEdit's TextEditor adds a line-number margin when it is true.
        /// </summary>
        public bool ShowLineNumbers { get; set; }
        public Brush LineNumbersForeground { get; set; }

        public event EventHandler TextChanged;

        public string Text
        {
            get { return Document.Text; }
            set { Document.Text = value; }
        }

        public int SelectionStart
        {
            get { return TextArea.SelectionStart; }
            set { TextArea.SelectionStart = value; }
        }

        public int SelectionLength
        {
            get { return TextArea.SelectionLength; }
            set { TextArea.SelectionLength = value; }
        }

        public void Clear() { Text = ""; }

        public void Load(string fileName) { Text = File.ReadAllText(fileName); }

        public void Save(string fileName) { File.WriteAllText(fileName, Text); }

        public void Select(int start, int length) { TextArea.Select(start, length); }

        /// <summary>Groups the following replaces: TextChanged is raised once, at EndChange.</summary>
        public void BeginChange() { Document.BeginUpdate(); }

        public void EndChange() { Document.EndUpdate(); }

        public void ScrollToLine(int line)
        {
            if (line >= 1 && line <= TextArea.LineCount) TextArea.ScrollToLine(line - 1);
        }

        /// <summary>
        /// The column is ignored here, while AvalonEdit also scrolls sideways to bring that column
        /// into view.
        /// </summary>
        public void ScrollTo(int line, int column) { ScrollToLine(line); }

        /// <summary>Position of the character at a point of the TextArea, null off the text.</summary>
        public TextViewPosition? GetPositionFromPoint(Point point)
        {
            int offset = TextArea.GetCharacterIndexFromPoint(point, true);
            if (offset < 0) return null;
            return new TextViewPosition(Document.GetLocation(offset).Line);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this) TextArea.Focus();
        }
    }
}
