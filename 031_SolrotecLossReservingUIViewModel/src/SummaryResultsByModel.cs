/*
 * Holds a bootstrap summary grid with one row per exposure period and 19 value columns, plus a
 * 19-value total row, and exposes each as three column blocks for display. Values arrive from
 * result key/value pairs, from project key/value pairs through the same loader, or through
 * Serialize. Assigning DataPart or DataPartTotal recomputes the three blocks in its setter. Row
 * labels come from the project structure's live calculations. Column titles switch between shifted
 * and unshifted wording, depending on the segment's deterministic summary table.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	using System;
	using System.Collections.Generic;

	using Solrotec.LossReserving;
	using Solrotec.LossReserving.UI.Common;
	using SyvaLio;
	using Belnevan.Client.Common;

	public class SummaryResultsByModel : Table, ISupportDynamicFormatting
	{
		/// <summary>
		/// Backing arrays for DataPartTotal and DataPart, kept so their setters can re-slice the
		/// three blocks on every assignment.
		/// </summary>
		private double[] _dataPartTotal;
		private double[,] _dataPart;

		/// <summary>
		/// A fixed title with simulation options and both keyword flags appended.
		/// </summary>
		protected override string InternalTitle
		{
			get
			{
				string returnVal = "ODP Bootstrap Summary of Results by Model";

				return AppendKeywords(AppendSimOptions(returnVal), true, true);
			}
		}

		public string[] ColumnHeaders
		{
			get;
			set;
		}

		/// <summary>
		/// One label per row of DataPart. It is filled either from the EXPDATE_TOTAL result key or
		/// by RefreshLabels.
		/// </summary>
		public string[] RowHdrPart
		{
			get; private set;
		}

		public double[,] DataPart_1
		{
			get;
			private set;
		}

		public double[,] DataPart_2
		{
			get;
			private set;
		}

		public double[,] DataPart_3
		{
			get;
			private set;
		}

		public double[] DataPartTotal_1
		{
			get;
			private set;
		}

		public double[] DataPartTotal_2
		{
			get;
			private set;
		}

		public double[] DataPartTotal_3
		{
			get;
			private set;
		}
        /// <summary>
        /// Does not call SetToDefaultValues, so every array stays null until something assigns it.
        /// </summary>
        public SummaryResultsByModel()
        {

        }
        /// <summary>
        /// The base constructor runs first, then defaults are applied, which needs ObjectManager to
        /// be reachable.
        /// </summary>
        public SummaryResultsByModel(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
		{
			this.SetToDefaultValues();
		}

		public double[] DataPartTotal
		{
			get
			{
				return _dataPartTotal;
			}

			set
			{
				_dataPartTotal = value;


				// The index pairs follow the header groups: 0–6 are the six mean unpaid estimates
				// plus the best or weighted estimate, 7–12 are the six CoV columns, and 13–18 are
				// the six mean loss ratio columns.
				DataPartTotal_1 = _dataPartTotal.GetSubRow(0, 6);
				DataPartTotal_2 = _dataPartTotal.GetSubRow(7, 12);
				DataPartTotal_3 = _dataPartTotal.GetSubRow(13, 18);
			}
		}

		public double[,] DataPart
		{
			get
			{
				return _dataPart;
			}

			set
			{
				_dataPart = value;

				// Uses the same column split as the totals, applied to every exposure row.
				DataPart_1 = _dataPart.GetSubMatrix(0, 6);
				DataPart_2 = _dataPart.GetSubMatrix(7, 12);
				DataPart_3 = _dataPart.GetSubMatrix(13, 18);
			}
		}

		protected override eDataObjectType _ExportID
		{
			get
			{
				return eDataObjectType.Summary_Of_Results_By_Model;
			}
		}

		public override void SetToDefaultValues()
		{
			base.SetToDefaultValues();
			// Always starts from the shifted-distribution wording; UpdateColumnHeaders replaces it
			// once the deterministic table is known.
			this.ColumnHeaders = new string[]
			{
				"Mean Est Unpaid\nCL (Unshifted)-\nPaid", "Mean Est Unpaid\nCL (Unshifted)-\nIncurred",
				"Mean Est Unpaid\nBF (Unshifted)-\nPaid", "Mean Est Unpaid\nBF (Unshifted)-\nIncurred",
				"Mean Est Unpaid\nCC (Unshifted)-\nPaid", "Mean Est Unpaid \nCC (Unshifted)-\nIncurred",
				"Best Est\n(Shifted) Unpaid",
				"CoV CL\n(Unshifted)-\nPaid", "CoV CL\n(Unshifted)-\nIncurred",
				"CoV BF\n (Unshifted)-\nPaid", "CoV BF\n(Unshifted)-\nIncurred",
				"CoV CC\n(Unshifted)-\nPaid", "CoV CC\n(Unshifted)-\nIncurred",
				"Mean LR CL\n(Unshifted)-\nPaid", "Mean LR CL\n(Unshifted)-\nIncurred",
				"Mean LR BF\n(Unshifted)-\nPaid", "Mean LR BF\n(Unshifted)-\nIncurred",
				"Mean LR CC\n(Unshifted)-\nPaid", "Mean LR CC\n(Unshifted)-\nIncurred"
			};

			// Without a project structure, labels and data keep their previous values, which are
			// null on a fresh instance.
			if (this.ObjectManager.ProjectStructure != null)
			{
				RefreshLabels();
				// Fills NumExpPeriods rows by 19 columns with NaN, so for example 10 periods give
				// a 10×19 grid of NaN until results load.
				DataPart = SyvaLio.NovusTypeConversions.MatrixSetToDefaultValues<double>(double.NaN, this.ObjectManager.ProjectStructure.NumExpPeriods, 19);
				DataPartTotal = SyvaLio.NovusTypeConversions.VectorSetToDefaultValues<double>(double.NaN, 19);
			}
		}

		/// <summary>
		/// Each of the three keys is optional, and a missing key leaves the current value in place.
		/// Keys carry the segment prefix, so several segments can share one dictionary.
		/// </summary>
		public override bool LoadFromMatlabResults(Dictionary<String, String> KVPInfo, Int32 SegmentIndex = ModelExtensions.NoneIndex)
		{
			String theKey = Utilities.CreateLOBPrefix(SegmentIndex) + "EXPDATE_TOTAL";
			String theString = String.Empty;

			if (KVPInfo.ContainsKey(theKey))
			{
				theString = KVPInfo[theKey];
				RowHdrPart = theString.N_FromRowVectorString<String>();
			}
			theKey = Utilities.CreateLOBPrefix(SegmentIndex) + "SummaryResultsByMethod";
			if (KVPInfo.ContainsKey(theKey   ))
			{
				theString = KVPInfo[theKey];
				// Assigning through the property also rebuilds DataPart_1 to DataPart_3.
				DataPart = theString.DoubleMatrixFromString();
			}

			theKey = Utilities.CreateLOBPrefix(SegmentIndex) + "SummaryResultsByMethodTotal";
			if (KVPInfo.ContainsKey(theKey))
			{
				theString = KVPInfo[theKey];
				DataPartTotal = theString.N_FromRowVectorString<Double>();
			}

			// Base loading runs after this table's own fields are filled.
			return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
		}

		/// <summary>
		/// Marks the table for recalculation and reshapes DataPart to NumberExposures rows by 19
		/// columns, padding new cells with NaN; rowOffset is passed on to the reshape.
		/// DataPartTotal has a fixed length of 19 and is left as it is.
		/// </summary>
		public override bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
		{
			NeedsCalculating = true;
			DataPart = this.DataPart.N_ReDim(NumberExposures, 19, double.NaN, rowOffset);

			return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
		}

		public override bool ReCalculate(bool OverrideDirtyFlag = false)
		{
			// The non-short-circuit | evaluates both flags, which has the same effect as || for
			// these plain booleans.
			if (NeedsCalculating | OverrideDirtyFlag)
			{
				// Labels are refreshed before base recalculation so that the base step sees
				// current row headers.
				RefreshLabels();
			}

			return base.ReCalculate(OverrideDirtyFlag);
		}

		public override void RefreshLabels()
		{
			if (this.ObjectManager.ProjectStructure != null)
			{
				// Labels are built from exposure dates in this table's data format. When the first
				// period holds all prior exposure, its label is replaced with "Prior".
				RowHdrPart = this.ObjectManager.ProjectStructure.LiveCalculations.ExpDateTotProcessor(this.GetDataFormat());

				if (RowHdrPart.GetLength(0) > 0 && this.ProjectSettings != null && this.ProjectSettings.IsFirstExpPerIncAllPrior)
				{
					RowHdrPart[0] = "Prior";
				}

				// Passes the RowHdrPart property to Resync after the labels are rebuilt.
				Resync(() => RowHdrPart);
			}
		}

		public override void RemoveServiceProvidedData(Boolean includeAssumptions)
		{
			// Resets data to NaN defaults before the base removal runs.
			SetToDefaultValues();
			base.RemoveServiceProvidedData(includeAssumptions);
		}

		public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
		{
			// Project key/value pairs use the same keys as result loading, so the same parser is
			// reused.
			return this.LoadFromMatlabResults(KVPInfo, SegmentIndex);
		}

        public override void Serialize(Serializer serializer, Boolean isLoading)
        {
            // Stores the grid and totals under the same key names that LoadFromMatlabResults
            // reads.
            serializer.Serialize(()=>this.DataPart, "SummaryResultsByMethod");
            serializer.Serialize(()=>this.DataPartTotal, "SummaryResultsByMethodTotal");
        }


        #region ISupportDynamicFormatting members

        /// <summary>
        /// Overwrites the header-row cells (row 0) in columns 1 to 19, which is one more than the
        /// ColumnHeaders index for the same title. If no deterministic summary table is found, the
        /// base formatting stays.
        /// </summary>
        public override void FormatData(MappedGridDataSource dataTable)
		{
			base.FormatData(dataTable);
			var deter = SegmentOwner.FindObjectFromExportID(eDataObjectType.Summary_Deterministic_Calculations) as SummaryDeterministicTable;
			if (deter == null)
			{
				return;
			}
			if (deter.EnableShiftDist)
			{
				// With shift distribution enabled, the titles say "(Unshifted)", and column 7 is
				// the shifted best estimate.
				formatCells(dataTable, 1, "Mean Est Unpaid\nCL (Unshifted)-\nPaid");
				formatCells(dataTable, 2, "Mean Est Unpaid\nCL (Unshifted)-\nIncurred");
				formatCells(dataTable, 3, "Mean Est Unpaid\nBF (Unshifted)-\nPaid");
				formatCells(dataTable, 4, "Mean Est Unpaid\nBF (Unshifted)-\nIncurred");
				formatCells(dataTable, 5, "Mean Est Unpaid\nCC (Unshifted)-\nPaid");
				formatCells(dataTable, 6, "Mean Est Unpaid\nCC (Unshifted)-\nIncurred");
				formatCells(dataTable, 7, "Best Est\n(Shifted) Unpaid");
				formatCells(dataTable, 8, "CoV CL\n(Unshifted)-\nPaid");
				formatCells(dataTable, 9, "CoV CL\n(Unshifted)-\nIncurred");
				formatCells(dataTable, 10, "CoV BF\n(Unshifted)-\nPaid");
				formatCells(dataTable, 11, "CoV BF\n(Unshifted)-\nIncurred");
				formatCells(dataTable, 12, "CoV CC\n(Unshifted)-\nPaid");
				formatCells(dataTable, 13, "CoV CC\n(Unshifted)-\nIncurred");
				formatCells(dataTable, 14, "Mean LR CL\n(Unshifted)-\nPaid");
				formatCells(dataTable, 15, "Mean LR CL\n(Unshifted)-\nIncurred");
				formatCells(dataTable, 16, "Mean LR BF\n(Unshifted)-\nPaid");
				formatCells(dataTable, 17, "Mean LR BF\n(Unshifted)-\nIncurred");
				formatCells(dataTable, 18, "Mean LR CC\n(Unshifted)-\nPaid");
				formatCells(dataTable, 19, "Mean LR CC\n(Unshifted)-\nIncurred");
			}
			else
			{
				// Without shifting, the titles drop the unshifted qualifier, and column 7 becomes
				// the weighted mean unpaid.
				formatCells(dataTable, 1, "Mean Est Unpaid\nCL-Paid");
				formatCells(dataTable, 2, "Mean Est Unpaid\nCL-Incurred");
				formatCells(dataTable, 3, "Mean Est Unpaid\nBF-Paid");
				formatCells(dataTable, 4, "Mean Est Unpaid\nBF-Incurred");
				formatCells(dataTable, 5, "Mean Est Unpaid\nCC-Paid");
				formatCells(dataTable, 6, "Mean Est Unpaid\nCC-Incurred");
				formatCells(dataTable, 7, "Weighted\nMean Unpaid");
				formatCells(dataTable, 8, "CoV CL-\nPaid");
				formatCells(dataTable, 9, "CoV CL-\nIncurred");
				formatCells(dataTable, 10, "CoV BF-\nPaid");
				formatCells(dataTable, 11, "CoV BF-\nIncurred");
				formatCells(dataTable, 12, "CoV CC-\nPaid");
				formatCells(dataTable, 13, "CoV CC-\nIncurred");
				formatCells(dataTable, 14, "Mean LR\nCL -\nPaid");
				formatCells(dataTable, 15, "Mean LR\nCL -\nIncurred");
				formatCells(dataTable, 16, "Mean LR\nBF -\nPaid");
				formatCells(dataTable, 17, "Mean LR\nBF -\nIncurred");
				formatCells(dataTable, 18, "Mean LR\nCC -\nPaid");
				formatCells(dataTable, 19, "Mean LR\nCC -\nIncurred");
			}
		}

		private void formatCells(MappedGridDataSource dataTable, int col, String title)
		{
			// Leaves a cell unchanged when the title is empty or the grid has no cell at that
			// position.
			ICellAccessor cell = dataTable.FindCell(0, col);
			if (!String.IsNullOrEmpty(title) && cell != null)
			{
				cell.Value = title;
			}
		}

		/// <summary>
		/// Applies the same shifted or unshifted choice as FormatData, but to the zero-based
		/// ColumnHeaders array instead of grid cells. It returns without change when the
		/// deterministic table is absent.
		/// </summary>
		public void UpdateColumnHeaders()
		{
			var deter = SegmentOwner.FindObjectFromExportID(eDataObjectType.Summary_Deterministic_Calculations) as SummaryDeterministicTable;
			if (deter == null)
			{
				return;
			}
			if (deter.EnableShiftDist)
			{
				this.ColumnHeaders = new[]
				{
					"Mean Est Unpaid\nCL (Unshifted)-\nPaid", "Mean Est Unpaid\nCL (Unshifted)-\nIncurred",
					"Mean Est Unpaid\nBF (Unshifted)-\nPaid", "Mean Est Unpaid\nBF (Unshifted)-\nIncurred",
					"Mean Est Unpaid\nCC (Unshifted)-\nPaid", "Mean Est Unpaid\nCC (Unshifted)-\nIncurred",
					"Best Est\n(Shifted) Unpaid",
					"CoV CL\n(Unshifted)-\nPaid", "CoV CL\n(Unshifted)-\nIncurred",
					"CoV BF\n(Unshifted)-\nPaid", "CoV BF\n(Unshifted)-\nIncurred",
					"CoV CC\n(Unshifted)-\nPaid", "CoV CC\n(Unshifted)-\nIncurred",
					"Mean LR CL\n(Unshifted)-\nPaid", "Mean LR CL\n(Unshifted)-\nIncurred",
					"Mean LR BF\n(Unshifted)-\nPaid", "Mean LR BF\n(Unshifted)-\nIncurred",
					"Mean LR CC\n(Unshifted)-\nPaid", "Mean LR CC\n(Unshifted)-\nIncurred"
				};
			}
			else
			{
				this.ColumnHeaders = new[]
				{
					"Mean Est Unpaid\nCL-Paid", "Mean Est Unpaid\nCL-Incurred",
					"Mean Est Unpaid\nBF-Paid", "Mean Est Unpaid\nBF-Incurred",
					"Mean Est Unpaid\nCC-Paid", "Mean Est Unpaid\nCC-Incurred",
					"Weighted\nMean Unpaid",
					"CoV CL-\nPaid", "CoV CL-\nIncurred",
					"CoV BF-\nPaid", "CoV BF-\nIncurred",
					"CoV CC-\nPaid", "CoV CC-\nIncurred",
					"Mean LR\nCL -\nPaid", "Mean LR\nCL -\nIncurred",
					"Mean LR\nBF -\nPaid", "Mean LR\nBF -\nIncurred",
					"Mean LR\nCC -\nPaid", "Mean LR\nCC -\nIncurred"
				};
			}
		}

		#endregion
	}
}
