// Stand-in for Microsoft.Office.Interop.Word's _Document and Document (Word can't be had here):
// the content is a list of nodes (characters, pictures, page breaks, tables of contents), edited
// through ranges that follow the edits as Word's do, and saved with StandInFile.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public class _Document
    {
        internal readonly List<Node> Nodes = new List<Node>();
        private readonly List<Range> _ranges = new List<Range>();
        private Selection _selection;
        private WdSaveFormat? _format;

        internal _Document(Application application, string fullName)
        {
            Application = application;
            FullName = fullName;
            ActiveWindow = new Window();
        }

        public Application Application { get; }

        internal string FullName { get; private set; }

        public Window ActiveWindow { get; }

        public InlineShapes InlineShapes => new InlineShapes(this, null);

        public TablesOfContents TablesOfContents => new TablesOfContents(this);

        /// <summary>The stand-in has one story: the main text.</summary>
        public IEnumerable StoryRanges => new[] { new Range(this, 0, Count) };

        internal int Count => Nodes.Count;

        internal Selection Selection => _selection ?? (_selection = new Selection((Document)this));

        public Range Range(ref object Start, ref object End)
        {
            int start = Math.Max(0, Math.Min(Count, Convert.ToInt32(Start)));
            return new Range(this, start, Math.Max(start, Math.Min(Count, Convert.ToInt32(End))));
        }

        public void SaveAs(object FileName, object FileFormat = null)
        {
            FullName = FileName.ToString();
            if (FileFormat is WdSaveFormat format)
                _format = format;
            Save();
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(FullName))
                throw new InvalidOperationException("The document has no file name yet; use SaveAs.");
            StandInFile.Save(FullName, Nodes, _format);
        }

        /// <summary>Closes without saving.</summary>
        public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            Application?.OpenDocuments.Remove((Document)this);
        }

        public void Close(ref object SaveChanges) => Close(SaveChanges, null, null);

        /// <summary>There is no printer behind the stand-in.</summary>
        public void PrintOut(ref object Background)
        {
            throw new NotSupportedException("The Word stand-in cannot print.");
        }

        internal void Track(Range range) => _ranges.Add(range);

        /// <summary>
        /// Replaces the nodes in [start, end) by newNodes. The other ranges follow as Word's do:
        /// a range after the edit shifts, a range around it grows or shrinks, and a collapsed range
        /// at the point of insertion (a caret) moves past the new nodes. The target range is left
        /// for the caller to set.
        /// </summary>
        internal void Replace(int start, int end, IList<Node> newNodes, Range target)
        {
            Nodes.RemoveRange(start, end - start);
            Nodes.InsertRange(start, newNodes);
            int added = newNodes.Count;
            foreach (var r in _ranges)
            {
                if (r == target)
                    continue;
                bool caretAtInsertion = start == end && r.Start == start && r.End == start;
                r.SetBounds(Map(r.Start, start, end, added, start == end), caretAtInsertion ? start + added : Map(r.End, start, end, added, false));
            }
        }

        private static int Map(int p, int start, int end, int added, bool insertionMovesStart)
        {
            if (p < start || (p == start && !insertionMovesStart))
                return p;
            if (p < end)
                return start;
            return p - (end - start) + added;
        }

        internal string TextOf(int start, int end) => new string(Nodes.Skip(start).Take(end - start).Select(n => n.Char).ToArray());
    }

    public class Document : _Document
    {
        /// <summary>A new, empty document.</summary>
        public Document() : base(null, null)
        {
        }

        internal Document(Application application, string fullName) : base(application, fullName)
        {
            Nodes.AddRange(StandInFile.Load(fullName, this));
        }
    }

    /// <summary>One position of the document: a character, a picture, a page break or a table of contents.</summary>
    internal class Node
    {
        public char Char;
        public InlineShape Shape;
        public bool IsPageBreak;
        public TableOfContents Toc;
        public string Style;
        public string FontName;
        public float? FontSize;
        public int? Bold;
        public WdColor? Color;

        public static List<Node> Text(string text) => text.Select(c => new Node { Char = c }).ToList();
    }

    public class InlineShape
    {
        private readonly _Document _document;

        internal InlineShape(_Document document, string sourceFile)
        {
            _document = document;
            SourceFile = sourceFile;
        }

        public WdInlineShapeType Type => WdInlineShapeType.wdInlineShapePicture;

        public string AlternativeText { get; set; } = "";

        /// <summary>The picture file it was made from.</summary>
        internal string SourceFile { get; }

        public Range Range
        {
            get
            {
                int index = IndexOrThrow();
                return new Range(_document, index, index + 1);
            }
        }

        public void Delete()
        {
            int index = IndexOrThrow();
            _document.Replace(index, index + 1, new Node[0], null);
        }

        private int IndexOrThrow()
        {
            int index = _document.Nodes.FindIndex(n => n.Shape == this);
            if (index < 0)
                throw new InvalidOperationException("The picture has been deleted.");
            return index;
        }
    }

    public class InlineShapes : IEnumerable
    {
        private readonly _Document _document;
        private readonly Range _range;

        internal InlineShapes(_Document document, Range range)
        {
            _document = document;
            _range = range;
        }

        /// <summary>
        /// Puts the picture at the range, replacing it unless it is collapsed, or at the end of the
        /// document when the collection is the document's own.
        /// </summary>
        public InlineShape AddPicture(string FileName)
        {
            if (!System.IO.File.Exists(FileName))
                throw new System.IO.FileNotFoundException("The picture file does not exist.", FileName);
            var shape = new InlineShape(_document, FileName);
            int start = _range?.Start ?? _document.Count;
            int end = _range?.End ?? _document.Count;
            _document.Replace(start, end, new[] { new Node { Shape = shape } }, _range);
            _range?.SetBounds(start, start + 1);
            return shape;
        }

        /// <summary>Enumerates a copy, so pictures can be deleted and added while enumerating.</summary>
        public IEnumerator GetEnumerator()
        {
            int start = _range?.Start ?? 0;
            int end = _range?.End ?? _document.Count;
            return _document.Nodes.Skip(start).Take(end - start).Where(n => n.Shape != null).Select(n => n.Shape).ToList().GetEnumerator();
        }
    }

    public class TableOfContents
    {
        private readonly _Document _document;

        internal TableOfContents(_Document document)
        {
            _document = document;
        }

        /// <summary>The headings listed at the last update.</summary>
        internal List<string> Entries { get; set; } = new List<string>();

        /// <summary>Lists the text of every run styled "Heading ...", one entry per heading.</summary>
        public void Update()
        {
            Entries = new List<string>();
            string current = null;
            foreach (var node in _document.Nodes)
            {
                bool inHeading = node.Style != null && node.Style.StartsWith("Heading") && node.Shape == null && node.Char != '\r' && node.Char != '\0';
                if (inHeading)
                    current += node.Char;
                else if (current != null)
                {
                    Entries.Add(current);
                    current = null;
                }
            }
            if (current != null)
                Entries.Add(current);
        }
    }

    public class TablesOfContents : IEnumerable
    {
        private readonly _Document _document;

        internal TablesOfContents(_Document document)
        {
            _document = document;
        }

        public IEnumerator GetEnumerator() => _document.Nodes.Where(n => n.Toc != null).Select(n => n.Toc).ToList().GetEnumerator();
    }

    public class Window
    {
        public View View { get; } = new View();
    }

    public class View
    {
        public WdViewType Type { get; set; }
    }
}
