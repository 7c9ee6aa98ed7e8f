/*
 * Builds the list of tables to write to Excel from the export tree's selections and hands it to
 * the project controller. Each selected option is parsed into a data object type. ReservePro
 * inputs and exhibits become deterministic exports, looked up by display name in the catalogue;
 * all other types become stochastic exports. The segments are recalculated and the export runs
 * only when something was gathered. After Export, and also on Cancel, CloseFloatingWindow tells
 * the hosting window to close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonServiceLocator;
using Prism.Regions;
using Solrotec.LossReserving.UI.ViewModel.Export;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// Export to Excel of the chosen tables: each segment's options, and the aggregation's, in the
    /// order of the list. The selection tree is kept under the configuration folder.
    /// </summary>
    [Export(typeof(ExcelSelectedElementForExportVM))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ExcelSelectedElementForExportVM : SelectedElementsForExportVM
    {
        /// <summary>
        /// Segment id carried by the aggregation entry. No project segment has this id, so that
        /// entry goes on with a null segment.
        /// </summary>
        private const string AggregationKey = "ProjectLevel";

        [ImportingConstructor]
        public ExcelSelectedElementForExportVM(IRegionManager regionManager)
            : base(regionManager)
        {
        }

        public event Action CloseFloatingWindow;

        protected override string _EXPORT_TREE_STATE_RELATIVE_PATH => @"\ExportToExcel";

        protected override string _DEFAULT_EXPORT_TREE_STATE_XML_FILE => "ExportTreeState.xml";

        protected override string _DEFAULT_DIALOG_EXPORT_TREE_STATE_XML_FILE => "ExportTreeState.xml";

        /// <summary>
        /// Segments that no longer match the project are skipped. Data options name a ReservePro
        /// table by its display text; the others name the object to export.
        /// </summary>
        protected override void Export()
        {
            var controller = ServiceLocator.Current.GetInstance<ProjectController>();
            var project = controller.ProjectVM;
            var catalog = project.ObjectDefinitionManager.GetCatalogRoot().TraverseLeafs().ToList();
            var exportables = new List<Exportable>();

            foreach (var segmentToExport in EXHIBITS_TO_EXPORT)
            {
                var segment = project.Segments.FirstOrDefault(s => s.UID == segmentToExport.SegmentTuple.Item2);
                // An entry whose segment id matches neither a current segment nor the aggregation
                // key is dropped.
                if (segment == null && segmentToExport.SegmentTuple.Item2 != AggregationKey)
                    continue;

                foreach (var option in segmentToExport.CategoriesToExport.SelectMany(c => c.OptionsToExport))
                {
                    // Enum.Parse throws ArgumentException when the option name is not an
                    // eDataObjectType member.
                    var type = (eDataObjectType)Enum.Parse(typeof(eDataObjectType), option.OptionName);
                    if (type == eDataObjectType.ReservePro_InputVM || type == eDataObjectType.ReservePro_Exhibit)
                    {
                        var table = catalog.FirstOrDefault(c => c.Name == option.OptionDisplay);
                        // Needs both a catalogue table and a real segment, so deterministic
                        // options of the aggregation entry are left out.
                        if (table != null && segment != null)
                            exportables.Add(new DeterministicExportable(segment, option.OptionDisplay, table.Id));
                    }
                    else
                    {
                        // For the aggregation entry, the segment passed here is null.
                        exportables.Add(new StochasticExportable(segment, new[] { type }));
                    }
                }
            }

            if (exportables.Count > 0)
            {
                // Recalculation runs only when there is something to export.
                project.RecalculateAllSegments();
                controller.ExportDataToExcel(exportables, project.ExportToExcelOptionsSelection.FormattingOption);
            }
            CloseFloatingWindow?.Invoke();
        }

        protected override void Cancel()
        {
            CloseFloatingWindow?.Invoke();
        }
    }
}
