using Prism.Regions;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for SelectElementsForExport.xaml
    /// </summary>
    [Export("Generic_ElementsForExportView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SelectElementsForExport : UserControl
    {
        [ImportingConstructor]
        public SelectElementsForExport(IRegionManager regionManager)
        {
            InitializeComponent();
            // Loaded can fire more than once, and each time the region is removed and re-created
            // before navigating.
            this.Loaded += (s, e) =>
            {
                //Set the Region manager (container) on the control
                RegionManager.SetRegionManager(LeftRegionContentControl, regionManager);
                
                //Since Export_.... regions aren't removed when moving from one project to the next or from one loss rev object to the next, remove the region and re-create it before navigating to make sure it isn't containing old object's data.
                if (regionManager.Regions.ContainsRegionWithName("Export_SegmentOrAggregationOptions"))
                {
                    regionManager.Regions.Remove("Export_SegmentOrAggregationOptions");
                    LeftRegionContentControl.ClearValue(RegionManager.RegionNameProperty);
                    LeftRegionContentControl.Content = null;
                }

                //Set the name on the control
                RegionManager.SetRegionName(LeftRegionContentControl, "Export_SegmentOrAggregationOptions");

                // This relies on the name set above having already registered the region; the
                // lookup throws if it is absent.
                regionManager.Regions["Export_SegmentOrAggregationOptions"].RequestNavigate(new Uri("SelectElementForExport_SegmentOptions", UriKind.Relative));
            };
            
        }
    }
}
