/*
 * Edits the next value of one printing level, chosen from a list of five levels, and previews how
 * that value will print. The constructor stores the requested level, builds the five level view
 * models (padding the given list or creating defaults) and selects the matching one. It then sets
 * the starting value. The text in NextValueAsString is validated and converted by
 * NumberStyleHelper using the selected level's NumberStyle. Valid text updates NextValue; invalid
 * text adds an entry to _errors. Choosing another level reformats NextValue in that level's style.
 * Name, NumberStyle, Preview and NextValueAsString all dereference _selectedPrintLevel, so it must
 * be set before any of them is used.
 */
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    public class PrintingSetPrintLevelValueChangeViewModel : BindableBase, IDataErrorInfo
    {
        #region private fields
        private List<PrintingLevelViewModel> _printLevels;

        private int _printLevel;
        private int _nextValue;
        private string _nextValueAsString;
        private PrintingLevelViewModel _selectedPrintLevel;
        #endregion

        #region getters and properties

        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();


        #endregion

        public PrintingSetPrintLevelValueChangeViewModel(Int32 printLevel = 1, Int32 nextValue = 1, List<PrintingLevel> printingLevels = null)
        {
            this._printLevel = printLevel;

            // Must run before SetNextValue, because formatting the value needs a selected level.
            InitializePrintLevels(printingLevels);

            SetNextValue(nextValue);
        }

        #region getters and public properties
        public List<PrintingLevelViewModel> PrintLevels
        {
            get { return _printLevels; }
        }

        public Int32 NextValue
        {
            get { return this._nextValue; }
            set
            {
                // There is no equality guard, so every assignment raises both notifications. The
                // text field itself is not rewritten here.
                this._nextValue = value;
                OnPropertyChanged(() => this.NextValue);
                OnPropertyChanged(() => this.NextValueAsString);
            }
        }

        public string NextValueAsString
        {
            get { return this._nextValueAsString; }
            set
            {
                if (this._nextValueAsString == value)
                    return;

                this._nextValueAsString = value;
                // Validation depends on the selected level's NumberStyle, so the same text can be
                // valid for one level and invalid for another.
                if (!NumberStyleHelper.IsValidExpression(this._nextValueAsString, this._selectedPrintLevel.PrintingLevel.NumberStyle))
                {
                    if (!_errors.ContainsKey("NextValueAsString"))
                    {
                        _errors.Add("NextValueAsString", GetErrorMessage());
                    }
                }
                else
                {
                    Int32 result = NumberStyleHelper.ComputeValuePerNumberStyle(this._nextValueAsString, this._selectedPrintLevel.PrintingLevel.NumberStyle);
                    // A result of -1 is treated as a failure even when the expression passed
                    // validation.
                    if (result == -1)
                    {
                        if (!_errors.ContainsKey("NextValueAsString"))
                        {
                            _errors.Add("NextValueAsString", GetErrorMessage());
                        }
                    }
                    else
                    {
                        if (_errors.ContainsKey("NextValueAsString"))
                        {
                            _errors.Remove("NextValueAsString");
                        }
                        // NextValue changes only on success. After invalid text it keeps its last
                        // valid value, which is what Preview shows.
                        this.NextValue = result;
                    }
                }

                base.OnPropertyChanged(() => this.NextValueAsString);
                // Preview depends on NextValue, so it is re-raised after every edit.
                base.OnPropertyChanged(() => this.Preview);
                base.OnPropertyChanged(() => this.IsOk);
            }
        }

        public Int32 PrintLevel
        {
            get { return this._printLevel; }
            set
            {
                if (this._printLevel == value) return;

                this._printLevel = value;
                OnPropertyChanged(() => this.PrintLevel);
            }
        }

        public bool IsOk
        {
            get { return this._errors.Count == 0; }
        }

        public PrintingLevelViewModel SelectedPrintLevel
        {
            get
            {
                return this._selectedPrintLevel;
            }
            set
            {
                if (this._selectedPrintLevel == value) return;

                this._selectedPrintLevel = value;
                // Keeps PrintLevel in step with the chosen level's number.
                PrintLevel = this._selectedPrintLevel.Level;
                // Reformats the current NextValue in the new level's style, which also revalidates
                // it against that style.
                UpdateNextValueAsString();
                // An empty property name tells WPF bindings that all properties have changed,
                // because Name, NumberStyle and Preview all depend on the selection.
                OnPropertyChanged(string.Empty);
            }
        }

        public string Preview
        {
            get
            {
                // The level name is placed before the formatted value only when the name has
                // visible characters; otherwise just the value is shown.
                if (!string.IsNullOrWhiteSpace(this._selectedPrintLevel.Name))
                {
                    return _selectedPrintLevel.Name + " " + NumberStyleHelper.FormatValue(NextValue, _selectedPrintLevel.PrintingLevel.NumberStyle);
                }
                return NumberStyleHelper.FormatValue(NextValue, _selectedPrintLevel.PrintingLevel.NumberStyle);
            }
        }

        public string Name
        {
            get { return _selectedPrintLevel.Name; }
        }

        public string NumberStyle
        {
            get { return this._selectedPrintLevel.PrintingLevel.NumberStyleAsString; }
        }

        #endregion

        #region private methods

        private void InitializePrintLevels(List<PrintingLevel> printingLevelList = null)
        {
            if (printingLevelList == null)
            {
                printingLevelList = new List<PrintingLevel>();
                // Without a list, five default levels numbered 1 to 5 are created.
                for (int i = 1; i < 6; i++)
                {
                    printingLevelList.Add(new PrintingLevel(i, "Enter name", Model.Printing.NumberStyle.Integer, 1));
                }
            }

            // Pads the list up to five levels, numbering each from its position. For example, a
            // list of 2 gets levels 3, 4 and 5. A list of five or more gets nothing added. Padding
            // adds to the list passed in, not to a copy.
            for (int i = printingLevelList.Count + 1; i < 6; i++)
            {
                printingLevelList.Add(new PrintingLevel(i, "Enter name", Model.Printing.NumberStyle.Integer, 1));
            }

            this._printLevels = new List<PrintingLevelViewModel>();
            foreach (PrintingLevel printingLevel in printingLevelList)
            {
                this._printLevels.Add(new PrintingLevelViewModel(printingLevel));
            }
            var index = PrintLevel - 1;
            // Maps PrintLevel to a list index. For example, level 3 gives index 2, while 0 or 7
            // fall back to the first level.
            if (index < 0 || index >= this._printLevels.Count) index = 0;
            // This runs while NextValue is still 0, so the selection formats 0 first. SetNextValue
            // then replaces that text, and a valid result clears any error the first pass
            // recorded.
            SelectedPrintLevel = this._printLevels[index];
        }

        private void SetNextValue(Int32 nextValue)
        {
            // Writes the field directly and lets the text setter validate and notify.
            _nextValue = nextValue;
            UpdateNextValueAsString();
        }

        private void UpdateNextValueAsString()
        {
            NextValueAsString = NumberStyleHelper.FormatValue(NextValue, _selectedPrintLevel.PrintingLevel.NumberStyle);
        }

        private string GetErrorMessage()
        {
            // The message matches the selected level's number style: capital letters, lower-case
            // letters, or numbers for every other style.
            if (_selectedPrintLevel.PrintingLevel.NumberStyle == Model.Printing.NumberStyle.CapitalLetter)
            {
                return "Please enter a letter between A and ZZZZZZZZZZZ";
            }
            if (_selectedPrintLevel.PrintingLevel.NumberStyle == Model.Printing.NumberStyle.Lowerletter)
            {
                return "Please enter a letter between a and zzzzzzzzzzz";
            }
            return "Please enter a value between 1 and 270";
        }
        #endregion

        public string Error
        {
            get { return string.Empty; }
        }

        public string this[string propertyName]
        {
            get
            {
                string result = null;
                // Returns null when the property has no error, which binding treats as valid.
                if (_errors.ContainsKey(propertyName))
                {
                    result = _errors[propertyName];
                }
                return result;
            }
        }


    }
}
