/*
 * Holds one segment's cumulative incurred-loss triangle in DataPart. It writes DataPart to a
 * key/value map, and reads it back, under the segment-prefixed key "Incd_CumTri". It reports a
 * validation error when certain incurred model runs are requested while the triangle has no user
 * input. When the data changes, UpdateDependantObjects finds the incremental incurred triangle and
 * the incurred age-to-age factor object for the same segment through ObjectManager and marks both
 * dirty so they recompute later. Serialize only reads on load, so saving goes through the
 * key/value path.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SyvaLio;
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class CumIncdLossTriangle : RPCumulativeTriangle
    {
        /// <summary>
        /// Lookups cached by UpdateDependantObjects; each stays null until a matching object is
        /// found, and the lookup is retried on every call while it is null.
        /// </summary>
        private IncremIncdLossTriangle IncremIncdLossInstance;
        private LinkRatiosAndAverages IncdLinkRatiosAndAveragesInstance;

        protected override string InternalTitle => "Cumulative Incurred Loss Data";

        public CumIncdLossTriangle() : base()
        {
        }

        /// <summary>
        /// Passes the incurred classifier to the base, resets to defaults and turns calculations on
        /// before the fixed LinkedTableId is set.
        /// </summary>
        public CumIncdLossTriangle(Segment theMyLOB) :
            base(theMyLOB, (t) => t.ClassifyAsIncd())
        {
            SetToDefaultValues();
            base.CalculationsON = true;
            LinkedTableId = 101000011;
        }

        public void UpdateSource()
        {
            UpdateDependantObjects();
        }

        public void UpdateDependantObjects()
        {
            // Once an instance is found it is reused, so a dependent replaced later in
            // ObjectManager would not be seen through this field.
            if (IncremIncdLossInstance == null)
            {
                IncremIncdLossInstance = ObjectManager.FindObjectFromExportID(SegmentOwnerID, eDataObjectType.Incd_Loss_Incremental.ToString()) as IncremIncdLossTriangle;
            }
            if (IncdLinkRatiosAndAveragesInstance == null)
            {
                IncdLinkRatiosAndAveragesInstance = ObjectManager.FindObjectFromExportID(SegmentOwnerID, eDataObjectType.Incd_Age_To_Age_Factors.ToString()) as LinkRatiosAndAverages;
            }
            // The null checks let marking proceed when a dependent is absent from the segment;
            // only the dependents found are flagged.
            if (IncremIncdLossInstance != null) IncremIncdLossInstance.IsDirty = true;
            if (IncdLinkRatiosAndAveragesInstance != null) IncdLinkRatiosAndAveragesInstance.IsDirty = true;
        }
        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.Incd_Loss_Cumulative; }
        }

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
        }
        /// <summary>
        /// The segment prefix lets several segments share one map. AddOrUpdate overwrites an
        /// earlier value for the same key, and the base then adds its own entries.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string myKey = null;
            string myValue = null;
            myKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Incd_CumTri";
            myValue = DataPart.N_ToMatrixString();
            KVPInfo.AddOrUpdate(myKey, myValue);
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        /// <summary>
        /// Project saves reuse the model-input keys, so LoadFromProjectKVPs reads back exactly what
        /// is written here.
        /// </summary>
        public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return this.AddToMatlabInput(KVPInfo, SegmentIndex);
        }
        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string myKey = null;
            string myValue = null;
            myKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Incd_CumTri";
            // A missing key is parsed as an empty string rather than throwing on the dictionary
            // lookup.
            myValue = KVPInfo.ContainsKey(myKey) ? KVPInfo[myKey] : string.Empty;
            DataPart = myValue.DoubleMatrixFromString();
            return base.LoadFromProjectKVPs(KVPInfo, SegmentIndex);
        }

		public override void Serialize(Serializer s, bool isLoading)
		{
			// Nothing is written when isLoading is false; only the load direction fills DataPart.
			if (isLoading) s.Serialize<double>(() => DataPart, "Incd_CumTri");
		}
        public override bool ValidateData(DataValidation.ModelClass ForClass = DataValidation.ModelClass.All, params DataValidation.ModelExecutionTypes[] ForServiceType)
        {
            var NoErrorsAreFound = true;
            // A null run list counts as valid and adds no validation items.
            if (ForServiceType == null) return NoErrorsAreFound;

            // Only these three incurred ODP run types require input here; any other run type
            // passes whatever DataPart holds.
            var userInputRequiredList = new[]
			{
				DataValidation.ModelExecutionTypes.Incurred_ODP_ChainLadder,
				DataValidation.ModelExecutionTypes.Incurred_ODP_BF,
				DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod,
			};

            foreach (var ExecutionType in ForServiceType)
            {
                // Each matching entry adds its own item. For example, {Incurred_ODP_BF,
                // Paid_ODP_BF} with no user input adds one item and returns false, because
                // Paid_ODP_BF is not in the list.
                if (userInputRequiredList.Contains(ExecutionType) 
                    && !DataPart.ContainsUserInput())
                {
                    VMBase.Validation.AddItem(
                        VMBase.Validation.FullNameMap[ExecutionType],
                        SegmentOwner.Name,
                        "Incurred Losses - Cumulative",
                        "User input is required for the 'Cumulative Incurred Loss' triangle.",
                        this);

                    NoErrorsAreFound = false;
                }
            }

            return NoErrorsAreFound;
        }
    }
}
