/*
 * Shapes the Hayne MLE run-off table on top of RunOff. Its title names unpaid claim run-off, or
 * unreported claim count run-off for the Frequency kind. It cuts the row labels to the size of the
 * data and picks an export identifier from the method and kind.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    using System;
    using System.Linq;

    public class HayneRunOff : RunOff
    {
        /// <summary>
        /// The third format argument is placed before the sub-model and analysis in the text, e.g.
        /// "Hayne MLE Unpaid Claim Run-off – sub-model, analysis", and AppendDiscountText then adds
        /// its part.
        /// </summary>
        protected override string InternalTitle => this.AppendDiscountText(string.Format("Hayne MLE {2} – {0}, {1}", this.GetSubModelName(false), this.GetAnalysis(false), (this.TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency) ? "Unreported Claim Count Run-off" : "Unpaid Claim Run-off"), true);
        public HayneRunOff()
        {
        }

        public HayneRunOff(Segment segment, Action<Table> action) :
            base(segment, action)
        {
        }

        public override string[] RowHdrPart
        {
            get
            {
                // With no DataPart yet, the base labels are returned as they are.
                if (this.DataPart == null)
                {
                    return base.RowHdrPart;
                }

                // Unlike HayneCashFlow, no "Total" label is added: e.g. 12 base labels over an
                // 8-row DataPart yield only the first 8 labels.
                return base.RowHdrPart.Take(this.DataPart.GetLength(0)).ToArray();
            }
        }

        protected override eDataObjectType _ExportID
        {
            get
            {
                // Eight pairs map to run-off export IDs, one for each method (BQ, CC, CL, HC) and
                // kind (Severity, Frequency); unmatched combinations return Not_Set.
                var retVal = eDataObjectType.Not_Set;
                if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_BQ_Severity_RunOff;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_BQ_Frequency_RunOff;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_CC_Severity_RunOff;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_CC_Frequency_RunOff;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_CL_Severity_RunOff;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_CL_Frequency_RunOff;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_HC_Severity_RunOff;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_HC_Frequency_RunOff;
                }

                return retVal;
            }
        }
    }
}
