/*
 * Keeps a next page number both as an int and as the text the user edits, and validates that text.
 * The NextPageNumberAsString setter parses the text. Text that cannot be parsed, or that parses
 * below 1, adds an entry to _errors under that property's name. Valid text removes the entry and
 * pushes the number into NextPageNumber. IsOk and the IDataErrorInfo indexer both read _errors.
 * The constructors go through SetNextPageNumber, which writes both fields without validating or
 * notifying, so a starting value below 1 is not flagged until the text is edited.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    public class PrintingNextPageNumberChangeViewModel : BindableBase, IDataErrorInfo
    {
        #region private fields

        private int _nextPageNumber;
        private string _nextPageNumberAsString;


        #endregion

        #region getters and properties

        /// <summary>
        /// Maps a property name to its current error message; a key is present only while that
        /// property is invalid.
        /// </summary>
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        #endregion

        public PrintingNextPageNumberChangeViewModel()
        {
            this.SetNextPageNumber(1);
        }

        public PrintingNextPageNumberChangeViewModel(int nextPageNumber)
        {
            this.SetNextPageNumber(nextPageNumber);
        }

        #region getters and public properties

        public int NextPageNumber
        {
            get { return this._nextPageNumber; }
            set
            {
                // Skips the change notification when the value is unchanged.
                if (this._nextPageNumber == value) return;

                this._nextPageNumber = value;
                base.OnPropertyChanged(() => this.NextPageNumber);
            }
        }

        public string NextPageNumberAsString
        {
            get { return this._nextPageNumberAsString; }
            set
            {
                // Unchanged text returns before validation, so IsOk is not re-raised.
                if (this._nextPageNumberAsString == value) return;

                this._nextPageNumberAsString = value;
                int tmp = 0;
                // TryParse fails on null, empty or non-numeric text and on numbers outside the int
                // range. For example, "abc" fails here and records the error; "0" parses but is
                // caught by the check below; "7" clears any error and sets NextPageNumber to 7.
                // While the text is invalid, NextPageNumber keeps its last valid value.
                if (!int.TryParse(this._nextPageNumberAsString, out tmp))
                {
                    // Dictionary.Add throws on a duplicate key, so the error is added only when it
                    // is not already there.
                    if (!this._errors.ContainsKey("NextPageNumberAsString"))
                    {
                        this._errors.Add("NextPageNumberAsString", "Next page number must greater than 0.");
                    }
                }
                else
                {
                    if (tmp < 1)
                    {
                        if (!this._errors.ContainsKey("NextPageNumberAsString"))
                        {
                            this._errors.Add("NextPageNumberAsString", "Next page number must greater than 0.");
                        }
                    }
                    else
                    {
                        if (this._errors.ContainsKey("NextPageNumberAsString"))
                        {
                            this._errors.Remove("NextPageNumberAsString");
                        }
                        NextPageNumber = tmp;
                    }
                }
                base.OnPropertyChanged(() => this.NextPageNumberAsString);
                // IsOk is computed from _errors, so it must be re-raised after every validation
                // pass.
                base.OnPropertyChanged(() => this.IsOk);
            }
        }

        public bool IsOk
        {
            get { return this._errors.Count == 0; }
        }

        #endregion

        #region private methods

        public void SetNextPageNumber(int nextPageNumber)
        {
            this._nextPageNumber = nextPageNumber;
            // Both representations are set together so that the text and the number start out in
            // step.
            this._nextPageNumberAsString = nextPageNumber.ToString();
        }

        #endregion

        #region IDataErrorInfo

        public string Error
        {
            // Always empty, so only the per-property messages from the indexer are shown.
            get { return string.Empty; }
        }

        public string this[string columnName]
        {
            get
            {
                // Null means no error for this property; WPF binding treats that as valid.
                string result = null;
                if (this._errors.ContainsKey(columnName))
                {
                    result = this._errors[columnName];
                }
                return result;
            }
        }

        #endregion
    }
}
