/*
 * Supplies the Rx scheduler that runs work on the WPF dispatcher, chosen on first access, and lets
 * Mock swap in the immediate scheduler so scheduled work runs synchronously on the calling thread.
 */
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Threading;

namespace Solrotec.LossReserving.UI.Graphs.Classes
{
  internal static class DispatcherProvider
  {
    private static IScheduler _current;

    public static IScheduler Current
    {
      get
      {
        return _current ?? (_current = new DispatcherScheduler(Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher));
      }
    }

    public static void Mock()
    {
      _current = Scheduler.Immediate;
    }
  }
}
