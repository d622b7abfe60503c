// Stand-in for AvalonEdit's ICSharpCode.AvalonEdit.CodeCompletion, written from the calls of the G-code editor (UsGcodeEditor);
// not the real library. A plain pop-up list under the caret: it keeps the entries that start with the text typed
// since StartOffset; Tab, Enter or double-click completes, Escape closes, Up/Down move.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public interface ICompletionData
    {
        ImageSource Image { get; }
        string Text { get; }
        object Content { get; }
        object Description { get; }
        double Priority { get; }
        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }

    public class CompletionList : ContentControl
    {
        public CompletionList()
        {
            ListBox = new ListBox { DisplayMemberPath = "Content", MaxHeight = 200 };
            ListBox.SetBinding(ToolTipProperty, new Binding("SelectedItem.Description") { Source = ListBox });
            Content = ListBox;
        }

        public IList<ICompletionData> CompletionData { get; } = new ObservableCollection<ICompletionData>();
        public ListBox ListBox { get; }
    }

    public class CompletionWindow : Window
    {
        readonly TextArea _TextArea;

        public CompletionWindow(TextArea textArea)
        {
            _TextArea = textArea;
            StartOffset = textArea.Caret.Offset;
            CompletionList = new CompletionList();
            Content = CompletionList;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;
            ShowActivated = false;
            Owner = Window.GetWindow(textArea);
            textArea.Document.TextChanged += Document_TextChanged;
            textArea.PreviewKeyDown += TextArea_PreviewKeyDown;
            CompletionList.ListBox.MouseDoubleClick += (s, e) => Complete(e);
            Closed += (s, e) =>
            {
                textArea.Document.TextChanged -= Document_TextChanged;
                textArea.PreviewKeyDown -= TextArea_PreviewKeyDown;
            };
        }

        public int StartOffset { get; set; }
        /// <summary>
        /// CloseAutomatically starts false here, while AvalonEdit's CompletionWindow sets it to
        /// true in its constructor. So unless the caller sets it, this stub stays open when the
        /// caret moves before StartOffset.
        /// </summary>
        public bool CloseAutomatically { get; set; }
        public CompletionList CompletionList { get; }

        public new void Show()
        {
            Rect caret = _TextArea.GetRectFromCharacterIndex(_TextArea.CaretIndex);
            PresentationSource source = PresentationSource.FromVisual(_TextArea);
            if (source != null)
            {
                Point screen = source.CompositionTarget.TransformFromDevice.Transform(_TextArea.PointToScreen(caret.BottomLeft));
                Left = screen.X;
                Top = screen.Y;
            }
            Filter();
            base.Show();
        }

        // Shows the entries that start with the text between StartOffset and the caret.
        void Filter()
        {
            int caret = _TextArea.Caret.Offset;
            if (caret < StartOffset)
            {
                if (CloseAutomatically) Close();
                return;
            }
            string typed = _TextArea.Document.GetText(StartOffset, caret - StartOffset);
            // This keeps only entries whose Text starts with the typed text, ignoring case, while
            // AvalonEdit's CompletionList also matches entries that contain the text or fit its
            // camel-case initials. When nothing matches, the list is empty and Tab or Enter just
            // closes the window.
            CompletionList.ListBox.ItemsSource = CompletionList.CompletionData
                .Where(d => d.Text.StartsWith(typed, StringComparison.OrdinalIgnoreCase)).ToList();
            CompletionList.ListBox.SelectedIndex = 0;
        }

        void Document_TextChanged(object sender, EventArgs e)
        {
            if (IsVisible) Filter();
        }

        void TextArea_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVisible) return;
            ListBox list = CompletionList.ListBox;
            switch (e.Key)
            {
                case Key.Down: list.SelectedIndex = Math.Min(list.SelectedIndex + 1, list.Items.Count - 1); break;
                case Key.Up: list.SelectedIndex = Math.Max(list.SelectedIndex - 1, 0); break;
                case Key.Tab:
                case Key.Enter: Complete(e); break;
                case Key.Escape: Close(); break;
                default: return;
            }
            list.ScrollIntoView(list.SelectedItem);
            e.Handled = true;
        }

        void Complete(EventArgs e)
        {
            ICompletionData data = CompletionList.ListBox.SelectedItem as ICompletionData;
            int caret = _TextArea.Caret.Offset;
            Close();
            if (data != null && caret >= StartOffset) data.Complete(_TextArea, new SimpleSegment(StartOffset, caret - StartOffset), e);
        }
    }
}
