/*
 * Two triangle types exchange data with MATLAB through string dictionaries. GlmWeights holds one
 * weight per exposure/development cell, starting at 1.0. It writes the weights under the
 * "GlmWeights" key. When the project structure changes, it carries the existing weights into the
 * new shape as long as the period lengths stay the same. GlmPearsonResidualsTriangle holds paid
 * residuals read back from segment-prefixed result keys; its cells default to NaN and new cells
 * are NaN-filled on resize. Both types take their matrix sizes from the object manager's project
 * structure, so that structure must exist before defaults are applied.
 */
using System;
using System.Collections.Generic;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class GlmWeights : Triangle
    {
        #region Attributes

        /// <summary>
        /// These hold the structure dimensions from the last time the data part was built. Resize
        /// builds its copy mask from these old values, so InitDataPart is the only place that
        /// refreshes them.
        /// </summary>
        int _numExpPeriods;
        int _numDevPeriods;
        int _lenExpPeriod;
        int _lenDevPeriod;

        #endregion Attributes

        #region Constructors
        public GlmWeights()
        {
        }

        public GlmWeights(Segment theMyLOB, Action<Table> action) : base(theMyLOB, action)
        {
            this.SetToDefaultValues();
        }

        #endregion Constructors

        #region Properties

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Glm_Weights; }
        }
        #endregion Properties

        #region Methods


        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            this.InitDataPart();
            return;
        }

        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // The weights are added before the base call, and both write into the same dictionary.
            KVPInfo.AddOrUpdate("GlmWeights", this.DataPart.NN_ToMatrixString());
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        protected override string InternalTitle
        {
            get
            {
                return "GLM Weights Array";
            }
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // Only the weight matrix is serialized; the recorded dimension and length fields are
            // not.
            serializer.Serialize(() => this.DataPart, "");
            return;
        }

        public override bool Resize()
        {
            // This passes a row offset of -1, so the overload shifts each kept row up by one.
            this.Resize(this.ObjectManager.ProjectStructure.NumExpPeriods, this.ObjectManager.ProjectStructure.NumDevPeriods, -1, -1);
            return base.Resize();
        }

        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            if (this.DataPart != null)
            {
                // If the shape already matches, nothing changes and existing weights are kept.
                if (NumberExposures != this.DataPart.GetLength(0) || NumberDevelopmentPeriods != this.DataPart.GetLength(1))
                {
                    // If either period length has changed, the weights are reset to the 1.0
                    // defaults instead of being copied.
                    if (this._lenExpPeriod != this.ObjectManager.ProjectStructure.LenExpPeriod || this._lenDevPeriod != this.ObjectManager.ProjectStructure.LenDevPeriod)
                    {
                        this.InitDataPart();
                    }
                    else
                    {
                        var isFirstRowOfStructure = ObjectManager.ProjectSettings.IsFirstExpPerIncAllPrior;
                        double[,] TempDataPart = this.DataPart.CopyMatrixAPI();
                        // The mask must be built before InitDataPart overwrites the recorded
                        // dimensions. It decides which old cells are copied.
                        bool[,] inputMask = Triangle.GetDataInputMask(_numExpPeriods, _numDevPeriods, _lenExpPeriod, _lenDevPeriod);

                        this.InitDataPart();

                        int RowCountTemp = TempDataPart.GetLength(0);
                        int ColCountTemp = TempDataPart.GetLength(1);

                        for (int i = 0; i < RowCountTemp; i++)
                        {
                            for (int j = 0; j < ColCountTemp; j++)
                            {
                                // Example with rowOffset -1 and the first-row flag set: row 0
                                // stays at 0, row 1 would land on 0 and is skipped, and row 2
                                // moves to 1. Without the flag, row 0 maps to -1 and is dropped by
                                // the bounds check.
                                int newRow = i + (isFirstRowOfStructure && i == 0 ? 0 : rowOffset);

                                if (!(isFirstRowOfStructure && i != 0 && (i + rowOffset) == 0))
                                {
                                    // These checks drop any cell whose target lies outside the new
                                    // matrix, and any cell the mask excludes.
                                    if (inputMask[i, j] && newRow < this.DataPart.GetLength(0) && j < this.DataPart.GetLength(1) && newRow >= 0)
                                    {
                                        this.DataPart[newRow, j] = TempDataPart[i, j];
                                    }
                                }
                            }
                        }
                        this.ScrubDataPart(this.DataPart);
                    }
                }
            }
            return true;
        }
        private void InitDataPart()
        {
            // With no project structure, both DataPart and the recorded dimensions stay unchanged.
            if (this.ObjectManager.ProjectStructure != null)
            {
                var objStruc = this.ObjectManager.ProjectStructure;
                // Every cell starts at 1.0, and then the matrix is scrubbed.
                this.DataPart = 1.0.MatrixSetToDefaultValues(objStruc.NumExpPeriods, objStruc.NumDevPeriods);

                this._numExpPeriods = objStruc.NumExpPeriods;
                this._numDevPeriods = objStruc.NumDevPeriods;
                this._lenExpPeriod = objStruc.LenExpPeriod;
                this._lenDevPeriod = objStruc.LenDevPeriod;
                this.ScrubDataPart(this.DataPart);
            }
        }
        #endregion Methods
    }

    public class GlmPearsonResidualsTriangle : Triangle
    {
        public override double[,] DataPart
        {
            get; set;
        }

        string _dataPart = string.Empty;

        #region Constructors
        public GlmPearsonResidualsTriangle()
        {
        }

        public GlmPearsonResidualsTriangle(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
            this.SetToDefaultValues();
        }

        #endregion Constructors

        #region Properties
        /// <summary>
        /// Export Object ID (DataObject)
        /// </summary>
        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Glm_Pearson_Residuals; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Set data part to a default "blank" value
        /// </summary>
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            if (this.ObjectManager.ProjectStructure != null)
            {
                // NaN marks blank cells. With no project structure, the matrix is left as it is.
                this.DataPart = double.NaN.MatrixSetToDefaultValues(this.ObjectManager.ProjectStructure.NumExpPeriods, this.ObjectManager.ProjectStructure.NumDevPeriods);
            }
        }

        /// <summary>
        /// Basic handling of inputs coming from matlab to the UI app
        /// </summary>
        /// <param name="KVPInfo"></param>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            var keyPrefix = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex);
            // The lookup key is the segment prefix followed by the mapped name. If the key is
            // missing, the current matrix is kept and only the base load runs.
            var key = keyPrefix + this.GetMapName("", "PaidGlmISPResiduals");

            if (KVPInfo.ContainsKey(key))
            {
                string tempDataPart = KVPInfo[key];
                this.DataPart = tempDataPart.DoubleMatrixFromString();
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }

        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // Existing residuals are reshaped and shifted by rowOffset, and any new cells are
            // filled with NaN.
            this.DataPart = this.DataPart.N_ReDim(NumberExposures, NumberDevelopmentPeriods, double.NaN, rowOffset);
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // The matrix is reset to NaN before the base class removes its own service data.
            this.SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return this.LoadFromMatlabResults(KVPInfo, SegmentIndex); //some triangles can be loaded either way
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => this.DataPart, "PaidGlmISPResiduals");
            return;
        }

        protected override string InternalTitle
        {
            get
            {
                return "GLM Standardized Pearson Residuals – Paid Loss";
            }
        }
        #endregion Methods
    }
}
