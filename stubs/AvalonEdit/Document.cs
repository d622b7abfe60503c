// Stand-in for AvalonEdit's ICSharpCode.AvalonEdit.Document, written from the calls of the G-code editor (UsGcodeEditor);
// not the real library. TextDocument holds the text and computes its lines (delimiters \r\n, \n, \r).
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace ICSharpCode.AvalonEdit.Document
{
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    internal struct SimpleSegment : ISegment
    {
        public SimpleSegment(int offset, int length) { Offset = offset; Length = length; }
        public int Offset { get; }
        public int Length { get; }
        public int EndOffset { get { return Offset + Length; } }
    }

    public struct TextLocation
    {
        public TextLocation(int line, int column) { Line = line; Column = column; }
        public int Line { get; }
        public int Column { get; }
    }

    /// <summary>One line of the document; Length and EndOffset leave out the line delimiter.</summary>
    public sealed class DocumentLine : ISegment
    {
        internal DocumentLine(int lineNumber, int offset, int length) { LineNumber = lineNumber; Offset = offset; Length = length; }
        public int LineNumber { get; }
        public int Offset { get; }
        public int Length { get; }
        public int EndOffset { get { return Offset + Length; } }
    }

    internal sealed class DocumentChangeEventArgs : EventArgs
    {
        public DocumentChangeEventArgs(int offset, int removalLength, string insertedText)
        { Offset = offset; RemovalLength = removalLength; InsertedText = insertedText; }
        public int Offset { get; }
        public int RemovalLength { get; }
        public string InsertedText { get; }
    }

    public sealed class TextDocument
    {
        string _Text = "";
        List<int> _LineStarts;
        int _UpdateDepth;
        bool _Pending;

        /// <summary>Raised at every replace (markers and the view follow it).</summary>
        internal event EventHandler<DocumentChangeEventArgs> Changed;
        /// <summary>Raised once the text changed and no update group is open.</summary>
        internal event EventHandler TextChanged;

        public IServiceProvider ServiceProvider { get; } = new ServiceContainer();

        public string Text
        {
            get { return _Text; }
            // A null value gives an empty text in this stub, while AvalonEdit's TextDocument
            // throws ArgumentNullException.
            set { Replace(0, _Text.Length, value ?? ""); }
        }

        public int LineCount { get { return LineStarts.Count; } }

        List<int> LineStarts
        {
            get
            {
                if (_LineStarts != null) return _LineStarts;
                List<int> starts = new List<int> { 0 };
                for (int i = 0; i < _Text.Length; i++)
                {
                    if (_Text[i] == '\r' && i + 1 < _Text.Length && _Text[i + 1] == '\n') i++;
                    if (_Text[i] == '\n' || _Text[i] == '\r') starts.Add(i + 1);
                }
                return _LineStarts = starts;
            }
        }

        public DocumentLine GetLineByNumber(int number)
        {
            if (number < 1 || number > LineCount) throw new ArgumentOutOfRangeException("number", number, "Line number out of the document");
            int start = LineStarts[number - 1];
            int end = number < LineCount ? LineStarts[number] : _Text.Length;
            if (end > start && _Text[end - 1] == '\n') end--;
            if (end > start && _Text[end - 1] == '\r') end--;
            return new DocumentLine(number, start, end - start);
        }

        public DocumentLine GetLineByOffset(int offset)
        {
            if (offset < 0 || offset > _Text.Length) throw new ArgumentOutOfRangeException("offset", offset, "Offset out of the document");
            int index = LineStarts.BinarySearch(offset);
            return GetLineByNumber(index >= 0 ? index + 1 : ~index);
        }

        public TextLocation GetLocation(int offset)
        {
            DocumentLine line = GetLineByOffset(offset);
            return new TextLocation(line.LineNumber, offset - line.Offset + 1);
        }

        public string GetText(int offset, int length)
        {
            return _Text.Substring(offset, length);
        }

        public void Replace(ISegment segment, string text)
        {
            Replace(segment.Offset, segment.Length, text);
        }

        public void Replace(int offset, int length, string text)
        {
            if (offset < 0 || length < 0 || offset + length > _Text.Length) throw new ArgumentOutOfRangeException("offset", offset, "Segment out of the document");
            // Null text counts as empty in this stub, while AvalonEdit's Replace throws
            // ArgumentNullException.
            text = text ?? "";
            _Text = _Text.Substring(0, offset) + text + _Text.Substring(offset + length);
            _LineStarts = null;
            Changed?.Invoke(this, new DocumentChangeEventArgs(offset, length, text));
            _Pending = true;
            if (_UpdateDepth == 0) FlushTextChanged();
        }

        internal void BeginUpdate() { _UpdateDepth++; }

        internal void EndUpdate()
        {
            // An EndUpdate with no update open is ignored here, while AvalonEdit's TextDocument
            // throws InvalidOperationException.
            if (_UpdateDepth > 0 && --_UpdateDepth == 0) FlushTextChanged();
        }

        void FlushTextChanged()
        {
            if (!_Pending) return;
            _Pending = false;
            TextChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
