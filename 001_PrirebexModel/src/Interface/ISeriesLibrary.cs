/*
 * Yields the series models for one catalog reference.
 */
using System.Collections.Generic;

namespace Prirebex.Model.Interface
{
    public interface ISeriesLibrary
    {
        IEnumerable<ISeriesModel> GetSeries(CatalogItemReference catalogRef);
    }
}
