using System;
using System.Collections.Generic;
using System.Linq;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
	/// <summary>
	/// Inherits from Triangle and holds the incremental means ("DataPartMean").  Adds standard deviation
	/// member ("DataPartStd").  Exposes properties for separate headers to be displayed in tabular form, 
	/// derived from unique (View-based) containers.
	/// </summary>
	public class IncrementalsTriangle : Triangle
	{
		#region Properties (incremental means and standard deviation)

		public double[,] DataPartMean {
			get;
			set;
			}

		public TableHeaderObject TableHeaderMean {
			get;
			protected set;
			}

		public double[,] DataPartStd {
			get;
			set;
			}

		public TableHeaderObject TableHeaderStd {
			get;
			protected set;
			}

		//  this one is unique...
		public string[] ColumnHeaderPart {
			// Sized from the mean matrix's column count, so the headers track DataPartMean rather
			// than the project structure; a null mean gives a zero count.
			get { return this.ObjectManager.ProjectStructure.LiveCalculations.DevAgeIncrProcessor(DataPartMean == null? 0: DataPartMean.GetLength (1)).Select(x => x.ToString()).ToArray(); }
			}
		#endregion

		string _lossTypeMean = string.Empty, _lossTypeStd = string.Empty;

		public IncrementalsTriangle()
		{ }

		public IncrementalsTriangle(Segment theMyLOB, Action<Table> initAction) : base (theMyLOB, initAction)
		{
			// Called here so the mean and std matrices exist before the header objects are built;
			// the base constructor has already run it once.
			SetToDefaultValues();
			if (!UseCustomTableHeaders) {
				// The titles are passed as lambdas, so they are rebuilt from the current model,
				// source and options each time they are read.
				TableHeaderMean = new TableHeaderObject(new TableHeaderObjectParent(() => Title) { Segment = SegmentOwner }, () => GetTitle(true));
				TableHeaderStd = new TableHeaderObject(new TableHeaderObjectParent(() => Title) { Segment = SegmentOwner }, () => GetTitle(false));
			}
		}

		/// <summary>
		/// Override for double headers
		/// </summary>
		protected virtual bool UseCustomTableHeaders { get { return false; } }

		protected override eDataObjectType _ExportID {
			get {
				// With no segment owner the table is the aggregation view, which has a single
				// export ID of its own.
				if (SegmentOwner == null) {
					return eDataObjectType.Aggregation_Mean_Incrementals;
					}
				var tt = this.GetTableTypeEnum ();
				switch (tt) {
					case TableExtension.eMethodTableTypes.PaidCL:
						return eDataObjectType.PaidCL_Mean_Incrementals;
					case TableExtension.eMethodTableTypes.IncdCL:
						return eDataObjectType.IncdCL_Mean_Incrementals;
					case TableExtension.eMethodTableTypes.PaidBF:
						return eDataObjectType.PaidBF_Mean_Incrementals;
					case TableExtension.eMethodTableTypes.IncdBF:
						return eDataObjectType.IncdBF_Mean_Incrementals;
					case TableExtension.eMethodTableTypes.PaidCC:
						return eDataObjectType.PaidCC_Mean_Incrementals;
					case TableExtension.eMethodTableTypes.IncdCC:
						return eDataObjectType.IncdCC_Mean_Incrementals;
					case TableExtension.eMethodTableTypes.Summary:
						return eDataObjectType.Summary_Mean_Incrementals;
					case TableExtension.eMethodTableTypes.Mack_Paid_Ultimate:
						return eDataObjectType.Mack_PU_Incrementals_Mean_Incrementals;
					case TableExtension.eMethodTableTypes.Mack_Paid_Time_Horizon:
						return eDataObjectType.Mack_PTH_Incrementals_Mean_Incrementals;
					case TableExtension.eMethodTableTypes.PaidGL:
						return eDataObjectType.PaidGL_Mean_Incrementals;
					}

				// Any table type not listed here has no mean-incrementals export.
				return eDataObjectType.Not_Set;
			}
		}

		public override bool RenderToExcel()
		{
			var modelType = this.GetTableType();
			// Each table type exports two sheets, the mean first and then the standard deviation,
			// in that order.
			if (SegmentOwner == null) {
				RenderToExcel(eDataObjectType.Aggregation_Mean_Incrementals);
				RenderToExcel(eDataObjectType.Aggregation_Standard_Deviation_Incrementals);
			}
			else {
				//  if there is segment owner, allow composite processing
				if (modelType == TableExtension.eMethodTableTypes.PaidCL.ToString()) {
					RenderToExcel(eDataObjectType.PaidCL_Mean_Incrementals);
					RenderToExcel(eDataObjectType.PaidCL_Standard_Deviation_Incrementals);
				}
				if (modelType == TableExtension.eMethodTableTypes.IncdCL.ToString()) {
					RenderToExcel(eDataObjectType.IncdCL_Mean_Incrementals);
					RenderToExcel(eDataObjectType.IncdCL_Standard_Deviation_Incrementals);
				}
				if (modelType == TableExtension.eMethodTableTypes.PaidBF.ToString()) {
					RenderToExcel(eDataObjectType.PaidBF_Mean_Incrementals);
					RenderToExcel(eDataObjectType.PaidBF_Standard_Deviation_Incrementals);
				}
				if (modelType == TableExtension.eMethodTableTypes.IncdBF.ToString()) {
					RenderToExcel(eDataObjectType.IncdBF_Mean_Incrementals);
					RenderToExcel(eDataObjectType.IncdBF_Standard_Deviation_Incrementals);
				}
				if (modelType == TableExtension.eMethodTableTypes.PaidCC.ToString()) {
					RenderToExcel(eDataObjectType.PaidCC_Mean_Incrementals);
					RenderToExcel(eDataObjectType.PaidCC_Standard_Deviation_Incrementals);
				}
				if (modelType == TableExtension.eMethodTableTypes.IncdCC.ToString()) {
					RenderToExcel(eDataObjectType.IncdCC_Mean_Incrementals);
					RenderToExcel(eDataObjectType.IncdCC_Standard_Deviation_Incrementals);
				}
				if (modelType == TableExtension.eMethodTableTypes.Summary.ToString()) {
					RenderToExcel(eDataObjectType.Summary_Mean_Incrementals);
					RenderToExcel(eDataObjectType.Summary_Standard_Deviation_Incrementals);
				}
				if (modelType == TableExtension.eMethodTableTypes.Mack_Paid_Ultimate.ToString()) {
					RenderToExcel(eDataObjectType.Mack_PU_Incrementals_Mean_Incrementals);
					RenderToExcel(eDataObjectType.Mack_PU_Incrementals_Standard_Deviation_Incrementals);
				}
				if (modelType == TableExtension.eMethodTableTypes.Mack_Paid_Time_Horizon.ToString()) {
					RenderToExcel(eDataObjectType.Mack_PTH_Incrementals_Mean_Incrementals);
					RenderToExcel(eDataObjectType.Mack_PTH_Incrementals_Standard_Deviation_Incrementals);
				}
				if (modelType == TableExtension.eMethodTableTypes.PaidGL.ToString()) {
					RenderToExcel(eDataObjectType.PaidGL_Mean_Incrementals);
					RenderToExcel(eDataObjectType.PaidGL_Standard_Deviation_Incrementals);
				}
			}

			// Returns true even when no table type matched and nothing was exported.
			return true;
		}
		/// <summary>
		/// Sets to default values.  Must override since this won't have a "DataPart" to worry about.
		/// </summary>
		public override void SetToDefaultValues()
		{
			base.SetToDefaultValues();
			// Without a project structure the matrices keep their previous values, which may be
			// null.
			if (ObjectManager.ProjectStructure != null) {
				// Every cell starts as NaN, so a fresh table shows no values until results are
				// loaded.
				DataPartMean = SyvaLio.NovusShapeConversions.N_NewMatrix<double>(ObjectManager.ProjectStructure.NumExpPeriods, ObjectManager.ProjectStructure.NumDevPeriods, double.NaN);
				DataPartStd = SyvaLio.NovusShapeConversions.N_NewMatrix<double>(ObjectManager.ProjectStructure.NumExpPeriods, ObjectManager.ProjectStructure.NumDevPeriods, double.NaN);
				}
			}

		/// <summary>
		/// Adds "DataPartMean" and "DataPartStd" (Incremental data) to the overall data in XML.  
		/// </summary>
		/// <param name="KVPInfo">KVP info.</param>
		/// <param name="SegmentIndex">Segment index.</param>
		public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
		{
			//  pull out the data
			string AXMLData;
			string AXMLTag;
			// The standard deviations go out under the "MeanIncRecSqr" key, so they have to be
			// read back from that same key. Both keys follow the owner as in
			// LoadFromMatlabResults.
			string whichName = SegmentOwner != null ? "Method" : "_";
			AXMLTag = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(whichName, "MeanIncRec", true, true, true);
			AXMLData = DataPartMean.N_ToMatrixString();
			// AddOrUpdate replaces any value already stored for this tag, so calling this twice
			// with the same index leaves one entry.
			KVPInfo.AddOrUpdate(AXMLTag, AXMLData);
			AXMLTag = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(whichName, "MeanIncRecSqr", true, true, true);
			AXMLData = DataPartStd.N_ToMatrixString();
			KVPInfo.AddOrUpdate(AXMLTag, AXMLData);

			//  add the dev age incrementals
			AXMLTag = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + "DEV_AGE_INCR";
			// Sends the incremental development-age headers, so their count has to match the mean
			// matrix's columns.
			AXMLData = ColumnHeaderPart.N_ToRowVectorString();
			KVPInfo.AddOrUpdate(AXMLTag, AXMLData);

			// The base class adds its own entries after these, so the base sees the dictionary
			// with this object's keys already in it.
			return base.AddToMatlabInput(KVPInfo, SegmentIndex);
		}

		/// <summary>
		/// This is a temporary hack method to cover for the overload problems hidden in the original FromXML method (problem
		/// is with the propletelist and segment list.
		/// </summary>
		/// <returns><c>true</c>, if matlab results 2 was loaded, <c>false</c> otherwise.</returns>
		/// <param name="KVPInfo">KVP info.</param>
		/// <param name="SegmentIndex">Segment index.</param>
		public bool LoadFromMatlabResults2(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex, bool runLocal = true) {
			// Sets RunLocal before loading because the map names used for the lookup depend on it.
			RunLocal = runLocal;
			return LoadFromMatlabResults(KVPInfo, SegmentIndex);
		}

		/// <summary>
		/// Load the new data members (i.e., two means) and pass to base class.
		/// </summary>
		/// <param name="KVPInfo">XML node info.</param>
		/// <param name="SegmentIndex">Segment index.</param>
		public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
		{
			string AXMLData;
			string AXMLTag;

			//  need to knmow if segments are used here...
			string whichName = SegmentOwner != null ? "Method" : "_";

			//  mean
			AXMLTag = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(whichName, "MeanIncRec", true, true, this.RunLocal);
			// A missing key leaves that matrix as it was, so a partial result set updates only the
			// parts it holds.
			if (KVPInfo.ContainsKey(AXMLTag)) {
				AXMLData = KVPInfo[AXMLTag];
				DataPartMean = AXMLData.DoubleMatrixFromString();
			}

			AXMLTag = Belnevan.Client.Common.Utilities.CreateLOBPrefix(SegmentIndex) + this.GetMapName(whichName, "MeanIncRecSqr", true, true, this.RunLocal);
			if (KVPInfo.ContainsKey(AXMLTag)) {
				AXMLData = KVPInfo[AXMLTag];
				DataPartStd = AXMLData.DoubleMatrixFromString();
			}

			return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
		}

		/// <summary>
		/// Resize the specified incremental data members.
		/// </summary>
		/// <param name="numberExposures">Number exposures.</param>
		/// <param name="numberDevelopmentPeriods">Number development periods.</param>
		/// <param name="numberSegments">Number segments.</param>
		/// <param name="rowOffset">Row offset.</param>
		public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
		{
			NeedsCalculating = true;

			// Only the row count changes; the column count is kept, and new rows fill with NaN.
			DataPartMean = DataPartMean.N_ReDim(NumberExposures, DataPartMean == null ? 0 : DataPartMean.GetLength(1), double.NaN, rowOffset);
			DataPartStd = DataPartStd.N_ReDim(NumberExposures, DataPartStd == null ? 0 : DataPartStd.GetLength(1), double.NaN, rowOffset);

			return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
		}

		/// <summary>
		/// Reset this portion of the container to factory defaults.
		/// </summary>
		/// <param name="includeAssumptions"><c>true</c> to reset assumptions as well.</param>
		public override void RemoveServiceProvidedData(bool includeAssumptions)
		{
			// Clears the mean and std to NaN before the base reset runs.
			SetToDefaultValues();
			base.RemoveServiceProvidedData(includeAssumptions);
		}

		/// <summary>
		/// Writes the Dictionary-based information to XML (wrapper for "AddToMatlabInput").
		/// </summary>
		/// <returns><c>true</c> if the add succeeded.</returns>
		/// <param name="KVPInfo">KVP info.</param>
		/// <param name="SegmentIndex">Segment index.</param>
		public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
		{
			// Project save writes the same keys as the service input does.
			return AddToMatlabInput(KVPInfo, SegmentIndex);
		}

		/// <summary>
		/// Reads input of information from formatted XML for use in deserializing (wrapper for "LoadFromMatlabResults").
		/// </summary>
		/// <returns><c>true</c>, if from project kvps was loaded, <c>false</c> otherwise.</returns>
		/// <param name="KVPInfo">KVP info.</param>
		/// <param name="SegmentIndex">Segment index.</param>
		public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
		{
			return LoadFromMatlabResults(KVPInfo, SegmentIndex);
		}


		string GetTitle(bool isMean)
		{
			var				isHayne = GetIsHayne ();
			string			retVal;

			if (isMean) 
				retVal = string.Format ("{0} Mean Incrementals – {1}{2}", GetModelName(), GetSourceName(true), isHayne? GetAnalysis(true): GetSubModelName(true));
			else
				retVal = string.Format ("{0} Standard Deviation Incrementals – {1}{2}", GetModelName(), GetSourceName(true), isHayne? GetAnalysis(true): GetSubModelName(true));

			if (isHayne)
				return AppendDiscountText (retVal, false);

			return AppendKeywords (AppendSimOptions (retVal), false, false);
		}

		#region Serialization

		/// <summary>
		/// Handles "L-formatted" observable serialization tasks...
		/// </summary>
		/// <param name="serializer">Serializer.</param>
		/// <param name="isLoading">If set to <c>true</c> is loading.</param>
		public override void Serialize(Serializer serializer, bool isLoading)
		{
			// The tags match the service keys, so saved projects and service data share the same
			// names.
			serializer.Serialize(() => DataPartMean, "MeanIncRec");
			serializer.Serialize(() => DataPartStd, "MeanIncRecSqr");
		}
		#endregion
		}
	}
