namespace UsGcodeEditor
{
    using System.Linq;
    using ICSharpCode.SharpDevelop.Editor;
    using System.Windows.Media;
    using ICSharpCode.AvalonEdit.Document;

    /// <summary>
    /// Keeps the editor's break point markers and the core break point list in step, with the
    /// markers as the editor-side record from which the core list is rebuilt.
    /// </summary>
    public class UsBreakPointsCs
    {
        private UsEditor MyUsEditor;

        /// <summary>
        /// Holds the most recently created break marker, and each new break point set replaces it.
        /// </summary>
        private ITextMarker _MarkerBreak;

        public UsBreakPointsCs(UsEditor _MyUsEditor)
        {
            this.MyUsEditor = _MyUsEditor;
        }

        /// <summary>
        /// Returns true after removing the first marker tagged "Break" that starts at the given
        /// 1-based line's offset, or false if no such marker exists.
        /// </summary>
        private bool RemoveBreakPoint(int _Line)
        {
            DocumentLine Line = this.MyUsEditor.MyTextGcode.Document.GetLineByNumber(_Line);
            // Copying to an array lets a marker be removed without changing the collection being
            // looped over.
            ITextMarker[] Markers = this.MyUsEditor.TextMarkerService.TextMarkers.ToArray();
            for (int i = 0; i < Markers.Length; i++)
            {
                if (Markers[i].Tag != null)
                {
                    if (Markers[i].StartOffset == Line.Offset && Markers[i].Tag.ToString() == "Break")
                    {
                        this.MyUsEditor.TextMarkerService.Remove(Markers[i]);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Clears the core list, then re-adds the line number of every marker tagged "Break", so
        /// the core matches the editor's markers.
        /// </summary>
        internal void UpdateBreakPoints()
        {
            //Rimuove tutti i punti di Break nel Core
            this.MyUsEditor.MyIsoUs.UsBreakPoints.RemoveAllBreakPoints();
            //inserisce i break point selezionati su Editor
            ITextMarker[] Markers = this.MyUsEditor.TextMarkerService.TextMarkers.ToArray();
            for (int i = 0; i < Markers.Length; i++)
            {
                if (Markers[i].Tag != null)
                {
                    if (Markers[i].Tag.ToString() == "Break")
                    {
                        DocumentLine Line = this.MyUsEditor.MyTextGcode.Document.GetLineByOffset(Markers[i].StartOffset);
                        this.MyUsEditor.MyIsoUs.UsBreakPoints.InsertBreakPoint(Line.LineNumber);
                    }
                }
            }
        }

        internal void RemoveAllBreakPoints()
        {
            this.MyUsEditor.MyIsoUs.UsBreakPoints.RemoveAllBreakPoints();
            // Squiggly underline markers are cleared here along with the break markers.
            this.MyUsEditor.TextMarkerService.RemoveAll(m => m.MarkerTypes == TextMarkerTypes.SquigglyUnderline);
            try
            {
                this.MyUsEditor.TextMarkerService.RemoveAll(m => m.Tag != null && m.Tag.ToString() == "Break");
            }
            catch
            {

            }
        }

        /// <summary>
        /// Acts as a toggle, so a second call on the same line removes the break point instead of
        /// adding another.
        /// </summary>
        internal void SetBreakPoint(int _Line)
        {
            if (RemoveBreakPoint(_Line))
                return;
            DocumentLine Line = this.MyUsEditor.MyTextGcode.Document.GetLineByNumber(_Line);
            // The marker spans the line's text, not including its line terminator.
            this._MarkerBreak = this.MyUsEditor.TextMarkerService.Create(Line.Offset, Line.Length);
            this._MarkerBreak.BackgroundColor = Colors.SandyBrown;
            this._MarkerBreak.Tag = "Break";
            this._MarkerBreak.MarkerTypes = TextMarkerTypes.None;
        }
    }
}
