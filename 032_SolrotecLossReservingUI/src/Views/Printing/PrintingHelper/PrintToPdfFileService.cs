/*
 * Turns each selected segment's printing list into one PDF file. SetupPrintJob must run first;
 * StartPrintJob then numbers the print levels once and, per segment, resolves the file path and
 * gives a fresh PdfPageComposer to ProcessPrintItems. ProcessPrintItems renders printable items
 * into the composer, while directives close the page in progress and change the settings kept in
 * the fields. The composer, segment, current options and labels, first item on the page and last
 * title are shared by the walk's methods. CancelPrintJob only raises a flag, which is checked
 * between segments, between items and between passes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Solrotec.LossReserving.UI.Common.Printing;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.ViewModel.Printing;

namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    /// <summary>
    /// The print-to-PDF job of the printing list: one PDF per selected segment, named after the
    /// project and the segment in the chosen folder. The list is walked as PrintLevelService walks
    /// it: directives set the page setup, options, titles and numbering for the items after them;
    /// each table or graph is built by its print helper (one control per pass), rendered to an
    /// image at the job's quality and laid out by PdfPageComposer under the current table title,
    /// as the scaling sets, with the table title, page header and footer labels filled in
    /// (VariableFieldsHelper) and printed in their fonts and colours. A page setup's labels take
    /// the fonts and colours its page titles keep for them.
    /// </summary>
    public class PrintToPdfFileService : IPrintToFileService
    {
        /// <summary>
        /// One instance of each helper serves the whole job; PrintItem picks one per item by
        /// IsStochastic.
        /// </summary>
        private readonly IPrintToFileHelper _deterministicHelper = new PrintDeterministicToFileHelper();
        private readonly IPrintToFileHelper _stochasticHelper = new PrintStochasticToFileHelper();
        private readonly IControlToImageConverter _imageConverter = new GridToImageConverter();

        private PrintingToFileViewModel _viewModel;
        private PrintJobOptions _jobOptions;
        private PdfPageComposer _composer;
        private Segment _segment;
        /// <summary>
        /// The current options, header, footer and title labels are not reset by CleanUpJob. A
        /// segment therefore starts from what its setup item sets and otherwise keeps the previous
        /// segment's last directives.
        /// </summary>
        private PrintingPrintOptionsItem _currentOptions = new PrintingPrintOptionsItem();
        private PageLabel[] _currentHeader;
        private PageLabel[] _currentFooter;
        private PageLabel[] _currentTitle;
        /// <summary>
        /// The first item placed on the open page is the one whose fields (table id, print levels)
        /// fill that page's header and footer.
        /// </summary>
        private IPrintingItemViewModel _firstItemOnPage;
        /// <summary>
        /// The title of the last item placed; it fills the TableName field of the header and footer
        /// when the page closes.
        /// </summary>
        private string _lastTitle = string.Empty;
        private bool _cancelled;

        /// <summary>
        /// The dispatcher of the window that started the job; the print levels are numbered on it.
        /// </summary>
        public Dispatcher UiDispatcher { get; set; }

        /// <summary>The files written by the last job.</summary>
        public List<string> WrittenFiles { get; } = new List<string>();

        /// <summary>
        /// A new item built from the current options, so the caller gets its own instance rather
        /// than the one the walk uses.
        /// </summary>
        public PrintingPrintOptionsItem CurrentOptions => new PrintingPrintOptionsItem(_currentOptions);

        /// <summary>
        /// Must run before StartPrintJob; the job options are read here once, not on each segment.
        /// </summary>
        public void SetupPrintJob(PrintingToFileViewModel viewModel)
        {
            _viewModel = viewModel;
            _jobOptions = viewModel.ProjectController.ProjectVM.PrintJobOptions;
        }

        public async Task StartPrintJob()
        {
            _cancelled = false;
            WrittenFiles.Clear();

            // The print levels of each item (PrintLevel1..5), which the page labels show.
            var levels = new PrintLevelService { UIDispatcher = UiDispatcher ?? Dispatcher.CurrentDispatcher };
            // The levels are computed for the whole list before any file is written, so the
            // PrintLevel fields are ready when labels are filled.
            levels.SetupPrintLevelJob(_viewModel);
            await levels.StartPrintLevelJob();

            // A null segment list writes nothing.
            foreach (var segment in _viewModel.Segments ?? new List<Segment>())
            {
                if (_cancelled)
                    break;

                var path = GetFilePath(segment);
                // If AskBeforeDeletingFile is on and the answer is not Yes, the segment is
                // skipped. Otherwise the old file is deleted without asking.
                if (File.Exists(path))
                {
                    if (_jobOptions.AskBeforeDeletingFile &&
                        MessageBox.Show("The file " + path + " already exists. Do you want to replace it?", "Arius",
                            MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        continue;
                    }
                    File.Delete(path);
                }

                _segment = segment;
                // A new composer per segment restarts page numbering at 1 and starts from its
                // defaults (Letter, half-inch margins, one object per page) until a setup or
                // directive changes them.
                _composer = new PdfPageComposer();
                await ProcessPrintItems();
                // A job cancelled inside a segment saves nothing for that segment.
                if (_cancelled)
                    break;

                // A segment that produced no page writes no file and is not listed in
                // WrittenFiles.
                if (_composer.PageCount > 0)
                {
                    _composer.Save(path);
                    WrittenFiles.Add(path);
                    if (_jobOptions.AutomaticallyOpenFile)
                        Process.Start(path);
                }
                CleanUpJob();
            }
        }

        public async Task ProcessPrintItems()
        {
            // The composite setup is applied before the walk, so it already shapes the first page.
            var setup = _viewModel.GetPrintingPageSetupCompositeItem();
            if (setup != null)
                ApplyPageSetup(setup);

            foreach (var itemViewModel in _viewModel.GetSegmentLevelItems())
            {
                if (_cancelled)
                    return;

                // Items that are not printable are treated as directives.
                if (itemViewModel.IsPrintable())
                    await PrintItem(itemViewModel);
                else
                    ApplyDirective(itemViewModel.PrintingItem);
            }
            // Flushes the last, possibly partly filled, page.
            ClosePage();
        }

        public void CancelPrintJob()
        {
            // A pass already running finishes; the flag stops the walk at its next check.
            _cancelled = true;
        }

        public void CleanUpJob()
        {
            _composer = null;
            _segment = null;
            _firstItemOnPage = null;
        }

        /// <summary>
        /// Joins the non-blank project and segment names with "_" and replaces invalid file-name
        /// characters by "_". For example, project "Auto" and segment "A:B" give "Auto_A_B.pdf"; if
        /// both are blank the name is "Print.pdf". A null Folder leaves a bare file name.
        /// </summary>
        private string GetFilePath(Segment segment)
        {
            var project = _viewModel.ProjectController.ProjectVM;
            var projectName = project.Settings?.ProjectName;
            // Without a project name, the saved project file's name without extension is used.
            if (string.IsNullOrWhiteSpace(projectName))
                projectName = Path.GetFileNameWithoutExtension(project.ProjectSaveFilePath ?? string.Empty);
            var name = string.Join("_", new[] { projectName, segment.Name }.Where(s => !string.IsNullOrWhiteSpace(s)));
            foreach (var c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return Path.Combine(_jobOptions.Folder ?? string.Empty, (name.Length == 0 ? "Print" : name) + ".pdf");
        }

        private async Task PrintItem(IPrintingItemViewModel itemViewModel)
        {
            var item = itemViewModel.PrintingItem as PrintingPageItem;
            var helper = itemViewModel.IsStochastic() ? _stochasticHelper : _deterministicHelper;
            bool completed = false;
            // A helper may need several passes for one item; each pass yields at most one control
            // and says whether the item is complete. A null result counts as complete, and a null
            // control only skips that pass.
            for (int pass = 0; !completed && !_cancelled; pass++)
            {
                var result = await helper.GetPrintableControl(_segment, item, this, pass);
                completed = result?.Item2 ?? true;
                var control = result?.Item1;
                if (control == null)
                    continue;

                // The wrapped control is used only to get the title; the image is rendered from
                // the unwrapped control.
                ContentControl wrapped = helper.WrapPrintableControl(control);
                var title = helper.GetTitle(_segment, item, wrapped);
                // The room inside the current margins, in inches, is passed so the converter can
                // cap the image to the page.
                var contentSize = new Size(_composer.ContentWidthInInches, _composer.ContentHeightInInches);
                // Custom quality uses the job's own dpi; any other quality maps to its preset dpi.
                var dpi = _jobOptions.ImageQuality == ImageQuality.Custom ? _jobOptions.ImageDpi : ImageQualityHelper.GetImageDpi(_jobOptions.ImageQuality);
                using (var image = _imageConverter.Convert(control, _jobOptions.ImageQuality, dpi, contentSize))
                {
                    if (_composer.PendingObjectCount == 0)
                        _firstItemOnPage = itemViewModel;
                    _lastTitle = title ?? string.Empty;
                    // A null _currentTitle gives three null labels, so no title is drawn above the
                    // image.
                    var titles = FillLabels(GetFields(itemViewModel, _lastTitle), _currentTitle);
                    // A full page is closed at once, so NextPageNumber already counts it when the
                    // next item's fields are taken.
                    if (_composer.AddObject(image, titles[0], titles[1], titles[2]))
                        ClosePage();
                }
                (control as IDisposePrint)?.Dispose();
            }
        }

        private void ClosePage()
        {
            if (_composer == null || _composer.PendingObjectCount == 0)
                return;
            // The Page field reads NextPageNumber before the composer increments it, so it shows
            // the number of the page being closed.
            var fields = GetFields(_firstItemOnPage, _lastTitle);
            _composer.ClosePage(FillLabels(fields, _currentHeader), FillLabels(fields, _currentFooter));
            _firstItemOnPage = null;
        }

        /// <summary>
        /// Copies of the (left, center, right) labels, in their fonts and colours, with the fields
        /// filled in; no labels give three nulls.
        /// </summary>
        public static PageLabel[] FillLabels(Dictionary<string, string> fields, IList<PageLabel> labels)
        {
            // Copies are filled so that the stored labels keep their field placeholders for later
            // pages. A null list gives three nulls, and a null entry stays null.
            return (labels ?? new PageLabel[3]).Select(l => l == null ? null
                : new PageLabel(l) { Label = VariableFieldsHelper.ConvertLabel(fields, l.Label) }).ToArray();
        }

        /// <summary>
        /// The values of the label fields for the given item (the first on the page being closed,
        /// or the one being titled) and table name.
        /// </summary>
        private Dictionary<string, string> GetFields(IPrintingItemViewModel item, string tableName)
        {
            var project = _viewModel.ProjectController.ProjectVM;
            var settings = project.Settings;
            var filePath = project.ProjectSaveFilePath ?? string.Empty;
            // An unsaved or missing project file leaves the file date and time fields empty.
            var fileTime = File.Exists(filePath) ? File.GetLastWriteTime(filePath) : (DateTime?)null;
            // The time is read once so the print date and print time agree.
            var now = DateTime.Now;
            return new Dictionary<string, string>
            {
                { VariableFieldsHelper.ValuationDate, settings == null ? string.Empty : settings.ValuationDate.ToShortDateString() },
                { VariableFieldsHelper.ProjectTitle, settings?.ProjectName ?? string.Empty },
                { VariableFieldsHelper.CompanyBusinessUnit, settings?.CompanyName ?? string.Empty },
                { VariableFieldsHelper.Author, Environment.UserName },
                { VariableFieldsHelper.Description, settings?.Description ?? string.Empty },
                { VariableFieldsHelper.Notes, string.Empty },
                { VariableFieldsHelper.SegmentAbbreviation, _segment?.Name ?? string.Empty },
                { VariableFieldsHelper.SegmentDescription, _segment?.Description ?? string.Empty },
                { VariableFieldsHelper.PrintDate, now.ToShortDateString() },
                { VariableFieldsHelper.PrintTime, now.ToShortTimeString() },
                { VariableFieldsHelper.FileName, Path.GetFileName(filePath) },
                { VariableFieldsHelper.FilePath, Path.GetDirectoryName(filePath) ?? string.Empty },
                { VariableFieldsHelper.FileDate, fileTime?.ToShortDateString() ?? string.Empty },
                { VariableFieldsHelper.FileTime, fileTime?.ToShortTimeString() ?? string.Empty },
                { VariableFieldsHelper.TableName, tableName },
                { VariableFieldsHelper.TableId, item?.ShortId ?? string.Empty },
                { VariableFieldsHelper.Page, _composer.NextPageNumber.ToString() },
                { VariableFieldsHelper.PrintLevel1, item?.PrintLevel1 ?? string.Empty },
                { VariableFieldsHelper.PrintLevel2, item?.PrintLevel2 ?? string.Empty },
                { VariableFieldsHelper.PrintLevel3, item?.PrintLevel3 ?? string.Empty },
                { VariableFieldsHelper.PrintLevel4, item?.PrintLevel4 ?? string.Empty },
                { VariableFieldsHelper.PrintLevel5, item?.PrintLevel5 ?? string.Empty },
                { VariableFieldsHelper.TableFootnote, string.Empty },
                { VariableFieldsHelper.TableCellNotes, string.Empty },
            };
        }

        /// <summary>
        /// Each part is applied only when present; a missing page setup keeps the composer's size,
        /// orientation, margins and scaling.
        /// </summary>
        private void ApplyPageSetup(PrintingPageSetupCompositeItem setup)
        {
            var pageSetup = setup.PageSetupItem;
            if (pageSetup != null)
            {
                _composer.PageSize = pageSetup.Size;
                _composer.Landscape = pageSetup.Orientation == PageOrientation.Landscape;
                SetMargin(pageSetup.Margin);
                SetScaling(pageSetup.Scaling, pageSetup.NumberOfObjectsPerPage, pageSetup.ManuallyScalePercent);
            }
            if (setup.PrintOptionsItem != null)
                _currentOptions = setup.PrintOptionsItem;
            if (setup.PageTitlesItem != null)
                ApplyTitles(setup.PageTitlesItem);
        }

        /// <summary>
        /// The page titles keep the fonts and colours of their labels themselves (Page Setup edits
        /// those), so the labels are taken with them.
        /// </summary>
        private void ApplyTitles(PrintingPageTitlesItem t)
        {
            // Each label is copied with the font and colour the titles item keeps for its slot.
            _currentHeader = new[]
            {
                Styled(t.PageHeader.LeftPageHeader, t.LeftPageHeaderFont, t.LeftPageHeaderColor),
                Styled(t.PageHeader.CenterPageHeader, t.CenterPageHeaderFont, t.CenterPageHeaderColor),
                Styled(t.PageHeader.RightPageHeader, t.RightPageHeaderFont, t.RightPageHeaderColor)
            };
            _currentTitle = new[]
            {
                Styled(t.TableTitle.LeftTableTitle, t.LeftTableTitleFont, t.LeftTableTitleColor),
                Styled(t.TableTitle.CenterTableTitle, t.CenterTableTitleFont, t.CenterTableTitleColor),
                Styled(t.TableTitle.RightTableTitle, t.RightTableTitleFont, t.RightTableTitleColor)
            };
            _currentFooter = new[]
            {
                Styled(t.PageFooter.LeftPageFooter, t.LeftPageFooterFont, t.LeftPageFooterColor),
                Styled(t.PageFooter.CenterPageFooter, t.CenterPageFooterFont, t.CenterPageFooterColor),
                Styled(t.PageFooter.RightPageFooter, t.RightPageFooterFont, t.RightPageFooterColor)
            };
        }

        private static PageLabel Styled(PageLabel label, System.Drawing.Font font, System.Drawing.Color color)
        {
            return new PageLabel(label) { Font = font, Color = color };
        }

        /// <summary>
        /// A directive closes the page in progress (as PrintLevelService counts pages) and sets
        /// what it names for the items after it.
        /// </summary>
        private void ApplyDirective(PrintingItem directive)
        {
            // The composer reads page size, orientation, margins and scaling only when it closes a
            // page. Closing first keeps the objects already queued on the settings they were
            // placed under. A directive of a type not listed here only closes the page.
            ClosePage();
            switch (directive)
            {
                case PrintingPageSetupCompositeItem setup:
                    ApplyPageSetup(setup);
                    break;
                case PrintingPrintOptionsItem options:
                    _currentOptions = options;
                    break;
                case PrintingPageScalingItem scaling:
                    SetScaling(scaling.Scaling, scaling.NumberOfObjectsPerPage, scaling.ManuallyScalePercent);
                    break;
                case PrintingPageOrientationItem orientation:
                    _composer.Landscape = orientation.IsLandscape();
                    break;
                case PrintingPageSizeItem size:
                    _composer.PageSize = size.Size;
                    break;
                case PrintingPageMarginItem margin:
                    SetMargin(margin.Margin);
                    break;
                case PrintingPageHeaderItem header:
                    // These single directives take the labels with whatever font and colour they
                    // already carry, unlike a titles item.
                    _currentHeader = new[] { header.LeftPageHeader, header.CenterPageHeader, header.RightPageHeader };
                    break;
                case PrintingTableTitleItem title:
                    _currentTitle = new[] { title.LeftTableTitle, title.CenterTableTitle, title.RightTableTitle };
                    break;
                case PrintingPageFooterItem footer:
                    _currentFooter = new[] { footer.LeftPageFooter, footer.CenterPageFooter, footer.RightPageFooter };
                    break;
                case PrintingPageTitlesItem titles:
                    ApplyTitles(titles);
                    break;
                case PrintingNextPageNumberItem nextPage:
                    // The number applies to the page after the one just closed.
                    _composer.NextPageNumber = nextPage.NextPageNumber;
                    break;
            }
        }

        private void SetMargin(Margin margin)
        {
            // A null margin keeps the previous margins.
            if (margin == null)
                return;
            _composer.LeftMargin = margin.Left;
            _composer.TopMargin = margin.Top;
            _composer.RightMargin = margin.Right;
            _composer.BottomMargin = margin.Bottom;
        }

        /// <summary>
        /// Any scaling other than a fixed number of objects puts one object on each page (as
        /// PrintLevelService counts pages) and sizes it as the composer's Scaling says.
        /// </summary>
        private void SetScaling(PageScaling scaling, int numberOfObjectsPerPage, int manuallyScalePercent)
        {
            // Only NumberOfObjectsPerPage keeps a count, raised to at least 1: for example 0 gives
            // 1 and 4 gives 4. Any other scaling gives 1 object per page.
            _composer.ObjectsPerPage = scaling == PageScaling.NumberOfObjectsPerPage ? Math.Max(1, numberOfObjectsPerPage) : 1;
            _composer.Scaling = scaling;
            _composer.ManuallyScalePercent = manuallyScalePercent;
        }
    }
}
