/*
 * Code-behind for a MEF-exported user control, created anew for each import, that hosts a
 * Syncfusion grid. A selection handler turns the picked item into an equality filter on the grid's
 * third visible column, or clears that column's filters. When the DataContext changes, the new
 * view model's ProjectVM is passed to the "RefConverter" resource.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Views.Converters;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Data;
using FilterType = Syncfusion.Linq.FilterType;

namespace Solrotec.LossReserving.UI.Controls
{
    [Export("ExhibitDefaultsOverview", typeof (UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ExhibitDefaultsOverview : UserControl
    {
        public ExhibitDefaultsOverview()
        {
            this.InitializeComponent();
        }

        #region Event Handler

        protected void FilterChanged(object sender, SelectionChangedEventArgs args)
        {
            // Only AddedItems[0] is used, and an empty add list, as when the selection is cleared,
            // removes every filter on column index 2.
            if (args.AddedItems.Count == 0)
            {
                this.Grid.VisibleColumns[2].Filters.Clear();
            }
            else
            {
                // Overwriting slot 0 instead of adding keeps a single equality predicate, so a new
                // pick replaces the filter rather than stacking on it.
                var predicate = new FilterPredicate()
                {
                    FilterType = FilterType.Equals,
                    FilterValue = args.AddedItems[0]
                };
                // The first pick finds no slot 0 yet, so it adds one.
                if (this.Grid.VisibleColumns[2].Filters.Count == 0)
                    this.Grid.VisibleColumns[2].Filters.Add(predicate);
                else
                    this.Grid.VisibleColumns[2].Filters[0] = predicate;
            }
        }

        #endregion

        #region Overrides

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (ReferenceEquals(e.Property, DataContextProperty))
            {
				// If the resource is missing or has another type, the cast gives null and the
				// update is skipped.
				ExhibitReferenceTextConverter converter = this.FindResource("RefConverter") as ExhibitReferenceTextConverter;
				if (converter != null)
				{
					// A context that is not an ExhibitAutoSelectionOverviewViewModel sets
					// ProjectVM to null.
					converter.ProjectVM = (e.NewValue as ExhibitAutoSelectionOverviewViewModel)?.ProjectVM;
				}
            }
        }

        #endregion
    }
}
