/*
 * Holds the ODP bootstrap weight grid, with one row per exposure period, six columns and
 * exposure-date row labels. SetToDefaultValues and Resize shape the grid from the project
 * structure, and ReCalculate refreshes the labels. ValidateData checks the cells when any of six
 * ODP service types is requested. The grid goes to the calculation under the MethodWeights key
 * with zeros turned into NaN, while project files store it unchanged and reload it together with
 * the EXP_DATE labels. Unlike the result tables, the weights are reset by
 * RemoveServiceProvidedData only when assumptions are included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media.TextFormatting;
using Belnevan.Client.Common;
using SyvaLio;




namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// ODP Bootstrap weighting table
    /// </summary>
    public class ModelWeights : Table
    {
        /// <summary>
        /// A fixed title that does not vary with model, source or sub-model.
        /// </summary>
        protected override string InternalTitle
        {
            get { return "ODP Bootstrap Weights by Model"; }
        }

        public string[] RowHdrPart { get; set; }

        public string[] ColumnHeaderPart { get; set; }

        /// <summary>
        /// Backing store for DataPart; the methods here read and write the field directly, so the
        /// property and the field always refer to the same array.
        /// </summary>
        private double[,] _dataPart = null;
        public double[,] DataPart
        {
            get
            {
                return _dataPart;
            }
            set
            {
                _dataPart = value;
            }
        }

        /// <summary>
        /// Basic constructor
        /// </summary>
        public ModelWeights() { }

        /// <summary>
        /// Basic constructor with a segment
        /// </summary>
        /// <param name="theMyLOB"></param>
        public ModelWeights(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
            SetToDefaultValues();
        }

        /// <summary>
        /// Every instance exports under the same summary-assumptions identifier, whatever its owner
        /// or table type.
        /// </summary>
        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Summary_Assumptions_Model_Weights; }
        }

        /// <summary>
        /// Initialize to default values
        /// </summary>
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();

            // With no project structure, the labels and weights are left as they were after the
            // base reset.
            var projectStructure = ObjectManager.ProjectStructure;
            if (projectStructure != null)
            {
                //Builds the row header
                var EXPs = projectStructure.LiveCalculations.ExpDateProcessor();
                // Row labels are the ToString text of each exposure date returned by
                // ExpDateProcessor, one label per date.
                RowHdrPart = new string[EXPs.Length];
                for (int i = 0; i < EXPs.Length; i++)
                    RowHdrPart[i] = EXPs[i].ToString();

                //Because, by default, all Seemingly_Unrelated tables are open, this also helps to fix that first
                //ramp-up reassignment problem by making sure this has the correct model count.
                const int cColumns = 6;//We have 6 modeling models, so we need 6 columns.
                // Builds a NaN-filled grid with six columns and NumExpPeriods rows; e.g. 8 periods
                // give an 8-by-6 grid.
                _dataPart = projectStructure.NumExpPeriods.N_NewMatrix(cColumns, double.NaN);
            }
        }

        /// <summary>
        /// Takes the datapart (type double) and converts it to a string so it can be passed into
        /// the Matlab engine as a string.
        /// </summary>
        /// <param name="KVPInfo"></param>
        /// <param name="SegmentIndex"></param>
        /// <returns></returns>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + "MethodWeights";
            // Nothing is written when there is no grid, so the calculation input then has no
            // MethodWeights entry from this table.
            if (_dataPart != null)
            {
                // Zero weights are swapped for NaN on a copy, so the stored grid and the project
                // files keep their zeros; e.g. a row 0, 0.5, 1 is sent as NaN, 0.5, 1.
                var workingDataPart = _dataPart.Clone() as double[,];
                for (var i = 0; i < workingDataPart.GetLength(0); ++i)
                {
                    for (var j = 0; j < workingDataPart.GetLength(1); ++j)
                    {
                        if (workingDataPart[i, j] == 0)
                        {
                            workingDataPart[i, j] = double.NaN;
                        }
                    }
                }
                var KVPValue = SyvaLio.CalsavexMatlabFormatConversions.NN_ToMatrixString(new[] { workingDataPart });
                KVPInfo.AddOrUpdate(KVPKey, KVPValue);
            }
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Updates the row headers from the project data structures.
        /// </summary>
        /// <returns></returns>
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            // Rebuilds the row labels from the current exposure dates before the base
            // recalculation; if ExpDateProcessor returns null the existing labels stay, and the
            // grid itself is not touched here.
            var projectStructure = ObjectManager.ProjectStructure;
            if (projectStructure != null)
            {
                var EXPs = projectStructure.LiveCalculations.ExpDateProcessor();
                if(EXPs != null)
                    RowHdrPart = new string[EXPs.Length];

                // Filling the new label array depends on the base RowHdr being non-null as well as
                // on EXPs.
                if (RowHdr != null && EXPs != null)
                {
                    for (var i = 0; i < EXPs.Length; i++)
                        RowHdrPart[i] = EXPs[i].ToString();
                }
            }
            return base.ReCalculate(OverrideDirtyFlag);
        }

        /// <summary>
        /// Refreshes the labels through ReCalculate first, then resizes the grid to NumberExposures
        /// rows and six columns, filling new cells with NaN at rowOffset; e.g. an 8-by-6 grid
        /// resized to 10 exposures becomes 10-by-6. Without a project structure only the base
        /// resize runs.
        /// </summary>
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            var projectStructure = ObjectManager.ProjectStructure;
            if (projectStructure != null)
            {
                ReCalculate();

                const int cColumns = 6;
                _dataPart = SyvaLio.CalsavexReDimensioning.N_ReDim(_dataPart, NumberExposures, cColumns, double.NaN, rowOffset);
            }
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        /// <summary>
        /// Wipes out service provided datapart and datapart total 
        /// </summary>
        /// <param name="includeAssumptions"></param>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // The weights are reset only when the caller asks for assumptions to be removed; the
            // base clearing runs either way.
            if (includeAssumptions)
            {
                SetToDefaultValues();
            }
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        /// <summary>
        /// This is for accessing project files only
        /// </summary>
        /// <param name="KVPInfo"></param>
        /// <param name="SegmentIndex"></param>
        /// <returns></returns>
        public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Saving to a project writes the stored weights into KVPInfo.
            var KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + "MethodWeights";
            // The grid is written as stored, zeros included, so reopening a project restores the
            // entered values; only the calculation input swaps zeros for NaN.
            if (_dataPart != null)
            {
                KVPInfo.AddOrUpdate(KVPKey, SyvaLio.NovusMatlabFormatConversions.NN_ToMatrixString(new[] { _dataPart }));
            }
            return base.AddToProjectKVPs(KVPInfo, SegmentIndex);
        }

        /// <summary>
        ///  This is for accessing project files only
        /// </summary>
        /// <param name="KVPInfo"></param>
        /// <param name="SegmentIndex"></param>
        /// <returns></returns>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + "MethodWeights";
            var KVPvalue = string.Empty;
            // Each key is optional, and a missing one keeps the current value; e.g. a project
            // without EXP_DATE keeps the labels built from the project structure.
            if (KVPInfo.ContainsKey(KVPKey))
            {
                KVPvalue = KVPInfo[KVPKey];
                _dataPart = SyvaLio.CalsavexMatlabFormatConversions.DoubleMatrixFromString(KVPvalue);
            }

            KVPKey = Utilities.CreateLOBPrefix(SegmentIndex) + "EXP_DATE";
            if (KVPInfo.ContainsKey(KVPKey))
            {
                KVPvalue = KVPInfo[KVPKey];
                RowHdrPart = SyvaLio.CalsavexMatlabFormatConversions.N_FromRowVectorString<string>(KVPvalue);
            }

            return base.LoadFromProjectKVPs(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Model Weights Serialization
        /// </summary>
        /// <param name="isLoading">True if loading from service or project file</param>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => _dataPart, "MethodWeights");
            serializer.Serialize(() => RowHdrPart, "EXP_DATE");
        }

        /// <summary>
        /// Converts the grid cell by cell into an object matrix through MatrixFromTtoObjectMatrix.
        /// </summary>
        public override object[,] GetObjectData()
        {
            return DataPart.MatrixFromTtoObjectMatrix();
        }

        /// <summary>
        /// Merges the given values into the grid and returns true; any failure is rethrown as a new
        /// Exception that carries only the original message, so false is never returned.
        /// </summary>
        public override bool SetObjectData(object[,] Values)
        {
            bool Retval = false;
            try
            {
                DataPart = DataPart.UpdateDataPartMatrix(Values);
                Retval = true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return Retval;
        }

        public override bool ValidateData(DataValidation.ModelClass ForClass = DataValidation.ModelClass.All, params DataValidation.ModelExecutionTypes[] ForServiceType)
        {
            var Retval = true;
            // When no service types are given, validation passes without looking at the grid;
            // otherwise the cells are checked only when at least one of the six ODP service types
            // is requested.
            if (ForServiceType == null || ForServiceType.Length == 0)
            {
                return Retval; //all services.
            }
            if (ForServiceType.Contains(DataValidation.ModelExecutionTypes.Paid_ODP_CAPE_COD) ||
                ForServiceType.Contains(DataValidation.ModelExecutionTypes.Paid_ODP_BF) ||
                ForServiceType.Contains(DataValidation.ModelExecutionTypes.Paid_ODP_Chain_Ladder) ||
                ForServiceType.Contains(DataValidation.ModelExecutionTypes.Incurred_ODP_BF) ||
                ForServiceType.Contains(DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod) ||
                ForServiceType.Contains(DataValidation.ModelExecutionTypes.Incurred_ODP_ChainLadder))
            {
                //Values between 0 and 1, inclusive.
                if (_dataPart != null)
                {
                    for (var r = 0; r < _dataPart.GetLength(0); r++)
                    {
                        for (var c = 0; c < _dataPart.GetLength(1); c++)
                        {
                            //Can't be negative dollarz in finance!
                            if (!_dataPart[r, c].ValidateByCriteria(double.NaN, 0d, double.NaN, 1d, null, null))
                            {
                                if (double.IsNaN(_dataPart[r, c]))//NaN is allowed.
                                    continue;

                                // A failing cell adds one validation item for each requested ODP
                                // service type, naming that service, the owning segment and the
                                // 0-to-1 rule; e.g. a request for Paid_ODP_BF and Incurred_ODP_BF
                                // adds two items.
                                if (ForServiceType.Contains(DataValidation.ModelExecutionTypes.Paid_ODP_CAPE_COD))
                                {
                                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Paid_ODP_CAPE_COD], SegmentOwner.Name, "Model Weights:", " Values entered must be between 0 and 1", this);
                                    Retval = false;
                                }
                                if (ForServiceType.Contains(DataValidation.ModelExecutionTypes.Paid_ODP_BF))
                                {
                                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Paid_ODP_BF], SegmentOwner.Name, "Model Weights:", " Values entered must be between 0 and 1", this);
                                    Retval = false;
                                }
                                if (ForServiceType.Contains(DataValidation.ModelExecutionTypes.Paid_ODP_Chain_Ladder))
                                {
                                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Paid_ODP_Chain_Ladder], SegmentOwner.Name, "Model Weights:", " Values entered must be between 0 and 1", this);
                                    Retval = false;
                                }

                                if (ForServiceType.Contains(DataValidation.ModelExecutionTypes.Incurred_ODP_BF))
                                {
                                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Incurred_ODP_BF], SegmentOwner.Name, "Model Weights:", " Values entered must be between 0 and 1", this);
                                    Retval = false;
                                }
                                if (ForServiceType.Contains(DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod))
                                {
                                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod], SegmentOwner.Name, "Model Weights:", " Values entered must be between 0 and 1", this);
                                    Retval = false;
                                }
                                if (ForServiceType.Contains(DataValidation.ModelExecutionTypes.Incurred_ODP_ChainLadder))
                                {
                                    Validation.AddItem(Validation.FullNameMap[DataValidation.ModelExecutionTypes.Incurred_ODP_ChainLadder], SegmentOwner.Name, "Model Weights:", " Values entered must be between 0 and 1", this);
                                    Retval = false;
                                }

                                // Returns right after the first failing cell, so at most one cell
                                // produces messages per call.
                                return Retval;//any failure break out now.
                            }
                        }
                    }
                }
            }
            return Retval;
        }
    }
}
