using SyvaLio;

using Belnevan.Client.Common;

using System;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Rank correlation of the simulated results of the segments: a result of the aggregation, a
    /// square matrix with one row and column per segment.
    /// </summary>
    public class RankCorrelation : SegmentCorrelationBase
    {
        #region Properties...

        protected override string InternalTitle
        {
            get { return "ODP Bootstrap Rank Correlation of Simulated Results"; }
        }

        #endregion

        #region Constructors...
        public RankCorrelation()
        { }

        public RankCorrelation(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
        }
        #endregion

        #region ISaveableUI Implementation...

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Aggregation_Assumptions_Rank_Correlation; }
        }

        #endregion

        #region Table External Methods Implementation

        /// <summary>
        /// The engine returns the matrix as the aggregate's correlation of simulated results; a
        /// missing key keeps the current matrix.
        /// </summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string theKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", @"LOBAggr_CorrMatrixRHO");
            if (KVPInfo.TryGetValue(theKey, out var theValue))
            {
                DataPart = CalsavexMatlabFormatConversions.DoubleMatrixFromString(theValue);
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }
        #endregion

        #region ITableShell Implementation...
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            NeedsCalculating = true;
            DataPart = DataPart.N_ReDim(NumberSegments, NumberSegments, double.NaN, 0);
            OnPropertyChanged(@"DataPart");

            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            if (OverrideDirtyFlag || NeedsCalculating)
            {
                ProjectViewModel lovRow = ObjectManager.ProjectModel;
                RowHdrPart = ColHdrPart = lovRow?.SegmentNames;
                OnPropertyChanged(@"RowHdrPart");
                OnPropertyChanged(@"ColHdrPart");
            }

            return base.ReCalculate(OverrideDirtyFlag);
        }
        #endregion

        #region IServiceModel Implementation
        /// <summary>
        /// The whole matrix is a service result, so it is cleared whatever the assumptions flag.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            SetToDefaultValues();
        }
        #endregion

        #region IAriusSerialization Implementation

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => DataPart, @"LOBAggr_CorrMatrixRHO");
        }

        #endregion
    }
}
