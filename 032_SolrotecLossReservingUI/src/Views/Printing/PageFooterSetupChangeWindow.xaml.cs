/*
 * Dialog for editing the left, center and right page footer sections, each with its own font and
 * color, bound to a PrintingPageFooterSetupChangeViewModel. The constructor copies the three fonts
 * and colors into private fields, lets the footer control reset its focus, writes the copies back
 * into the view model, and only then binds it and focuses the left box. Insert Fields asks the
 * user for a footer field and inserts it as a token at the footer control. Set Font works on
 * whichever section has focus: it opens the font dialog with that section's font and color, and on
 * OK writes the new values to both the private fields and the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Printing;
using Solrotec.LossReserving.UI.Views.Dialogs;


namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for PageFooterSetupChangeWindow.xaml
    /// </summary>
    public partial class PageFooterSetupChangeWindow : Window
    {
        /// <summary>
        /// The window's own copy of each section's color, taken from the view model in the
        /// constructor and changed together with it whenever the font dialog is confirmed, so the
        /// next dialog opens with the section's latest color.
        /// </summary>
        private System.Drawing.Color _leftPageFooterColor;
        private System.Drawing.Color _centerPageFooterColor;
        private System.Drawing.Color _rightPageFooterColor;

        /// <summary>
        /// The window's copy of each section's font, kept in step the same way; a null font is
        /// passed to the font dialog as it is.
        /// </summary>
        private System.Drawing.Font _leftPageFooterFont;
        private System.Drawing.Font _centerPageFooterFont;
        private System.Drawing.Font _rightPageFooterFont;

        public PageFooterSetupChangeWindow(PrintingPageFooterSetupChangeViewModel viewModel)
        {
            InitializeComponent();

            // The copies must be taken before ResetFocus runs, because the lines after it restore
            // the view model from these fields.
            _leftPageFooterFont = viewModel.LeftPageFooterFont;
            _centerPageFooterFont = viewModel.CenterPageFooterFont;
            _rightPageFooterFont = viewModel.RightPageFooterFont;

            _leftPageFooterColor = viewModel.LeftPageFooterColor; 
            _centerPageFooterColor = viewModel.CenterPageFooterColor; 
            _rightPageFooterColor = viewModel.RightPageFooterColor;

            PageFooterUserControl.ResetFocus();

            // the PageFooterUserControl.ResetFocus() will change the color to Black, need to set back
            viewModel.LeftPageFooterColor = _leftPageFooterColor;
            viewModel.CenterPageFooterColor = _centerPageFooterColor;
            viewModel.RightPageFooterColor = _rightPageFooterColor;

            // the PageFooterUserControl.ResetFocus() will change the font to null, need to set back
            viewModel.LeftPageFooterFont = _leftPageFooterFont;
            viewModel.CenterPageFooterFont = _centerPageFooterFont;
            viewModel.RightPageFooterFont = _rightPageFooterFont;

            // ViewModel casts DataContext, so it only works from this point on.
            this.DataContext = viewModel;
            PageFooterUserControl.SetLeftTextBoxFocus();
        }

        /// <summary>
        /// Returns the project model held by the ObjectManager singleton.
        /// </summary>
        public ProjectViewModel ProjectViewModel => ObjectManager.Instance.ProjectModel;
        public PrintingPageFooterSetupChangeViewModel ViewModel => (PrintingPageFooterSetupChangeViewModel)DataContext;

        /// <summary>
        /// Setting DialogResult to true makes ShowDialog return true to the caller, who then reads
        /// the edited values from the view model.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult=true;
            Close();
        }

        private void InsertFieldsButton_Click(object sender, RoutedEventArgs e)
        {
            // The chooser lists only the fields that PrintingHelper provides for page footers.
            SelectFieldWindow selectFieldWindow = new SelectFieldWindow(new PrintingSelectFieldViewModel(PrintingHelper.VariableFieldsHelper.GetPageFooterFields()));
            bool? isDone = selectFieldWindow.ShowDialog();
            // Cancel or closing the chooser gives false or null, and nothing is inserted.
            if ( (isDone != null) && (bool) isDone)
            {
                string field = selectFieldWindow.ViewModel.SelectedField;

                // The chosen name is wrapped as a token, so a field named Name becomes "&[Name]".
                string fieldToInsert = $"&[{field}]";
                PageFooterUserControl.InsertField(fieldToInsert);
            }
        }

        private void SetFontButton_Click(object sender, RoutedEventArgs e)
        {
            // These defaults reach the dialog only if the control accepts input but none of the
            // three sections reports focus.
            System.Drawing.Font font = null;
            System.Drawing.Color color = System.Drawing.Color.Black;

            // If the footer control cannot take an insertion, the method returns without opening
            // the font dialog.
            if (PageFooterUserControl.CanInsertField())
            {
                if (PageFooterUserControl.IsFocusOnLeft())
                {
                    font = _leftPageFooterFont;
                    color = _leftPageFooterColor;
                }

                else if (PageFooterUserControl.IsFocusOnCenter())
                {
                    font = _centerPageFooterFont;
                    color = _centerPageFooterColor;
                }

                else if (PageFooterUserControl.IsFocusOnRight())
                {
                    font = _rightPageFooterFont;
                    color = _rightPageFooterColor;
                }
            }
            else
            {
                return;
            }


            FontDialogViewModel fontDialogviewModel = new FontDialogViewModel(font, color,true);
            Dialogs.FontDialog fontDialog = new Dialogs.FontDialog(fontDialogviewModel);
            // Making this window the owner keeps the font dialog tied to it while it is open.
            fontDialog.Owner = this;
            bool? isDone = fontDialog.ShowDialog();
            if ( (isDone != null) && (bool) isDone)
            {
                color = fontDialogviewModel.Color;
                font = fontDialogviewModel.Font;

                // Focus is checked again after the dialog closes. SetFocus is called before the
                // section is identified, and if the control no longer accepts input, the chosen
                // font and color are discarded.
                if (PageFooterUserControl.CanInsertField())
                {
                    PageFooterUserControl.SetFocus();
                    if (PageFooterUserControl.IsFocusOnLeft())
                    {
                        // The field and the view model are both updated: the field seeds the next
                        // dialog, and the view model carries the value back to the caller.
                        _leftPageFooterFont = font;
                        _leftPageFooterColor = color;

                        ViewModel.LeftPageFooterColor = _leftPageFooterColor;
                        ViewModel.LeftPageFooterFont = _leftPageFooterFont;
                    }

                    else if (PageFooterUserControl.IsFocusOnCenter())
                    {
                        _centerPageFooterFont = font;
                        _centerPageFooterColor = color;

                        ViewModel.CenterPageFooterColor = _centerPageFooterColor;
                        ViewModel.CenterPageFooterFont = _centerPageFooterFont;
                    }

                    else if (PageFooterUserControl.IsFocusOnRight())
                    {
                        _rightPageFooterFont = font;
                        _rightPageFooterColor = color;

                        ViewModel.RightPageFooterColor = _rightPageFooterColor;
                        ViewModel.RightPageFooterFont = _rightPageFooterFont;
                    }

                }

            }
        }
   
   
    }
}
