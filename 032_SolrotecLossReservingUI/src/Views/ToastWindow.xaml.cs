/*
 * Toast window exported under the "ToastWindow" contract and owned by the imported main window. It
 * is placed at the bottom-right corner of the work area. Closing only hides it, so the same
 * instance can be shown again.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Views
{
   [Export("ToastWindow", typeof(Window))]
   public partial class ToastWindow : Window, ISpecialWindow
   {
        public ToastWindow()
        {
            InitializeComponent();
            var area = SystemParameters.WorkArea;
            // Width and Height are already set by InitializeComponent; a work area right edge of
            // 1920 and a width of 300 give Left 1620.
            this.Left = area.Right - this.Width;
            this.Top = area.Bottom - this.Height;
        }

        [Import("MainWindow")]
        public Window MainWindow { set { Owner = value; } }
        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling the close keeps the window alive.
            e.Cancel = true;
            Hide();
            Visibility = Visibility.Hidden;
        }

        public bool ShouldClose
        {
            get { return false; }
        }

        public bool ShouldMinimize
        {
            get { return false; }
        }
    }
}
