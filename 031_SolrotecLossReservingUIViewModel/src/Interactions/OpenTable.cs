/*
 * Prism notification asking for a catalog table to be opened in a given segment. The table and
 * segment are fixed at construction, and the settable Handled flag lets a receiver record that it
 * has acted on the request.
 */
using Belnevan.Client.Common;
using Prism.Interactivity.InteractionRequest;

namespace Solrotec.LossReserving.UI.ViewModel.Interactions
{
    public class OpenTable : Notification
    {
        private readonly CatalogItem _navigationElement;
        private readonly Segment _segment;

        public OpenTable(CatalogItem navigationElement, Segment segment)
        {
            _navigationElement = navigationElement;
            _segment = segment;
        }

        public CatalogItem Table
        {
            get
            {
                return _navigationElement;
            }
        }

        public Segment Segment
        {
            get
            {
                return _segment;
            }
        }

        public bool Handled { get; set; }
    }
}
