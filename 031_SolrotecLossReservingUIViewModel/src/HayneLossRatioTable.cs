/*
 * Gives the Hayne MLE ultimate loss-ratio table its title and export identifier, while data and
 * calculation come from LossRatioTable. The title switches to claim-ratio wording based on the
 * analysis text, and the export ID comes from the method and severity/frequency pair.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
    using System;

    public class HayneLossRatioTable : LossRatioTable
    {
        /// <summary>
        /// Unlike the other Hayne tables, the wording is chosen by comparing the analysis name with
        /// "Incremental Frequency" using exact, case-sensitive string equality, not by TableTypeEx;
        /// any other analysis name gets the loss-ratio title, and both forms then go through
        /// AppendDiscountText.
        /// </summary>
        protected override string InternalTitle => this.AppendDiscountText(this.GetAnalysis(false) == "Incremental Frequency" ? string.Format("Hayne MLE Ultimate Claim Ratios (Count ÷ Exposures) – {0}, {1}", this.GetSubModelName(false), this.GetAnalysis(false)) : string.Format("Hayne MLE Ultimate Loss Ratios – {0}, {1}", this.GetSubModelName(false), this.GetAnalysis(false)), true);
        public HayneLossRatioTable()
        {
        }

        /// <summary>
        /// Passes the segment and action straight to LossRatioTable; no Hayne-specific setup
        /// happens here.
        /// </summary>
        public HayneLossRatioTable(Segment segment, Action<Table> action) :
            base(segment, action)
        {
        }

        protected override eDataObjectType _ExportID
        {
            get
            {
                // Only the eight pairs of BQ, CC, CL or HC with Severity or Frequency map to a
                // loss-ratio export ID; every other TableType/TableTypeEx combination returns
                // Not_Set.
                var retVal = eDataObjectType.Not_Set;
                if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_BQ_Severity_LossRatio;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_BQ_Frequency_LossRatio;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_CC_Severity_LossRatio;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_CC_Frequency_LossRatio;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_CL_Severity_LossRatio;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_CL_Frequency_LossRatio;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_HC_Severity_LossRatio;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_HC_Frequency_LossRatio;
                }

                return retVal;
            }
        }
    }
}
