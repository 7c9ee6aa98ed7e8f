/*
 * Holds one tail-factor row for binding: an age, an original factor, an override and an exclusion
 * flag. Value gives the override when one is set and the original otherwise. Assigning Value
 * writes the override and raises change notices for both Override and Value, so bound views
 * refresh. Subclasses can report IsReadOnly, which makes setting Override, Value or IsExcluded
 * throw.
 */
using System;
using System.Linq.Expressions;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// Plain carrier of a row's inputs, where a missing original or override is null rather than
    /// the NaN marker that TailFactorRow uses.
    /// </summary>
    public struct TailFactorSource
    {
        public double? Original { get; set; }
        public double? Override { get; set; }
        public bool IsExcluded { get; set; }
        public double Age { get; set; }
    }

    public abstract class TailFactorRow : BindableBase
    {
        protected TailFactorRow(double age, double original, double overrideValue, bool excluded)
        {
            _age = age;
            this.Original = original;
            _override = overrideValue;
            _isExcluded = excluded;
        }

        private bool _isExcluded;
        private readonly double _age;

        public double Value
        {
            get
            {
                // NaN means no override. For example, original 1.05 with override NaN gives Value
                // 1.05, and override 1.10 gives 1.10.
                if (!double.IsNaN(_override))
                {
                    return _override;
                }

                return this.Original;
            }
            set
            {
                // Goes through Override, so a read-only row throws here too.
                Override = value;
            }
        }

        public double Original { get; private set; }

        private double _override = double.NaN;
        public virtual double Override
        {
            get
            {
                return _override;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw new NotSupportedException();
                }
                _override = value;
                OnPropertyChanged(() => Override);
                OnPropertyChanged(() => Value);
            }
        }

        public virtual bool IsExcluded
        {
            get { return _isExcluded; }
            set
            {
                if (IsReadOnly)
                {
                    throw new NotSupportedException();
                }
                _isExcluded = value; 
                OnPropertyChanged(() => IsExcluded);
            }
        }

        public double Interpolated { get; set; }
        public double InterpolatedCumulative { get; set; }

        public double Age { get { return _age; } }

        public virtual bool IsReadOnly { get { return false; } }
    }
}
