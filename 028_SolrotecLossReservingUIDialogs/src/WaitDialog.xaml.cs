/*
 * Progress window that runs an optional async job once loaded, shows text sent through IProgress
 * from any thread, and closes only through Dispose. RunTask and TokenSource must be set before the
 * window loads, or the job never starts and Cancel stays hidden.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Solrotec.LossReserving.UI.Dialogs
{
  public partial class WaitDialog : Window, IProgress<string>, IDisposable
  {
    public CancellationTokenSource TokenSource { get; set; }
    public Func<Task> RunTask { get; set; }

    /// <summary>
    /// Set only by Dispose; OnClosing refuses every close while it is false.
    /// </summary>
    private bool _isDisposed;

    public WaitDialog()
    {
      InitializeComponent();

      Loaded += (s, e) =>
        {
          // Clearing the system-menu style bit removes the title bar close box; the handle exists
          // only once the window has loaded.
          IntPtr hwnd = new WindowInteropHelper(this).Handle;
          SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);

          // Background priority lets the window render before the job starts on this dispatcher.
          if (RunTask != null)
            Dispatcher.InvokeAsync(RunTask, DispatcherPriority.Background);

          if (TokenSource != null)
            CancelButton.Visibility = Visibility.Visible;
        };

      Deactivated += (s, e) =>
        {
          Topmost = true;
        };
    }

    public void Report(string value)
    {
      if (Dispatcher.CheckAccess())
        Msg.Text = value;
      else
        Dispatcher.BeginInvoke(() => Msg.Text = value);
    }

    public void Dispose()
    {
      _isDisposed = true;

      if (Dispatcher.CheckAccess())
        Close();
      else
        Dispatcher.BeginInvoke(Close);
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      // Blocks closing by the user; only Dispose can close the window.
      e.Cancel = !_isDisposed;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      CancelButton.IsEnabled = false;
      Msg.Text = "Canceling...";
      TokenSource?.Cancel();
    }

    [DllImport("user32.dll", SetLastError=true)]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    private const int GWL_STYLE = (-16);
    private const int WS_SYSMENU = 0x80000;
  }
}
