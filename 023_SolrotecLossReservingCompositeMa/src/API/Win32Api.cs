/*
 * Declares several user32 functions through P/Invoke and adds static helpers on top of them. The
 * helpers find the WPF window that owns the active native handle, create windows from a type name
 * by reflection over the executing assembly, close every application window, and show or hide a
 * list of windows in one deferred position update. The class keeps no state of its own. The
 * helpers read Application.Current and Window objects, so they belong on the WPF thread that owns
 * those windows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Windows.Interop;
using Solrotec.LossReserving.UI.Common;
using Belnevan.Client.Common;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Prirebex.Model;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.CompositeManager.View;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Solrotec.LossReserving.CompositeManager.API {
  internal class Win32Api {

    [DllImport("user32.dll", SetLastError = true)]
    public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern long GetWindowLong(IntPtr hWnd, int nIndex);

    /// <summary>
    /// BeginDeferWindowPos, DeferWindowPos and EndDeferWindowPos work as a set: Begin reserves room
    /// for the given number of windows, each Defer call queues one window's change and returns the
    /// handle for the next call, and End applies all queued changes together.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern IntPtr BeginDeferWindowPos(int NumberWindows);

    [DllImport("user32.dll")]
    public static extern IntPtr DeferWindowPos(IntPtr hWinPosInfo, IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, [MarshalAs(UnmanagedType.U4)] uint uFlags);

    [DllImport("user32.dll")]
    public static extern IntPtr EndDeferWindowPos(IntPtr hWinPosInfo);

    [DllImport("user32")]
    public static extern bool GetCursorPos(ref System.Drawing.Point lpPoint);

    [DllImport("user32")]
    public static extern IntPtr GetActiveWindow();

    [DllImport("User32.DLL")]
    public static extern bool MoveWindow(IntPtr handle, int x, int y, int width, int height, bool redraw);

    /// <summary>
    /// In the returned short, the high bit set means the key is down at the moment of the call.
    /// </summary>
    [DllImport("user32")]
    public static extern short GetAsyncKeyState(ushort virtualKeyCode);

    #region methods
    /// <summary>
    /// Compares the thread's active native handle with each application window's interop handle. A
    /// window that has never been shown has a zero handle, so it can never match. The result is
    /// null when no window is active or when the active window is not one of this application's WPF
    /// windows.
    /// </summary>
    public static Window GetAppActiveWindow() {
      var handle = GetActiveWindow();
      if (handle != IntPtr.Zero ) {
        return Application.Current.Windows.OfType<Window>().SingleOrDefault(window => new WindowInteropHelper(window).Handle == handle);
      }
      return null;
    }

    /// <summary>
    /// Only types whose direct base type is named "Window" are listed, so a class derived from
    /// another Window subclass is left out; the names are sorted and carry no namespace.
    /// </summary>
    public static IEnumerable<string> WindowNames =>
        Assembly.GetExecutingAssembly().GetTypes().Where(types => types.BaseType.Name == "Window")
            .OrderBy(types => types.Name)
            .Select(types => types.Name);

    /// <summary>
    /// Create'n Show window by specifying its name
    /// </summary>
    /// <param name="strWindowName">Window name</param>
    public static bool? ShowWindowByName(string strWindowName, bool fShowDialog) {

      // An empty name gives null, the same result as a type that is not found or a window shown
      // without a dialog.
      if (string.IsNullOrEmpty(strWindowName))
        return null;

      Assembly asm = Assembly.GetExecutingAssembly();
      // The type is looked up as the assembly's simple name plus the given name: for assembly "A"
      // and name "MainWindow" it looks for "A.MainWindow". A window in any other namespace
      // therefore does not resolve, and CreateInstance returns null for it.
      string strWinType = asm.GetName().Name + "." + strWindowName;
      Window wndInst = asm.CreateInstance(strWinType) as Window;
      if (wndInst == null)
        return null;

      // ShowDialog blocks until the window closes, and its DialogResult is then returned; Show
      // returns at once, so the non-modal path always yields null.
      if (fShowDialog) {
        wndInst.ShowDialog();
        return wndInst.DialogResult;
      } else
        wndInst.Show();
      return null;
    }

    /// <summary>
    /// Create window by specifying its name
    /// </summary>
    /// <param name="strWindowName">Window name</param>
    /// <returns>new Window instance</returns>
    public static Window WindowByName(string strWindowName) {
      if (string.IsNullOrEmpty(strWindowName))
        return null;

      Assembly asm = Assembly.GetExecutingAssembly();
      string strWinType = asm.GetName().Name + "." + strWindowName;
      object wndInst = asm.CreateInstance(strWinType);

      // An object that is created but is not a Window also comes back as null through the "as"
      // cast.
      if (wndInst != null)
        return wndInst as Window;

      return null;
    }

    /// <summary>
    /// Closes all open Windows
    /// </summary>
    public static void CloseAllWindows() {
      Application mainApp = Application.Current;
      // Go backwards, otherwise the Windows collection gets modified
      for (int i = mainApp.Windows.Count - 1; i >= 0; i--)
        // Close all windows
        mainApp.Windows[i].Close();
    }

    /// <summary>
    /// Desendent visibility control
    /// </summary>
    /// <param name="Affected">window that have to be updated</param>
    /// <param name="MakeVisible">certain visibility flag</param>
    public static bool WindowVisibility(IList<Window> Affected, bool MakeVisible) {

      try {
        // All windows go into one deferred batch sized to the list, so hiding three windows queues
        // three entries and EndDeferWindowPos applies them in one update. Left, Top, Width and
        // Height are truncated to ints. Any exception, including one from a null list, is
        // swallowed and the method returns false.
        var hdwp = BeginDeferWindowPos(Affected.Count);

        foreach (var w in Affected) {
          // Only the show/hide flag is set, so position, size and z-order are all applied; insert-after of zero
          // means the top of the z-order.
          DeferWindowPos(hdwp, new WindowInteropHelper(w).Handle, IntPtr.Zero, (int)w.Left, (int)w.Top, (int)w.Width, (int)w.Height, MakeVisible ? 0x0040u : 0x0080u);
        }
        EndDeferWindowPos(hdwp);
        return true;
      } catch (Exception) {

      }

      return false;
    }
    #endregion
  }
}
