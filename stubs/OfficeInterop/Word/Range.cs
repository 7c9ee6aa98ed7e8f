// Stand-in for Microsoft.Office.Interop.Word's Range, Find, Replacement and Font (Word can't be had
// here): a span [Start, End) of a stand-in document that follows its edits.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public class Range
    {
        private Find _find;

        internal Range(_Document document, int start, int end)
        {
            Document = document;
            Start = start;
            End = end;
            document.Track(this);
        }

        internal _Document Document { get; }

        internal int Start { get; private set; }

        public int End { get; private set; }

        internal void SetBounds(int start, int end)
        {
            Start = start;
            End = end;
        }

        public string Text
        {
            get { return Document.TextOf(Start, End); }
            set { ReplaceWith(Node.Text(value ?? "")); }
        }

        public Find Find => _find ?? (_find = new Find(this));

        public InlineShapes InlineShapes => new InlineShapes(Document, this);

        public Font Font => new Font(this);

        public void set_Style(ref object Style)
        {
            string style = Style?.ToString();
            Apply(n => n.Style = style);
        }

        /// <summary>Inserts before the range; the range grows to include the text.</summary>
        public void InsertBefore(string Text)
        {
            int end = End;
            var nodes = Node.Text(Text);
            Document.Replace(Start, Start, nodes, this);
            End = end + nodes.Count;
        }

        /// <summary>Inserts after the range; the range grows to include the text.</summary>
        public void InsertAfter(string Text)
        {
            var nodes = Node.Text(Text);
            Document.Replace(End, End, nodes, this);
            End += nodes.Count;
        }

        public void InsertParagraphBefore() => InsertBefore("\r");

        /// <summary>Puts the content of a stand-in document in place of the range.</summary>
        public void InsertFile(string FileName, object Range = null, object ConfirmConversions = null, object Link = null, object Attachment = null)
            => ReplaceWith(StandInFile.Load(FileName, Document));

        /// <summary>Puts a page break in place of the range.</summary>
        public void InsertBreak(object Type = null) => ReplaceWith(new List<Node> { new Node { IsPageBreak = true } });

        private void ReplaceWith(IList<Node> nodes)
        {
            int start = Start;
            Document.Replace(Start, End, nodes, this);
            SetBounds(start, start + nodes.Count);
        }

        internal void Apply(Action<Node> change)
        {
            for (int i = Start; i < End; i++)
                change(Document.Nodes[i]);
        }
    }

    public class Find
    {
        private readonly Range _range;

        internal Find(Range range)
        {
            _range = range;
        }

        public string Text { get; set; }

        public Replacement Replacement { get; } = new Replacement();

        public WdFindWrap Wrap { get; set; }

        /// <summary>
        /// Looks for Text inside the range (case-sensitive, plain text). With wdReplaceAll every
        /// match is replaced by Replacement.Text; otherwise the range moves to the first match.
        /// Returns whether there was a match.
        /// </summary>
        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards,
                            ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap,
                            ref object Format, ref object ReplaceWith, ref object Replace, ref object MatchKashida,
                            ref object MatchDiacritics, ref object MatchAlefHamza, ref object MatchControl)
        {
            string text = FindText as string ?? Text;
            if (string.IsNullOrEmpty(text))
                return false;
            bool replaceAll = Replace is WdReplace r && r == WdReplace.wdReplaceAll;
            string replacement = ReplaceWith as string ?? Replacement.Text ?? "";
            bool found = false;
            int from = _range.Start;
            while (true)
            {
                int at = _range.Document.TextOf(from, _range.End).IndexOf(text, StringComparison.Ordinal);
                if (at < 0)
                    return found;
                at += from;
                found = true;
                if (!replaceAll)
                {
                    _range.SetBounds(at, at + text.Length);
                    return true;
                }
                var match = new Range(_range.Document, at, at + text.Length);
                match.Text = replacement;
                from = match.End;
            }
        }
    }

    public class Replacement
    {
        public string Text { get; set; }
    }

    /// <summary>Formatting of a range: reads the first position, sets every position.</summary>
    public class Font
    {
        private readonly Range _range;

        internal Font(Range range)
        {
            _range = range;
        }

        private Node First => _range.Start < _range.End ? _range.Document.Nodes[_range.Start] : null;

        public string Name { get { return First?.FontName; } set { _range.Apply(n => n.FontName = value); } }

        public float Size { get { return First?.FontSize ?? 0; } set { _range.Apply(n => n.FontSize = value); } }

        public int Bold { get { return First?.Bold ?? 0; } set { _range.Apply(n => n.Bold = value); } }

        public WdColor Color { get { return First?.Color ?? default(WdColor); } set { _range.Apply(n => n.Color = value); } }
    }
}
