/*
 * A named, typed table of cells tied to an input id; Data is created empty and can only be filled
 * in place.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class TableData
    {
        public TableData()
        {
            this.Data = new List<TableDataCell>();
        }

        public int InputId { get; set; }
        public string TableName { get; set; }
        public string TableType { get; set; }
        public IList<TableDataCell> Data { get; private set; }
    }
}
