// Stand-in for Prism 6's Prism.Regions.RegionManager as an IRegionManager (Prism is not served):
// the named regions of one scope, and the attached property that gives an element its scope.
using System;
using System.Windows;

namespace Prism.Regions
{
    public partial class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null, (d, e) => UpdateRegions()));

        public RegionManager()
        {
            Regions = new RegionCollection(this);
        }

        public IRegionCollection Regions { get; }

        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            target.SetValue(RegionManagerProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject target)
        {
            return target.GetValue(RegionManagerProperty) as IRegionManager;
        }

        public IRegionManager CreateRegionManager()
        {
            return new RegionManager();
        }

        public IRegionManager AddToRegion(string regionName, object view)
        {
            Regions[regionName].Add(view);
            return this;
        }

        public void RequestNavigate(string regionName, Uri source)
        {
            Regions[regionName].RequestNavigate(source);
        }
    }
}
