/*
 * At module initialization each lazily imported view export is handed to Prism's region view
 * registry under its RegionName. The view object itself is created only when that region first
 * asks for content.
 */
using System;
using System.ComponentModel.Composition;
using Prism.Mef.Modularity;
using Prism.Modularity;
using Prism.Regions;
using Solrotec.Prism.Interfaces;

namespace Solrotec.Prism
{
    /// <summary>
    /// Registers every [ViewExport] view with the region it names, so the region shows it when
    /// the region exists.
    /// </summary>
    [ModuleExport("Solrotec.Prism.Module", typeof(Module))]
    public class Module : IModule
    {
        private readonly IRegionViewRegistry _regionViewRegistry;

        [ImportingConstructor]
        public Module(IRegionViewRegistry regionViewRegistry)
        {
            _regionViewRegistry = regionViewRegistry;
        }

        [ImportMany(typeof(object), AllowRecomposition = true)]
        public Lazy<object, IViewRegionRegistration>[] ExportedViews { get; set; }

        public void Initialize()
        {
            // If the import has not been satisfied the property is null, and iterating an empty
            // array registers nothing.
            foreach (var export in ExportedViews ?? new Lazy<object, IViewRegionRegistration>[0])
            {
                var view = export;
                // The factory reads view.Value only when the region requests it, so the exported
                // part is created then, not here.
                _regionViewRegistry.RegisterViewWithRegion(view.Metadata.RegionName, () => view.Value);
            }
        }
    }
}
