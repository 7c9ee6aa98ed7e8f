/*
 * A set of table references that also publishes its updates as an observable stream.
 */
using Prirebex.Model;
using System;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
    public interface IObservableTableSet : ISet<CatalogItemReference>
    {
        IObservable<TableSetUpdate> Updated { get; }
    }
}
