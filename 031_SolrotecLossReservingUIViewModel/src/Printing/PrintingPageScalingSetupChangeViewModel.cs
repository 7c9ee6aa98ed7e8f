/*
 * Edits page scaling for a print setup dialog: one PageScaling mode plus an object count per page
 * and a scale percent, with WPF validation through IDataErrorInfo. The five Is... flags are views
 * of the single mode field, meant for radio-button binding. Text entry goes through the
 * ...AsString setters, which parse and range-check input, record messages in a shared error
 * dictionary and copy valid numbers into the numeric properties. IsOk is true only while that
 * dictionary is empty.
 */
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Prism.Mvvm;
using System.Collections.Generic;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    public class PrintingPageScalingSetupChangeViewModel : 
        BindableBase, IDataErrorInfo
    {
        private PageScaling _pageScaling;
        private int _numberOfObjectsPerPage = 0;
        private string _numberOfObjectsPerPageAsString = null;
        private int _manuallyScalePercent = 0;
        private string _manuallyScalePercentAsString = null;
        /// <summary>
        /// Keyed by property name, holding at most one message per text property; read by the
        /// indexer and by IsOk.
        /// </summary>
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        public PrintingPageScalingSetupChangeViewModel()
        {
            // Defaults to one object per page and 100 percent, in NumberOfObjectsPerPage mode.
            SetPageScaling(PageScaling.NumberOfObjectsPerPage, 1, 100);          
        }
        public PrintingPageScalingSetupChangeViewModel(PageScaling pageScaling, int numberOfObjectsPerPage, int manuallyScalePercent)
        {
            SetPageScaling(pageScaling, numberOfObjectsPerPage, manuallyScalePercent);
        }

        #region Public Properties
        public bool IsFitToPage
        {
            get
            {
                return _pageScaling == PageScaling.FitToPage;
            }

            set
            {
                // A false value, as sent when another radio button in the group is chosen, leaves
                // the mode unchanged; all five notifications still fire because every flag derives
                // from the one mode field.
                if (value)
                {
                    _pageScaling = PageScaling.FitToPage;
                }
                this.OnPropertyChanged(() => IsFitToPage);
                this.OnPropertyChanged(() => IsNumberOfObjectsPerPage);
                this.OnPropertyChanged(() => IsManuallyScalePercent);
                this.OnPropertyChanged(() => IsFitColumnsToPage);
                this.OnPropertyChanged(() => IsFitRowsToPage);
            }
        }
        public bool IsNumberOfObjectsPerPage
        {
            get
            {
                return _pageScaling == PageScaling.NumberOfObjectsPerPage;
            }

            set
            {
                if (value)
                {
                    _pageScaling = PageScaling.NumberOfObjectsPerPage;
                }
                this.OnPropertyChanged(() => IsFitToPage);
                this.OnPropertyChanged(() => IsNumberOfObjectsPerPage);
                this.OnPropertyChanged(() => IsManuallyScalePercent);
                this.OnPropertyChanged(() => IsFitColumnsToPage);
                this.OnPropertyChanged(() => IsFitRowsToPage);
            }
        }
        public bool IsManuallyScalePercent
        {
            get
            {
                return _pageScaling == PageScaling.ManuallyScalePercent;
            }

            set
            {
                if (value)
                {
                    _pageScaling = PageScaling.ManuallyScalePercent;
                }
                this.OnPropertyChanged(() => IsFitToPage);
                this.OnPropertyChanged(() => IsNumberOfObjectsPerPage);
                this.OnPropertyChanged(() => IsManuallyScalePercent);
                this.OnPropertyChanged(() => IsFitColumnsToPage);
                this.OnPropertyChanged(() => IsFitRowsToPage);
            }
        }
        public bool IsFitColumnsToPage
        {
            get
            {
                return _pageScaling == PageScaling.FitColumnsToPage;
            }

            set
            {
                if (value)
                {
                    _pageScaling = PageScaling.FitColumnsToPage;
                }
                this.OnPropertyChanged(() => IsFitToPage);
                this.OnPropertyChanged(() => IsNumberOfObjectsPerPage);
                this.OnPropertyChanged(() => IsManuallyScalePercent);
                this.OnPropertyChanged(() => IsFitColumnsToPage);
                this.OnPropertyChanged(() => IsFitRowsToPage);
            }
        }
        public bool IsFitRowsToPage
        {
            get
            {
                return _pageScaling == PageScaling.FitRowsToPage;
            }

            set
            {
                if (value)
                {
                    _pageScaling = PageScaling.FitRowsToPage;
                }
                this.OnPropertyChanged(() => IsFitToPage);
                this.OnPropertyChanged(() => IsNumberOfObjectsPerPage);
                this.OnPropertyChanged(() => IsManuallyScalePercent);
                this.OnPropertyChanged(() => IsFitColumnsToPage);
                this.OnPropertyChanged(() => IsFitRowsToPage);
            }
        }
        public PageScaling Scaling
        {
            get { return _pageScaling; }
            set
            {
                // This setter notifies only Scaling, not the Is... flags that read the same field.
                if (_pageScaling == value) { return; }
                _pageScaling = value;
                OnPropertyChanged(() => Scaling);
            }
        }
        public int NumberOfObjectsPerPage
        {
            get
            {
                return _numberOfObjectsPerPage;
            }

            set
            {
                if (_numberOfObjectsPerPage == value) return;

                _numberOfObjectsPerPage = value;
                this.OnPropertyChanged(() => NumberOfObjectsPerPage);
            }
        }
        public string NumberOfObjectsPerPageAsString
        {
            get
            {
                return _numberOfObjectsPerPageAsString;
            }

            set
            {
                if (_numberOfObjectsPerPageAsString == value) return;

                _numberOfObjectsPerPageAsString = value;
                int numberOfObjectsPerPage;
                // int.TryParse fails on null, empty or non-numeric text, which gets the same
                // message as an out-of-range number.
                if (!int.TryParse(_numberOfObjectsPerPageAsString, out numberOfObjectsPerPage))
                {
                    // ContainsKey guards Add, which would throw on a duplicate key when bad input
                    // is entered twice in a row.
                    if(!_errors.ContainsKey("NumberOfObjectsPerPageAsString")) _errors.Add("NumberOfObjectsPerPageAsString", "Number of objects per page must be between 1 and 9.");
                }
                else
                {
                    // Accepted range is 1 to 9 inclusive: "12" or "0" records an error and leaves
                    // NumberOfObjectsPerPage at its last valid value, while "5" clears the error
                    // and sets it to 5.
                    if (numberOfObjectsPerPage < 1 || numberOfObjectsPerPage > 9)
                    {
                        if (!_errors.ContainsKey("NumberOfObjectsPerPageAsString")) _errors.Add("NumberOfObjectsPerPageAsString", "Number of objects per page must be between 1 and 9.");
                    }
                    else
                    {
                        if (_errors.ContainsKey("NumberOfObjectsPerPageAsString")) _errors.Remove("NumberOfObjectsPerPageAsString");

                        NumberOfObjectsPerPage = numberOfObjectsPerPage;
                    }
                }
                // The text property is notified after the error state changes, so a binding that
                // validates through the indexer sees the updated message; IsOk is notified as
                // well.
                OnPropertyChanged(() => NumberOfObjectsPerPageAsString);
                this.OnPropertyChanged(()=>IsOk);
            }
        }
        public int ManuallyScalePercent
        {
            get
            {
                return _manuallyScalePercent;
            }

            set
            {
                if (_manuallyScalePercent == value) return;

                _manuallyScalePercent = value;
                this.OnPropertyChanged(() => ManuallyScalePercent);
            }
        }
        public string ManuallyScalePercentAsString
        {
            get
            {
                return _manuallyScalePercentAsString;
            }

            set
            {
                if (_manuallyScalePercentAsString == value) return;

                _manuallyScalePercentAsString = value;
                int manuallyScalePercent;
                if (!int.TryParse(_manuallyScalePercentAsString, out manuallyScalePercent))
                {
                    if (!_errors.ContainsKey("ManuallyScalePercentAsString")) _errors.Add("ManuallyScalePercentAsString", "Manually Scale Percent must be between 10 and 100.");
                }
                else
                {
                    // Accepted range is 10 to 100 inclusive: "5" or "150" records an error, while
                    // "75" clears it and sets ManuallyScalePercent to 75.
                    if (manuallyScalePercent < 10 || manuallyScalePercent > 100)
                    {
                        if (!_errors.ContainsKey("ManuallyScalePercentAsString")) _errors.Add("ManuallyScalePercentAsString", "Manually Scale Percent must be between 10 and 100.");
                    }
                    else
                    {
                        if (_errors.ContainsKey("ManuallyScalePercentAsString")) _errors.Remove("ManuallyScalePercentAsString");

                        ManuallyScalePercent = manuallyScalePercent;
                    }
                }
                OnPropertyChanged(() => ManuallyScalePercentAsString);
                OnPropertyChanged(() => IsOk);
            }
        }

        public bool IsOk
        {
            get
            {
                // Errors for both text fields share one dictionary, so an invalid entry in either
                // makes this false.
                return _errors.Count == 0;
            }
        }
        #endregion

        /// <summary>
        /// Writes all fields directly: no change notifications, no range checks and no change to
        /// the error dictionary. The strings are built by concatenation, so
        /// (NumberOfObjectsPerPage, 1, 100) sets the texts to "1" and "100".
        /// </summary>
        public void SetPageScaling(PageScaling pageScaling, int numberOfObjectsPerPage, int manuallyScalePercent)
        {
            _pageScaling = pageScaling;
            _numberOfObjectsPerPage = numberOfObjectsPerPage;
            _numberOfObjectsPerPageAsString = "" + numberOfObjectsPerPage;
            _manuallyScalePercent = manuallyScalePercent;
            _manuallyScalePercentAsString = "" + manuallyScalePercent;
        }

        #region IDataErrorInfo Members
        public string Error
        {
            // Always empty; messages are reported per property through the indexer.
            get { return string.Empty; }
        }

        public string this[string columnName]
        {
            get
            {
                // Returns null for a property with no recorded error, which WPF treats as valid.
                string result = null;
                if (_errors.ContainsKey(columnName))
                    result = _errors[columnName];
                return result;
            }
        }
        #endregion

    }
}
