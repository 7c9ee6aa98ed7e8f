/*
 * Backs a dialog for choosing which ultimate tables a summary report includes, along with its
 * floor table and its average options. The constructor wraps each available ultimate as a
 * ComparisonSourceReference tagged with a method-type label and loads them into a two-list
 * selector model. It then restores the saved selection, falling back to per-report defaults when
 * nothing was restored. Add and Remove move items between the lists, and Commit and Cancel set
 * Result. GetUpdatedOptions then builds a new options object from the current state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prism.Commands;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public class SummaryReportOptionsViewModel : BindableBase
	{
		//===========================================================================================
		//
		// Class data

		private Prirebex.Model.ReservePro.SummaryReportOptions _data;
		/// <summary>
		/// Holds the available and selected lists; Available, Selected and every add or remove go
		/// through this model.
		/// </summary>
		private DoubleListSelectorModel<ComparisonSourceReference> _sourcesModel;

		private DelegateCommand<IList> _addCommand;
		private DelegateCommand<IList> _removeCommand;
		private DelegateCommand _commitCommand;
		private DelegateCommand _cancelCommand;

		private bool _canCommit;
		/// <summary>
		/// Null while the dialog is open; CommitChanges sets it to true and CancelChanges to false.
		/// </summary>
		private bool? _result;

		/// <summary>
		/// Default floor table per report, keyed by the report id modulo 1000, and used only when
		/// the saved options give no floor.
		/// </summary>
		private static Dictionary<int, int> FloorTableId = new Dictionary<int, int>
		{
			{ 3, 11 },
			{ 12, 10 },
			{ 21, 19 },
			{ 28, 20 },
			{ 56, 40 },
		};

		/// <summary>
		/// Ultimates selected by default per report, keyed the same way, and used only when no
		/// saved selection was restored.
		/// </summary>
		private static Dictionary<int, int[]> DefaultIncludedIds = new Dictionary<int, int[]>
		{
			{ 3, new[] { 1, 2 } },
			{ 12, new[] { 30, 31 } },
			{ 21, new[] { 25, 26 } },
			{ 28, new[] { 47 } },
			{ 56, new[] { 55 } },
		};

		/// <summary>
		/// Display labels for method types; any type missing here is shown as UNDEFINED.
		/// </summary>
		private static Dictionary<MethodType, string> MethodTypeNames = new Dictionary<MethodType, string>
		{
			{ MethodType.ALAE, "ALAE" },
			{ MethodType.Assumption, "Assumption" },
			{ MethodType.Claims, "Claims" },
			{ MethodType.Exposures, "Exposures" },
			{ MethodType.Loss, "Loss"},
			{ MethodType.Premiums, "Premiums" },
			{ MethodType.SuppStat, "S&S" },
			{ MethodType.ULAE, "ULAE" },
		};

		private void SelectDefaultObjectsForReport(int reportId)
		{
			// Only the id modulo 1000 picks the entry, so reports 1012 and 12 both pick ids 30 and
			// 31; ids with no entry leave the selection empty.
			if (DefaultIncludedIds.TryGetValue(reportId % 1000, out int[] defaultIds))
			{
				AddTables(defaultIds.Select(i => Pick(Available, i)).ToList());
			}
		}

		private ComparisonSourceReference Pick(IEnumerable<ComparisonSourceReference> collection, int id)
		{
			// Matches on the ultimate's RPID and yields null when no item has that id.
			return collection.FirstOrDefault(u => u.Ultimate.RPID == id);
		}
		
		/// <summary>
		/// Builds the projection over AvailableUltimates: a reference is labelled Data when the
		/// manager has no method definition for its RPID, and otherwise gets its method type name.
		/// </summary>
		private Func<CatalogItemReference, ComparisonSourceReference> MakeSourceItemFactory(IObjectDefinitionManager odm)
		{
			return tabRef =>
			{
				var methodDef = odm.GetMethodDefinition(tabRef.RPID);
                return methodDef == null ? new ComparisonSourceReference(tabRef) { MethodType = "Data" } : new ComparisonSourceReference(tabRef) { MethodType = GetMethodTypeName(methodDef) };
			};
		}

        private static string GetMethodTypeName(MethodDefinition md)
        {
            // The raw MethodType value is cast to the enum before the lookup, so values not in the
            // table give UNDEFINED.
            if (md != null && MethodTypeNames.TryGetValue((MethodType)md.MethodType, out string s))
            {
                return s;
            }
            return "UNDEFINED";
        }

		public void RemoveIncludedTables()
		{
			// Copies the selection first, because deselecting items changes the Selected list that
			// would otherwise be enumerated.
			var rq = _sourcesModel.Selected.ToList();
			RemoveTables(rq);
		}

		//===========================================================================================
		//
		// Class constructor

		public SummaryReportOptionsViewModel(
			object data,
			int reportId,
			IEnumerable<CatalogItem> floorTables,
			IObjectDefinitionManager odm)
		{
			// The cast throws InvalidCastException when data is any other type.
			this._data = (Prirebex.Model.ReservePro.SummaryReportOptions)data;
			new HashSet<int>(this._data.IncludedUltimates.Select(u => u.Ultimate.RPID));

			// Must be built before AddTables and Pick run, since Available and Selected read from
			// this model.
			this._sourcesModel = new DoubleListSelectorModel<ComparisonSourceReference>
			{
				ItemsSource = this._data.AvailableUltimates
					.Select(MakeSourceItemFactory(odm))
					.OrderBy(s => s.MethodType)
					.ToArray(),
			};

            var availableTypes = new HashSet<string>(this._sourcesModel.ItemsSource.Select(i => i.MethodType));
            // True when all available items share one label, or when there are none.
            this.IsSingleType = availableTypes.Count <= 1;

			// Restores the saved selection by RPID; saved ultimates that are no longer available
			// resolve to null through Pick.
			this.AddTables(this._data.IncludedUltimates.Select(i => Pick(Available, i.Ultimate.RPID)));

			this.FloorTables = new System.Collections.ObjectModel.ObservableCollection<CatalogItem>(floorTables.OrderBy(t => t.Name));

			// Defaults apply only when nothing was restored, so they are never mixed with a saved
			// selection.
			if (Selected.Count == 0)
			{
				SelectDefaultObjectsForReport(reportId);
			}

			// The saved floor wins; otherwise the report default applies, so with no saved floor
			// report 1028 gives 20.
			int selectedFloorId = this._data.Floor ?? 0;

			if (selectedFloorId == 0 && FloorTableId.TryGetValue(reportId % 1000, out selectedFloorId)) { }

			// Compares DisplayId with the id modulo 1000 and leaves the floor unset when no table
			// matches; it writes the field, so no change is raised during construction.
			this._floorTable = this.FloorTables.FirstOrDefault(t => t?.DisplayId == (selectedFloorId % 1000));
			this._useFloor = this._data.UseFloor;

			this.IncludeAverage = this._data.ShowAverage;
			this.IncludeWeightedAverage = this._data.ShowWeightedAverage;

			// Each command receives the list control's selected items as an IList and keeps only
			// the ComparisonSourceReference entries.
			this._addCommand = new DelegateCommand<IList>(l => AddTables(l.OfType<ComparisonSourceReference>().ToArray()));
			this._removeCommand = new DelegateCommand<IList>(l => RemoveTables(l.OfType<ComparisonSourceReference>().ToArray()));
			this._commitCommand = new DelegateCommand(CommitChanges);
			this._cancelCommand = new DelegateCommand(CancelChanges);

			this.CanCommit = true;
		}

		private SelectedUltimate InitializeItem(CatalogItemReference ci)
		{
			// Latest gets one value of 1 per row in RowCount; a zero or negative count leaves it
			// empty.
			var result = new SelectedUltimate { Ultimate = ci, Latest = new List<double>() };
			for (var i = 0; i < this._data.RowCount; i++)
			{
				result.Latest.Add(1);
			}
			return result;
		}

		private void CancelChanges()
		{
			this.Result = false;
		}

		public bool CanCommit
		{
			get => this._canCommit;
			private set => SetProperty(ref this._canCommit, value);
		}

		private void CommitChanges()
		{
			this.Result = true;
		}

		private void RemoveTables(IEnumerable<ComparisonSourceReference> items)
		{
			// A null input is ignored, and each item is then deselected in the selector model.
			if (items == null)
			{
				return;
			}

			foreach (var item in items)
			{
				this._sourcesModel.DeselectItem(item);
			}
		}

		private void AddTables(IEnumerable<ComparisonSourceReference> items)
		{
			if (items == null)
			{
				return;
			}

			foreach (var item in items)
			{
				this._sourcesModel.SelectItem(item, int.MaxValue);
			}
		}

		//===========================================================================================
		//
		// Class data access properties

		public bool? Result
		{
			get => this._result;
			set => SetProperty(ref this._result, value);
		}

		public IObservableReadOnlyList<ComparisonSourceReference> Available => this._sourcesModel.Available;

		public IObservableReadOnlyList<ComparisonSourceReference> Selected => this._sourcesModel.Selected;

        public bool IsSingleType { get; private set; }

		public bool IsMultipleType => !this.IsSingleType;

		public System.Collections.ObjectModel.ObservableCollection<CatalogItem> FloorTables { get; private set; }

		public bool IncludeAverage
		{
			get => this._includeAverage;
			set => SetProperty(ref this._includeAverage, value);
		}

		private bool _includeAverage;

		public bool UseFloor
		{
			get => this._useFloor;
			set => SetProperty(ref this._useFloor, value);
		}

		private bool _useFloor;

		public CatalogItem FloorTable
		{
			get => this._floorTable;
			set
			{
				// Also raises a change for UseFloor, but only when the floor table really changed,
				// so bindings on UseFloor read it again.
				if (SetProperty(ref this._floorTable, value))
				{
					OnPropertyChanged(nameof(UseFloor));
				}
			}
		}

		private CatalogItem _floorTable;


		public bool IncludeWeightedAverage
		{
			get => this._includeWeightedAverage;
			set => SetProperty(ref this._includeWeightedAverage, value);
		}

		private bool _includeWeightedAverage;

		public ICommand Add => this._addCommand;
		public ICommand Remove => this._removeCommand;
		public ICommand Commit => this._commitCommand;
		public ICommand Cancel => this._cancelCommand;

		//===========================================================================================
		//
		// Public methods

		public Prirebex.Model.ReservePro.SummaryReportOptions GetUpdatedOptions()
		{
			// ShowSelected is always true and ShowWeights follows the weighted-average flag; Floor
			// stores the chosen table's Id, while the constructor matched tables by DisplayId.
			return new Prirebex.Model.ReservePro.SummaryReportOptions
			{
				ShowAverage = IncludeAverage,
				ShowSelected = true,
				ShowWeightedAverage = IncludeWeightedAverage,
				ShowWeights = IncludeWeightedAverage,
				IncludedUltimates = GetSelections(),
				RowCount = this._data.RowCount,
                Floor = _floorTable?.Id,
				UseFloor = UseFloor
			};
		}

		//===========================================================================================
		//
		// Class helper methods

		private SelectedUltimate[] GetSelections()
		{
			var result = new List<SelectedUltimate>();
			// Indexes the saved entries by RPID with ReserverProIdComparer so their data can be
			// reused; ToDictionary throws if two saved entries share an id under that comparer.
			var indexById = this._data.IncludedUltimates.ToDictionary(i => i.Ultimate.RPID, new ReserverProIdComparer());

			// Output order follows the Selected list, not the saved order.
			foreach (var item in this._sourcesModel.Selected)
			{
				if (!indexById.TryGetValue(item.Ultimate.RPID, out var source))
				{
					// An item that is not in the saved options gets a new entry with only its
					// ultimate set.
					source = new SelectedUltimate { Ultimate = item.Ultimate };
				}

				// Every entry, reused or new, is given the current RowCount before it is added.
				source.AdjustLatest(this._data.RowCount);

				result.Add(source);
			}

			return result.ToArray();
		}
	}
}
