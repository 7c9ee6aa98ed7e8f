/*
 * Keeps a summary table of reconciliation results for one segment: a read-only matrix with one row
 * per exposure period and 13 columns, its totals, row labels, and a user-entered selected unpaid
 * amount per exposure period. Data moves in and out through string dictionaries whose keys carry a
 * segment prefix. It is written by AddToMatlabInput and read by LoadFromMatlabResults and
 * LoadFromProjectKVPs, and the Serializer stores the same arrays. Array sizes follow
 * ObjectManager.ProjectStructure.NumExpPeriods, and unfilled cells hold NaN. Changing
 * EnableShiftDist refreshes this segment's other summary objects. Selected amounts are totalled
 * through the project's CalculationCore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrotec.LossReserving.UI.Common;
using SyvaLio;
using Belnevan.Client.BIL.BusinessLogic;
using Belnevan.Client.Common;
using Prirebex.ViewModel;



namespace Solrotec.LossReserving.UI.ViewModel
{
    public class SummaryDeterministicTable : Table
    {
        public string[] ColHdrPart { get; set; }
        public string[] RowHdrPart {get; set;}
        public double[,] DataPart { get; set; }
        public double[] DataPartTotal { get; set; }


        /// <summary>
        /// The only input array here; the matrix and totals are results. ReCalculate and
        /// UpdateSource derive DataPartSelectedTotal from it.
        /// </summary>
        private double[] _dataPartSelected;
        public double[] DataPartSelected { get { return _dataPartSelected; } set { _dataPartSelected = value; } }
        public double DataPartSelectedTotal { get; set; }
        private bool _EnableShiftDist = false;
        public bool EnableShiftDist {
            get => _EnableShiftDist;
            set
            {
                // The notification and refresh run only on a real change, so assigning the current
                // value, as SetToDefaultValues does with false, triggers nothing.
                if (_EnableShiftDist != value)
                {
                    _EnableShiftDist = value;
                    OnPropertyChanged(() => EnableShiftDist);
                    this.RefreshThisSegmentsDataWithIDs(eDataObjectType.Summary_Of_Results_By_Model, eDataObjectType.Summary_Cash_Flow,
                        eDataObjectType.Summary_CDR, eDataObjectType.Summary_Deterministic_Calculations, eDataObjectType.Summary_Loss_Ratios,
                        eDataObjectType.Summary_Mean_Incrementals, eDataObjectType.Summary_RunOff,
                        eDataObjectType.Summary_Standard_Deviation_Incrementals, eDataObjectType.Summary_Unpaid,eDataObjectType.UnpaidGraph_Graph);
                }
            }
        }
        #region Constructors
        /// <summary>
        /// This constructor does not call SetToDefaultValues, so the headers and arrays stay null
        /// until something assigns them.
        /// </summary>
        public SummaryDeterministicTable()
        { }
        public SummaryDeterministicTable(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
            SetToDefaultValues();
        }
        #endregion Constructors
        #region Defaults
        protected override eDataObjectType _ExportID => eDataObjectType.Summary_Deterministic_Calculations;
        #endregion Defaults
        #region Title
        protected override string InternalTitle
        {
            get
            {
                string title = "ODP Bootstrap Deterministic Calculations – Best Estimate";
                return AppendSummaryText(title, false, false);
            }
        }
        #endregion
        #region DefaultData
        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
            ColHdrPart = new String[] { "Chain Ladder-\nPaid", "Chain Ladder-\nIncurred", "BF-Paid", "BF-Incurred", "Cape Cod-Paid", "Cape Cod-\nIncurred",
            "Weighted\nEstimate","Reconciled-\nPaid Amts.","Reconciled-\nIncurred Amts.","Reconciled-\nCase Reserv.",
            "Reconciled-\nIBNR","Reconciled-Est.\nOf Ult.","Reconciled-Est.\nOf Total Unpaid.","Selected Total\nUnpaid"};
            // Without a project structure, only the column headers are set and the data arrays
            // keep whatever they held.
            if (ObjectManager.ProjectStructure != null)
            {
                ResetReadOnlys();
                // NaN marks an exposure period with no selection yet; the length matches the
                // exposure period count.
                _dataPartSelected = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, ObjectManager.ProjectStructure.NumExpPeriods); // This one is an input
                EnableShiftDist = false;
            }
        }
        public void ResetReadOnlys()
        {
            if (ObjectManager.ProjectStructure != null)
            {
                RefreshLabels();
                // With the default structure of 10 exposure periods, this gives a 10 x 13 matrix
                // of NaN and a 13-element total vector.
                DataPart = NovusTypeConversions.MatrixSetToDefaultValues(double.NaN, ObjectManager.ProjectStructure.NumExpPeriods, 13); 
                DataPartTotal = NovusTypeConversions.VectorSetToDefaultValues(double.NaN, 13);
            }
        }
        #endregion DefaultData
        #region MatlabInterface
        /// <summary>
        /// Writes five entries. Each name gets the CreateLOBPrefix(SegmentIndex) prefix so that
        /// segments do not collide, and AddOrUpdate overwrites an entry already present.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            String varName = Utilities.CreateLOBPrefix(SegmentIndex) + "EXPDATE_TOTAL";
            String strToStore = CalsavexMatlabFormatConversions.N_ToRowVectorString(RowHdrPart);
            KVPInfo.AddOrUpdate(varName, strToStore);

            varName = Utilities.CreateLOBPrefix(SegmentIndex) + "ReconExhibit";
            strToStore = CalsavexMatlabFormatConversions.N_ToMatrixString(DataPart);
            KVPInfo.AddOrUpdate(varName, strToStore);

            varName = Utilities.CreateLOBPrefix(SegmentIndex) + "ReconExhibitTotal";
            strToStore = CalsavexMatlabFormatConversions.N_ToRowVectorString(DataPartTotal);
            KVPInfo.AddOrUpdate(varName, strToStore);

            varName = Utilities.CreateLOBPrefix(SegmentIndex) + "UnPaidSelEst";
            // The selection is written as a column vector and read back below with the matching
            // column reader.
            strToStore = CalsavexMatlabFormatConversions.N_ToColumnVectorString(_dataPartSelected);
            KVPInfo.AddOrUpdate(varName, strToStore);

            varName = Utilities.CreateLOBPrefix(SegmentIndex) + "EnableShiftDist";
            // Stored as text; LoadFromProjectKVPs turns it back into a bool by comparing its
            // lowercase form with "yes".
            strToStore = EnableShiftDist.ToYesOrNo();
            KVPInfo.AddOrUpdate(varName, strToStore);

            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }

        /// <summary>
        /// Every key is optional: a missing key leaves the current value untouched. EnableShiftDist
        /// is not read here but in LoadFromProjectKVPs.
        /// </summary>
        public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            String varName = Utilities.CreateLOBPrefix(SegmentIndex) + "EXPDATE_TOTAL";
            String theData = string.Empty;
            if(KVPInfo.ContainsKey(varName))
            {
                theData = KVPInfo[varName];
                RowHdrPart = CalsavexMatlabFormatConversions.N_FromRowVectorString<String>(theData);
            }

            varName = Utilities.CreateLOBPrefix(SegmentIndex) + "ReconExhibit";
            if (KVPInfo.ContainsKey(varName))
            {
                theData = KVPInfo[varName];
                DataPart = CalsavexMatlabFormatConversions.DoubleMatrixFromString(theData);
            }

            varName = Utilities.CreateLOBPrefix(SegmentIndex) + "ReconExhibitTotal";
            if (KVPInfo.ContainsKey(varName))
            {
                theData = KVPInfo[varName];
                DataPartTotal = CalsavexMatlabFormatConversions.N_FromRowVectorString<double>(theData);
            }


            varName = Utilities.CreateLOBPrefix(SegmentIndex) + "UnPaidSelEst";
            if (KVPInfo.ContainsKey(varName))
            {
                theData = KVPInfo[varName];
                _dataPartSelected = CalsavexMatlabFormatConversions.N_FromColVectorString<double>(theData);
            }

            return base.LoadFromMatlabResults(KVPInfo,SegmentIndex);

        }
        /// <summary>
        /// The total is recomputed only when the object is dirty or the caller forces it, but the
        /// base ReCalculate runs in every case.
        /// </summary>
        public override bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            if (OverrideDirtyFlag || NeedsCalculating)
            {
                if (this.ObjectManager.ProjectStructure != null)
                {
                    RefreshLabels();
                    DataPartSelectedTotal = ObjectManager.ProjectStructure.LiveCalculations.Sum(DataPartSelected, false);
                }
            }
            return base.ReCalculate(OverrideDirtyFlag);
        }

        public override void RefreshLabels()
        {
            // The type pattern skips the work when ProjectStructure is null or is not a Structure.
            if (ObjectManager.ProjectStructure is Structure myStructure)
            {
                RowHdrPart = myStructure.LiveCalculations.ExpDateTotProcessor(GetDataFormat());
                // The length check keeps an empty label array from being indexed. When the first
                // exposure period includes all prior periods, its label becomes "Prior".
                if(RowHdrPart.GetLength(0) > 0 && this.ProjectSettings != null && this.ProjectSettings.IsFirstExpPerIncAllPrior)
                {
                    RowHdrPart[0] = "Prior";
                }
                VMBase.Resync(() => RowHdrPart);

            }
        }
        #endregion MatlabInterface

        #region Resizing
        /// <summary>
        /// Marks the table dirty, then resizes the rows to NumberExposures. The matrix keeps its
        /// column count (1 if it was null), new cells are NaN, and rowOffset is passed through.
        /// DataPartTotal keeps its length.
        /// </summary>
        public override bool Resize(Int32 NumberExposures, Int32 NumberDevelopmentPeriods, Int32 NumberSegments, int rowOffset)
        {
            NeedsCalculating = true;
            DataPart = CalsavexReDimensioning.N_ReDim<double>(DataPart, NumberExposures, DataPart != null ? DataPart.GetLength(1) : 1, double.NaN, rowOffset);
            _dataPartSelected = CalsavexReDimensioning.N_ReDim<double>(_dataPartSelected, NumberExposures, double.NaN, rowOffset);
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }
        #endregion Resizing

        #region ImportFromDSResults
        /// <summary>
        /// Resets the results matrix and totals to NaN but keeps the user's selected vector.
        /// </summary>
        public override void RemoveServiceProvidedData(bool includeAssumptions)
        {
            ResetReadOnlys();
            base.RemoveServiceProvidedData(includeAssumptions);
        }

        #endregion ImportFromDSResults



        #region ExportFromDS

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string varName = Utilities.CreateLOBPrefix(SegmentIndex) + "EnableShiftDist";
            // A missing key becomes an empty string, which compares unequal to "yes" and so turns
            // the flag off. Assigning through the property can trigger the refresh of related
            // summaries.
            string theData = KVPInfo.ContainsKey(varName) ? KVPInfo[varName] : string.Empty;
            EnableShiftDist = theData.ToLower() == "yes";
            return LoadFromMatlabResults(KVPInfo, SegmentIndex);
        }



        /// <summary>
        /// isLoading is not consulted; the same calls run in both directions. Row labels and the
        /// selected total are not stored, because RefreshLabels and ReCalculate rebuild them.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => DataPart, "ReconExhibit");
            serializer.Serialize(() => DataPartTotal, "ReconExhibitTotal");
            serializer.Serialize(() => _dataPartSelected, "UnPaidSelEst");
            serializer.Serialize(() => EnableShiftDist);
        }
        #endregion ExportFromDS

        #region ShiftChain


        /// <summary>
        /// Recomputes the selected total at once, without ReCalculate's dirty check, and then
        /// raises the change notification for it.
        /// </summary>
        public void UpdateSource()
        {
            DataPartSelectedTotal = ObjectManager.ProjectStructure.LiveCalculations.Sum(DataPartSelected, false);
            VMBase.Resync(() => DataPartSelectedTotal);
        }

        #endregion ShiftChain

    }

}
