/*
 * Presents an adjustment model as a grid with an extra "Factors" row above the rows supplied by
 * InputViewModel, plus two pick lists, diagonals and cutoffs, built from the model's development
 * axis. Grid rows below the factors row are shifted by one before being passed to the base class,
 * so base rows keep their own numbering. Both lists are rebuilt lazily when the segment's shape
 * changes; the diagonal list is also rebuilt when the date format changes. Building a list
 * re-selects the item matching the model, choosing an item writes its index back to the model, and
 * model updates re-select the matching items.
 */
using System;
namespace Prirebex.ViewModel
{
    using System.Collections.Generic;
    using System.Linq;
    using Prirebex.Model;
    using Prirebex.Model.Interface;
    using Prirebex.Model.ReservePro;

    public class AdjustmentViewModel : InputViewModel
    {
        private Named<int> _selectedDiagonal;
        /// <summary>
        /// Lazy defers building the list until DiagonalList is first read; swapping in a new Lazy
        /// raises the change notification and drops stale labels.
        /// </summary>
        private Lazy<IReadOnlyList<Named<int>>> _diagonalList;
        private Named<int> _selectedCutoff;
        private Lazy<IReadOnlyList<Named<int>>> _cutoffList;

        private readonly IAdjustmentModel _target;

        public AdjustmentViewModel(IAdjustmentModel target)
            : base(target)
        {
            _target = target;
            var segment = _target.Segment;
            if (segment != null)
            {
                var shapeChanged = segment.ShapeChanged;
                if (shapeChanged != null)
                {
                    // Without a segment or its ShapeChanged stream, the lists are built only once,
                    // in this constructor.
                    shapeChanged.Subscribe(OnShapeChanged);
                }
            }

            InitializeLists();
            // Keeps both selections in step with model changes made elsewhere; the subscription is
            // held by CompositeDisposable.
            CompositeDisposable.Add(_target.Updated.Subscribe(tu =>
                                                              {
                                                                  UpdateSelectedItems();
                                                              }));
        }

        private void OnShapeChanged(RpShape shape)
        {
            InitializeLists();
        }

        public override int RowCount
        {
            get
            {
                // The extra factors row is always added above the base rows.
                return base.RowCount + 1;
            }
        }

        protected override void GetRowHeaderCell(int row, ref CellData cell)
        {
            if (row == 0)
            {
                cell.SetValue("Factors");
                cell.IsHeader = true;
                cell.IsReadOnly = true;
            }
            else
            {
                // Base rows are numbered from zero, so grid row 3 here is base row 2.
                base.GetRowHeaderCell(row - 1, ref cell);
            }
        }

        private void UpdateSelectedItems()
        {
            // FirstOrDefault gives null when no item matches, clearing the selection; reading
            // DiagonalList here may first run the Lazy, which sets the selection itself.
            SetProperty(ref _selectedDiagonal, DiagonalList.FirstOrDefault(i => i.Value == _target.Base), "SelectedDiagonal");
            SetProperty(ref _selectedCutoff, CutoffList.FirstOrDefault(i => i.Value == _target.CutOff), "SelectedCutoff");
        }

        protected override void GetNonHeaderCell(int row, int column, ref CellData cell)
        {
            if (row == 0)
            {
                cell.SetValue(_target.Factors.GetValue(column), _target.NumberFormat);
                cell.IsReadOnly = _target.Factors.GetCellState(column) != CellState.Editable;
                cell.Comment = _target.GetCellNote(row, column);
            }
            else
            {
                base.GetNonHeaderCell(row - 1, column, ref cell);
                // Base rows never show a cell note.
                cell.Comment = string.Empty;
            }
        }

        public override void UpdateValue(int row, int column, double val)
        {
            // Grid indices include the header row and column, so the factors row is row 1 and
            // grid column c holds factor c - 1.
            if (row == 1 && column > 0 && column <= this.ColumnCount)
            {
                _target.Factors.SetValue(column - 1, val);
            }
        }

        public IReadOnlyList<Named<int>> DiagonalList => _diagonalList.Value;

        public IReadOnlyList<Named<int>> CutoffList => _cutoffList.Value;

        public Named<int> SelectedDiagonal
        {
            get
            {
                return _selectedDiagonal;
            }

            set
            {
                // The model is written only when the selection actually changes and is not null;
                // setting null clears the view selection but leaves Base as it was.
                if (SetProperty(ref _selectedDiagonal, value) && value != null)
                {
                    _target.Base = value.Value;
                }
            }
        }

        public Named<int> SelectedCutoff
        {
            get
            {
                return _selectedCutoff;
            }

            set
            {
                if (SetProperty(ref _selectedCutoff, value) && value != null)
                {
                    _target.CutOff = value.Value;
                }
            }
        }

        private void InitializeLists()
        {
            SetProperty(ref _diagonalList, new Lazy<IReadOnlyList<Named<int>>>(this.InitializeDiagonals), nameof(DiagonalList));
            SetProperty(ref _cutoffList, new Lazy<IReadOnlyList<Named<int>>>(this.InitializeCutoffs), nameof(CutoffList));
        }

        protected override void OnDisplaySettingsChanged(string propertyName)
        {
            base.OnDisplaySettingsChanged(propertyName);
            // Only diagonal labels are dates formatted with DateFormatString; cutoff labels come
            // from GetLabel and do not depend on it.
            if (propertyName == nameof(DisplaySettings.DateFormatString))
            {
                SetProperty(ref _diagonalList, new Lazy<IReadOnlyList<Named<int>>>(this.InitializeDiagonals), nameof(DiagonalList));
            }
        }

        private IReadOnlyList<Named<int>> InitializeDiagonals()
        {
            var result = GetDiagonals().ToList().AsReadOnly();
            // The selection is reset here because the Lazy runs on first read and any earlier
            // selection pointed into the discarded list.
            SetProperty(ref _selectedDiagonal, result.FirstOrDefault(i => i.Value == _target.Base), nameof(SelectedDiagonal));
            return result;
        }

        private IEnumerable<Named<int>> GetDiagonals()
        {
            var startDate = _target.ExposureAxis.GetStartDate(0);
            var dev = _target.DevelopmentAxis;

            // Walks from the last development index down, so the newest comes first: Count 3
            // yields values 2, 1, 0, each labelled with the absolute date of that step counted
            // from the first exposure period's start.
            for (int i = dev.Count - 1; i >= 0; i--)
            {
                yield return new Named<int>(i, dev.GetAbsoluteDate(startDate, i).ToString(DisplaySettings.DateFormatString, System.Globalization.CultureInfo.CurrentCulture));
            }
        }

        private IReadOnlyList<Named<int>> InitializeCutoffs()
        {
            var result = GetDevelopments().ToList().AsReadOnly();
            SetProperty(ref _selectedCutoff, result.FirstOrDefault(i => i.Value == _target.CutOff), nameof(SelectedCutoff));
            return result;
        }

        private IEnumerable<Named<int>> GetDevelopments()
        {
            var dev = _target.DevelopmentAxis;

            for (int i = dev.Count - 1; i >= 0; i--)
            {
                // Same descending order as the diagonals, but labelled with the axis's own labels
                // instead of dates.
                yield return new Named<int>(i, dev.GetLabel(i));
            }
        }
    }
}
