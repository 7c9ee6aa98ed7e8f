/*
 * A window created anew for each request, whose content control hosts a named Prism region showing
 * the export-element picker, with the view model as DataContext. The view model drives its life: a
 * close request shuts the window, loading calls Open(false) and closing calls SaveAs(false).
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Prism.Regions;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ExcelExport
    {

        [ImportingConstructor]
        public ExcelExport(ExcelSelectedElementForExportVM viewModel, IRegionManager regionManager) : base()
        {
            InitializeComponent();

            RegionManager.SetRegionManager(ExcelRegionContainer_ContentControl, regionManager);

            // Removing an existing region of this name keeps one left by an earlier instance of
            // this window from clashing with the one this instance registers.
            if (regionManager.Regions.ContainsRegionWithName("ExcelRegionContainer_ElementsForExport"))
            {
                regionManager.Regions.Remove("ExcelRegionContainer_ElementsForExport");
            }
            RegionManager.SetRegionName(ExcelRegionContainer_ContentControl, "ExcelRegionContainer_ElementsForExport");

            regionManager.Regions["ExcelRegionContainer_ElementsForExport"].RequestNavigate(new Uri("Generic_ElementsForExportView", UriKind.Relative));

            VM = viewModel;

            VM.CloseFloatingWindow += () => Close();

            Loaded += (s, e) => VM.Open(false);

            Closed += (s, e) => VM.SaveAs(false);
        }
        /// <summary>
        /// The view model lives only in DataContext, so replacing DataContext replaces VM.
        /// </summary>
        public ExcelSelectedElementForExportVM VM
        {
            get => (ExcelSelectedElementForExportVM)DataContext;
            set => DataContext = value;
        }
    }
}
