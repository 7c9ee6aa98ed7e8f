using Prirebex.Model;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    /// <summary>
    /// A table of the table library (input, method, report or exhibit) by its kind and catalog id;
    /// footnotes are kept per table.
    /// </summary>
    public class TableIdentifier
    {
        public TableIdentifier(DataObjectType tableType, int id)
        {
            TableType = tableType;
            Id = id;
        }

        public DataObjectType TableType { get; }

        public int Id { get; }
    }
}
