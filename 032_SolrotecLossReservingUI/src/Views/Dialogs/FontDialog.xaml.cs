/*
 * A font picker window whose lists bind to the FontDialogViewModel given as DataContext. Each
 * list's selection handler scrolls the view model's current value into view, and OK sets
 * DialogResult to true and closes, leaving the caller to read its choices from the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Solrotec.LossReserving.UI.ViewModel;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    public partial class FontDialog
    {
        public FontDialog(FontDialogViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;

            ColorPickerPalette.Background = Brushes.White;
        }

        /// <summary>
        /// The cast throws if DataContext is set to a different type and yields null when
        /// DataContext is null.
        /// </summary>
        public FontDialogViewModel FontDialogViewModel => (FontDialogViewModel) DataContext;

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void FontFamilyListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Scrolls to the value in the view model, which the list's binding keeps in step with
            // the clicked item.
            FontFamilyListBox.ScrollIntoView(FontDialogViewModel.SelectedFontFamily);
        }

        private void FontStyleListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FontStyleListBox.ScrollIntoView(FontDialogViewModel.SelectedFontStyle);
        }

        private void FontSizeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FontSizeListBox.ScrollIntoView(FontDialogViewModel.SelectedFontSize);
        }
    }
}
