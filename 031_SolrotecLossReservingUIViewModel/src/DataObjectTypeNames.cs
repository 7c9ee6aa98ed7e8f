using Prirebex.Model;

namespace Solrotec.LossReserving.UI.ViewModel
{
    // Names under which callers read catalogue and table-definition types; each stands for the
    // DataObjectType value that the catalogue (XEngine) and the table definitions carry.

    public static class DataObjectTypes
    {
        /// <summary>
        /// An exhibit in the catalogue.
        /// </summary>
        public const DataObjectType TableUIExhibit = DataObjectType.Exhibit;
    }

    public static class CatalogDataObjectType
    {
        public const DataObjectType Exhibit = DataObjectType.Exhibit;
    }

    public static class RpObjectEnum
    {
        /// <summary>
        /// The catalogue's exhibit tables.
        /// </summary>
        public const DataObjectType Table = DataObjectType.Exhibit;
    }

    public static class TableTypes
    {
        /// <summary>
        /// The table type that a user-defined input's definition carries.
        /// </summary>
        public const DataObjectType AutoSelectedTable = DataObjectType.UserDefinedObject;
    }
}
