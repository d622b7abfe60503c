// Stand-in for AvalonEdit's ICSharpCode.AvalonEdit.Rendering, written from the calls of the G-code editor (026);
// not the real library. The view keeps its renderers and transformers; it draws nothing of its own.
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public interface IBackgroundRenderer
    {
    }

    public interface IVisualLineTransformer
    {
    }

    public sealed class TextView
    {
        public IList<IBackgroundRenderer> BackgroundRenderers { get; } = new List<IBackgroundRenderer>();
        public IList<IVisualLineTransformer> LineTransformers { get; } = new List<IVisualLineTransformer>();
    }
}
