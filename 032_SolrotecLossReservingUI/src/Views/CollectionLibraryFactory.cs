/*
 * A MEF-exported IViewFactory tagged "CollectionLibrary" whose CreateView builds a
 * CollectionLibrary view.
 */
using System.ComponentModel.Composition;
using Solrotec.Prism;
using Solrotec.Prism.Interfaces;
using Prism.Regions;

namespace Solrotec.LossReserving.UI.Views
{
    [Export(typeof(IViewFactory))]
    [ViewFactoryExport("CollectionLibrary")]
    public class CollectionLibraryFactory : IViewFactory
    {
        #region Fields

        private IRegionManager _regionManager;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// MEF uses this constructor and supplies the IRegionManager from the container.
        /// </summary>
        [ImportingConstructor]
        public CollectionLibraryFactory(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        #endregion Constructor

        #region Methods

        public object CreateView()
        {
            // Each call builds a new view; nothing is cached between calls.
            CollectionLibrary library = new CollectionLibrary();

            return library;
        }

        #endregion Methods
    }
}
