/*
 * Raises one PropertyChanged event for this object, handing the raise to
 * Global.TaskManager.BeginInvoke rather than calling subscribers directly.
 */
using System;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.Common
{
    public class SystemRefreshNotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyAll()
        {
            try
            {
                if (PropertyChanged != null)
                {
                    Global.TaskManager.BeginInvoke(new Action(
                        () =>
                        {
                            // The event is re-read when the queued action runs, because
                            // subscribers may have detached since the outer check.
                            PropertyChangedEventHandler handler = PropertyChanged;
                            if (handler != null)
                                handler(this, new PropertyChangedEventArgs(""));
                        }));
                }
            }
            catch
            {
            }
        }
    }
}
