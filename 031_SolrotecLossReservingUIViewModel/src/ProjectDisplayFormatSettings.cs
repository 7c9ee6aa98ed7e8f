/*
 * Holds a project's number, currency, percent and date display choices and turns them into a
 * NumberFormatInfo cloned from the current culture. It pushes that format to the thread culture
 * and the date format to each ReservePro project the ObjectManager finds. The option setters
 * ignore unchanged values, raise their change notice and call UpdateProperties, which rebuilds the
 * format through BuildFormatInfo and re-raises the preview strings. Edits follow the
 * IEditableObject order: BeginEdit snapshots the object, CancelEdit copies the snapshot back
 * through the setters, and EndEdit applies the format and clears the snapshot. Serialize stores
 * the raw fields and, on load, maps stored values back onto the offered choices before rebuilding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using System.Threading;
using Prirebex.ViewModel;
using Solrotec.ReservePro.ObjectModel;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class ProjectDisplayFormatSettings : VMBase
        , IDataErrorInfo, IEditableObject, IDisplaySettingsProvider
    {
        /// <summary>
        /// Lower-case month token as kept in the settings and the date list; RowFormatDateFormatted
        /// turns it into the form held in the next constant.
        /// </summary>
        public const string DefaultFormatDate = "mm-yyyy";
        public const string DefaultFormatDateFormatted = "MM-yyyy";
        /// <summary>
        /// _previousState is the snapshot taken by BeginEdit and is null outside an edit;
        /// HasChanged, ResetState and EndEdit all key off it.
        /// </summary>
        private ProjectDisplayFormatSettings _previousState;
        private ProjectDisplayFormatSettings _currentState;

        private ProjectViewModel _projectViewModel;
        private int _nrOfDecimalPlaces;
        private int _nrOfPercentDecimalPlaces;
        private NegativeNumberPatternColor _negativeNrFormat;
        private string _currencySymbol = string.Empty;
        private string _currencySymbolPosition = string.Empty;
        private string _rowFormatDate = string.Empty;

        // the group separator may not symbol this is save in project but the visual one
        // is always hte 00.000 one
        private bool _use1000Separator;
        /// <summary>
        /// Choice lists offered for selection; Serialize checks the stored date format and the
        /// stored negative pattern against the last two of them.
        /// </summary>
        private List<int> _decimalPlacesList;
        private List<string> _currencySymbolsList;
        private List<string> _currencySymbolPositionsList;
        private List<string> _rowFormatDatesList;
        private List<NegativeNumberPatternColor> _negativeNumberPatternColorsList;
        /// <summary>
        /// Holds the negative pattern in the shape written to and read from the serializer; it is
        /// rebuilt from _negativeNrFormat before each save.
        /// </summary>
        private NumberFormatSerializer _negativeFormatSerializer = new NumberFormatSerializer();
        private bool _isRed;
        /// <summary>
        /// The working format that all preview strings are produced with; BuildFormatInfo edits
        /// this one instance in place.
        /// </summary>
        private NumberFormatInfo _numberFormatInfo;

        /// <summary>
        /// The culture's own group separators, kept so that turning Use1000Separator back on can
        /// restore them after BuildFormatInfo blanked them.
        /// </summary>
        private string _defaultNumberGroupSeparator = string.Empty;
        private string _defaultCurrencyGroupSeparator = string.Empty;
        private string _defaultPercentGroupSeparator = string.Empty;

        /// <summary>
        /// Builds a CultureInfo from the current culture's name and clones its NumberFormat, so
        /// edits here leave that format object untouched; the separators are read before any
        /// change. After setting defaults it builds the format once and waits for the project load
        /// to push dates and culture.
        /// </summary>
        public ProjectDisplayFormatSettings(ProjectViewModel viewModel)
        {
            //default settings
            _numberFormatInfo = new CultureInfo(CultureInfo.CurrentCulture.Name).NumberFormat.Clone() as NumberFormatInfo;

            // defaults from global culture settings!
            _defaultNumberGroupSeparator = _numberFormatInfo.NumberGroupSeparator;
            _defaultCurrencyGroupSeparator = _numberFormatInfo.CurrencyGroupSeparator;
            _defaultPercentGroupSeparator = _numberFormatInfo.PercentGroupSeparator;

            _projectViewModel = viewModel;

            _decimalPlacesList = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };

            // Starts as its own object, equal by Value to the first list entry.
            _negativeNrFormat = new NegativeNumberPatternColor { Label = "(1.1)", Value = "(1.1)", IsRed = false };

            // Labels repeat for the red variants, so BuildFormatInfo, which branches on Label,
            // gives both the same pattern; only Value and IsRed tell them apart.
            _negativeNumberPatternColorsList = new List<NegativeNumberPatternColor>
                                                  {
                                                      new NegativeNumberPatternColor { Label="(1.1)", Value="(1.1)", IsRed = false },
                                                      new NegativeNumberPatternColor { Label="-1.1", Value="-1.1", IsRed = false },
                                                      new NegativeNumberPatternColor { Label="1.1-", Value="1.1-", IsRed = false },
                                                      new NegativeNumberPatternColor { Label="(1.1)", Value="(1.1)red", IsRed = true },
                                                      new NegativeNumberPatternColor { Label="-1.1", Value="-1.1red", IsRed = true },
                                                      new NegativeNumberPatternColor { Label="1.1-", Value="1.1-red", IsRed = true },
                                                  };

            _currencySymbolsList = new List<String> { "$", "£", "¥", "€" };

            // ¤ marks where the symbol goes, before or after the amount; BuildFormatInfo tests for
            // the first string and treats any other value as symbol-after.
            _currencySymbolPositionsList = new List<string> { "¤1.1", "1.1¤" };

            _rowFormatDatesList = new List<string> { "mm-dd-yyyy", "mm-dd-yy", "dd-mm-yyyy", "dd-mm-yy", DefaultFormatDate, "mm-yy", "yyyy", "yy" };

            // Defaults: 3 decimals for numbers and currency, 2 for percent, dollar sign before the
            // amount, grouping on.
            _nrOfDecimalPlaces = 3;
            _nrOfPercentDecimalPlaces = 2;
            _currencySymbol = "$";
            _currencySymbolPosition = "¤1.1";

            _use1000Separator = true;

            //dates
            _rowFormatDate = DefaultFormatDate;

            BuildFormatInfo();
            
            // ProjectLoaded removes itself after running, so this hookup acts once per instance.
            ProjectViewModel.ProjectLoaded += ProjectLoaded;
        }

        #region Public properties

        public List<int> DecimalPlacesList { get { return _decimalPlacesList; } }
        public List<NegativeNumberPatternColor> NegativeNumberPatternColorsList { get { return _negativeNumberPatternColorsList; } }
        public List<string> CurrencySymbolsList { get { return _currencySymbolsList; } }
        public List<string> CurrencySymbolPositionsList { get { return _currencySymbolPositionsList; } }

        public NumberFormatInfo NumberFormatInfo => _numberFormatInfo;
        
        public List<string> RowFormatDatesList { get { return _rowFormatDatesList; } }

        public int NrOfDecimalPlaces
        {
            get => _nrOfDecimalPlaces;
            set
            {
                // Skipping equal values avoids rebuilding the format and firing notices for no
                // change; the other option setters repeat this guard.
                if (_nrOfDecimalPlaces == value) return;

                _nrOfDecimalPlaces = value;
                OnPropertyChanged(() => NrOfDecimalPlaces);
                UpdateProperties();
            }
        }

        public int NrOfPercentDecimalPlaces
        {
            get => _nrOfPercentDecimalPlaces;
            set
            {
                if (_nrOfPercentDecimalPlaces == value) return;

                _nrOfPercentDecimalPlaces = value;
                OnPropertyChanged(() => NrOfPercentDecimalPlaces);
                UpdateProperties();
            }
        }

        public bool Use1000Separator
        {
            get => _use1000Separator;
            set
            {
                if (_use1000Separator == value) return;

                _use1000Separator = value;
                OnPropertyChanged(() => Use1000Separator);
                UpdateProperties();
            }
        }

        public NegativeNumberPatternColor NegativeNumbersFormat
        {
            get => _negativeNrFormat;
            set
            {
                // NegativeNumberPatternColor declares no == operator, so this compares references,
                // and a different object with the same Value still counts as a change.
                if (_negativeNrFormat == value) return;

                _negativeNrFormat = value;
                OnPropertyChanged(() => NegativeNumbersFormat);
                UpdateProperties();
            }
        }

        public string CurrencySymbol
        {
            get => _currencySymbol;
            set
            {
                if (_currencySymbol == value) return;

                _currencySymbol = value;
                // Validation runs before the notice so the error table is current when the binding
                // re-reads the indexer.
                ValidateCurrencySymbol();
                OnPropertyChanged(() => CurrencySymbol);
                UpdateProperties();
            }
        }

        public string CurrencySymbolPosition
        {
            get => _currencySymbolPosition;
            set
            {
                if (_currencySymbolPosition == value) return;

                _currencySymbolPosition = value;
                OnPropertyChanged(() => CurrencySymbolPosition);
                UpdateProperties();
            }
        }

        public string RowFormatDate
        {
            get => _rowFormatDate;
            set
            {
                if (_rowFormatDate == value)
                    return;

                _rowFormatDate = value;
                OnPropertyChanged(() => RowFormatDate);
                UpdateProperties();
            }
        }

        /// <summary>
        /// Example: dd-mm-yy becomes dd-MM-yy, since lower-case mm means minutes in .NET format
        /// strings and MM means month.
        /// </summary>
        public string RowFormatDateFormatted => RowFormatDate.Replace("m", "M");
        
        /// <summary>
        /// Quotes each dash as a literal, e.g. mm-yyyy becomes mm'-'yyyy; this is the string handed
        /// to each project's SetDatesFormat.
        /// </summary>
        public string RowFormatDateFormattedForProject => RowFormatDate.Replace("-", "'-'");
        
        public string DateFormatString => RowFormatDateFormatted;

        /// <summary>
        /// Fixed sample values used only for the preview strings below.
        /// </summary>
        private double PositiveNumber => 1234;
        private double NegativeNumber => -1234.0;

        private double PositivePercentNumber => 0.01234;
        private double NegativePercentNumber => -0.01234;

        /// <summary>
        /// With the defaults and a culture using comma grouping and a dot decimal, this gives
        /// 1,234.000.
        /// </summary>
        public string PositiveNumberFormated => PositiveNumber.ToString("N", _numberFormatInfo);

        /// <summary>
        /// Set by BuildFormatInfo from the chosen pattern; writing it directly raises no notice,
        /// and the next rebuild overwrites it.
        /// </summary>
        public bool IsRed
        {
            get => _isRed;
            set { _isRed = value; }
        }

        /// <summary>
        /// Uses NumberNegativePattern: with the (1.1) choice and the culture above, -1234 shows as
        /// (1,234.000).
        /// </summary>
        public string NegativeNumberFormated => NegativeNumber.ToString("N", _numberFormatInfo);

        public string PositiveCurrencyFormated => PositiveNumber.ToString("C", _numberFormatInfo);

        public string NegativeCurrencyFormated => NegativeNumber.ToString("C", _numberFormatInfo);

        /// <summary>
        /// PercentPositivePattern 0 is n %, so 0.01234 at 2 decimals shows as 1.23 %.
        /// </summary>
        public string PositivePercentFormated => PositivePercentNumber.ToString("P", _numberFormatInfo);

        /// <summary>
        /// Negative percent pattern 0 is -n %, giving -1.23 %.
        /// </summary>
        public string NegativePercentFormated => NegativePercentNumber.ToString("P", _numberFormatInfo);

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Pushes the quoted date format into every ReservePro project object the ObjectManager
        /// finds, then announces DateFormatString and asks for a system refresh.
        /// </summary>
        public void UpdateDateFormat()
        {
            foreach (var p in ObjectManager.Instance.FindObjectsFromExportID(eDataObjectType.ReservePro_Project, false).Cast<ReservePro.Project>())
            {
                var project = p.GetRPProject();
                var format = RowFormatDateFormattedForProject;
                project.SetDatesFormat(format);
            }
            OnPropertyChanged("DateFormatString");
            Global.RefreshSystem();
        }

        /// <summary>
        /// Runs on project load: dates are applied before the culture is switched, and the handler
        /// detaches so later loads do not re-run it.
        /// </summary>
        private void ProjectLoaded()
        {
            UpdateDateFormat();
            UpdateCurrentThreadCulture();
            ProjectViewModel.ProjectLoaded -= ProjectLoaded;
        }

        /// <summary>
        /// Replaces the current culture with an ObservableCultureInfo of the same name unless it
        /// already is one, then sets its NumberFormat to this object's format. EndEdit looks for
        /// that observable culture to announce format changes.
        /// </summary>
        public void UpdateCurrentThreadCulture()
        {
            int threadId = Thread.CurrentThread.ManagedThreadId;
            if (!(CultureInfo.CurrentCulture is ObservableCultureInfo))
            {
                CultureInfo.CurrentCulture = new ObservableCultureInfo(CultureInfo.CurrentCulture.Name);
            }
            CultureInfo.CurrentCulture.NumberFormat = _numberFormatInfo;
        }

        /// <summary>
        /// Derives every NumberFormatInfo field these settings drive from the current property
        /// values; it changes only _numberFormatInfo and IsRed. It runs on construction, through
        /// UpdateProperties and UpdatePropertiesForBatch, and in EndEdit.
        /// </summary>
        private void BuildFormatInfo()
        {
            //group separator
            if (!Use1000Separator)
            {
                _numberFormatInfo.NumberGroupSeparator = "";
                _numberFormatInfo.CurrencyGroupSeparator = "";
                _numberFormatInfo.PercentGroupSeparator = "";
            }
            else
            {
                _numberFormatInfo.NumberGroupSeparator = _defaultNumberGroupSeparator;
                _numberFormatInfo.CurrencyGroupSeparator = _defaultCurrencyGroupSeparator;
                // Some cultures have an empty percent separator; falling back to the number
                // separator keeps percent grouping in line with numbers.
                if (_defaultPercentGroupSeparator == "")
                {
                    _numberFormatInfo.PercentGroupSeparator = _defaultNumberGroupSeparator;
                }
                else
                {
                    _numberFormatInfo.PercentGroupSeparator = _defaultPercentGroupSeparator;
                }
            }

            //decimals
            _numberFormatInfo.NumberDecimalDigits = NrOfDecimalPlaces;
            // Currency shares the number decimal count; only percent has its own.
            _numberFormatInfo.CurrencyDecimalDigits = NrOfDecimalPlaces;
            _numberFormatInfo.PercentDecimalDigits = NrOfPercentDecimalPlaces;

            //currency symbol
            _numberFormatInfo.CurrencySymbol = _currencySymbol;

            // currency positive format

            if (_currencySymbolPosition == "¤1.1")
            {
                _numberFormatInfo.CurrencyPositivePattern = 2;//"$n" $1.1 
                // The negative currency pattern is chosen by Label, so red and plain variants get
                // the same layout; e.g. (1.1) with the symbol first yields ($1,234.000).
                if (NegativeNumbersFormat.Label == "(1.1)")
                    _numberFormatInfo.CurrencyNegativePattern = 14;//"($n)" ($1.1) 
                else if (NegativeNumbersFormat.Label == "-1.1")
                    _numberFormatInfo.CurrencyNegativePattern = 12;//"$-n" -$1.1 
                else
                    _numberFormatInfo.CurrencyNegativePattern = 11;//"$n-" $1.1- 
            }
            else
            {
                // Any position value other than ¤1.1 lands here and puts the symbol after the
                // amount.
                _numberFormatInfo.CurrencyPositivePattern = 3;//"n$" 1.1$
                if (NegativeNumbersFormat.Label == "(1.1)")
                    _numberFormatInfo.CurrencyNegativePattern = 15;//"(n$)" (1.1$) 
                else if (NegativeNumbersFormat.Label == "-1.1")
                    _numberFormatInfo.CurrencyNegativePattern = 8;//"-n$" -1.1$ 
                else
                    _numberFormatInfo.CurrencyNegativePattern = 13;//"n-$" 1.1-$ 
            }

            // Percent patterns are fixed at 0 whatever the negative choice, so negative
            // percentages always show with a leading minus.
            _numberFormatInfo.PercentPositivePattern = 0;
            _numberFormatInfo.PercentNegativePattern = 0;

            // negative number format;
            // (1.1), -1.1, 1.1-
            // the red color shallnot be considered now;
            if (NegativeNumbersFormat.Label == "(1.1)")
                _numberFormatInfo.NumberNegativePattern = 0;
            else if (NegativeNumbersFormat.Label == "-1.1")
                _numberFormatInfo.NumberNegativePattern = 1;
            else
                _numberFormatInfo.NumberNegativePattern = 3;

            // Colour is not part of NumberFormatInfo, so it is exposed separately.
            IsRed = NegativeNumbersFormat.IsRed;

        }

        /// <summary>
        /// When ObjectManager.isFromAutomation is true nothing is rebuilt or announced. Otherwise
        /// the format is rebuilt and every preview, IsRed and HasChanged are re-raised, since these
        /// have no setters that would raise notices.
        /// </summary>
        public void UpdateProperties()
        {
            if (ObjectManager.isFromAutomation == false)
            {
                BuildFormatInfo();

                OnPropertyChanged(() => PositiveNumberFormated);
                OnPropertyChanged(() => NegativeNumberFormated);
                OnPropertyChanged(() => PositiveCurrencyFormated);
                OnPropertyChanged(() => NegativeCurrencyFormated);
                OnPropertyChanged(() => PositivePercentFormated);
                OnPropertyChanged(() => NegativePercentFormated);
                OnPropertyChanged(() => IsRed);
                OnPropertyChanged(() => HasChanged);
            }
        }

        /// <summary>
        /// Rebuilds the format without the automation check and raises no notices.
        /// </summary>
        public void UpdatePropertiesForBatch()
        {
            BuildFormatInfo();
        }

        #endregion Public methods

        #region IDataErrorInfo interface

        public string Error { get { return string.Empty; } }

        /// <summary>
        /// Returns the stored message for a property, or null when it has none, which
        /// IDataErrorInfo treats as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string msg = null;
                if (_errors.ContainsKey(columnName))
                    msg = _errors[columnName];
                return msg;
            }
        }

        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <summary>
        /// Keeps at most one message under CurrencySymbol: the old one is removed and a new one
        /// added only for more than 4 characters, so five characters gives an error and four clears
        /// it. A null symbol returns before the table is touched.
        /// </summary>
        private void ValidateCurrencySymbol()
        {
            string msg = null;
            if (CurrencySymbol == null) return;
            if (CurrencySymbol.Length > 4)
                msg = "Please enter no more than 4 characters.";

            if (_errors.ContainsKey("CurrencySymbol"))
                _errors.Remove("CurrencySymbol");

            if (msg != null)
                _errors.Add("CurrencySymbol", msg);

            OnPropertyChanged(() => CurrencySymbol);
        }

        #endregion IDataErrorInfo interface

        #region IEditableObject interface

        /// <summary>
        /// MemberwiseClone is shallow, so the snapshot shares the lists and the NumberFormatInfo
        /// object with this instance; only field values and references are frozen.
        /// </summary>
        public void BeginEdit()
        {
            _previousState = this.MemberwiseClone() as ProjectDisplayFormatSettings;
        }

        public void CancelEdit()
        {
            ResetState();
        }

        /// <summary>
        /// Rebuilds the format and pushes dates; only when an edit was open does it also refresh
        /// labels and tell the observable culture its format changed. Clearing the snapshot before
        /// UpdateProperties makes HasChanged report false in the notice it raises.
        /// </summary>
        public void EndEdit()
        {
            BuildFormatInfo();
            UpdateDateFormat();
            if (_previousState != null)
            {
                ObjectManager.Instance.RefreshLabels();
                var observableCultureInfo = CultureInfo.CurrentCulture as ObservableCultureInfo;
                if (observableCultureInfo != null)
                {
                    observableCultureInfo.NotifyNumberFormatChanged();
                }
            }
            _previousState = null;
            UpdateProperties();
        }

        #endregion IEditableObject interface

        /// <summary>
        /// Restores by reflection: each public instance property declared on this class that has a
        /// public setter is read from the snapshot and written through that setter, so each write
        /// fires the usual notices and rebuilds. Read-only ones such as the previews are skipped,
        /// and the order follows GetProperties, which .NET does not fix.
        /// </summary>
        private void ResetState()
        {
            if (_previousState != null)
            {
                var allProperties = this.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).Where(
                    p => p.DeclaringType == typeof(ProjectDisplayFormatSettings)
                ).ToList();
                
                foreach (var p in allProperties)
                {
                    var getter = p.GetGetMethod();
                    var setter = p.GetSetMethod();
                    if (setter != null)
                    {
                        var dolares = getter.Invoke(_previousState, null);
                        setter.Invoke(this, new object[]{dolares});
                    }
                }
            }
            _previousState = null;
        }

        /// <summary>
        /// True only during an edit, and then only when some field compared by Equals differs from
        /// the snapshot.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                if (_previousState == null)
                    return false;
                return !this.Equals(_previousState);
            }
        }

        /// <summary>
        /// Plain carrier for the negative pattern so it is written under its own keys; it holds no
        /// link to the list entries.
        /// </summary>
        class NumberFormatSerializer : ISpecialSerializer
        {
            public void Serialize(Serializer serializer, bool isLoading)
            {
                serializer.Serialize(() => this.Label, "Label");
                serializer.Serialize(() => this.Value, "Value");
                serializer.Serialize(() => this.IsRed, "IsRed");
            }
            public string Value { get; set; }
            public string Label { get; set; }
            public bool IsRed { get; set; }
        }

        /// <summary>
        /// Reads or writes fields directly under fixed key names, bypassing the setters, so no
        /// notices fire mid-load. On save the negative pattern is copied into the carrier first; on
        /// load the carrier is read first and then matched back.
        /// </summary>
        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => this._nrOfDecimalPlaces, "NrOfDecimalPlaces");
            serializer.Serialize(() => this._nrOfPercentDecimalPlaces, "NrOfPercentDecimalPlaces");
            serializer.Serialize(() => this._use1000Separator, "Use1000Separator");
            if (!isLoading)
                _negativeFormatSerializer = new NumberFormatSerializer { Label = _negativeNrFormat.Label, Value = _negativeNrFormat.Value, IsRed = _negativeNrFormat.IsRed };
            serializer.Serialize(() => this._negativeFormatSerializer, "NegativeNumbersFormat");
            if (isLoading)
            {
                // Matching by Value yields the list's own object; an unknown or missing value
                // falls back to the first entry, (1.1) without red.
                _negativeNrFormat = _negativeNumberPatternColorsList.FirstOrDefault(p => p.Value == _negativeFormatSerializer.Value)
                    ?? _negativeNumberPatternColorsList[0];
            }

            serializer.Serialize(() => this._currencySymbol, "CurrencySymbol");
            serializer.Serialize(() => this._currencySymbolPosition, "CurrencySymbolPosition");

            serializer.Serialize(() => this._rowFormatDate, "RowFormatDate");

            if (isLoading)
            {
                // some consistency checks:
                if (!this.RowFormatDatesList.Contains(this._rowFormatDate))
                    this._rowFormatDate = DefaultFormatDate;

                // update all derivded format settings
                UpdateProperties();
            }
        }

        /// <summary>
        /// One negative-number choice: Label is the sample shown and drives the patterns, Value
        /// identifies the choice and is the field that load matches on, and IsRed flags the colour.
        /// </summary>
        public class NegativeNumberPatternColor
        {
            private string _label;
            private string _value;
            private bool _isRed;

            public NegativeNumberPatternColor()
            {
                this._label = string.Empty;
                this._value = string.Empty;
                this._isRed = false;
            }

            public string Label
            {
                get { return this._label; }
                set { this._label = value; }
            }
            public string Value
            {
                get { return this._value; }
                set { this._value = value; }
            }
            public bool IsRed
            {
                get { return this._isRed; }
                set { this._isRed = value; }
            }

            /// <summary>
            /// Two choices are equal when their Value strings match, so (1.1) and (1.1)red differ;
            /// GetHashCode hashes the same field to stay consistent.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                { return false; }
                if (!(obj is NegativeNumberPatternColor))
                { return false; }
                return (this.Value == ((NegativeNumberPatternColor)obj).Value);
            }

            public override int GetHashCode()
            {
                return this.Value.GetHashCode();
            }

        }

        /// <summary>
        /// Compares every stored setting, including the red flag, but not the preview strings or
        /// the format object; HasChanged uses it against the snapshot.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var theOther = obj as ProjectDisplayFormatSettings;
            if (theOther == null)
                return false;
            if (this._currencySymbol != theOther._currencySymbol)
            { return false; }
            if (this._currencySymbolPosition != theOther._currencySymbolPosition)
            { return false; }
            if (this._isRed != theOther._isRed)
            { return false; }
            if (!this._negativeNrFormat.Equals(theOther._negativeNrFormat))
            { return false; }
            if (this._nrOfDecimalPlaces != theOther._nrOfDecimalPlaces)
            { return false; }
            if (this._nrOfPercentDecimalPlaces != theOther._nrOfPercentDecimalPlaces)
            { return false; }
            if (this._use1000Separator != theOther._use1000Separator)
            { return false; }
            if (this._rowFormatDate != theOther._rowFormatDate)
            { return false; }
            return true;
        }
    }
}
