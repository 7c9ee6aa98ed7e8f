/*
 * Control for picking a ReservePro file and layer. It keeps a ReserveProLayerRef taken either
 * straight from DataContext or from the Parameters of a ConfirmationDialogViewModel. When
 * DataContext changes, the layer of the currently checked radio button is copied into that object.
 * After that, radio button changes and browse results write Layer and FileName into it. Without
 * such an object, a browsed file name goes straight into the text box.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Microsoft.Win32;
using Solrotec.LossReserving.UI.ViewModel.Helper;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Views
{
    [Export("ImportReservePro", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ImportReservepro : UserControl
    {
        public ImportReservepro()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Stays null while DataContext is neither a ReserveProLayerRef nor a dialog view model
        /// carrying one.
        /// </summary>
        private ReserveProLayerRef dataCtx = null;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if ((e.Property == System.Windows.FrameworkElement.DataContextProperty) )
            {
                this.dataCtx = this.GetContext(e.NewValue);
                if (this.dataCtx != null)
                {
                    // Only direct RadioButton children of LayerPanel are checked. This carries a
                    // selection that existed before the context arrived into the new context.
                    var rb = LayerPanel.Children.OfType<RadioButton>().FirstOrDefault(b => b.IsChecked.GetValueOrDefault());
                    if (rb != null)
                    {
                        this.dataCtx.Layer = rb.Content as string;
                    }
                }
            }
        }

        private ReserveProLayerRef GetContext(object val)
        {
            var rp = val as ReserveProLayerRef;
            // A null or other-typed value falls through to the dialog view model lookup; if that
            // also fails, null is returned.
            if ((!(val is ReserveProLayerRef)))
            {
                rp = (val as ConfirmationDialogViewModel)?.Parameters as ReserveProLayerRef;
            }
            return rp;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            var f = new Microsoft.Win32.OpenFileDialog();
            f.DefaultExt = ".rp5";
            // "*.rp?" matches "rp" plus any single character, so .rp5 and similar extensions are
            // offered.
            f.Filter = "ReservePro Files (.rp?)|*.rp?";
            var GotFile = f.ShowDialog();
            if (GotFile == true)
            {
                if (this.dataCtx != null)
                {
                    this.dataCtx.FileName = f.FileName;
                }
                else
                {
                    RPFileNameTB.Text = f.FileName;
                }
            }
        }

        private void LayerChanged(object sender, RoutedEventArgs e)
        {
            if (dataCtx != null)
            {
                // Takes the layer name from the radio button that raised the event; content that
                // isn't a string sets Layer to null.
                var ckRB = e.Source as RadioButton;
                if (ckRB != null)
                {
                    dataCtx.Layer = ckRB.Content as string;
                }
            }
        }
    }
}
