/*
 * Turns a catalog item and its exception into an error tree for display: the item's type, display
 * id and name, the exception message, and one child per column error. Column errors are read from
 * the exception's Data under the key "errors" as tuples of column id, column definition and
 * exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model;
using JetBrains.Annotations;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public class TemplateError
    {
        public TemplateError(CatalogItem ci, Exception exception)
        {
            Item = ci;
            Error = exception.Message;
            // A missing key or a value that is not enumerable leaves Details empty.
            var columnErrors = exception.Data["errors"] as IEnumerable;
            Details = columnErrors == null
                ? Enumerable.Empty<TemplateError>()
                : ConvertColumnErrors(columnErrors);
        }

        private TemplateError(int colId, string colName, Exception ex)
        {
            // Each column error is wrapped in a CatalogItem of type Unspecified, so the same
            // properties show the column's id and name.
            Item = new CatalogItem(colId, colName, DataObjectType.Unspecified);

            Error = ex.Message;
            Details = Enumerable.Empty<TemplateError>();
        }

        private IEnumerable<TemplateError> ConvertColumnErrors(IEnumerable columnErrors)
        {
            return columnErrors.Cast<Tuple<int, ColumnDefinition, Exception>>().Select(
                errorTuple => new TemplateError(errorTuple.Item1, errorTuple.Item2.Name, errorTuple.Item3));
        }


        private CatalogItem Item { get; set; }

        [UsedImplicitly]
        public DataObjectType DataObjectType => Item.DataObjectType;

        [UsedImplicitly]
        public int DisplayId => Item.DisplayId;

        [UsedImplicitly]
        public string Name => Item.Name;

        public string Error { get; private set; }
        public IEnumerable<TemplateError> Details { get; private set; }
    }
}
