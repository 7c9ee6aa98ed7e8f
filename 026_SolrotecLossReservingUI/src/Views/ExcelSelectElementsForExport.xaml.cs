/*
 * Shows the Excel export element picker as a floating window. The constructor puts a Prism region
 * on the view's content control and navigates it to "Generic_ElementsForExportView". It then makes
 * the injected view model the DataContext and closes the window when the view model raises
 * CloseFloatingWindow. When a host is supplied, loading adds the window to that host and calls
 * VM.Open(false), and closing calls VM.SaveAs(false).
 */
using System.ComponentModel.Composition;
using System.Windows;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Prism.Regions;

namespace Solrotec.LossReserving.UI.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ExcelSelectElementsForExport
    {
        /// <summary>
        /// Typed view of DataContext; the getter's direct cast throws if DataContext holds a
        /// non-null object of another type.
        /// </summary>
        public ExcelSelectedElementForExportVM VM
        {
            get => (ExcelSelectedElementForExportVM)DataContext;
            set => DataContext = value;
        }

        [ImportingConstructor]
        public ExcelSelectElementsForExport(ShellVM shellVM, ExcelSelectedElementForExportVM viewModel, IFloatingWindowHost desktop, IRegionManager regionManager)
        {
            InitializeComponent();

            // The injected manager is attached before the region name is set, so the named region
            // registers with that manager.
            RegionManager.SetRegionManager(ExcelRegionContainer_ContentControl, regionManager);
            // Each instance is created anew (NonShared). A region already registered under this
            // name is dropped first so this window's control can take the name.
            if (regionManager.Regions.ContainsRegionWithName("ExcelRegionContainer_ElementsForExport"))
            {
                regionManager.Regions.Remove("ExcelRegionContainer_ElementsForExport");
            }
            RegionManager.SetRegionName(ExcelRegionContainer_ContentControl, "ExcelRegionContainer_ElementsForExport");
            regionManager.Regions["ExcelRegionContainer_ElementsForExport"].RequestNavigate(new System.Uri("Generic_ElementsForExportView", System.UriKind.Relative));

            VM = viewModel;
            VM.CloseFloatingWindow += () => Close(null);

            _Desktop = desktop;
            // With no host, neither handler is wired, so Open and SaveAs never run and Show does
            // nothing.
            if (_Desktop != null)
            {
                Loaded += (s, e) =>
                {
                    _Desktop.Add(this);
                    VM.Open(false);
                };

                Closed += (s, e) =>
                {
                    VM.SaveAs(false);
                };
            }
        }

        private IFloatingWindowHost _Desktop;

        public void BringToTop()
        {
            if (_Desktop != null)
                _Desktop.Add(this);
        }

        public void Show()
        {
            BringToTop();
        }
    }
}
