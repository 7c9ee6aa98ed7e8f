/*
 * Validates the extrapolation period count that the user types. The value is kept as text, so
 * invalid input can stay on screen while IDataErrorInfo reports an error for that field. IsValid
 * reuses the same indexer check, and a change notification is raised for it on every edit so bound
 * controls can re-enable.
 */
using Prism.Mvvm;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.ViewModel.Compilation
{
    public class CompilationOptionsVM : BindableBase, IDataErrorInfo
    {
        private string numExtrapolationPeriods;
        public CompilationOptionsVM(CompilationCollection compilations)
        {
            NumExtrapolationPeriods = compilations.NumExtrapolationPeriods.ToString();
        }
        public string NumExtrapolationPeriods 
        {
            get { return numExtrapolationPeriods; }
            set {
                if (value != numExtrapolationPeriods)
                {
                    numExtrapolationPeriods = value;
                    OnPropertyChanged(nameof(NumExtrapolationPeriods));
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(NumExtrapolationPeriods))
                {
                    // Accepts only whole numbers from 0 to 255: "12" passes, while "-1", "300",
                    // "2.5" and "" all return the message.
                    if (!int.TryParse(NumExtrapolationPeriods, out int value) || value < 0 || value > 255)
                    {
                        return "The value should be an integer between 0 and 255";
                    }
                }
                return string.Empty;
            }
        }

        public bool IsValid
        {
            get
            {
                return string.IsNullOrEmpty(this[nameof(NumExtrapolationPeriods)]);
            }
        }

        /// <summary>
        /// Only per-field errors are reported; the object-level error is always empty.
        /// </summary>
        public string Error => string.Empty;

    }
}
