// Stand-in for AvalonEdit's ICSharpCode.AvalonEdit.Rendering, written from the calls of the G-code editor (UsGcodeEditor);
// not the real library. The view is an adorner over the TextArea (a WPF TextBox): its background renderers draw over
// the text there; its line transformers are kept as data.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Rendering
{
    /// <summary>
    /// Renderers here draw over the text; AvalonEdit's interface also has a Layer property that
    /// chooses where each renderer draws.
    /// </summary>
    public interface IBackgroundRenderer
    {
        void Draw(TextView textView, DrawingContext drawingContext);
    }

    public interface IVisualLineTransformer
    {
    }

    public sealed class TextView : Adorner
    {
        readonly TextArea _Area;

        internal TextView(TextArea area) : base(area)
        {
            _Area = area;
            IsHitTestVisible = false;
        }

        public IList<IBackgroundRenderer> BackgroundRenderers { get; } = new List<IBackgroundRenderer>();
        public IList<IVisualLineTransformer> LineTransformers { get; } = new List<IVisualLineTransformer>();

        /// <summary>Draws again once the TextBox has laid out its text.</summary>
        internal void Redraw()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(InvalidateVisual));
        }

        /// <summary>One rectangle per line of the text range, in TextArea coordinates; none where the TextBox gives no position.</summary>
        internal IEnumerable<Rect> GetRects(int offset, int length)
        {
            TextDocument document = _Area.Document;
            for (DocumentLine line = document.GetLineByOffset(offset); line != null && line.Offset <= offset + length;
                 line = line.LineNumber < document.LineCount ? document.GetLineByNumber(line.LineNumber + 1) : null)
            {
                Rect start = _Area.GetRectFromCharacterIndex(Math.Max(offset, line.Offset));
                Rect end = _Area.GetRectFromCharacterIndex(Math.Min(offset + length, line.EndOffset));
                if (!start.IsEmpty && !end.IsEmpty) yield return new Rect(start.TopLeft, end.BottomLeft);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.PushClip(new RectangleGeometry(_Area.TextBounds));
            foreach (IBackgroundRenderer renderer in BackgroundRenderers) renderer.Draw(this, drawingContext);
            drawingContext.Pop();
        }
    }
}
