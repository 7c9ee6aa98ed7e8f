
/*
 * Holds the cash-flow percentile statistics of one method table, or of an aggregation when there
 * is no owning segment, with row and column headers built from project settings. Data arrives from
 * the matlab model through a key-value dictionary whose keys combine a segment prefix with mapped
 * names. After each load, the labels are rebuilt to match the received row count. The same key
 * scheme writes the headers back out and also serves as the project storage format. Setting the
 * data matrix or the total vector also splits it into three slices.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

//all methods tables and dev adj tables derive from Table
using SyvaLio;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class CashFlow : Table
    {
        #region Public Properties ..................
        /// <summary>
        /// Falls back to Year when no project settings are available, giving Calendar and Year on
        /// two lines.
        /// </summary>
        public override string TopLeftCorner
        {
            get
            {
                ProjectSettings settings = this.ProjectSettings;
                string periodName = settings != null ? settings.ExposurePeriodDisplayName : "Year";
                return "Calendar\n" + periodName;
            }
        }
        //cashflow property names need to match the code in the matlab model
        public virtual string[] RowHdrPart { get; private set; }
        public string[] ColumnHeaderPart { get; private set; }
        double[,] _dataPart;
        /// <summary>
        /// Setting the matrix also rebuilds three column slices: columns 0 to 1, column 2, and 3
        /// through GetUpperBound(1), the last column index, which is 14 for the default 15-column
        /// matrix.
        /// </summary>
        public double[,] DataPart
        {
            get { return _dataPart; }
            set 
            {
                _dataPart = value;
                DataPart_1 = _dataPart.GetSubMatrix(0, 1);
                DataPart_2 = _dataPart.GetSubMatrix(2, 2);
                DataPart_3 = _dataPart.GetSubMatrix(3, _dataPart.GetUpperBound(1));
            }
        }
        public double[,] DataPart_1 { get; private set; }
        public double[,] DataPart_2 { get; private set; }
        public double[,] DataPart_3 { get; private set; }

        double[] _dataPartTotal;
        /// <summary>
        /// The total vector is sliced like the matrix columns for its first and last parts; the
        /// last part runs from index 3 to GetUpperBound(0).
        /// </summary>
        public double[] DataPartTotal
        {
            get { return _dataPartTotal; }
            set 
            {
                _dataPartTotal = value;
                DataPartTotal_1 = _dataPartTotal.GetSubRow(0, 1);
                DataPartTotal_2 = _dataPartTotal.GetSubRow(2, -1);
                DataPartTotal_3 = _dataPartTotal?.GetSubRow(3, _dataPartTotal.GetUpperBound(0));
            }
        }
        public double[] DataPartTotal_1 { get; private set; }
        public double[] DataPartTotal_2 { get; private set; }
        public double[] DataPartTotal_3 { get; private set; }
        #endregion

        #region Public Methods ...................
        public CashFlow():base()
        {
        }
        public CashFlow(Segment theMyLOB, Action<Table> initAction):base(theMyLOB, initAction)
        {
            this.SetToDefaultValues();
            this.CalculationsON = true;
        }
        /// <summary>
        /// Aggregations, which have no SegmentOwner, always export as Aggregation_Cash_Flow.
        /// Otherwise the method table type picks the matching cash-flow export type, and any type
        /// not listed yields Not_Set.
        /// </summary>
        protected override eDataObjectType _ExportID
        {
            get
            {
                return (null == SegmentOwner) ? eDataObjectType.Aggregation_Cash_Flow : 
                    TableExtension.GetTableTypeEnum(this) == TableExtension.eMethodTableTypes.PaidCL ? eDataObjectType.PaidCL_Cash_Flow :
                    TableExtension.GetTableTypeEnum(this) == TableExtension.eMethodTableTypes.IncdCL ? eDataObjectType.IncdCL_Cash_Flow :
                    TableExtension.GetTableTypeEnum(this) == TableExtension.eMethodTableTypes.PaidBF ? eDataObjectType.PaidBF_Cash_Flow :
                    TableExtension.GetTableTypeEnum(this) == TableExtension.eMethodTableTypes.IncdBF ? eDataObjectType.IncdBF_Cash_Flow :
                    TableExtension.GetTableTypeEnum(this) == TableExtension.eMethodTableTypes.PaidCC ? eDataObjectType.PaidCC_Cash_Flow :
                    TableExtension.GetTableTypeEnum(this) == TableExtension.eMethodTableTypes.IncdCC ? eDataObjectType.IncdCC_Cash_Flow :
                    TableExtension.GetTableTypeEnum(this) == TableExtension.eMethodTableTypes.Mack_Paid_Ultimate ? eDataObjectType.Mack_PU_Cashflow :
                    TableExtension.GetTableTypeEnum(this) == TableExtension.eMethodTableTypes.Mack_Paid_Time_Horizon ? eDataObjectType.Mack_PTH_Cashflow :
                    TableExtension.GetTableTypeEnum(this) == TableExtension.eMethodTableTypes.PaidGL ? eDataObjectType.PaidGL_Cash_Flow :
                    TableExtension.GetTableTypeEnum(this) == TableExtension.eMethodTableTypes.Summary ?  eDataObjectType.Summary_Cash_Flow :
                    eDataObjectType.Not_Set; 
            }
        }
        /// <summary>
        /// Headers and a NaN-filled matrix of RowHdrPart.Length rows by 15 columns are built only
        /// when project settings exist, but the total vector is reset to 15 NaNs either way.
        /// </summary>
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            ProjectSettings settings = this.ProjectSettings;
            if (settings != null)
            {
                ColumnHeaderPart = ObjectManager.ProjectStructure.LiveCalculations.PercColHeaderProcessor(settings.Percentiles);
                RowHdrPart = ObjectManager.ProjectStructure.LiveCalculations.ExpdateExtrapWTotalProcessor(this.GetDateFormatForTables(), this.AsOfDate, 0, true); //row header uses the calender format for dates
                DataPart = NovusShapeConversions.N_NewMatrix<double>(RowHdrPart.Length, 15, Double.NaN); 
            }
            DataPartTotal = (NovusTypeConversions.VectorSetToDefaultValues<double>(Double.NaN, 15));
        }
        //matlab code output:
        //{Segment # } indicates that we can have up to 3 segments (kernels)
        //{PERC_COL_HDR,'PAID_CF_EXTRAP_DATE_TOTAL', 'INCD_CF_EXTRAP_DATE_TOTAL'} is row headers for each triange
        //{'PERC_COL_HDR'} is a common set of column headers for all methods for all kernels
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string name = null;
            string entry = null;

            // Each key carries the prefix for SegmentIndex, and AddOrUpdate replaces any existing
            // entry. Both the paid and incurred date-total keys are written from the same
            // RowHdrPart.
            name = Utilities.CreateLOBPrefix(SegmentIndex) + "PERC_COL_HDR";
            entry = ColumnHeaderPart.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(name, entry);

            name = Utilities.CreateLOBPrefix(SegmentIndex) + "PAID_CF_EXTRAP_DATE_TOTAL";
            entry = RowHdrPart.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(name, entry);

            name = Utilities.CreateLOBPrefix(SegmentIndex) + "INCD_CF_EXTRAP_DATE_TOTAL";
            entry = RowHdrPart.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(name, entry);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }
        //Update private column and row headers for the array that we have received from the service provider.
        public void UpdateLabels(int Length)
        {
            // Length is the row count just received, passed to the row header builder so the
            // headers match the new matrix; without project settings, nothing changes.
            ProjectSettings settings = this.ProjectSettings;
            if (settings != null)
            {
                ColumnHeaderPart = ObjectManager.ProjectStructure.LiveCalculations.PercColHeaderProcessor(settings.Percentiles);
                RowHdrPart = ObjectManager.ProjectStructure.LiveCalculations.ExpdateExtrapWTotalProcessor(this.GetDateFormatForTables(), this.AsOfDate, Length, true); //row header uses the calender format for dates
            }
        }
        //We had to do this because cash flow sometimes is executed locally and retries remotly because of asssertion.
        public bool LoadFromMatlabResults2(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex, bool runLocal = true)
        {
            // RunLocal must be set before loading because LoadFromMatlabResults passes it to
            // GetMapName when building the key names.
            RunLocal = runLocal;
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }
        //Controls the mapping between project data and matlab model data.
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string name = null;
            string entry = null;
            // Aggregations use an underscore and method tables use Method when the mapped key
            // names are built.
            string segString = (null == SegmentOwner) ? @"_" : @"Method";
            name = Utilities.CreateLOBPrefix(SegmentIndex) + TableExtension.GetMapName(this, segString, @"CashFlowsStats", true, true, RunLocal);
            // A missing key leaves the current matrix and labels untouched; the same holds for the
            // total vector below.
            if (KVPInfo.ContainsKey(name))
            {
                entry = KVPInfo[name];
                DataPart = CalsavexMatlabFormatConversions.DoubleMatrixFromString(entry);
                //We cannot just refresh the lable since we don't know
                //if it has changed until we see what is received from the service.
                UpdateLabels(DataPart == null ? 0: DataPart.GetLength(0)); 
            }
            name = Utilities.CreateLOBPrefix(SegmentIndex) + TableExtension.GetMapName(this, segString, @"CashFlowsStatsTotal", true, true, RunLocal);
            if (KVPInfo.ContainsKey(name))
            {
                entry = KVPInfo[name];
                DataPartTotal = entry.N_FromRowVectorString<double>();
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        //Call the base and then refresh the labels
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            // Labels are refreshed before recalculating, sized from the current DataPart row
            // count.
            RefreshLabels();
            return base.ReCalculate(OverrideDirtyFlag);
        }

        //Update the labels based on the current dat aavailable and current method.
        public override void RefreshLabels()
        {
            ProjectSettings settings = this.ProjectSettings;
            if (settings != null)
            {
                ColumnHeaderPart = ObjectManager.ProjectStructure.LiveCalculations.PercColHeaderProcessor(settings.Percentiles);
                // A null matrix counts as zero rows.
                RowHdrPart = ObjectManager.ProjectStructure.LiveCalculations.ExpdateExtrapWTotalProcessor(this.GetDateFormatForTables(), this.AsOfDate, DataPart == null ? 0 : DataPart.GetLength(0), true);
                VMBase.Resync(()=>ColumnHeaderPart);
                VMBase.Resync(()=>RowHdrPart);
            }
        }
        //Clear out all the data fromthe table
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Resets headers and data to their NaN defaults before the base clears its own service
            // data.
            SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project storage reuses the matlab key scheme, so saved projects load back through
            // LoadFromMatlabResults.
            return AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Only the data matrix and total vector are stored, under the same names passed to
            // GetMapName in LoadFromMatlabResults; the headers are not stored.
            serializer.Serialize(() => DataPart, "CashFlowsStats");
            serializer.Serialize(() => DataPartTotal, "CashFlowsStatsTotal");
        }
        #endregion

        #region Overrides to Base class..............
        protected override string InternalTitle
        {
            get 
            { 
                // The title is the model name, Cash Flow, a dash, then the source and sub-model
                // names; simulation options and keywords are appended afterwards.
                var title = String.Format("{0} Cash Flow – {1}{2}",
                   GetModelName(), GetSourceName(true), GetSubModelName(true));

                return AppendKeywords(AppendSimOptions(title), true, true);
            }

        }
        #endregion
    }
}
