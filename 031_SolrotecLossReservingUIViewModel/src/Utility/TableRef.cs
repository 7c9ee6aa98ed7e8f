/*
 * Wraps a catalog item for display and exposes its name and ids.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    public class TableRef
    {
        private readonly Belnevan.Client.Common.CatalogItem _data;

        public TableRef(Belnevan.Client.Common.CatalogItem data)
        {
            _data = data;
        }

        /// <summary>
        /// Zero, which includes a missing item, gives null; otherwise the id modulo 1000, so 12034
        /// gives 34.
        /// </summary>
        public int? Id => Rpid == 0 ? (int?)null : Rpid % 1000;

        /// <summary>
        /// A missing item displays as a single space.
        /// </summary>
        public string TableName => _data != null ? _data.Name : " ";

        /// <summary>
        /// Returns the full id, unlike Id.
        /// </summary>
        public int GetId()
        {
            return Rpid;
        }

        private int Rpid => _data != null ? _data.Id : 0;

        public Belnevan.Client.Common.CatalogItem CatalogItem { get { return _data; } }

        public override string ToString()
        {
            return TableName;
        }
    }
}
