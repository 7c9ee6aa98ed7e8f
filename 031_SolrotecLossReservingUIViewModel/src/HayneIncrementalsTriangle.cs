/*
 * Chooses an Excel export identity for a Hayne incrementals triangle and writes it out as two
 * tables. The _ExportID property reads the inherited TableType and TableTypeEx values. It maps
 * each of eight pairs, made of four Hayne method variants times severity or frequency, to a
 * matching incrementals ID. RenderToExcel switches on that ID and passes the single-argument
 * overload the mean-incrementals ID, then the standard-deviation ID, for the same variant. If the
 * pair matches none of the eight, nothing is written.
 */
#region using

using System;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Enums;
using TableExtension = Solrotec.LossReserving.UI.ViewModel.TableExtension;

#endregion

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Declares no fields of its own, so the state that drives export comes from
    /// IncrementalsTriangle.
    /// </summary>
    public class HayneIncrementalsTriangle
        : IncrementalsTriangle
    {
        #region Constructors

        /// <summary>
        /// Does no setup beyond the base parameterless constructor.
        /// </summary>
        public HayneIncrementalsTriangle()
        {
        }

        /// <summary>
        /// Passes the segment and the table callback to the base constructor and sets nothing else.
        /// </summary>
        public HayneIncrementalsTriangle(Segment segment, Action<Table> action)
            : base(segment, action)
        {
        }

        #endregion // Constructors


        #region Private Properties

        protected override eDataObjectType _ExportID
        {
            get
            {
                // Stays Not_Set when no branch matches, for example a non-Hayne table type, or a
                // Hayne type paired with a TableTypeEx other than Severity or Frequency.
                var retValue = eDataObjectType.Not_Set;

                // Each branch tests both values together. For example, HayneMLE_CC with Frequency
                // fails the first three tests and yields Hayne_CC_Frequency_Incrementals. No two
                // branches test the same pair, so at most one can match and their order does not
                // change the result.
                if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retValue = eDataObjectType.Hayne_BQ_Severity_Incrementals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retValue = eDataObjectType.Hayne_BQ_Frequency_Incrementals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retValue = eDataObjectType.Hayne_CC_Severity_Incrementals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retValue = eDataObjectType.Hayne_CC_Frequency_Incrementals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retValue = eDataObjectType.Hayne_CL_Severity_Incrementals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retValue = eDataObjectType.Hayne_CL_Frequency_Incrementals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retValue = eDataObjectType.Hayne_HC_Severity_Incrementals;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retValue = eDataObjectType.Hayne_HC_Frequency_Incrementals;
                }

                return retValue;
            }
        }

        #endregion // Private Properties


        #region Public Methods

        public override bool RenderToExcel()
        {
            // Reads _ExportID once per call. For Not_Set, or any value without a case, no overload
            // call is made.
            switch (_ExportID)
            {
                case eDataObjectType.Hayne_BQ_Severity_Incrementals:
                    // The mean table is written before the standard-deviation table, and every
                    // case below keeps that order.
                    RenderToExcel(eDataObjectType.Hayne_BQ_Severity_Incrementals_Mean_Incrementals);
                    RenderToExcel(eDataObjectType.Hayne_BQ_Severity_Incrementals_Standard_Deviation_Incrementals);
                    break;
                case eDataObjectType.Hayne_BQ_Frequency_Incrementals:
                    RenderToExcel(eDataObjectType.Hayne_BQ_Frequency_Incrementals_Mean_Incrementals);
                    RenderToExcel(eDataObjectType.Hayne_BQ_Frequency_Incrementals_Standard_Deviation_Incrementals);
                    break;
                case eDataObjectType.Hayne_CC_Severity_Incrementals:
                    RenderToExcel(eDataObjectType.Hayne_CC_Severity_Incrementals_Mean_Incrementals);
                    RenderToExcel(eDataObjectType.Hayne_CC_Severity_Incrementals_Standard_Deviation_Incrementals);
                    break;
                case eDataObjectType.Hayne_CC_Frequency_Incrementals:
                    RenderToExcel(eDataObjectType.Hayne_CC_Frequency_Incrementals_Mean_Incrementals);
                    RenderToExcel(eDataObjectType.Hayne_CC_Frequency_Incrementals_Standard_Deviation_Incrementals);
                    break;
                case eDataObjectType.Hayne_CL_Severity_Incrementals:
                    RenderToExcel(eDataObjectType.Hayne_CL_Severity_Incrementals_Mean_Incrementals);
                    RenderToExcel(eDataObjectType.Hayne_CL_Severity_Incrementals_Standard_Deviation_Incrementals);
                    break;
                case eDataObjectType.Hayne_CL_Frequency_Incrementals:
                    RenderToExcel(eDataObjectType.Hayne_CL_Frequency_Incrementals_Mean_Incrementals);
                    RenderToExcel(eDataObjectType.Hayne_CL_Frequency_Incrementals_Standard_Deviation_Incrementals);
                    break;
                case eDataObjectType.Hayne_HC_Severity_Incrementals:
                    RenderToExcel(eDataObjectType.Hayne_HC_Severity_Incrementals_Mean_Incrementals);
                    RenderToExcel(eDataObjectType.Hayne_HC_Severity_Incrementals_Standard_Deviation_Incrementals);
                    break;
                case eDataObjectType.Hayne_HC_Frequency_Incrementals:
                    RenderToExcel(eDataObjectType.Hayne_HC_Frequency_Incrementals_Mean_Incrementals);
                    RenderToExcel(eDataObjectType.Hayne_HC_Frequency_Incrementals_Standard_Deviation_Incrementals);
                    break;            
            }

            // Returns true whether or not a case matched, so callers cannot tell from the result
            // whether anything was written.
            return true;
        }

        #endregion // Public Methods
    }
    
}
