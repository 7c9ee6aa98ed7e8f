/*
 * Code-behind for a modal dialog that edits the left, center and right page-header text, along
 * with each side's font and color. The constructor copies the six font and color values out of the
 * view model into fields, resets the header control, binds the view model and gives the left box
 * focus. Insert Fields opens a field picker and drops the chosen name into the header control as
 * an "&[name]" token. Set Font works out which side box has focus and opens a font dialog seeded
 * with that side's saved values. On OK it writes the choice to both the matching fields and the
 * view model, and the OK button closes the window with a true result.
 */
using System.Windows;

using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Printing;

using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Solrotec.LossReserving.UI.Views.Dialogs;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for PageHeaderSetupChangeWindow.xaml
    /// </summary>
    public partial class PageHeaderSetupChangeWindow
    {
        /// <summary>
        /// Per-side copies of the header colors; Set Font reads them to seed the font dialog, and
        /// they change only when that dialog returns OK.
        /// </summary>
        private Color _leftPageHeaderColor;

        private Color _centerPageHeaderColor;

        private Color _rightPageHeaderColor;

        /// <summary>
        /// Per-side copies of the header fonts, read and updated exactly like the color fields; a
        /// null entry is passed to FontDialogViewModel as it stands.
        /// </summary>
        private Font _leftPageHeaderFont;

        private Font _centerPageHeaderFont;

        private Font _rightPageHeaderFont;

        public PageHeaderSetupChangeWindow(PrintingPageHeaderSetupChangeViewModel viewModel)
        {
            InitializeComponent();

            // Store values to cancel window.
            _leftPageHeaderFont = viewModel.LeftPageHeaderFont;
            _centerPageHeaderFont = viewModel.CenterPageHeaderFont;
            _rightPageHeaderFont = viewModel.RightPageHeaderFont;
            _leftPageHeaderColor = viewModel.LeftPageHeaderColor;
            _centerPageHeaderColor = viewModel.CenterPageHeaderColor;
            _rightPageHeaderColor = viewModel.RightPageHeaderColor;

            // Remove "foreground" brush from displayed text to individual Rich Text Box fonts color.
            PageHeaderUserControl.ResetFocus();

            // DataContext is assigned after ResetFocus and before the left box gets focus, so the
            // ViewModel property works in every later handler.
            DataContext = viewModel;
            PageHeaderUserControl.SetLeftTextBoxFocus();
        }

        /// <summary>
        /// Casts DataContext on each read; it yields null while DataContext is null and throws if
        /// DataContext holds any other type.
        /// </summary>
        public PrintingPageHeaderSetupChangeViewModel ViewModel => (PrintingPageHeaderSetupChangeViewModel)DataContext;

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true is what makes the caller's ShowDialog return true;
            // Close follows it.
            DialogResult = true;
            Close();
        }

        private void InsertFieldsButton_Click(object sender, RoutedEventArgs e)
        {
            var selectFieldWindow = new SelectFieldWindow(new PrintingSelectFieldViewModel(PrintingHelper.VariableFieldsHelper.GetPageHeaderFields()));

            // Get variable name.
            var dialog = selectFieldWindow.ShowDialog();
            // Only an explicit true result counts; a null or false result, such as closing the
            // picker, inserts nothing.
            if (dialog.HasValue && dialog.GetValueOrDefault())
            {
                // The selected name is wrapped as an "&[...]" token before insertion, so a field
                // named Name is inserted as the text "&[Name]".
                var fieldName = selectFieldWindow.ViewModel.SelectedField;

                // If variable name, determine appropriate "name" within rich text box.
                var fieldObjectName = $"&[{fieldName}]";

                // Insert field name into Text Box.
                PageHeaderUserControl.InsertField(fieldObjectName);
            }
        }

        private void SetFontButton_Click(object sender, RoutedEventArgs e)
        {
            // Determine if  cursor in Rich Text Box.
            Font font = null;
            // These defaults are used when a box can take a field but none of the three side
            // checks matches; the dialog then opens with a null font and black.
            var color = Color.Black;
            // When the header control reports that no box can take a field, the handler returns
            // without showing the font dialog.
            if (PageHeaderUserControl.CanInsertField())
            {
                // Saves the values of the RTB font, color, and Size.
                if (PageHeaderUserControl.IsFocusOnLeft())
                {
                    font = _leftPageHeaderFont;
                    color = _leftPageHeaderColor;
                }
                else if (PageHeaderUserControl.IsFocusOnCenter())
                {
                    font = _centerPageHeaderFont;
                    color = _centerPageHeaderColor;
                }
                else if (PageHeaderUserControl.IsFocusOnRight())
                {
                    font = _rightPageHeaderFont;
                    color = _rightPageHeaderColor;
                }
            }
            else
            {
                return;
            }

            var fontDialogViewModel = new FontDialogViewModel(font, color, true);
            var fontDialog = new FontDialog(fontDialogViewModel) { Owner = this };
            var dialog = fontDialog.ShowDialog();
            // Cancelling the font dialog leaves both the fields and the view model untouched.
            if (dialog.HasValue && dialog.GetValueOrDefault())
            {
                color = fontDialogViewModel.Color;
                font = fontDialogViewModel.Font;

                // Focus is checked again after the dialog closes, and SetFocus runs before the
                // side tests; if no side matches, the chosen font and color are discarded.
                if (PageHeaderUserControl.CanInsertField())
                {
                    PageHeaderUserControl.SetFocus();

                    // Save the values of the RTB font, color, alignment, and Size.
                    if (PageHeaderUserControl.IsFocusOnLeft())
                    {
                        _leftPageHeaderFont = font;
                        _leftPageHeaderColor = color;
                        // The field and the view model are written together: the field seeds the
                        // next Set Font on this side, and the view model carries the value out of
                        // the window.
                        ViewModel.LeftPageHeaderColor = _leftPageHeaderColor;
                        ViewModel.LeftPageHeaderFont = _leftPageHeaderFont;
                    }
                    else if (PageHeaderUserControl.IsFocusOnCenter())
                    {
                        _centerPageHeaderFont = font;
                        _centerPageHeaderColor = color;
                        ViewModel.CenterPageHeaderColor = _centerPageHeaderColor;
                        ViewModel.CenterPageHeaderFont = _centerPageHeaderFont;
                    }
                    else if (PageHeaderUserControl.IsFocusOnRight())
                    {
                        _rightPageHeaderFont = font;
                        _rightPageHeaderColor = color;
                        ViewModel.RightPageHeaderColor = _rightPageHeaderColor;
                        ViewModel.RightPageHeaderFont = _rightPageHeaderFont;
                    }
                }
            }
        }
    }
}
