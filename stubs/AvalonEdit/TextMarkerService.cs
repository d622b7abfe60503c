// Stand-in for SharpDevelop's TextMarkerService / ITextMarkerService as used with AvalonEdit, written from the calls
// of the G-code editor (UsGcodeEditor); not the real code. Markers keep their data and follow the document's edits. Each is drawn
// over its text range in the TextBox, line by line: its BackgroundColor as a half-transparent band, and for
// SquigglyUnderline its MarkerColor as a straight line under the text.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.SharpDevelop.Editor;

namespace ICSharpCode.SharpDevelop.Editor
{
    public enum TextMarkerTypes
    {
        None = 0,
        SquigglyUnderline = 1
    }

    public interface ITextMarker
    {
        int StartOffset { get; }
        Color? BackgroundColor { get; set; }
        Color MarkerColor { get; set; }
        TextMarkerTypes MarkerTypes { get; set; }
        object Tag { get; set; }
    }

    public interface ITextMarkerService
    {
        ITextMarker Create(int startOffset, int length);
        IEnumerable<ITextMarker> TextMarkers { get; }
        void Remove(ITextMarker marker);
        void RemoveAll(Predicate<ITextMarker> predicate);
    }
}

namespace ICSharpCode.AvalonEdit.AddIn
{
    public sealed class TextMarkerService : IBackgroundRenderer, IVisualLineTransformer, ITextMarkerService
    {
        readonly List<TextMarker> _Markers = new List<TextMarker>();
        TextView _View; // the view that drew the markers: it draws them again when they change

        public TextMarkerService(TextDocument document)
        {
            document.Changed += Document_Changed;
        }

        public IEnumerable<ITextMarker> TextMarkers { get { return _Markers.ToArray(); } }

        /// <summary>
        /// No range check here; SharpDevelop's service throws ArgumentOutOfRangeException for an
        /// offset or length outside the document.
        /// </summary>
        public ITextMarker Create(int startOffset, int length)
        {
            TextMarker marker = new TextMarker { StartOffset = startOffset, Length = length };
            _Markers.Add(marker);
            _View?.Redraw();
            return marker;
        }

        public void Remove(ITextMarker marker)
        {
            _Markers.Remove(marker as TextMarker);
            _View?.Redraw();
        }

        public void RemoveAll(Predicate<ITextMarker> predicate)
        {
            _Markers.RemoveAll(m => predicate(m));
            _View?.Redraw();
        }

        public void Draw(TextView textView, DrawingContext drawingContext)
        {
            _View = textView;
            foreach (TextMarker m in _Markers)
                foreach (Rect r in textView.GetRects(m.StartOffset, m.Length))
                {
                    if (m.BackgroundColor.HasValue)
                        drawingContext.DrawRectangle(new SolidColorBrush(m.BackgroundColor.Value) { Opacity = 0.5 }, null, r);
                    if (m.MarkerTypes == TextMarkerTypes.SquigglyUnderline)
                        drawingContext.DrawLine(new Pen(new SolidColorBrush(m.MarkerColor), 1), r.BottomLeft, r.BottomRight);
                }
        }

        // Markers after an edit move with the text; a marker cut by the edit shrinks to what is left of it.
        void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            int removedEnd = e.Offset + e.RemovalLength, delta = e.InsertedText.Length - e.RemovalLength;
            foreach (TextMarker m in _Markers)
            {
                int end = m.StartOffset + m.Length;
                int start = m.StartOffset < e.Offset ? m.StartOffset : (m.StartOffset >= removedEnd ? m.StartOffset + delta : e.Offset);
                end = end <= e.Offset ? end : (end >= removedEnd ? end + delta : e.Offset);
                m.StartOffset = start;
                m.Length = Math.Max(0, end - start);
            }
        }

        sealed class TextMarker : ITextMarker
        {
            public int StartOffset { get; set; }
            public int Length { get; set; }
            public Color? BackgroundColor { get; set; }
            public Color MarkerColor { get; set; }
            public TextMarkerTypes MarkerTypes { get; set; }
            public object Tag { get; set; }
        }
    }
}
