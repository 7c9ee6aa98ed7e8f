/*
 * Code-behind for a dialog that loads a measure mapper. OK sets DialogResult to true, which closes
 * a window shown with ShowDialog and returns true.
 */
using System.Windows;
using Solrotec.LossReserving.UI.ViewModel; 

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for LoadMeasureMapperFromDb.xaml
    /// </summary>
    public partial class LoadMeasureMapperFromDb
    {
        public LoadMeasureMapperFromDb()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
