/*
 * Holds a tail factor standard deviation table made of two numeric rows, labelled "Data Triangle"
 * and "Sampled Data", under age-to-age column headers taken from the project's live calculations.
 * The data moves between the table grid, the key/value dictionaries handled by AddToMatlabInput
 * and LoadFromMatlabResults, and the serializer; LoadFromProjectKVPs reuses the results loader.
 * SetToDefaultValues gives both rows one NaN entry per development period, but only while a
 * project structure exists. ReCalculate refreshes the column headers when the table is dirty or
 * the refresh is forced.
 */
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Standard Deviation Table
    /// </summary>
    public class StandardDeviationTable : Table
    {
        #region Title

        protected override string InternalTitle
        {
            get
            {
                return
                    string.Format("{0} Tail Factor Standard Deviation – {1}",
                                  GetModelName(), GetSourceName(false));
            }
        }

        #endregion

        #region Row Header Part 1

        /// <summary>
        /// Row labels, assigned only by SetToDefaultValues because the setter is private.
        /// </summary>
        public string[] RowHdrPart { get; private set; }

        #endregion

        #region Column Headers Part 1

        /// <summary>
        /// Age-to-age headers, set from DevAgeToAgeProcessor on reset and recalculation, or
        /// replaced from AGETOAGE_COLHEADERS on load.
        /// </summary>
        public string[] ColumnHdrPart { get; private set; }

        #endregion

        #region Data Part 1
        private double[] _DataPart1;

        /// <summary>
        /// Standard deviations from the data triangle, placed in the first column of GetObjectData.
        /// </summary>
        public double[] DataPart1
        {
            get { return _DataPart1; }
            set { _DataPart1 = value; }
        }
        #endregion

        #region Data Part 2
        private double[] _DataPart2;

        /// <summary>
        /// Standard deviations from sampling, placed in the second column of GetObjectData.
        /// </summary>
        public double[] DataPart2
        {
            get { return _DataPart2; }
            set { _DataPart2 = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the headers and both data rows null.
        /// </summary>
        public StandardDeviationTable()
        {
        }
        /// <summary>
        /// Defaults are filled right after the base constructor.
        /// </summary>
        public StandardDeviationTable(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            // set to default values
            this.SetToDefaultValues();
        }
        #endregion

        /// <summary>
        /// Paid and Mack map to their own identifiers, and every other type, Incd and unset ones
        /// included, falls to the incurred standard deviation, so this never yields Not_Set.
        /// </summary>
        protected override eDataObjectType _ExportID
        {
            get
            {
                var mTableTypeEx = this.GetTableTypeExEnum();
                switch (mTableTypeEx)
                {
                    case TableExtension.eMethodTableTypesEx.Paid:
                        return eDataObjectType.ODP_Bootstrap_Paid_Loss_Standard_Deviation;

                    case TableExtension.eMethodTableTypesEx.Mack:
                        return eDataObjectType.Mack_Diagnostics_TailFactorTable;

                    default:
                        return eDataObjectType.ODP_Bootstrap_Incd_Loss_Standard_Deviation;
                }
            }
        }

        #region public methods

        /// <summary>
        /// SetToDefaultValues
        /// </summary>
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();

            RowHdrPart = new string[] { "Data Triangle", "Sampled Data" };

            // Without a project structure the headers and data keep whatever they held, which
            // after the parameterless constructor is null.
            if (ObjectManager.ProjectStructure != null)
            {
                ColumnHdrPart = ObjectManager.ProjectStructure.LiveCalculations.DevAgeToAgeProcessor();

                // Both rows are NaN-filled to one entry per development period; for example, 10
                // periods give two 10-entry rows.
                DataPart1 = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, ObjectManager.ProjectStructure.NumDevPeriods);
                DataPart2 = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, ObjectManager.ProjectStructure.NumDevPeriods);

            }
        }

        #region Input/Output

        /// <summary>
        /// Keys here are the segment prefix plus the literal name, not passed through GetMapName as
        /// in LoadFromMatlabResults. The headers are written first, then the two rows, and the base
        /// class adds its own entries last.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // AGETOAGE_COLHEADERS
            var key = Utilities.CreateLOBPrefix(SegmentIndex) + "AGETOAGE_COLHEADERS";
            var sval = ColumnHdrPart.N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, sval);

            // StDevA2AData
            key = Utilities.CreateLOBPrefix(SegmentIndex) + "StDevA2AData";
            sval = DataPart1
                .N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, sval);

            // StDevA2ASampling
            key = Utilities.CreateLOBPrefix(SegmentIndex) + "StDevA2ASampling";
            sval = DataPart2
                .N_ToRowVectorString();
            KVPInfo.AddOrUpdate(key, sval);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Each key is optional, and a missing one leaves its property unchanged. When two keys
        /// feed the same property, the later lookup overrides the earlier one.
        /// </summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var prefix = Utilities.CreateLOBPrefix(SegmentIndex);

            // AGETOAGE_COLHEADERS
            var key = prefix + this.GetMapName("", "AGETOAGE_COLHEADERS");
            string val = string.Empty;
            if (KVPInfo.ContainsKey(key))
            {
                val = KVPInfo[key];
                ColumnHdrPart = val.N_FromRowVectorString<string>();
            }

            // StDevA2AData
            key = prefix + this.GetMapName("", "StDevA2AData");

            if (KVPInfo.ContainsKey(key))
            {
                val = KVPInfo[key];
                DataPart1 = val.N_FromRowVectorString<double>();
            }
            // StDevA2ADataO
            key = prefix + this.GetMapName("", "StDevA2ADataO");

            // Checked after StDevA2AData, so when both keys are present the StDevA2ADataO values
            // are the ones kept in DataPart1.
            if (KVPInfo.ContainsKey(key))
            {
                val = KVPInfo[key];
                DataPart1 = val.N_FromRowVectorString<double>();
            }

            // StDevA2ASampling
            key = prefix + this.GetMapName("", "StDevA2ASampling");

            if (KVPInfo.ContainsKey(key))
            {
                val = KVPInfo[key];
                DataPart2 = val.N_FromRowVectorString<double>();
            }

            // For Mack tables a second sampling key is tried, with every "CL" removed from the
            // mapped name; if that key is present it overrides the value loaded just above.
            if (_ExportID == eDataObjectType.Mack_Diagnostics_TailFactorTable)
            {
                // StDevA2ASampling
                key = prefix + this.GetMapName("", "StDevA2ASampling").Replace("CL", "");

                if (KVPInfo.ContainsKey(key))
                {
                    val = KVPInfo[key];
                    DataPart2 = val.N_FromRowVectorString<double>();
                }
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// The headers are refreshed only when the table needs calculating or the caller forces it,
        /// and only with a project structure; the base recalculation runs in every case.
        /// </summary>
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            if (NeedsCalculating || OverrideDirtyFlag)
            {
                if (ObjectManager.ProjectStructure != null)
                    ColumnHdrPart = ObjectManager.ProjectStructure.LiveCalculations.DevAgeToAgeProcessor();
            }
            return base.ReCalculate(OverrideDirtyFlag);
        }

        /// <summary>
        /// DataPart1's length sets the row count, so DataPart1 must be non-null.
        /// </summary>
        public override object[,] GetObjectData()
        {
            return NovusShapeConversions.N_MultipleColToMatrix(
                DataPart1.Length, DataPart1, DataPart2).MatrixFromTtoObjectMatrix();
        }

        /// <summary>
        /// Column 0 goes to DataPart1 and column 1 to DataPart2; the method always reports success.
        /// </summary>
        public override bool SetObjectData(object[,] Values)
        {
            DataPart1 = NovusShapeConversions.N_FromMatrixToMultipleCol(0, Values);

            DataPart2 = NovusShapeConversions.N_FromMatrixToMultipleCol(1, Values);

            return true;
        }

        /// <summary>
        /// Resets to defaults before the base class clears its own data.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            SetToDefaultValues();

            base.RemoveServiceProvidedData(includeAssumptions);
        }

        /// <summary>
        /// Project key/value pairs are read with the same keys and override order as results
        /// loading.
        /// </summary>
        public override bool LoadFromProjectKVPs(System.Collections.Generic.Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// The names match the dictionary keys; only the headers and the two data rows are passed
        /// to the serializer.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Standard Deviation table - part 1
            serializer.Serialize<string>(() => ColumnHdrPart, "AGETOAGE_COLHEADERS");
            serializer.Serialize<double>(() => DataPart1, "StDevA2AData");

            // Standard Deviation table - part 2
            serializer.Serialize<double>(() => DataPart2, "StDevA2ASampling");
        }

        #endregion
        #endregion

    }
}
