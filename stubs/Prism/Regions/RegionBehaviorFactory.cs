// Stand-in for Prism 6's region behaviour factory (Prism is not served): the behaviour types every
// new region gets, by key, created through the service locator so they get their imports.
using System;
using System.Collections;
using System.Collections.Generic;
using CommonServiceLocator;

namespace Prism.Regions
{
    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        /// <summary>Registers the type under the key unless the key is taken.</summary>
        void AddIfMissing(string behaviorKey, Type behaviorType);

        bool ContainsKey(string behaviorKey);

        IRegionBehavior CreateFromKey(string key);
    }

    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly IServiceLocator _serviceLocator;
        private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        /// <summary>
        /// Keys are kept here in the order they were first registered, so enumeration follows
        /// registration order; Prism enumerates the keys of its dictionary of registered types, an
        /// order the Dictionary class does not promise.
        /// </summary>
        private readonly List<string> _keys = new List<string>();

        public RegionBehaviorFactory(IServiceLocator serviceLocator)
        {
            _serviceLocator = serviceLocator ?? throw new ArgumentNullException(nameof(serviceLocator));
        }

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (behaviorKey == null)
                throw new ArgumentNullException(nameof(behaviorKey));
            if (behaviorType == null)
                throw new ArgumentNullException(nameof(behaviorType));
            if (!typeof(IRegionBehavior).IsAssignableFrom(behaviorType))
                throw new ArgumentException(behaviorType + " is not an IRegionBehavior.", nameof(behaviorType));
            if (_types.ContainsKey(behaviorKey))
                return;
            _types.Add(behaviorKey, behaviorType);
            _keys.Add(behaviorKey);
        }

        public bool ContainsKey(string behaviorKey)
        {
            return _types.ContainsKey(behaviorKey);
        }

        public IRegionBehavior CreateFromKey(string key)
        {
            if (!_types.TryGetValue(key, out var type))
                throw new ArgumentException("No region behaviour is registered under '" + key + "'.", nameof(key));
            return (IRegionBehavior)_serviceLocator.GetInstance(type);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return _keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
