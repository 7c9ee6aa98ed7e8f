using SyvaLio;

using Belnevan.Client.Common;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// The rank correlation matrix the user selects for aggregating the segments, with the degrees
    /// of freedom of the t-distribution it is applied with: an input of the aggregation, sent to
    /// the engine as CorrCoefMatrix and tDistDoF. New segments start uncorrelated (1 on the
    /// diagonal, 0 elsewhere).
    /// </summary>
    public class UserSelectedCorrelation : SegmentCorrelationBase
    {
        #region Properties...

        protected override string InternalTitle
        {
            get { return "ODP Bootstrap User-Selected Rank Correlation Matrix"; }
        }

        public int DOFreedom
        {
            get;
            set;
        }

        #endregion

        #region Constructors...
        public UserSelectedCorrelation()
        { }

        public UserSelectedCorrelation(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            SetToDefaultValues();
        }

        /// <summary>
        /// The matrix is built for the given segment names, in their order.
        /// </summary>
        public UserSelectedCorrelation(Segment theMyLOB, Action<Table> initAction, IEnumerable<string> lobNames)
            : base(theMyLOB, initAction)
        {
            RowHdrPart = ColHdrPart = lobNames.ToArray();
            DataPart = Uncorrelated(RowHdrPart.Length);
            DOFreedom = 0;
        }
        #endregion

        #region ISaveableUI Implementation...

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Aggregation_Assumptions_User_Selected_Correlation; }
        }

        #endregion

        #region IClearToDefaults Implementation

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            if (DataPart != null)
            {
                DataPart = Uncorrelated(DataPart.GetLength(0));
            }
            DOFreedom = 0;
        }
        #endregion

        #region Table External Methods Implementation

        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string theKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", @"CorrCoefMatrix");
            KVPInfo.AddOrUpdate(theKey, CalsavexMatlabFormatConversions.NN_ToMatrixString(DataPart));

            theKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", @"tDistDoF");
            KVPInfo.AddOrUpdate(theKey, CalsavexMatlabFormatConversions.N_ToScalarString(DOFreedom));

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Each key is optional; an absent key keeps the current value, and an empty DoF reads as 0.
        /// </summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string theKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", @"CorrCoefMatrix");
            if (KVPInfo.TryGetValue(theKey, out var theValue))
            {
                DataPart = CalsavexMatlabFormatConversions.DoubleMatrixFromString(theValue);
            }

            theKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", @"tDistDoF");
            if (KVPInfo.TryGetValue(theKey, out theValue))
            {
                DOFreedom = string.IsNullOrEmpty(theValue) ? 0 : Convert.ToInt32(theValue);
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }
        #endregion

        #region ITableShell Implementation...
        /// <summary>
        /// Keeps the matrix square at the segment count; added segments are uncorrelated with the
        /// others.
        /// </summary>
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            NeedsCalculating = true;
            int n = DataPart?.GetLength(0) ?? 0;
            if (NumberSegments > 0 && NumberSegments != n)
            {
                DataPart = Resized(DataPart, NumberSegments, i => i < n ? i : -1);
                OnPropertyChanged(@"DataPart");
            }

            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        /// <summary>
        /// A segment added at segRow gets an uncorrelated row and column there; a segment removed
        /// from segRow takes its row and column with it. The other correlations keep their pairs.
        /// </summary>
        public override bool ResizeCorrelation(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int segRow)
        {
            int n = DataPart?.GetLength(0) ?? 0;
            if (NumberSegments > n)
            {
                DataPart = Resized(DataPart, NumberSegments, i => i < segRow ? i : i == segRow ? -1 : i - 1);
            }
            else if (NumberSegments < n)
            {
                DataPart = Resized(DataPart, NumberSegments, i => i < segRow ? i : i + 1);
            }
            NeedsCalculating = true;
            OnPropertyChanged(@"DataPart");

            return base.ResizeCorrelation(NumberExposures, NumberDevelopmentPeriods, NumberSegments, segRow);
        }

        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            if (OverrideDirtyFlag || NeedsCalculating)
            {
                ProjectViewModel lovRow = ObjectManager.ProjectModel;
                if (lovRow != null)
                {
                    RowHdrPart = ColHdrPart = lovRow.SegmentNames;
                    OnPropertyChanged(@"RowHdrPart");
                    OnPropertyChanged(@"ColHdrPart");
                }
            }

            return base.ReCalculate(OverrideDirtyFlag);
        }

        /// <summary>
        /// The new matrix's row and column i come from the old index oldIndex(i); -1 marks a new
        /// segment.
        /// </summary>
        private static double[,] Resized(double[,] source, int size, Func<int, int> oldIndex)
        {
            var result = Uncorrelated(size);
            for (int r = 0; r < size; r++)
            {
                for (int c = 0; c < size; c++)
                {
                    int oldR = oldIndex(r), oldC = oldIndex(c);
                    if (source != null && oldR >= 0 && oldC >= 0 && oldR < source.GetLength(0) && oldC < source.GetLength(1))
                    {
                        result[r, c] = source[oldR, oldC];
                    }
                }
            }
            return result;
        }

        private static double[,] Uncorrelated(int size)
        {
            var result = new double[size, size];
            for (int i = 0; i < size; i++)
            {
                result[i, i] = 1.0;
            }
            return result;
        }
        #endregion

        #region IServiceModel Implementation
        /// <summary>
        /// The matrix is an assumption: it is cleared only together with the assumptions.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            if (includeAssumptions)
            {
                SetToDefaultValues();
            }
        }
        #endregion

        #region IProjectAudit Implementation

        public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return this.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        #endregion

        #region IAriusSerialization Implementation

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => DataPart, @"CorrCoefMatrix");
            serializer.Serialize(() => DOFreedom, @"tDistDoF");
        }

        #endregion
    }
}
