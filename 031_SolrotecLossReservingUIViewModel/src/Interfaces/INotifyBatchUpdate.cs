/*
 * Signals batch updates through an event carrying a single boolean.
 */
using System;
using Prism.Events;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    public interface INotifyBatchUpdate
    {
        event EventHandler<DataEventArgs<bool>> UpdateNotify;
    }
}
