/*
 * Holds one segment's cumulative reported claim count triangle, built on RPCumulativeTriangle with
 * a classifier that does nothing; unlike the loss triangles, it leaves CalculationsON unset.
 * SetMapping can replace the default linked table id with the catalog id that a
 * StochasticTableMapper holds for reported claims. UpdateDependantObjects asks the owning segment
 * for the incremental and age-to-age reported-claims objects and flags them dirty. ValidateData
 * records problems as validation items but returns true whatever it finds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SyvaLio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public class CumReportedClaimsTriangle : RPCumulativeTriangle
	{
		/// <summary>
		/// Both fields are looked up lazily and kept once found; a field stays null and is looked
		/// up again if nothing of the expected type is returned.
		/// </summary>
		private IncremReportedClaimsTriangle IncrementalData;
		private ReportedLinkRatiosTriangle LinkRatiosData;

		protected override string InternalTitle => "Cumulative Reported Claim Count Data";

		public CumReportedClaimsTriangle() : base() { }

		public CumReportedClaimsTriangle(Segment segment) :
			 base(segment, (t) => { })
		{
			SetToDefaultValues();
			// This default id holds until SetMapping is called with a mapper.
			LinkedTableId = 101000019;
		}

		public void SetMapping(Model.StochasticTableMapper tm)
		{
			// A null mapper leaves the current linked table id as it is.
			if (tm == null) return;

			LinkedTableId = tm.GetMappedCatalogId(ReservePro.Inputs.ReportedClaims);
		}
		public override void SetToDefaultValues()
		{
			base.SetToDefaultValues();
		}

		/// <summary>
		/// Both the public method and the protected property return Reported_Claims_Cumulative.
		/// </summary>
		public override eDataObjectType GetObjectExportID()
		{
			return eDataObjectType.Reported_Claims_Cumulative;
		}

		protected override eDataObjectType _ExportID
		{
			get { return eDataObjectType.Reported_Claims_Cumulative; }
		}


		public override void Serialize(Serializer s, bool isLoading)
		{
			// Acts only when loading and passes an empty name; nothing is written on save.
			if (isLoading) s.Serialize<double>(() => DataPart, "");
		}

        public override bool ValidateData(DataValidation.ModelClass ForClass = DataValidation.ModelClass.All, params DataValidation.ModelExecutionTypes[] ForServiceType)
        {
            if (ForServiceType == null) return true;

            // Hayne MLE frequency models need user input in the triangle, while the two Cape Cod
            // models in the dictionary only need DataPart to exist. The two sets share no type, so
            // each entry in ForServiceType adds at most one item.
            var UserInputExceptionsList = new[]
                {
					DataValidation.ModelExecutionTypes.HayneMLE_IncFrequencyBS,
					DataValidation.ModelExecutionTypes.HayneMLE_IncFrequencyCC,
					DataValidation.ModelExecutionTypes.HayneMLE_IncFrequencyCL,
					DataValidation.ModelExecutionTypes.HayneMLE_IncFrequencyHC,
				};

            var UserInputCustomExceptionMessageList = new Dictionary<DataValidation.ModelExecutionTypes, string>(2)
            {
                {  DataValidation.ModelExecutionTypes.Incurred_ODP_Cape_Cod, "Table used in 'Reported Claims' field is missing"},
                {  DataValidation.ModelExecutionTypes.Paid_ODP_CAPE_COD, "Table used in 'Reported Claims' field is missing"}
            };
                
            foreach (var ExecutionType in ForServiceType)
            {
                if (UserInputExceptionsList.Contains(ExecutionType) && !DataPart.ContainsUserInput())
                {
                    VMBase.Validation.AddItem(
                        VMBase.Validation.FullNameMap[ExecutionType],
                        SegmentOwner.Name,
                        "Reported Claims - Cumulative",
                        "User input is required in the 'Reported Claims' triangle",
                        this);
                }
                if (UserInputCustomExceptionMessageList.ContainsKey(ExecutionType) && DataPart == null)
                {
                    VMBase.Validation.AddItem(
                        VMBase.Validation.FullNameMap[ExecutionType],
                        SegmentOwner.Name,
                        "Reported Claims - Cumulative",
                        UserInputCustomExceptionMessageList[ExecutionType],
                        this);
                }
            }
            // Returns true in every case; callers see problems only through the items added to
            // VMBase.Validation.
            return true;
        }

        public void UpdateSource()
        {
            UpdateDependantObjects();
        }

        public void UpdateDependantObjects()
        {
            // Unlike the loss triangles, the lookups go through SegmentOwner and pass the enum
            // value directly rather than an owner id and a string.
            if (IncrementalData == null)
            {
                IncrementalData = SegmentOwner.FindObjectFromExportID(eDataObjectType.Reported_Claims_Incremental) as IncremReportedClaimsTriangle;
            }
            if (LinkRatiosData == null)
            {
                LinkRatiosData = SegmentOwner.FindObjectFromExportID(eDataObjectType.Reported_Claims_AgeToAge) as ReportedLinkRatiosTriangle;
            }
            if (IncrementalData != null) IncrementalData.IsDirty = true;
            if (LinkRatiosData != null) LinkRatiosData.IsDirty = true;
        }
    }

}
