/*
 * Top node of the export tree: a segment identified by a serializable tuple, holding category
 * nodes. Like them, its state raises no change notification.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class SegmentToExport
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

        public TupleXMLSerializable<string, string> SegmentTuple { get; set; }

        public ObservableCollection<CategoryToExport> CategoriesToExport { get; set; }
    }
}
