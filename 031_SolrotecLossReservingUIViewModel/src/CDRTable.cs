/*
 * Holds a claim-development result grid for one method or, when there is no owning segment, for
 * the aggregation: exposure-period rows, percentile columns and a separate total row.
 * SetToDefaultValues and UpdateLabels build the row labels from the project's exposure dates and
 * the column labels from its percentiles, then fill the data with NaN. AddToMatlabInput writes the
 * labels and data into a shared key-value dictionary, and LoadFromMatlabResults reads the data
 * back under the same keys. Project save and load reuse both of these paths. Labels are rebuilt
 * before each load, and on recalculation when the table is dirty or the caller forces it.
 */
namespace Solrotec.LossReserving.UI.ViewModel {
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;


    using Solrotec.LossReserving.Services;

    using SyvaLio;

    using Belnevan.Client.Common;

    /// <summary>
    /// Claim-development results table.
    /// </summary>
    /// <remarks>Maps to CDRTable</remarks>
    public class CDRTable : Table {
        protected override string InternalTitle {
            get {
                // The title joins the model name, source and sub-model, then AppendSimOptions and
                // AppendKeywords add their text in that order.
                var theString = $"{this.GetModelName()} Claim Development Result – {this.GetSourceName(true)}{this.GetSubModelName(true)}";
                return this.AppendKeywords(this.AppendSimOptions(theString), true);
            }
        }

        #region Output

        /// <summary>
        /// Row labels for RowHdrPart; Matches EXPDATE_TOTAL in MATLAB
        /// </summary>
        public string[] RowHdrPart { get; private set; }

        /// <summary>
        /// Column labels for DataPart; Matches PERC_COL_HDR in MATLAB
        /// </summary>
        public string[] ColumnHeaderPart { get; private set; }

        /// <summary>
        /// Matches HorizonUnpaidsStats in MATLAB
        /// </summary>
        public double[,] DataPart { get; private set; }

        /// <summary>
        /// Matches HorizonUnpaidsStatsTotal in MATLAB
        /// </summary>
        public double[] DataPartTotal { get; private set; }

        /// <summary>
        /// These properties are slices of DataPart for display. DataPart1 asks for indices 0 and 1,
        /// DataPart2 for index 2, and DataPart3 for 3 through the last column index, so with the
        /// default 15 columns it asks for 3 to 14.
        /// </summary>
        public double[,] DataPart1 { get { return ArrayExtension.GetSubMatrix(this.DataPart, 0, 1); } }

        public double[,] DataPart2 { get { return ArrayExtension.GetSubMatrix(this.DataPart, 2); } }

        /// <summary>
        /// The null check guards GetUpperBound, which needs an array to read.
        /// </summary>
        public double[,] DataPart3 { get { return this.DataPart == null ? null : ArrayExtension.GetSubMatrix(this.DataPart, 3, this.DataPart.GetUpperBound(1)); } }

        /// <summary>
        /// The total slices use the same split as the DataPart slices: 0 to 1, then 2, then 3
        /// onward.
        /// </summary>
        public double[] DataPartTotal_1 { get { return ArrayExtension.GetSubRow(this.DataPartTotal, 0, 1); } }

        public double[] DataPartTotal_2 { get { return ArrayExtension.GetSubRow(this.DataPartTotal, 2); } }

        /// <summary>
        /// Index 3 to the last total, like DataPart3; null while DataPartTotal is null.
        /// </summary>
        public double[] DataPartTotal_3 { get { return this.DataPartTotal == null ? null : ArrayExtension.GetSubRow(this.DataPartTotal, 3, this.DataPartTotal.GetUpperBound(0)); } }

        private string _lossType = string.Empty;
        private string _lossTypeTotal = string.Empty;

        #endregion

        public CDRTable() { }

        public CDRTable(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction) {
            this.SetToDefaultValues();
            this.CalculationsON = true;
        }

        /// <summary>
        /// A table with no owning segment is the aggregation. Otherwise the method table type picks
        /// the matching CDR type, for example PaidBF gives PaidBF_CDR, and any type not listed
        /// gives Not_Set.
        /// </summary>
        protected override eDataObjectType _ExportID {
            get {
                if (this.SegmentOwner == null) { return eDataObjectType.Aggregation_CDR; }

                var tableType = TableExtension.GetTableTypeEnum(this);
                if (tableType == TableExtension.eMethodTableTypes.PaidCL) {
                    return eDataObjectType.PaidCL_CDR;
                }
                if (tableType == TableExtension.eMethodTableTypes.IncdCL) {
                    return eDataObjectType.IncdCL_CDR;
                }
                if (tableType == TableExtension.eMethodTableTypes.PaidBF) {
                    return eDataObjectType.PaidBF_CDR;
                }
                if (tableType == TableExtension.eMethodTableTypes.IncdBF) {
                    return eDataObjectType.IncdBF_CDR;
                }
                if (tableType == TableExtension.eMethodTableTypes.PaidCC) {
                    return eDataObjectType.PaidCC_CDR;
                }
                if (tableType == TableExtension.eMethodTableTypes.IncdCC) {
                    return eDataObjectType.IncdCC_CDR;
                }
                if (tableType == TableExtension.eMethodTableTypes.Summary) {
                    return eDataObjectType.Summary_CDR;
                }
                if (tableType == TableExtension.eMethodTableTypes.Mack_Paid_Time_Horizon) {
                    return eDataObjectType.Mack_PTH_CDR;
                }
                return eDataObjectType.Not_Set;
            }
        }

        /// <summary>
        /// UpdateLabels supplies the row count, which is NumExpPeriods, or 0 when no project
        /// structure exists. DataPart and DataPartTotal then both get 15 NaN columns whatever the
        /// number of percentile headers, so 12 exposure periods give a 12 by 15 grid.
        /// </summary>
        public override void SetToDefaultValues() {
            base.SetToDefaultValues();

            var rowcount = this.UpdateLabels();

            this.DataPart = NovusTypeConversions.MatrixSetToDefaultValues(double.NaN, rowcount, 15);
            this.DataPartTotal = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, 15);
        }

        /// <summary>
        /// Without a project structure no labels are touched and 0 is returned, so callers size an
        /// empty grid.
        /// </summary>
        protected int UpdateLabels() {
            if (this.ObjectManager.ProjectStructure == null) { return 0; }

            this.RowHdrPart = this.ObjectManager.ProjectStructure.LiveCalculations.ExpDateTotProcessor(this.GetDataFormat());

            // When the first exposure period covers all prior years, its label is replaced by
            // "Prior". The length check keeps an empty label list from being written to.
            if (this.RowHdrPart.GetLength(0) > 0 && this.ProjectSettings != null && this.ProjectSettings.IsFirstExpPerIncAllPrior) {
                this.RowHdrPart[0] = "Prior";
            }

            // Resync runs after each label array is replaced.
            Resync(() => this.RowHdrPart);

            var data = this.ProjectSettings;
            // Column labels are rebuilt only when project settings exist; otherwise the previous
            // ColumnHeaderPart stays.
            if (data != null) {
                this.ColumnHeaderPart = this.ObjectManager.ProjectStructure.LiveCalculations.PercColHeaderProcessor(data.Percentiles);
                Resync(() => this.ColumnHeaderPart);
            }

            // The row count comes from NumExpPeriods, not from the length of the label array.
            return this.ObjectManager.ProjectStructure.NumExpPeriods;
        }

        /// <summary>
        /// Writes four entries, each key prefixed by the segment: percentile headers, exposure
        /// labels, the grid and its total. AddOrUpdate replaces an existing key, so calling this
        /// twice for the same segment leaves one set of values.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex) {
            var strKeyName = default(string);
            var strKeyValue = default(string);

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "PERC_COL_HDR";
            strKeyValue = CalsavexMatlabFormatConversions.N_ToRowVectorString(this.ColumnHeaderPart);
            KVPInfo.AddOrUpdate(strKeyName, strKeyValue);

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "EXPDATE_TOTAL";
            strKeyValue = CalsavexMatlabFormatConversions.N_ToRowVectorString(this.RowHdrPart);
            KVPInfo.AddOrUpdate(strKeyName, strKeyValue);

            // The keys follow the owner as in LoadFromMatlabResults, so a project saved here
            // reads back the same data.
            var strMapGroup = this.SegmentOwner != null ? "Method" : "_";
            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(strMapGroup, "HorizonUnpaidsStats");
            strKeyValue = CalsavexMatlabFormatConversions.N_ToMatrixString(this.DataPart);
            KVPInfo.AddOrUpdate(strKeyName, strKeyValue);

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(strMapGroup, "HorizonUnpaidsStatsTotal");
            strKeyValue = CalsavexMatlabFormatConversions.N_ToRowVectorString(this.DataPartTotal);
            KVPInfo.AddOrUpdate(strKeyName, strKeyValue);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        // ReSharper disable once InconsistentNaming
        public bool LoadFromMatlabResults2(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex, bool runLocal = true) {
            // RunLocal is set before loading because LoadFromMatlabResults passes it as
            // runLocalResults when it builds key names, so it decides which result keys are read.
            this.RunLocal = runLocal;
            return this.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Labels are rebuilt first so they match the current project. Each data key is optional,
        /// and a missing key leaves the existing array in place. The labels themselves are not read
        /// from the dictionary.
        /// </summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex) {
            this.UpdateLabels();

            // With no owning segment the "_" map group is used instead of "Method";
            // AddToMatlabInput makes the same choice.
            var strMapGroup = this.SegmentOwner != null ? "Method" : "_";

            var strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(strMapGroup, "HorizonUnpaidsStats", runLocalResults: this.RunLocal);
            var strKeyValue = default(string);
            if (KVPInfo.ContainsKey(strKeyName)) {
                strKeyValue = KVPInfo[strKeyName];
                this.DataPart = CalsavexMatlabFormatConversions.DoubleMatrixFromString(strKeyValue);
            }

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(strMapGroup, "HorizonUnpaidsStatsTotal", runLocalResults: this.RunLocal);
            if (KVPInfo.ContainsKey(strKeyName)) {
                strKeyValue = KVPInfo[strKeyName];
                this.DataPartTotal = CalsavexMatlabFormatConversions.N_FromRowVectorString<Double>(strKeyValue);
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Marks the table dirty, then changes the row count to NumberExposures while keeping the
        /// current column count (0 if DataPart is null), filling new cells with NaN. rowOffset is
        /// passed to N_ReDim unchanged, and DataPartTotal is not resized here.
        /// </summary>
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset) {
            this.NeedsCalculating = true;

            this.DataPart = this.DataPart.N_ReDim(NumberExposures, DataPart?.GetLength(1) ?? 0, double.NaN, rowOffset);

            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        /// <summary>
        /// Labels are refreshed only when the table is dirty or the caller forces it, but the base
        /// recalculation runs either way.
        /// </summary>
        public override bool ReCalculate(bool OverrideDirtyFlag = false) {
            // Override dirty flag to determine if we need to recalculate even if teh calcs are not dirty...  
            if (OverrideDirtyFlag || this.NeedsCalculating) {
                this.UpdateLabels();
            }

            return base.ReCalculate(OverrideDirtyFlag);
        }

        public override void RefreshLabels() {
            this.UpdateLabels();
        }

        /// <summary>
        /// Defaults are restored before the base call, so the grid is already NaN when the base
        /// method runs.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions) {
            this.SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        /// <summary>
        /// Project save and load reuse the MATLAB input and result paths, so project files carry
        /// the same keys.
        /// </summary>
        public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex) {
            return this.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex) {
            return this.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// The same four calls run for both loading and saving, and their names match the MATLAB
        /// keys.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading) {
            serializer.Serialize(() => this.ColumnHeaderPart, "PERC_COL_HDR");
            serializer.Serialize(() => this.RowHdrPart, "EXPDATE_TOTAL");
            serializer.Serialize(() => this.DataPart, "HorizonUnpaidsStats");
            serializer.Serialize(() => this.DataPartTotal, "HorizonUnpaidsStatsTotal");
        }
    }
}
