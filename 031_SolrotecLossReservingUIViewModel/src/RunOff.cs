/*
 * Holds a run-off statistics grid whose rows are extrapolated dates and whose columns are
 * statistics, for a method table or, with no owning segment, for an aggregation. Assigning
 * DataPart also cuts the grid into three slices, exposed as DataPart_1 to DataPart_3. The row
 * labels are recomputed from the grid's row count on every read. Results arrive through
 * LoadFromMatlabResults under the RunoffStats map name, while AddToMatlabInput sends only labels;
 * project save and load reuse those same two paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Belnevan.Client.Common;
using SyvaLio;



namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// This is part of the run-off tab collectively and is similar to a summary table.
    /// </summary>
    
    public class RunOff : Table
    {
        /// <summary>
        /// Mack tables choose the wording by table type: Mack_Paid_Ultimate gives "Unpaid Claim"
        /// and the other Mack types give "Claim Development Result". Other tables give "Unpaid
        /// Claim" when they are ultimate or Hayne tables. The wording is format argument 3, placed
        /// after the model name; e.g. a model name X gives "X Unpaid Claim Run-off – " followed by
        /// the source and sub-model text.
        /// </summary>
        protected override string InternalTitle
        {
            get
            {
                string ultimateOrReserve;
                if (TableTypeEx == TableExtension.eMethodTableTypesEx.Mack)
                {
                    ultimateOrReserve = TableType == TableExtension.eMethodTableTypes.Mack_Paid_Ultimate ? "Unpaid Claim" : "Claim Development Result";
                }
                else
                {
                    ultimateOrReserve = GetIsUltimate() || GetIsHayne() ? "Unpaid Claim" : "Claim Development Result";
                }
                
                string title = string.Format("{0} {3} Run-off – {1}{2}", GetModelName(), GetSourceName(true), GetSubModelName(true), ultimateOrReserve);
                return AppendKeywords(AppendSimOptions(title), true, true);
            }
        }

        /// <summary>
        /// Corner label over the row headers: "Calendar", a line break, then the exposure period
        /// display name, or "Year" when no project settings exist.
        /// </summary>
        public override string TopLeftCorner
        {
            get
            {
                var projectSettings = ProjectSettings;
                return "Calendar\n" + (projectSettings != null ? projectSettings.ExposurePeriodDisplayName : "Year");
            }
        }

        public string[] ColumnHeaderPart { get; private set; }

        /// <summary>
        /// Slices of DataPart, recomputed only when DataPart is assigned, so changes made inside
        /// the existing array do not reach them.
        /// </summary>
        public double[,] DataPart_1 { get; private set; }
        public double[,] DataPart_2 { get; private set; }
        public double[,] DataPart_3 { get; private set; }

        private double[,] _dataPart=null;
        public double[,] DataPart
        {
            //Values|Values|Values|Values|Values|Values|Values|Values|Values|Values|Values|Values|Values|Values|Values
            //Values|Values|Values|Values|Values|Values|Values|Values|Values|Values|Values|Values|Values|Values|Values

            //Values|Values|Values|FINAL |-----------last date projected-------|
            // all | Q1   | Q2   | Q3   | Mean   1%  5%  10% 25% 75%  90% 95% 99%
            //|----||-----||-----||------||-----------------------------------|
            // Q1   
            // Q2   
            // Q3   

            get
            {
                return _dataPart;
            }
            set
            {
                _dataPart = value;

                if(_dataPart != null)
                {
                    // The three slices come from the index pairs 0–1, 2–2 and 3 to the last column
                    // index; e.g. with 15 columns the third slice spans 3 to 14. Assigning null
                    // keeps the previous slices.
                    DataPart_1 = _dataPart.GetSubMatrix(0, 1);
                    DataPart_2 = _dataPart.GetSubMatrix(2, 2);
                    DataPart_3 = _dataPart.GetSubMatrix(3, _dataPart.GetUpperBound(1));
                }
            }
        }

        public virtual string[] RowHdrPart
        {
            get
            {
                // Computed on each read rather than stored, so the labels follow the grid's
                // current row count (0 when there is no grid) together with the date format and
                // AsOfDate.
                var dataLength = DataPart?.GetLength(0) ?? 0;
                return ObjectManager.ProjectStructure.LiveCalculations.ExpdateExtrapWTotalProcessor(GetDateFormatForTables(), AsOfDate, dataLength, false);
            }
        }

        public double[] DataPartTotal { get; set; }

        /// <summary>
        /// Basic constructor
        /// </summary>
        public RunOff() { }

        /// <summary>
        /// BAsic constructor assigned to a segment
        /// </summary>
        /// <param name="theMyLOB"></param>
        public RunOff(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
            
            SetToDefaultValues();
        }

        
        /// <summary>
        /// No owner gives the aggregation identifier, each listed table type maps to its run-off
        /// identifier, and any other type gives Not_Set.
        /// </summary>
        protected override eDataObjectType _ExportID
        {
            get
            {
                if (SegmentOwner == null)
                {
                    return eDataObjectType.Aggregation_RunOff;
                }

                var tableType = TableExtension.GetTableTypeEnum(this);

                switch (tableType)
                {
                    case TableExtension.eMethodTableTypes.PaidCL:
                        return eDataObjectType.PaidCL_RunOff;

                    case TableExtension.eMethodTableTypes.IncdCL:
                        return eDataObjectType.IncdCL_RunOff;

                    case TableExtension.eMethodTableTypes.PaidBF:
                        return eDataObjectType.PaidBF_RunOff;

                    case TableExtension.eMethodTableTypes.IncdBF:
                        return eDataObjectType.IncdBF_RunOff;

                    case TableExtension.eMethodTableTypes.PaidCC:
                        return eDataObjectType.PaidCC_RunOff;

                    case TableExtension.eMethodTableTypes.IncdCC:
                        return eDataObjectType.IncdCC_RunOff;

                    case TableExtension.eMethodTableTypes.Summary:
                        return eDataObjectType.Summary_RunOff;

                    case TableExtension.eMethodTableTypes.Mack_Paid_Ultimate:
                        return eDataObjectType.Mack_PU_RunOff;

                    case TableExtension.eMethodTableTypes.Mack_Paid_Time_Horizon:
                        return eDataObjectType.Mack_PTH_RunOff;

                    case TableExtension.eMethodTableTypes.PaidGL:
                        return eDataObjectType.PaidGL_RunOff;

                    default:
                        return eDataObjectType.Not_Set;
                }
            }
        }

        /// <summary>
        /// The values are mapping to the assumption live calculations.  Numbers are dependent on
        /// dates of assumptions.
        /// </summary>
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            var projectSettings = ProjectSettings;

            if (projectSettings != null)
            {
                ColumnHeaderPart = ObjectManager.ProjectStructure.LiveCalculations.PercColHeaderProcessor(projectSettings.Percentiles);
                // RowHdrPart is read before DataPart is replaced, so the new row count comes from
                // the labels for the grid that is current at that moment (length 0 when there is
                // none yet). The grid gets 15 NaN columns, and the setter refreshes the slices.
                // Nothing is rebuilt without project settings.
                DataPart = SyvaLio.NovusShapeConversions.N_NewMatrix<double>(RowHdrPart.Length, 15, double.NaN);
            }
        }

        /// <summary>
        /// Converts the column and row headers to strings so they can be passed into
        /// the Matlab engine.
        /// </summary>
        /// <returns></returns>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            //PercentileColumnHeader
            var KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + "PERC_COL_HDR";
            // Only labels go out: the percentile headers, and the same row labels under both the
            // paid and the incurred extrapolated-date keys; the grid is not written here.
            var KVPValue = SyvaLio.CalsavexMatlabFormatConversions.N_ToRowVectorString(ColumnHeaderPart);
            KVPInfo.AddOrUpdate(KVPKey, KVPValue);

            //RowHeader
            KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + "PAID_RO_EXTRAP_DATE";
            KVPValue = SyvaLio.CalsavexMatlabFormatConversions.N_ToRowVectorString(RowHdrPart);
            KVPInfo.AddOrUpdate(KVPKey, KVPValue);

            KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + "INCD_RO_EXTRAP_DATE";
            KVPValue = SyvaLio.CalsavexMatlabFormatConversions.N_ToRowVectorString(RowHdrPart);
            KVPInfo.AddOrUpdate(KVPKey, KVPValue);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Updates the percentile column headers.
        /// </summary>
        /// <param name="Length"></param>
        public void UpdateLabels(int Length)
        {
            // Only the percentile column headers are rebuilt; the row labels need no update
            // because RowHdrPart is computed on each read.
            var projectSettings = ProjectSettings;
            if (projectSettings != null)
                ColumnHeaderPart = ObjectManager.ProjectStructure.LiveCalculations.PercColHeaderProcessor(projectSettings.Percentiles);
        }

        public bool LoadFromMatlabResults2(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex, bool runLocal = true)
        {
            // Sets RunLocal, which chooses the key name GetMapName builds for loading, then loads.
            RunLocal = runLocal;
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Takes the results from the Calculation and pulls out the values into local variables.
        /// </summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var methodOrArray = SegmentOwner != null ? "Method" : "_";

            var KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(methodOrArray, "RunoffStats", true, true, RunLocal);
            // When the key is present, the grid is replaced through the setter, which also re-cuts
            // the three slices; without it the current grid and labels stay.
            if (KVPInfo.ContainsKey(KVPKey))
            {
                var KVPvalue = KVPInfo[KVPKey];
                DataPart = SyvaLio.CalsavexMatlabFormatConversions.DoubleMatrixFromString(KVPvalue);
                UpdateLabels(DataPart?.GetLength(0) ?? 0);
            }
            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override void RefreshLabels()
        {
            // Resync is given the computed row labels as they stand; then the column headers are
            // rebuilt and resynced when project settings exist.
            Resync(() => RowHdrPart);
            var projectSettings = ProjectSettings;
            if (projectSettings != null)
            {
                ColumnHeaderPart = ObjectManager.ProjectStructure.LiveCalculations.PercColHeaderProcessor(projectSettings.Percentiles);
                Resync(() => ColumnHeaderPart);
            }

        }

        /// <summary>
        /// Wipes out service provided datapart and datapart total 
        /// </summary>
        /// <param name="includeAssumptions"></param>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Resets for any value of includeAssumptions, then lets the base clear its own data.
            SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        /// <summary>
        /// For projects only
        /// </summary>
        /// <param name="KVPInfo"></param>
        /// <param name="SegmentIndex"></param>
        /// <returns></returns>
        public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project saving stores the same label keys that the calculation input receives.
            return AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// For projects only
        /// </summary>
        /// <param name="KVPInfo"></param>
        /// <param name="SegmentIndex"></param>
        /// <returns></returns>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project loading reads the grid through the results path, using the current RunLocal.
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// RunOff Serialization
        /// </summary>
        /// <param name="isLoading">True if loading from service or project file</param>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Only the grid is serialized, under the same base name as the results key; isLoading
            // is not consulted.
            serializer.Serialize(() => DataPart, "RunoffStats");
        }
    }
}
