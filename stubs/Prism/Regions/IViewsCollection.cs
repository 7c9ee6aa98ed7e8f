// Stand-in for Prism 6's Prism.Regions.IViewsCollection (Prism is not served): the views of a
// region, observable so an adapter can mirror them in its control.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }
}
