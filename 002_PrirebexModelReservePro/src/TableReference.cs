/*
 * Wraps a catalog item as a table reference, reading id, name, catalog reference and object type
 * from the item on each access and adding a segment tag supplied by the caller.
 */
namespace Prirebex.Model.ReservePro
{
    public class TableReference : Prirebex.Model.Interface.ITableReference
    {
        private Belnevan.Client.Common.CatalogItem ci;
        private string tag;
        public TableReference(Belnevan.Client.Common.CatalogItem ci, string tag)
        {
            this.ci = ci;
            this.tag = tag;
        }

        public CatalogItemReference CatalogRef
        {
            get { return ci.CatalogRef; }
        }

        public int Id => ci.Id;

        public string SegmentId => tag;

        public string Name => ci.Name;

        /// <summary>
        /// Settable only inside this assembly and not taken from the catalog item.
        /// </summary>
        public DataObjectStatus Status { get; internal set; }

        public DataObjectType ObjectType
        {
            get { return ci.DataObjectType; }
        }
    }
}
