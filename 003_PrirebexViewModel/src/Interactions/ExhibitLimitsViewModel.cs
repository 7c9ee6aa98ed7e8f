/*
 * Holds a fill value with optional floor and ceiling limits and validates them through both
 * IDataErrorInfo and INotifyDataErrorInfo. Each setter stores through SetProperty and, only on a
 * real change, raises ErrorsChanged along Value, Ceiling, Floor up to the affected property. This
 * keeps every property that is checked against the changed one refreshed. Error lists are computed
 * on demand from the current fields, with NaN meaning nothing entered, and HasErrors and Error
 * summarize all three.
 */
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Prirebex.ViewModel.Interactions
{
    /// <summary>
    /// Model for interaction with exhibit dropping cell limits.
    /// </summary>
    public class ExhibitLimitsViewModel : BindableBase, IDataErrorInfo, INotifyDataErrorInfo
    {
        private bool _hasCeiling;
        private bool _hasFloor;
        private bool _fillBlanks;
        /// <summary>
        /// All three numbers start at 1, so they are equal and pass every range check until edited.
        /// </summary>
        private double _value = 1;
        private double _floor = 1;
        private double _ceiling = 1;

        private string _error;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void FireErrorsChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Value is checked against Ceiling and Floor, and Ceiling against Floor, so a change to
        /// one entry must refresh it and every entry listed before it.
        /// </summary>
        private static string[] DependencyOrder = new string[]
        {
            "Value",
            "Ceiling",
            "Floor"
        };

        /// <summary>
        /// Fires for each name up to and including the given one; "Ceiling" fires Value then
        /// Ceiling, and a name not in the list fires all three.
        /// </summary>
        private void UpdateErrorStatus([System.Runtime.CompilerServices.CallerMemberName]string name = null)
        {
            foreach (var dependency in DependencyOrder)
            {
                FireErrorsChanged(dependency);

                if (dependency == name)
                    break;
            }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            if (propertyName == "Value")
                return GetValueErrors();
            if (propertyName == "Ceiling")
                return GetCeilingErrors();
            if (propertyName == "Floor")
                return GetFloorErrors();
            return Enumerable.Empty<string>();
        }

        private IEnumerable<string> GetValueErrors()
        {
            // Value is only required and range-checked while FillBlanks is on.
            if (!FillBlanks)
                yield break;
            if (double.IsNaN(_value))
                yield return "Must have value";
            else
            {
                // A limit is applied only when it is enabled and entered; equal values pass, so
                // Value 1 with Floor 1 gives no error.
                if (HasFloor && !double.IsNaN(_floor) && _value < _floor)
                    yield return "Must be greater than MIN";
                if (HasCeiling && !double.IsNaN(_ceiling) && _value > _ceiling)
                    yield return "Must be less than MAX";
            }
        }

        private IEnumerable<string> GetCeilingErrors()
        {
            if (!HasCeiling)
                yield break;
            if (double.IsNaN(_ceiling))
                yield return "Must have value";
            else if (HasFloor && !double.IsNaN(_floor) && _ceiling < _floor)
                yield return "Must be greater than MIN";
        }
        private IEnumerable<string> GetFloorErrors()
        {
            // Floor has no range rule of its own; it is only required while HasFloor is set.
            if (HasFloor && double.IsNaN(_floor))
                yield return "Must have value";
        }

        public string this[string columnName]
        {
            get
            {
                // Any non-blank column name yields an empty string, so per-property messages come
                // only from GetErrors; a null or blank name returns the summary.
                if (!string.IsNullOrWhiteSpace(columnName))
                    return string.Empty;
                return Error;
            }
        }

        public bool HasCeiling
        {
            get { return _hasCeiling; }
            set
            {
                // Toggling the ceiling changes both Ceiling's own errors and Value's upper bound,
                // hence the refresh up to Ceiling.
                if (SetProperty(ref _hasCeiling, value))
                    UpdateErrorStatus(nameof(Ceiling));
            }
        }

        public bool HasFloor
        {
            get { return _hasFloor; }
            set
            {
                // The floor feeds the checks of all three properties, so all three are refreshed.
                if (SetProperty(ref _hasFloor, value))
                    UpdateErrorStatus(nameof(Floor));
            }
        }

        public bool FillBlanks
        {
            get { return _fillBlanks; }
            set
            {
                // FillBlanks only gates Value's errors, so only Value is refreshed.
                if (SetProperty(ref _fillBlanks, value))
                    UpdateErrorStatus(nameof(Value));
            }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                // CallerMemberName supplies "Value" here; Floor and Ceiling below pass their own
                // names the same way.
                if (SetProperty(ref _value, value))
                    UpdateErrorStatus();
            }
        }

        public double Floor
        {
            get { return _floor; }
            set
            {
                if (SetProperty(ref _floor, value))
                    UpdateErrorStatus();
            }
        }

        public double Ceiling
        {
            get { return _ceiling; }
            set
            {
                if (SetProperty(ref _ceiling, value))
                    UpdateErrorStatus();
            }
        }

        public string Error
        {
            get
            {
                if (!HasErrors)
                    return string.Empty;
                return "Data entry errors";
            }
        }

        public bool HasErrors
        {
            // Rebuilds all three error lists on each read, stopping at the first that has any
            // entry.
            get { return GetCeilingErrors().Any() || GetFloorErrors().Any() || GetValueErrors().Any(); }
        }
    }
}
