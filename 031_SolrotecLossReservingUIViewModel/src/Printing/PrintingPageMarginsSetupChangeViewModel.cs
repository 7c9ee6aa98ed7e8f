/*
 * Holds four page margins for a WPF dialog, each kept both as a double and as the text typed for
 * it. Per-field validation is reported through IDataErrorInfo. Each AsString setter parses its
 * text, records or clears an error message in a dictionary keyed by its property name, and passes
 * only an accepted value on to the matching double property. IsOk is true while the dictionary is
 * empty, and every AsString setter raises a change for it. SetPageMargins, called by both
 * constructors, loads numbers and text together without validating or notifying.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    /// <summary>
    /// Page margins setup change view model
    /// </summary>
    public class PrintingPageMarginsSetupChangeViewModel : Prism.Mvvm.BindableBase, IDataErrorInfo
    {
        /// <summary>
        /// Last accepted numeric margins; an invalid text entry leaves these at their previous
        /// value.
        /// </summary>
        private double _left;
        private double _top;
        private double _right;
        private double _bottom;
        /// <summary>
        /// Text as typed; it can differ from the numeric field while that field's entry is in
        /// error.
        /// </summary>
        private string _leftAsString;
        private string _topAsString;
        private string _rightAsString;
        private string _bottomAsString;
        /// <summary>
        /// Error message per AsString property name. There is at most one entry per name, and an
        /// entry exists only after invalid text for that field and until valid text replaces it.
        /// </summary>
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <summary>
        /// Constructor
        /// </summary>
        public PrintingPageMarginsSetupChangeViewModel()
        {
            // Default of 0.5 for each side, stored as text through the current culture's ToString.
            SetPageMargins(0.5, 0.5, 0.5, 0.5);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="right"></param>
        /// <param name="bottom"></param>
        public PrintingPageMarginsSetupChangeViewModel(double left, double top, double right, double bottom)
        {
            SetPageMargins(left, top, right, bottom);
        }

        /// <summary>
        /// Left margin
        /// </summary>
        public double Left
        {
            get
            {
                return _left;
            }
            set
            {
                // Exact double comparison, so an equal value raises no change.
                if (_left == value)
                    return;
                _left = value;
                OnPropertyChanged(() => Left);
            }
        }

        /// <summary>
        /// Left margin as a string
        /// </summary>
        public string LeftAsString
        {
            get
            {
                return _leftAsString;
            }
            set
            {
                // Unchanged text returns early, so setting the same invalid text again neither
                // re-parses it nor notifies.
                if (_leftAsString == value)
                    return;
                _leftAsString = value;
                double left = 0;
                // TryParse uses the current culture. Unparsable text, such as "abc" or an empty
                // string, records an error, and Left keeps its previous value.
                if (!double.TryParse(_leftAsString, out left))
                {
                    // The ContainsKey guard keeps Dictionary.Add from throwing when another
                    // invalid entry arrives while the error is still recorded.
                    if (!_errors.ContainsKey("LeftAsString"))
                    {
                        _errors.Add("LeftAsString", "Left margin of page must greater than 0.");
                    }
                }
                else
                {
                    // Negative values are rejected but zero passes: "-1" records an error, while
                    // "0" sets Left to 0.
                    if (left < 0)
                    {
                        if (!_errors.ContainsKey("LeftAsString"))
                        {
                            _errors.Add("LeftAsString", "Left margin of page must greater than 0.");
                        }
                    }
                    else
                    {
                        // Clears any earlier error, then assigns through the Left property so its
                        // own change notification is raised.
                        if (_errors.ContainsKey("LeftAsString"))
                        {
                            _errors.Remove("LeftAsString");
                        }
                        Left = left;
                    }
                }
                // Raised after every text change, valid or not, so the bound text, its error
                // lookup and IsOk are re-read.
                OnPropertyChanged(() => LeftAsString);
                OnPropertyChanged(() => IsOk);
            }
        }

        /// <summary>
        /// Top margin
        /// </summary>
        public double Top
        {
            get
            {
                return _top;
            }
            set
            {
                if (_top == value)
                    return;
                _top = value;
                OnPropertyChanged(() => Top);
            }
        }

        /// <summary>
        /// Top margin as a string
        /// </summary>
        public string TopAsString
        {
            get
            {
                return _topAsString;
            }
            set
            {
                if (_topAsString == value)
                    return;
                _topAsString = value;
                double top = 0;
                // Same parse, range and error rules as LeftAsString, applied to the top margin.
                if (!double.TryParse(_topAsString, out top))
                {
                    if (!_errors.ContainsKey("TopAsString"))
                    {
                        _errors.Add("TopAsString", "Top margin of page must greater than 0.");
                    }
                }
                else
                {
                    if (top < 0)
                    {
                        if (!_errors.ContainsKey("TopAsString"))
                        {
                            _errors.Add("TopAsString", "Top margin of page must greater than 0.");
                        }
                    }
                    else
                    {
                        if (_errors.ContainsKey("TopAsString"))
                        {
                            _errors.Remove("TopAsString");
                        }
                        // Only text that parses to a value of 0 or more reaches Top.
                        Top = top;
                    }
                }
                OnPropertyChanged(() => TopAsString);
                OnPropertyChanged(() => IsOk);
            }
        }

        /// <summary>
        /// Right margin
        /// </summary>
        public double Right
        {
            get
            {
                return _right;
            }
            set
            {
                if (_right == value)
                    return;
                _right = value;
                OnPropertyChanged(() => Right);
            }
        }

        /// <summary>
        /// Right margin as a string
        /// </summary>
        public string RightAsString
        {
            get
            {
                return _rightAsString;
            }
            set
            {
                if (_rightAsString == value)
                    return;
                _rightAsString = value;
                double right = 0;
                // Same parse, range and error rules as LeftAsString, applied to the right margin.
                if (!double.TryParse(_rightAsString, out right))
                {
                    if (!_errors.ContainsKey("RightAsString"))
                    {
                        _errors.Add("RightAsString", "Right margin of page must greater than 0.");
                    }
                }
                else
                {
                    if (right < 0)
                    {
                        if (!_errors.ContainsKey("RightAsString"))
                        {
                            _errors.Add("RightAsString", "Right margin of page must greater than 0.");
                        }
                    }
                    else
                    {
                        if (_errors.ContainsKey("RightAsString"))
                        {
                            _errors.Remove("RightAsString");
                        }
                        // Only text that parses to a value of 0 or more reaches Right.
                        Right = right;
                    }
                }
                OnPropertyChanged(() => RightAsString);
                OnPropertyChanged(() => IsOk);
            }
        }

        /// <summary>
        /// Bottom margin
        /// </summary>
        public double Bottom
        {
            get
            {
                return _bottom;
            }
            set
            {
                if (_bottom == value)
                    return;
                _bottom = value;
                OnPropertyChanged(() => Bottom);
            }
        }

        /// <summary>
        /// Bottom margin as a string
        /// </summary>
        public string BottomAsString
        {
            get
            {
                return _bottomAsString;
            }
            set
            {
                if (_bottomAsString == value)
                    return;
                _bottomAsString = value;
                double bottom = 0;
                // Same parse, range and error rules as LeftAsString, applied to the bottom margin.
                if (!double.TryParse(_bottomAsString, out bottom))
                {
                    if (!_errors.ContainsKey("BottomAsString"))
                    {
                        _errors.Add("BottomAsString", "Bottom margin of page must greater than 0.");
                    }
                }
                else
                {
                    if (bottom < 0)
                    {
                        if (!_errors.ContainsKey("BottomAsString"))
                        {
                            _errors.Add("BottomAsString", "Bottom margin of page must greater than 0.");
                        }
                    }
                    else
                    {
                        if (_errors.ContainsKey("BottomAsString"))
                        {
                            _errors.Remove("BottomAsString");
                        }
                        // Only text that parses to a value of 0 or more reaches Bottom.
                        Bottom = bottom;
                    }
                }
                OnPropertyChanged(() => BottomAsString);
                OnPropertyChanged(() => IsOk);
            }
        }

        /// <summary>
        /// Is ok?
        /// </summary>
        public bool IsOk
        {
            get
            {
                // True only when no field has a recorded error. SetPageMargins does not touch the
                // dictionary, so existing entries remain after it runs.
                return (_errors.Count == 0);
            }
        }

        /// <summary>
        /// Set page margins
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="right"></param>
        /// <param name="bottom"></param>
        public void SetPageMargins(double left, double top, double right, double bottom)
        {
            // Writes the fields directly, with no validation, no change notifications and no
            // change to the error dictionary. The text comes from the current culture, the same
            // one TryParse reads, so a value like 0.5 parses back to the same number.
            _left = left;
            _leftAsString = left.ToString();
            _top = top;
            _topAsString = top.ToString();
            _right = right;
            _rightAsString = right.ToString();
            _bottom = bottom;
            _bottomAsString = bottom.ToString();
        }

        /// <summary>
        /// Error
        /// </summary>
        public string Error
        {
            // The object-level error is always empty; errors are reported only per property
            // through the indexer.
            get { return string.Empty; }
        }

        /// <summary>
        /// Error items
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                // Returns null when the named property has no recorded error, which WPF treats as
                // valid. Any name other than the four AsString properties always gives null.
                string result = null;
                if (_errors.ContainsKey(columnName))
                    result = _errors[columnName];
                return result;
            }
        }
    }
}
