/*
 * Collects the validation details reported for one catalog item and summarises them. Message shows
 * the single most important detail plus a count of the rest. Severity reports the highest severity
 * value, falling back to Warning when there are no details. OrderedDetails sorts all details for
 * display using a three-key comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Newtonsoft.Json;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public class TableError
    {
        public CatalogItem Original { get; set; }

        public IList<TableErrorDetail> Details { get; set; }

        /// <summary>
        /// Picks the detail with the greatest Severity value, breaking ties by the lower Priority
        /// number. Because the comparisons are strict, the earliest detail wins a full tie. For
        /// example, if the details are (severity 1, priority 2), (severity 2, priority 5) and
        /// (severity 2, priority 1), the third one is chosen and the result is "its message (+2
        /// more)".
        /// </summary>
        public string Message
        {
            get
            {
                if (this.Details == null || this.Details.Count == 0)
                {
                    return string.Empty;
                }

                TableErrorDetail firstDetail = this.Details[0];

                if (this.Details.Count == 1)
                {
                    return firstDetail.Message;
                }

                for (int i = 1; i < this.Details.Count; i++)
                {
                    TableErrorDetail currentDetail = this.Details[i];

                    if (currentDetail.Severity > firstDetail.Severity)
                    {
                        firstDetail = currentDetail;
                    }
                    else if (currentDetail.Severity == firstDetail.Severity && currentDetail.Priority < firstDetail.Priority)
                    {
                        firstDetail = currentDetail;
                    }
                }

                return string.Format("{0} (+{1} more)", firstDetail.Message, this.Details.Count-1);
            }
        }

        /// <summary>
        /// Compares ascending by Severity, then Priority, then Message using the culture-aware
        /// string CompareTo.
        /// </summary>
        private static int DetailComparison(TableErrorDetail x, TableErrorDetail y)
        {
            int retval = x.Severity.CompareTo(y.Severity);
            if (retval == 0)
            {
                retval = x.Priority.CompareTo(y.Priority);
            }

            if (retval == 0)
            {
                retval = x.Message.CompareTo(y.Message);
            }

            return retval;
        }

        private static IComparer<TableErrorDetail> detailComparer = Comparer<TableErrorDetail>.Create(DetailComparison);
        public IEnumerable<TableErrorDetail> OrderedDetails
        {
            get
            {
                // Sorts ascending, so the lowest severity comes first, the reverse of the
                // preference Message uses. Unlike Message and Severity, this property does not
                // guard against a null Details list.
                return this.Details.OrderBy(d => d, detailComparer);
            }
        }

        public TableErrorSeverity Severity
        {
            get
            {
                if (this.Details == null || this.Details.Count == 0)
                {
                    // An item with no details still reports Warning rather than any lower value.
                    return TableErrorSeverity.Warning;
                }

                return this.Details.Max(d=>d.Severity);
            }
        }
    }

    public class TableErrorDetail
    {
        public int Priority { get; set; }
        public TableErrorSeverity Severity { get; set; }
        public string Message { get; set; }
    }
}
