using System;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public interface IViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Calls must be paired with NotifyViewClosed so that ViewCount stays correct.
        /// </summary>
        void NotifyViewOpened();
        void NotifyViewClosed();

        bool IsLocked { get; }

        /**
            This property tracks the total number of views that are currently holding
            references to an underlying instance of an IViewModel type.
        */
        int ViewCount { get; }

        event EventHandler Disposed;

        /// <summary>
        /// Must be paired with EndUpdate.
        /// </summary>
        void BeginUpdate();
        void EndUpdate();
    }
}
