// Stand-in for Prism 6's Prism.Regions.RegionAdapterMappings (Prism is not served): which region
// adapter serves a control type; a control without a mapping of its own takes its base type's.
using System;
using System.Collections.Generic;

namespace Prism.Regions
{
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> _mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            if (controlType == null)
                throw new ArgumentNullException(nameof(controlType));
            if (adapter == null)
                throw new ArgumentNullException(nameof(adapter));
            if (_mappings.ContainsKey(controlType))
                throw new InvalidOperationException("A region adapter is already registered for " + controlType + ".");
            _mappings.Add(controlType, adapter);
        }

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
                if (_mappings.TryGetValue(type, out var adapter))
                    return adapter;
            throw new KeyNotFoundException("No region adapter is registered for " + controlType + ".");
        }
    }
}
