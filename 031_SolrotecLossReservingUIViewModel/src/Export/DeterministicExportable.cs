/*
 * Exports one view of a segment to Excel by picking an export view model from the view's ID.
 * Export asks the segment for an input model, then a scalar, method, report and exhibit model, in
 * that order. The first non-null result is rendered through the matching Export*ViewModel and
 * nothing further is tried. If every lookup returns null, Export does nothing.
 */
using Prirebex.Model.Interface;
using Prirebex.ViewModel;

namespace Solrotec.LossReserving.UI.ViewModel.Export
{
    using ReservePro;
    public class DeterministicExportable : Exportable
    {
        /// <summary>
        /// viewMode defaults to NotApplicable; Export never reads it, so it only matters to code
        /// that reads the property.
        /// </summary>
        public DeterministicExportable(Segment segment, string displayName, int viewId, DeterministicInputViewMode viewMode = DeterministicInputViewMode.NotApplicable)
            : base(segment)
        {
            DisplayName = displayName;
            ViewId = viewId;
            ViewMode = viewMode;
        }

        public string DisplayName { get; set; }

        public int ViewId { get; set; }

        public DeterministicInputViewMode ViewMode { get; set; }

        public override void Export()
        {
            // The input lookup comes first, so an ID that resolves as an input model is never
            // tried as a scalar, method, report or exhibit.
            IInputModel inputModel = this.Segment.GetInputModel(ViewId);
            if (inputModel != null)
            {
                // An input model that is also an IMethodModel is exported as a method rather than
                // through ExportInputViewModel.
                IMethodModel methodModel = inputModel as IMethodModel;
                if (methodModel != null)
                {
                    // The display-totals flag is copied onto the model before the view model is
                    // built, so the rendered export follows the setting held for this ViewId.
                    bool displayTotalAvookUp = this.Segment.Owner.ObjectDefinitionManager.FdaDisplayTotals(ViewId);
                    methodModel.DisplayTotals = displayTotalAvookUp;
                    ExportMethodViewModel viewModel = new ExportMethodViewModel(this.Segment, methodModel);
                    viewModel.RenderToExcel();
                    return;
                }
                ExportInputViewModel exportViewModel = new ExportInputViewModel(this.Segment, inputModel);
                exportViewModel.RenderToExcel();
                return;
            }

            // If there is no input model, the remaining lookups run in a fixed order and the first
            // non-null model wins.
            IScalarModel scalarModel = this.Segment.GetScalarModel(ViewId);
            if (scalarModel != null)
            {
                ExportScalarViewModel viewModel = new ExportScalarViewModel(this.Segment, scalarModel);
                viewModel.RenderToExcel();
                return;
            }

            IMethodModel method = this.Segment.GetMethodModel(ViewId);
            if (method != null)
            {
                ExportMethodViewModel viewModel = new ExportMethodViewModel(this.Segment, method);
                viewModel.RenderToExcel();
                return;
            }

            IMethodModel report = this.Segment.GetReportModel(ViewId);
            if (report != null)
            {
                ExportMethodViewModel viewModel = new ExportMethodViewModel(this.Segment, report);
                viewModel.RenderToExcel();
                return;
            }

            IExhibitModel exhibitModel = this.Segment.GetExhibitModel(ViewId);
            if (exhibitModel != null)
            {
                ExportExhibitViewModel viewModel = new ExportExhibitViewModel(this.Segment, exhibitModel);
                viewModel.RenderToExcel();
                return;
            }
        }
    }
}
