/*
 * Dialog for naming a measure mapper before saving. On load it focuses the name box with the caret
 * at the end. OK sets a true result only when the MeasureMappersViewModel in DataContext approves
 * through CheckIfShouldOverwrite.
 */
using Solrotec.LossReserving.UI.ViewModel.Utility;
using System.Windows;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for SaveMeasureMapperToDb.xaml
    /// </summary>
    public partial class SaveMeasureMapperToDb : Window
    {
        public SaveMeasureMapperToDb()
        {
            InitializeComponent();

            this.Loaded += (object s, RoutedEventArgs e) =>
            {
                MapperNameTextBox.Focus();
                // A SelectionStart equal to the text length puts the caret after any prefilled
                // name.
                MapperNameTextBox.SelectionStart = MapperNameTextBox.Text.Length;
            };
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            bool? result = null;
            var vm = this.DataContext as MeasureMappersViewModel;
            if (vm.CheckIfShouldOverwrite())
            {
                result = true;
            }
            // Null rather than false is assigned when CheckIfShouldOverwrite returns false.
            DialogResult = result;
        }
    }
}
