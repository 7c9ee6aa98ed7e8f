// Stand-in for Prism 6's region behaviour collection (Prism is not served): the behaviours of one
// region by key; adding one gives it the region and attaches it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Regions
{
    public interface IRegionBehaviorCollection : IEnumerable<KeyValuePair<string, IRegionBehavior>>
    {
        void Add(string key, IRegionBehavior regionBehavior);

        bool ContainsKey(string key);

        IRegionBehavior this[string key] { get; }
    }

    public class RegionBehaviorCollection : IRegionBehaviorCollection
    {
        private readonly IRegion _region;
        private readonly Dictionary<string, IRegionBehavior> _behaviors = new Dictionary<string, IRegionBehavior>();

        public RegionBehaviorCollection(IRegion region)
        {
            _region = region;
        }

        public void Add(string key, IRegionBehavior regionBehavior)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (regionBehavior == null)
                throw new ArgumentNullException(nameof(regionBehavior));
            if (_behaviors.ContainsKey(key))
                throw new ArgumentException("A behaviour with key '" + key + "' is already attached.", nameof(key));
            _behaviors.Add(key, regionBehavior);
            regionBehavior.Region = _region;
            regionBehavior.Attach();
        }

        public bool ContainsKey(string key)
        {
            return _behaviors.ContainsKey(key);
        }

        public IRegionBehavior this[string key] => _behaviors[key];

        public IEnumerator<KeyValuePair<string, IRegionBehavior>> GetEnumerator()
        {
            return _behaviors.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
