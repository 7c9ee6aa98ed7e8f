/*
 * Wraps a copy of a PrintingLevel for editing in a dialog. Each setter writes straight into the
 * copy and raises a change notification. A number style text that the copy rejects is recorded in
 * _errors, and that dictionary drives both the IDataErrorInfo indexer and IsOk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    /// <summary>
    /// One editable page-numbering level of the print dialogs. It edits a copy of the given level;
    /// <see cref="PrintingLevel"/> hands the edited level back. A number style text the level does
    /// not recognise is kept as an error, and the level is not OK until it is corrected.
    /// </summary>
    public class PrintingLevelViewModel : BindableBase, IDataErrorInfo
    {
        /// <summary>
        /// Error texts keyed by property name; only NumberStyleAsString ever adds an entry.
        /// </summary>
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
        private readonly PrintingLevel _printingLevel;

        public PrintingLevelViewModel(PrintingLevel printingLevel)
        {
            _printingLevel = new PrintingLevel(printingLevel);
        }

        public PrintingLevel PrintingLevel
        {
            get { return _printingLevel; }
        }

        public int Level
        {
            get { return _printingLevel.Level; }
            set
            {
                // An unchanged value raises no notification; the same holds for Name and StartsAt.
                if (_printingLevel.Level == value) return;
                _printingLevel.Level = value;
                OnPropertyChanged(() => Level);
            }
        }

        public string Name
        {
            get { return _printingLevel.Name; }
            set
            {
                if (_printingLevel.Name == value) return;
                _printingLevel.Name = value;
                OnPropertyChanged(() => Name);
            }
        }

        public string NumberStyleAsString
        {
            get { return _printingLevel.NumberStyleAsString; }
            set
            {
                // When the copy rejects the text, its previous style stays in place. The getter
                // then shows the last valid style, while the indexer reports the rejected text.
                try
                {
                    _printingLevel.NumberStyleAsString = value;
                    _errors.Remove(nameof(NumberStyleAsString));
                }
                catch (ArgumentException)
                {
                    _errors[nameof(NumberStyleAsString)] = $"'{value}' is not a number style.";
                }

                OnPropertyChanged(() => NumberStyleAsString);
                // IsOk is raised on every set, because the error may have just been added or
                // cleared.
                OnPropertyChanged(() => IsOk);
            }
        }

        public int StartsAt
        {
            get { return _printingLevel.StartsAt; }
            set
            {
                if (_printingLevel.StartsAt == value) return;
                _printingLevel.StartsAt = value;
                OnPropertyChanged(() => StartsAt);
            }
        }

        public bool IsOk
        {
            get { return _errors.Count == 0; }
        }

        public string Error
        {
            // Always empty: errors are reported per property through the indexer only.
            get { return string.Empty; }
        }

        public string this[string columnName]
        {
            get
            {
                // Returns null for a property with no entry, which WPF binding treats as valid.
                _errors.TryGetValue(columnName, out var error);
                return error;
            }
        }
    }
}
