// Stand-in for Prism 6's region behaviours (Prism is not served): IRegionBehavior and the
// RegionBehavior base, which is given its region and then attached once.
using System;

namespace Prism.Regions
{
    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    public abstract class RegionBehavior : IRegionBehavior
    {
        private IRegion _region;

        public IRegion Region
        {
            get { return _region; }
            set
            {
                if (IsAttached)
                    throw new InvalidOperationException("The region of an attached behaviour cannot change.");
                _region = value;
            }
        }

        public bool IsAttached { get; private set; }

        public void Attach()
        {
            if (_region == null)
                throw new InvalidOperationException("A behaviour needs its region before it is attached.");
            IsAttached = true;
            OnAttach();
        }

        protected abstract void OnAttach();
    }
}
