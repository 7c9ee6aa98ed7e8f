/*
 * Prism module exported through MEF. On Initialize it uses the region manager injected through its
 * constructor to register the navigation bar, the table list and the collection preview views with
 * their three main navigation regions.
 */
using System.ComponentModel.Composition;
using Prism.Modularity;
using Prism.Mef.Modularity;
using Prism.Regions;

namespace Solrotec.LossReserving.UI.Views
{
    [ModuleExport("Solrotec.LossReserving.UI.Views", typeof(Module))]
    public class Module : IModule
    {
        private IRegionManager _regionManager;

        [ImportingConstructor]
        public Module(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }
        public void Initialize()
        {
            // Each view is created by Prism when the region with that name is created.
            _regionManager.RegisterViewWithRegion("MainNavigationFolderRegion", typeof(NewNavigationBar));
            _regionManager.RegisterViewWithRegion("MainNavigationListViewRegion", typeof(TableListView));
            _regionManager.RegisterViewWithRegion("MainNavigationPreviewRegion", typeof(CollectionPreviewBC));
        }
    }
}
