// Stand-in for Prism 6's region collection (Prism is not served): the regions of one region
// manager by name; a region added here belongs to that manager.
using System;
using System.Collections.Generic;

namespace Prism.Regions
{
    public class RegionCollection : IRegionCollection
    {
        private readonly IRegionManager _owner;
        private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>();

        public RegionCollection(IRegionManager owner)
        {
            _owner = owner;
        }

        public IRegion this[string regionName]
        {
            get
            {
                RegionManager.UpdateRegions();
                if (regionName == null || !_regions.TryGetValue(regionName, out var region))
                    throw new KeyNotFoundException("The region manager has no region named '" + regionName + "'.");
                return region;
            }
        }

        /// <summary>
        /// Unlike Prism, whose Add and Remove first run RegionManager.UpdateRegions and then raise
        /// CollectionChanged, this stub's Add and Remove do neither.
        /// </summary>
        public void Add(IRegion region)
        {
            if (region == null)
                throw new ArgumentNullException(nameof(region));
            if (region.Name == null)
                throw new InvalidOperationException("A region needs a name before it is registered.");
            if (_regions.ContainsKey(region.Name))
                throw new ArgumentException("A region named '" + region.Name + "' is already registered.", nameof(region));
            _regions.Add(region.Name, region);
            region.RegionManager = _owner;
        }

        public bool ContainsRegionWithName(string regionName)
        {
            RegionManager.UpdateRegions();
            return regionName != null && _regions.ContainsKey(regionName);
        }

        public bool Remove(string regionName)
        {
            if (regionName == null || !_regions.TryGetValue(regionName, out var region))
                return false;
            _regions.Remove(regionName);
            region.RegionManager = null;
            return true;
        }
    }
}
