/*
 * Builds, for a reserving project, the lists of catalog tables that can feed seven stochastic
 * inputs, and matches each input's map entry to one table from the list that fits its type. The
 * candidate lists come from fixed folders under the project's catalog root and are split by table
 * shape. They are built on the first read of either list property, on refresh, and after loading.
 * Matching prefers an entry's saved Rpid over its default table id and fills only entries that
 * have no table yet, so a refresh clears every entry first. Callers read results through
 * GetMappedCatalogItem and GetMappedCatalogId, and state persists through Serialize or the
 * Serialized string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using Solrotec.LossReserving.UI.ViewModel.Utility;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;

using Prirebex.Model.Interface;
using Prism.Mvvm;
using Prism.Commands;
namespace Solrotec.LossReserving.UI.ViewModel.Model
{
	/// <summary>
	/// Maps each stochastic input to a project table; the candidate lists are built lazily on first
	/// read of AvailableTriangles or AvailableColumns and rebuilt by RerfeshAvailableTables.
	/// </summary>
	public class StochasticTableMapper : BindableBase, ISpecialSerializer
	{
		/// <summary>
		/// Set only after Init returns, so if Init throws, the next read tries again. Both list
		/// getters share this flag, so one read builds both lists.
		/// </summary>
		private bool _initialized;

		private ProjectViewModel _projectVM;

		private StochasticInputTables _availableTriangles;
		public StochasticInputTables AvailableTriangles
		{
			get
			{
				if (!_initialized)
				{
					Init();
					_initialized = true;
				}
				return _availableTriangles;
			}
			private set
			{
				_availableTriangles = value;
				OnPropertyChanged(() => AvailableTriangles);
			}
		}

		private StochasticInputTables _availableColumns;
		public StochasticInputTables AvailableColumns
		{
			get
			{
				if (!_initialized)
				{
					Init();
					_initialized = true;
				}
				return _availableColumns;
			}
			private set
			{
				_availableColumns = value;
				OnPropertyChanged(() => AvailableColumns);
			}
		}

		private ICommand _resetCommand;
		public ICommand ResetCommand { get { return _resetCommand; } }

		#region Properties
		/// <summary>
		/// Each entry starts with a default table id and a type. The type decides which list
		/// InitItem searches: triangle entries look in the triangle list and column entries in the
		/// column list.
		/// </summary>
		public StochasticTableMapEntry PaidLoss { get; private set; } =
			new StochasticTableMapEntry { FieldName = "Paid Loss", OriginalTableId = 101000016, TableType = StochasticFieldTypeEnum.Triangle };
		public StochasticTableMapEntry IncurredLoss { get; } =
			new StochasticTableMapEntry { FieldName = "Incurred Loss", OriginalTableId = 101000011, TableType = StochasticFieldTypeEnum.Triangle };
		public StochasticTableMapEntry EarnedPremiums { get; } =
			new StochasticTableMapEntry { FieldName = "Earned Premiums", OriginalTableId = 101000041, TableType = StochasticFieldTypeEnum.Column };
		public StochasticTableMapEntry UltimatePremium { get; } =
			new StochasticTableMapEntry { FieldName = "Ultimate Premium", OriginalTableId = 101000026, TableType = StochasticFieldTypeEnum.Column };
		public StochasticTableMapEntry Exposures { get; } =
			new StochasticTableMapEntry { FieldName = "Exposures", OriginalTableId = 101000007, TableType = StochasticFieldTypeEnum.Column };
		public StochasticTableMapEntry ReportedClaims { get; } =
			new StochasticTableMapEntry { FieldName = "Reported Claims", OriginalTableId = 101000019, TableType = StochasticFieldTypeEnum.Triangle };
		public StochasticTableMapEntry UltimateClaims { get; } =
			new StochasticTableMapEntry { FieldName = "Ultimate Claims", OriginalTableId = 101000024, TableType = StochasticFieldTypeEnum.Column };
		#endregion

		public StochasticTableMapper(ProjectViewModel projectVM)
		{
			_projectVM = projectVM;
			_resetCommand = new DelegateCommand(ResetToDefaults);
		}

		private void Init()
		{
			// Tables must be built before fields, because InitItem matches against the lists that
			// this step fills.
			InitTables();
			InitFields();
		}

		private void InitFields()
		{
			// With no project, both steps do nothing and the lists stay as they were, which is
			// null before the first build.
			if (_projectVM == null)
			{
				return;
			}

			IObjectDefinitionManager odm = _projectVM.ObjectDefinitionManager;

			InitItem(PaidLoss, odm);
			InitItem(IncurredLoss, odm);
			InitItem(EarnedPremiums, odm);
			InitItem(UltimatePremium, odm);
			InitItem(Exposures, odm);
			InitItem(ReportedClaims, odm);
			InitItem(UltimateClaims, odm);
		}

		private void InitTables()
		{
			if (_projectVM == null)
			{
				return;
			}
			IObjectDefinitionManager odm = _projectVM.ObjectDefinitionManager;
			PrepareAvalableTables(odm);
		}

		public void RerfeshAvailableTables()
		{
			// InitItem only fills entries whose Table is null, so clearing them here forces every
			// entry to be rematched against the new lists by its kept Rpid.
			PaidLoss.Table = null;
			IncurredLoss.Table = null;
			EarnedPremiums.Table = null;
			UltimatePremium.Table = null;
			Exposures.Table = null;
			ReportedClaims.Table = null;
			UltimateClaims.Table = null;

			// Rebuild the lists and rematch the entries now, then tell bindings the lists changed.
			Init();
			_initialized = true;
			OnPropertyChanged(() => AvailableTriangles);
			OnPropertyChanged(() => AvailableColumns);
		}

		private void ResetToDefaults()
		{
			PaidLoss.Reset();
			IncurredLoss.Reset();
			EarnedPremiums.Reset();
			UltimatePremium.Reset();
			Exposures.Reset();
			ReportedClaims.Reset();
			UltimateClaims.Reset();

			// Rematching uses the lists already built; it does not rebuild them from the catalog.
			InitFields();

			// Reset and InitItem change the entries in place, so each entry property is announced
			// again for bindings.
			OnPropertyChanged(() => PaidLoss);
			OnPropertyChanged(() => IncurredLoss);
			OnPropertyChanged(() => EarnedPremiums);
			OnPropertyChanged(() => UltimatePremium);
			OnPropertyChanged(() => Exposures);
			OnPropertyChanged(() => ReportedClaims);
			OnPropertyChanged(() => UltimateClaims);
		}

		private void InitItem(StochasticTableMapEntry item, IObjectDefinitionManager odm)
		{
			// An entry that already has a table keeps it.
			if (item.Table == null)
			{
				// Example: PaidLoss with Rpid 0 is looked up by 101000016. Once matched, Rpid
				// holds that id, so later lookups use it directly.
				int id = item.Rpid == 0 ? item.OriginalTableId : item.Rpid;
				var sit = item.TableType == StochasticFieldTypeEnum.Triangle ? _availableTriangles : _availableColumns;

				if (sit != null)
				{
					// The first match wins. No match leaves Table null and Rpid as it was.
					var tableRef = sit.FirstOrDefault(t => t.CatalogItem.CatalogRef.RPID == id);
					if (tableRef != null)
					{
						item.Table = tableRef;
						item.Rpid = tableRef.CatalogItem.CatalogRef.RPID;
					}
				}
			}
		}

		private void PrepareAvalableTables(IObjectDefinitionManager odm)
		{
			var root = odm.GetCatalogRoot();

			// An empty catalog returns early and leaves both lists as they were, so entries then
			// find nothing to match.
			if (root == null || root.Children == null || root.Children.Count() == 0)
			{
				return;
			}

			// root->Selected Ultimates child
			CatalogItem selectedUltimates = root.Children.Single(c => c.Name == "Selected Ultimates");
			// root-> Triangle child
			CatalogItem trianglesCI = root.Children.Single(c => c.Name == "Triangles");

			// Single throws if any named folder is missing or appears twice. Union drops items
			// that its equality treats as duplicates, and the result is sorted by Name. From
			// Current Ultimates, only items with DisplayId 23 to 29 inclusive are taken.
			IEnumerable<CatalogItem> all = trianglesCI.Children.Single(c => c.Name == "Input Triangles").Children
			.Union(GetAssumptions(trianglesCI, odm))
			.Union(GetUserDefined(trianglesCI, odm))
			.Union(selectedUltimates.Children.Single(c => c.Name == "Current Ultimates").Children.Where(c => c.DisplayId >= 23 && c.DisplayId <= 29))
			.OrderBy(c => c.Name);

			List<TableRef> triangles = new List<TableRef>();
			List<TableRef> columns = new List<TableRef>();
			foreach (CatalogItem ci in all)
			{
				TableRef tableRef = new TableRef(ci);
				TableDefinition td = odm.GetTableDefinition(ci.Id);
				// Cumulative triangles go into both lists, Column and Diagonal shapes go only into
				// columns, and every other shape is dropped.
				if (td.Shape == ValueShape.Cumulative_upper_triangular)
				{
					triangles.Add(tableRef);
					columns.Add(tableRef);
				}
				else if (td.Shape == ValueShape.Column || td.Shape == ValueShape.Diagonal)
				{
					columns.Add(tableRef);
				}
			}

			// The fields are set directly, so no change notice is raised here;
			// RerfeshAvailableTables raises it afterward.
			_availableTriangles = new StochasticInputTables(triangles);
			_availableColumns = new StochasticInputTables(columns);
		}

		private IEnumerable<CatalogItem> GetAssumptions(CatalogItem triangles, IObjectDefinitionManager odm)
		{
			// Selected assumptions that are not offered as inputs
			int[] excludedAssumptions = { 125, 145, 150, 467, 468, 476, 477, 478, 801, 802 };

			// The pre-defined tables do not have method (they are the method), so pick the 
			// children of the Method Data folder - which don't have grand-children
			CatalogItem methodData = triangles.Children.Single(c => c.Name == "Method Data");
			// get all children of the children of Method Data
			IEnumerable<CatalogItem> methodDataChildren = methodData.Children.SelectMany(ci => ci.Children);

			// Direct children and grandchildren of Method Data are kept when they pass
			// IsValidTableInput, are not selected LDF vectors, and have a DisplayId outside the
			// excluded list.
			return methodData.Children.Union(methodDataChildren)
				.Where(ci => IsValidTableInput(odm, ci.Id) && ci.DataObjectType != DataObjects.Selected_LDF_Vector && !excludedAssumptions.Contains(ci.DisplayId));
		}

		private IEnumerable<CatalogItem> GetUserDefined(CatalogItem triangles, IObjectDefinitionManager odm)
		{
			// Only direct children of User Defined are considered. They get the same shape and
			// LDF-vector filters as assumptions but no DisplayId exclusions.
			return triangles.Children.Single(c => c.Name == "User Defined").Children.Where(ci => IsValidTableInput(odm, ci.Id) && ci.DataObjectType != DataObjects.Selected_LDF_Vector);
		}

		// Inclusion of tables whose shape results in an object that
		// is not a table, e.g. a scalar, will cause problems in
		// relying on methods that wrap an object selected in the UI
		// as a Table object.
		private bool IsValidTableInput(IObjectDefinitionManager odm, int id)
		{
			TableDefinition td = odm.GetTableDefinition(id);
			// An id with no table definition is rejected.
			if (td == null)
			{
				return false;
			}

			// Do not allow any shape that does not result in Table UIModel
			// object (e.g. scalar)
			if (td.Shape == ValueShape.Scalar)
			{
				return false;
			}

			return true;
		}

		public CatalogItem GetMappedCatalogItem(Inputs id)
		{
			// Stays null for an input with no case here or for an entry with no matched table, so
			// the method then returns null.
			TableRef table = null;
			switch (id)
			{
				case Inputs.PaidLoss:
					table = PaidLoss.Table;
					break;
				case Inputs.IncdLoss:
					table = IncurredLoss.Table;
					break;
				case Inputs.EarnedPremium:
					table = EarnedPremiums.Table;
					break;
				case Inputs.UltimatePremiums:
					table = UltimatePremium.Table;
					break;
				case Inputs.Exposures:
					table = Exposures.Table;
					break;
				case Inputs.ReportedClaims:
					table = ReportedClaims.Table;
					break;
				case Inputs.UltimateClaims:
					table = UltimateClaims.Table;
					break;
			}
			return table?.CatalogItem;
		}

		public int GetMappedCatalogId(Inputs id)
		{
			int rpid = 0;
			switch (id)
			{
				case Inputs.PaidLoss:
					rpid = PaidLoss.Rpid;
					break;
				case Inputs.IncdLoss:
					rpid = IncurredLoss.Rpid;
					break;
				case Inputs.EarnedPremium:
					rpid = EarnedPremiums.Rpid;
					break;
				case Inputs.UltimatePremiums:
					rpid = UltimatePremium.Rpid;
					break;
				case Inputs.Exposures:
					rpid = Exposures.Rpid;
					break;
				case Inputs.ReportedClaims:
					rpid = ReportedClaims.Rpid;
					break;
				case Inputs.UltimateClaims:
					rpid = UltimateClaims.Rpid;
					break;
			}

			// Example: if PaidLoss has Rpid 0, the result is the integer value of Inputs.PaidLoss
			// itself. Any input without a case here also falls back to its own value.
			return rpid == 0 ? (int)id : rpid;
		}

		public void Serialize(Serializer serializer, bool isLoading)
		{
			// The key strings name the stored values, so they must stay as written, including the
			// casing of Paidloss, for earlier written data to read back.
			serializer.Serialize(() => PaidLoss, "Paidloss");
			serializer.Serialize(() => IncurredLoss, "IncurredLoss");
			serializer.Serialize(() => EarnedPremiums, "EarnedPremiums");
			serializer.Serialize(() => UltimatePremium, "UltimatePremium");
			serializer.Serialize(() => Exposures, "Exposures");
			serializer.Serialize(() => ReportedClaims, "ReportedClaims");
			serializer.Serialize(() => UltimateClaims, "UltimateClaims");

			if (isLoading)
			{
				// After loading, the lists are rebuilt and entries are matched by their restored
				// Rpid. _initialized is left unchanged, so the first list read builds them again.
				Init();
			}
		}

		#region Serialization support

		internal String Serialized
		{
			get
			{
				// Joins the seven entries with ';' in a fixed order. The setter splits in the same
				// order, so both must change together.
				return PaidLoss.Serialized + ";" + IncurredLoss.Serialized + ";" + EarnedPremiums.Serialized + ";" + UltimatePremium.Serialized + ";"
					+ Exposures.Serialized + ";" + ReportedClaims.Serialized + ";" + UltimateClaims.Serialized;
			}

			set
			{
				try
				{
					// A null or empty value leaves every entry untouched.
					if (!String.IsNullOrEmpty(value))
					{
						// Fewer than seven parts throws IndexOutOfRangeException, which the catch
						// logs. Entries assigned before that point keep their new values, and Init
						// is skipped. Extra parts are ignored.
						string[] items = value.Split(';');
						PaidLoss.Serialized = items[0];
						IncurredLoss.Serialized = items[1];
						EarnedPremiums.Serialized = items[2];
						UltimatePremium.Serialized = items[3];
						Exposures.Serialized = items[4];
						ReportedClaims.Serialized = items[5];
						UltimateClaims.Serialized = items[6];
						Init();
					}
				}
				catch (Exception ex)
				{
					ErrorHandler.Log("Cannot load MeasureMap: " + ex.Message, "Serialized");
				}
			}
		}

		#endregion
	}
}
