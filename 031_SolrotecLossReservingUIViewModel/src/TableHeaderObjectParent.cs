using System;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// What a <see cref="TableHeaderObject"/> reads from the table it heads: the table's current
    /// title (read again on every refresh) and its segment.
    /// </summary>
    public class TableHeaderObjectParent
    {
        private readonly Func<string> _getTitle;

        public TableHeaderObjectParent(Func<string> getTitle)
        {
            _getTitle = getTitle;
        }

        public string Title => _getTitle() ?? string.Empty;

        public Segment Segment { get; set; }
    }
}
