// Stand-in for Prism 6's region navigation types (Prism is not served): INavigationAware, the
// NavigationContext handed to it, and the navigation service that names the region.
using System;

namespace Prism.Regions
{
    public interface INavigationAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IRegionNavigationService
    {
        IRegion Region { get; }
    }

    public class RegionNavigationService : IRegionNavigationService
    {
        public RegionNavigationService(IRegion region)
        {
            Region = region;
        }

        public IRegion Region { get; }
    }

    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri)
        {
            NavigationService = navigationService;
            Uri = uri;
        }

        public IRegionNavigationService NavigationService { get; }

        public Uri Uri { get; }
    }
}
