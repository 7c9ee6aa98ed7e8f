/*
 * Code-behind for a grid-based view bound to a ScalarViewModel. It intercepts the Return key in
 * one grid cell. It refreshes the view's composite title when a user-defined object update event
 * matches the view model's catalog reference. Title-related properties are read from the view
 * model, falling back to an empty string when DataContext is not a ScalarViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.Views.Behaviors;

using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Shared;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for ScalarView.xaml
    /// </summary>
    public partial class ScalarView : DeterministicViewBase, ISupportTitle
    {

        public ScalarView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Only Return pressed while the current cell is at row 1, column 0 is intercepted: the
        /// cell is deactivated and the key's default handling is cancelled. Other keys and cells
        /// pass through unchanged.
        /// </summary>
        private void gridControl_CurrentCellPreviewKeyDown(object sender, GridCellKeyEventArgs args)
        {
            if (args.Key == Key.Return)
            {
                GridCurrentCell gridCC = gridControl.CurrentCell;

                int rowIndex = gridCC.RowIndex;
                int column = gridCC.ColumnIndex;

                if (rowIndex == 1 && column == 0)
                {
                    gridCC.Deactivate();
                    args.Cancel = true;
                }
            }
        }
        public string ObjectType
        {
            get { return "Data"; }
        }

        /// <summary>
        /// Null whenever DataContext is unset or of another type, so callers below check for null
        /// before use.
        /// </summary>
        ScalarViewModel ViewModel
        {
            get { return DataContext as ScalarViewModel; }
        }
        public string SegmentName
        {
            get
            {
                if (ViewModel != null)
                {
                    return ViewModel.SegmentName;
                }
                return string.Empty;
            }
        }

        protected override void UpdateUserDefinedObjectName(UserDefinedObjectUpdatedEventArgs args)
        {
            if (ViewModel == null)
            {
                return;
            }

            Prirebex.Model.CatalogItemReference catRef = ViewModel.GetCatalogRef();
            if (catRef == null)
            {
                return;
            }
            // Ids are compared by their last three digits only. For example, RPID 12345 and event
            // Id 7345 both give 345, so they match.
            if ((catRef.RPID % 1000) != (args.Id % 1000))
            {
                return;// this is not an event intended for our view
            }

            CompositeTitle = ViewModel.CompositeTitleWithId;
        }
    }
}
