/*
 * Holds the options for an Excel export. The constructor restores the formatting option and
 * segment selection saved on the project, and it exposes the project's segments as a bindable
 * selectable collection. It wraps the ordered segments and marks those whose UID matches a saved
 * id. When the project has exactly one segment, that segment is selected. SelectedSegments is
 * computed from the selection flags on every read, so it reflects the current check state.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Prirebex.ViewModel;
using System.ComponentModel;
using System.Windows.Data;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.Export
{
    /// <summary>
    /// With the NonShared policy, MEF creates a new instance for each import, so every use starts
    /// from the saved selection and no edits are shared.
    /// </summary>
    [Export(typeof(ExportToExcelOptionsViewModel))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class ExportToExcelOptionsViewModel : BindableBase
    {
        private readonly SelectableItemsCollection<Segment> _segments;
        private ExportToExcelFormattingOption _formattingOption;
        private List<ListItemVM> _allItems;

        [ImportingConstructor]
        public ExportToExcelOptionsViewModel(ProjectController controller, List<ListItemVM> allItems)
        {
            ProjectController = controller;

            _formattingOption = ProjectController.ProjectVM.ExportToExcelOptionsSelection.FormattingOption;

            _segments = new SelectableItemsCollection<Segment>(ProjectController.ProjectVM.OrderedSegments);
            foreach (var id in ProjectController.ProjectVM.ExportToExcelOptionsSelection.Segments)
            {
                // Saved ids are compared to segment UIDs as strings, and an id with no matching
                // segment is skipped. SingleOrDefault throws if two segments share one UID.
                var segment = _segments.SingleOrDefault(s => s.Item.UID == id.ToString());
                if (segment != null) segment.IsSelected = true;
            }

            // If there is only one segment, we automatically select it:
            if (_segments.Count == 1)
            {
                _segments[0].IsSelected = true;
            }

            _allItems = allItems;
        }

        public ProjectController ProjectController { get; }

        public ICollectionView Segments
        {
            get
            {
                // Returns WPF's default view for the wrapped collection, so any sorting or
                // filtering set on it is shared by every binding to that collection.
                var view = CollectionViewSource.GetDefaultView(_segments);
                return view;
            }
        }

        public List<Segment> SelectedSegments
        {
            get
            {
                return _segments.Where(selectableItem => selectableItem.IsSelected).Select(selectableItem => selectableItem.Item).ToList();
            }
        }


        public ExportToExcelFormattingOption FormattingOption
        {
            get { return _formattingOption; }
            set
            {
                _formattingOption = value;
                // The change notification lets bindings refresh. The new value is not written back
                // to the project's saved selection here.
                OnPropertyChanged(() => FormattingOption);
            }
        }

        public List<ListItemVM> AllItems
        {
            get { return _allItems; }
            set { _allItems = value; }
        }
    }
}
