using Prism.Mvvm;

namespace Prirebex.ViewModel
{
    /// <summary>
    /// Exposes a table's title and header details by reading them from the wrapped ITableViewModel
    /// on each access. No value is cached, so every getter reflects the table's current state.
    /// </summary>
    class TableHeader : BindableBase, ITableHeaderModel
    {
        private ITableViewModel table;

        public string Title { get { return table.Title; } }
        public string TitleWithId { get { return table.TitleWithId; } }
        public string Description { get { return table.Header.Description; } }
        public string CompanyName { get { return table.Header.CompanyName; } }
        public string Evaluation { get { return table.Header.Evaluation; } }
    }
}
