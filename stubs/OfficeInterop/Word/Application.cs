// Stand-in for Microsoft.Office.Interop.Word.Application, Documents and Selection (Word can't be
// had here): opens stand-in documents (see StandInFile) and keeps a caret in the active one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
        internal readonly List<Document> OpenDocuments = new List<Document>();
        internal bool HasQuit;

        public Application()
        {
            Documents = new Documents(this);
        }

        public bool Visible { get; set; }

        public bool ScreenUpdating { get; set; }

        public Documents Documents { get; }

        /// <summary>The caret of the document opened last.</summary>
        public Selection Selection
        {
            get
            {
                var active = OpenDocuments.LastOrDefault();
                if (active == null)
                    throw new InvalidOperationException("No document is open, so there is no selection.");
                return active.Selection;
            }
        }

        /// <summary>Closes every open document without saving.</summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            foreach (var document in OpenDocuments.ToList())
                document.Close(WdSaveOptions.wdDoNotSaveChanges);
            HasQuit = true;
        }
    }

    public class Documents : IEnumerable
    {
        private readonly Application _application;

        internal Documents(Application application)
        {
            _application = application;
        }

        public Document Open(object FileName)
        {
            if (_application.HasQuit)
                throw new InvalidOperationException("Word has quit.");
            var document = new Document(_application, FileName.ToString());
            _application.OpenDocuments.Add(document);
            return document;
        }

        /// <summary>Enumerates a copy, so documents can be closed while enumerating.</summary>
        public IEnumerator GetEnumerator() => _application.OpenDocuments.ToList().GetEnumerator();
    }

    public class Selection
    {
        private readonly Range _caret;

        internal Selection(Document document)
        {
            _caret = new Range(document, 0, 0);
        }

        /// <summary>A new range at the caret; the caret moves past what is inserted there.</summary>
        public Range Range => new Range(_caret.Document, _caret.Start, _caret.End);

        /// <summary>Sets the caret to [Start, End) of the document.</summary>
        public void SetRange(int Start, int End) => _caret.SetBounds(Start, End);

        /// <summary>Moves the caret to the end of the document.</summary>
        public int EndKey(object Unit, object Extend)
        {
            int moved = _caret.Document.Count - _caret.End;
            _caret.SetBounds(_caret.Document.Count, _caret.Document.Count);
            return moved;
        }
    }
}
