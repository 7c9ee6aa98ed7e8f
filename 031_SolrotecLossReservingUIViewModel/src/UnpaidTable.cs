/*
 * Holds unpaid reserve statistics for one method or, when there is no owning segment, for the
 * aggregation: a main grid, a TVaR grid, a percentile grid and a total row. Row labels join the
 * project's exposure-date labels with seven fixed rows for distribution percentiles and TVaR.
 * Column labels come from the percentiles in the project settings, which are captured once into
 * ActiveProjectSettings. SetToDefaultValues, LoadFromMatlabResults and RefreshLabels all rebuild
 * the labels through UpdateRowLabels and UpdateColLabels. AddToMatlabInput and
 * LoadFromMatlabResults move the four grids through a shared key-value dictionary under the same
 * owner-dependent keys, and project save and load reuse both.
 */
namespace Solrotec.LossReserving.UI.ViewModel {
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;

    using Solrotec.LossReserving.Services;

    using SyvaLio;

    using Belnevan.Client.Common;

    public class UnpaidTable : Table {
        /// <summary>
        /// Set from ProjectSettings the first time UpdateColLabels finds it null, and never
        /// reassigned by this class afterwards, so later column labels keep using those settings.
        /// </summary>
        private ProjectSettings ActiveProjectSettings;

        protected override string InternalTitle {
            get {
                // The title is the model, source and sub-model, then simulation options and
                // keywords appended in that order.
                var theString = $"{this.GetModelName()} Unpaid – {this.GetSourceName(true)}{this.GetSubModelName(true)}";
                return this.AppendKeywords(this.AppendSimOptions(theString), true);
            }
        }

        /// <summary>
        /// Row labels for RowHdrPart; Matches EXPDATE_TOTALS in MATLAB
        /// </summary>
        public string[] RowHdrPart { get; private set; }

        /// <summary>
        /// Column labels for DataPart; Matches PERC_COL_HDR in MATLAB
        /// </summary>
        public string[] ColumnHeaderPart { get; private set; }

        /// <summary>
        /// Matches ReservesStats in MATLAB
        /// </summary>
        public double[,] DataPart { get; set; }

        /// <summary>
        /// Matches TVaR in MATLAB
        /// </summary>
        public double[,] DataPartTVar { get; set; }

        /// <summary>
        /// Matches DataPartSpacer in MATLAB
        /// </summary>
        public double[,] DataPartSpacer {
            // A fresh 4 by 5 NaN array is built on every read; nothing is stored.
            get { return ArrayDefault.Generate2D(4, 5, double.NaN); }
        }

        /// <summary>
        /// These are slices of DataPart: indices 0 and 1, index 2, and 3 through the last column
        /// index, so a 15-column grid gives 3 to 14 for DataPart3.
        /// </summary>
        public double[,] DataPart1 { get { return ArrayExtension.GetSubMatrix(this.DataPart, 0, 1); } }

        public double[,] DataPart2 { get { return ArrayExtension.GetSubMatrix(this.DataPart, 2); } }

        /// <summary>
        /// The null check guards GetUpperBound, which needs an array to read.
        /// </summary>
        public double[,] DataPart3 { get { return this.DataPart == null ? null : ArrayExtension.GetSubMatrix(this.DataPart, 3, this.DataPart.GetUpperBound(1)); } }

        /// <summary>
        /// Matches UnpaidPercentiles in MATLAB
        /// </summary>
        public double[,] DataPartPerc { get; set; }

        /// <summary>
        /// Matches ReservesStatsTotal in MATLAB
        /// </summary>
        public double[] DataPartTotal { get; set; }

        /// <summary>
        /// The total slices follow the same split as the grid slices: 0 to 1, then 2, then 3
        /// onward.
        /// </summary>
        public double[] DataPartTotal_1 { get { return ArrayExtension.GetSubRow(this.DataPartTotal, 0, 1); } }

        public double[] DataPartTotal_2 { get { return ArrayExtension.GetSubRow(this.DataPartTotal, 2); } }

        /// <summary>
        /// Index 3 through the last entry; the length follows the configured percentiles.
        /// </summary>
        public double[] DataPartTotal_3 { get { return this.DataPartTotal == null ? null : ArrayExtension.GetSubRow(this.DataPartTotal, 3, this.DataPartTotal.Length - 1); } }

        /// <summary>
        /// The percentile grid is sliced the same way; of its three slices, only DataPartPerc_3
        /// checks for null, because it must read the upper bound.
        /// </summary>
        public double[,] DataPartPerc_1 { get { return ArrayExtension.GetSubMatrix(this.DataPartPerc, 0, 1); } }

        public double[,] DataPartPerc_2 { get { return ArrayExtension.GetSubMatrix(this.DataPartPerc, 2); } }

        public double[,] DataPartPerc_3 {
            get { return this.DataPartPerc == null ? null : ArrayExtension.GetSubMatrix(this.DataPartPerc, 3, this.DataPartPerc.GetUpperBound(1)); }
        }

        public UnpaidTable() { }

        public UnpaidTable(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction) {
            this.SetToDefaultValues();
        }

        /// <summary>
        /// No owning segment means the aggregation. Otherwise each listed method type maps to its
        /// unpaid type, for example Mack_Paid_Ultimate gives Mack_PU_Unpaid_Table, and any other
        /// type gives Not_Set.
        /// </summary>
        protected override eDataObjectType _ExportID {
            get {
                if (this.SegmentOwner == null) { return eDataObjectType.Aggregation_Unpaid; }

                var tableType = TableExtension.GetTableTypeEnum(this);

                if (tableType == TableExtension.eMethodTableTypes.PaidCL) {
                    return eDataObjectType.PaidCL_Unpaid;
                }
                if (tableType == TableExtension.eMethodTableTypes.IncdCL) {
                    return eDataObjectType.IncdCL_Unpaid;
                }
                if (tableType == TableExtension.eMethodTableTypes.PaidBF) {
                    return eDataObjectType.PaidBF_Unpaid;
                }
                if (tableType == TableExtension.eMethodTableTypes.IncdBF) {
                    return eDataObjectType.IncdBF_Unpaid;
                }
                if (tableType == TableExtension.eMethodTableTypes.PaidCC) {
                    return eDataObjectType.PaidCC_Unpaid;
                }
                if (tableType == TableExtension.eMethodTableTypes.IncdCC) {
                    return eDataObjectType.IncdCC_Unpaid;
                }
                if (tableType == TableExtension.eMethodTableTypes.Summary) {
                    return eDataObjectType.Summary_Unpaid;
                }
                if (tableType == TableExtension.eMethodTableTypes.Mack_Paid_Ultimate) {
                    return eDataObjectType.Mack_PU_Unpaid_Table;
                }
                if (tableType == TableExtension.eMethodTableTypes.Mack_Paid_Time_Horizon) {
                    return eDataObjectType.Mack_PTH_Unpaid_Table;
                }
                if (tableType == TableExtension.eMethodTableTypes.PaidGL) {
                    return eDataObjectType.PaidGL_Unpaid;
                }
                return eDataObjectType.Not_Set;
            }
        }


        /// <summary>
        /// This method should be called whenever a full reset is desired
        /// </summary>
        public override void SetToDefaultValues() {
            // Column labels come first because DataPartTotal takes its length from
            // ColumnHeaderPart.Length; the row labels then give the DataPart row count. With 10
            // exposure labels the row count is 9, so DataPart becomes 9 by 15, the TVaR grid 4 by
            // 10 and the percentile grid 3 by 15, all filled with NaN.
            base.SetToDefaultValues();

            this.UpdateColLabels();
            var rowcount = this.UpdateRowLabels();

            this.DataPart = NovusTypeConversions.MatrixSetToDefaultValues(double.NaN, rowcount, 15);
            this.DataPartTVar = NovusTypeConversions.MatrixSetToDefaultValues(double.NaN, 4, 10);
            this.DataPartTotal = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, this.ColumnHeaderPart.Length);
            this.DataPartPerc = NovusTypeConversions.MatrixSetToDefaultValues(double.NaN, 3, 15);
        }

        /// <summary>
        /// Writes the row and column labels and the four grids, each key prefixed by the segment.
        /// AddOrUpdate replaces existing keys, so repeat calls leave one value per key.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex) {
            var strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "EXPDATE_TOTALS";
            var strKeyValue = CalsavexMatlabFormatConversions.N_ToRowVectorString(this.RowHdrPart);
            KVPInfo.AddOrUpdate(strKeyName, strKeyValue);

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "PERC_COL_HDR";
            strKeyValue = CalsavexMatlabFormatConversions.N_ToRowVectorString(this.ColumnHeaderPart);
            KVPInfo.AddOrUpdate(strKeyName, strKeyValue);

            // The keys follow the owner as in LoadFromMatlabResults, so a project saved here
            // reads back the same data.
            var strMapGroup = this.SegmentOwner != null ? "Method" : "_";
            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(strMapGroup, "ReservesStats");
            strKeyValue = CalsavexMatlabFormatConversions.N_ToMatrixString(this.DataPart);
            KVPInfo.AddOrUpdate(strKeyName, strKeyValue);

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(strMapGroup, "TVaR");
            strKeyValue = CalsavexMatlabFormatConversions.N_ToMatrixString(this.DataPartTVar);
            KVPInfo.AddOrUpdate(strKeyName, strKeyValue);

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(strMapGroup, "ReservesStatsTotal");
            strKeyValue = CalsavexMatlabFormatConversions.N_ToRowVectorString(this.DataPartTotal);
            KVPInfo.AddOrUpdate(strKeyName, strKeyValue);

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(strMapGroup, "UnpaidPercentiles");
            strKeyValue = CalsavexMatlabFormatConversions.N_ToMatrixString(this.DataPartPerc);
            KVPInfo.AddOrUpdate(strKeyName, strKeyValue);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        protected void UpdateColLabels() {
            // Settings are captured only once. When ProjectSettings is also null, the column
            // labels are left unchanged.
            if (this.ActiveProjectSettings == null) {
                this.ActiveProjectSettings = this.ProjectSettings;
            }
            if (this.ActiveProjectSettings != null) {
                this.ColumnHeaderPart = this.ObjectManager.ProjectStructure.LiveCalculations.PercColHeaderProcessor(this.ActiveProjectSettings.Percentiles);
                Resync(() => this.ColumnHeaderPart);
            }
        }

        /// <summary>
        /// No assumptions based exposure periods so we wont update the period count
        /// </summary>
        protected int UpdateRowLabels() {
            // Exposure-date labels are used only when a project structure exists.
            var tmpList = default(string[]);
            if (this.ObjectManager.ProjectStructure != null) {
                tmpList = this.ObjectManager.ProjectStructure.LiveCalculations.ExpDateTotProcessor(this.GetDataFormat());
            }

            // These fixed rows are appended after the exposure labels. With 10 labels RowHdrPart
            // has 17 entries and "Normal %iles" sits at index 10; with no project structure it
            // holds just these 7.
            var rowList = new string[] { "Normal %iles", "Lognormal %iles", "Gamma %iles", "TVaR", "Normal TVaR", "Lognormal TVaR", "Gamma TVaR" };
            this.RowHdrPart = new string[(tmpList == null ? rowList.Length : tmpList.Length + rowList.Length)];
            if (tmpList != null) {
                tmpList.CopyTo(this.RowHdrPart, 0);
            }

            rowList.CopyTo(this.RowHdrPart, (tmpList != null ? tmpList.Length : 0));

            // When the first exposure period covers all prior years, index 0 is relabelled
            // "Prior". The length check avoids writing into an empty array.
            if (this.RowHdrPart.GetLength(0) > 0 && this.ProjectSettings != null && this.ProjectSettings.IsFirstExpPerIncAllPrior) {
                this.RowHdrPart[0] = "Prior";
            }

            Resync(() => this.RowHdrPart);

            // Returns one less than the exposure label count, for example 9 for 10 labels, and 0
            // without a project structure. SetToDefaultValues uses this value as the DataPart row
            // count.
            if (tmpList != null) {
                return tmpList.Length - 1;
            }
            return 0;
        }

        // ReSharper disable once InconsistentNaming
        public bool LoadFromMatlabResults2(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex, bool runLocal = true) {
            // RunLocal is set before loading because it is passed as runLocalResults when the
            // result keys are named.
            this.RunLocal = runLocal;
            return this.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex) {
            // Labels are rebuilt first so they match the current project. Each grid is then
            // replaced only if its key exists, and a missing key keeps the current array.
            this.UpdateRowLabels();
            this.UpdateColLabels();

            // With no owning segment the "_" map group is used instead of "Method", the same
            // choice AddToMatlabInput makes.
            var strMapGroup = this.SegmentOwner != null ? "Method" : "_";

            var strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(strMapGroup, "ReservesStats", runLocalResults: this.RunLocal);
            var strKeyValue = string.Empty;
            if (KVPInfo.ContainsKey(strKeyName)) {
                strKeyValue = KVPInfo[strKeyName];
                this.DataPart = CalsavexMatlabFormatConversions.DoubleMatrixFromString(strKeyValue);
            }

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(strMapGroup, "TVaR", runLocalResults: this.RunLocal);
            if (KVPInfo.ContainsKey(strKeyName)) {
                strKeyValue = KVPInfo[strKeyName];
                this.DataPartTVar = CalsavexMatlabFormatConversions.DoubleMatrixFromString(strKeyValue);
            }

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(strMapGroup, "ReservesStatsTotal", runLocalResults: this.RunLocal);
            if (KVPInfo.ContainsKey(strKeyName)) {
                strKeyValue = KVPInfo[strKeyName];
                this.DataPartTotal = CalsavexMatlabFormatConversions.N_FromRowVectorString<Double>(strKeyValue);
            }

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(strMapGroup, "UnpaidPercentiles", runLocalResults: this.RunLocal);
            if (KVPInfo.ContainsKey(strKeyName)) {
                strKeyValue = KVPInfo[strKeyName];
                this.DataPartPerc = CalsavexMatlabFormatConversions.DoubleMatrixFromString(strKeyValue);
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Marks the table dirty and resizes the DataPart rows to NumberExposures, keeping its
        /// current column count, or 0 if it is null; new cells are NaN. The TVaR, percentile and
        /// total arrays keep their sizes.
        /// </summary>
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset) {
            this.NeedsCalculating = true;

            // No need to resize segments since DataPart is not lob specific
            this.DataPart = this.DataPart.N_ReDim(NumberExposures, DataPart?.GetLength(1) ?? 0, Double.NaN, rowOffset);

            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        /// <summary>
        /// Labels are rebuilt only when the table is dirty or the caller forces it; the base
        /// recalculation always runs.
        /// </summary>
        public override bool ReCalculate(bool OverrideDirtyFlag = false) {
            // Override dirty flag to determine if we need to recalculate even if teh calcs are not dirty...  
            if (this.NeedsCalculating || OverrideDirtyFlag) {
                this.RefreshLabels();
            }
            return base.ReCalculate(OverrideDirtyFlag);
        }

        /// <summary>
        /// Rebuilds both the row labels, including the seven fixed rows, and the percentile column
        /// labels.
        /// </summary>
        public override void RefreshLabels() {
            this.UpdateRowLabels();
            this.UpdateColLabels();
        }

        /// <summary>
        /// Clears everything back to NaN grids and fresh labels through SetToDefaultValues.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions) {
            this.SetToDefaultValues();
        }

        /// <summary>
        /// Project save and load reuse the MATLAB paths, so project files hold the same keys.
        /// </summary>
        public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex) {
            return this.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex) {
            return this.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Only the four grids are serialized; the labels are rebuilt from the project when results
        /// load or labels refresh.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading) {
            serializer.Serialize(() => this.DataPart, "ReservesStats");
            serializer.Serialize(() => this.DataPartTVar, "TVaR");
            serializer.Serialize(() => this.DataPartTotal, "ReservesStatsTotal");
            serializer.Serialize(() => this.DataPartPerc, "UnpaidPercentiles");
        }

        /// <summary>
        /// Only the main grid is returned as objects; the TVaR, percentile and total arrays are not
        /// included.
        /// </summary>
        public override object[,] GetObjectData() {
            return this.DataPart.MatrixFromTtoObjectMatrix();
        }

    }

}
