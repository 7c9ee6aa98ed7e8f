/*
 * Supplies the title and export identifier for a table of outliers from the Hayne MLE models, on
 * top of OutlierTable, to which the constructor with a segment and an action forwards.
 * InternalTitle combines the sub-model name and the analysis. _ExportID turns the pair of
 * TableType and TableTypeEx into one of eight outlier export identifiers.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class HayneOutlierTable : OutlierTable
    {
        /// <summary>
        /// Composed on every read, so the title follows any later change in what GetSubModelName
        /// and GetAnalysis report.
        /// </summary>
        protected override string InternalTitle
        {
            get
            {
                return $"Hayne MLE Outliers – {GetSubModelName()}, {GetAnalysis()}";
            }
        }

        public HayneOutlierTable()
        {

        } // HayneOutlierTable()

        public HayneOutlierTable(Segment segment, Action<Table> action)
            : base(segment, action)
        {

        } // HayneOutlierTable()

        /// <summary>
        /// Picks the identifier from four Hayne MLE variants (BQ, CC, CL, HC) crossed with two
        /// sub-types (Severity, Frequency). For example, HayneMLE_CC with Frequency gives
        /// Hayne_CC_Frequency_Outlier.
        /// </summary>
        protected override eDataObjectType _ExportID
        {
            get
            {
                eDataObjectType ExportTable = eDataObjectType.Not_Set;

                if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    ExportTable = eDataObjectType.Hayne_BQ_Severity_Outlier;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    ExportTable = eDataObjectType.Hayne_BQ_Frequency_Outlier;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    ExportTable = eDataObjectType.Hayne_CC_Severity_Outlier;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    ExportTable = eDataObjectType.Hayne_CC_Frequency_Outlier;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    ExportTable = eDataObjectType.Hayne_CL_Severity_Outlier;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    ExportTable = eDataObjectType.Hayne_CL_Frequency_Outlier;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    ExportTable = eDataObjectType.Hayne_HC_Severity_Outlier;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    ExportTable = eDataObjectType.Hayne_HC_Frequency_Outlier;
                }

                // Any other combination, such as a non-Hayne TableType or a Mack sub-type, falls
                // through to Not_Set.
                return ExportTable;
            }
        } // ExportID
    } // HayneOutlierTable class
} // end namespace
