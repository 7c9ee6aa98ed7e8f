/*
 * Builds the WPF controls that print one deterministic page item to a file, and wraps them so they
 * are measured and laid out before rendering. GetPrintableControl sends graph items to the graph
 * factory path first; other items go through a catalog lookup and to a builder for input, scalar,
 * method, report or exhibit tables. Each builder reads the print options from the service, falling
 * back to a default options object when the service is null, and awaits the control's AutoSizing
 * before returning it. The boolean returned with the control supports multi-pass printing: false
 * asks the caller to call again with the next pass number for the same item.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.CompositeManager;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Views.Printing.Views.Deterministic.Tables;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.Common;
using CommonServiceLocator;

using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    /// <summary>
    /// Stateless apart from two read-only layout constants, so one instance can serve any number of
    /// items and passes.
    /// </summary>
    public class PrintDeterministicToFileHelper : IPrintToFileHelper
    {
        /// <summary>
        /// Method to get a printable user control and perform any changes to the control before printing.
        /// </summary>
        /// <param name="segment">Segment that will be printed.</param>
        /// <param name="item">Page item template to make the control related to the printable item.</param>
        /// <param name="printingToFileService">Printing-to-file service that gets the control. </param>
        /// <param name="passNum">Current print pass number</param>
        /// <returns>A printable control and if should continue to the next pass.</returns>
        public async Task<Tuple<UserControl, bool>> GetPrintableControl(Segment segment, PrintingPageItem item, IPrintToFileService printingToFileService, int passNum)
        {
            // Stays null on every early exit, so callers get a null control together with true,
            // meaning nothing to print and no further pass.
            UserControl resultControl = null;
            
            // Items that are not deterministic are not handled here and end at once.
            if (!(item is PrintingPageDeterministicItem deterministicItem))
            {
                return Tuple.Create(resultControl, true);
            }

            // The "as" cast gives null for non-graph items, and GetPrintableGraphControl returns
            // null for those, so execution falls through to the table path below.
            resultControl = GetPrintableGraphControl(segment, deterministicItem as PrintingPageDeterministicGraphItem, printingToFileService);

            if (resultControl != null)
            {
                return Tuple.Create(resultControl, true);
            }

            // The lookup uses DataObjectType.Undefined; the type to build is chosen from the item
            // below.
            CatalogItem catalogItem = segment.LookupTable(deterministicItem.RPID, DataObjectType.Undefined);

            if (catalogItem == null)
            {
                return Tuple.Create(resultControl, true);
            }

            // A table is built only when the item's declared type matches the catalog's type for
            // that ID. A mismatch, or a type not listed here such as DataTable, leaves
            // resultControl null and returns (null, true).
            switch (deterministicItem.ItemDataObjectType)
            {
                case DataObjectType.Input:
                    if (catalogItem.DataObjectType == DataObjectType.Input)
                    {
                        // Input and report builders compute their own completion flag because they
                        // may need a second pass.
                        return await GetInputControl(segment, printingToFileService, deterministicItem, passNum);
                    }
                    break;

                case DataObjectType.Scalar:
                    if (catalogItem.DataObjectType == DataObjectType.Scalar)
                    {
                        // Scalars, methods and exhibits always print in a single pass, so true is
                        // attached here.
                        return Tuple.Create(await GetScalarControl(segment, printingToFileService, deterministicItem),
                            true);
                    }
                    
                    break;

                case DataObjectType.Method:
                    if (catalogItem.DataObjectType == DataObjectType.Method)
                    {
                        return Tuple.Create(await GetMethodControl(segment, printingToFileService, deterministicItem),
                            true);
                    }

                    break;

                case DataObjectType.Report:
                    if (catalogItem.DataObjectType == DataObjectType.Report)
                    {
                        return await GetReportControl(segment, printingToFileService, deterministicItem, passNum);
                    }
                    break;

                case DataObjectType.Exhibit:
                    if (catalogItem.DataObjectType == DataObjectType.Exhibit)
                    {
                        return Tuple.Create(await GetExhibitControl(segment, printingToFileService, deterministicItem), true);
                    }

                    break;
            }

            return Tuple.Create(resultControl, true);
        }

        private async Task<UserControl> GetExhibitControl(Segment segment, IPrintToFileService printingToFileService, PrintingPageDeterministicItem deterministicItem)
        {
            ExhibitViewModel vm = new ExhibitViewModel(segment.GetExhibitModel(deterministicItem.RPID))
                                  {
                                      DisplaySettings = segment.Owner.Settings.DisplaySettings
                                  };

            // The options decide heat maps, SDF display and whether default cells get borders.
            PrintingPrintOptionsItem printOptions = 
                printingToFileService != null ? printingToFileService.CurrentOptions : new PrintingPrintOptionsItem();

            vm.ShowHeatMap = printOptions.DisplayHeatMaps;
            vm.DisplayDefaultAndManualSdf = printOptions.DisplayDefaultAndManualSdf;

            PrintingExhibitView control = new PrintingExhibitView(vm, printOptions.DisplayBordersOnDefault);
            
            // Awaiting AutoSizing lets the control size itself before it is handed back for
            // wrapping and rendering.
            await control.AutoSizing;

            return control;
        }

        private async Task<UserControl> GetMethodControl(Segment segment, IPrintToFileService printingToFileService, PrintingPageDeterministicItem deterministicItem)
        {
            MethodViewModel vm = new MethodViewModel(segment.GetMethodModel(deterministicItem.RPID))
                                 {
                                     DisplaySettings = segment.Owner.Settings.DisplaySettings
                                 };

            PrintingPrintOptionsItem printOptions = 
                printingToFileService != null ? printingToFileService.CurrentOptions : new PrintingPrintOptionsItem();

            // Pass 0 is hard-coded, so a method always prints with its first-pass column layout
            // and never asks for a second pass.
            SetColumnOptions(vm, printOptions, 0);
            
            PrintingMethodView control = new PrintingMethodView(vm, printOptions.DisplayMethodDefaultsBorders);

            await control.AutoSizing;
            
            return control;
        }

        private async Task<Tuple<UserControl,bool>> GetReportControl(Segment segment, IPrintToFileService printingToFileService,
            PrintingPageDeterministicItem deterministicItem, int passNum)
        {
            IMethodModel methodModel = segment.GetReportModel(deterministicItem.RPID);

            MethodViewModel vm = new MethodViewModel(methodModel)
                                 {
                                     DisplaySettings = segment.Owner.Settings.DisplaySettings
                                 };

            PrintingPrintOptionsItem printOptions = 
                printingToFileService != null ? printingToFileService.CurrentOptions : new PrintingPrintOptionsItem();

            // On pass 1 the column options switch to weight columns only.
            SetColumnOptions(vm, printOptions, passNum);
            
            // A second pass is needed only for a summary report on its first pass with
            // BothWeightsAndDefaults. Example: pass 0 returns the non-weight columns with false,
            // then pass 1 returns the weight columns with true.
            bool needSecondPass = methodModel.IsSummaryReport &&
                                  passNum == 0 &&
                                  printOptions.SummaryReportOption == SummaryReportPrintOptions.BothWeightsAndDefaults;

            PrintingMethodView control = new PrintingMethodView(vm, printOptions.DisplayMethodDefaultsBorders);

            await control.AutoSizing;

            return Tuple.Create((UserControl) control, !needSecondPass);
        }

        /// <summary>
        /// Sets column visibility on a method view model for the given pass. Pass 0 follows
        /// SummaryReportOption; any later pass shows weight columns alone.
        /// </summary>
        private static void SetColumnOptions(MethodViewModel methodViewModel, PrintingPrintOptionsItem options, int passNum)
        {
            methodViewModel.ShowHiddenColumns = options.DisplayHiddenColumns;

            if (passNum == 0)
            {
                // Weight columns appear on pass 0 only for WeightsAndDefaults or OnlyWeights. With
                // BothWeightsAndDefaults they stay hidden here and are printed on the next pass.
                methodViewModel.ShowWeightColumns = options.SummaryReportOption == 
                        SummaryReportPrintOptions.WeightsAndDefaults || 
                        options.SummaryReportOption == 
                        SummaryReportPrintOptions.OnlyWeights;
                // Non-weight columns are hidden only for OnlyWeights, so BothWeightsAndDefaults
                // shows them on pass 0.
                methodViewModel.ShowNonWeightColumns = options.SummaryReportOption != 
                        SummaryReportPrintOptions.OnlyWeights;
                // Extended selection is set only on pass 0; later passes keep whatever value the
                // view model already holds.
                methodViewModel.ShowExtendedSelection = options.DisplayMethodExtendedSelection;
            }
            else
            {
                // Later passes exist only to print the weight columns, so the other columns are
                // turned off.
                methodViewModel.ShowWeightColumns = true;
                methodViewModel.ShowNonWeightColumns = false;
            }
        }

        /// <summary>
        /// Builds an input array control. Method-like inputs go to a method view; adjustments and
        /// plain inputs go to an input view, which may print twice, once incremental and once
        /// cumulative.
        /// </summary>
        private async Task<Tuple<UserControl, bool>> GetInputControl(Segment segment, IPrintToFileService printingToFileService,
            PrintingPageDeterministicItem deterministicItem, int passNum)
        {
            PrintingPrintOptionsItem printOptions = 
                printingToFileService != null ? printingToFileService.CurrentOptions : new PrintingPrintOptionsItem();

            bool completed = true;
            bool showCumulative = false;

            IInputModel inputModel = segment.GetInputModel(deterministicItem.RPID);

            // Later passes for plain inputs exist only for the combined incremental-and-cumulative
            // option. Without that option there is nothing left to print, so the method returns
            // (null, true).
            if (passNum > 0 && !(inputModel is IMethodModel))
            {
                if (!printOptions.PresentArrayInIncrementalAndCumulativeFormats)
                {
                    return Tuple.Create((UserControl)null, true);
                }

                // The second pass of the combined option prints the cumulative form.
                showCumulative = true;
            }
            else
            {
                // The combined option prints incremental first (showCumulative stays false) and
                // marks the item incomplete so a second pass follows. Example: pass 0 returns
                // incremental with false, pass 1 returns cumulative with true.
                if (printOptions.PresentArrayInIncrementalAndCumulativeFormats)
                {
                    completed = false;
                }
                else if (printOptions.PresentArrayInCumulativeFormat)
                {
                    showCumulative = true;
                }
            }

            // Inputs that are method models print like reports. The completed and showCumulative
            // values worked out above are not used on this path.
            if (inputModel is IMethodModel methodModel)
            {
                // The totals flag is written onto the model before the view model wraps it.
                bool displayTotals = segment.Owner.ObjectDefinitionManager.FdaDisplayTotals(deterministicItem.RPID);

                methodModel.DisplayTotals = displayTotals;

                MethodViewModel vmMethod = new MethodViewModel(methodModel)
                                           {
                                               DisplaySettings = segment.Owner.Settings.DisplaySettings
                                           };

                SetColumnOptions(vmMethod, printOptions, passNum);
                
                // Unlike GetReportControl, this does not check IsSummaryReport;
                // BothWeightsAndDefaults alone requests the weight-column pass.
                bool needSecondPass = passNum == 0 &&
                                      printOptions.SummaryReportOption == SummaryReportPrintOptions.BothWeightsAndDefaults;                 

                PrintingMethodView methodControl = new PrintingMethodView(vmMethod, printOptions.DisplayMethodDefaultsBorders);

                await methodControl.AutoSizing;
                
                return Tuple.Create((UserControl)methodControl, !needSecondPass);
            }

            FrameworkElement extension = null;
            InputViewModel viewModel = null;

            if (inputModel is IAdjustmentModel adjustmentModel)
            {
                AdjustmentViewModel vmAdjustment = new AdjustmentViewModel(adjustmentModel)
                                               {
                                                   DisplaySettings = segment.Owner.Settings.DisplaySettings
                                               };

                viewModel = vmAdjustment;

                // Adjustments get an extra triangle control, attached to the printed view through
                // its Extension property.
                extension = new AdjustmentTriangleControl();
            }
            else
            {
                InputViewModel vm = new InputViewModel(inputModel)
                                    {
                                        DisplaySettings = segment.Owner.Settings.DisplaySettings
                                    };

                viewModel = vm;
            }

            // The calendar view is toggled only when it differs from the requested format and the
            // command allows it, so the toggle always moves toward the option.
            if (viewModel != null && 
                printOptions.PresentArrayInCalendarFormat != viewModel.ShowCalendar && 
                viewModel.ToggleCalendar.CanExecute(null))
            {
                viewModel.ToggleCalendar.Execute(null);
            }

            // If the cumulative view cannot be toggled, there is no second format to print, so the
            // item is treated as complete after this pass. CanExecute is read before the toggle
            // below runs.
            if (!completed)
            {
                completed = !viewModel.ToggleCumulative.CanExecute(null);
            }

            // Toggles to the incremental or cumulative form chosen above. If the command cannot
            // run, the current form is printed as it is.
            if (viewModel != null && 
                viewModel.ShowCumulative != showCumulative && 
                viewModel.ToggleCumulative.CanExecute(null))
            {
                viewModel.ToggleCumulative.Execute(null);
            }

            PrintingInputView control = new PrintingInputView(viewModel) {Extension = extension};

            await control.AutoSizing;

            return Tuple.Create((UserControl)control, completed);
        }

        private async Task<UserControl> GetScalarControl(Segment segment, IPrintToFileService printingToFileService,
            PrintingPageDeterministicItem deterministicItem)
        {
            ScalarViewModel vm = new ScalarViewModel(segment.GetScalarModel(deterministicItem.RPID))
                                 {
                                     DisplaySettings = segment.Owner.Settings.DisplaySettings
                                 };

            PrintingScalarView control = new PrintingScalarView(vm);

            await control.AutoSizing;

            return control;
        }

        /// <summary>
        /// Returns a chart control for a graph item, or null when the item is not a graph or its ID
        /// is not in the catalog. Data-type-specific chart settings come from the segment's chart
        /// configuration for the item's token.
        /// </summary>
        internal UserControl GetPrintableGraphControl(Segment segment, PrintingPageDeterministicGraphItem graphItem, IPrintToFileService printingToFileService)
        {
            if (graphItem == null)
            {
                return null;
            }

            // The graph factory is resolved from the service locator under the key "Rows",
            // whatever the graph type.
            IGraphControlFactory factory = ServiceLocator.Current.GetInstance<IGraphControlFactory>("Rows");

            // This gets the chart configuration set in the arius chart view
            IChartConfiguration chartConfiguration = segment.GetChartConfiguration(graphItem.Token);
            ProjectDisplayFormatSettings displaySettings = segment.Owner.Settings.DisplaySettings;

            // should be an input with a measure, or a method... 
            CatalogItem catalogItem = segment.LookupTable(graphItem.RPID, DataObjectType.Undefined);

            if (catalogItem == null)
            {
                return null;
            }

            switch (catalogItem.DataObjectType)
            {
                case DataObjectType.Input:

                    IInputModel inputModel = segment.GetInputModel(catalogItem.Id);

                    // Comparison inputs are charted through the method overload, cast to
                    // IMethodModel.
                    if (inputModel is IComparisonModel comp)
                    {
                        return factory.Create((IMethodModel)comp, displaySettings, chartConfiguration);
                    }

                    // "Rows" (any letter case) selects row mode. Every other GraphType, null
                    // included, gives column mode.
                    return "Rows".Equals(graphItem.GraphType, StringComparison.OrdinalIgnoreCase) ? factory.Create(inputModel, displaySettings, chartConfiguration, InputGraphMode.Rows) : factory.Create(inputModel, displaySettings, chartConfiguration, InputGraphMode.Columns);

                case DataObjectType.Method:

                    return factory.Create(segment.GetMethodModel(catalogItem.Id), displaySettings, chartConfiguration);

                case DataObjectType.Report:

                    return factory.Create(segment.GetReportModel(catalogItem.Id), displaySettings, chartConfiguration);

                default:

                    // Types other than input, method and report go to the data-table path. That
                    // path throws for those three, so it must only be reached from here.
                    return GetPrintableGraphControlForDataTable(segment, graphItem, printingToFileService);
            }
        }
        
        /// <summary>
        /// Resolves the control registered as "FactorsGraph" and binds the given view model as its
        /// DataContext.
        /// </summary>
        private static UserControl GetFactorsGraphUserControl(object vm)
        {
            UserControl ctrl = ServiceLocator.Current.GetInstance<UserControl>("FactorsGraph");

            ctrl.DataContext = vm;

            return ctrl;
        }

        private UserControl GetPrintableGraphControlForDataTable(Segment segment, PrintingPageDeterministicGraphItem graphItem, IPrintToFileService printingToFileService)
        {
            // Only IDs that XEngine recognises as graph IDs are charted here; the rest give null.
            if (graphItem == null || !XEngine.IsIDForGraph(graphItem.RPID))
            {
                return null;
            }

            CatalogItem catalogItem = segment.LookupTable(graphItem.RPID, DataObjectType.Undefined);

            if (catalogItem == null)
            {
                return null;
            }

            IGraphControlFactory factory = ServiceLocator.Current.GetInstance<IGraphControlFactory>("Rows");

            switch (catalogItem.DataObjectType)
            {
                case DataObjectType.Input:
                case DataObjectType.Method:
                case DataObjectType.Report:
                    // Input, method and report graphs are built by GetPrintableGraphControl before
                    // it reaches this method, so getting here with one of them is treated as
                    // invalid.
                    throw new InvalidOperationException();

                case DataObjectType.DataTable:

                    return null;

                case DataObjectType.Scalar:
                    return null;

                case DataObjectType.Exhibit:

                    IExhibitModel ei = segment.GetExhibitModel(catalogItem.Id);


                    // Exhibits are the only type that produces a chart on this path; the graph
                    // type string picks the exhibit graph mode.
                    return factory.Create(ei, segment.Owner.Settings.DisplaySettings, segment.GetChartConfiguration(graphItem.Token), GetExhibitGraphMode(graphItem.GraphType));
            }

            return null;
        }

        /// <summary>
        /// Maps a graph type name to the exhibit graph mode.
        /// </summary>
        private Solrotec.LossReserving.UI.ViewModel.ReservePro.ExhibitGraphMode GetExhibitGraphMode(string graphType)
        {
            // The comparisons ignore letter case. Example: "columns" maps to Loss2, and any
            // unmatched value, null included, falls through to NormalityPlot.
            if ("RatioToUltimate".Equals(graphType, System.StringComparison.OrdinalIgnoreCase))
            {
                return ViewModel.ReservePro.ExhibitGraphMode.RateLevelChange;
            }

            if ("Rows".Equals(graphType, System.StringComparison.OrdinalIgnoreCase))
            {
                return ViewModel.ReservePro.ExhibitGraphMode.Rows;
            }

            if ("Columns".Equals(graphType, System.StringComparison.OrdinalIgnoreCase))
            {
                return ViewModel.ReservePro.ExhibitGraphMode.Loss2;
            }

            // Normality Plot
            return ViewModel.ReservePro.ExhibitGraphMode.NormalityPlot;
        }

        /// <summary>
        /// Method to wrap the control in is usually necessary cases.
        /// </summary>
        /// <param name="control">Printing console.</param>
        /// <returns>The measured and arranged wrapper holding the control.</returns>
        public ContentControl WrapPrintableControl(UserControl control)
        {
            // The wrapper becomes the control's parent, so it is the element that gets measured
            // and arranged for rendering.
            WrapperControl consoleWrapper = new WrapperControl
                                            {
                                                Content = control
                                            };

            // prepare control

            consoleWrapper.Measure(_baseSize);
            // Measuring against infinite space (see _baseSize) lets the content report its full
            // natural size. Arranging at the origin with exactly that size makes sure nothing is
            // clipped.
            consoleWrapper.Arrange(new Rect(_basePoint, consoleWrapper.DesiredSize));
            // Forces layout to finish now, so the control can be rendered without being shown on
            // screen.
            consoleWrapper.UpdateLayout();
             
            return consoleWrapper;
        }

        /// <summary>
        /// Method to wrap the control in a window as in the case for a native chart rendering
        /// </summary>
        /// <param name="control">Printing console.</param>
        /// <returns>The measured and arranged window holding the control.</returns>
        public Window WrapPrintableControlInAWindow(UserControl control)
        {
            // Same measure, arrange and layout sequence as WrapPrintableControl, but using a
            // Window as the host instead of a ContentControl.
            Window wrapWindow = new Window
                                {
                                    Content = control
                                };

            // prepare control

            wrapWindow.Measure(_baseSize);
            wrapWindow.Arrange(new Rect(_basePoint, wrapWindow.DesiredSize));
            wrapWindow.UpdateLayout();

            return wrapWindow;
        }

        /// <summary>
        /// The title comes from the page item alone.
        /// </summary>
        public string GetTitle(Segment segment, PrintingPageItem item, ContentControl control)
        {
            return item.Title;
        }

        /// <summary>
        /// Origin used when arranging wrapped controls.
        /// </summary>
        private readonly Point _basePoint = new Point(0, 0);
        /// <summary>
        /// Unbounded measure size, so wrapped content is never constrained in width or height.
        /// </summary>
        private readonly Size _baseSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
    }
}
