/*
 * Holds a formula token whose resolved form is tracked in FixedToken. Built from a single name, it
 * resolves to itself at once. Built from a table name and category, it starts unresolved.
 */
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public class DeferredReference : FormulaToken
    {
        public DeferredReference(string user) : base(user)
        {
            FixedToken = this;
        }

        public DeferredReference(string tableName, DataObjectCategory category) : base(tableName)
        {
            Category = category;
            FixedToken = null;
        }

        /// <summary>
        /// This is null only after the table-name constructor runs. The setter is private, so no
        /// other code shown here assigns it.
        /// </summary>
        public FormulaToken FixedToken { get; private set; }
    }
}
