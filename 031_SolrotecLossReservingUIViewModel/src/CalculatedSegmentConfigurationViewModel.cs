/*
 * Backs a dialog for defining a calculated segment: a sum or difference of source segments, plus
 * an optional rule for each writable table saying which segment formula feeds it. The constructor
 * builds one row per segment, seeding each row's operation from an existing definition, and one
 * row per writable table, seeding each table's rule. Any change to a segment row rebuilds the
 * formula text, clears table rules that point at a segment just set to Nothing, and calls
 * UpdateSaveStatus. The table-rule command shows a selection dialog and applies the chosen option
 * to the selected rows. GetDefinition turns the rows back into a CalculatedSegmentDefinition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Infrastructure;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Formula;
using Belnevan.Client.Common.Interfaces;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using System.Linq;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class CalculatedSegmentConfigurationViewModel : DialogViewModel, INotifyPropertyChanged
    {
        #region Fields

        private string _name;
        private string _description;
        private string _formula;
        private bool _isEnabled;
        /// <summary>
        /// Backing list for the Tables view; ValidateTableReferences and GetDefinition read it
        /// directly, while the UI sees it only through Tables.
        /// </summary>
        private readonly List<SegmentTableMathItemConfigurationViewModel> _tables;

        #endregion Fields

        #region Constructors

        public CalculatedSegmentConfigurationViewModel(
            IObjectDefinitionManager definitionManager,
            List<ISegmentDescriptor> segmentReferences,
            CalculatedSegmentDefinition existing,
            ISet<int> lockedTables = null)
        {
            // Segments are built first because BuildFormula and the table-rule dialog read
            // Segments. ToOperationLookup gives null for a new definition, and every segment then
            // keeps its initial operation.
            InitializeSegments(segmentReferences, ToOperationLookup(existing));

            // ToDictionary throws if two descriptors share an Id.
            var segmentLookup = segmentReferences.ToDictionary(a => a.Id);

            IsEnabled = true;
            // Set before the table query is enumerated at the ToList call, because IsWritable
            // consults LockedTables through IsLocked while filtering.
            LockedTables = lockedTables;
            var tables = LoadTables(definitionManager);

            tables = tables.Select(tvm =>
                {
                    SourceSegmentReference rule = null;
                    // When editing, the stored rule is used as is, and a null result leaves the
                    // table without an option. Only for a new definition do built-in,
                    // non-user-defined Inputs tables default to the segment formula.
                    if (existing != null)
                    {
                        // Need to find table reference
                        rule = existing.GetTableRule(tvm.TableItem.CatalogRef);
                    }
                    else if (tvm.TableCategory == DataObjectCategory.Inputs &&
                             !tvm.TableItem.IsUserDefined)
                    {
                        rule = SourceSegmentReference.Default;;
                    }

                    if (rule != null)
                    {                        
                        // Label is null when the rule's SegmentGuid matches no segment descriptor.
                        tvm.Option = new TableFormulaOption
                            {
                                Formula = rule,
                                Label = LookupSegment(rule, segmentLookup)
                            };
                    }
                    return tvm;
                });

            // Materializing here runs LoadTables and the rule-seeding Select once, so later Option
            // changes stick to these same instances.
            _tables = tables.OrderBy(a => a, DefaultTableComparer).ToList();
            Tables = CollectionViewSource.GetDefaultView(_tables);

            _updateTableCalculationRuleCommand = new DelegateCommand<IEnumerable<object>>(UpdateTableCalculationRule);
            Formula = BuildFormula();
            SelectTableCalculationRuleRequest = new InteractionRequest<Confirmation>();
        }

        #endregion Constructors

        #region Properties

        public InteractionRequest<Confirmation> SelectTableCalculationRuleRequest { get; private set; }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Orders tables by category rank, then by Id.
        /// </summary>
        private static readonly IComparer<SegmentTableMathItemConfigurationViewModel> DefaultTableComparer = 
            Comparer<SegmentTableMathItemConfigurationViewModel>.Create(DefaultTableSort);

        private readonly ICommand _updateTableCalculationRuleCommand;
        public ICommand UpdateTableCalculationRuleCommand { get { return _updateTableCalculationRuleCommand; } }

        /// <summary>
        /// The handler gets the selection as plain objects, and anything that is not a table row is
        /// ignored. The dialog offers "None", "Segment formula" and one Add reference for each
        /// segment whose operation is not Nothing. Confirmed is read right after Raise returns.
        /// </summary>
        private async void UpdateTableCalculationRule(IEnumerable<object> tables)
        {
            var selectedTables = tables.OfType<SegmentTableMathItemConfigurationViewModel>().ToList();
            if (selectedTables.Count == 0)
            {
                return;
            }
            var options = new List<TableFormulaOption>
                {
                    new TableFormulaOption{ Label = "None", Formula = null},
                    new TableFormulaOption{ Label ="Segment formula", Formula = SourceSegmentReference.Default},
                };
            options.AddRange(Segments.Where(s => s.Operation != SegmentMathOperation.Nothing).Select(s => new TableFormulaOption
                {
                    Label = s.SegmentReference.Name,
                    Formula = new SourceSegmentReference
                        {
                            Operation = SegmentOperation.Add,
                            SegmentGuid = s.SegmentReference.Id
                        }
                }));

            // Pre-selects the option matching the selected rows' current rule, so the dialog opens
            // showing it.
            ApplyCurrentSelection(options, selectedTables);

            var formulaRequest = new TableFormulaSelectionViewModel
                {
                    ShowSegmentFormula = false,
                    TableFormulaOptions = options
                };
            var confirm = new Confirmation { Content = formulaRequest };

            SelectTableCalculationRuleRequest.Raise(confirm);
            if (confirm.Confirmed)
            {
                var tf = formulaRequest.TableFormulaOptions
                                       .FirstOrDefault(o => o.Selected);
                // If the user confirms without any option selected, nothing is changed.
                if (tf != null)
                {
                    foreach (var selectedTable in selectedTables)
                    {
                        selectedTable.Option = tf;
                    }
                    // Refresh is needed because the view does not otherwise pick up Option changes
                    // on existing rows.
                    Tables.Refresh();
                }
            }
        }

        /// <summary>
        /// An option is marked only if every table has the same Formula under the != comparison and
        /// some option's Formula is == to it. For example, if none of the rows has an Option yet,
        /// the shared formula is null and the "None" entry is marked. If two rows differ, nothing
        /// is marked.
        /// </summary>
        private void ApplyCurrentSelection(List<TableFormulaOption> options, IList<SegmentTableMathItemConfigurationViewModel> tables)
        {
            if (tables == null || tables.Count == 0)
                return; // don't need to select a formula

            // Make sure the items are the same, if not, do not set any selection
            var formula = tables[0].Option?.Formula;
            for(int i = 1; i < tables.Count; i++)
            {
                var item = tables[i];
                if (item.Option?.Formula != formula)
                    return; // don't need to select a formula
            }
            var option = options.FirstOrDefault(o => o.Formula == formula);
            if (option != null)
            {
                option.Selected = true;
            }
        }

        #endregion Commands

        #region Properties

        /// <summary>
        /// Turning IsEnabled off makes CanSave true at once and makes GetDefinition return null, so
        /// a disabled dialog saves "no calculated segment".
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    FirePropertyChanged("IsEnabled");
                    UpdateSaveStatus();
                }
            }
        }

        /// <summary>
        /// UpdateSaveStatus follows each change because save availability is tied to the editable
        /// state. Description does not call it.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    FirePropertyChanged("Name");
                    UpdateSaveStatus();
                }
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    FirePropertyChanged("Description");
                }
            }
        }

        public string Formula
        {
            get
            {
                return _formula;
            }
            set
            {
                if (_formula != value)
                {
                    _formula = value;
                    FirePropertyChanged("Formula");
                }
            }
        }

        /// <summary>
        /// A disabled configuration can always be saved. An enabled one needs at least one segment
        /// with a non-Nothing operation.
        /// </summary>
        protected override bool CanSave(Window arg)
        {
            return !IsEnabled || HasAtLeastOneSegmentMathOperationSet();
        }

        public List<SegmentMathItemConfigurationViewModel> Segments { get; private set; }

        private bool HasAtLeastOneSegmentMathOperationSet()
        {
            return Segments.Any(seg => seg.Operation != SegmentMathOperation.Nothing);
        }

        /// <summary>
        /// Operations found in the lookup are applied before the PropertyChanged handler is
        /// attached, so seeding triggers no rebuild. The constructor computes the formula once
        /// afterwards.
        /// </summary>
        private void InitializeSegments(
            List<ISegmentDescriptor> segmentReferences,
            IDictionary<Guid, SegmentMathOperation> existing)
        {
            Segments = new List<SegmentMathItemConfigurationViewModel>();
            foreach (ISegmentDescriptor segmentReference in segmentReferences)
            {
                var segmentMathItemConfiguration = new SegmentMathItemConfigurationViewModel(segmentReference);
                SegmentMathOperation operation;
                if (existing != null && existing.TryGetValue(segmentReference.Id, out operation))
                {
                    segmentMathItemConfiguration.Operation = operation;
                }
                // The handler runs on any property change of a segment row, not only Operation.
                // Its order matters: the formula is rebuilt first, then dangling table rules are
                // cleared, then save status is updated.
                segmentMathItemConfiguration.PropertyChanged += (sender, args) =>
                    {
                        Formula = BuildFormula();
                        ValidateTableReferences(sender as SegmentMathItemConfigurationViewModel);
                        UpdateSaveStatus();
                    };
                Segments.Add(segmentMathItemConfiguration);
            }
        }

        /// <summary>
        /// Runs only when a segment has just become Nothing. Any table whose rule points at that
        /// segment's Id loses its option, so GetDefinition never writes a rule for a segment that
        /// is not part of the calculation.
        /// </summary>
        private void ValidateTableReferences(SegmentMathItemConfigurationViewModel changedSegment)
        {
            if (changedSegment == null || changedSegment.Operation != SegmentMathOperation.Nothing)
                return;

            foreach(var table in _tables)
            {
                if (table.Option?.Formula != null &&
                    table.Option.Formula.SegmentGuid == changedSegment.SegmentReference.Id)
                {
                    table.Option = null;
                }
            }
        }

        /// <summary>
        /// Joins the GetFormula text of every active segment in list order, each followed by a
        /// space, and Trim drops the last one. Two active segments with texts f1 and f2 give "f1
        /// f2". With none active, the result is the empty string.
        /// </summary>
        private string BuildFormula()
        {
            string formula = string.Empty;
            foreach (SegmentMathItemConfigurationViewModel toUse in Segments)
            {
                if (toUse.Operation != SegmentMathOperation.Nothing)
                {
                    formula += toUse.GetFormula() + " ";
                }
            }
            formula = formula.Trim();
            return formula;
        }

        public ICollectionView Tables { get; private set; }

        public bool HasBeenCanceled { get; private set; }

        /// <summary>
        /// Non-Nothing operations map to Add when the operation is Add and to Subtract otherwise.
        /// Only rows reporting IsApplied contribute a table rule, keyed by the table's CatalogRef.
        /// </summary>
        internal CalculatedSegmentDefinition GetDefinition()
        {
            if (!IsEnabled)
                return null;

            var calculationConfiguration = new CalculatedSegmentDefinition();

            foreach (var item in Segments)
            {
                if (item.Operation != SegmentMathOperation.Nothing)
                {
                    SegmentOperation segOp = item.Operation == SegmentMathOperation.Add ? SegmentOperation.Add : SegmentOperation.Subtract;
                    calculationConfiguration.AddSegment(new SourceSegmentReference
                    {
                        Operation = segOp,
                        SegmentGuid = item.SegmentReference.Id
                    });
                }
            }

            foreach(var tbl in _tables.Where(t => t.IsApplied))
            {
                calculationConfiguration.SetTableRule(tbl.TableItem.CatalogRef, tbl.Option.Formula);
            } 
            
            return calculationConfiguration;
        }

        /// <summary>
        /// The set of tables that we won't let users change/
        /// </summary>
        private ISet<int> LockedTables { get; set; }
        /// <summary>
        /// With a null or empty set nothing is locked. Otherwise it matches on CatalogItem.Id.
        /// </summary>
        private bool IsLocked(CatalogItem ci)
        {
            if (LockedTables == null || LockedTables.Count == 0)
                return false;
            return LockedTables.Contains(ci.Id);
        }
        #endregion Properties

        #region Private

        /// <summary>
        /// Nulls sort first. For example, a built-in Inputs table (rank 1) precedes a user-defined
        /// Inputs table (rank 2), which precedes any Results table (rank 3). Ties in rank fall back
        /// to ascending Id.
        /// </summary>
        private static int DefaultTableSort(SegmentTableMathItemConfigurationViewModel x, SegmentTableMathItemConfigurationViewModel y)
        {
            if (x == null)
            {
                return (y == null) ? 0 : -1;    // null is less than non-null
            }

            if (y == null)
                return 1; // non-null greater than null

            var result = Comparer<int>.Default.Compare(GetCategoryOrder(x), GetCategoryOrder(y));
            if (result == 0)
            {
                result = Comparer<int>.Default.Compare(x.Id, y.Id);
            }
            return result;
        }

        /// <summary>
        /// Results and TableAndColumnDevelopment share rank 3, so those tables interleave by Id.
        /// Categories not listed get rank 6.
        /// </summary>
        private static int GetCategoryOrder(SegmentTableMathItemConfigurationViewModel tbl)
        {
            switch (tbl.TableCategory)
            {
                case DataObjectCategory.Inputs:
                    return tbl.TableItem.IsUserDefined ? 2 : 1;
                case DataObjectCategory.Results:
                case DataObjectCategory.TableAndColumnDevelopment:
                    return 3;
                case DataObjectCategory.Assumptions:
                    return 4;
                case DataObjectCategory.ScalingDataFunctions:
                    return 5;
                default:
                    return 6;
            }
        }

        private IEnumerable<SegmentTableMathItemConfigurationViewModel> LoadTables(IObjectDefinitionManager definitionManager)
        {
            // Each data object is mapped to its parent table, and a table that owns several data
            // objects is listed once per category.
            var fns = new FormulaNamespace(definitionManager.GetCatalogRoot());

            // Within one category, GroupBy plus First keeps the first occurrence of each parent
            // table Id, so a table owning several data objects appears once there.
            Func<DataObjectCategory, IEnumerable<CatalogItem>> catalogSource = category => 
                    fns.LoadDataObjects(category)
                       .Select(a => a.Item1)
                       .Select(definitionManager.GetParentTable)
                       .Where(a => IsWritable(definitionManager, a))
                       .GroupBy(a => a.Id)
                       .Select(g => g.First());

            // Concat keeps category order, but the constructor re-sorts with DefaultTableComparer
            // anyway.
            return LoadCategory(catalogSource, DataObjectCategory.Inputs)
                   .Concat(LoadCategory(catalogSource, DataObjectCategory.Results))
                   .Concat(LoadCategory(catalogSource, DataObjectCategory.TableAndColumnDevelopment))
                   .Concat(LoadCategory(catalogSource, DataObjectCategory.Assumptions))
                   .Concat(LoadCategory(catalogSource, DataObjectCategory.ScalingDataFunctions));
        }
        /// <summary>
        /// The category recorded on each row is the one requested, which can differ from the
        /// catalog item's own DataObjectType checked by IsWritable.
        /// </summary>
        private IEnumerable<SegmentTableMathItemConfigurationViewModel> LoadCategory(Func<DataObjectCategory, IEnumerable<CatalogItem>> catalogSource, 
                                                                                     DataObjectCategory category)
        {
            return catalogSource(category)
                   .Select(ci => new SegmentTableMathItemConfigurationViewModel(ci, category));
        }
        /// <summary>
        /// The decision uses the parent table's DataObjectType, whatever category it was loaded
        /// under. Assumptions tables are always kept. Inputs tables are kept only if not locked,
        /// defined, and with a formula that is historical or empty. Results tables need a
        /// definition with HasSDF. Every other type is dropped.
        /// </summary>
        private bool IsWritable(IObjectDefinitionManager definitionManager, CatalogItem ci)
        {
            var dataObjectType = ci.DataObjectType;
            switch (dataObjectType)
            {
                case DataObjectType.Assumptions:
                    return true;

                case DataObjectType.Inputs:
                    if (IsLocked(ci))
                        return false;
                    var tblDef = definitionManager.GetTableDefinition(ci.Id);
                    return tblDef != null && tblDef.Formula.IsHistoricalOrEmpty();
                
                case DataObjectType.Results:
                    tblDef = definitionManager.GetTableDefinition(ci.Id);
                    return tblDef != null && tblDef.HasSDF;
                
                default: return false;
            }
        }

        /// <summary>
        /// ToDictionary throws if two sources share a SegmentGuid.
        /// </summary>
        private IDictionary<Guid, SegmentMathOperation> ToOperationLookup(CalculatedSegmentDefinition calculationConfiguration)
        {
            if (calculationConfiguration == null)
                return null;

            return calculationConfiguration.Sources.ToDictionary(a => a.SegmentGuid,
                                                                  GetOperationEnum);
        }

        /// <summary>
        /// Any SegmentOperation other than Add or Subtract becomes Nothing, which leaves that
        /// segment out of the calculation.
        /// </summary>
        private SegmentMathOperation GetOperationEnum(SourceSegmentReference sr)
        {
            if (sr.Operation == SegmentOperation.Add)
            {
                return SegmentMathOperation.Add;
            }
            if (sr.Operation == SegmentOperation.Subtract)
            {
                return SegmentMathOperation.Subtract;
            }
            return SegmentMathOperation.Nothing;
        }

        /// <summary>
        /// Returns the descriptor's Name as the option label. A null rule or an unknown SegmentGuid
        /// yields null.
        /// </summary>
        private string LookupSegment(SourceSegmentReference rule, Dictionary<Guid, ISegmentDescriptor> segmentLookup)
        {
            ISegmentDescriptor segmentDescriptor;
            if (rule != null && segmentLookup.TryGetValue(rule.SegmentGuid, out segmentDescriptor))
            {
                return segmentDescriptor.Name;
            }
            return null;
        }
        #endregion Private
    }
}
