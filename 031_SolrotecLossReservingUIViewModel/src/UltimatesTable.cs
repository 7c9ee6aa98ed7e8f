namespace Solrotec.LossReserving.UI.ViewModel
{
    using SyvaLio;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Belnevan.Client.Common;

    /// <summary>
    /// Ultimate estimates table for one Hayne MLE method, with a row per exposure period plus a
    /// total and a column per statistic or percentile.
    /// </summary>
    public class UltimatesTable : Table
    {
        private ProjectSettings ActiveProjectSettings;

        protected override string InternalTitle => this.AppendDiscountText(string.Format("Hayne MLE {2} – {0}, {1}", this.GetSubModelName(false), this.GetAnalysis(false), (this.TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency) ? "Ultimate Claim Count" : "Ultimate"), true);

        /// <summary>
        /// Gets the row labels.
        /// </summary>
        /// <value>The row HDR part.</value>
        public string[] RowHdrPart { get; private set; }

        /// <summary>
        /// Gets the Column headers.
        /// </summary>
        /// <value>The column header part.</value>
        public string[] ColumnHeaderPart { get; private set; }

        /// <summary>
        /// Gets or sets the data part.
        /// </summary>
        /// <value>The data part.</value>
        public double[,] DataPart { get; set; }

        /// <summary>
        /// Fixed 4 x 5 block of NaN that is used as an empty spacer between data blocks on the
        /// display.
        /// </summary>
        public double[,] DataPartSpacer
        {
            get
            {
                return ArrayDefault.Generate2D(4, 5, double.NaN);
            }
        }

        /// <summary>
        /// Columns 0 to 1 of the data. DataPart must not be null here, unlike in DataPart3.
        /// </summary>
        public double[,] DataPart1
        {
            get
            {
                return this.DataPart.GetSubMatrix(0, 1);
            }
        }

        /// <summary>
        /// Column 2 of the data.
        /// </summary>
        public double[,] DataPart2
        {
            get
            {
                return this.DataPart.GetSubMatrix(2);
            }
        }

        /// <summary>
        /// Columns 3 through the last one; the column count depends on the matrix loaded from
        /// results, so this is the only split that checks for null.
        /// </summary>
        public double[,] DataPart3
        {
            get
            {
                if (this.DataPart != null)
                {
                    return this.DataPart.GetSubMatrix(3, this.DataPart.GetUpperBound(1));
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the data part totals.
        /// </summary>
        /// <value>The data part_ total.</value>
        public double[] DataPartTotal { get; set; }

        public double[] DataPartTotal_1
        {
            get
            {
                return this.DataPartTotal.GetSubRow(0, 1);
            }
        }

        public double[] DataPartTotal_2
        {
            get
            {
                return this.DataPartTotal.GetSubRow(2);
            }
        }

        /// <summary>
        /// Total row split in the same way, running from index 3 to the last entry of the total row.
        /// </summary>
        public double[] DataPartTotal_3
        {
            get
            {
                return this.DataPartTotal?.GetSubRow(3, this.DataPartTotal.Length - 1);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UltimatesTable"/> class.
        /// </summary>
        public UltimatesTable()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UltimatesTable"/> class.
        /// </summary>
        /// <param name="theMyLOB">The my LOB.</param>
        /// <param name="initAction">The init action.</param>
        public UltimatesTable(Segment theMyLOB, Action<Table> initAction) :
            base(theMyLOB, initAction)
        {
            // Builds labels and a NaN matrix of default size when the table is created with a
            // segment.
            this.SetToDefaultValues();
        }

        protected override eDataObjectType _ExportID
        {
            get
            {
                var retVal = eDataObjectType.Not_Set;
                if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_BQ_Severity_Ultimate;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_BQ_Frequency_Ultimate;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_CC_Severity_Ultimate;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_CC_Frequency_Ultimate;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_CL_Severity_Ultimate;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_CL_Frequency_Ultimate;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Severity)
                {
                    retVal = eDataObjectType.Hayne_HC_Severity_Ultimate;
                }
                else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency)
                {
                    retVal = eDataObjectType.Hayne_HC_Frequency_Ultimate;
                }

                return retVal;
            }
        }

        #region Public Methods (Interface Methods)
        /// <summary>
        /// Sets to default values.
        /// </summary>
        public override void SetToDefaultValues()
        {
            //Call Parent's Method First
            base.SetToDefaultValues();

            this.UpdateColLabels();
            int rowCount = this.UpdateRowLabels();

            // One row per label minus one, because UpdateRowLabels drops the last label (taken as
            // the total) from the count; 15 columns of NaN.
            DataPart = NovusTypeConversions.MatrixSetToDefaultValues<double>(double.NaN, rowCount, 15);
        }

        /// <summary>
        /// Adds to information to matlab input.
        /// </summary> <param name="KVPInfo">The KVP info.</param>
        /// <param name="SegmentIndex">Index of the segment.</param>
        /// <returns>
        ///   <c>true</c> if success, <c>false</c> otherwise.
        /// </returns>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Prefix for each key, built from the segment index, so keys for several segments in
            // one dictionary do not collide.
            string prefix = Utilities.CreateLOBPrefix(SegmentIndex);
            string kvpKey;
            string kvpValue;

            kvpKey = prefix + "EXPDATE_TOTALS";
            kvpValue = CalsavexMatlabFormatConversions.N_ToRowVectorString(RowHdrPart);
            KVPInfo.AddOrUpdate(kvpKey, kvpValue);
            kvpKey = prefix + "PERC_COL_HDR";
            kvpValue = CalsavexMatlabFormatConversions.N_ToRowVectorString(ColumnHeaderPart);
            KVPInfo.AddOrUpdate(kvpKey, kvpValue);

            // Always uses the "Method" sub-model here, while loading picks "_" when there is no
            // segment owner; the two keys differ in that case.
            kvpKey = prefix + this.GetMapName("Method", "UltimateStats");
            kvpValue = CalsavexMatlabFormatConversions.N_ToMatrixString(DataPart);
            KVPInfo.AddOrUpdate(kvpKey, kvpValue);
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }
        #endregion

        #region Actual Work Methods/Functions

        /// <summary>
        /// Updates the col labels.
        /// </summary>
        protected void UpdateColLabels()
        {
            // Caches the project settings the first time they are found and keeps using that
            // cached value afterwards.
            if (ActiveProjectSettings == null)
            {
                ActiveProjectSettings = this.ProjectSettings;
            }
            if (ActiveProjectSettings != null)
            {
                ColumnHeaderPart = this.ObjectManager.ProjectStructure.LiveCalculations.PercColHeaderProcessor(ActiveProjectSettings.Percentiles);
                Resync(() => this.ColumnHeaderPart);
            }
        }

        /// <summary>
        /// Updates the row labels.
        /// </summary>
        protected int UpdateRowLabels()
        {
            string[] rowLabels = null;
            if (this.ObjectManager.ProjectStructure != null)
            {
                rowLabels = this.ObjectManager.ProjectStructure.LiveCalculations.ExpDateTotProcessor(GetDataFormat());
            }

            this.RowHdrPart = rowLabels;
            // When the first exposure period includes all prior periods, the first label is
            // replaced with "Prior". This changes the array returned by the live calculations,
            // because no copy is made.
            if (this.RowHdrPart != null && this.RowHdrPart.GetLength(0) > 0 && this.ProjectSettings != null && this.ProjectSettings.IsFirstExpPerIncAllPrior)
            {
                this.RowHdrPart[0] = "Prior";
            }

            Resync(() => this.RowHdrPart);

            // Returns 0 when no labels exist; otherwise returns the count without its last entry.
            return rowLabels == null ? 0 : rowLabels.Length - 1;
        }

        /// <summary>
        /// Loads from matlab results.
        /// </summary>
        /// <returns><c>true</c> if [load from matlab results] [the specified KVP info]; otherwise, <c>false</c>.</returns>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Labels are refreshed first so they match the size of the data that is loaded next.
            this.UpdateRowLabels();
            this.UpdateColLabels();

            string prefix = Utilities.CreateLOBPrefix(SegmentIndex);
            string SubModelID = SegmentOwner != null ? "Method" : "_";
            string kvpKey = prefix + this.GetMapName( SubModelID, "UltimateStats");
            string kvpValue = string.Empty;
            // Missing keys leave the current DataPart and DataPartTotal as they are, not cleared.
            if (KVPInfo.ContainsKey(kvpKey))
            {
                kvpValue = KVPInfo[kvpKey];
                this.DataPart = CalsavexMatlabFormatConversions.DoubleMatrixFromString(kvpValue);
            }

            kvpKey = prefix + this.GetMapName(SubModelID, "UltimateStatsTotal");
            if (KVPInfo.ContainsKey(kvpKey))
            {
                kvpValue = KVPInfo[kvpKey];
                this.DataPartTotal = CalsavexMatlabFormatConversions.N_FromRowVectorString<double>(kvpValue);
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Resizes the specified number rows.
        /// </summary>
        /// <param name="NumberExposures">The number of exposures.</param> <param name="NumberDevelopmentPeriods"> </param><param name="NumberSegments"> </param><param name="rowOffset"> </param>
        /// <returns>
        /// <c>true</c> if success, <c>false</c> otherwise.
        /// </returns>
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            this.NeedsCalculating = true;
            // Changes the row count to the new number of exposures, keeps the current column count
            // (0 if there is no data), and fills new cells with NaN shifted by rowOffset.
            this.DataPart = this.DataPart.N_ReDim(NumberExposures, this.DataPart == null ? 0 : this.DataPart.GetLength(1), double.NaN, rowOffset);
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        /// <summary>
        /// Re-calcualtes the table, filling out any missing values
        /// </summary>
        /// <param name="OverrideDirtyFlag">if set to <c>true</c> [override dirty flag].</param>
        /// <returns>
        ///   <c>true</c> if the calculation is successful.
        /// </returns>
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            // Labels are rebuilt only when the table is marked dirty or when the caller forces a
            // recalculation.
            if (this.NeedsCalculating || OverrideDirtyFlag == true)
            {
                this.RefreshLabels();
            }

            return base.ReCalculate(OverrideDirtyFlag);
        }

        /// <summary>
        /// Refreshes the labels.
        /// </summary>
        public override void RefreshLabels()
        {
            this.UpdateColLabels();
            this.UpdateRowLabels();
        }


        /// <summary>
        /// Clearing means returning to defaults, which also rebuilds the labels; includeAssumptions
        /// is ignored and the base implementation is not called.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions = true)
        {
            SetToDefaultValues();
            if (this.DataPartTotal != null)
            {
                this.DataPartTotal = NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, this.DataPartTotal.Length);
            }
        }

        /// <summary>
        /// Adds to project kv ps.
        /// </summary>
        /// <param name="KVPInfo">The KVP info.</param>
        /// <param name="SegmentIndex">Index of the segment.</param>
        /// <returns></returns>
        public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project save data reuses the engine input keys, so saving and calculation input
            // share one format.
            return this.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Loads from project KV ps.
        /// </summary>
        /// <param name="KVPInfo">The KVP info.</param>
        /// <param name="SegmentIndex">Index of the segment.</param>
        /// <returns></returns>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Saving writes the data under the "Method" key even without a segment owner, where
            // LoadFromMatlabResults looks for the "_" key, so the saved key is read here first.
            string kvpKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("Method", "UltimateStats");
            if (SegmentOwner == null && KVPInfo.ContainsKey(kvpKey))
            {
                this.DataPart = CalsavexMatlabFormatConversions.DoubleMatrixFromString(KVPInfo[kvpKey]);
            }

            return this.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Named keys keep saved files independent of the order in which the properties are
        /// written.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => this.DataPart, "UltimateStats");
            serializer.Serialize(() => this.DataPartTotal, "UltimateStatsTotal");
        }
        #endregion
    }
}
