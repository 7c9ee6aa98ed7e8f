/*
 * Carries one data field's catalog table reference, table definition, field position and data
 * category as plain settable properties.
 */
using Prirebex.Model.Interface;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
    internal class DataFieldDescriptor
    {
        public CatalogItem TableRef { get; set; }

        public TableDefinition TableDef { get; set; }

        public int FieldIndex { get; set; }

        public DataObjectCategory Category { get; set; }
    }
}
