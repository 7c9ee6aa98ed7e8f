


/*
 * Holds a square per-segment matrix of p-values in DataPart and copies it to and from string
 * key/value dictionaries under a segment prefix plus the mapped name "PValue". Project save and
 * load go through the same Matlab input and result methods, so the two formats match. Resize
 * reshapes the matrix to the segment count and marks the table dirty. ReCalculate then puts the
 * project's segment names on both axes.
 */
using SyvaLio;

using Belnevan.Client.Common;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq.Expressions;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class PairWiseCorrelation : SegmentCorrelationBase
    {
        #region Properties...

        protected override string InternalTitle
        {
            get
            {
                // The placeholders take the correlation text, the hetero state and the short
                // source name, in that order.
                return string.Format("ODP Bootstrap P-Values of {0} Rank Correlation of Residuals {1} Hetero Adjustment – {2}",
                                     GetCorrelation(), GetHeteroState(), GetSourceName(false));
            }
        }

        #endregion

        #region Constructors...
        /// <summary>
        /// This constructor skips SetToDefaultValues; only the one taking a segment resets the
        /// table.
        /// </summary>
        public PairWiseCorrelation()
        { }

        public PairWiseCorrelation(Segment theMyLOB, Action<Table> initAction)
            : base(theMyLOB, initAction)
        {
            SetToDefaultValues();
        }
        #endregion

        #region ISaveableUI Implementation...

        protected override eDataObjectType _ExportID
        {
            get
            {
                // Build the ID based on the basic ID and the latest development state
                var tableType = this.GetTableType();
                // Matching is by enum member name as a string. An unrecognised table type yields
                // Not_Set.
                if (tableType == TableExtension.eMethodTableTypes.PaidPrior.ToString())
                    return eDataObjectType.Aggregation_Assumptions_PairWise_PaidPrior;
                else if (tableType == TableExtension.eMethodTableTypes.PaidAfter.ToString())
                    return eDataObjectType.Aggregation_Assumptions_PairWise_PaidAfter;
                else if (tableType == TableExtension.eMethodTableTypes.IncdPrior.ToString())
                    return eDataObjectType.Aggregation_Assumptions_PairWise_IncdPrior;
                else if (tableType == TableExtension.eMethodTableTypes.IncdAfter.ToString())
                    return eDataObjectType.Aggregation_Assumptions_PairWise_IncdAfter;
                return eDataObjectType.Not_Set;
            }
        }

        #endregion

        #region Table External Methods Implementation

        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string theKey;
            string theValue;

            theKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", @"PValue");
            theValue = CalsavexMatlabFormatConversions.NN_ToMatrixString(DataPart);
            // Only the p-value matrix is written here, and the base call adds its own entries and
            // supplies the result.
            KVPInfo.AddOrUpdate(theKey, theValue);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string theKey;
            string theValue;

            theKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", @"PValue");
            // If the key is absent, the existing matrix is kept as is.
            if (KVPInfo.ContainsKey(theKey))
            {
                theValue = KVPInfo[theKey];
                DataPart = CalsavexMatlabFormatConversions.DoubleMatrixFromString(theValue);
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }
        #endregion

        #region ITableShell Implementation...
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // Marks the table dirty first so the next ReCalculate rebuilds the headers for the new
            // segment count.
            NeedsCalculating = true;
            // The matrix becomes segments × segments, for example 3 segments give 3×3, one cell
            // per segment pair.
            DataPart = DataPart.N_ReDim(NumberSegments, NumberSegments, double.NaN, 0);
            OnPropertyChanged(@"DataPart");

            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            // Headers are rebuilt only when the table is dirty or the caller forces it. The base
            // ReCalculate runs in every case.
            if (OverrideDirtyFlag || NeedsCalculating)
            {
                ProjectViewModel lovRow = ObjectManager.ProjectModel;
                if (lovRow != null)
                    RowHdrPart = ColHdrPart = lovRow.SegmentNames;
                else
                    RowHdrPart = ColHdrPart = null;
                OnPropertyChanged(@"RowHdrPart");
                OnPropertyChanged(@"ColHdrPart");
            }

            return base.ReCalculate(OverrideDirtyFlag);
        }
        #endregion

        #region IServiceModel Implementation
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            // This uses the inherited SetToDefaultValues whatever includeAssumptions says, since
            // this class adds no fields of its own to reset.
            SetToDefaultValues();
        }

        #endregion

        #region IProjectAudit Implementation

        public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project data is stored under the same "PValue" key that the Matlab exchange uses.
            return this.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return this.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }
        #endregion

        #region IAriusSerialization Implementation

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            // The name "PValue" is the same one used for the dictionary key, and the call is the
            // same for loading and saving.
            serializer.Serialize(() => DataPart, @"PValue");
        }

        #endregion
    }
}
