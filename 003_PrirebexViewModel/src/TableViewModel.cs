using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel.Interactions;
using Notification = Prism.Interactivity.InteractionRequest.Notification;

namespace Prirebex.ViewModel
{
    /// <summary>
    /// Base class for view models associated with exhibit, method, and report data.
    /// </summary>
    /// <typeparam name="T">The type of <see cref="ITableModel"/> associated with this view model.</typeparam>
    public abstract class TableViewModel<T> : BindableBase, ITableHeaderModel, IDisposable
        where T : ITableModel
    {
        /// <summary>
        /// Swapped in the DisplaySettings setter, which drops the old settings subscription before
        /// taking a new one.
        /// </summary>
        private IDisplaySettingsProvider _displaySettings;
        private IDisposable _displaySettingsSubscription;
        /// <summary>
        /// Holds the segment header subscription and anything subclasses add through
        /// CompositeDisposable; all of it is released together on Dispose.
        /// </summary>
        private CompositeDisposable _compositeDisposable;

        private readonly ISegmentModel _segment;

        protected readonly DelegateCommand openSource;

        protected IList<ITableReference> sources;

        private string _selectedSegmentFormula;
        protected readonly DelegateCommand openFootnote;
        private DelegateCommand<string> openGraphCommand;
        private readonly DelegateCommand<List<CellPosition>> _editCellNoteCommand;
        private readonly DelegateCommand<List<CellPosition>> _deleteCellNoteCommand;
        protected readonly DelegateCommand _changeSegmentFormulaCommand;
        protected DependencyCollection _dependents;
        protected bool IsDisposed;
        private bool isDeleted;

        protected IReadOnlyList<CellPosition> _selection;


        /// <summary>
        /// Gets the static portion of the table's footnote.
        /// </summary>
        public abstract string Footnote { get; }

        /// <summary>
        /// Gets the unqiue identifier of the table type associated with this view model.
        /// </summary>
        protected abstract int TableId
        {
            get;
        }

        /// <summary>
        /// Gets the name of the table type associated with this view model.
        /// </summary>
        public abstract string TableName { get; }

        /// <summary>
        /// Gets the formal title of the table associated with this view model.
        /// </summary>
        public abstract string Title { get; }

        /// <summary>
        /// Gets the abbreviated, common name of the table associated with this view model.
        /// </summary>
        public abstract string ShortName { get; }

        /// <summary>
        /// Gets the number of rows for this table, not including column headers.
        /// </summary>
        public abstract int RowCount { get; }

        /// <summary>
        /// Gets the number of displayed columns for this table, not including row headers.
        /// </summary>
        /// <remarks>
        /// This should be the same the number of data properties in the model type associated with this table.
        /// </remarks>
        public abstract int ColumnCount { get; }

        /// <summary>
        /// Retrieves the value at the specified row and column.
        /// </summary>
        /// <param name="row">Cell row index. Column headers are the first row.</param>
        /// <param name="column">Cell column index. Row headers are the first column.</param>
        /// <param name="cell">Holds the value and additional information about the cell.</param>
        /// <remarks>
        /// <para>
        /// Data cells have an offset applied by the <see cref="TableViewModelAdapter{T}"/>. Row (0,0)
        /// is actually the column headers and the remaining indexes are incremented by one. This is
        /// because the <see cref="TableViewModelAdapter{T}"/> provides an expanded view of the
        /// exhibit by repeating each data property.
        /// </para>
        /// <para>
        /// Implementations of this method should not throw exceptions but rather should set
        /// the <see cref="CellData.ValueType"/> to <see cref="CellValueType.None"/> on error.
        /// </para>
        /// </remarks>
        /// <seealso cref="TableViewModelAdapter{T}.GetCellAt(int, int, ref CellData)"/>
        protected abstract void GetNonHeaderCell(int row, int column, ref CellData cell);

        /// <summary>
        /// Raised when the footnote for the exhibit wants to be changed or removed. The confirm
        /// aspect of the return object is used to determine if the update to the footnote should
        /// go through.
        /// </summary>
        private readonly InteractionRequest<OpenFootnote> editFootnoteRequest = new InteractionRequest<OpenFootnote>();

        /// <summary>
        /// Raised when wanting to open a software generated exhibit.
        /// </summary>
        private readonly InteractionRequest<TableNotification> openTableRequest = new InteractionRequest<TableNotification>();

        /// <summary>
        /// Raised when the <see cref="OpenSourceCommand"/> has been triggered and more than one
        /// data point is available to open.
        /// </summary>
        private readonly InteractionRequest<TableSelectionConfirmation> selectSourceRequest = new InteractionRequest<TableSelectionConfirmation>();
        /// <summary>
        /// Raised by ChangeSegmentFormula with a TableFormulaSelectionViewModel as content; the
        /// chosen option is read back from that content.
        /// </summary>
        private readonly InteractionRequest<Confirmation> _selectSegmentFormulaRequest = new InteractionRequest<Confirmation>();

        private readonly InteractionRequest<Notification> openGraphRequest = new InteractionRequest<Notification>();
        private readonly InteractionRequest<Confirmation> _editCellNoteRequest = new InteractionRequest<Confirmation>();
        public InteractionRequest<Notification> ReportErrorRequest { get; set; } = new InteractionRequest<Notification>();

        protected ICollection<IDisposable> CompositeDisposable => _compositeDisposable;

        /// <summary>
        /// Gets the command to show the associated footnote.
        /// </summary>
        /// <value>The command used to open footnote.</value>
        public ICommand OpenFootnoteCommand => openFootnote;

        /// <summary>
        /// Gets the command to open the source exhibit.
        /// </summary>
        /// <value>The command used to open source of the displayed exhibit data.</value>
        public ICommand OpenSourceCommand => openSource;

        public ICommand ChangeSegmentFormulaCommand => _changeSegmentFormulaCommand;


        #region Interactions

        /// <summary>
        /// Gets a notification system suited for the Prism interaction requests concerning editing footnotes.
        /// </summary>
        public IInteractionRequest OpenFootnoteRequest => editFootnoteRequest;

        /// <summary>
        /// async void with no await, so it runs synchronously and the footnote is saved only if the
        /// dialog handler confirms before Raise returns.
        /// </summary>
        private async void OpenFootnote()
        {
            var notification = new OpenFootnote
            {
                Footnote = Footnote,
                IsGlobal = !_segment.HasCustomFootnotes(TableId),
                References = GetFootnoteReferences().Select(source => $"ReferTo {GetObjectTypeName(source.ObjectType)} {source.Name}")
            };

            editFootnoteRequest.Raise(notification);

            if (notification.Confirmed)
                _segment.SetFootnote(TableId, notification.Footnote, notification.IsGlobal);
        }

        private string GetObjectTypeName(DataObjectType objType)
        {
            if (!objectTypeNames.TryGetValue(objType, out string name))
                return "Unknown";
            return name;
        }

        /// <summary>
        /// Data and DataAlternate both show as "Data", so the footnote text does not tell them
        /// apart.
        /// </summary>
        private static Dictionary<DataObjectType, string> objectTypeNames = new Dictionary<DataObjectType, string>()
        {
            { DataObjectType.Data, "Data" },
            { DataObjectType.DataAlternate, "Data" },
            { DataObjectType.Exhibit, "Exhibit" },
            { DataObjectType.Method, "Method" },
            { DataObjectType.Report, "Report" }
        };

        /// <summary>
        /// Default yields no references; subclasses that point at source tables override this to
        /// list them in the footnote.
        /// </summary>
        protected virtual IEnumerable<ITableReference> GetFootnoteReferences()
        {
            return Enumerable.Empty<ITableReference>();
        }

        /// <summary>
        /// Gets the formal formal title including the table type ID.
        /// </summary>
        /// <value>The title with table identifier.</value>
        public virtual string TitleWithId => $"{TableId % 1_000} - {TableName}";

        /// <summary>
        /// Gets the common name of the exhibit.
        /// </summary>
        public virtual string CompositeTitle => ShortName;

        /// <summary>
        /// Gets the common name of the exhibit including the table type ID.
        /// </summary>
        /// <value>The title with table identifier.</value>
        public virtual string CompositeTitleWithId => $"{TableId % 1_000} - {ShortName}";

        /// <summary>
        /// Retrieves a description of this exhibit from the containing segment.
        /// </summary>
        /// <value>The description.</value>
        public string Description => _segment.Description;

        /// <summary>
        /// Retrieves the name of the company associated with this exhibit's containing segment.
        /// </summary>
        /// <value>The name of the company.</value>
        public string CompanyName => _segment.CompanyName;

        /// <summary>
        /// Gets the evaluation date with a label, such as "Evaluation as of 1/1/2001".
        /// </summary>
        /// <value>The evaluation string.</value>
        public string Evaluation => $"Evaluation as of {_segment.ValuationDate:d}";

        /// <summary>
        /// Acquires the header information for the model.
        /// </summary>
        /// <value>The header.</value>
        public ITableHeaderModel Header => this;

        public IDisplaySettingsProvider DisplaySettings
        {
            get { return _displaySettings; }
            set
            {
                // Setting the same instance again keeps the existing subscription rather than
                // subscribing twice.
                if (_displaySettings != value)
                {
                    // Drops the handler on the old provider first, so the replaced provider can no
                    // longer call OnDisplaySettingsChanged.
                    DisposeHelper.DisposeAndClear(ref _displaySettingsSubscription);
                    _displaySettings = value;
                    // Passes only the changed property name on to OnDisplaySettingsChanged.
                    _displaySettingsSubscription = Observable.FromEventPattern<PropertyChangedEventArgs>(_displaySettings, nameof(_displaySettings.PropertyChanged))
                        .Select(e => e.EventArgs.PropertyName)
                        .Subscribe(OnDisplaySettingsChanged);
                }
            }
        }


        /// <summary>
        /// Called when one of the IDisplaySettingsProvider property values has changed.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        protected virtual void OnDisplaySettingsChanged(string propertyName) { }


        /// <summary>
        /// Gets a value indicating whether this <see cref="TableViewModel{T}" /> is deleted.
        /// </summary>
        /// <value><c>true</c> if deleted; otherwise, <c>false</c>.</value>
        public bool IsDeleted
        {
            get => isDeleted;
            protected set => SetProperty(ref isDeleted, value);
        }

        /// <summary>
        /// Gets a notification system suited for the Prism interaction requests concerning where a
        /// software generated exhibit wants to be opened.
        /// </summary>
        /// <value>The open exhibit request.</value>
        public IInteractionRequest OpenTableRequest => openTableRequest;

        /// <summary>
        /// Gets a notification system suited for the Prism interaction requests concerning selecting
        /// a single table from a list of potential source tables.
        /// </summary>
        public IInteractionRequest SelectSourceRequest => selectSourceRequest;

        public IInteractionRequest SelectSegmentFormulaRequest => _selectSegmentFormulaRequest;

        /// <summary>
        /// Gets the command to open the graph view.
        /// </summary>
        public ICommand OpenGraphCommand => openGraphCommand;

        /// <summary>
        /// Gets a notification system suited for the Prism interaction requests concerning
        /// requests to open a graph view.
        /// </summary>
        public IInteractionRequest OpenGraphRequest => openGraphRequest;

        #endregion

        /// <summary>
        /// Constructor. The segment's header updates are re-raised as PropertyChanged on this view
        /// model until it is disposed.
        /// </summary>
        protected TableViewModel(ISegmentModel segment)
        {
            _segment = segment;
            _compositeDisposable = new CompositeDisposable(
                    segment.HeaderUpdate.Subscribe(PassHeaderUpdate));

            // Each command's can-execute points at a virtual hook that returns false by default,
            // so a subclass must override the hook to enable it.
            openSource = new DelegateCommand(OpenSource, HasDependencies);
            openFootnote = new DelegateCommand(OpenFootnote);
            openGraphCommand = new DelegateCommand<string>(OpenGraph, CanOpenGraph);
            _editCellNoteCommand = new DelegateCommand<List<CellPosition>>(EditCellNote, CanEditCellNote);
            _deleteCellNoteCommand = new DelegateCommand<List<CellPosition>>(DeleteCellNote, CanDeleteCellNote);
            _changeSegmentFormulaCommand = new DelegateCommand(ChangeSegmentFormula, CanChangeSegmentFormula);
        }

        /// <summary>
        /// Re-raises a segment header change under the same property name, so bindings to
        /// Description, CompanyName or Evaluation refresh.
        /// </summary>
        private void PassHeaderUpdate(string name)
        {
            OnPropertyChanged(name);
        }



        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    DisposeHelper.DisposeAndClear(ref _compositeDisposable);
                    DisposeHelper.DisposeAndClear(ref _displaySettingsSubscription);
                }

                // Set even when disposing is false, so a second Dispose call does nothing.
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }


        /// <summary>
        /// Uses the current dispatcher when there is one; where DispatcherScheduler.Current throws,
        /// for example on a thread without a dispatcher, scheduling falls back to running inline.
        /// </summary>
        protected static IScheduler GetScheduler()
        {
            try
            {
                return DispatcherScheduler.Current;
            }
            catch (InvalidOperationException)
            {
                return Scheduler.Immediate;
            }
        }

        #region Open source commands

        /// <summary>
        /// Shared empty list for tables with no sources; it is a fixed-size array, so adding to it
        /// throws.
        /// </summary>
        protected readonly static IList<ITableReference> NoSources = new ITableReference[0];

        protected virtual bool HasDependencies()
        {
            return false;
        }

        /// <summary>
        /// Called when the <see cref="OpenSourceCommand"/> is issued to raise the associated
        /// interaction requests.
        /// </summary>
        protected virtual async void OpenSource()
        {
            // A null list means nothing to open; an empty list still reaches the selection dialog
            // with no choices.
            if (sources == null)
                return;

            // With exactly one source the table opens directly with no chooser; a null entry there
            // means the referenced exhibit has been removed.
            if (sources.Count == 1)
            {
                var source = sources.First();
                if (source == null)
                {
                    ReportErrorRequest.Raise(new Notification { Title = "Error", Content = "Selected exhibit no longer exists" });
                    return;
                }
                openTableRequest.Raise(new TableNotification(_segment, source));
                return;
            }

            var confirmation = new TableSelectionConfirmation(sources);
            selectSourceRequest.Raise(confirmation);

            // Confirmed is set by TableSelectionConfirmation.Select, which also sets Selection, so
            // a confirmed result carries the chosen table.
            if (confirmation.Confirmed)
                openTableRequest.Raise(new TableNotification(_segment, confirmation.Selection));
        }

        protected virtual bool CanChangeSegmentFormula()
        {
            return false;
        }

        protected virtual void ChangeSegmentFormula()
        {
        }

        protected virtual void UpdateSourceSegmentReference(SourceSegmentReference segRef)
        {
        }

        /// <summary>
        /// Builds the formula dialog: "None" clears the reference, "Segment formula" uses the
        /// default, and each resolvable segment gets an Add reference.
        /// </summary>
        protected async Task ChangeSegmentFormula(SourceSegmentReference current, IEnumerable<SourceSegmentReference> available)
        {
            List<TableFormulaOption> tableFormulaOptions = new List<TableFormulaOption>
            {
                new TableFormulaOption { Label = "None", Formula = null },
                new TableFormulaOption { Label = "Segment formula", Formula = SourceSegmentReference.Default }
            };

            StringBuilder segmentFormulaString = new StringBuilder();
            foreach (var f in available)
            {
                var availableSegment = SegmentModel.Owner.GetSegment(f.SegmentGuid);
                // Segments the owner can no longer find are left out of both the options and the
                // formula text.
                if (availableSegment != null)
                {
                    tableFormulaOptions.Add(new TableFormulaOption
                    {
                        Label = availableSegment.Name,
                        Formula = new SourceSegmentReference() { Operation = SegmentOperation.Add, SegmentGuid = f.SegmentGuid }
                    });
                    // A leading Add has no sign. For example, Add A, Subtract B gives "A" - "B",
                    // while a first Subtract gives - "A".
                    if (segmentFormulaString.Length == 0)
                    {
                        if (f.Operation != SegmentOperation.Add)
                        {
                            segmentFormulaString.Append(f.Operation.Symbol).Append(' ');
                        }
                    }
                    else
                        segmentFormulaString.Append(' ').Append(f.Operation.Symbol).Append(' ');
                    segmentFormulaString.Append('"').Append(availableSegment.Name).Append('"');
                }
            }
            // Compared with ==, so the current choice is marked only if SourceSegmentReference
            // equality matches one of the options built here.
            var option = tableFormulaOptions.FirstOrDefault(o => o.Formula == current);
            if (option != null)
                option.Selected = true;

            var viewModel = new TableFormulaSelectionViewModel()
            {
                SegmentFormulaString = segmentFormulaString.ToString(),
                ShowSegmentFormula = true,
                TableFormulaOptions = tableFormulaOptions,
            };

            var confirm = new Confirmation() { Content = viewModel };
            _selectSegmentFormulaRequest.Raise(confirm);
            if (confirm.Confirmed)
            {
                // Reads the choice back from the dialog content; if nothing is selected, the
                // reference is left unchanged.
                var selectedOption = ((TableFormulaSelectionViewModel)confirm.Content).TableFormulaOptions
                    .FirstOrDefault(o => o.Selected);
                if (selectedOption != null)
                {
                    UpdateSourceSegmentReference(selectedOption.Formula);
                }
            }
        }

        /// <summary>
        /// Produces the same formula text as the loop in ChangeSegmentFormula.
        /// </summary>
        private string BuildFormula(IEnumerable<SourceSegmentReference> available)
        {
            StringBuilder segmentFormulaString = new StringBuilder();
            foreach (var f in available)
            {
                var availableSegment = SegmentModel.Owner.GetSegment(f.SegmentGuid);
                if (availableSegment != null)
                {
                    if (segmentFormulaString.Length == 0)
                    {
                        if (f.Operation != SegmentOperation.Add)
                        {
                            segmentFormulaString.Append(f.Operation.Symbol).Append(' ');
                        }
                    }
                    else
                        segmentFormulaString.Append(' ').Append(f.Operation.Symbol).Append(' ');
                    segmentFormulaString.Append('"').Append(availableSegment.Name).Append('"');
                }
            }
            return segmentFormulaString.ToString();
        }
        #endregion

        public string SelectedSegmentFormula
        {
            get { return _selectedSegmentFormula; }
            private set { SetProperty(ref _selectedSegmentFormula, value); }
        }

        public string SelectedSegmentFormulaExpanded => "Calculated Segment";

        protected virtual void SelectedSegmentFormulaUpdated(string newFormula)
        {
            SelectedSegmentFormula = newFormula;
        }

        protected int _selectedRow = -1;
        public virtual void NotifyCurrentCellChanged(int rowIndex, int columnIndex)
        {
        }

        /// <summary>
        /// Row-header positions (negative column) are dropped from the selection; the first one
        /// seen sets _selectedRow, and it stays -1 when there is none.
        /// </summary>
        public virtual void NotifySelectionChanged(IEnumerable<CellPosition> selection)
        {
            _selectedRow = -1;
            // ToList forces the filter to run now, so _selectedRow is final when this method
            // returns.
            _selection = selection.Where(RowPositionFilter).ToList();
        }

        private bool RowPositionFilter(CellPosition cellPos)
        {
            if (cellPos.Column < 0)
            {
                if (_selectedRow < 0)
                {
                    _selectedRow = cellPos.Row;
                }
                return false;
            }
            return true;
        }


        /// <summary>
        /// Clears the cell's value and makes it read-only.
        /// </summary>
        protected void Disabled(ref CellData cell)
        {
            cell.ClearValue();
            cell.IsReadOnly = true;
        }

        /// <summary>
        /// Determines whether the open graph request can be raised.
        /// </summary>
        /// <param name="graphType">Type of the graph.</param>
        protected virtual bool CanOpenGraph(string graphType)
        {
            return false;
        }

        /// <summary>
        /// Called when the command is triggered to raise the open graph request.
        /// </summary>
        /// <param name="graphType">Type of the graph.</param>
        protected void OpenGraph(string graphType)
        {
            openGraphRequest.Raise(new GraphNotification(_segment, _segment.GetReference(TableId), graphType));
        }

        /// <summary>
        /// Walks the data cells in a wrap-around from the current cell, down columns when
        /// preferDown is set and across rows otherwise, and returns the next cell that has a value.
        /// From a read-only start any cell with a value qualifies; otherwise only writable cells
        /// do.
        /// </summary>
        public virtual bool GetNextWritable(ref CellPosition cellPos, bool preferDown)
        {
            var cellData = new CellData();
            // Positions include a header row and column, so they are shifted down by one here and
            // back up by one on return; header positions map to cell 0.
            var curRow = cellPos.Row >= 1 ? cellPos.Row - 1 : 0;
            var curCol = cellPos.Column >= 1 ? cellPos.Column - 1 : 0;
            // The search is confined to RowCount-1 by ColumnCount-1 cells. For example, 10 rows
            // and 5 columns give 9 by 4, so at most 36 steps.
            var actualRows = RowCount - 1;
            var actualColumns = ColumnCount - 1;

            GetNonHeaderCell(curRow, curCol, ref cellData);
            var readOnly = cellData.IsReadOnly;
            // Caps the walk at one full lap, so it returns false rather than looping forever when
            // no cell qualifies; it is zero when either count is 1 or less.
            var loopCount = actualRows * actualColumns;

            for (var i = loopCount; i > 0; i--)
            {
                if (preferDown)
                {
                    ++curRow;
                    if (curRow >= actualRows)
                    {
                        curRow = 0;
                        ++curCol;
                        if (curCol >= actualColumns)
                        {
                            curCol = 0;
                        }
                    }
                }
                else
                {
                    ++curCol;
                    if (curCol >= actualColumns)
                    {
                        curCol = 0;
                        ++curRow;
                        if (curRow >= actualRows)
                        {
                            curRow = 0;
                        }
                    }
                }

                GetNonHeaderCell(curRow, curCol, ref cellData);
                if (cellData.ValueType != CellValueType.None
                    && (!cellData.IsReadOnly || readOnly))
                {
                    cellPos.Row = curRow + 1;
                    cellPos.Column = curCol + 1;
                    return true;
                }
            }
            return false;
        }


        public ICommand EditCellNoteCommand => _editCellNoteCommand;
        public ICommand DeleteCellNoteCommand => _deleteCellNoteCommand;

        public IInteractionRequest OpenCellNoteRequest => _editCellNoteRequest;

        public virtual bool CanEditCellNote(int row, int col)
        {
            return false;
        }
        public virtual bool CanDeleteCellNote(int row, int col)
        {
            return false;
        }
        /// <summary>
        /// Only the first selected cell decides; an empty or null selection disables the command.
        /// </summary>
        protected bool CanEditCellNote(List<CellPosition> cells)
        {
            if (cells == null || !cells.Any())
                return false;
            var cell = cells[0];
            return CanEditCellNote(cell.Row, cell.Column);
        }
        protected bool CanDeleteCellNote(List<CellPosition> cells)
        {
            if (cells == null || !cells.Any())
                return false;
            var cell = cells[0];
            return CanDeleteCellNote(cell.Row, cell.Column);
        }

        protected string ComputeCellNoteDialogTitle(CatalogItemReference catalogItemRef, int row, int col)
        {
            return "Edit Cell Note";
        }

        protected ISegmentModel SegmentModel => _segment;

        /// <summary>
        /// Acts on the first cell only. Saving an empty note deletes it, and any other text inserts
        /// or replaces it.
        /// </summary>
        protected async void EditCellNote(List<CellPosition> cells)
        {
            // Only null is checked here; an empty list would throw on cells[0], and the command's
            // can-execute blocks that case.
            if (cells == null)
                return;

            var firstCell = cells[0];
            var catalogRef = GetCatalogRef();
            var note = GetCellNote(firstCell.Row, firstCell.Column);

            var dialogTitle = ComputeCellNoteDialogTitle(catalogRef, firstCell.Row, firstCell.Column);

            var confirmation = new Confirmation() { Title = dialogTitle, };
            var addCellNoteViewModel = new CellNoteViewModel { Note = note };
            confirmation.Content = addCellNoteViewModel;
            _editCellNoteRequest.Raise(confirmation);
            if (confirmation.Confirmed)
            {
                if (string.IsNullOrEmpty(addCellNoteViewModel.Note))
                {
                    DeleteCellNote(firstCell.Row, firstCell.Column);
                }
                else
                {
                    InsertOrUpdateCellNote(firstCell.Row, firstCell.Column, addCellNoteViewModel.Note);
                }
            }
        }

        protected void DeleteCellNote(List<CellPosition> cells)
        {
            if (cells == null)
                return;

            var firstCell = cells[0];
            var row = firstCell.Row;
            var col = firstCell.Column;
            DeleteCellNote(row, col);
        }

        public virtual bool HasCellNote(int row, int col)
        {
            return false;
        }

        public virtual string GetCellNote(int row, int col)
        {
            return string.Empty;
        }
        public virtual void InsertOrUpdateCellNote(int row, int col, string note)
        {
        }
        public virtual void DeleteCellNote(int row, int col)
        {
        }

        protected virtual string FormatDate(DateTime dateTime)
        {
            var displaySettings = DisplaySettings;
            // Without display settings, dates use the culture's short date pattern "d".
            var formatString = displaySettings == null ? "d" : displaySettings.DateFormatString;
            return dateTime.ToString(formatString, System.Globalization.CultureInfo.CurrentCulture);
        }

        protected void PrintCellNotes(StringBuilder output, ICellNoteContainer notes, Func<CellIndexes, string> headerFormatFunc)
        {
            if (notes == null)
                return;

            // Notes are listed in row then column order, one per line as "header: note".
            foreach (var kvp in notes.GetCellNotes().OrderBy(c => c.Key, CellIndexes.RowColumnOrder))
            {
                output.AppendFormat("{0}: {1}\n", headerFormatFunc.Invoke(kvp.Key), kvp.Value);
            }
        }

        /// <summary>
        /// Reading this property looks up the dependents again and caches them for GetDependents,
        /// so GetDependents returns null until HasDependents has been read.
        /// </summary>
        public bool HasDependents
        {
            get
            {
                CatalogItemReference catalogRef = GetCatalogRef();
                _dependents = _segment.GetDependents(catalogRef.RPID);
                return _dependents.HasDependencies;
            }
        }
        public DependencyCollection GetDependents()
        {
            return _dependents;
        }

        public bool IsUdo
        {
            get
            {
                // Treats a null catalog reference as not user defined.
                return GetCatalogRef()?.IsUserDefined == true;
            }
        }

        public abstract CatalogItemReference GetCatalogRef();
    }
}
