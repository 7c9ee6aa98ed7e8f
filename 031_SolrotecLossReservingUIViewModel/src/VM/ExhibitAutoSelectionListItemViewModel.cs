/*
 * Holds one table definition's auto-selection defaults for a list row: a selected reference, an
 * interpolated reference, three numeric limits where NaN means unset, and two clear flags. The
 * typed wrappers are rebuilt from the raw references on each read, and their change notices are
 * raised from the raw setters. Empty is true only when nothing is set, and Clear returns the row
 * to that state. ClearManual folds the two flags into one FactorType value.
 */
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.VM {
    public class ExhibitAutoSelectionListItemViewModel : BindableBase, IClearable {
        int _id;
        TableDefinition _exhibit;

        public int DisplayId {
            // Keeps the remainder of the id after division by 1000. For example, 12034 gives 34.
            // C# % keeps the sign, so a negative id gives a negative DisplayId.
            get => _id % 1000;
        }

        public string Name {
            get => _exhibit.Name;
        }

        public string ShortName {
            // A null or empty ShortName falls back to Name.
            get => string.IsNullOrEmpty(_exhibit.ShortName) ? _exhibit.Name : _exhibit.ShortName;
        }

        public ExhibitType ExhibitType {
            get => _exhibit.ExhibitType;
        }

        ExhibitReference _selectedRef;
        public ExhibitReference Selected {
            get => _selectedRef;
            set {
                // SetProperty returns true only when the value actually changed. SelectedTyped has
                // no setter, so its notice must be raised here or bindings to it go stale.
                if (this.SetProperty(ref _selectedRef, value))
                    OnPropertyChanged(nameof(SelectedTyped));
            }
        }
        public TypedExhibitReference SelectedTyped {
            // Each read builds a new wrapper tagged with this row's ExhibitType. It returns null
            // when no reference is set.
            get => _selectedRef != null ? new TypedExhibitReference(this._selectedRef, ExhibitType) : null;
        }

        ExhibitReference _interpolatedRef;
        public ExhibitReference Interpolated {
            get => _interpolatedRef;
            set {
                if (this.SetProperty(ref _interpolatedRef, value))
                    OnPropertyChanged(nameof(InterpolatedTyped));
            }
        }
        public TypedExhibitReference InterpolatedTyped {
            get => _interpolatedRef != null ? new TypedExhibitReference(this._interpolatedRef, ExhibitType) : null;
        }

        /// <summary>
        /// NaN means no value. Empty tests for NaN, and the overview's edit dialog turns NaN into a
        /// disabled limit.
        /// </summary>
        double _value = double.NaN;
        public double Value {
            get => _value;
            set => this.SetProperty(ref _value, value);
        }
        double _floor = double.NaN;
        public double Floor {
            get => _floor;
            set => this.SetProperty(ref _floor, value);
        }
        double _ceiling = double.NaN;
        public double Ceiling {
            get => _ceiling;
            set => this.SetProperty(ref _ceiling, value);
        }

        bool _clearSelected;
        public bool ClearSelected {
            get => _clearSelected;
            // Only code in this assembly, such as the overview's edit dialog handler, can set the
            // flag.
            internal set => SetProperty(ref _clearSelected, value);
        }

        bool _clearInterpolated;
        public bool ClearInterpolated {
            get => _clearInterpolated;
            internal set => SetProperty(ref _clearInterpolated, value);
        }

        public bool Empty {
            // True only when both references are null, both flags are false and all three limits
            // are NaN. Any one setting makes the row non-empty, so it gets saved and sorted first.
            get => null == _selectedRef && null == _interpolatedRef && !_clearInterpolated && !_clearSelected
                && double.IsNaN(_value) && double.IsNaN(_floor) && double.IsNaN(_ceiling);
        }

        public FactorType ClearManual {
            // Both flags true gives ZscFactors | InterpolatedFactors, only ClearSelected gives
            // ZscFactors, and neither gives None.
            get => (_clearSelected ? FactorType.ZscFactors : FactorType.None)
                | (_clearInterpolated ? FactorType.InterpolatedFactors : FactorType.None);
        }

        public ExhibitAutoSelectionListItemViewModel(int id, TableDefinition td,
            ExhibitReference selected, ExhibitReference interpolated) {
            // Fields are assigned directly, so no change notices are raised during construction.
            // Limits start as NaN and flags start as false.
            _id = id;
            _exhibit = td;
            _selectedRef = selected;
            _interpolatedRef = interpolated;
        }

        /// <summary>
        /// Each step goes through a setter so bound views get a notice for every field that
        /// changes. Afterwards Empty is true.
        /// </summary>
        public void Clear() {
            Selected = null;
            ClearSelected = false;
            Interpolated = null;
            ClearInterpolated = false;
            Value = double.NaN;
            Floor = double.NaN;
            Ceiling = double.NaN;
        }
    }
}
