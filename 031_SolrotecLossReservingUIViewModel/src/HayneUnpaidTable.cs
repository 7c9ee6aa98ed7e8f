/*
 * Supplies the title and export identifier for unpaid results of the Hayne MLE models, on top of
 * UnpaidTable, whose constructor receives the segment and action. InternalTitle labels Frequency
 * tables as unreported claim counts and every other sub-type as unpaid, then passes the text
 * through AppendDiscountText. _ExportID maps each pairing of the four Hayne variants with Severity
 * or Frequency to its own unpaid export identifier.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class HayneUnpaidTable : UnpaidTable
    {
        public HayneUnpaidTable()
        {
        } // HayneUnpaidTable()

        public HayneUnpaidTable(Segment segment, Action<Table> action)
            : base(segment, action)
        {
        } // HayneUnpaidTable()

        #region protected members
        protected override string InternalTitle
        {
            get
            {
                // Only Frequency changes the label, and any other TableTypeEx reads as Unpaid. A
                // Severity table, for example, is titled "Hayne MLE Unpaid – <sub-model>,
                // <analysis>" before the discount step.
                var type = TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency
                    ? "Unreported Claim Count"
                    : "Unpaid";

                // The assembled text is handed to the base helper AppendDiscountText with true,
                // and its result is the final title.
                return AppendDiscountText($"Hayne MLE {type} – {GetSubModelName()}, {GetAnalysis()}", true);
            }
        } // InternalTitle

        /// <summary>
        /// For example, HayneMLE_BQ with Severity gives Hayne_BQ_Severity_Unpaid, and HayneMLE_HC
        /// with Frequency gives Hayne_HC_Frequency_Unpaid.
        /// </summary>
        protected override eDataObjectType _ExportID
        {
            get
            {
                eDataObjectType ExportTable = eDataObjectType.Not_Set;

                if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    ExportTable = eDataObjectType.Hayne_BQ_Severity_Unpaid;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    ExportTable = eDataObjectType.Hayne_BQ_Frequency_Unpaid;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    ExportTable = eDataObjectType.Hayne_CC_Severity_Unpaid;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    ExportTable = eDataObjectType.Hayne_CC_Frequency_Unpaid;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    ExportTable = eDataObjectType.Hayne_CL_Severity_Unpaid;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    ExportTable = eDataObjectType.Hayne_CL_Frequency_Unpaid;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    ExportTable = eDataObjectType.Hayne_HC_Severity_Unpaid;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    ExportTable = eDataObjectType.Hayne_HC_Frequency_Unpaid;
                }

                // Pairs outside the eight listed, such as a Mack sub-type, return Not_Set.
                return ExportTable;
            }
        } // ExportType
        #endregion
    }
}
