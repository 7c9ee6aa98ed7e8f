/*
 * Assigns hierarchical print-level labels to printable items while counting them into pages,
 * without rendering anything itself. ProcessPrintItems walks the view model's segment-level items
 * in order. Each printable item is counted one or more times, and each copy is labeled from up to
 * five level counters and added to the current page. Non-printable items act as directives: they
 * close the open page, then change objects per page, print options or level definitions, or set or
 * advance a level counter. Closing a page advances the deepest level, and changing any level
 * restarts all deeper ones at their start values. SetupPrintLevelJob must be called and
 * UIDispatcher set before StartPrintLevelJob.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.ViewModel.Printing;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    public sealed class PrintLevelService :
        IPrintLevelService
    {
        #region Fields

        /// <summary>
        /// Set by SetupPrintLevelJob; every processing step reads options and items from it, so
        /// setup must come before StartPrintLevelJob.
        /// </summary>
        private PrintingToFileViewModel _viewModel;

        private List<IPrintingItemViewModel> _printingItemViewModelList;
        /// <summary>
        /// Number of objects allowed on one page before the page closes; scaling directives replace
        /// it.
        /// </summary>
        private int _currentNumberOfObjectsPerPage;
        /// <summary>
        /// Definitions of the active levels. Its Count is the number of levels in use, up to the
        /// five the counters cover, and entry i-1 describes level i.
        /// </summary>
        private List<PrintingLevel> _currentPrintingLevels;
        /// <summary>
        /// Counter for level 1. Levels 2 to 5 follow the same pattern, and each counter only means
        /// something while its level has a definition.
        /// </summary>
        private int _currentPrintingLevel1;
        private int _currentPrintingLevel2;
        private int _currentPrintingLevel3;
        private int _currentPrintingLevel4;
        private int _currentPrintingLevel5;
        /// <summary>
        /// One entry is added per object placed, so Count is the number of objects on the page
        /// being filled.
        /// </summary>
        private List<int> _currentImagesPerPageList;
        private bool _currentPresentArrayInIncrementalAndCumulativeFormats;
        /// <summary>
        /// How many times a summary report is counted: 2 under ExceptForGainsByOriginPeriodSummary,
        /// otherwise 1.
        /// </summary>
        private int _summaryReportCount;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Must be assigned before processing, because every label write goes through it.
        /// </summary>
        public Dispatcher UIDispatcher { get; set; }

        #endregion // Properties

        #region Construction

        public PrintLevelService()
        {
        }

        #endregion // Construction

        #region Public 

        /// <summary>
        /// Both properties forward to the ObjectManager singleton.
        /// </summary>
        public ProjectSettings
            ProjectSettings
        {
            get { return ObjectManager.Instance.ProjectSettings; }
        }

        public ProjectViewModel
            ProjectViewModel
        {
            get { return ObjectManager.Instance.ProjectModel; }
        }

        public void
            SetupPrintLevelJob(
                PrintingToFileViewModel viewModel)
        {
            _viewModel = viewModel;
            // Keeps a list copy of the view model's printing items.
            _printingItemViewModelList = _viewModel.PrintingItems.ToList();
        }

        public Task
            StartPrintLevelJob()
        {
            // Runs the whole job synchronously on the calling thread, then returns an already
            // completed task.
            ProcessPrintItems();
            return Task.FromResult(0);
        }

        #endregion // Public

        #region Private

        #region Printing Level

        private bool
            HasPrintingLevel(int level)
        {
            // True for levels up to Count of the active definitions.
            return level <= _currentPrintingLevels.Count;
        }

        private static void
            UpdateCurrentPrintingLevel(
                ref int currentPrintingLevel,
                int value)
        {
            // Zero means advance by one, with the counter wrapping from 270 back to 1. A value
            // above 270 also becomes 1, and any other value is taken as is. Example:
            // NextPrintingLevelValue on a counter at 270 passes 271, which sets it to 1.
            if (value == 0)
            {
                if (currentPrintingLevel == 270)
                {
                    currentPrintingLevel = 1;
                }
                else
                {
                    currentPrintingLevel++;
                }
            }
            else if (value > 270)
            {
                currentPrintingLevel = 1;
            }
            else
            {
                currentPrintingLevel = value;
            }
        }

        private int
            GetLowestPrintingLevel()
        {
            // The deepest active level is the one numbered Count.
            return _currentPrintingLevels.Count;
        }

        private void
            UpdateLowestPrintingLevelValue(
                int value = 0)
        {
            // Advances the deepest active level's counter; with no levels or more than five,
            // nothing changes.
            switch (_currentPrintingLevels.Count)
            {
                case 1:
                    UpdateCurrentPrintingLevel(
                        ref _currentPrintingLevel1,
                        value);
                    break;
                case 2:
                    UpdateCurrentPrintingLevel(
                        ref _currentPrintingLevel2,
                        value);
                    break;
                case 3:
                    UpdateCurrentPrintingLevel(
                        ref _currentPrintingLevel3,
                        value);
                    break;
                case 4:
                    UpdateCurrentPrintingLevel(
                        ref _currentPrintingLevel4,
                        value);
                    break;
                case 5:
                    UpdateCurrentPrintingLevel(
                        ref _currentPrintingLevel5,
                        value);
                    break;
            }
        }

        private void
            SetPrintingLevelValue(
                int printLevel,
                int value)
        {
            if(printLevel == 1)
            {
                _currentPrintingLevel1 = value;
            }  else if(printLevel == 2)
            {
                _currentPrintingLevel2 = value;
            } else if(printLevel == 3)
            {
                _currentPrintingLevel3 = value;
            } else if(printLevel == 4)
            {
                _currentPrintingLevel4 = value;
            } else if(printLevel == 5)
            {
                _currentPrintingLevel5 = value;
            }

            // Changing a level restarts every deeper level at its StartsAt value, like the digits
            // of an outline number.
            if(printLevel < 5)
            {
                ResetPrintLevels(printLevel + 1);
            }
        }

        private void
            NextPrintingLevelValue(
                int printLevel)
        {
            // Levels beyond the active definitions are ignored.
            if(!HasPrintingLevel(printLevel))
            {
                return;
            }
            if (printLevel == 1)
            {
                UpdateCurrentPrintingLevel(
                    ref _currentPrintingLevel1,
                    _currentPrintingLevel1 + 1);
            }
            else if (printLevel == 2)
            {
                UpdateCurrentPrintingLevel(
                    ref _currentPrintingLevel2,
                    _currentPrintingLevel2 + 1);
            }
            else if (printLevel == 3)
            {
                UpdateCurrentPrintingLevel(
                    ref _currentPrintingLevel3,
                    _currentPrintingLevel3 + 1);
            }
            else if (printLevel == 4)
            {
                UpdateCurrentPrintingLevel(
                    ref _currentPrintingLevel4,
                    _currentPrintingLevel4 + 1);
            }
            else if (printLevel == 5)
            {
                UpdateCurrentPrintingLevel(
                    ref _currentPrintingLevel5,
                    _currentPrintingLevel5 + 1);
            }

            if (printLevel < 5)
            {
                ResetPrintLevels(printLevel + 1);
            }
        }

        private void
            ResetPrintLevels(
                int firstPrintLevelToBeReset)
        {
            // Each step calls SetPrintingLevelValue, which resets the deeper levels again. Each
            // nested call starts one level lower and the loop stops past Count, so the recursion
            // ends with every level from firstPrintLevelToBeReset to Count at its StartsAt.
            for (int printLevel = firstPrintLevelToBeReset;
                printLevel <= _currentPrintingLevels.Count;
                printLevel++)
            {
                if(!HasPrintingLevel(printLevel))
                {
                    break;
                }
                PrintingLevel printingLevel =
                    _currentPrintingLevels[printLevel - 1];
                SetPrintingLevelValue(
                    printLevel,
                    printingLevel.StartsAt);
            }
        }

        private void
            InitializePrintingLevels()
        {
            // Only levels with a definition are set; counters for the other levels keep their
            // previous values.
            if(HasPrintingLevel(1))
            {
                _currentPrintingLevel1 =
                    _currentPrintingLevels[0].StartsAt;
            }
            if(HasPrintingLevel(2))
            {
                _currentPrintingLevel2 =
                    _currentPrintingLevels[1].StartsAt;
            }
            if(HasPrintingLevel(3))
            {
                _currentPrintingLevel3 =
                    _currentPrintingLevels[2].StartsAt;
            }
            if(HasPrintingLevel(4))
            {
                _currentPrintingLevel4 =
                    _currentPrintingLevels[3].StartsAt;
            }
            if(HasPrintingLevel(5))
            {
                _currentPrintingLevel5 =
                    _currentPrintingLevels[4].StartsAt;
            }
        }

        #endregion // Printing Level

        #region Print Job

        private void
            InitializePrintSegmentProcess()
        {
            _currentImagesPerPageList = new List<int>();
            // The job starts from the default page setup; directive items met later replace these
            // values.
            _currentNumberOfObjectsPerPage =
                _viewModel.DefaultPrintingPageSetupItem.NumberOfObjectsPerPage;

            _currentPrintingLevels =
                _viewModel.DefaultPrintingPageSetupItem.PrintingLevels;
            InitializePrintingLevels();
            // Summary reports are counted once until an options directive says otherwise.
            _summaryReportCount = 1;
        }

        private void
            AddObjectToPage()
        {
            // The tally list only counts, and the page closes when its size reaches objects per
            // page. With objects per page below 1 the sizes never match, so pages close only at a
            // directive item or at the end.
            _currentImagesPerPageList.Add(1);
            if (_currentImagesPerPageList.Count() ==
                _currentNumberOfObjectsPerPage)
            {
                CreatePdfPage();
            }
        }

        private void
            CreatePdfPage()
        {
            // Closing a page empties the tally and advances the deepest level, so the next page's
            // objects get the next label.
            _currentImagesPerPageList.Clear();
            UpdateLowestPrintingLevelValue();
        }

        public void ProcessPrintItems()
        {
            InitializePrintSegmentProcess();
            foreach (var itemViewModel in _viewModel.GetSegmentLevelItems())
            {
                PrintSingleItem(itemViewModel);
            }
            // A partly filled last page is closed too, which also advances the deepest level.
            if (_currentImagesPerPageList.Any())
            {
                CreatePdfPage();
            }
        }

        private void
            UpdatePrintLevelValues(
                IPrintingItemViewModel viewModel)
        {
            // Each of the five labels is set to its level definition's Display text for the
            // current counter, or to an empty string when that level is not active, so no label
            // remains for missing levels. Each assignment is a separate synchronous dispatcher
            // call.
            if (HasPrintingLevel(1))
            {
                InvokeUi(
                    () =>
                        viewModel.PrintLevel1 =
                            _currentPrintingLevels[0].Display(
                                _currentPrintingLevel1));
            }
            else
            {
                InvokeUi(
                    () =>
                        viewModel.PrintLevel1 =
                            string.Empty);
            }
            if (HasPrintingLevel(2))
            {
                InvokeUi(
                    () =>
                        viewModel.PrintLevel2 =
                            _currentPrintingLevels[1].Display(
                                _currentPrintingLevel2));
            }
            else
            {
                InvokeUi(
                    () =>
                        viewModel.PrintLevel2 =
                            string.Empty);
            }
            if (HasPrintingLevel(3))
            {
                InvokeUi(
                    () =>
                        viewModel.PrintLevel3 =
                            _currentPrintingLevels[2].Display(
                                _currentPrintingLevel3));
            }
            else
            {
                InvokeUi(
                    () =>
                        viewModel.PrintLevel3 =
                            string.Empty);
            }
            if (HasPrintingLevel(4))
            {
                InvokeUi(
                    () =>
                        viewModel.PrintLevel4 =
                            _currentPrintingLevels[3].Display(
                                _currentPrintingLevel4));
            }
            else
            {
                InvokeUi(
                    () =>
                        viewModel.PrintLevel4 =
                            string.Empty);
            }
            if (HasPrintingLevel(5))
            {
                InvokeUi(
                    () =>
                        viewModel.PrintLevel5 =
                            _currentPrintingLevels[4].Display(
                                _currentPrintingLevel5));
            }
            else
            {
                InvokeUi(
                    () =>
                        viewModel.PrintLevel5 =
                            string.Empty);
            }
        }

        private int
            GetPrintCount(
                IPrintingItemViewModel
                    itemViewModel)
        {
            int printCount = 0;

            // Non-printable items count 0. Printable items count 1, unless they are
            // page-deterministic items, which are looked up in the catalog.
            if (itemViewModel.IsPrintable())
            {
                printCount = 1;
                var pageDeterministicItem =
                    itemViewModel.PrintingItem as
                        PrintingPageDeterministicItem;
                if (pageDeterministicItem != null)
                {
                    IObjectDefinitionManager
                        objectDefinitionManager =
                            _viewModel.ProjectController.ProjectVM.
                                ObjectDefinitionManager;
                    CatalogItem item =
                        objectDefinitionManager.GetCatalogEntry(
                            pageDeterministicItem.RPID,
                            DataObjectType.Unknown);
                    // An item with no catalog entry takes no page slot at all.
                    if (item == null)
                    {
                        return 0;
                    }

                    if (pageDeterministicItem.IsGraph())
                    {
                        return 1;
                    }


                    switch (item.DataObjectType)
                    {
                        // A triangle array counts twice when both incremental and cumulative
                        // formats are presented, unless it is an effective interest ratio table.
                        // Otherwise break leads to the count of 1.
                        case DataObjectType.
                            ReserveAnalysis_ArrayOfTriangle:
                            if (!pageDeterministicItem.
                                IsEffectiveInterestRatioTable() &&
                                _currentPresentArrayInIncrementalAndCumulativeFormats)
                            {
                                return 2;
                            }
                            break;
                        case DataObjectType.SummaryReport:
                            // Summary reports count as many times as the current summary option
                            // requests; other items of this type count once.
                            return objectDefinitionManager.
                                IsSummaryReport(item)
                                ? _summaryReportCount
                                : 1;
                        default:
                            return 1;
                    }
                }
            }
            return printCount;
        }

        private void
            PrintSingleItem(
                IPrintingItemViewModel itemViewModel)
        {
            if (itemViewModel.IsPrintable())
            {
                // Each copy receives the labels current at that moment, so a page filled by one
                // copy gives the next copy the next label. Example: with 2 objects per page, one
                // already placed, and an array counted twice, the first copy closes the page and
                // advances the deepest level before the second copy is labeled.
                for (int i = GetPrintCount(itemViewModel);
                    i > 0; i--)
                {
                    UpdatePrintLevelValues(itemViewModel);
                    AddObjectToPage();
                }
            }
            else
            {
                // Every non-printable item first closes a partly filled page, so objects after a
                // directive start on a fresh page.
                if (_currentImagesPerPageList.Any())
                {
                    CreatePdfPage();
                }
                if (itemViewModel.PrintingItem is
                    PrintingPageSetupCompositeItem)
                {
                    PrintingPageSetupCompositeItem item =
                        (PrintingPageSetupCompositeItem)itemViewModel.
                            PrintingItem;
                    // Only NumberOfObjectsPerPage scaling uses the configured count; any other
                    // scaling puts one object on each page.
                    if (item.PageSetupItem.Scaling ==
                        PageScaling.NumberOfObjectsPerPage)
                    {
                        _currentNumberOfObjectsPerPage =
                            item.PageSetupItem.NumberOfObjectsPerPage;
                    }
                    else
                    {
                        _currentNumberOfObjectsPerPage = 1;
                    }
                    _currentPrintingLevels =
                        item.PageSetupItem.PrintingLevels;
                    _currentPresentArrayInIncrementalAndCumulativeFormats =
                        item.PrintOptionsItem.
                            PresentArrayInIncrementalAndCumulativeFormats;
                    _summaryReportCount =
                        item.PrintOptionsItem.SummaryReportOption ==
                        SummaryReportPrintOptions.
                            ExceptForGainsByOriginPeriodSummary
                            ? 2
                            : 1;                   
                    // The new level definitions restart at their StartsAt values.
                    InitializePrintingLevels();
                }
                else if (itemViewModel.PrintingItem is
                    PrintingPrintOptionsItem)
                {
                    PrintingPrintOptionsItem item =
                        (PrintingPrintOptionsItem)
                        itemViewModel.PrintingItem;
                    _currentPresentArrayInIncrementalAndCumulativeFormats =
                        item.PresentArrayInIncrementalAndCumulativeFormats;
                    _summaryReportCount =
                        item.SummaryReportOption ==
                        SummaryReportPrintOptions.
                            ExceptForGainsByOriginPeriodSummary
                            ? 2
                            : 1;
                }
                else if (itemViewModel.PrintingItem is
                    PrintingPageScalingItem)
                {
                    PrintingPageScalingItem item =
                        (PrintingPageScalingItem)
                        itemViewModel.PrintingItem;
                    if (item.Scaling ==
                        PageScaling.NumberOfObjectsPerPage)
                    {
                        _currentNumberOfObjectsPerPage =
                            item.NumberOfObjectsPerPage;
                    }
                    else
                    {
                        _currentNumberOfObjectsPerPage = 1;
                    }
                }
                else if (itemViewModel.PrintingItem is
                    PrintingNextPrintLevelItem)
                {
                    PrintingNextPrintLevelItem item =
                        (PrintingNextPrintLevelItem)
                        itemViewModel.PrintingItem;
                    // Strictly less than the deepest level, so requests for the deepest level or
                    // beyond are ignored; the deepest counter advances only when a page closes.
                    if (item.PrintLevel < GetLowestPrintingLevel())
                    {
                        NextPrintingLevelValue(item.PrintLevel);
                    }
                }
                else if (itemViewModel.PrintingItem is
                    PrintingSetPrintLevelValueItem)
                {
                    PrintingSetPrintLevelValueItem item =
                        (PrintingSetPrintLevelValueItem)
                        itemViewModel.PrintingItem;
                    // Unlike advancing, setting is allowed for the deepest level too, and deeper
                    // levels are then reset.
                    if (item.PrintLevel <= GetLowestPrintingLevel())
                    {
                        SetPrintingLevelValue(
                            item.PrintLevel,
                            item.Value);
                    }
                }
                else if (itemViewModel.PrintingItem is
                    PrintingPagePrintLevelItem)
                {
                    PrintingPagePrintLevelItem item =
                        (PrintingPagePrintLevelItem)
                        itemViewModel.PrintingItem;
                    _currentPrintingLevels =
                        item.PrintingLevels;
                    // Replacing the definitions restarts each defined level at its StartsAt value.
                    InitializePrintingLevels();
                }
            }
        }

        private void
            InvokeUi(
                Action action)
        {
            // Dispatcher.Invoke blocks until the action has run on the UI thread, so the labels
            // are in place before the object is counted.
            UIDispatcher.Invoke(action);
        }

        #endregion // Print Job

        #endregion // Private
    }
}
