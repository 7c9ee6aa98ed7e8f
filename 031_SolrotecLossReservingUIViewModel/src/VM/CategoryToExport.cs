/*
 * One category node in the export tree, holding its options and its expansion and selection state.
 * Its setters raise no change notification, so views are not refreshed when code changes them.
 */
using Belnevan.Client.Common.Interaction;
using System.Collections.ObjectModel;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class CategoryToExport
    {
        private bool _IsSelected;

        public bool IsNodeExpanded { get; set; }

        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
            }
        }

        public string Category { get; set; }

        public ObservableCollection<CategoryOption> OptionsToExport { get; set; }
    }
}
