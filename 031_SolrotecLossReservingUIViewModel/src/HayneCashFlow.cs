/*
 * Supplies the Hayne MLE cash-flow table on top of CashFlow. It builds a title from the sub-model
 * name, the analysis and whether the table holds claim counts or amounts. It cuts the row labels
 * to the size of the data and adds a total label. It also picks an export identifier from the
 * method and the severity/frequency kind, while data storage and calculation stay in CashFlow.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class HayneCashFlow : CashFlow
    {
        /// <summary>
        /// Placeholder {2} comes first in the text, so the result reads "Hayne MLE Cash Flow –
        /// sub-model, analysis", or "Claim Count Flow" when TableTypeEx is Frequency; the formatted
        /// text is then passed to AppendDiscountText with true.
        /// </summary>
        protected override string InternalTitle => this.AppendDiscountText(string.Format("Hayne MLE {2} – {0}, {1}", this.GetSubModelName(false), this.GetAnalysis(false), (this.TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency) ? "Claim Count Flow" : "Cash Flow"), true);
        public HayneCashFlow()
        {
        }

        public HayneCashFlow(Segment segment, Action<Table> action) :
            base(segment, action)
        {
        }

        public override string[] RowHdrPart
        {
            get
            {
                // Before DataPart_1 exists there is nothing to size the labels against, so the
                // unchanged base labels are returned.
                if (this.DataPart_1 == null)
                {
                    return base.RowHdrPart;
                }  

                // Keeps one label per data row, then appends a "Total" label; e.g. 12 base labels
                // over a 10-row DataPart_1 give 10 labels plus "Total", and if the base has fewer
                // labels than rows, Take returns all of them.
                var rowHdrs =  new List<string>(base.RowHdrPart.Take(this.DataPart_1.GetLength(0)));
                rowHdrs.Add("Total");
                return rowHdrs.ToArray();
            }
        }

        protected override eDataObjectType _ExportID
        {
            get
            {
                // Each of the eight method/kind pairs (BQ, CC, CL, HC with Severity or Frequency)
                // maps to its own cash-flow export ID; any other combination leaves Not_Set.
                var retVal = eDataObjectType.Not_Set;
                if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_BQ_Severity_CashFlow;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_BQ_Frequency_CashFlow;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_CC_Severity_CashFlow;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_CC_Frequency_CashFlow;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_CL_Severity_CashFlow;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_CL_Frequency_CashFlow;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_HC_Severity_CashFlow;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_HC_Frequency_CashFlow;
                }

                return retVal;
            }
        }
    }
}
