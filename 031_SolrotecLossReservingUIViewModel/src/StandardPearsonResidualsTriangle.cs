/*
 * Holds a matrix of standardized Pearson residuals for a paid or incurred triangle, taking its
 * export ID and title from the model and source it belongs to. The matrix goes out to Matlab input
 * and comes back from Matlab results under one key, built from the segment prefix and GetMapName
 * with "ISPResiduals". Loading from project KVPs reuses the results loader. Resetting to defaults
 * and wiping service data both refill the matrix with NaN at the project's exposure-by-development
 * size, and Resize keeps NaN as the fill value.
 */
using Solrotec.LossReserving.UI.ViewModel.Model;
using SyvaLio;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class StandardPearsonResidualsTriangle : Triangle
    {
        /// <summary>
        /// Dynamically Generated Title
        /// </summary>
        protected override string InternalTitle
        {
            // The title is rebuilt on every read from the current model name and source name.
            get
            {
                return string.Format("{0} Standardized Pearson Residuals – {1}",
                    this.GetModelName(),
                    this.GetSourceName(false));
            }
        }

        /// <summary>
        /// Gets or sets the data part.  The Matrix of numbers used for display
        /// </summary>
        /// <value>
        /// The data part.
        /// </value>
        /// <remarks>
        /// Go to TableExtension to find GetTableTypeExEnum() and GetMapName() functions
        /// </remarks>
        public double[,] DataPart { get; set; }

        #region Constructors
        private string _dataPart = string.Empty;
        public StandardPearsonResidualsTriangle()
            : base()
        {
        }

        /// <summary>
        /// Fills the default NaN matrix straight away, after the base constructor has run the init
        /// action.
        /// </summary>
        public StandardPearsonResidualsTriangle(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            this.SetToDefaultValues();
        }
        #endregion

        protected override eDataObjectType _ExportID
        {
            get
            {
                // Any table type other than paid or incurred gives Not_Set.
                var TableType = TableExtension.GetTableTypeExEnum(this);

                if (TableType == TableExtension.eMethodTableTypesEx.Paid)
                    return eDataObjectType.Paid_Loss_Residual;
                else if (TableType == TableExtension.eMethodTableTypesEx.Incd)
                    return eDataObjectType.Incd_Loss_Residual;
                return eDataObjectType.Not_Set;
            }
        }

        #region Serialization, Setting, Resizing Interfaces
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();

            // Without a project structure, DataPart keeps its earlier value, which may still be
            // null.
            if (this.ObjectManager.ProjectStructure != null) this.DataPart = NovusTypeConversions.MatrixSetToDefaultValues<double>(Double.NaN, this.ObjectManager.ProjectStructure.NumExpPeriods, this.ObjectManager.ProjectStructure.NumDevPeriods);
        }

        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Builds the same key that LoadFromMatlabResults reads, so a written matrix can be
            // read back.
            string sPre_ = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "ISPResiduals", true, true, true); ;
            string s = this.DataPart.N_ToMatrixString();

            KVPInfo.AddOrUpdate(sPre_, s);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// When the key is absent, DataPart keeps its current contents; base.LoadFromMatlabResults
        /// runs either way.
        /// </summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // get key name
            string sPre_ = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", "ISPResiduals", true, true, true);

            // only load when the key is present in the KVPInfo dictionary
            if (KVPInfo.ContainsKey(sPre_))
            {

                // extract value from dictionary
                string val = KVPInfo[sPre_];

                // convert value to matrix object and save
                this.DataPart = val.DoubleMatrixFromString();

            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);

        }

        #region Sizing



        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // Rows and columns added by the resize are filled with NaN, and rowOffset is passed on
            // to N_ReDim.
            this.DataPart = CalsavexReDimensioning.N_ReDim(this.DataPart, NumberExposures, NumberDevelopmentPeriods, Double.NaN, rowOffset);
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        #endregion Sizing

        #region Wipe Service Data
        /// <summary>
        /// The residuals are reset to NaN before the base class clears its own service data.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            this.SetToDefaultValues();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        #endregion

        #region Import/Export
        /// <summary>
        /// Project files use the same key as the Matlab results, so the results loader serves for
        /// both.
        /// </summary>
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }
        #endregion


        #endregion
        /// <summary>
        /// Passes DataPart under "ISPResiduals" whatever isLoading is, and does not call
        /// base.Serialize.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => DataPart, "ISPResiduals");
        }
    }
}
