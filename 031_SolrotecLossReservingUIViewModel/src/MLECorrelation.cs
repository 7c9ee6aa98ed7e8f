


/*
 * Holds one per-segment correlation matrix (DataPart) and an integer degrees-of-freedom value for
 * a segment table, and moves both in and out of string key/value dictionaries. Keys are a segment
 * prefix plus a mapped name ("CorrMat", "DoF"), and project save/load reuse the same Matlab input
 * and result path, so both formats stay identical. Resize reshapes the matrix to one row and
 * column per segment and marks the table dirty. The next ReCalculate then labels both axes with
 * the project's segment names.
 */
using SyvaLio;

using Belnevan.Client.Common;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq.Expressions;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class MLECorrelation : SegmentCorrelationBase
    {
        #region Properties...

        protected override string InternalTitle
        {
            get
            {
                // The three placeholders are filled, in order, by the correlation text, the hetero
                // state and the short source name.
                return string.Format("ODP Bootstrap {0} Rank Correlation of Residuals {1} Hetero Adjustment – {2}",
                                     GetCorrelation(), GetHeteroState(), GetSourceName(false));
            }
        }

        public int DOFreedom
        {
            get;
            private set;
        }

        #endregion

        #region Constructors...
        /// <summary>
        /// Unlike the other constructor, this one does not call SetToDefaultValues, so DOFreedom
        /// keeps the int default of 0 only by language rule.
        /// </summary>
        public MLECorrelation()
        { }

        public MLECorrelation(Segment theMyLOB, Action<Table> initAction)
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
                // The table type is compared as a string against each enum member's name. If none
                // of the four matches, the ID falls through to Not_Set.
                if (tableType == TableExtension.eMethodTableTypes.PaidPrior.ToString())
                    return eDataObjectType.Aggregation_Assumptions_MLE_PaidPrior;
                else if (tableType == TableExtension.eMethodTableTypes.PaidAfter.ToString())
                    return eDataObjectType.Aggregation_Assumptions_MLE_PaidAfter;
                else if (tableType == TableExtension.eMethodTableTypes.IncdPrior.ToString())
                    return eDataObjectType.Aggregation_Assumptions_MLE_IncdPrior;
                else if (tableType == TableExtension.eMethodTableTypes.IncdAfter.ToString())
                    return eDataObjectType.Aggregation_Assumptions_MLE_IncdAfter;
                return eDataObjectType.Not_Set;
            }
        }

        #endregion

        #region IClearToDefaults Implementation

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            // Reset after the base reset so that a cleared table also sends a zero degrees of
            // freedom.
            DOFreedom = 0;
        }
        #endregion

        #region Table External Methods Implementation

        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string theKey;
            string theValue;

            // SegmentIndex picks the key prefix, so several segments can share one dictionary
            // without clashing; with the default NoneIndex the prefix comes from CreateLOBPrefix's
            // handling of that value.
            theKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", @"CorrMat");
            theValue = CalsavexMatlabFormatConversions.NN_ToMatrixString(DataPart);
            KVPInfo.AddOrUpdate(theKey, theValue);

            theKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", @"DoF");
            theValue = CalsavexMatlabFormatConversions.N_ToScalarString(DOFreedom);
            KVPInfo.AddOrUpdate(theKey, theValue);

            // Own entries are written first; the base call then adds its entries and decides the
            // returned result.
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string theKey;
            string theValue = string.Empty;

            theKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", @"CorrMat");
            // A missing key leaves the current matrix untouched rather than clearing it.
            if (KVPInfo.ContainsKey(theKey))
            {
                theValue = KVPInfo[theKey];
                DataPart = CalsavexMatlabFormatConversions.DoubleMatrixFromString(theValue);
            }

            theKey = Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName("", @"DoF");
            if (KVPInfo.ContainsKey(theKey))
            {
                theValue = KVPInfo[theKey];
                // An empty or null value is read as 0. Any other non-numeric text makes
                // Convert.ToInt32 throw a FormatException.
                if (string.IsNullOrEmpty(theValue))
                    theValue = @"0";
                DOFreedom = Convert.ToInt32(theValue);
            }

            return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }
        #endregion

        #region ITableShell Implementation...
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            // Set before resizing so the next ReCalculate refreshes the row and column headers for
            // the new segment count.
            NeedsCalculating = true;
            // The matrix is made square in the segment count, for example 4 segments gives a 4×4
            // grid.
            DataPart = DataPart.N_ReDim(NumberSegments, NumberSegments, double.NaN, 0);
            OnPropertyChanged(@"DataPart");

            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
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
            // includeAssumptions is not consulted; the matrix and DOFreedom are always reset.
            SetToDefaultValues();
        }

        #endregion

        #region IProjectAudit Implementation

        public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            // Project audit data reuses the Matlab keys, so a project round trip uses the same
            // "CorrMat"/"DoF" entries.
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
            // The same lambdas serve loading and saving, so isLoading is not needed here. The
            // names match the mapped names used in the dictionary keys.
            serializer.Serialize(() => DataPart, @"CorrMat");
            serializer.Serialize(() => DOFreedom, @"DoF");
        }

        #endregion
    }
}
