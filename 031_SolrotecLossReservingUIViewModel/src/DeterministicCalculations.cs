/*
 * Holds a deterministic table for one method, with paid, incurred, case reserve, IBNR, unpaid and
 * ultimate amounts per exposure period plus a total row. Column headers are fixed text, while row
 * labels come from the project's exposure dates. AddToMatlabInput writes the labels and data under
 * "Method" keys, and LoadFromMatlabResults reads them back, including the row labels.
 * SetToDefaultValues and Resize both size the grid to the six fixed columns.
 */
namespace Solrotec.LossReserving.UI.ViewModel {
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;


    using Solrotec.LossReserving.Services;

    using SyvaLio;

    using Belnevan.Client.Common;

    /// <summary>
    /// Deterministic actual-to-expected results table.
    /// </summary>
    /// <remarks>Maps to DeterministicCalculations</remarks>
    public class DeterministicCalculations : Table {
        protected override string InternalTitle {
            get {
                this.GetModelName();
                // PaidGL tables are titled "Results"; every other table type is titled
                // "Calculations".
                var title = this.TableType == TableExtension.eMethodTableTypes.PaidGL ? "Results" : "Calculations";
                return this.AppendKeywords($"{this.GetModelName()} Deterministic {title} – {this.GetSourceName(true)}{this.GetSubModelName(true)}", false);
            }
        }

        #region Output

        /// <summary>
        /// Row labels for RowHdrPart; Matches EXPDATE_TOTAL in MATLAB
        /// </summary>
        public string[] RowHdrPart { get; private set; }

        /// <summary>
        /// Column labels for DataPart; Matches HDR_ReconExhibit in MATLAB
        /// </summary>
        public string[] ColumnHeaderPart { get; private set; }

        /// <summary>
        /// Matches ReconExhibit in MATLAB
        /// </summary>
        public double[,] DataPart { get; private set; }

        /// <summary>
        /// Matches ReconExhibitTotal in MATLAB
        /// </summary>
        public double[] DataPartTotal { get; private set; }

        #endregion

        public DeterministicCalculations() { }

        public DeterministicCalculations(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction) {
            this.SetToDefaultValues();
            this.CalculationsON = true;
        }

        /// <summary>
        /// Maps the method table type to its deterministic export type, for example IncdCC gives
        /// IncdCC_Deterministic_Calculations. Any type not listed here, Summary among them, gives
        /// Not_Set.
        /// </summary>
        protected override eDataObjectType _ExportID {
            get {
                var tableType = TableExtension.GetTableTypeEnum(this);
                if (tableType == TableExtension.eMethodTableTypes.PaidCL) {
                    return eDataObjectType.PaidCL_Deterministic_Calculations;
                }
                if (tableType == TableExtension.eMethodTableTypes.IncdCL) {
                    return eDataObjectType.IncdCL_Deterministic_Calculations;
                }
                if (tableType == TableExtension.eMethodTableTypes.PaidBF) {
                    return eDataObjectType.PaidBF_Deterministic_Calculations;
                }
                if (tableType == TableExtension.eMethodTableTypes.IncdBF) {
                    return eDataObjectType.IncdBF_Deterministic_Calculations;
                }
                if (tableType == TableExtension.eMethodTableTypes.PaidCC) {
                    return eDataObjectType.PaidCC_Deterministic_Calculations;
                }
                if (tableType == TableExtension.eMethodTableTypes.IncdCC) {
                    return eDataObjectType.IncdCC_Deterministic_Calculations;
                }
                if (tableType == TableExtension.eMethodTableTypes.PaidGL) {
                    return eDataObjectType.PaidGL_Deterministic_Calculations;
                }
                return eDataObjectType.Not_Set;
            }
        }

        public override void SetToDefaultValues() {
            base.SetToDefaultValues();

            // The six headers are set before the project structure check, so they exist even when
            // the grid cannot be sized. The \n breaks split long headers over two lines.
            this.ColumnHeaderPart = new[] { "Paid Amounts", "Incurred\nAmounts", "Case Reserves", "IBNR", "Estimate of Total\nUnpaid", "Estimate of\nUltimate" };

            // Without a project structure the method stops here, and DataPart and DataPartTotal
            // keep their previous values.
            if (this.ObjectManager.ProjectStructure == null) { return; }

            this.RefreshLabels();

            // Rows follow NumExpPeriods and columns follow the six headers, so 8 exposure periods
            // give an 8 by 6 NaN grid and a 6-element NaN total.
            this.DataPart = NovusTypeConversions.MatrixSetToDefaultValues(double.NaN, this.ObjectManager.ProjectStructure.NumExpPeriods, this.ColumnHeaderPart.Length);
            this.DataPartTotal = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, this.ColumnHeaderPart.Length);
        }

        /// <summary>
        /// Only row labels are rebuilt here, because the column headers are fixed in
        /// SetToDefaultValues. Nothing changes without a project structure.
        /// </summary>
        public override void RefreshLabels() {
            if (this.ObjectManager.ProjectStructure == null) { return; }
            this.RowHdrPart = this.ObjectManager.ProjectStructure.LiveCalculations.ExpDateTotProcessor(this.GetDataFormat());
            Resync(() => this.RowHdrPart);
        }

        /// <summary>
        /// Writes the exposure labels, the grid and its total under segment-prefixed keys; the
        /// fixed column headers are not written. The data keys always use the "Method" map group,
        /// and AddOrUpdate overwrites earlier values for the same key.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex) {
            var strKeyName = default(string);
            var strKeyValue = default(string);

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "EXPDATE_TOTAL";
            strKeyValue = CalsavexMatlabFormatConversions.N_ToRowVectorString(this.RowHdrPart);
            KVPInfo.AddOrUpdate(strKeyName, strKeyValue);

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("Method", "ReconExhibit");
            strKeyValue = CalsavexMatlabFormatConversions.N_ToMatrixString(this.DataPart);
            KVPInfo.AddOrUpdate(strKeyName, strKeyValue);

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("Method", "ReconExhibitTotal");
            strKeyValue = CalsavexMatlabFormatConversions.N_ToRowVectorString(this.DataPartTotal);
            KVPInfo.AddOrUpdate(strKeyName, strKeyValue);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        // ReSharper disable once InconsistentNaming
        public bool LoadFromMatlabResults2(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex, bool runLocal = true) {
            // RunLocal is set first because the load passes it as runLocalResults when it forms
            // the result key names.
            this.RunLocal = runLocal;
            return this.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Reads the row labels, the grid and the total, each only when its key is present; a
        /// missing key keeps the current array. Row labels use the same plain prefixed
        /// "EXPDATE_TOTAL" key that AddToMatlabInput writes.
        /// </summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex) {
            var strKeyName = default(string);
            var strKeyValue = default(string);

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + "EXPDATE_TOTAL";
            if (KVPInfo.ContainsKey(strKeyName)) {
                strKeyValue = KVPInfo[strKeyName];
                this.RowHdrPart = CalsavexMatlabFormatConversions.N_FromRowVectorString<String>(strKeyValue);
            }

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("Method", "ReconExhibit", runLocalResults: this.RunLocal);
            if (KVPInfo.ContainsKey(strKeyName)) {
                strKeyValue = KVPInfo[strKeyName];
                this.DataPart = CalsavexMatlabFormatConversions.DoubleMatrixFromString(strKeyValue);
            }

            strKeyName = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("Method", "ReconExhibitTotal", runLocalResults: this.RunLocal);
            if (KVPInfo.ContainsKey(strKeyName)) {
                strKeyValue = KVPInfo[strKeyName];
                this.DataPartTotal = CalsavexMatlabFormatConversions.N_FromRowVectorString<Double>(strKeyValue);
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Marks the table dirty and resizes the rows to NumberExposures. Columns stay at the
        /// header count of 6, new cells are filled with NaN, and DataPartTotal keeps its length.
        /// </summary>
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset) {
            this.NeedsCalculating = true;

            // No need to resize segments since DataPart is not lob specific
            this.DataPart = this.DataPart.N_ReDim(NumberExposures, ColumnHeaderPart.Length, Double.NaN, rowOffset);

            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        /// <summary>
        /// Row labels are refreshed only when the table is dirty or the caller forces it; the base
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
        /// Restores the NaN grid and the default labels before the base method runs.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions) {
            this.SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        /// <summary>
        /// Project load reuses the MATLAB result path, so a project file is read with the same keys
        /// and the same optional-key rules.
        /// </summary>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex) {
            return this.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Column headers are not serialized; SetToDefaultValues supplies them.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading) {
            serializer.Serialize(() => this.RowHdrPart, "EXPDATE_TOTAL");
            serializer.Serialize(() => this.DataPart, "ReconExhibit");
            serializer.Serialize(() => this.DataPartTotal, "ReconExhibitTotal");
        }

        /// <summary>
        /// Only DataPart is returned as an object grid; the total row and the labels are not
        /// included.
        /// </summary>
        public override object[,] GetObjectData() {
            return this.DataPart.MatrixFromTtoObjectMatrix();
        }
    }

}
