/*
 * Defines a table view model owned by a fixed placeholder segment, whose export identifier reports
 * the dummy data object type.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    using Prirebex.ViewModel;

    public class DummyTestViewModel : Table
    {
        public DummyTestViewModel()
        {
            SegmentOwner = new Segment("S1", "Dummy Segment Name", null);
        }

        protected override eDataObjectType _ExportID
        {
            get
            {
                return eDataObjectType.Dummy;
            }
        }
    }
}
