using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Syncfusion.Windows.Tools.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Printing;
using Solrotec.LossReserving.UI.Common.Helpers;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.ComponentModel;
using Solrotec.LossReserving.UI.Views.Printing.PrintingHelper;
using Solrotec.LossReserving.UI.Views.Dialogs;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    public partial class PageSetupWindow
    {
        #region Internal Members - Fields

        private System.Drawing.Font _leftPageHeaderFont;
        private System.Drawing.Font _leftPageFooterFont;
        private System.Drawing.Font _centerPageHeaderFont;
        private System.Drawing.Font _centerTableTitleFont;
        private System.Drawing.Font _centerTableDataFont;
        private System.Drawing.Font _centerTableFootnoteFont;
        private System.Drawing.Font _centerPageFooterFont;
        private System.Drawing.Font _rightPageHeaderFont;
        private System.Drawing.Font _rightPageFooterFont;

        private System.Drawing.Color _leftPageHeaderColor;
        private System.Drawing.Color _leftPageFooterColor;
        private System.Drawing.Color _centerPageHeaderColor;
        private System.Drawing.Color _centerTableTitleColor;
        private System.Drawing.Color _centerTableDataColor;
        private System.Drawing.Color _centerTableFootnoteColor;
        private System.Drawing.Color _centerPageFooterColor;
        private System.Drawing.Color _rightPageHeaderColor;
        private System.Drawing.Color _rightPageFooterColor;

        private List<PrintingLevelViewModel> _printLevelItems;

        #endregion

        #region Construction
        /// <summary>
        /// Create dialog given a view model
        /// </summary>
        /// <param name="viewModel">The view model to use.</param>
        public PageSetupWindow(PrintingPageSetupViewModel viewModel)
        {
            InitializeComponent();
            this.Unloaded += OnUnload;

            // The grid's print-level list is held directly and is not copied.
            _printLevelItems = viewModel.PrintingLevels;

            // Cache off the non-data fonts, because the control used to manipulate them
            // doesn't provide all the attributes we need to access
            _leftPageHeaderFont = viewModel.LeftPageHeaderFont;
            _leftPageFooterFont = viewModel.LeftPageFooterFont;
            _centerPageHeaderFont = viewModel.CenterPageHeaderFont;
            _centerTableTitleFont = viewModel.CenterTableTitleFont;
            _centerTableDataFont = viewModel.CenterTableDataFont;
            _centerTableFootnoteFont = viewModel.CenterTableFootnoteFont;
            _centerPageFooterFont = viewModel.CenterPageFooterFont;
            _rightPageHeaderFont = viewModel.RightPageHeaderFont;
            _rightPageFooterFont = viewModel.RightPageFooterFont;

            // Cache off the colors of non-data fonts, because the control used to manipulate them
            // doesn't provide all the attributes we need to access
            _leftPageHeaderColor = viewModel.LeftPageHeaderColor;
            _leftPageFooterColor = viewModel.LeftPageFooterColor;
            _centerPageHeaderColor = viewModel.CenterPageHeaderColor;
            _centerTableTitleColor = viewModel.CenterTableTitleColor;
            _centerTableDataColor = viewModel.CenterTableDataColor;
            _centerTableFootnoteColor = viewModel.CenterTableFootnoteColor;
            _centerPageFooterColor = viewModel.CenterPageFooterColor;
            _rightPageHeaderColor = viewModel.RightPageHeaderColor;
            _rightPageFooterColor = viewModel.RightPageFooterColor;

            // Initialize the focus for the page title text boxes
            PageHeaderUserControl.ResetFocus();
            TableTitleUserControl.ResetFocus();
            TableDataUserControl.ResetFocus();
            TableFootnoteUserControl.ResetFocus();
            PageFooterUserControl.ResetFocus();

            // Page and Table tab controls are on first tab at startup
            InsertFieldsButton3.IsEnabled = false;
            InsertFieldsButton5.IsEnabled = false;

            // Header styling is applied only once the grid model exists. Setting it on Model
            // before ModelLoaded would act on a model that has not been created yet.
            PrintLevelGrid.ModelLoaded += delegate
                                          {
                                              PrintLevelGrid.Model.HeaderStyle.TextWrapping = TextWrapping.Wrap;
                                              PrintLevelGrid.Model.HeaderStyle.TextTrimming = TextTrimming.None;
                                              PrintLevelGrid.Model.HeaderStyle.TextMargins = new Syncfusion.Windows.Controls.Cells.CellMarginsInfo(10, 3, 10, 3);
                                              PrintLevelGrid.Model.HeaderStyle.HorizontalAlignment = HorizontalAlignment.Center;
                                              PrintLevelGrid.Model.Options.CurrentCellBorder = Brushes.Black;
                                              PrintLevelGrid.Model.Options.CurrentCellBorderWidth = 1;
                                              // Row 0 is resized after wrapping is turned on, so a
                                              // header that wraps onto several lines is tall
                                              // enough to show all of them.
                                              PrintLevelGrid.Model.ResizeRowsToFit(GridRangeInfo.Row(0), GridResizeToFitOptions.None);
                                          };

            PrintLevelGrid.ItemsSourceChanged += delegate
                                                 {
                                                     // Only an ICollectionView source gets the
                                                     // CurrentChanged hook. For any other source this
                                                     // handler does nothing, and only the SelectedItems
                                                     // handler below keeps the view in step.
                                                     var collectionView = PrintLevelGrid.ItemsSource as System.ComponentModel.ICollectionView;
                                                     if (collectionView == null)
                                                         return;
                                                     // A new handler is attached each time ItemsSource
                                                     // changes, and earlier views are never unsubscribed.
                                                     // A view that is assigned again therefore fires one
                                                     // handler per assignment.
                                                     collectionView.CurrentChanged += delegate
                                                                                      {
                                                                                          PrintLevelGrid.SelectedItem = collectionView.CurrentItem;
                                                                                      };
                                                 };

            PrintLevelGrid.SelectedItems.CollectionChanged += delegate
                                                              {
                                                                  // GetDefaultView returns the shared default view for
                                                                  // the source. Moving its current item raises
                                                                  // CurrentChanged, which sets SelectedItem to the
                                                                  // same object again.
                                                                  var collectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(PrintLevelGrid.ItemsSource);
                                                                  if (collectionView != null)
                                                                      collectionView.MoveCurrentTo(PrintLevelGrid.SelectedItem);
                                                              };

            // Set the DataContext for bindings to work, after the grid handlers above, so the
            // bound level view's current item (a level just added) selects its row.
            DataContext = viewModel;
        }

        #endregion

        #region OnUnload

        /// <summary>
        /// Handles cleaning up the window when it close.
        /// </summary>
        /// <param name="sender">The object calling this method.</param>
        /// <param name="e">The routed event arguments.</param>
        private void OnUnload(object sender, RoutedEventArgs e)
        {
            // Clears the tab control's drag state so no dragged item or source object stays
            // referenced after the window unloads.
            TabControlExt.DragSourceObject = null;
            TabControlExt.DraggedItem = null;
            // Children are disposed at Background priority. This lets pending unload and layout
            // work finish before the controls are torn down.
            Dispatcher.InvokeAsync(() =>
                                              {
                                                  DisposeHelper.DisposeAllChildren(this);
                                              }, System.Windows.Threading.DispatcherPriority.Background);


        }

        #endregion

        #region Public Interface - Fields

        /// <summary>
        /// Get the project view model
        /// </summary>
        public ProjectViewModel ProjectViewModel
        {
            get
            {
                // This returns the project from the global ObjectManager, not from the view model
                // passed to this dialog.
                return ObjectManager.Instance.ProjectModel;
            }
        }

        /// <summary>
        /// Get the view model, but type specific
        /// </summary>
        public PrintingPageSetupViewModel ViewModel
        {
            get
            {
                return (PrintingPageSetupViewModel)DataContext;
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// OK Button Handler
        /// </summary>
        /// <param name="sender">Sender that invoked this method.</param>
        /// <param name="e">Event data for this event.</param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The cached fonts and colours are written to the project only on OK. Cancel closes
            // the dialog without this step, so the project keeps its earlier values. The other
            // settings are bound through DataContext and are not handled here.
            ProjectViewModel.PrintingPageTitlesItem.LeftPageHeaderFont = _leftPageHeaderFont;
            ProjectViewModel.PrintingPageTitlesItem.LeftPageFooterFont = _leftPageFooterFont;
            ProjectViewModel.PrintingPageTitlesItem.CenterPageHeaderFont = _centerPageHeaderFont;
            ProjectViewModel.PrintingPageTitlesItem.CenterTableTitleFont = _centerTableTitleFont;
            ProjectViewModel.PrintingPageTitlesItem.CenterTableDataFont = _centerTableDataFont;
            ProjectViewModel.PrintingPageTitlesItem.CenterTableFootnoteFont = _centerTableFootnoteFont;
            ProjectViewModel.PrintingPageTitlesItem.CenterPageFooterFont = _centerPageFooterFont;
            ProjectViewModel.PrintingPageTitlesItem.RightPageHeaderFont = _rightPageHeaderFont;
            ProjectViewModel.PrintingPageTitlesItem.RightPageFooterFont = _rightPageFooterFont;

            ProjectViewModel.PrintingPageTitlesItem.LeftPageHeaderColor = _leftPageHeaderColor;
            ProjectViewModel.PrintingPageTitlesItem.LeftPageFooterColor = _leftPageFooterColor;
            ProjectViewModel.PrintingPageTitlesItem.CenterPageHeaderColor = _centerPageHeaderColor;
            ProjectViewModel.PrintingPageTitlesItem.CenterTableTitleColor = _centerTableTitleColor;
            ProjectViewModel.PrintingPageTitlesItem.CenterTableDataColor = _centerTableDataColor;
            ProjectViewModel.PrintingPageTitlesItem.CenterTableFootnoteColor = _centerTableFootnoteColor;
            ProjectViewModel.PrintingPageTitlesItem.CenterPageFooterColor = _centerPageFooterColor;
            ProjectViewModel.PrintingPageTitlesItem.RightPageHeaderColor = _rightPageHeaderColor;
            ProjectViewModel.PrintingPageTitlesItem.RightPageFooterColor = _rightPageFooterColor;

            // DialogResult must be set before Close so ShowDialog returns true to the caller.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Determines whether [is page titles tab selected].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is page titles tab selected]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsPageTitlesTabSelected()
        {
            // Throws if no tab is selected, because SelectedItem would be null.
            return TabControlExt.SelectedItem.Equals(PageTitlesTab);
        }

        /// <summary>
        /// Determines whether [is table titles titles tab selected].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is table titles titles tab selected]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsTableTitlesTitlesTabSelected()
        {
            return TabControlExt.SelectedItem.Equals(TableTitlesTab);
        }

        /// <summary>
        /// Handles constructing the list of fields and allowing user to select. Then inserts
        /// the selected field into the control that can currently accept it.
        /// </summary>
        /// <param name="sender">The object calling this method.</param>
        /// <param name="e">The event arguments routed to this event.</param>
        private void InsertFieldsButton_Click(object sender, RoutedEventArgs e)
        {
            // The target is chosen by first checking the header or title control, then the footer
            // or footnote control. The same order is checked again after the picker closes, so the
            // field goes into the control that offered the list.
            List<string> fields;
            // Build the appropriate list of fields, based on the active control focus
            if (IsPageTitlesTabSelected())
            {
                if (PageHeaderUserControl.CanInsertField())
                    fields = VariableFieldsHelper.GetPageHeaderFields();
                else if (PageFooterUserControl.CanInsertField())
                    fields = VariableFieldsHelper.GetPageFooterFields();
                else
                    return;
            }
            else if (IsTableTitlesTitlesTabSelected())
            {
                if (TableTitleUserControl.CanInsertField())
                    fields = VariableFieldsHelper.GetTableTitleFields();
                else if (TableFootnoteUserControl.CanInsertField())
                    fields = VariableFieldsHelper.GetGlobalTableFootnoteFields();
                else
                    return;
            }
            else
                return;

            var dialog = new SelectFieldWindow(new PrintingSelectFieldViewModel(fields));
            var result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                var fieldName = dialog.ViewModel.SelectedField;
                // Fields are inserted as "&[Name]"; for example, "Date" becomes "&[Date]". Text
                // that reads these titles later has to recognise this form.
                fieldName = String.Format("&[{0}]", fieldName);

                if (IsPageTitlesTabSelected())
                {
                    if (PageHeaderUserControl.CanInsertField())
                        PageHeaderUserControl.InsertField(fieldName);
                    else if (PageFooterUserControl.CanInsertField())
                        PageFooterUserControl.InsertField(fieldName);
                }
                else if (IsTableTitlesTitlesTabSelected())
                {
                    if (TableTitleUserControl.CanInsertField())
                        TableTitleUserControl.InsertField(fieldName);
                    else if (TableFootnoteUserControl.CanInsertField())
                        TableFootnoteUserControl.InsertField(fieldName);
                }
            }
        }

        /// <summary>
        ///  Handles the event when the 'Set Font' button is clicked. Shows the font selection dialog
        /// allowing user to select the font to be applied to the selected line.
        /// </summary>
        /// <param name="sender">The object calling this method.</param>
        /// <param name="e">The event arguments routed to this event.</param>
        private void SetFontButton_Click(object sender, RoutedEventArgs e)
        {
            // If no left, centre or right box has focus, the font dialog opens with a null font
            // and black.
            var font = default(System.Drawing.Font);
            var color = System.Drawing.Color.Black;

            if (IsPageTitlesTabSelected())
            {
                if (PageHeaderUserControl.HasFocus())
                {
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
                else if (PageFooterUserControl.HasFocus())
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
            }
            else
                return;

            var viewModel = new FontDialogViewModel(font, color, true);
            var result = new FontDialog(viewModel) { Owner = this }.ShowDialog();
            if (result.HasValue && result.Value)
            {
                // An explicit cast is used here; the other handlers assign viewModel.Color
                // directly.
                color = (System.Drawing.Color)viewModel.Color;
                font = viewModel.Font;

                if (IsPageTitlesTabSelected())
                {
                    if (PageHeaderUserControl.HasFocus())
                    {
                        // Focus is moved back to the control before the left, centre or right box
                        // is checked again. This is done because the modal font dialog took focus
                        // away.
                        PageHeaderUserControl.SetFocus();
                        if (PageHeaderUserControl.IsFocusOnLeft())
                        {
                            _leftPageHeaderFont = font;
                            _leftPageHeaderColor = color;
                            // The cached field and the view model are both updated. The field is
                            // what OK saves to the project, and the view model updates the
                            // bindings in the dialog.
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
                    else if (PageFooterUserControl.HasFocus())
                    {
                        PageFooterUserControl.SetFocus();
                        if (PageFooterUserControl.IsFocusOnLeft())
                        {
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

        /// <summary>
        /// Handles the event when the 'Set Title Font' button is clicked. Shows the font selection dialog
        /// allowing user to select the font to be applied to the table title.
        /// </summary>
        /// <param name="sender">The object calling this method.</param>
        /// <param name="e">The event arguments routed to this event.</param>
        private void SetTitleFontButton_Click(object sender, RoutedEventArgs e)
        {
            System.Drawing.Font font = _centerTableTitleFont;
            System.Drawing.Color color = _centerTableTitleColor;

            var viewModel = new FontDialogViewModel(font, color, true);
            var result = new FontDialog(viewModel) { Owner = this }.ShowDialog();
            if (result.HasValue && result.Value)
            {
                color = viewModel.Color;
                font = viewModel.Font;

                _centerTableTitleFont = font;
                _centerTableTitleColor = color;
                ViewModel.CenterTableTitleColor = _centerTableTitleColor;
                ViewModel.CenterTableTitleFont = _centerTableTitleFont;

            }
        }

        /// <summary>
        /// Handles the event when the 'Set Data Table Font' button is clicked. Shows the font selection dialog
        /// allowing user to select the font to be applied to the table data.
        /// </summary>
        /// <param name="sender">The object calling this method.</param>
        /// <param name="e">The event arguments routed to this event.</param>
        private void SetDataTableFontButton_Click(object sender, RoutedEventArgs e)
        {
            System.Drawing.Font font = _centerTableDataFont;
            // Data font colour always starts as black, whatever colour is cached, and the false
            // flag passed to the dialog differs from the other font buttons; an accepted dialog
            // keeps the stored data colour.
            System.Drawing.Color color = System.Drawing.Color.Black;

            var viewModel = new FontDialogViewModel(font, color, false);
            var result = new FontDialog(viewModel) { Owner = this }.ShowDialog();
            if (result.HasValue && result.Value)
            {
                font = viewModel.Font;

                _centerTableDataFont = font;
                ViewModel.CenterTableDataColor = _centerTableDataColor;
                ViewModel.CenterTableDataFont = _centerTableDataFont;

            }
        }

        /// <summary>
        /// Handles the event when the 'Set Footnote Font' button is clicked. Shows the font selection dialog
        /// allowing user to select the font to be applied to the table footnote.
        /// </summary>
        /// <param name="sender">The object calling this method.</param>
        /// <param name="e">The event arguments routed to this event.</param>
        private void SetFootnoteFontButton_Click(object sender, RoutedEventArgs e)
        {
            System.Drawing.Font font = _centerTableFootnoteFont;
            System.Drawing.Color color = _centerTableFootnoteColor;

            var viewModel = new FontDialogViewModel(font, color, true);
            var result = new FontDialog(viewModel) { Owner = this }.ShowDialog();
            if (result.HasValue && result.Value)
            {
                color = viewModel.Color;
                font = viewModel.Font;

                _centerTableFootnoteFont = font;
                _centerTableFootnoteColor = color;
                ViewModel.CenterTableFootnoteColor = _centerTableFootnoteColor;
                ViewModel.CenterTableFootnoteFont = _centerTableFootnoteFont;

            }
        }

        /// <summary>
        /// Handles the event when the selected tab in the main control changes.
        /// </summary>
        /// <param name="sender">The object calling this method.</param>
        /// <param name="e">The event arguments routed to this event.</param>
        private void TabControlExt_SelectedItemChangedEvent(object sender, SelectedItemChangedEventArgs e)
        {
            // Each tab puts focus on its first editable box, so Insert Field and Set Font have a
            // target right away.
            if (Equals(e.NewSelectedItem, PageTitlesTab))
            {
                PageHeaderUserControl.SetLeftTextBoxFocus();
            }
            else if (Equals(e.NewSelectedItem, TableTitlesTab))
            {
                TableTitleUserControl.SetCenterTextBoxFocus();
            }
        }

        #region Event Handler for PageHeaderControl and PageFooterControl to keep focus

        /// <summary>
        /// Header and footer are exclusive. Focus in one clears the other, so CanInsertField and
        /// HasFocus pick only one control, and only that control's buttons are enabled.
        /// </summary>
        private void PageHeaderUserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clear the selection in the page footer controls
            PageFooterUserControl.ResetFocus();
            InsertFieldsButton1.IsEnabled = true;
            InsertFieldsButton2.IsEnabled = false;
            SetFontButton1.IsEnabled = true;
            SetFontButton2.IsEnabled = false;
        }

        private void PageFooterUserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clear the selection in the page header controls
            PageHeaderUserControl.ResetFocus();
            InsertFieldsButton1.IsEnabled = false;
            InsertFieldsButton2.IsEnabled = true;
            SetFontButton1.IsEnabled = false;
            SetFontButton2.IsEnabled = true;
        }

        #endregion

        #region Event Handler for TableTitleControl, TableDataControl and TableFootnoteControl to keep focus
        private void TableTitleUserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clear the selection in the table data and table footnote controls
            TableDataUserControl.ResetFocus();
            TableFootnoteUserControl.ResetFocus();
            InsertFieldsButton3.IsEnabled = true;
            InsertFieldsButton5.IsEnabled = false;
        }

        /// <summary>
        /// The data section takes no variable fields, so both table Insert Field buttons are
        /// disabled while it has focus.
        /// </summary>
        private void TableDataUserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clear the selection in the table title and table footnote controls
            TableTitleUserControl.ResetFocus();
            TableFootnoteUserControl.ResetFocus();
            InsertFieldsButton3.IsEnabled = false;
            InsertFieldsButton5.IsEnabled = false;
        }

        private void TableFootnoteUserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clear the selection in the table title and table data controls
            TableTitleUserControl.ResetFocus();
            TableDataUserControl.ResetFocus();
            InsertFieldsButton3.IsEnabled = false;
            InsertFieldsButton5.IsEnabled = true;
        }
        #endregion
        #endregion

        
    }
}
