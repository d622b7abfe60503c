// Stand-in for AvalonEdit's ICSharpCode.AvalonEdit.Editing, written from the calls of the G-code editor (UsGcodeEditor);
// not the real library. TextArea is a WPF TextBox kept in step with its TextDocument (both ways); its TextView is
// laid over it while it is loaded and drawn again when the text or the scroll position change.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing
{
    public class TextEventArgs : EventArgs
    {
        public TextEventArgs(string text) { Text = text; }
        public string Text { get; }
    }

    public sealed class Caret
    {
        readonly TextArea _Area;
        internal Caret(TextArea area) { _Area = area; }
        /// <summary>
        /// The offset is read-only in this stub, unlike AvalonEdit's Caret, whose Offset can also
        /// be set to move the caret.
        /// </summary>
        public int Offset { get { return _Area.CaretIndex; } }
        public int Line { get { return _Area.Document.GetLineByOffset(Offset).LineNumber; } }
    }

    public sealed class Selection
    {
        readonly TextArea _Area;
        internal Selection(TextArea area) { _Area = area; }
        public bool IsEmpty { get { return _Area.SelectionLength == 0; } }
        public TextViewPosition StartPosition
        {
            get { return new TextViewPosition(_Area.Document.GetLineByOffset(_Area.SelectionStart).LineNumber); }
        }
    }

    /// <summary>Line-number margin: a plain control (the TextBox shows no numbers).</summary>
    public class LineNumberMargin : Control
    {
    }

    public class TextArea : TextBox
    {
        bool _FromView, _Applying;

        /// <summary>
        /// This stub needs a document and is not public, unlike AvalonEdit's TextArea, which also
        /// has a public constructor without arguments.
        /// </summary>
        internal TextArea(TextDocument document)
        {
            Document = document;
            Caret = new Caret(this);
            Selection = new Selection(this);
            TextView = new TextView(this);
            AcceptsReturn = true;
            AcceptsTab = true;
            TextWrapping = TextWrapping.NoWrap;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            IsInactiveSelectionHighlightEnabled = true;
            Text = document.Text;
            document.Changed += Document_Changed;
            CommandManager.AddPreviewExecutedHandler(this, Command_PreviewExecuted);
            AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler((s, e) => TextView.Redraw()), true);
            Loaded += (s, e) => { if (VisualTreeHelper.GetParent(TextView) == null) AdornerLayer.GetAdornerLayer(this)?.Add(TextView); };
            Unloaded += (s, e) => (VisualTreeHelper.GetParent(TextView) as AdornerLayer)?.Remove(TextView);
        }

        public TextDocument Document { get; }
        public Caret Caret { get; }
        public Selection Selection { get; }
        public TextView TextView { get; }

        /// <summary>The part of the TextBox where its text shows (its scroll viewer's viewport).</summary>
        internal Rect TextBounds
        {
            get
            {
                ScrollViewer host = GetTemplateChild("PART_ContentHost") as ScrollViewer;
                if (host == null) return new Rect(RenderSize);
                return host.TransformToAncestor(this).TransformBounds(new Rect(0, 0, host.ViewportWidth, host.ViewportHeight));
            }
        }

        /// <summary>Forces typed letters to upper case.</summary>
        public bool SetUpperCase
        {
            get { return CharacterCasing == CharacterCasing.Upper; }
            set { CharacterCasing = value ? CharacterCasing.Upper : CharacterCasing.Normal; }
        }

        public event EventHandler<TextEventArgs> TextCopied;

        // The TextBox marks these handled itself; the editor listens to them all.
        public new event MouseButtonEventHandler MouseLeftButtonDown
        { add { AddHandler(MouseLeftButtonDownEvent, value, true); } remove { RemoveHandler(MouseLeftButtonDownEvent, value); } }
        public new event MouseButtonEventHandler MouseRightButtonDown
        { add { AddHandler(MouseRightButtonDownEvent, value, true); } remove { RemoveHandler(MouseRightButtonDownEvent, value); } }
        public new event KeyEventHandler KeyDown
        { add { AddHandler(KeyDownEvent, value, true); } remove { RemoveHandler(KeyDownEvent, value); } }

        void Command_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if ((e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut) && SelectionLength > 0)
                TextCopied?.Invoke(this, new TextEventArgs(SelectedText));
        }

        // Document -> TextBox: the same edit, caret after the inserted text (at the top when the whole text changed).
        void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            if (_FromView) { _FromView = false; return; }
            _Applying = true;
            Select(e.Offset, e.RemovalLength);
            SelectedText = e.InsertedText;
            bool whole = e.Offset == 0 && e.InsertedText.Length == Document.Text.Length;
            CaretIndex = whole ? 0 : e.Offset + e.InsertedText.Length;
            if (whole) ScrollToHome();
            _Applying = false;
        }

        // TextBox -> Document: the changed span between the common head and tail.
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (!_Applying && Text != Document.Text)
            {
                string oldText = Document.Text, newText = Text;
                int head = 0, tail = 0;
                while (head < oldText.Length && head < newText.Length && oldText[head] == newText[head]) head++;
                while (tail < oldText.Length - head && tail < newText.Length - head
                       && oldText[oldText.Length - 1 - tail] == newText[newText.Length - 1 - tail]) tail++;
                _FromView = true;
                Document.Replace(head, oldText.Length - head - tail, newText.Substring(head, newText.Length - head - tail));
                _FromView = false;
            }
            TextView.Redraw();
            base.OnTextChanged(e);
        }
    }
}
