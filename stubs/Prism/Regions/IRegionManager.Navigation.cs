// Stand-in for Prism 6's Prism.Regions.IRegionManager.RequestNavigate (Prism is not served):
// navigation of a named region to a named view.
using System;

namespace Prism.Regions
{
    public partial interface IRegionManager
    {
        void RequestNavigate(string regionName, Uri source);
    }
}
