/*
 * Builds a column template from a dynamic definition by adding header text, hidden and read-only
 * flags, totals and statistics to the base data template.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public partial class TemplateProcessor : ITemplateProcessor
    {
        private ColumnTemplate CreateColumnTemplate(dynamic def)
        {
            ColumnTemplate columnTemplate = CreateDataTemplate<ColumnTemplate>(def);
            // A null header gives an empty Header; header ["Paid", "Loss"] gives two lines.
            columnTemplate.Header = string.Join(Environment.NewLine, GetStrings(def.header));
            // Both flags fall back to false when the definition leaves them out.
            columnTemplate.Hidden = GetBoolean(def.hidden, false);
            columnTemplate.IsReadOnly = GetBoolean(def.readOnly, false);

            columnTemplate.TotalingType = GetTotalingType(def.totals);
            columnTemplate.Statistics = GetStatistics(def.stats);

            return columnTemplate;
        }        

        private IEnumerable<string> GetStrings(dynamic header)
        {
            if (header == null)
                yield break;

            IEnumerable items = header as IEnumerable;
            // A header that is not enumerable yields nothing, and null entries are skipped.
            if (items != null)
                foreach (var item in items)
                    if (item != null)
                        yield return item.ToString();
        }
    }
}
