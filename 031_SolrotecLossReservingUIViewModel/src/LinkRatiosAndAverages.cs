/*
 * Holds a triangle of age-to-age link ratios (DataPart, exposure periods by development periods)
 * and a matrix of volume-weighted averages. The same class serves paid, incurred or Mack tables,
 * as chosen by TableTypeEx. The constructor sizes the defaults from the project structure and
 * subscribes to the matching model options, so the header and title refresh when exposure
 * adjustment is toggled. Data arrives as Matlab key/value strings or through serialization, and
 * both paths size the matrices to the current project dimensions. The averages are exposed to the
 * API as the single sub-object "volume wtd", and an optional outlier table drives strikethrough
 * and cell-change forwarding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Belnevan.Client.Common;
using SyvaLio;

using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.GridViewSource;




namespace Solrotec.LossReserving.UI.ViewModel
{
	public class LinkRatiosAndAverages : Triangle
	{
		#region Dynamic Subtable Property

		/// <summary>
		/// SetToDefaultValues stores one lowercase ID here, and the sub-object lookups below
		/// compare against this array.
		/// </summary>
		public string[] SubObjectIDs { get; set; }
		public double[] Buffer1 { get; set; }
		public double[,] Buffer2 { get; set; }
		public double[] Buffer3 { get; set; }
		public double[] Buffer4 { get; set; }
        /// <summary>
        /// One row per entry of VolWtdAverageLabels and one column per development period: six rows
        /// for paid or incurred, one row for Mack.
        /// </summary>
        public double[,] VolWtdAverage { get; set; }
        public string[] VolWtdAverageLabels { get; private set; }
        public double[] VolWtdAverageToUlt { get; private set; }

        public string AverageHdr { get; private set; }
        public string AverageHdr2 { get; private set; }
        
		#endregion

		public LinkRatiosAndAverages() { }

		private OutlierTable outliers;
		/// <summary>
		/// Found lazily by InternalTitle; while it stays null, each Title read repeats the lookup.
		/// </summary>
		private CLModelOptions optionsTable;
		/// <summary>
		/// Set by InternalTitle and read by its options handler to choose between the paid and
		/// incurred exposure flags.
		/// </summary>
		private bool _isPaid;

		public LinkRatiosAndAverages(Segment theMyLOB, System.Action<Table> action)
			: base(theMyLOB, action) 
		{
			// Defaults are allocated before the options subscription. Both steps read _ExportID or
			// TableTypeEx, so the table type must already be set when they run.
			SetToDefaultValues();
			AttachToOptions();
		}

		/// <summary>
		/// Refreshes the table header when the exposure-adjustment flag for this kind changes:
		/// EnableExpoAdjP for paid and Mack, EnableExpoAdjI for incurred. The options lookup is
		/// cast with as and used directly, so that options object must already exist in the
		/// segment.
		/// </summary>
		private void AttachToOptions()
		{
			switch (_ExportID)
			{
				case eDataObjectType.Paid_Age_To_Age_Factors:
					(SegmentOwner.FindObjectFromExportID(eDataObjectType.CL_ModelOptions) as CLModelOptions).PropertyChanged += (s, e) =>
					{
						if (e.PropertyName == "EnableExpoAdjP")
						{
							this.TableHeader.UpdateTableHeader();
						}

					};
					break;
				case eDataObjectType.Incd_Age_To_Age_Factors:
					(SegmentOwner.FindObjectFromExportID(eDataObjectType.CL_ModelOptions) as CLModelOptions).PropertyChanged += (s, e) =>
					{
						if (e.PropertyName == "EnableExpoAdjI")
						{
							this.TableHeader.UpdateTableHeader();
						}
					};
					break;
				case eDataObjectType.Mack_Paid_Age_To_Age_Factors:
                    (SegmentOwner.FindObjectFromExportID(eDataObjectType.Mack_ModelOptions) as CLModelOptions).PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == "EnableExpoAdjP")
						{
							this.TableHeader.UpdateTableHeader();
						}
					};
					break;
			}
		}
				
		protected override eDataObjectType _ExportID
		{
			get 
			{
				// Any table type other than Paid or Incd, Mack included, maps to the Mack paid
				// factors.
				switch (this.TableTypeEx)
				{
					case TableExtension.eMethodTableTypesEx.Paid:
						return eDataObjectType.Paid_Age_To_Age_Factors;
					case TableExtension.eMethodTableTypesEx.Incd:
						return eDataObjectType.Incd_Age_To_Age_Factors;
					default:
						return eDataObjectType.Mack_Paid_Age_To_Age_Factors;
				}
			}
		}

        public OutlierTable Outliers
        {
            get => outliers;
            set
            {
                // Assigning the same instance again returns early, so the handler is never added
                // twice to one table.
                if (ReferenceEquals(outliers, value))
                {
                    return;
                }

                // The subscription moves from the old table's DataPart source to the new one. Null
                // on either side is skipped by the helpers.
                DetachOutliers(outliers);
                outliers = value;
                AttachOutliers(outliers);
				
			}
        }

        private void DetachOutliers(OutlierTable outlierTable)
        {
            if (outlierTable == null)
            {
                return;
            }
            // A weak handler lets the outlier table's source raise events without keeping this
            // table alive.
            WeakEventManager<INotifyCellChanged, CellChangedEventArgs>.RemoveHandler(GridViewSource.Get(outlierTable, nameof(Triangle.DataPart)), nameof(INotifyCellChanged.CellChanged), this.OutlierCellChanged);
        }

        private void OutlierCellChanged(object sender, CellChangedEventArgs e)
        {
            // Re-raises the change for the same row and column of this table's DataPart, because
            // the outlier flag at that position decides the cell's strikethrough in
            // GetTextDecoration.
            GridViewSource.NotifyCellChanged(this, nameof(Triangle.DataPart), e.Row, e.Column);
        }

        private void AttachOutliers(OutlierTable outlierTable)
        {
            if (outlierTable == null)
            {
                return;
            }
            WeakEventManager<INotifyCellChanged, CellChangedEventArgs>.AddHandler(GridViewSource.Get(outlierTable, nameof(Triangle.DataPart)), nameof(INotifyCellChanged.CellChanged), this.OutlierCellChanged);
        }

		public override bool RenderToExcel()
		{			
			// Each table type writes both its main export and the matching Ex export, and the
			// method reports true in every case.
			switch (this.TableTypeEx)
			{
				case TableExtension.eMethodTableTypesEx.Paid:
					RenderToExcel(eDataObjectType.Paid_Age_To_Age_Factors);
					RenderToExcel(eDataObjectType.Paid_Age_To_Age_FactorsEx);
					break;
				case TableExtension.eMethodTableTypesEx.Incd:
					RenderToExcel(eDataObjectType.Incd_Age_To_Age_Factors);
					RenderToExcel(eDataObjectType.Incd_Age_To_Age_FactorsEx);
					break;
				default:
					RenderToExcel(eDataObjectType.Mack_Paid_Age_To_Age_Factors);
					RenderToExcel(eDataObjectType.Mack_Paid_Age_To_Age_FactorsEx);
					break;
			}
			return true;
		}

		/// <summary>
		/// Recreates the buffers filled with NaN, one entry per development period. Buffer2 is a
		/// Size-by-1 matrix, so Size 10 gives ten NaN vector entries and a 10x1 NaN matrix.
		/// </summary>
		private void SetPadding(int Size)
		{
			Buffer1 = SyvaLio.NovusShapeConversions.N_NewVector<double>(Size, double.NaN);
            Buffer2 = SyvaLio.NovusShapeConversions.N_NewMatrix<double>(Size, 1, double.NaN);
            Buffer3 = SyvaLio.NovusShapeConversions.N_NewVector<double>(Size, double.NaN);
            Buffer4 = SyvaLio.NovusShapeConversions.N_NewVector<double>(Size, double.NaN);
		}

		public override void SetToDefaultValues()
		{			
			base.SetToDefaultValues();
			SubObjectIDs = new string[] { "volume wtd" };

            // Only the incurred export gets the incurred header, so Mack tables read "Paid Loss".
            AverageHdr = (this.GetObjectExportID() == eDataObjectType.Incd_Age_To_Age_Factors) ? "Averages - Incurred Loss" : "Averages - Paid Loss";
            AverageHdr2 = "  Volume Wtd";

            // With no project structure, only the sub-object ID and the headers are reset, and the
            // existing matrices remain.
            if (ObjectManager.ProjectStructure != null) {
                this.DataPart = SyvaLio.NovusTypeConversions.MatrixSetToDefaultValues<double>(double.NaN, ObjectManager.ProjectStructure.NumExpPeriods, ObjectManager.ProjectStructure.NumDevPeriods);
                this.SetPadding(ObjectManager.ProjectStructure.NumDevPeriods);
                if (this.TableTypeEx == TableExtension.eMethodTableTypesEx.Mack)
                {
                    this.VolWtdAverage = SyvaLio.NovusShapeConversions.N_NewMatrix<double>(1, this.ObjectManager.ProjectStructure.NumDevPeriods, double.NaN);
                    this.VolWtdAverageLabels = new string[] { "All Periods" };
                }
                else
                {
                    // The six rows line up with the six labels. For example, 12 development
                    // periods give a 6x12 matrix of NaN.
                    VolWtdAverage = SyvaLio.NovusShapeConversions.N_NewMatrix<double>(6, ObjectManager.ProjectStructure.NumDevPeriods, double.NaN);
                    VolWtdAverageToUlt = SyvaLio.NovusShapeConversions.N_NewVector<double>(ObjectManager.ProjectStructure.NumDevPeriods, double.NaN);
                    VolWtdAverageLabels = new[] { "All Periods", "Latest 9", "Latest 7", "Latest 5", "Latest 3", "Selected" };
                }
            }
		}

		public override bool LoadFromMatlabResults(System.Collections.Generic.Dictionary<string, string> KVPInfo, int SegmentIndex=ModelExtensions.NoneIndex)
		{
			// LINKRATIOS EXPORT
			string szKey = Utilities.CreateLOBPrefix(SegmentIndex) + TableExtension.GetMapName(this, "", "LinkRatios", true, true, true);
			string szValue = string.Empty;
			if (KVPInfo.ContainsKey(szKey))
			{
                szValue = KVPInfo[szKey];
                this.DataPart = SyvaLio.CalsavexMatlabFormatConversions.DoubleMatrixFromString(szValue);
            }

			// VOLUME WEIGHTED AVERAGE EXPORT
			szKey = Utilities.CreateLOBPrefix(SegmentIndex) + TableExtension.GetMapName(this, "", "Averages", true, true, true);
            if (KVPInfo.ContainsKey(szKey))
            {
                szValue = KVPInfo[szKey];
                this.VolWtdAverage = SyvaLio.CalsavexMatlabFormatConversions.DoubleMatrixFromString(szValue);
            }
            return base.LoadFromMatlabResults(KVPInfo,SegmentIndex);
		}

		public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
		{
			// Both matrices are redimensioned with NaN as the fill value and the given row offset.
			this.DataPart = SyvaLio.CalsavexReDimensioning.N_ReDim<double>(this.DataPart, NumberExposures, NumberDevelopmentPeriods, double.NaN, rowOffset);
            
            // The averages keep their fixed row count (1 for Mack, 6 otherwise); only their column
            // count follows the number of development periods.
            if (this.TableTypeEx == TableExtension.eMethodTableTypesEx.Mack)
            {
                this.VolWtdAverage = SyvaLio.CalsavexReDimensioning.N_ReDim<double>(this.VolWtdAverage, 1, NumberDevelopmentPeriods, double.NaN, rowOffset);
            }
            else
            {
                this.VolWtdAverage = SyvaLio.CalsavexReDimensioning.N_ReDim<double>(this.VolWtdAverage, 6, NumberDevelopmentPeriods, double.NaN, rowOffset);
            }
			// The padding buffers are rebuilt from scratch, so their previous contents are
			// discarded.
			this.SetPadding(NumberDevelopmentPeriods);
			return true;
		}

		public override bool Resize()
		{
			// Uses the project's current dimensions with a row offset of 0. Without a project
			// structure nothing changes, yet the method still reports true.
			if (ObjectManager.ProjectStructure != null) { 
				this.Resize( ObjectManager.ProjectStructure.NumExpPeriods, 
							 ObjectManager.ProjectStructure.NumDevPeriods,
							 0, 0 );
			}
			return true;
		}

		public override void RemoveServiceProvidedData(bool includeAssumptions)
		{
			// Resets first, leaving NaN-filled matrices of the current size before the base class
			// removes its own data.
			this.SetToDefaultValues();
			base.RemoveServiceProvidedData(includeAssumptions);
		}

		public override void Serialize(Serializer serializer, bool isLoading)
		{
			// Uses the same names, "LinkRatios" and "Averages", that LoadFromMatlabResults maps to
			// keys.
			serializer.Serialize(() => DataPart, "LinkRatios");
            serializer.Serialize(() => VolWtdAverage, "Averages");
			if (isLoading)
			{
				// After loading, the stored matrices are reshaped to the current project
				// dimensions.
				Resize();
			}
		}


		#region Dynamic Subtable implementation

		/// <summary>
		/// Whole-object writes from the API update VolWtdAverage, not DataPart. A conversion
		/// failure is rethrown as a new Exception carrying only the original message.
		/// </summary>
		public override bool SetObjectData(object[,] Values)
		{
			bool retValue = false;
			try
			{
                this.VolWtdAverage = SyvaLio.NovusTypeConversions.UpdateDataPartMatrix(this.VolWtdAverage, Values);
				retValue = true;
			}
			catch (Exception ex) { throw new Exception(ex.Message); }
			return retValue;
		}

		public override object[,] GetObjectData()
		{
			// Mirrors SetObjectData: the whole-object read returns the averages as an object
			// matrix.
			return SyvaLio.NovusTypeConversions.MatrixFromTtoObjectMatrix(SyvaLio.NovusShapeConversions.N_ToMatrix(VolWtdAverage));
		}

		public override object[,] GetSubObjectValue(string SubobjectID)
		{
			// Matching ignores case, so "Volume Wtd" returns the averages. An unknown ID is
			// reported through ErrorHandler with the list of valid IDs, and the method returns
			// null.
			if (SubObjectIDs.Any(s => s.Equals(SubobjectID, StringComparison.OrdinalIgnoreCase)))
			{

				if (string.Compare(SubObjectIDs[0], SubobjectID, true) == 0)
				{
					return NovusTypeConversions.MatrixFromTtoObjectMatrix(NovusShapeConversions.N_ToMatrix(VolWtdAverage));
				}
			}
			else
			{
				string msg = Title + "- GetSubObjectValue - API call was given the value '" + SubobjectID + "' but should be an item from the list:";
				foreach (string s in this.SubObjectIDs) { msg = msg + " " + s; }
				ErrorHandler.Report(msg);
			}
			return null; 

		}

		public override bool SetSubObjectValue(string SubobjectID, object[,] Values)
		{
			// Lowercasing is needed because Contains compares exactly and the stored ID is
			// lowercase: "Volume Wtd" becomes "volume wtd" and matches.
			SubobjectID = SubobjectID.ToLower();
			if (SubObjectIDs.Contains(SubobjectID))
			{
				if (string.Compare(SubObjectIDs[0], SubobjectID, true) == 0)
				{
                    VolWtdAverage = SyvaLio.NovusTypeConversions.UpdateDataPartMatrix(VolWtdAverage, Values);
                }
				else if (string.Compare(SubObjectIDs[1], SubobjectID, true) == 0)
				{	Buffer1 = SyvaLio.NovusTypeConversions.FromObjectVector( SyvaLio.NovusShapeConversions.N_ToRowVector( SyvaLio.NovusShapeConversions.N_ToZeroBasedMatrix(Values) ) ); }

			    else if (string.Compare(SubObjectIDs[2], SubobjectID, true) == 0)
				{	Buffer2 = SyvaLio.NovusTypeConversions.UpdateDataPartMatrix(Buffer2, Values); }

			    else if (string.Compare(SubObjectIDs[3], SubobjectID, true) == 0)
				{	Buffer3 = SyvaLio.NovusTypeConversions.FromObjectVector( SyvaLio.NovusShapeConversions.N_ToRowVector( SyvaLio.NovusShapeConversions.N_ToZeroBasedMatrix(Values) ) ); }

			    else if (string.Compare(SubObjectIDs[4], SubobjectID, true) == 0)
				{	Buffer4 = SyvaLio.NovusTypeConversions.FromObjectVector( SyvaLio.NovusShapeConversions.N_ToRowVector( SyvaLio.NovusShapeConversions.N_ToZeroBasedMatrix(Values) ) ); }
                
                else if (string.Compare(SubObjectIDs[5], SubobjectID, true) == 0)
				{	VolWtdAverageToUlt = SyvaLio.NovusTypeConversions.FromObjectVector( SyvaLio.NovusShapeConversions.N_ToRowVector( SyvaLio.NovusShapeConversions.N_ToZeroBasedMatrix(Values) ) ); }
			}
			else
			{
				// An unknown ID is reported the same way as in GetSubObjectValue but returns false
				// instead of null.
				string msg = Title + " - SetSubObjectValue - API call was given the value '" + SubobjectID + "' but should be an item from the list:";
				foreach (string s in this.SubObjectIDs) { msg = msg + " " + s; }
				ErrorHandler.Report(msg);
				return false;
			}
			return true;
		}

		

		public override String[] GetSubObjectIDs()
		{
			return SubObjectIDs;
        }

        /// <summary>
        /// Returns strikethrough only when the outlier value is exactly 1.0. The outlier matrix is
        /// indexed [row, column], although the parameters arrive column first.
        /// </summary>
        public override TextDecorationCollection GetTextDecoration(int column, int row)
        {
            try
            {
                OutlierTable outlierTable = this.Outliers;
                if (outlierTable != null && outlierTable.DataPart != null)
                {
                    if (outlierTable.DataPart[row, column] == 1.0)
                    {
                        return TextDecorations.Strikethrough;
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
            }
            return null;
        }
		
		#endregion
	
		public override void FormatData(MappedGridDataSource dataTable)
		{
			if (dataTable == null)
			{
				return;
			}

			foreach(var part in dataTable.Parts)
			{
				// Only the part named "DataPart" uses this table as its format provider; every
				// other part has its provider cleared.
				part.FormatProvider = "DataPart".Equals(part.Name) ? this : null;
			}
		}

		
		#region Title

		protected override string InternalTitle
		{
			get
			{
				// On the first successful lookup, a handler is subscribed once. It raises a change
				// notification for Title when the flag that matters to this kind changes.
				if (optionsTable == null)
				{
					eDataObjectType optionsExportID = eDataObjectType.Not_Set;
					switch (this.TableTypeEx)
					{
						case TableExtension.eMethodTableTypesEx.Paid:
							_isPaid = true;
							optionsExportID = eDataObjectType.CL_ModelOptions;
							break;
						case TableExtension.eMethodTableTypesEx.Incd:
							_isPaid = false;
							optionsExportID = eDataObjectType.CL_ModelOptions;
							break;
						case TableExtension.eMethodTableTypesEx.Mack:
							_isPaid = true;
							optionsExportID = eDataObjectType.Mack_ModelOptions;
							break;
					}
					optionsTable = SegmentOwner.FindObjectFromExportID(optionsExportID) as CLModelOptions;
					if (optionsTable != null)
					{
						optionsTable.PropertyChanged += (s, e) =>
						{
							// && binds tighter than ||, so this reads (paid and EnableExpoAdjP) or
							// (incurred and EnableExpoAdjI).
							if (e.PropertyName == "EnableExpoAdjP" && _isPaid || e.PropertyName == "EnableExpoAdjI" && !_isPaid)
							{
								this.OnPropertyChanged(() => Title);
							}
						};
					}
				}

				string exposureAdjusted = string.Empty;
				if (optionsTable != null)
				{
					if (optionsTable.EnableExpoAdjP && _isPaid || optionsTable.EnableExpoAdjI && !_isPaid)
					{
						exposureAdjusted = " (Exposure Adjusted)";
					}
				}
				// The suffix ({2}) is placed before the dash and the source ({1}) after it, giving
				// "<model> Age-To-Age Factors (Exposure Adjusted) – <source>".
				return string.Format("{0} Age-To-Age Factors{2} – {1}", GetModelName(), GetSourceName(false), exposureAdjusted);
			}
		}

		#endregion

	}
}
