/*
 * Drives Microsoft Word through COM interop to build reports from Word templates. One Word
 * instance is started in the constructor, held in _wordApp and shared by every method until
 * CloseWordIntance or the finalizer shuts it down. ProcessImagePlaceholders fills a template for
 * one segment or for the project, writing bracketed text fields from the project's symbol data and
 * replacing picture placeholders, matched by their alternative text, with snapshot images; it
 * saves the result to a temp copy. ProcessProject inserts segment files after an
 * "_Insert_Segments" picture, updates tables of contents, strips leftover placeholder pictures and
 * saves in the requested format. Most failures are rethrown as WordException, whose constructor
 * closes every document and quits and releases Word.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Belnevan.Client.BIL.BusinessLogic.DataObjects;
using Belnevan.Client.Common;

namespace Belnevan.Client.BIL.ReportProcessor
{
    public class WordAutomation
    {
        /// <summary>
        /// Stays null when CreateWordInstance fails and is set to null by CloseWordIntance.
        /// ProcessProject, ProcessImagePlaceholders and addImagesFromImageListWithNoFormatting
        /// check it before doing any work.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application _wordApp;
        /// <summary>
        /// Source of every value GetValue resolves: ProjectGlobals.SymbolData at project level and
        /// each LOB's SymbolData for a segment.
        /// </summary>
        private BusinessLogic.DataObjects.Project _project;

        /// <summary>
        /// Word is started at once. If that fails, the error is reported and _wordApp stays null
        /// instead of the constructor throwing.
        /// </summary>
        public WordAutomation(BusinessLogic.DataObjects.Project project)
        {
            _project = project;
            CreateWordInstance();
        }

        /// <summary>
        /// Runs on the finalizer thread when the object is collected. It does nothing if
        /// CloseWordIntance has already set _wordApp to null.
        /// </summary>
        ~WordAutomation()
        {
            CloseWordIntance();
        }

        /// <summary>
        /// Returns true with the text for a placeholder, or false with an empty Value.
        /// "segmentname" (any case) yields the segment name, or "Project Level" when SegmentName is
        /// empty. Other names lose any extension and are looked up in symbol data. For example,
        /// "ProjectName.png" becomes the key "ProjectName".
        /// </summary>
        private bool GetValue(string SegmentName, string PlaceholderName, out string Value)
        {
            // String Build is the orginal implementation.  Flexiable only to the degree the Global and Segment data are matched on Symbol Name.
            bool ValueFound = false;

            // Ensures the out value is defined on every path that returns false.
            Value = "";

            if (string.Compare(PlaceholderName, "segmentname", true) == 0)
            {
                Value = string.IsNullOrEmpty(SegmentName) ? "Project Level" : SegmentName;
                return true;
            }


            // Removve File Extension if contained within Placeholder Name
            var PlaceholderSymbolName = System.IO.Path.GetFileNameWithoutExtension(PlaceholderName);

            // Project Level
            if (string.IsNullOrEmpty(SegmentName))
            {
                if (_project.ProjectGlobals.SymbolData.ContainsKey(PlaceholderSymbolName))
                {
                    ValueFound = true;
                    Value = _project.ProjectGlobals.SymbolData[PlaceholderSymbolName].MatlabFormattedValue;
                }
            }
            // Segment Level
            else
            {
                foreach (var _lob in _project.LOBs)
                {
                    var lob = _lob.Value;
                    // Uses the first LOB whose Name equals SegmentName exactly, using a
                    // case-sensitive comparison, and which also holds the symbol.
                    if (lob.Name == SegmentName && lob.SymbolData.ContainsKey(PlaceholderSymbolName))
                    {
                        ValueFound = true;
                        Value = lob.SymbolData[PlaceholderSymbolName].MatlabFormattedValue;
                        break;
                    }
                }

                // Symbol Name wasn't found within a segment, check the project globals
                if (!ValueFound)
                {
                    // The fallback recursion ends after one step, because an empty SegmentName
                    // takes the project-level branch.
                    return this.GetValue(string.Empty, PlaceholderName, out Value);
                }
            }

            return ValueFound;
        }

        /// <summary>
        /// Checks whether Word can be started by creating a throwaway instance and quitting it at
        /// once. Any exception yields false. The probe instance is always created hidden.
        /// </summary>
        public static bool WordIsAvailable(bool isVisible = false, bool isScreenUpdating = false)
        {
            bool result = false;
            try
            {
                var wApp
                    = new Microsoft.Office.Interop.Word.Application
                    {
                        Visible = false,
                        ScreenUpdating = isScreenUpdating
                    };

                object objSaveChanges = Type.Missing;
                object objOriginalFormat = Type.Missing;
                object objRoutethroughDocument = Type.Missing;
                wApp.Quit(ref objSaveChanges, ref objOriginalFormat, ref objRoutethroughDocument);
                // Pauses 200 ms after Quit before reporting success.
                Thread.Sleep(200);
                result = true;
            }
            catch
            { }
            return result;
        }

        /// <summary>
        /// Opens ProjectFile and inserts every file in SegmentFiles, in list order, after each
        /// picture whose alternative text (its file-name part, ignoring case) equals
        /// "_Insert_Segments." plus Extension. It then saves to SaveFilename. It returns false only
        /// when no Word instance exists. Any exception becomes a WordException, after which the
        /// held Word instance has been quit and released.
        /// </summary>
        public bool ProcessProject(string ProjectFile, string SaveFilename, Microsoft.Office.Interop.Word.WdSaveFormat SaveFormat, List<string> SegmentFiles, bool DeletePlaceholder = true, string Extension = "png")
        {
            try
            {
                // With the default Extension, findId becomes "_Insert_Segments.png".
                string id = "_Insert_Segments";
                if (_wordApp != null)
                {
                    Microsoft.Office.Interop.Word.Document WordDoc = OpenPrimaryDocument(ProjectFile);
                    string findId = id + "." + Extension;
                    foreach (Microsoft.Office.Interop.Word.InlineShape s in WordDoc.InlineShapes)
                    {
                        if (s.Type == Microsoft.Office.Interop.Word.WdInlineShapeType.wdInlineShapePicture
                            && AreEqual(s.AlternativeText.ToUpper(), findId.ToUpper()))
                        {
                            var r = s.Range;
                            // Collapses the selection to the end of the placeholder picture, so
                            // segment content goes after it rather than replacing it.
                            WordDoc.Application.Selection.SetRange(r.End, r.End);
                            foreach (string segmentFile in SegmentFiles)
                            {
                                try
                                {
                                    // Segments are inserted at the selection, set just after the
                                    // placeholder; each file is followed by a page break and the
                                    // selection moves to the end so the next file lands after it.
                                    // Only if this throws is the file inserted at the placeholder
                                    // range instead.
                                    WordDoc.Application.Selection.Range.InsertFile(segmentFile, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                                    WordDoc.Application.Selection.Range.InsertBreak(Missing.Value);
                                    WordDoc.Application.Selection.EndKey(Missing.Value, Missing.Value);
                                }
                                catch (Exception)
                                { r.InsertFile(segmentFile, Missing.Value, Missing.Value, Missing.Value, Missing.Value); }
                            }
                        }
                    }

                    //Update all the TOCs
                    foreach (Microsoft.Office.Interop.Word.TableOfContents toc in WordDoc.TablesOfContents)
                    {
                        // Runs after the segments are inserted, so the tables of contents include
                        // headings that came from the inserted files.
                        toc.Update();
                    }
                
                // Remove All Symbols
                
                List<string> refNames = new Utilities().RetrieveMasterOrderList();
                // The removal always matches the ".png" extension here, whatever Extension was
                // passed.
                RemovePlaceholders(WordDoc, refNames, "png");

                // SaveAs writes the filled document to SaveFilename, so ProjectFile on disk keeps
                // its placeholders. Closing without saving then discards nothing further.
                WordDoc.SaveAs(SaveFilename, SaveFormat);
                WordDoc.Close(Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges);
            }
                else 
                {
                    ErrorHandler.Report("Failed to create word instance", null, ErrorHandler.ReportType.Critical);
                    return false;
                }
            }
            catch
            {
                throw new WordException(ref _wordApp);
            }
            return true;
        }
        /// <summary>
        /// GetTempFileName creates an empty .tmp file and returns its path. The path is lowercased
        /// and ".tmp" is swapped for the template's extension. For example, "c:\temp\tmp3a1b.tmp"
        /// with "Report.docx" gives "c:\temp\tmp3a1b.docx". The .tmp file itself is left on disk.
        /// </summary>
        private string GetTempFileWithMatchingExtension(string Filename)
            => System.IO.Path.GetTempFileName().ToLower().Replace(".tmp", System.IO.Path.GetExtension(Filename));

        /// <summary>
        /// Fills the template for SegmentName, where empty means project level. It writes the
        /// result to a temp file with the template's extension and returns that path, leaving the
        /// template itself unchanged. Returns an empty string when there is no Word instance. An
        /// empty TemplateDocument makes OpenPrimaryDocument return null, and the null document then
        /// fails inside ReplaceAllImages and surfaces as a WordException.
        /// </summary>
        public string ProcessImagePlaceholders(string TemplateDocument, List<ReportItem> reportItems, string SegmentName = "")
        {
            try
            {
                if (_wordApp != null)
                {
                    Microsoft.Office.Interop.Word.Document WordDoc = OpenPrimaryDocument(TemplateDocument);
                    ReplaceAllImages(WordDoc, reportItems, SegmentName);
                    string tempFilename
                        = GetTempFileWithMatchingExtension(TemplateDocument);
                    WordDoc.SaveAs(tempFilename);
                    WordDoc.Close(Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges);
                    return tempFilename;
                }
                else
                {
                    ErrorHandler.Report("Failed to create word instance", null, ErrorHandler.ReportType.Critical);
                }
            }
            catch
            {
                throw new WordException(ref _wordApp);
            }
            return string.Empty;
        }

        /// <summary>
        /// When the alternative text holds a backslash, only its file-name part is compared. The
        /// comparison ignores case, so "C:\img\Abc.png" matches "abc.png".
        /// </summary>
        private bool AreEqual(string AlternativeText, string NovusID)
        {
            if (AlternativeText.IndexOf('\\') != -1)
            {
                AlternativeText = System.IO.Path.GetFileName(AlternativeText);
            }
            return string.Compare(AlternativeText, NovusID, true) == 0;
        }

        /// <summary>
        /// Walks every story range, such as the main text, headers and footers, replacing the four
        /// bracketed fields with GetValue results. Fields that cannot be resolved are left as
        /// typed. It then hands each picture to processPlaceholders. The pictures are copied to a
        /// list first, so deleting and adding shapes during processing does not change the sequence
        /// being walked.
        /// </summary>
        private void ReplaceAllImages(Microsoft.Office.Interop.Word._Document myDocument, List<ReportItem> reportItems, string segmentName, bool isProcessDoc = false, string @extension = "png")
        {
            try
            {
                List<string> fixedPlaceholders = new List<string>()
                { "[AsOfDate]",
                  "[ProjectName]",
                  "[PrimaryAnalyst]",
                  "[SegmentName]"
                };
                
                foreach (Microsoft.Office.Interop.Word.Range StoryRange in myDocument.StoryRanges)
                {
                    foreach (var variable in fixedPlaceholders)
                    {
                        string value;
                        // Brackets are stripped before the lookup, so "[ProjectName]" is resolved
                        // as "ProjectName".
                        if (GetValue(segmentName, variable.Replace("[", "").Replace("]", ""), out value))
                        {
                            StoryRange.Find.Text = variable;
                            StoryRange.Find.Replacement.Text = value;
                            if (variable == "[AsOfDate]")
                                StoryRange.Find.Replacement.Text = StoryRange.Find.Replacement.Text.Replace("_", "-");
                            StoryRange.Find.Wrap = Microsoft.Office.Interop.Word.WdFindWrap.wdFindContinue;
                            Object repl = Microsoft.Office.Interop.Word.WdReplace.wdReplaceAll;
                            Object nullobj = System.Reflection.Missing.Value;
                            // The eleventh positional argument of Find.Execute is Replace. Passing
                            // wdReplaceAll replaces every occurrence in the story.
                            StoryRange.Find.Execute(ref nullobj, ref nullobj, ref nullobj, ref nullobj, ref nullobj, ref nullobj, ref nullobj, ref nullobj, ref nullobj, ref nullobj, ref repl, ref nullobj, ref nullobj, ref nullobj, ref nullobj);
                        }
                    }
                }

                foreach (Microsoft.Office.Interop.Word.InlineShape s in myDocument.InlineShapes.Cast<Microsoft.Office.Interop.Word.InlineShape>().Where(s => s.Type == Microsoft.Office.Interop.Word.WdInlineShapeType.wdInlineShapePicture).ToList())
                {
                    processPlaceholders(s, reportItems, myDocument, segmentName);
                }
            }
            catch (Exception)
            {
                throw new WordException(ref _wordApp);
            }
        }

        /// <summary>
        /// A picture whose alternative text contains "ShowObjectLabel" or "HideObjectLabel" sets
        /// the shared ProcessingRuntime.ShowObjectLabels flag. That setting holds for later
        /// pictures and later calls until another marker changes it. The picture is then matched
        /// against report items whose thumbnail file exists.
        /// </summary>
        private void processPlaceholders(Microsoft.Office.Interop.Word.InlineShape s, List<ReportItem> reportItems, Microsoft.Office.Interop.Word._Document myDocument, string segmentName, string @extension = "png")
        {
            if (s.AlternativeText.Contains("ShowObjectLabel"))
            {
                ProcessingRuntime.ShowObjectLabels = true;
            }
            if (s.AlternativeText.Contains("HideObjectLabel"))
            {
                ProcessingRuntime.ShowObjectLabels = false;
            }

            foreach (ReportItem reportItem in reportItems)
            {
                if (System.IO.File.Exists(reportItem.QualifiedThumbnailFilename))
                {
                    // Suppose NovusObjectID is "Sales_TTM"; then findId is "Sales_TTM.png".
                    string findId = reportItem.NovusObjectID + "." + extension;
                    // Matches by exact file name, or by substring when the id contains
                    // "AGGREGATION". In the second case, an alternative text that merely includes
                    // the id also matches.
                    if (AreEqual(s.AlternativeText, findId) ||
                        ((s.AlternativeText.ToUpper().Contains(findId.ToUpper()) && findId.ToUpper().Contains("AGGREGATION"))))
                    {
                        // Found the placeholder, go and copy image
                        // Optional ==> Print out Text
                        var r = s.Range;
                        // The range is taken before the placeholder is deleted, so the snapshot
                        // lands in the placeholder's position.
                        s.Delete();
                        var g = r.InlineShapes.AddPicture(reportItem.QualifiedSnapshotFilename);
                        if (ProcessingRuntime.ShowObjectLabels)
                        {
                            // With labels shown, the picture just added is removed. The range then
                            // becomes a heading, and the snapshot is added again just after it.
                            g.Delete();

                            // Tokenize the Object Name: 
                            // Tokenize and Join with spaces ==>  0f SomeCustomName Object TTM
                      
                            var stripedFindId
                                = System.IO.Path.GetFileNameWithoutExtension(findId);

                            if (stripedFindId != null)
                                r.Text = stripedFindId.Replace("_", " ") + "   " + segmentName;
                            r.Font.Name = "Cambria (Headings)";
                            r.Font.Size = 10;
                            r.Font.Bold = 1;
                            r.Font.Color
                            = Microsoft.Office.Interop.Word.WdColor.wdColorGray125;
                            object sStyleName = "Heading 1";
                            r.set_Style(ref sStyleName);
                            // A one-character range starting one position past the heading's end
                            // receives the body style and the snapshot.
                            object rStart = r.End + 1;
                            object rEnd = r.End + 2;
                            Microsoft.Office.Interop.Word.Range rr = myDocument.Range(ref rStart, ref rEnd);
                            rr.Font.Name = "Cambria (Headings)";
                            rr.Font.Size = 10;
                            rr.Font.Bold = 1;
                            rr.Font.Color
                                = Microsoft.Office.Interop.Word.WdColor.wdColorGray125;
                            object rStyleName = "No Spacing";
                            rr.set_Style(ref rStyleName);
                            rr.InlineShapes.AddPicture(reportItem.QualifiedSnapshotFilename);

                            // Inserts a paragraph before the heading.
                            r.InsertParagraphBefore();
                        }
                        // Only the first matching report item is used for each picture.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new document at SaveDocument, holding one snapshot per report item, each
        /// preceded by a heading unless the item's id contains "Not_Set". Any existing file at that
        /// path is deleted first. The method does nothing when no Word instance exists. Failures
        /// here propagate unwrapped.
        /// </summary>
        public void addImagesFromImageListWithNoFormatting(List<ReportItem> reportItems, string SaveDocument, Microsoft.Office.Interop.Word.WdSaveFormat SaveFormat, string @extension = "png")
        {
            if (_wordApp != null)
            {
                // for temp image file(anything) => Lucfile : the word document might be opened by another process in the software that throw this error for some users:
                // there is an error in database support library. ex : -> 8007052e
                if (System.IO.File.Exists(SaveDocument))
                {
                    System.IO.File.Delete(SaveDocument);
                }

                var doc =
                    new Microsoft.Office.Interop.Word.Document();

                // The blank document is saved in SaveFormat and closed, then reopened through
                // _wordApp with the normal view set.
                doc.SaveAs(SaveDocument, SaveFormat);
                doc.Close(Missing.Value, Missing.Value, Missing.Value);

                doc = OpenPrimaryDocument(SaveDocument);

                Microsoft.Office.Interop.Word.Range r = null;
                foreach (ReportItem reportItem in reportItems)
                {
                    string findId
                        = reportItem.NovusObjectID + "." + extension;
                    
                    // The thumbnail is inserted only to obtain a position. It is deleted at once
                    // and the snapshot is added in its range.
                    var inlineShape = doc.InlineShapes.AddPicture(reportItem.QualifiedThumbnailFilename);
                    r = inlineShape.Range;
                    inlineShape.Delete();
                    r.InlineShapes.AddPicture(reportItem.QualifiedSnapshotFilename);

                    var strippedFindId
                        = System.IO.Path.GetFileNameWithoutExtension(findId);

                    // Items whose id contains "Not_Set" keep their picture but get no heading.
                    if (strippedFindId != null && strippedFindId.Contains("Not_Set"))
                        continue;

                    if (strippedFindId != null)
                    {
                        // Replaces the underscores with spaces. 2021_10_31.png becomes 2021 10 31
                        r.InsertBefore((strippedFindId.Replace("_", " ") + "   " + reportItem.SegmentName));

                        // Default Heading
                        r.Font.Name = "Cambria (Headings)";
                        r.Font.Size = 10;
                        r.Font.Bold = 1;
                        r.Font.Color = Microsoft.Office.Interop.Word.WdColor.wdColorGray125;
                        object sStyleName = "Heading 1";
                        r.set_Style(ref sStyleName);

                        // Move to next line after the Heading text
                        r.InsertAfter("\n ");

                        // Default Body
                        object rStart = r.End;
                        object rEnd = r.End + 1;
                        Microsoft.Office.Interop.Word.Range rr = doc.Range(ref rStart, ref rEnd);
                        rr.Font.Name = "Cambria (Headings)";
                        rr.Font.Size = 10;
                        rr.Font.Bold = 1;
                        rr.Font.Color = Microsoft.Office.Interop.Word.WdColor.wdColorGray125;
                        object rStyleName = "No Spacing";
                        rr.set_Style(ref rStyleName);

                        // Move to next line after the Body text
                        rr.InsertAfter("\n ");

                        r.InsertParagraphBefore();
                    }
                }
                // For update the doc
                doc.Save();

                doc.Close(Missing.Value, Missing.Value, Missing.Value);
            }
        }

        /// <summary>
        /// Returns null for a null or empty file name without touching Word. Otherwise it opens the
        /// file and switches its window to normal view. Any failure becomes a WordException, which
        /// shuts Word down.
        /// </summary>
        private Microsoft.Office.Interop.Word.Document OpenPrimaryDocument(string DocumentFilename)
        {
            try
            {
                if (!String.IsNullOrEmpty(DocumentFilename))
                {
                    var document = _wordApp.Documents.Open(DocumentFilename);
                    document.ActiveWindow.View.Type = Microsoft.Office.Interop.Word.WdViewType.wdNormalView;
                    return document;
                }
            }
            catch
            {
                throw new WordException(ref _wordApp);
            }
            return null;
        }

        /// <summary>
        /// Failures are reported rather than thrown, leaving _wordApp null. Later calls rely on
        /// that null check.
        /// </summary>
        private void CreateWordInstance(bool isVisible = false, bool isScreenUpdating = false)
        {
            try
            {
                _wordApp = new Microsoft.Office.Interop.Word.Application();
                _wordApp.Visible = isVisible;
                _wordApp.ScreenUpdating = isScreenUpdating;
            }
            catch (Exception ex)
            {
                ErrorHandler.Report("Failed to create word instance", ex, ErrorHandler.ReportType.Critical);
            }
        }

        /// <summary>
        /// Prints the document with Background set to false, so Word finishes the print call before
        /// the document is closed without saving. It returns false on any exception, including a
        /// null document from an empty name or a WordException from opening.
        /// </summary>
        public bool PrintDocument(string Document)
        {
            try
            {
                Microsoft.Office.Interop.Word._Document wDoc = OpenPrimaryDocument(Document);
                object background = false;
                wDoc.PrintOut(ref background);
                background = false;
                wDoc.Close(ref background);
                return true;
            }
            catch (Exception)
            { }

            return false;
        }

        /// <summary>
        /// Closes every open document without saving, quits Word and clears the reference. Errors
        /// are swallowed. Calling it again does nothing once _wordApp is null.
        /// </summary>
        public void CloseWordIntance()
        {
            try
            {
                if (_wordApp != null)
                {
                    foreach (Microsoft.Office.Interop.Word.Document d in _wordApp.Documents)
                    {
                        object saveOption = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
                        d.Close(ref saveOption);
                    }
                    object o = false;
                    object objOriginalFormat = Type.Missing;
                    object objRoutethroughDocument = Type.Missing;
                    _wordApp.Quit(ref o, ref objOriginalFormat, ref objRoutethroughDocument);
                    Thread.Sleep(500);
                    _wordApp = null;
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // The reference is still non-null here only if an earlier step threw. Releasing
                // repeatedly until the count reaches zero drops every runtime reference this
                // object holds to the COM object.
                while ((_wordApp != null) && System.Runtime.InteropServices.Marshal.ReleaseComObject(_wordApp) > 0)
                { }
            }
        }

        /// <summary>
        /// Replaces a picture whose alternative text equals "_insert_segment_name.png", compared
        /// case-sensitively, with NewText.
        /// </summary>
        private void InsertText(Microsoft.Office.Interop.Word.InlineShape s, string NewText, bool DeletePlaceholder = true, string Extension = "png")
        {
            if (s != null)
            {
                if (string.Compare(s.AlternativeText, "_insert_segment_name.png") == 0)
                {
                    var r = s.Range;
                    if (DeletePlaceholder)
                    { s.Delete(); }
                    r.Text = NewText;
                }
            }
        }
        /// <summary>
        /// Deletes every picture whose alternative text contains, ignoring case, any placeholder id
        /// plus the extension, or one of the fixed marker names. When placeholderIds is empty the
        /// inner loop never runs, so even the fixed markers stay.
        /// </summary>
        private void RemovePlaceholders(Microsoft.Office.Interop.Word._Document myDocument, List<string> placeholderIds, string placeholderExtension = "png")
        {
            try
            {
                // Remove ShowObjectLabel
                {
                    foreach (Microsoft.Office.Interop.Word.InlineShape s
                        in myDocument.InlineShapes.Cast<Microsoft.Office.Interop.Word.InlineShape>().Where(s => s.Type == Microsoft.Office.Interop.Word.WdInlineShapeType.wdInlineShapePicture).ToList())
                    {
                        foreach (var pIds in placeholderIds)
                        {
                            string findId = pIds + "." + placeholderExtension;
                            if (s.AlternativeText.ToUpper().Contains(findId.ToUpper())
                                || s.AlternativeText.ToUpper().Contains("ShowObjectLabel.png".ToUpper())
                                || s.AlternativeText.ToUpper().Contains("HideObjectLabel.png".ToUpper())
                                || s.AlternativeText.ToUpper().Contains("_insert_segments.png".ToUpper())
                                || s.AlternativeText.ToUpper().Contains("_insert_segment_name.png".ToUpper())
                              )
                            {
                                s.Delete();
                                // Stops after the delete, so the same shape is never deleted
                                // twice.
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                throw new WordException(ref _wordApp);
            }
        }
    }

    /// <summary>
    /// Constructing this exception shuts Word down: it closes each document without saving, quits,
    /// waits 500 ms and releases the COM object until its count reaches zero. It carries no message
    /// or inner exception.
    /// </summary>
    public class WordException : Exception
    {

        public WordException(ref Microsoft.Office.Interop.Word.Application wApplication)
        {
            if (wApplication != null)
            {
                foreach (Microsoft.Office.Interop.Word.Document d in wApplication.Documents)
                {
                    object saveOption = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
                    d.Close(ref saveOption);
                }
                object o = false;
                object objOriginalFormat = Missing.Value;
                object objRoutethroughDocument = Missing.Value;
                wApplication.Quit(ref o, ref objOriginalFormat, ref objRoutethroughDocument);
                Thread.Sleep(500);
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject(wApplication) > 0)
                { }
            }
        }
    }
}
