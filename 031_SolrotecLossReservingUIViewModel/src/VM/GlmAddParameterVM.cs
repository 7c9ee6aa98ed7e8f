/*
 * Collects the settings for one added GLM parameter: a name, a level or index form, an optional
 * positive or negative shift, and an optional period range. It validates each text input and
 * assembles them into a token through ParameterString. Errors live in one dictionary keyed by
 * property name, which the IDataErrorInfo members read and IsOk checks together with a non-empty
 * name. Setters re-run dependent validation by assigning a property to itself. For example,
 * changing the option or adjustment re-checks SizeAsString, and toggling SpecifyPeriods re-checks
 * Name because the name prefix changes. The existing GLM string, split on spaces, is used only for
 * the name uniqueness check.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Windows;
using Prism.Commands;
using System.ComponentModel;
using System.Linq;
using System.Globalization;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class GlmAddParameterVM : BindableBase, IDataErrorInfo
    {
        #region construction/destruction

        public GlmAddParameterVM(string glmString, GlmGraphSource graphSource, GlmColumnsRange columnsRange, int numberOfDevelopmentPeriods, int numberOfExposurePeriods)
        {
            // A null or empty GLM string gives an empty array, so the uniqueness loop in Name
            // finds nothing to clash with.
            if (string.IsNullOrEmpty(glmString))
            {
                _glmStringParts = new string[0];
            }
            else
            {
                _glmStringParts = glmString.Split(' ');
            }

            this.GlmGraphSource = graphSource;
            this.GlmColumnsRange = columnsRange;
            _numberOfDevelopmentPeriods = numberOfDevelopmentPeriods;
            _numberOfExposurePeriods = numberOfExposurePeriods;

            // Fields are set directly rather than through the setters, so no validation runs and
            // no notifications are raised during construction.
            _name = string.Empty;
            _glmAddParameterOption = GlmAddParameterOption.LevelConstant;
            _glmAddParameterIndexAdjustmentOption = GlmAddParameterIndexAdjustmentOption.None;
            _size = 0;
            _startPeriodRange = 0;
            _endPeriodRange = 0;
            _sizeAsString = string.Empty;
            _startPeriodRangeAsString = string.Empty;
            _endPeriodRangeAsString = string.Empty;
            _specifyPeriods = false;
        }
        #endregion

        #region IDataErrorInfo members

        /// <summary>
        /// Reports one general message whenever any field error is recorded.
        /// </summary>
        public string Error => _errors.Count > 0 ? "Add parameter has errors" : string.Empty;

        /// <summary>
        /// Returns null when the column has no recorded error, which bindings treat as valid.
        /// </summary>
        public string this[string columnName] => _errors.ContainsKey(columnName) ? _errors[columnName] : null;

        #endregion

        #region public interface

        public GlmGraphSource GlmGraphSource { get; private set; }

        public GlmColumnsRange GlmColumnsRange { get; private set; }

        /// <summary>
        /// Maps a property name to its single current error message. Each validating setter removes
        /// its own key first, so only the latest result for that property is kept.
        /// </summary>
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        public string Name
        {
            get => _name;
            set
            {
                _name = value;

                // Clears the old name error so each assignment is validated from scratch.
                if (_errors.ContainsKey("Name"))
                {
                    _errors.Remove("Name");
                }

                // An empty name records no error, but IsOk stays false because it also requires a
                // non-empty name.
                if (string.IsNullOrEmpty(_name))
                {
                    RaisePropertyChanged("Name");
                    RaisePropertyChanged("IsOk");
                    return;
                }

                // The rules are checked in order: first character is a letter, at most 20
                // characters, remaining characters letters or digits, then uniqueness. Only the
                // first rule that fails is recorded.
                if (!char.IsLetter(_name, 0))
                {
                    if (!_errors.ContainsKey("Name"))
                    {
                        _errors.Add("Name", "Name must start with a letter.");
                    }
                }
                else if (_name.Length > 20)
                {
                    if (!_errors.ContainsKey("Name"))
                    {
                        _errors.Add("Name", "Name must have at most 20 characters.");
                    }
                }
                else
                {
                    bool charError = false;

                    // Starts at 1 because the first character was already checked by the letter
                    // test.
                    for (int i = 1; i < _name.Length; i++)
                    {
                        if (!char.IsLetterOrDigit(_name[i]))
                        {
                            charError = true;

                            if (!_errors.ContainsKey("Name"))
                            {
                                _errors.Add("Name", "Name must have only alphanumeric characters.");
                            }

                            break;
                        }
                    }

                    if (!charError)
                    {
                        bool unique = true;

                        // Single-character parts are skipped. For the others, the text before the
                        // first underscore is the column name, so "aTrend_k_3:7" yields "aTrend".
                        // That is compared, case-sensitively, with the current prefix plus the new
                        // name.
                        foreach (var glmStringPart in _glmStringParts)
                        {
                            if (glmStringPart.Length == 1)
                            {
                                continue;
                            }
                            var pos = glmStringPart.IndexOf('_');
                            var vcolumnName = glmStringPart.Substring(0, pos);

                            // The prefix comes from MapChartSource, which becomes "p" when
                            // SpecifyPeriods is on. The same name can therefore clash or not
                            // depending on that flag.
                            if ((MapChartSource(this.GlmGraphSource) + _name).Equals(vcolumnName, StringComparison.InvariantCulture))
                            {
                                unique = false;

                                break;
                            }
                        }

                        if (!unique)
                        {
                            if (!_errors.ContainsKey("Name"))
                            {
                                _errors.Add("Name", "Name must be unique.");
                            }
                        }
                        else
                        {
                            if (_errors.ContainsKey("Name"))
                            {
                                _errors.Remove("Name");
                            }
                        }
                    }
                }

                RaisePropertyChanged("Name");
                RaisePropertyChanged("IsOk");
            }
        }

        /// <summary>
        /// True only when no property has a recorded error and a name has been entered.
        /// </summary>
        public bool IsOk => _errors.Count == 0 && _name.Length > 0;

        public GlmAddParameterOption GlmAddParameterOption
        {
            get => _glmAddParameterOption;
            set
            {
                _glmAddParameterOption = value;

                RaisePropertyChanged("GlmAddParameterOption");
                RaisePropertyChanged("CanSelectPositiveNegative");

                // A level constant takes no shift, so the adjustment is forced to None. That
                // setter also zeroes the size and clears its text.
                if (_glmAddParameterOption == GlmAddParameterOption.LevelConstant)
                {
                    this.GlmAddParameterIndexAdjustmentOption = GlmAddParameterIndexAdjustmentOption.None;
                }

                // Re-runs size validation under the new option. For example, switching to LnIndex
                // with a negative shift can now reject an existing size.
                this.SizeAsString = this.SizeAsString;
            }
        }

        public GlmAddParameterIndexAdjustmentOption GlmAddParameterIndexAdjustmentOption
        {
            get => _glmAddParameterIndexAdjustmentOption;
            set
            {
                _glmAddParameterIndexAdjustmentOption = value;

                // With no shift, the size is reset to 0 and its text cleared. SizeAsString's early
                // return for empty text under None then removes any size error.
                if (_glmAddParameterIndexAdjustmentOption == GlmAddParameterIndexAdjustmentOption.None)
                {
                    _size = 0;

                    this.SizeAsString = string.Empty;

                    RaisePropertyChanged("Size");
                    RaisePropertyChanged("SizeAsString");
                }
                else
                {
                    // Re-validates the current text under the new adjustment. Empty text now
                    // fails, because the parse fails while an adjustment is selected.
                    this.SizeAsString = this.SizeAsString;
                }

                RaisePropertyChanged("GlmAddParameterIndexAdjustmentOption");
                RaisePropertyChanged("CanSpecifyPeriods");
                RaisePropertyChanged("CanSelectSize");
            }
        }

        /// <summary>
        /// Rebuilt on every read from the current property values, including values whose text
        /// currently has an error.
        /// </summary>
        public string ParameterString => BuildParameterString();

        #endregion

        #region helpers

        private string BuildParameterString()
        {
            // Format: prefix, Name, "_", option code, shift suffix, "_", ranges. Example:
            // ExposurePeriod, name "Trend", Index, Positive size 2, no periods, columns 3 to 7
            // gives "aTrend_k+2_3:7".
            return MapChartSource(this.GlmGraphSource) +
                   Name +
                   "_" +
                   MapAddParameterOption(this.GlmGraphSource, this.GlmAddParameterOption) +
                   MapAddParameterOptionSuffix(this.GlmAddParameterOption, GlmAddParameterIndexAdjustmentOption, Size) +
                   "_" +
                   MapColumnRanges(this.GlmGraphSource, this.GlmColumnsRange, this.SpecifyPeriods, this.StartPeriodRange, this.EndPeriodRange);
        }

        private string MapChartSource(GlmGraphSource graphSource)
        {
            // SpecifyPeriods takes precedence over the graph source. Calendar, and any source
            // other than exposure or development, maps to "c".
            if (this.SpecifyPeriods)
            {
                return "p";
            }
            else if (graphSource == GlmGraphSource.ExposurePeriod)
            {
                return "a";
            }
            else if (graphSource == GlmGraphSource.DevelopmentPeriod)
            {
                return "b";
            }
            else
            {
                return "c";
            }
        }

        private string MapAddParameterOption(GlmGraphSource glmGraphSource, GlmAddParameterOption glmAddParameterOption)
        {
            // LevelConstant is "1". Index uses k, j or m for exposure, development or other
            // sources. IndexSquared appends "^2" to that letter, and any other option puts "log"
            // in front of it.
            if (glmAddParameterOption == GlmAddParameterOption.LevelConstant)
            {
                return "1";
            }
            else if (glmAddParameterOption == GlmAddParameterOption.Index)
            {
                if (glmGraphSource == GlmGraphSource.ExposurePeriod)
                {
                    return "k";
                }
                else if (glmGraphSource == GlmGraphSource.DevelopmentPeriod)
                {
                    return "j";
                }
                else
                {
                    return "m";
                }
            }
            else if (glmAddParameterOption == GlmAddParameterOption.IndexSquared)
            {
                if (glmGraphSource == GlmGraphSource.ExposurePeriod)
                {
                    return "k^2";
                }
                else if (glmGraphSource == GlmGraphSource.DevelopmentPeriod)
                {
                    return "j^2";
                }
                else
                {
                    return "m^2";
                }
            }
            else
            {
                if (glmGraphSource == GlmGraphSource.ExposurePeriod)
                {
                    return "logk";
                }
                else if (glmGraphSource == GlmGraphSource.DevelopmentPeriod)
                {
                    return "logj";
                }
                else
                {
                    return "logm";
                }
            }
        }

        private string MapAddParameterOptionSuffix(GlmAddParameterOption glmAddParameterOption, GlmAddParameterIndexAdjustmentOption glmAddParameterIndexAdjustmentOption, double size)
        {
            // The size is formatted with the invariant culture, so 2.5 is always written "2.5"
            // whatever the display settings.
            string sizeString = size.ToString("G", CultureInfo.InvariantCulture);

            // Only index-based options with a Positive or Negative adjustment get a signed suffix,
            // for example "-1.5". It is built from Size, which holds the last value that
            // validated.
            if (glmAddParameterOption == GlmAddParameterOption.LevelConstant)
            {
                return string.Empty;
            }
            else if (glmAddParameterIndexAdjustmentOption == GlmAddParameterIndexAdjustmentOption.None)
            {
                return string.Empty;
            }
            else if (glmAddParameterIndexAdjustmentOption == GlmAddParameterIndexAdjustmentOption.Positive)
            {
                return "+" + sizeString;
            }
            else
            {
                return "-" + sizeString;
            }
        }

        private string MapColumnRanges(GlmGraphSource graphSource, GlmColumnsRange glmColumnsRange, bool specifyPeriods, int startRange, int endRange)
        {
            string s = string.Empty;

            // Without periods, only the column range is written, as "start:end". With periods, a
            // development source puts the period range first ("1:10,3:7"), and any other source
            // puts the columns first ("3:7,1:10").
            if (!specifyPeriods)
            {
                s = this.GlmColumnsRange.StartIndex.ToString() + ":" + this.GlmColumnsRange.EndIndex.ToString();
            }
            else
            {
                if (graphSource == GlmGraphSource.DevelopmentPeriod)
                {
                    s = startRange.ToString() + ":" + endRange.ToString() + "," + this.GlmColumnsRange.StartIndex.ToString() + ":" + this.GlmColumnsRange.EndIndex.ToString();
                }
                else
                {
                    s = this.GlmColumnsRange.StartIndex.ToString() + ":" + this.GlmColumnsRange.EndIndex.ToString() + "," + startRange.ToString() + ":" + endRange.ToString();
                }
            }

            return s;
        }

        /// <summary>
        /// Full name of the graph's own period axis, used in Title.
        /// </summary>
        protected string PeriodName
        {
            get
            {
                switch (this.GlmGraphSource)
                {
                    case GlmGraphSource.ExposurePeriod: return "Exposure Period";
                    case GlmGraphSource.DevelopmentPeriod: return "Development Period";
                    case GlmGraphSource.CalendarPeriod: return "Calendar Period";
                    default: return string.Empty;
                }
            }
        }

        /// <summary>
        /// Names the other axis of the triangle. It is lower-cased into the range error messages
        /// that compare against GetReversedNumberOfPeriods.
        /// </summary>
        public string InversePeriodName
        {
            get
            {
                switch (this.GlmGraphSource)
                {
                    case GlmGraphSource.ExposurePeriod: return "Development";
                    case GlmGraphSource.DevelopmentPeriod: return "Exposure";
                    case GlmGraphSource.CalendarPeriod: return "Development";
                    default: return string.Empty;
                }
            }
        }

        #endregion

        /// <summary>
        /// For example, "Add Exposure Period Parameter". An unknown source gives "Add  Parameter".
        /// </summary>
        public string Title => "Add " + PeriodName + " Parameter";

        /// <summary>
        /// Changed only by SizeAsString after its text validates, or reset to 0 when the adjustment
        /// becomes None.
        /// </summary>
        public double Size
        {
            get => _size;
            set
            {
                if (_size == value)
                {
                    return;
                }

                _size = value;
                RaisePropertyChanged("Size");
            }
        }

        public string SizeAsString
        {
            get => _sizeAsString;
            set
            {
                _sizeAsString = value;

                if (_errors.ContainsKey("SizeAsString"))
                {
                    _errors.Remove("SizeAsString");
                }

                // Empty text is acceptable only when no shift is selected.
                if (string.IsNullOrEmpty(_sizeAsString) && _glmAddParameterIndexAdjustmentOption == GlmAddParameterIndexAdjustmentOption.None)
                {
                    RaisePropertyChanged("SizeAsString");
                    RaisePropertyChanged("IsOk");
                    return;
                }

                double d = 0;

                // Checks run in order: the text parses, the value is greater than 0, and, for
                // LnIndex with a Negative shift, the value is below the first selected column.
                // With start column 3, a size of 3 is rejected and 2.5 accepted. With no shift
                // selected, no size error is recorded, and Size takes the parsed value, or 0 if
                // parsing failed.
                if (!TryStringToDouble(_sizeAsString, out d) && _glmAddParameterIndexAdjustmentOption != GlmAddParameterIndexAdjustmentOption.None)
                {
                    if (!_errors.ContainsKey("SizeAsString"))
                    {
                        _errors.Add("SizeAsString", "Size is not a valid number.");
                    }
                }
                else if (d <= 0 && _glmAddParameterIndexAdjustmentOption != GlmAddParameterIndexAdjustmentOption.None)
                {
                    if (!_errors.ContainsKey("SizeAsString"))
                    {
                        _errors.Add("SizeAsString", "Size must greater than 0.");
                    }
                }
                else if (this.GlmAddParameterOption == GlmAddParameterOption.LnIndex && this.GlmAddParameterIndexAdjustmentOption == GlmAddParameterIndexAdjustmentOption.Negative && d >= this.GlmColumnsRange.StartIndex)
                {
                    if (!_errors.ContainsKey("SizeAsString"))
                    {
                        _errors.Add("SizeAsString", "Size must be less than the first column selected on the residual plot. ");
                    }
                }
                else
                {
                    if (_errors.ContainsKey("SizeAsString"))
                    {
                        _errors.Remove("SizeAsString");
                    }

                    this.Size = d;
                }

                RaisePropertyChanged("SizeAsString");
                RaisePropertyChanged("IsOk");
            }
        }

        /// <summary>
        /// Exposure graphs count development periods and development graphs count exposure periods.
        /// Any other source gives 0. The result serves as the default End and the upper bound for
        /// both range values.
        /// </summary>
        protected int GetReversedNumberOfPeriods()
        {
            if (this.GlmGraphSource == GlmGraphSource.ExposurePeriod)
            {
                return _numberOfDevelopmentPeriods;
            }
            else if (this.GlmGraphSource == GlmGraphSource.DevelopmentPeriod)
            {
                return _numberOfExposurePeriods;
            }

            return 0;
        }

        /// <summary>
        /// Reads the shared ObjectManager instance, whose project settings supply the number
        /// format.
        /// </summary>
        protected ObjectManager ObjectManager => ObjectManager.Instance;

        public bool CanSelectSize => this.GlmAddParameterIndexAdjustmentOption != GlmAddParameterIndexAdjustmentOption.None;

        /// <summary>
        /// A repeated value is ignored, so the range texts are not reset again.
        /// </summary>
        public bool SpecifyPeriods
        {
            get => _specifyPeriods;
            set
            {
                if (_specifyPeriods == value)
                {
                    return;
                }

                _specifyPeriods = value;

                RaisePropertyChanged("SpecifyPeriods");
                RaisePropertyChanged("CanSelectSize");
                RaisePropertyChanged("CanSelectAdjustedPeriods");

                // End is filled before Start so that Start's "less than or equal to End" check
                // sees the new end. For an exposure graph with 10 development periods, End becomes
                // "10", then Start becomes "1".
                if (_specifyPeriods)
                {
                    this.EndPeriodRangeAsString = GetReversedNumberOfPeriods().ToString();
                    this.StartPeriodRangeAsString = "1";
                }
                else
                {
                    // Clearing both texts while periods are off takes the early-return path in
                    // each setter, which drops their errors.
                    this.EndPeriodRangeAsString = string.Empty;
                    this.StartPeriodRangeAsString = string.Empty;
                }

                // Re-validates the name, because its prefix switches between "p" and the graph
                // letter and uniqueness depends on that.
                this.Name = this.Name;
            }
        }

        public bool CanSelectPositiveNegative => _glmAddParameterOption != GlmAddParameterOption.LevelConstant;

        public bool CanSpecifyPeriods => !(this.GlmGraphSource == GlmGraphSource.CalendarPeriod);

        /// <summary>
        /// Period range inputs are enabled only for non-calendar graphs with SpecifyPeriods on.
        /// </summary>
        public bool CanSelectAdjustedPeriods => (!(this.GlmGraphSource == GlmGraphSource.CalendarPeriod) && this.SpecifyPeriods);

        public int StartPeriodRange
        {
            get => _startPeriodRange;
            set
            {
                if (_startPeriodRange == value)
                {
                    return;
                }

                _startPeriodRange = value;

                RaisePropertyChanged("StartPeriodRange");
            }
        }

        public string StartPeriodRangeAsString
        {
            get => _startPeriodRangeAsString;
            set
            {
                _startPeriodRangeAsString = value;

                if (_errors.ContainsKey("StartPeriodRangeAsString"))
                {
                    _errors.Remove("StartPeriodRangeAsString");
                }

                // Blank text is fine while periods are not specified.
                if (string.IsNullOrEmpty(_startPeriodRangeAsString) && !this.SpecifyPeriods)
                {
                    RaisePropertyChanged("StartPeriodRangeAsString");
                    RaisePropertyChanged("IsOk");
                    return;
                }

                int i = 0;

                bool ok = int.TryParse(_startPeriodRangeAsString, out i);

                // When periods are off, every check below is skipped. Any text is then accepted
                // and normalised to its parsed integer, or "0" if it does not parse.
                if (this.SpecifyPeriods && !ok)
                {
                    if (!_errors.ContainsKey("StartPeriodRangeAsString"))
                    {
                        _errors.Add("StartPeriodRangeAsString", "Start is not a valid number.");
                    }
                }
                else
                {
                    int reversedNumberOfPeriods = GetReversedNumberOfPeriods();

                    // Order: greater than 0, not above EndPeriodRange, not above the inverse
                    // axis's period count. Range failures still store the number so the End check
                    // can compare against it; parse and non-positive failures do not.
                    if (this.SpecifyPeriods && i <= 0)
                    {
                        if (!_errors.ContainsKey("StartPeriodRangeAsString"))
                        {
                            _errors.Add("StartPeriodRangeAsString", "Start must greater than 0.");
                        }
                    }
                    else if (this.SpecifyPeriods && i > this.EndPeriodRange)
                    {
                        if (!_errors.ContainsKey("StartPeriodRangeAsString"))
                        {
                            _errors.Add("StartPeriodRangeAsString", "Start must be less than or equal to End. ");
                        }

                        this.StartPeriodRange = i;
                    }
                    else if (this.SpecifyPeriods && i > reversedNumberOfPeriods)
                    {
                        if (!_errors.ContainsKey("StartPeriodRangeAsString"))
                        {
                            _errors.Add("StartPeriodRangeAsString", "Start must be less than or equal to the number of " + this.InversePeriodName.ToLower() + " periods. ");
                        }

                        this.StartPeriodRange = i;
                    }
                    else
                    {
                        if (_errors.ContainsKey("StartPeriodRangeAsString"))
                        {
                            _errors.Remove("StartPeriodRangeAsString");
                        }

                        this.StartPeriodRange = i;
                        // Rewrites the text in canonical form, so " 05" becomes "5".
                        _startPeriodRangeAsString = i.ToString();
                    }
                }

                RaisePropertyChanged("StartPeriodRangeAsString");
                RaisePropertyChanged("IsOk");
            }
        }


        public int EndPeriodRange
        {
            get => _endPeriodRange;
            set
            {
                if (_endPeriodRange == value)
                {
                    return;
                }

                _endPeriodRange = value;

                RaisePropertyChanged("EndPeriodRange");
            }
        }


        public string EndPeriodRangeAsString
        {
            get => _endPeriodRangeAsString;
            set
            {
                _endPeriodRangeAsString = value;

                if (_errors.ContainsKey("EndPeriodRangeAsString"))
                {
                    _errors.Remove("EndPeriodRangeAsString");
                }

                if (string.IsNullOrEmpty(_endPeriodRangeAsString) && !this.SpecifyPeriods)
                {
                    RaisePropertyChanged("EndPeriodRangeAsString");
                    RaisePropertyChanged("IsOk");
                    return;
                }

                int i = 0;

                bool ok = int.TryParse(_endPeriodRangeAsString, out i);

                if (this.SpecifyPeriods && !ok)
                {
                    if (!_errors.ContainsKey("EndPeriodRangeAsString"))
                    {
                        _errors.Add("EndPeriodRangeAsString", "End is not a valid number.");
                    }
                }
                else
                {
                    int reversedNumberOfPeriods = GetReversedNumberOfPeriods();

                    // Mirrors Start: greater than 0, not below StartPeriodRange, not above the
                    // inverse axis's period count. Out-of-range values are still stored as
                    // EndPeriodRange.
                    if (this.SpecifyPeriods && i <= 0)
                    {
                        if (!_errors.ContainsKey("EndPeriodRangeAsString"))
                        {
                            _errors.Add("EndPeriodRangeAsString", "End must greater than 0.");
                        }
                    }
                    else if (this.SpecifyPeriods && i < this.StartPeriodRange)
                    {
                        if (!_errors.ContainsKey("EndPeriodRangeAsString"))
                        {
                            _errors.Add("EndPeriodRangeAsString", "End must be greater than or equal to Start. ");
                        }

                        this.EndPeriodRange = i;
                    }
                    else if (this.SpecifyPeriods && i > reversedNumberOfPeriods)
                    {
                        if (!_errors.ContainsKey("EndPeriodRangeAsString"))
                        {
                            _errors.Add("EndPeriodRangeAsString", "End must be less than or equal to the number of " + this.InversePeriodName.ToLower() + " periods. ");
                        }

                        this.EndPeriodRange = i;
                    }
                    else
                    {
                        if (_errors.ContainsKey("EndPeriodRangeAsString"))
                        {
                            _errors.Remove("EndPeriodRangeAsString");
                        }

                        this.EndPeriodRange = i;
                        // Normalises the accepted text to the integer's plain form.
                        _endPeriodRangeAsString = i.ToString();
                    }
                }

                RaisePropertyChanged("EndPeriodRangeAsString");
                RaisePropertyChanged("IsOk");
            }
        }


        #region local utility methods

        protected string DoubleToString(double d)
        {
            // Formats with "N" using the project's number format when project settings exist,
            // otherwise the current culture.
            if (this.ObjectManager.ProjectSettings != null)
            {
                return d.ToString("N", this.ObjectManager.ProjectSettings.DisplaySettings.NumberFormatInfo);
            }
            else
            {
                return d.ToString("N");
            }
        }

        protected bool TryStringToDouble(string s, out double d)
        {
            // With project settings, NumberStyles.Any and the project's format are used, so group
            // separators and currency symbols are accepted. Otherwise the current culture's
            // default float parsing applies.
            if (this.ObjectManager.ProjectSettings != null)
            {
                return double.TryParse(s, NumberStyles.Any, this.ObjectManager.ProjectSettings.DisplaySettings.NumberFormatInfo, out d);
            }
            else
            {
                return double.TryParse(s, out d);
            }
        }

        #endregion

        #region private fields

        private string _name;
        private GlmAddParameterOption _glmAddParameterOption;
        private GlmAddParameterIndexAdjustmentOption _glmAddParameterIndexAdjustmentOption;
        private int _numberOfDevelopmentPeriods;
        private int _numberOfExposurePeriods;
        private bool _specifyPeriods;
        private double _size;
        private string _sizeAsString;
        private int _startPeriodRange;
        private string _startPeriodRangeAsString;
        private int _endPeriodRange;
        private string _endPeriodRangeAsString;
        /// <summary>
        /// Words of the existing GLM string, read only by the name uniqueness check.
        /// </summary>
        private string[] _glmStringParts;

        #endregion
    }
}
