/*
 * Holds one segment's cumulative paid-loss triangle in DataPart, mirroring the incurred cumulative
 * triangle for paid data. The matrix is written to a key/value map under the segment-prefixed key
 * "Paid_CumTri" and loaded back from it. It is read from the serializer only when loading.
 * UpdateDependantObjects lazily finds the segment's incremental paid triangle and paid age-to-age
 * factor object through ObjectManager, caches them, and sets IsDirty on each one found.
 * ValidateData checks a longer list of run types than the incurred version, including incurred ODP
 * and Mack bootstrap runs, and requires user input in this triangle for any of them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SyvaLio;
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class CumPaidLossTriangle : RPCumulativeTriangle
    {
        /// <summary>
        /// Filled on demand by UpdateDependantObjects and kept once found; null means no matching
        /// object has been located yet.
        /// </summary>
        private IncremPaidLossTriangle IncremPaidLossInstance;
        private LinkRatiosAndAverages PaidLinkRatiosAndAveragesInstance;
        protected override string InternalTitle => "Cumulative Paid Loss Data";
        protected override eDataObjectType _ExportID => eDataObjectType.Paid_Loss_Cumulative;
        public CumPaidLossTriangle() : base()
        {
        }

        /// <summary>
        /// The paid classifier goes to the base. Defaults are then applied and calculations
        /// enabled, and LinkedTableId is set last to this type's fixed value.
        /// </summary>
        public CumPaidLossTriangle(Segment theMyLOB) :
            base(theMyLOB, (t) => t.ClassifyAsPaid())
        {
            SetToDefaultValues();
            base.CalculationsON = true;
            LinkedTableId = 101000016;
        }

        /// <summary>
        /// Simply forwards to UpdateDependantObjects, so both entry points have the same effect.
        /// </summary>
        public void UpdateSource()
        {
            UpdateDependantObjects();
        }

        public void UpdateDependantObjects()
        {
            // The export-ID lookup runs only while the field is null, which avoids repeated
            // searches after the first success.
            if (IncremPaidLossInstance == null)
            {
                IncremPaidLossInstance = ObjectManager.FindObjectFromExportID(SegmentOwnerID, eDataObjectType.Paid_Loss_Incremental.ToString()) as IncremPaidLossTriangle;
            }
            if (PaidLinkRatiosAndAveragesInstance == null)
            {
                PaidLinkRatiosAndAveragesInstance = ObjectManager.FindObjectFromExportID(SegmentOwnerID, eDataObjectType.Paid_Age_To_Age_Factors.ToString()) as LinkRatiosAndAverages;
            }
            // Only the dependents actually found are flagged; a missing one is skipped silently
            // rather than causing an error.
            if (IncremPaidLossInstance != null) IncremPaidLossInstance.IsDirty = true;
            if (PaidLinkRatiosAndAveragesInstance != null) PaidLinkRatiosAndAveragesInstance.IsDirty = true;
        }

        public override void SetToDefaultValues()
        {
            base.SetToDefaultValues();
        }

        /// <summary>
        /// CreateLOBPrefix keys the entry by segment index, so one map can carry many segments. An
        /// existing value under the same key is replaced before the base adds its own entries.
        /// </summary>
        public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            string myKey = null;
            string myValue = null;
            myKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Paid_CumTri";
            myValue = DataPart.N_ToMatrixString();
            KVPInfo.AddOrUpdate(myKey, myValue);
            return base.AddToMatlabInput(KVPInfo, SegmentIndex);
        }
        /// <summary>
        /// Adds no reshaping of its own; the base alone handles the new dimensions.
        /// </summary>
        public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
        }

        public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {

            string myKey = null;
            string myValue = null;
            myKey = Utilities.CreateLOBPrefix(SegmentIndex) + "Paid_CumTri";
            // A key absent from the map becomes an empty string, which is then parsed instead of
            // raising a lookup exception.
            myValue = KVPInfo.ContainsKey(myKey) ? KVPInfo[myKey] : string.Empty;
            DataPart = myValue.DoubleMatrixFromString();
            return base.LoadFromProjectKVPs(KVPInfo, SegmentIndex);
        }
        
		public override void Serialize(Serializer serializer, bool isLoading)
		{
			// Saving writes nothing here; only the loading direction assigns DataPart.
			if (isLoading) serializer.Serialize<double>(() => DataPart, "Paid_CumTri");
		}
        public override bool ValidateData(DataValidation.ModelClass ForClass = DataValidation.ModelClass.All, params DataValidation.ModelExecutionTypes[] ForServiceType)
        {
            var NoErrorsAreFound = true;
            // A null run list is treated as having no errors.
            if (ForServiceType == null) return NoErrorsAreFound;

            // Twelve run types need input in this triangle, covering the HayneMLE, paid and
            // incurred ODP, and Mack bootstrap variants; other run types are not checked.
            var userInputRequiredList = new[]
			{
				DataValidation.ModelExecutionTypes.HayneMLE_IncServerityBS,
				DataValidation.ModelExecutionTypes.HayneMLE_IncServerityCC,
				DataValidation.ModelExecutionTypes.HayneMLE_IncServerityCL,
				DataValidation.ModelExecutionTypes.HayneMLE_IncServerityHC,
				DataValidation.ModelExecutionTypes.Paid_ODP_Chain_Ladder,
				DataValidation.ModelExecutionTypes.Paid_ODP_BF,
				DataValidation.ModelExecutionTypes.Paid_ODP_CAPE_COD,
				DataValidation.ModelExecutionTypes.Incurred_ODP_ChainLadder,
				DataValidation.ModelExecutionTypes.Incurred_ODP_BF,
				DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod,
				DataValidation.ModelExecutionTypes.MackBootstrap_Ultimate,
				DataValidation.ModelExecutionTypes.MackBootstrap_TimeHorizon,
			};

            foreach (var ExecutionType in ForServiceType)
            {
                // One validation item is added per matching entry, so a duplicated run type
                // reports twice. For example, {Paid_ODP_BF, Incurred_ODP_BF} with no user input
                // adds two items and returns false.
                if (userInputRequiredList.Contains(ExecutionType) 
                    && !DataPart.ContainsUserInput())
                {
                    VMBase.Validation.AddItem(
                        VMBase.Validation.FullNameMap[ExecutionType],
                        SegmentOwner.Name,
                        "Paid Losses - Cumulative",
                        "User input is required for the 'Cumulative Paid Loss' triangle.",
                        this);
                    NoErrorsAreFound = false;
                }
            }

            return NoErrorsAreFound;
        }
    }
}
