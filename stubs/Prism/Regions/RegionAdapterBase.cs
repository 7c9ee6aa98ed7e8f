// Stand-in for Prism 6's region adapters (Prism is not served): IRegionAdapter and the
// RegionAdapterBase<T> that creates a region for a control of type T, ties the two together and
// attaches the region's behaviours.
using System;

namespace Prism.Regions
{
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            RegionBehaviorFactory = regionBehaviorFactory;
        }

        public IRegionBehaviorFactory RegionBehaviorFactory { get; set; }

        public IRegion Initialize(T regionTarget, string regionName)
        {
            if (regionTarget == null)
                throw new ArgumentNullException(nameof(regionTarget));
            if (regionName == null)
                throw new ArgumentNullException(nameof(regionName));
            IRegion region = CreateRegion();
            region.Name = regionName;
            Adapt(region, regionTarget);
            AttachBehaviors(region, regionTarget);
            AttachDefaultBehaviors(region, regionTarget);
            return region;
        }

        IRegion IRegionAdapter.Initialize(object regionTarget, string regionName)
        {
            var target = regionTarget as T;
            if (target == null)
                throw new ArgumentException("A " + GetType().Name + " adapts a " + typeof(T).Name + ", not " +
                                            (regionTarget?.GetType().Name ?? "null") + ".", nameof(regionTarget));
            return Initialize(target, regionName);
        }

        /// <summary>Attaches every behaviour of the factory that the region does not have yet.</summary>
        protected virtual void AttachDefaultBehaviors(IRegion region, T regionTarget)
        {
            if (RegionBehaviorFactory == null)
                return;
            foreach (var key in RegionBehaviorFactory)
                if (!region.Behaviors.ContainsKey(key))
                    region.Behaviors.Add(key, RegionBehaviorFactory.CreateFromKey(key));
        }

        protected virtual void AttachBehaviors(IRegion region, T regionTarget)
        {
        }

        protected abstract void Adapt(IRegion region, T regionTarget);

        protected abstract IRegion CreateRegion();
    }
}
