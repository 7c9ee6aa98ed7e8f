/*
 * Holds a grid of ultimate loss ratio statistics by exposure period, plus a totals row, for one
 * method table or, when there is no owning segment, for an aggregation. Row labels come from the
 * project's live calculations and column labels from the project percentiles. UpdateLabels
 * refreshes both and returns the period count that SetToDefaultValues uses to size a NaN-filled
 * grid of 15 columns. AddToMatlabInput writes the data out as prefixed key/value strings, and
 * LoadFromMatlabResults reads results back under the same base key names. Project save and load
 * reuse these two paths, so project files and calculation inputs share one key layout.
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
    /// The loss ratio table that is used by the method.
    /// </summary>
    public class LossRatioTable : Table
    {
        /// <summary>
        /// The title joins the model, source and sub-model names, then simulation options and
        /// keywords are appended; e.g. a model name X gives "X Ultimate Loss Ratios – " followed by
        /// the source and sub-model text.
        /// </summary>
        protected override string InternalTitle
        {
            get
            {
                string title = string.Format("{0} Ultimate Loss Ratios – {1}{2}", GetModelName(), GetSourceName(true), GetSubModelName(true));
                return AppendKeywords(AppendSimOptions(title), true, true);
            }
        }

        /// <summary>
        /// Row labels as produced by ExpDateTotProcessor; UpdateLabels replaces the whole array
        /// rather than editing it, except that it may overwrite the first entry with "Prior".
        /// </summary>
        public string[] RowHdrPart { get; private set; }

        /// <summary>
        /// Percentile column labels built from the project settings' Percentiles; UpdateLabels
        /// leaves them unchanged when no project settings are available.
        /// </summary>
        public string[] ColumnHeaderPart { get; private set; }

        /// <summary>
        /// Statistics grid, NaN-filled by default with one row per exposure period and 15 columns;
        /// loading results replaces it with whatever shape the parsed string holds.
        /// </summary>
        public double[,] DataPart { get; set; }

        /// <summary>
        /// Totals row of 15 values, NaN by default, stored and loaded under the LossRatioStatsTotal
        /// base name.
        /// </summary>
        public double[] DataPartTotal { get; set; }

        private string _lossType = string.Empty;
        private string _lossTypeTotal = string.Empty;

        /// <summary>
        /// Basic constructor
        /// </summary>
        public LossRatioTable() { }

        /// <summary>
        /// Basic constructor that has assignments for the Segment
        /// </summary>
        /// <param name="theMyLOB"></param>
        public LossRatioTable(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
            SetToDefaultValues();
        }

        /// <summary>
        /// Picks the export identifier: a table with no owning segment is an aggregation table,
        /// otherwise the method table type selects the matching loss-ratio identifier, and any type
        /// not listed yields Not_Set.
        /// </summary>
        protected override eDataObjectType _ExportID
        {
            get
            {
                if (SegmentOwner == null)
                {
                    return eDataObjectType.Aggregation_Loss_Ratios;
                }

                var tableType = TableExtension.GetTableTypeEnum(this);

                switch (tableType)
                {
                    case TableExtension.eMethodTableTypes.PaidCL:
                        return eDataObjectType.PaidCL_Loss_Ratios;

                    case TableExtension.eMethodTableTypes.IncdCL:
                        return eDataObjectType.IncdCL_Loss_Ratios;

                    case TableExtension.eMethodTableTypes.PaidBF:
                        return eDataObjectType.PaidBF_Loss_Ratios;

                    case TableExtension.eMethodTableTypes.IncdBF:
                        return eDataObjectType.IncdBF_Loss_Ratios;

                    case TableExtension.eMethodTableTypes.PaidCC:
                        return eDataObjectType.PaidCC_Loss_Ratios;

                    case TableExtension.eMethodTableTypes.IncdCC:
                        return eDataObjectType.IncdCC_Loss_Ratios;

                    case TableExtension.eMethodTableTypes.Summary:
                        return eDataObjectType.Summary_Loss_Ratios;

                    case TableExtension.eMethodTableTypes.Mack_Paid_Ultimate:
                        return eDataObjectType.Mack_PU_Loss_Ratios;

                    case TableExtension.eMethodTableTypes.Mack_Paid_Time_Horizon:
                        return eDataObjectType.Mack_PTH_Loss_Ratios;

                    case TableExtension.eMethodTableTypes.PaidGL:
                        return eDataObjectType.PaidGL_Loss_Ratios;

                    default:
                        return eDataObjectType.Not_Set;
                }
            }
        }

        /// <summary>
        /// This clears all imported data and calls UpdateLabels which gets the new labels
        ///from the ProjectData structures.
        /// </summary>
        public override void SetToDefaultValues()
        {
            // The base reset runs first, then the labels are rebuilt so the period count used for
            // sizing reflects the current project; e.g. 10 periods give a 10-by-15 NaN grid, and
            // no project structure gives a count of 0 and a grid with no rows.
            base.SetToDefaultValues();
            var numExpPeriods = UpdateLabels();
            DataPart = SyvaLio.NovusTypeConversions.MatrixSetToDefaultValues(double.NaN, numExpPeriods, 15);
            DataPartTotal = SyvaLio.NovusTypeConversions.VectorSetToDefaultValues(double.NaN, 15);
        }

        /// <summary>
        /// Writes exposure type, column labels, row labels, grid and totals under keys prefixed by
        /// CreateLOBPrefix(SegmentIndex), then lets the base add its own entries.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + "ExposureType";
            var KVPValue = StochasticExposureType;
            KVPInfo.AddOrUpdate(KVPKey, KVPValue);

            //PercentileColumnHeader
            KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + "PERC_COL_HDR";
            // The label array is wrapped in a one-element outer array because the NN_ converter
            // takes an array of arrays.
            KVPValue = SyvaLio.CalsavexMatlabFormatConversions.NN_ToRowVectorString(new[] { ColumnHeaderPart });
            KVPInfo.AddOrUpdate(KVPKey, KVPValue);

            //Labels
            KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + "EXPDATE_TOTAL";
            KVPValue = SyvaLio.CalsavexMatlabFormatConversions.NN_ToRowVectorString(new[] { RowHdrPart });
            KVPInfo.AddOrUpdate(KVPKey, KVPValue);

            // As in the load path, the key follows the table's owner, so a project saved here
            // reads back the same data.
            var methodOrArray = SegmentOwner != null ? "Method" : "_";
            // The last GetMapName argument is fixed to true here while the load path passes
            // RunLocal, so the saved key name matches the one read back when RunLocal is true.
            KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(methodOrArray, "LossRatioStats", true, true, true);
            KVPValue = SyvaLio.CalsavexMatlabFormatConversions.NN_ToMatrixString(new[] { DataPart });
            KVPInfo.AddOrUpdate(KVPKey, KVPValue);

            KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(methodOrArray, "LossRatioStatsTotal", true, true, true);
            KVPValue = SyvaLio.CalsavexMatlabFormatConversions.NN_ToRowVectorString(new[] { DataPartTotal });
            KVPInfo.AddOrUpdate(KVPKey, KVPValue);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Updates the column and row labels from the DataStructureEXP
        /// </summary>
        /// <returns></returns>
        protected int UpdateLabels()
        {
            // Without a project structure no labels change and 0 is returned, which
            // SetToDefaultValues uses as the row count.
            if (ObjectManager.ProjectStructure != null)
            {
                RowHdrPart = ObjectManager.ProjectStructure.LiveCalculations.ExpDateTotProcessor(GetDataFormat());
                // When the project treats the first exposure period as including all prior
                // periods, the first row label becomes "Prior"; the length check keeps an empty
                // label array from being indexed.
                if (RowHdrPart.GetLength(0) > 0 && ProjectSettings?.IsFirstExpPerIncAllPrior == true)
                    RowHdrPart[0] = "Prior";
                // Resync is handed each label property right after it is reassigned.
                Resync(() => RowHdrPart);
                var projectSettings = ProjectSettings;
                if (projectSettings != null)
                {
                    ColumnHeaderPart = this.ObjectManager.ProjectStructure.LiveCalculations.PercColHeaderProcessor(projectSettings.Percentiles);
                    Resync(() => ColumnHeaderPart);
                }
                // The returned value is NumExpPeriods, not the label count, so the grid size
                // follows the project structure.
                return ObjectManager.ProjectStructure.NumExpPeriods;
            }
            return 0;
        }

        /// <summary>
        /// Sets RunLocal before loading; RunLocal is the last argument GetMapName receives when
        /// building result keys, so it decides which key names are looked up, and it stays set
        /// after this call.
        /// </summary>
        public bool LoadFromMatlabResults2(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex, bool runLocal = true)
        {
            RunLocal = runLocal;
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }


        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Labels are refreshed first so the headers match the project even when no result keys
            // are present.
            UpdateLabels();
            var methodOrArray = SegmentOwner != null ? "Method" : "_";

            var KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(methodOrArray, "LossRatioStats", true, true, RunLocal);

            string KVPvalue = string.Empty;
            // A missing key leaves the current grid untouched rather than clearing it.
            if (KVPInfo.ContainsKey(KVPKey))
            {
                KVPvalue = KVPInfo[KVPKey];
                DataPart = SyvaLio.CalsavexMatlabFormatConversions.DoubleMatrixFromString(KVPvalue);
            }

            KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(methodOrArray, "LossRatioStatsTotal", true, true, RunLocal);
            if (KVPInfo.ContainsKey(KVPKey))
            {
                KVPvalue = KVPInfo[KVPKey];
                DataPartTotal = SyvaLio.CalsavexMatlabFormatConversions.N_FromRowVectorString<double>(KVPvalue);
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Marks the table as needing calculation, then resizes to NumberExposures rows while
        /// keeping the current column count (0 when DataPart is null), filling new cells with NaN
        /// at rowOffset; e.g. a 10-by-15 grid resized to 12 exposures becomes 12-by-15.
        /// </summary>
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            NeedsCalculating = true;
            DataPart = SyvaLio.CalsavexReDimensioning.N_ReDim(DataPart, NumberExposures, DataPart?.GetLength(1) ?? 0, double.NaN, rowOffset);
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        /// <summary>
        /// Labels are rebuilt only when the table is dirty or the caller forces it; the base
        /// recalculation runs in every case.
        /// </summary>
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {

            if (OverrideDirtyFlag || NeedsCalculating)
            {
                UpdateLabels();
            }
            return base.ReCalculate(OverrideDirtyFlag);
        }

        public override void RefreshLabels()
        {
            UpdateLabels();
        }

        /// <summary>
        /// Wipes out service provided datapart and datapart total 
        /// </summary>
        /// <param name="includeAssumptions"></param>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // Resets grid and totals for any value of includeAssumptions, then lets the base do
            // its own clearing.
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
            // Project saving reuses the calculation-input format, so a project stores exactly the
            // keys AddToMatlabInput writes.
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
            // Project loading goes through the results path, which builds its keys with the
            // current RunLocal.
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Loss Ratio Table Serialization
        /// </summary>
        /// <param name="isLoading">True if loading from service or project file</param>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // isLoading is not consulted; the same two names serve both directions and match the
            // base names used for the key/value maps.
            serializer.Serialize(() => DataPart, "LossRatioStats");
            serializer.Serialize(() => DataPartTotal, "LossRatioStatsTotal");
        }
    }
}
