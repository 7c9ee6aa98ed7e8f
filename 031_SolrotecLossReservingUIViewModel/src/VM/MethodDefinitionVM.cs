using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Formula;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// View model of the user-defined method (or report) editor: the method's names and id, its
    /// columns as ColumnDefinitionVMs, and the formula builder of the selected column. Committing
    /// stores the definition through the IObjectDefinitionManager, as a new method or over the one
    /// it was loaded from.
    /// </summary>
    public class MethodDefinitionVM : TableDefinitionModel, IFormulaValidator
    {
        private readonly IObjectDefinitionManager _definitionManager;
        private FormulaBuilderVM _formulaBuilder;
        private int _selectedColumnIndex = -1;

        // A new method starts as Claims, the type a method template without one gets: a definition
        // without a type (Undefined) is filed under the reports.
        public static readonly DependencyProperty MethodTypeProperty = DependencyProperty.Register("MethodType", typeof(MethodType), typeof(MethodDefinitionVM), new PropertyMetadata(MethodType.Claims));
        public static readonly DependencyProperty BasisProperty = DependencyProperty.Register("Basis", typeof(ReportBasis), typeof(MethodDefinitionVM), new PropertyMetadata(ReportBasis.Exposure));
        public static readonly DependencyProperty CanChangeIdProperty = DependencyProperty.Register("CanChangeId", typeof(bool), typeof(MethodDefinitionVM), new PropertyMetadata(true));

        /// <summary>
        /// A new, empty definition of the given type (a method, or a report when the type is a
        /// report type), with the first free id from 501 up.
        /// </summary>
        public MethodDefinitionVM(IObjectDefinitionManager definitionManager, DataObjectType objectType)
        {
            _definitionManager = definitionManager;
            CurrentObjectType = objectType;
            Columns = new ColumnDefinitionCollectionVM(Enumerable.Empty<ColumnDefinition>(), null);
            ObjectId = _definitionManager.GetNextIndex(TableType, 501);
            InitCommands();
        }

        /// <summary>
        /// The stored definition, to be edited in place or, with isReplica, copied to a new method
        /// (SetupReplication then picks its id and names).
        /// </summary>
        public MethodDefinitionVM(IObjectDefinitionManager definitionManager, DataObjectType objectType, MethodDefinition definition, bool isReplica)
        {
            _definitionManager = definitionManager;
            CurrentObjectType = objectType;
            if (!isReplica)
            {
                _id = definition.Id;
                CanChangeId = false;
            }
            ObjectId = (definition.Id ?? 0) % 1000;
            Name = definition.Name;
            ShortName = definition.ShortName;
            MethodType = (MethodType)definition.MethodType;
            Basis = (ReportBasis)definition.Basis;

            var ns = new FormulaNamespace(_definitionManager.GetCatalogRoot());
            Columns = new ColumnDefinitionCollectionVM(definition.Columns ?? new List<ColumnDefinition>(), ns);
            if (definition.UltimateIndex.HasValue && definition.UltimateIndex.Value >= 0 && definition.UltimateIndex.Value < Columns.Count)
            {
                Columns[definition.UltimateIndex.Value].IsUltimate = true;
            }
            if (Columns.Count > 0)
            {
                SelectedColumnIndex = 0;
            }

            // The stored formulas are checked once, so the grid shows each column's state
            // before any of them is edited.
            ValidateColumns();
            InitCommands();
        }

        private void InitCommands()
        {
            InsertBefore = new DelegateCommand(() => InsertColumn(Math.Max(SelectedColumnIndex, 0)));
            InsertAfter = new DelegateCommand(() => InsertColumn(SelectedColumnIndex + 1));
            Delete = new DelegateCommand(DeleteSelectedColumn);
        }

        public event ErrorEventHandler ErrorOccurred;
        public event EventHandler ChangesCommitted;

        public DataObjectType CurrentObjectType { get; private set; }

        /// <summary>
        /// Reports (and function method definitions) have a data row basis and no ultimate
        /// column or method type.
        /// </summary>
        private bool IsReport => CurrentObjectType == DataObjectType.ReportMethod
                                 || CurrentObjectType == DataObjectType.FunctionMethodDefinition
                                 || CurrentObjectType == DataObjectType.Report;

        /// <summary>
        /// The catalogue type whose ids and names the definition shares.
        /// </summary>
        private DataObjectType TableType => IsReport ? DataObjectType.Report : DataObjectType.Method;

        /// <summary>
        /// The id shown and typed in the editor (the index below 1000 for a new method).
        /// </summary>
        public int ObjectId
        {
            get { return Id; }
            set { Id = value; }
        }

        public bool CanChangeId
        {
            get { return (bool)GetValue(CanChangeIdProperty); }
            set { SetValue(CanChangeIdProperty, value); }
        }

        public MethodType MethodType
        {
            get { return (MethodType)GetValue(MethodTypeProperty); }
            set { SetValue(MethodTypeProperty, value); }
        }

        public ReportBasis Basis
        {
            get { return (ReportBasis)GetValue(BasisProperty); }
            set { SetValue(BasisProperty, value); }
        }

        public ColumnDefinitionCollectionVM Columns { get; private set; }

        /// <summary>
        /// Zero-based index into Columns; -1 when no column is selected.
        /// </summary>
        public int SelectedColumnIndex
        {
            get { return _selectedColumnIndex; }
            set
            {
                _selectedColumnIndex = value;
                if (_formulaBuilder != null)
                {
                    ShowSelectedColumnFormula();
                }
            }
        }

        public ColumnDefinitionVM SelectedColumn =>
            SelectedColumnIndex >= 0 && SelectedColumnIndex < Columns.Count ? Columns[SelectedColumnIndex] : null;

        public ICommand InsertBefore { get; private set; }
        public ICommand InsertAfter { get; private set; }
        public ICommand Delete { get; private set; }

        /// <summary>
        /// Set when a column was renamed: every column's formula is checked again at the next
        /// update of the grid.
        /// </summary>
        public bool CheckColumns { get; set; }

        /// <summary>
        /// Refreshes the validity of all columns in the grid.
        /// </summary>
        public UpdateColumnDefinitionsGrid UpdateColumnDefinitionsGridCallBack { get; set; }

        /// <summary>
        /// Refreshes the validity of the selected column in the grid.
        /// </summary>
        public UpdateColumnDefinitionsGridForColumn UpdateColumnDefinitionsGridForColumnCallBack { get; set; }

        /// <summary>
        /// The formula builder of the selected column, made when the editor first asks for it.
        /// Every other use of the builder sits in a method of its own that runs only once the
        /// builder exists: the builder is a WPF dialog model, which Mono cannot load, and the
        /// column editing and storing run without it.
        /// </summary>
        public FormulaBuilderVM FormulaBuilder
        {
            get
            {
                if (_formulaBuilder == null)
                {
                    _formulaBuilder = new FormulaBuilderVM(new ColumnFormulaNamespace(this), this)
                    {
                        CurrentColumnDefinitions = Columns
                    };
                    ShowSelectedColumnFormula();
                }
                return _formulaBuilder;
            }
        }

        private void ShowSelectedColumnFormula()
        {
            _formulaBuilder.CurrentColumnId = SelectedColumn?.Id ?? -1;
            _formulaBuilder.SetFormula(SelectedColumn?.Formula);
        }

        private void InsertColumn(int index)
        {
            Columns.Insert(index, new ColumnDefinitionVM(null, 0, null));
            if (_formulaBuilder != null)
            {
                UpdateFormulaBuilderNames();
            }
            SelectedColumnIndex = index;
        }

        /// <summary>
        /// The column after the deleted one is selected, or the one before when the last column
        /// went.
        /// </summary>
        private void DeleteSelectedColumn()
        {
            var index = SelectedColumnIndex;
            if (index < 0 || index >= Columns.Count)
            {
                return;
            }
            Columns.RemoveAt(index);
            if (_formulaBuilder != null)
            {
                UpdateFormulaBuilderNames();
            }
            SelectedColumnIndex = Math.Min(index, Columns.Count - 1);
        }

        /// <summary>
        /// A column was renamed: formulas referring to it show the new name.
        /// </summary>
        public void UpdateFormulasDueToColumnNameChange(string newName, int columnId)
        {
            foreach (var column in Columns)
            {
                column.OnReferencedColumnNameChanged(newName, columnId);
            }
            if (_formulaBuilder != null)
            {
                UpdateFormulaBuilderNames();
                ShowSelectedColumnFormula();
            }
            CheckColumnsIfRequested();
        }

        private void UpdateFormulaBuilderNames()
        {
            _formulaBuilder.UpdateNamespace();
        }

        /// <summary>
        /// The formula text of the selected column changed: a formula the builder accepts becomes
        /// the column's formula, and the grid shows whether it is valid.
        /// </summary>
        public void UpdateColumnDefinitionsGridForColumn()
        {
            var column = SelectedColumn;
            if (column == null)
            {
                return;
            }
            if (_formulaBuilder != null)
            {
                TakeFormulaFromBuilder(column);
            }
            CheckColumnsIfRequested();
            UpdateColumnDefinitionsGridForColumnCallBack?.Invoke(column.IsValid);
        }

        private void TakeFormulaFromBuilder(ColumnDefinitionVM column)
        {
            if (_formulaBuilder.CurrentColumnId != column.Id)
            {
                return;
            }
            if (_formulaBuilder.IsValid && _formulaBuilder.Formula != null)
            {
                column.Formula = _formulaBuilder.Formula;
            }
            column.IsValid = _formulaBuilder.IsValid;
        }

        /// <summary>
        /// The text being edited in the builder must parse before the method is stored.
        /// </summary>
        private void CheckFormulaInBuilder()
        {
            if (SelectedColumn != null && !_formulaBuilder.IsValid)
            {
                throw new InvalidOperationException($"Column '{SelectedColumn.Name}': {_formulaBuilder.Hint}");
            }
        }

        private void CheckColumnsIfRequested()
        {
            if (CheckColumns)
            {
                CheckColumns = false;
                ValidateColumns();
            }
        }

        /// <summary>
        /// Checks every column's formula with the engine and sets each column's IsValid; returns
        /// the first error, or null when all are valid. A check that fails outright marks every
        /// column invalid.
        /// </summary>
        private string ValidateColumns()
        {
            string firstError = null;
            try
            {
                var errors = _definitionManager.ValidateFormulas(BuildDefinition(false));
                foreach (var column in Columns)
                {
                    string error;
                    column.IsValid = !errors.TryGetValue(column.Id, out error);
                    if (error != null && firstError == null)
                    {
                        firstError = $"Column '{column.Name}': {error}";
                    }
                }
            }
            catch (Exception ex)
            {
                foreach (var column in Columns)
                {
                    column.IsValid = false;
                }
                firstError = ex.Message;
            }
            UpdateColumnDefinitionsGridCallBack?.Invoke();
            return firstError;
        }

        /// <summary>
        /// Checks a formula of the selected column with the rest of the method as it stands; an
        /// invalid formula throws with the engine's message, which the builder shows.
        /// </summary>
        public bool IsFormulaValid(IList<FormulaToken> formula)
        {
            var column = SelectedColumn;
            if (column == null)
            {
                return _definitionManager.IsFormulaValid(_id, formula);
            }

            var definition = BuildDefinition(false);
            definition.Columns[SelectedColumnIndex].Formula = formula;
            string error;
            if (_definitionManager.ValidateFormulas(definition).TryGetValue(column.Id, out error))
            {
                throw new ArgumentException(error);
            }
            return true;
        }

        /// <summary>
        /// The definition as edited. With mapColumns, column references are checked against the
        /// current columns, so a formula using a deleted column throws.
        /// </summary>
        private MethodDefinition BuildDefinition(bool mapColumns)
        {
            var map = new Dictionary<int, int>();
            foreach (var column in Columns)
            {
                map[column.Id] = column.Id;
            }
            var ultimate = Columns.ToList().FindIndex(c => c.IsUltimate);
            return new MethodDefinition
            {
                Id = _id ?? ObjectId,
                Name = Name?.Trim(),
                ShortName = ShortName?.Trim() ?? string.Empty,
                Basis = (int)Basis,
                MethodType = IsReport ? (int)MethodType.Undefined : (int)MethodType,
                UltimateIndex = IsReport || ultimate < 0 ? (int?)null : ultimate,
                Columns = Columns.Select(c => mapColumns ? c.GetDefinition(map) : c.GetDefinitionWithoutMapping()).ToList()
            };
        }

        /// <summary>
        /// Stores the definition: a new method the first time, else an update of the stored one.
        /// Returns the stored id, or 0 when nothing was stored; the reason goes to ErrorOccurred.
        /// </summary>
        public override int CommitChanges()
        {
            try
            {
                Verify();
                if (!string.IsNullOrEmpty(Error))
                {
                    throw new InvalidOperationException(Error);
                }
                if (_formulaBuilder != null)
                {
                    CheckFormulaInBuilder();
                }
                var definition = BuildDefinition(true);
                var error = ValidateColumns();
                if (error != null)
                {
                    throw new InvalidOperationException(error);
                }

                if (_id == null)
                {
                    _id = _definitionManager.CreateNewMethod(definition).Id;
                    CanChangeId = false;
                }
                else
                {
                    _definitionManager.UpdateMethod(definition);
                }
            }
            catch (Exception ex)
            {
                ErrorOccurred?.Invoke(this, new ErrorEventArgs(ex));
                return 0;
            }

            ChangesCommitted?.Invoke(this, EventArgs.Empty);
            return _id.Value;
        }

        /// <summary>
        /// Prepares a copy of the loaded definition: a free id from 501 up, and " - Copy" added
        /// until neither name is in use.
        /// </summary>
        public void SetupReplication()
        {
            _id = null;
            CanChangeId = true;
            ObjectId = _definitionManager.GetNextIndex(TableType, 501);
            Name += " - Copy";
            while (_definitionManager.FindExisting(Name, TableType) != null)
            {
                Name += " - Copy";
            }
            if (!string.IsNullOrEmpty(ShortName))
            {
                ShortName += " - Copy";
                while (_definitionManager.FindExisting(ShortName, TableType) != null)
                {
                    ShortName += " - Copy";
                }
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IdProperty || e.Property == NameProperty || e.Property == ShortNameProperty || e.Property == CanChangeIdProperty)
            {
                Verify();
            }
        }

        /// <summary>
        /// Errors for the id (while it can change), the name and the abbreviated name; Error holds
        /// the first of them.
        /// </summary>
        private void Verify()
        {
            if (_definitionManager == null)
            {
                return;
            }
            ClearErrors();
            var errors = new List<string>();
            if (CanChangeId && _definitionManager.GetNextIndex(TableType, ObjectId) != ObjectId)
            {
                errors.Add(this[nameof(ObjectId)] = "ID already in use.");
            }
            if (string.IsNullOrWhiteSpace(Name))
            {
                errors.Add(this[nameof(Name)] = "Name cannot be blank");
            }
            else if (IsNameInUse(Name))
            {
                errors.Add(this[nameof(Name)] = "Name already in use. Please use an alternative name.");
            }
            if (!string.IsNullOrWhiteSpace(ShortName) && IsNameInUse(ShortName))
            {
                errors.Add(this[nameof(ShortName)] = "Abbreviated name already in use. Please use an alternative name.");
            }
            Error = errors.FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// A name held by another table of the same kind; the stored definition may keep its own.
        /// </summary>
        private bool IsNameInUse(string name)
        {
            var existing = _definitionManager.FindExisting(name.Trim(), TableType);
            return existing != null && (_id == null || existing.Id % 1000 != _id.Value % 1000);
        }

        /// <summary>
        /// The catalogue's names with the method's own columns added as report columns, so a
        /// column formula can use the columns to its left.
        /// </summary>
        private class ColumnFormulaNamespace : IFormulaNamespace
        {
            private readonly MethodDefinitionVM _owner;
            private readonly FormulaNamespace _catalog;

            public ColumnFormulaNamespace(MethodDefinitionVM owner)
            {
                _owner = owner;
                _catalog = new FormulaNamespace(owner._definitionManager.GetCatalogRoot());
            }

            private static bool IsColumnToken(FormulaToken token) =>
                token.Category == DataObjectCategory.Column || token.Category == DataObjectCategory.ReportColumn;

            public FormulaToken GetDataItem(int id)
            {
                return _catalog.GetDataItem(id);
            }

            public FormulaToken UpdateName(FormulaToken token)
            {
                if (token.RefId.HasValue && IsColumnToken(token))
                {
                    var column = _owner.Columns.FirstOrDefault(c => c.Id == token.RefId.Value);
                    return column == null ? token : new FormulaToken(column.Name, column.Id, token.Category);
                }
                return _catalog.UpdateName(token);
            }

            public IEnumerable<Tuple<CatalogItem, DataObjectStatus>> LoadDataObjects(DataObjectCategory category)
            {
                if (category != DataObjectCategory.ReportColumn)
                {
                    return _catalog.LoadDataObjects(category);
                }
                return _owner.Columns
                    .Where(c => !string.IsNullOrWhiteSpace(c.Name))
                    .Select(c => Tuple.Create(new CatalogItem(c.Id, c.Name, DataObjectType.ReportColumn), DataObjectStatus.OK))
                    .ToList();
            }

            public string GetSuffix(DataObjectCategory cat)
            {
                return FormulaNamespace.GetSuffix(cat);
            }
        }
    }
}
