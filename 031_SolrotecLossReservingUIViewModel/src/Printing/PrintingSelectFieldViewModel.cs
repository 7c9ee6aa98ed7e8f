/*
 * Holds a list of field names and the field the user picks from it. It reports through IsOk
 * whether a pick has been made. Picking a different field raises change notifications for both
 * SelectedField and IsOk.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    using System.Collections.Generic;
    using Prism.Mvvm;

    public class PrintingSelectFieldViewModel : BindableBase
    {
        private List<string> _fieldsList;

        private string _selectedField;

        public PrintingSelectFieldViewModel(List<string> fieldsList)
        {
            _fieldsList = fieldsList;
            // Starts empty, so IsOk is false until a field is selected.
            _selectedField = string.Empty;
        }

        public List<string> FieldsList => _fieldsList;

        public string SelectedField
        {
            get => _selectedField;

            set
            {
                if (_selectedField == value)
                {
                    return;
                }

                _selectedField = value;
                OnPropertyChanged(() => SelectedField);
                OnPropertyChanged(() => IsOk);
            }
        }

        public bool IsOk => SelectedField != string.Empty;

        /// <summary>
        /// Replaces the list without raising PropertyChanged, so bindings to FieldsList are not
        /// told of the new list.
        /// </summary>
        public void SetFieldsList(List<string> fieldsList)
        {
            _fieldsList = fieldsList;
        }
    }
}
