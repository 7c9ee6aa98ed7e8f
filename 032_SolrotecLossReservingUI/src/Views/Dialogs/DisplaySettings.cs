using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for DisplaySettings.xaml
    /// </summary>
    public partial class DisplaySettings : ChromelessWindow
    {
     

        public DisplaySettings()
        {
            InitializeComponent();
            this.Unloaded += OnUnloaded;
        }

       
        /// <summary>
        /// The tab control keeps its drag state in static members, which outlive this window, so
        /// they are reset when it unloads.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Clear the static drag state of the tab control so that a partially dragged tab is released.
            // https://syncfusion.com/kb/8262/wpf-tabcontrolext-tab-content-not-removed-if-tab-is-dragged-to-remove-it-from-the-tabcontrol
            TabControlExt.DragSourceObject = null;
            TabControlExt.DraggedItem = null;
        }

        /// <summary>
        /// A true result tells the caller to keep the edited settings; Cancel restores them.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CurrencySymbolComboBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox value = e.OriginalSource as TextBox;
            if (value == null)
            {
                return;
            }

            // Only warns; the text over 4 characters is not trimmed or rejected here.
            if (value.Text.Length > 4)
            {
                MessageBox.Show("Please enter no more than 4 characters.", "Arius", MessageBoxButton.OK);
            }
        }
    }
}
