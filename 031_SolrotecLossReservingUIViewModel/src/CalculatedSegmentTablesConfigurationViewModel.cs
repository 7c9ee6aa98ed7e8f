/*
 * Lets the user choose which catalog tables get a segment math formula applied. At construction,
 * leaf tables from four catalog branches are loaded once into a master list. Each category's
 * filter picks which of those tables appear, and each table's IsApplied flag places it in either
 * the applied list or the not-applied list. The select and remove commands set or clear the
 * formula option on the user's selected tables, then rebuild both lists so tables move between
 * them. Saving rebuilds the lists unfiltered and copies every applied table into TablesApplied.
 */
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.ReservePro.Services;
using SyvaLio;
using Belnevan.Client.Common;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class CalculatedSegmentTablesConfigurationViewModel : DialogViewModel, INotifyPropertyChanged
    {
        private Category _selectedCategory;
        /// <summary>
        /// Master list of every loaded table; the two observable collections below only ever hold
        /// subsets of it, rebuilt by UpdateTablesList.
        /// </summary>
        private List<SegmentTableMathItemConfigurationViewModel> _allTables;
        /// <summary>
        /// Default collection views over the two collections below, created once over the same
        /// instances, so they keep reflecting them as they are cleared and refilled.
        /// </summary>
        private readonly ICollectionView _tablesNotAppliedView;
        private readonly ICollectionView _tablesAppliedView;
        private readonly ObservableCollection<SegmentTableMathItemConfigurationViewModel> _tablesNotApplied;
        private readonly ObservableCollection<SegmentTableMathItemConfigurationViewModel> _tablesApplied;
        /// <summary>
        /// Backing values for CanSelectArrays and CanRemoveArrays, which gate the two commands.
        /// </summary>
        private bool _canSelectArrays;
        private bool _canRemoveArrays;

        /// <summary>
        /// Order matters: the collections and _allTables must exist before
        /// InitializeTableCategories, because setting the first category immediately clears and
        /// refills the two lists from _allTables.
        /// </summary>
        public CalculatedSegmentTablesConfigurationViewModel()
        {
            this._tablesNotApplied = new ObservableCollection<SegmentTableMathItemConfigurationViewModel>();
            this._tablesApplied = new ObservableCollection<SegmentTableMathItemConfigurationViewModel>();
            this.SelectedTablesNotApplied = new ObservableCollection<SegmentTableMathItemConfigurationViewModel>();
            this.SelectedTablesApplied = new ObservableCollection<SegmentTableMathItemConfigurationViewModel>();

            // ToList runs the deferred catalog queries once, so later category filtering works on
            // this fixed set rather than rereading the catalog.
            this._allTables = this.LoadTables(NoFilter).ToList();
            this.InitializeTableCategories();

            this._tablesNotAppliedView = CollectionViewSource.GetDefaultView(this._tablesNotApplied);
            this._tablesAppliedView = CollectionViewSource.GetDefaultView(this._tablesApplied);

            this.SelectArraysCommand = new DelegateCommand(this.SelectAvailableArrays, this.CanSelectAvailableArrays);
            this.RemoveArraysCommand = new DelegateCommand(this.RemoveSelectedArrays, this.CanRemoveSelectedArrays);

            this.TablesApplied = new List<SegmentTableMathItemConfigurationViewModel>();
        }

        /// <summary>
        /// Accepts every catalog item; LoadTables uses it when given no filter.
        /// </summary>
        private static bool NoFilter(CatalogItem arg)
        {
            return true;
        }

        /// <summary>
        /// Returns the master list itself, not a copy, so a caller's changes to it show up in this
        /// view model.
        /// </summary>
        internal List<SegmentTableMathItemConfigurationViewModel> GetTableList()
        {
            return this._allTables;
        }

        public SegmentTableMathItemConfigurationViewModel SelectedTableNotApplied { get; set; }
        public SegmentTableMathItemConfigurationViewModel SelectedTableApplied { get; set; }

        public IEnumerable<Category> Categories { get; private set; }

        /// <summary>
        /// The All category has a null filter, which UpdateTablesList treats as no filtering.
        /// LoadTables also tags user defined tables as DataInput, so Inputs has to exclude them
        /// explicitly with !IsUserDefined.
        /// </summary>
        private void InitializeTableCategories()
        {
            var categories = new List<Category>
            {
                new Category() {Name = "All", TableFilter = null},
                new Category()
                {
                    Name = "Inputs",
                    TableFilter = t => t.TableCategory == DataObjectCategory.DataInput && !t.TableItem.IsUserDefined
                },
                new Category()
                {
                    Name = "User Defined",
                    TableFilter = t => t.TableItem.IsUserDefined
                },
                new Category()
                {
                    Name = "Results",
                    TableFilter = t => t.TableCategory == DataObjectCategory.DataCurrent || t.TableCategory == DataObjectCategory.DataHistorical
                },
            };

            this.Categories = categories;
            // Assigning through the property rather than the field is what fills the two lists for
            // the first time.
            this.SelectedCategory = categories[0];
        }

        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                // Reselecting the same category returns early without rebuilding the lists.
                if (_selectedCategory == value) return;
                _selectedCategory = value;
                FirePropertyChanged("SelectedCategory");

                this.UpdateTablesList(_selectedCategory.TableFilter);

            }
        }

        /// <summary>
        /// Each table that matches the filter goes into exactly one of the two lists, chosen by
        /// IsApplied. For example, under Results a current-ultimates table with IsApplied true
        /// lands in the applied list, while input tables appear in neither list.
        /// </summary>
        private void UpdateTablesList(Func<SegmentTableMathItemConfigurationViewModel, bool> filter)
        {
            this._tablesNotApplied.Clear();
            this._tablesApplied.Clear();

            IEnumerable<SegmentTableMathItemConfigurationViewModel> tableItems = filter == null
                ? this._allTables
                : this._allTables.Where(filter);


            foreach (SegmentTableMathItemConfigurationViewModel t in tableItems)
            {
                (t.IsApplied ? this._tablesApplied : this._tablesNotApplied).Add(t);
            }
        }

        public ICollectionView TablesNotAppliedView { get { return this._tablesNotAppliedView; } }
        public ICollectionView TablesAppliedView { get { return this._tablesAppliedView; } }


        public ObservableCollection<SegmentTableMathItemConfigurationViewModel> SelectedTablesNotApplied { get; private set; }
        public ObservableCollection<SegmentTableMathItemConfigurationViewModel> SelectedTablesApplied { get; private set; }



        /// <summary>
        /// Collects leaf tables from four branches in a fixed order: input triangles, current
        /// ultimates, historical ultimates, user defined. The caller's filter applies to all four,
        /// and input triangles additionally drop LI_Paid items. The branch lookups run immediately,
        /// but the leaf walks are deferred until the result is enumerated.
        /// </summary>
        public IEnumerable<SegmentTableMathItemConfigurationViewModel> LoadTables(Func<CatalogItem, bool> filter)
        {
            if (filter == null)
            {
                filter = NoFilter;
            }

            var dataInputsFolder = this.GetDataInputsBranch();
            var inputMappingTables = LoadTableCategory(dataInputsFolder,
                                                       ci => filter(ci) && ci.DataObjectType != DataObjectType.LI_Paid,
                                                       DataObjectCategory.DataInput);

            var currentUltimatesFolder = this.GetCurrentUltimatesBranch();
            var currentUltimates = LoadTableCategory(currentUltimatesFolder, filter, DataObjectCategory.DataCurrent);

            var historicalUltimatesFolder = this.GetHistoricalUltimatesBranch();
            var historicalUltimates = LoadTableCategory(historicalUltimatesFolder, filter, DataObjectCategory.DataHistorical);

            var userDefinedFolder = this.GetDataUserDefinedBranch();
            var userDefinedTables = LoadTableCategory(userDefinedFolder, filter, DataObjectCategory.DataInput);

            return inputMappingTables.Concat(currentUltimates).Concat(historicalUltimates).Concat(userDefinedTables);
        }

        private SegmentTableMathItemConfigurationViewModel CreateModel(CatalogItem ci, DataObjectCategory tableCategory)
        {
            return new SegmentTableMathItemConfigurationViewModel(ci, tableCategory);
        }

        /// <summary>
        /// Tags every leaf that passes the filter with the given category, which the category
        /// filters later test.
        /// </summary>
        private IEnumerable<SegmentTableMathItemConfigurationViewModel> LoadTableCategory(CatalogItem catalogFolder, Func<CatalogItem, bool> filter, DataObjectCategory tableCat)
        {
            return catalogFolder.TraverseLeafs().Where(filter).Select(ci => this.CreateModel(ci, tableCat));
        }

        #region Table Selection Commands
        public ICommand SelectArraysCommand { get; private set; }
        public ICommand RemoveArraysCommand { get; private set; }

        /// <summary>
        /// Gives each selected not-applied table a default formula option. It then rebuilds the
        /// lists under the current category, so each table lands according to its IsApplied after
        /// the change.
        /// </summary>
        private void SelectAvailableArrays()
        {

            // Iterates a snapshot, so the selection collection may change while options are being
            // set without breaking the loop.
            foreach (var itemConfig in this.SelectedTablesNotApplied.ToList())
            {
                itemConfig.Option = new TableFormulaOption() { Formula = SourceSegmentReference.Default };
            }

            // Selections are cleared before the rebuild because the selected tables are about to
            // be re-sorted between the lists.
            this.SelectedTablesNotApplied.Clear();
            this.SelectedTablesApplied.Clear();
            this.SelectedTableNotApplied = null;
            this.SelectedTableApplied = null;

            this.UpdateTablesList(this._selectedCategory.TableFilter);

            FirePropertyChanged("SelectArraysCommand");
            FirePropertyChanged("RemoveArraysCommand");

            FirePropertyChanged("TablesNotAppliedView");
            FirePropertyChanged("TablesAppliedView");
            FirePropertyChanged("SelectedTablesNotApplied");
            FirePropertyChanged("SelectedTablesApplied");

            // Saving depends on whether any table is applied, so the save status is re-evaluated
            // after the change.
            this.UpdateSaveStatus();
        }

        private bool CanSelectAvailableArrays()
        {
            return CanSelectArrays;
        }

        /// <summary>
        /// Changing the value raises CanExecuteChanged so bound controls re-query the command; the
        /// cast holds because the constructor creates a DelegateCommand.
        /// </summary>
        public bool CanSelectArrays
        {
            get
            {
                return this._canSelectArrays;
            }
            set
            {
                if (this._canSelectArrays == value)
                {
                    return;
                }

                this._canSelectArrays = value;
                ((DelegateCommand)this.SelectArraysCommand).RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Mirror of SelectAvailableArrays: clears the option on each selected applied table, then
        /// resets the selections and rebuilds the lists under the current category.
        /// </summary>
        private void RemoveSelectedArrays()
        {
            foreach (var itemConfig in this.SelectedTablesApplied.ToList())
            {
                itemConfig.Option = null;
            }

            this.SelectedTablesNotApplied.Clear();
            this.SelectedTablesApplied.Clear();
            this.SelectedTableNotApplied = null;
            this.SelectedTableApplied = null;

            this.UpdateTablesList(this._selectedCategory.TableFilter);

            FirePropertyChanged("SelectArraysCommand");
            FirePropertyChanged("RemoveArraysCommand");

            FirePropertyChanged("TablesNotAppliedView");
            FirePropertyChanged("TablesAppliedView");
            FirePropertyChanged("SelectedTableNotApplied");
            FirePropertyChanged("SelectedTableApplied");

            this.UpdateSaveStatus();
        }

        private bool CanRemoveSelectedArrays()
        {
            return CanRemoveArrays;
        }

        public bool CanRemoveArrays
        {
            get
            {
                return this._canRemoveArrays;
            }
            set
            {
                if (this._canRemoveArrays == value)
                {
                    return;
                }

                this._canRemoveArrays = value;
                ((DelegateCommand)this.RemoveArraysCommand).RaiseCanExecuteChanged();
            }
        }
        #endregion Table Selection Commands

        /// <summary>
        /// Saving is allowed when any table in the master list is applied, whatever category is
        /// currently shown.
        /// </summary>
        protected override bool CanSave(Window arg)
        {
            return this.HasAtLeastOneTableMathOperationSet();
        }

        private bool HasAtLeastOneTableMathOperationSet()
        {
            return this._allTables.Any(t => t.IsApplied);
        }

        public List<SegmentTableMathItemConfigurationViewModel> TablesApplied { get; private set; }

        /// <summary>
        /// Rebuilding with a null filter puts every applied table into _tablesApplied regardless of
        /// category, so TablesApplied gets the full set. Its old contents are cleared first so
        /// repeated saves don't duplicate entries.
        /// </summary>
        public override void SaveChanges()
        {
            this.UpdateTablesList(null);
            this.TablesApplied.Clear();
            this.TablesApplied.AddRange(this._tablesApplied);
        }
        #region Catalog Stuff

        private CatalogItem GetCatalogRoot()
        {
            return XEngine.GetCatalog();
        }

        /// <summary>
        /// Searches each child of the catalog root depth-first and returns the first node named
        /// branch, or null when none matches.
        /// </summary>
        private CatalogItem GetCatalogBranch(string branch)
        {
            foreach (var catalogItem in this.GetCatalogRoot().Children)
            {
                var r = this.TraverseCatalog(catalogItem, branch);
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the first node named Input Triangles inside the Triangles branch; the other three
        /// branch getters work the same way with their own parent branch and name.
        /// </summary>
        private CatalogItem GetDataInputsBranch()
        {
            foreach (var catalogItem in (GetCatalogBranch("Triangles").Children))
            {
                var r = this.TraverseCatalog(catalogItem, "Input Triangles");
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }

        private CatalogItem GetDataUserDefinedBranch()
        {
            foreach (var catalogItem in (GetCatalogBranch("Triangles").Children))
            {
                var r = this.TraverseCatalog(catalogItem, "User Defined");
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }

        private CatalogItem GetCurrentUltimatesBranch()
        {
            foreach (var catalogItem in (GetCatalogBranch("Selected Ultimates").Children))
            {
                var r = this.TraverseCatalog(catalogItem, "Current Ultimates");
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }

        private CatalogItem GetHistoricalUltimatesBranch()
        {
            foreach (var catalogItem in (GetCatalogBranch("Selected Ultimates").Children))
            {
                var r = this.TraverseCatalog(catalogItem, "Historical Ultimates");
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }

        /// <summary>
        /// Pre-order depth-first search: a node is checked before its children, and the first
        /// exact, case-sensitive name match wins. For example, Triangles, then a child folder, then
        /// Input Triangles is found on the third level.
        /// </summary>
        private CatalogItem TraverseCatalog(CatalogItem item, string lookUpBranch)
        {
            if( null == item )
            {
                return null;
            }
            if( item.Name == lookUpBranch )
            {
                return item;
            }
            foreach (var catalogItem in item.Children)
            {
                var r = TraverseCatalog(catalogItem, lookUpBranch);
                if( null != r )
                {
                    return r;
                }
            }
            return null;
        }

        #endregion Catalog Stuff

        /// <summary>
        /// Forwards interface subscriptions to the base event, so bindings that attach through
        /// INotifyPropertyChanged use the same event the base class exposes.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { base.PropertyChanged += value; }
            remove { base.PropertyChanged -= value; }
        }
    }
}
