using System;
using System.ComponentModel.Composition;
using Solrotec.Prism.Interfaces;

namespace Solrotec.Prism
{
    /// <summary>
    /// Exports a view for the region named by RegionName; the Module registers every such view
    /// with its region.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ViewExportAttribute : ExportAttribute, IViewRegionRegistration
    {
        public ViewExportAttribute() : base(typeof(object))
        {
        }

        public string RegionName { get; set; }
    }
}
