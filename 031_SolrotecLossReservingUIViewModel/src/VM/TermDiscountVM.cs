/*
 * A WPF view model holding an editable table of term discount rows (period, month, rate, plus
 * simulation columns), the option lists for period spacing, currency and liquidity premium, and a
 * label describing which rate set is shown. Grid events arrive as string commands through
 * TermDiscountCommand and are dispatched by TermDiscountAction: the edit-ending command snapshots
 * the selected row, and the following current-cell-changed command compares it, checks month
 * ordering and marks the list as changed. Rows are read and written as matrix strings through
 * TermStructure and LobAggr_discFactors, which pad the list with placeholder rows (Month -1, Rate
 * NaN) as needed. Serialize lists the persisted members with fixed keys. Value converters follow
 * for binding: enum to bool, an enabling multi-converter, and percent, number and integer
 * formatters that read display settings from a service-located ProjectController.
 */
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Infrastructure;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.ViewModel.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Prirebex.Model;
using System.Collections.ObjectModel;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class TermDiscountVM : BindableBase, ISpecialSerializer
    {
        #region Widget properties
        /// <summary>
        /// Upper bound on table rows, exposed to the view through MaxTermDiscountRows.
        /// </summary>
        private const int MAX_PERIODS = 75;
        public ICommand TermDiscountCommand { get; private set; }
        /// <summary>
        /// Rows of the table; a row with Month below zero is a blank placeholder, and TermStructure
        /// stops at the first such row, so filled rows are expected to be contiguous from the top.
        /// </summary>
        private IList<TermDiscount> _TermDiscountList;
        public IList<TermDiscount> TermDiscountList
        {
            get { return _TermDiscountList; }
            set
            {
                _TermDiscountList = value;
                OnPropertyChanged(() => this.TermDiscountList);
            }
        }

        private IList<TermDiscount> _originalDiscountList = null;
        public IList<TermDiscount> OriginalDiscountList
        {
            // Until something is assigned, this returns the live TermDiscountList instance itself,
            // not a copy, so edits to the table show up here too.
            get
            {
                if (_originalDiscountList == null)
                    return _TermDiscountList; 
                return _originalDiscountList;
            }
            set
            {
                _originalDiscountList = value;
            }
        }
        

        /// <summary>
        /// Clears the flag that makes ViewedRatesState append " (Adjusted)"; it raises no property
        /// change, so the shown label updates only when ViewedRatesState is notified elsewhere.
        /// </summary>
        public void ResetHasTermDiscountListChanged()
        {
            HasTermDiscountListChanged = false;
        }

        private int _TermDiscountListSelectedIndex;
        public int TermDiscountListSelectedIndex 
        {
            get { return _TermDiscountListSelectedIndex; }
            set
            {
                this._TermDiscountListSelectedIndex = value;
                OnPropertyChanged(() => this.TermDiscountListSelectedIndex);
            }
        }

        /// <summary>
        /// Starts true and is recomputed after each completed cell edit; the setter notifies only
        /// when the value actually changes.
        /// </summary>
        private bool _IsTermDiscountListValid = true;
        public bool IsTermDiscountListValid 
        {   
            get { return _IsTermDiscountListValid; }
            set
            {
                if (this._IsTermDiscountListValid != value)
                {
                    this._IsTermDiscountListValid = value;
                 
                    OnPropertyChanged(() => this.IsTermDiscountListValid);
                }
            }
        }

        public int MaxTermDiscountRows
        {
            get
            {
                return MAX_PERIODS;
            }
        }

        public string LastSavedRate { get; set; }

        public string OriginalViewRate { get; set; }

        /// <summary>
        /// Label fragments: ViewRate refuses to store the two generated labels, and _ADJ is the
        /// suffix marking rates the user has edited.
        /// </summary>
        private const string _PREFIX = "Annual Rate = ";

        private const string _MANUAL = "Manually Entered Rates";

        private const string _ADJ = " (Adjusted)";

        /// <summary>
        /// Captured by ResetToDefault from GetAnualRate and shown in the generated label with
        /// format P1, so 0.05 reads "5.0%" under an en-US culture.
        /// </summary>
        internal double AnnualRate;

        private string _viewedRate;
        public string ViewRate
        {
            //see ViewedRatesState for ' (Adjusted) below
            get { return _viewedRate ?? string.Empty; }
            // Only a real rate-set name is kept: "Set A (Adjusted)" is stored as "Set A", while
            // "Annual Rate = 5.0%" or "Manually Entered Rates" is stored as empty. It notifies
            // ViewedRatesState rather than ViewRate.
            set
            {
                if (value == null)
                    _viewedRate = string.Empty;
                else
                    _viewedRate = value.StartsWith(_PREFIX) || value == _MANUAL ? string.Empty : value.Replace(_ADJ, "");
                OnPropertyChanged(() => ViewedRatesState);
            }
        }

        /// <summary>
        /// Label built from the stored name, the change flag and the rates state. In the default
        /// state: edited with no name gives "Manually Entered Rates", edited with a name gives "Set
        /// A (Adjusted)", unedited with no name gives "Annual Rate = 5.0%", and unedited with a
        /// name gives the name alone.
        /// </summary>
        public string ViewedRatesState
        {
            get
            {
                var sb = new StringBuilder();
                
                // Any non-default rates state skips the generated labels; with no stored name the
                // result is then "" or " (Adjusted)".
                if (TermDiscountRatesState != default(TermDiscountRatesState))
                {
                    string tmp = string.Empty;
                    if (HasTermDiscountListChanged)
                        tmp += _ADJ;

                    return _viewedRate + tmp; 
                }
                
                if (HasTermDiscountListChanged)
                {
                    if (String.IsNullOrWhiteSpace(_viewedRate))
                        sb.Append(_MANUAL);
                    else
                        return _viewedRate + _ADJ;
                }
                else
                {
                    if (String.IsNullOrWhiteSpace(_viewedRate))
                        sb.Append(_PREFIX).Append(AnnualRate.ToString("P1"));
                    else
                        return _viewedRate;
                }
                
                return sb.ToString();
            }
        }

        /// <summary>
        /// Same value as ViewedRatesState; it raises no change notification of its own.
        /// </summary>
        public string SavedRatesState
        {
            get
            {
                return ViewedRatesState;
            }
        }   

        /// <summary>
        /// Starts as Manual; the setter notifies only on an actual change.
        /// </summary>
        private TermDiscountMode _TermDiscountMode = TermDiscountMode.Manual;
        public TermDiscountMode TermDiscountMode 
        {   
            get { return _TermDiscountMode; }
            set
            {
                if (this._TermDiscountMode != value)
                {
                    this._TermDiscountMode = value;
                    OnPropertyChanged(() => this.TermDiscountMode);
                }
            }
        }

        /// <summary>
        /// Month spacing per choice; BeginEditTermDiscount adds the selected entry's
        /// PeriodIncrements to the previous row's Month.
        /// </summary>
        public IList<DefaultPeriod> DefaultPeriodList { get; private set; }

        private int _DefaultPeriodListSelectedIndex;
        public int DefaultPeriodListSelectedIndex
        {
            get { return _DefaultPeriodListSelectedIndex; }
            set
            {
                this._DefaultPeriodListSelectedIndex = value;
                OnPropertyChanged(() => this.DefaultPeriodListSelectedIndex);
            }
        }

        IList<CurrencyOption> _CurrencyOptionList;
        public IList<CurrencyOption> CurrencyOptionList
        {   
            get { return _CurrencyOptionList; }
            private set
            {
                _CurrencyOptionList = value;
                OnPropertyChanged(() => this.CurrencyOptionList);
            }
        }

        private int _CurrencyOptionListSelectedIndex;
        public int CurrencyOptionListSelectedIndex
        {
            get { return _CurrencyOptionListSelectedIndex; }
            set
            {
                this._CurrencyOptionListSelectedIndex = value;
                OnPropertyChanged(() => this.CurrencyOptionListSelectedIndex);
            }
        }

        /// <summary>
        /// The setter replaces the whole collection and notifies, so bindings pick up the new
        /// instance.
        /// </summary>
        public ObservableCollection<CurrencyRate> CurrencyRates
        {
            get
            {
                return _currencyRates;
            }
            set
            {
                _currencyRates = value;
                OnPropertyChanged(() => this.CurrencyRates);
            }
        }

        public ObservableCollection<TableElement> TableList
        {
            get
            {
                return _tableList;
            }
            set
            {
                _tableList = value;
                OnPropertyChanged(() => this.TableList);
            }
        }

        public IList<LiquidityPremiumOption> LiquidityPremiumOptionList { get; private set; }

        private int _LiquidityPremiumOptionListSelectedIndex;
        public int LiquidityPremiumOptionListSelectedIndex
        {
            get { return _LiquidityPremiumOptionListSelectedIndex; }
            set
            {
                this._LiquidityPremiumOptionListSelectedIndex = value;
                OnPropertyChanged(() => this.LiquidityPremiumOptionListSelectedIndex);
            }
        }

        private ObservableCollection<CurrencyRate> _currencyRates = new ObservableCollection<CurrencyRate>() { };

        private ObservableCollection<TableElement> _tableList = new ObservableCollection<TableElement>() { };

        /// <summary>
        /// Persisted by Serialize; as a plain field it raises no change notification.
        /// </summary>
        public string Currency = "";
        #endregion

        #region Results properties

        #region Term Structure

        /// <summary>
        /// Getter emits one [Period, Month, Rate] triple per row up to the first blank row; the
        /// default table gives {1, 0, 0.05} and {2, 12, 0.05}. An empty or null list gives an empty
        /// string.
        /// </summary>
        internal string TermStructure
        {
            get
            {
                if (TermDiscountList == null || TermDiscountList.Count == 0)
                    return string.Empty;

                return TermDiscountList
                        .TakeWhile(d => d.Month >= 0 )
                        .Select(d => new[] { (double)d.Period, (double)d.Month, (double)d.Rate })
                        .N_ToMatrixString();
            }
            // Loads into the existing rows rather than replacing the list, so rows beyond those in
            // the string are left as they were.
            set
            {
                LoadTermStructure(value);
            }
        }

        #endregion

        private string _LobAggr_discFactors;
        public string LobAggr_discFactors
        {
            get { return _LobAggr_discFactors; }
            // Copies the simulation columns into the rows before keeping the string; the getter
            // returns that string as received, not one rebuilt from the rows.
            set
            {
                LoadDiscFactors(value);
                _LobAggr_discFactors = value;
            }
        }

        #endregion
       

        #region Constructors

        /// <summary>
        /// Builds the fixed option lists and then the two default rows; at this point
        /// ProjectSettingsVM is still null, so the default rate is 0.05.
        /// </summary>
        public TermDiscountVM()
        {
            this.DefaultPeriodList = new List<DefaultPeriod>() 
                    { new DefaultPeriod{ Period = "Annual", PeriodIncrements = 12 }
                    , new DefaultPeriod{ Period = "Semi-Annual", PeriodIncrements = 6 }
                    , new DefaultPeriod{ Period = "Quarterly", PeriodIncrements = 3 }
                    , new DefaultPeriod{ Period = "Monthly", PeriodIncrements = 1 } 
            };

            // Data holds the currency code and Display the text shown in the list.
            var cList = new List<CurrencyOption>() {
                new CurrencyOption { Data = "EUR", Display = "Euro" },
                new CurrencyOption { Data = "GBP", Display = "British Pound" },
                new CurrencyOption { Data = "USD", Display = "US Dollar" },
                new CurrencyOption { Data = "JPY", Display = "Japanese Yen" },
                new CurrencyOption { Data = "CHF", Display = "Swiss Franc" },
                new CurrencyOption { Data = "SEK", Display = "SEK" },
                new CurrencyOption { Data = "DKK", Display = "Danish Kroner" },
                new CurrencyOption { Data = "CZK", Display = "CZK" },
                new CurrencyOption { Data = "NOK", Display = "NOK" },
                new CurrencyOption { Data = "PLN", Display = "PLN" }, 
                new CurrencyOption { Data = "HUF", Display = "HUF" }, 
                new CurrencyOption { Data = "BGN", Display = "BGN" }, 
                new CurrencyOption { Data = "RON", Display = "RON" }, 
                new CurrencyOption { Data = "TRY", Display = "TRY" }, 
                new CurrencyOption { Data = "ISK", Display = "ISK" }, 
                new CurrencyOption { Data = "LVL", Display = "LVL" }, 
                new CurrencyOption { Data = "LTL", Display = "LTL" }, 
                new CurrencyOption { Data = "EEK", Display = "EEK" }, 
            };

            // Each option carries a CSV file name; nothing in this class opens those files.
            this.LiquidityPremiumOptionList = new List<LiquidityPremiumOption>()
            {
                new LiquidityPremiumOption { Option = "Without Liquidity Premium", FileName="TermRates_WOLP.csv" },
                new LiquidityPremiumOption { Option = "With Liquidity Premium", FileName ="TermRates_WLP.csv" }
            };

            // The command parameter is a string naming the grid event; TermDiscountAction
            // dispatches on it.
            this.TermDiscountCommand = new DelegateCommand<string>(TermDiscountAction);
            this.CurrencyOptionList = cList;

            ResetToDefault(); 

            TableList = new ObservableCollection<TableElement>();

            CurrencyRates = new  ObservableCollection<CurrencyRate>();
        }

        public ProjectSettings ProjectSettingsVM { get; set; }

        /// <summary>
        /// this() runs first, so the default rows and AnnualRate are built with 0.05 before the
        /// project settings are attached; their DiscountRate applies only from the next reset or
        /// row prefill.
        /// </summary>
        public TermDiscountVM(ProjectSettings projectSettings)
            : this()
        {
            ProjectSettingsVM = projectSettings;
        }
        #endregion

        #region Commands
        
        /// <summary>
        /// Left at its default value, it lets ViewedRatesState build the generated labels; the
        /// "Default" command sets it to ResetRates.
        /// </summary>
        internal TermDiscountRatesState TermDiscountRatesState;//TO SERIALIZE

        /// <summary>
        /// Set by the first real cell change and cleared by Copy, Default and
        /// ResetHasTermDiscountListChanged; it drives the " (Adjusted)" suffix. Once set, later
        /// edits skip the comparison and the simulation reset.
        /// </summary>
        internal bool HasTermDiscountListChanged;

        /// <summary>
        /// The flag and snapshot below are filled by CellEditEndingTermDiscount and consumed by the
        /// next CurrentCellChangedTermDiscount.
        /// </summary>
        private bool _isCellEditEndingTermDiscount;

        private TermDiscount _TermDiscountBeforeEdit;

        internal void TermDiscountAction(string command)
        {
            // Unknown command strings are ignored. Copy and Default both clear the change flag and
            // refresh the label.
            switch (command)
            {
                case "Copy":
                    CopyFromExcel();
                    HasTermDiscountListChanged = false;
                    OnPropertyChanged(() => ViewedRatesState);
                    break;
                case "Default":
                    ResetToDefault(); 
                    TermDiscountRatesState = TermDiscountRatesState.ResetRates;
                    HasTermDiscountListChanged = false;
                    OnPropertyChanged(() => ViewedRatesState);
                    break;
                case "BeginEditTermDiscount":
                    BeginEditTermDiscount();
                    break;
                case "CellEditEndingTermDiscount":
                    CellEditEndingTermDiscount();
                    break;
                case "CurrentCellChangedTermDiscount":
                    CurrentCellChangedTermDiscount();
                    break;
                default:
                    break;
            }
           
        }

        /// <summary>
        /// When editing starts on the first blank row directly below a filled row, the row is
        /// prefilled: previous Month 12 with Quarterly spacing (3) at index 2 gives Period 3, Month
        /// 15 and the current annual rate. Blank rows further down are not prefilled. The selected
        /// index must be inside the list.
        /// </summary>
        private void BeginEditTermDiscount()
        {
            if(_TermDiscountList[this._TermDiscountListSelectedIndex].Month < 0 
                && _TermDiscountListSelectedIndex > 0 
                && _TermDiscountList[_TermDiscountListSelectedIndex - 1].Month >= 0 )
            {
                _TermDiscountList[this._TermDiscountListSelectedIndex].Period = _TermDiscountListSelectedIndex + 1;
                _TermDiscountList[this._TermDiscountListSelectedIndex].Month = TermDiscountList[_TermDiscountListSelectedIndex - 1].Month + DefaultPeriodList[DefaultPeriodListSelectedIndex].PeriodIncrements;
                _TermDiscountList[this._TermDiscountListSelectedIndex].Rate = GetAnualRate(); 
            }
        }

        /// <summary>
        /// Returns 0.05 when there are no project settings or their DiscountRate is exactly zero,
        /// otherwise that rate; it is read live on each call, unlike AnnualRate.
        /// </summary>
        private double GetAnualRate()
        {
            return this.ProjectSettingsVM == null || this.ProjectSettingsVM.DiscountRate.Equals(0d) 
                    ? 0.05 //we set the default value if we don't have one in the project settings
                    : this.ProjectSettingsVM.DiscountRate ;
        }

        /// <summary>
        /// Takes a clone of the selected row as it stands when this command arrives, for the next
        /// current-cell-changed command to compare against.
        /// </summary>
        private void CellEditEndingTermDiscount()
        {
            _isCellEditEndingTermDiscount = true;
            _TermDiscountBeforeEdit = _TermDiscountList[this._TermDiscountListSelectedIndex].GetClone();
        }

        private void CurrentCellChangedTermDiscount()
        {
            // Without a preceding edit-ending command, a cell change is only navigation and
            // nothing is checked.
            if (_isCellEditEndingTermDiscount)
            {
                _isCellEditEndingTermDiscount = false;

                // TermDiscount.Equals decides whether the edit counted as a change.
                if (!HasTermDiscountListChanged && !_TermDiscountList[this._TermDiscountListSelectedIndex].Equals(_TermDiscountBeforeEdit))
                {
                    HasTermDiscountListChanged = true;
                    OnPropertyChanged(() => ViewedRatesState);
                    
                    // Simulation columns are only cleared when row 0 holds a simulated month,
                    // meaning loaded results exist.
                    if(!double.IsNaN(_TermDiscountList[0].MonthSimulation))
                    {
                        //a manual change resets the Simulation values
                        foreach (var item in TermDiscountList)
                        {
                            item.MonthSimulation = double.NaN;
                            item.RateSimulation = double.NaN;
                            item.FactorSimulation = double.NaN;
                        }
                    }
                }

                // The first row is pinned to month 0 whatever was typed.
                if (TermDiscountListSelectedIndex == 0 && TermDiscountList[TermDiscountListSelectedIndex].Month != 0)
                {
                    TermDiscountList[TermDiscountListSelectedIndex].Month = 0;
                }

                // Entering a negative month blanks this row and every row below it, keeping filled
                // rows contiguous.
                if (TermDiscountList[this._TermDiscountListSelectedIndex].Month < 0) //When we editing a down the row after a valid value
                {
                    for (int i = _TermDiscountListSelectedIndex; i < TermDiscountList.Count; i++)
                    {
                        TermDiscountList[i].Month = -1;
                        TermDiscountList[i].MonthError = null;
                        TermDiscountList[i].Rate = double.NaN;
                    }
                }
                else if (_TermDiscountList[this._TermDiscountListSelectedIndex].Month >= 0 
                        && _TermDiscountListSelectedIndex > 0 
                        && _TermDiscountList[this._TermDiscountListSelectedIndex - 1].Month < 0 ) //above there is a invalid value
                {
                    _TermDiscountList[this._TermDiscountListSelectedIndex].Month = -1;
                    _TermDiscountList[this._TermDiscountListSelectedIndex].MonthError = null;
                    _TermDiscountList[this._TermDiscountListSelectedIndex].Rate = double.NaN;
                }
                else if( _TermDiscountListSelectedIndex > 0 && _TermDiscountList[this._TermDiscountListSelectedIndex].Month <= _TermDiscountList[this._TermDiscountListSelectedIndex - 1].Month) //current value is not in ascending order
                {
                    if (_TermDiscountList[this._TermDiscountListSelectedIndex].MonthError != "Error")
                    {
                        _TermDiscountList[this._TermDiscountListSelectedIndex].MonthError = "Error";
                        _TermDiscountList[this._TermDiscountListSelectedIndex].Month = _TermDiscountList[this._TermDiscountListSelectedIndex].Month;// force refresh
                    }
                }
                else if (_TermDiscountList[this._TermDiscountListSelectedIndex].MonthError != null)
                {
                    _TermDiscountList[this._TermDiscountListSelectedIndex].MonthError = null;
                    _TermDiscountList[this._TermDiscountListSelectedIndex].Month = _TermDiscountList[this._TermDiscountListSelectedIndex].Month;// force refresh
                }

                // Checks every row, so an error left in another row keeps the list invalid after a
                // good edit here.
                IsTermDiscountListValid =   _TermDiscountList.Any(termDiscount => termDiscount.MonthError == "Error")
                                            ? false
                                            : true;
            }
        }
        #endregion

        #region Other Methods

        /// <summary>
        /// Puts the same row objects into a new List and assigns it, which raises the
        /// TermDiscountList change so the grid rebinds; the rows themselves are not copied.
        /// </summary>
        private void CopyFromExcel()
        {
            IList<TermDiscount> copiedList = new List<TermDiscount>();
            copiedList = TermDiscountList.ToList();
            TermDiscountList = copiedList;
            TermDiscountListSelectedIndex = 0;
        }

        /// <summary>
        /// Replaces the list with two rows, months 0 and 12, at the current annual rate and with
        /// NaN simulation columns; while OriginalDiscountList is unassigned it follows this new
        /// instance.
        /// </summary>
        private void ResetToDefault()
        {
            AnnualRate = GetAnualRate();

            var defaultList = new List<TermDiscount>() 
            { 
                new TermDiscount { Period = 1, Month = 0, Rate = AnnualRate, MonthSimulation = Double.NaN, RateSimulation = Double.NaN, FactorSimulation = Double.NaN}, 
                new TermDiscount { Period = 2, Month = 12, Rate = AnnualRate, MonthSimulation = Double.NaN, RateSimulation = Double.NaN, FactorSimulation = Double.NaN},
            };

            TermDiscountList = defaultList;

            TermDiscountListSelectedIndex = 0;
        }

        /// <summary>
        /// Pads the list with placeholder rows up to AtIndex: with 2 rows and AtIndex 4, rows with
        /// Period 3, 4 and 5 are added. Adding rows raises no TermDiscountList change.
        /// </summary>
        private TermDiscount GetElement(int AtIndex)
        {
            if (AtIndex >= TermDiscountList.Count)
            {
                for (int i = TermDiscountList.Count; i <= AtIndex; i++)
                {
                    var td = new TermDiscount();
                    td.Period = i + 1;
                    td.Month = -1;
                    td.Rate = Double.NaN;
                    TermDiscountList.Add(td);
                }
            }

            return TermDiscountList.ElementAt(AtIndex);
        }

        /// <summary>
        /// Columns are Period, Month and Rate. Rows whose month is NaN are skipped, so their
        /// existing rows keep their values; a negative month becomes -1 and a fractional one is
        /// truncated (12.7 gives 12). An unparsable string leaves the rows unchanged.
        /// </summary>
        private void LoadTermStructure(string TermStructure)
        {
            var ts = SyvaLio.CalsavexMatlabFormatConversions.DoubleMatrixFromString(TermStructure);
            if (ts != null)
            {
                int termStrLength = ts.GetLength(0);
                for (int i = 0; i < termStrLength; i++)
                {
                    if (!Double.IsNaN(ts[i, 1]))
                    {
                        var TermDiscount = GetElement(i);
                        TermDiscount.Period = (int)ts[i, 0];
                        TermDiscount.Month = (Double.IsNaN(ts[i, 1]) || ts[i, 1] < 0) ? -1 : (int)ts[i, 1];
                        TermDiscount.Rate = ts[i, 2];
                    }
                }
            }
        }

        /// <summary>
        /// Columns are simulated month, rate and factor; every matrix row is copied, NaN included,
        /// padding the list if the matrix is longer.
        /// </summary>
        private void LoadDiscFactors(string DiscFactors)
        {
            var df = SyvaLio.CalsavexMatlabFormatConversions.DoubleMatrixFromString(DiscFactors);
            if (df != null)
            {
                int discFactorsLength = df.GetLength(0);
                for (int i = 0; i < discFactorsLength; i++)
                {
                    var termDiscount = GetElement(i);
                    termDiscount.MonthSimulation = df[i, 0];
                    termDiscount.RateSimulation = df[i, 1];
                    termDiscount.FactorSimulation = df[i, 2];
                }
            }
        }
        #endregion

        /// <summary>
        /// Everything is shared with the source except the command, which is rebound so it acts on
        /// the clone, and the rows, which are cloned one by one; option lists, collections and
        /// ProjectSettingsVM remain shared.
        /// </summary>
        public TermDiscountVM GetClone()
        {
            var clone = base.MemberwiseClone() as TermDiscountVM;
            clone.TermDiscountCommand = new DelegateCommand<string>(clone.TermDiscountAction);
            clone._TermDiscountList = _TermDiscountList.Select(termDiscount => termDiscount.GetClone()).ToList();

            return clone;
        }
        #region Results

        /// <summary>
        /// Both indexes start at -1. Serialize stores LastIndexFiles and LastIndexRates, but not
        /// the Original counterparts.
        /// </summary>
        private int _lastIndexFiles = -1;
        public int LastIndexFiles
        {
            get
            {
                return _lastIndexFiles;
            }
            set
            {
                _lastIndexFiles = value;
            }
        }

        public int OriginalIndexFiles { get; set; }

        private int _lastIndexRates = -1;
        public int LastIndexRates
        {
            get
            {
                return _lastIndexRates;
            }
            set
            {
                _lastIndexRates = value;
            }
        }

        public int OriginalIndexRates { get; set; }

        #endregion

        #region Serializer Helper
        /// <summary>
        /// One fixed list of named entries; isLoading is not consulted here. If values are read
        /// back through these members, TermStructure and LobAggr_discFactors fill rows via their
        /// setters and ViewRate strips generated labels again.
        /// </summary>
        public void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => TermStructure, "TermStructure");
            serializer.Serialize(() => LobAggr_discFactors, "LobAggr_DiscFactors");
            serializer.Serialize(() => TermDiscountListSelectedIndex, "TermDiscountListSelectedIndex");
            serializer.Serialize(() => TermDiscountRatesState, "TermDiscountRatesState");
            serializer.Serialize(() => Currency, "Currency");
            serializer.Serialize(() => HasTermDiscountListChanged, "HasTermDiscountListChanged");
            serializer.Serialize(() => Year, "Year");

            serializer.Serialize(() => AnnualRate, "AnnualRate");
            serializer.Serialize(() => TermDiscountMode, "TermDiscountMode");
            serializer.Serialize(() => DefaultPeriodListSelectedIndex, "DefaultPeriodListSelectedIndex");

            serializer.Serialize(() => CurrencyOptionListSelectedIndex, "CurrencyOptionListSelectedIndex");
            serializer.Serialize(() => LiquidityPremiumOptionListSelectedIndex, "LiquidityPremiumOptionListSelectedIndex");
            serializer.Serialize(() => ViewRate, "ViewRate");
            serializer.Serialize(() => LastIndexFiles, "LastIndexFiles");
            serializer.Serialize(() => LastIndexRates, "LastIndexRates");

        }

        #endregion

        /// <summary>
        /// Persisted by Serialize and otherwise unused in this class.
        /// </summary>
        internal string Year = "";
    }

    /// <summary>
    /// Compares the enum's name with the parameter ignoring case, so TermDiscountMode.Manual with
    /// parameter "manual" gives true; null for either gives false.
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(TermDiscountMode), typeof(bool))]
    public class TermDiscountModeToBoolConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return false;
            }

            var value_ = value.ToString();
            var parameter_ = parameter.ToString();

            return value_.Equals(parameter_, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// A true value parses the parameter back into the target enum (case-sensitive, and
        /// Enum.Parse throws for a name that is not a member); false or null gives null.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return null;
            }

            var value_ = (bool)value;
            var parameter_ = parameter.ToString();

            if (value_)
            {
               return Enum.Parse(targetType, parameter_);
            }

            return null;
        }
    }

    /// <summary>
    /// Gives true only when the first value is false and the second is true; both values must be
    /// bools, or the casts throw.
    /// </summary>
    public class OKButtonIsEnabledMultiConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = !(bool)values[0]
                        && (bool)values[1];

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Null, empty, NaN or unparsable input shows as an empty string. The decimal count comes from
    /// the parameter (default 1) but is replaced by the display settings whenever those exist; with
    /// 2 places, 0.0525 shows as "5.25%" under en-US.
    /// </summary>
    public class RateToPercentConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result;
            if (value == null
                || (value is string && string.IsNullOrEmpty((string)value))
                || (value is double && Double.IsNaN((double)value))
                || (!double.TryParse(value.ToString(), out result))
                )
                return "";

            int intParam;
            if (String.IsNullOrEmpty((string)parameter)
                ||
                (!int.TryParse((string)parameter, out intParam))
                )
            {
                intParam = 1;
            }

            ProjectSettings loSettings = ServiceLocator.Current.GetInstance<ProjectController>().Settings;
            if (loSettings != null && loSettings.DisplaySettings != null)
            {
                intParam = loSettings.DisplaySettings.NrOfPercentDecimalPlaces;
            }

            return result.ToString("P" + intParam.ToString());
        }

        /// <summary>
        /// "5%" gives 0.05, while "0.05" without a percent sign is taken as is; blank or unparsable
        /// text gives NaN.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string tmpValue = String.IsNullOrEmpty((string)value) ? "" : (string)value;

            double dRes;
            if (tmpValue.EndsWith("%"))
            {
                if (double.TryParse(tmpValue.Substring(0, tmpValue.IndexOf('%')), out dRes))
                {
                    dRes /= 100;
                }
                else
                {
                    dRes = Double.NaN;
                }
            }
            else
            {
                if (!double.TryParse(tmpValue, out dRes))
                {
                    dRes = Double.NaN;
                }
            }

            return dRes;
        }
    }

    /// <summary>
    /// Same empty-string rules as the percent converter; format "N" uses the settings' number
    /// format when present, otherwise the current culture, so 1234.5 shows as "1,234.50" under
    /// en-US.
    /// </summary>
    public class DoubleFormatterConverter : System.Windows.Data.IValueConverter 
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result;
            if (value == null
                || (value is string && string.IsNullOrEmpty((string)value))
                || (value is double && Double.IsNaN((double)value))
                || (!double.TryParse(value.ToString(), out result))
                )
                return "";

            var dParam = (string)parameter;
            ProjectSettings loSettings = ServiceLocator.Current.GetInstance<ProjectController>().Settings;
            if (loSettings != null && loSettings.DisplaySettings != null)
            {
                return result.ToString("N", loSettings.DisplaySettings.NumberFormatInfo);
            }
            else
            {
                return result.ToString("N");
            }
        }

        /// <summary>
        /// Parses with the current culture; blank or unparsable text gives NaN rather than
        /// throwing.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var tmpValue = String.IsNullOrEmpty((string)value) ? "" : (string)value;

            double dRes;
            if (!double.TryParse(tmpValue, out dRes))
            {
                dRes = Double.NaN;
            }

            return dRes;
        }
    }

    /// <summary>
    /// Same rules as the double formatter but with no decimals: 1234.4 shows as "1,234".
    /// </summary>
    public class IntegerFormatterConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result;
            if (value == null
                || (value is string && string.IsNullOrEmpty((string)value))
                || (value is double && Double.IsNaN((double)value))
                || (!double.TryParse(value.ToString(), out result))
                )
                return "";

            var dParam = (string)parameter;
            var settings = ServiceLocator.Current.GetInstance<ProjectController>().Settings;
            if (settings == null || settings.DisplaySettings == null)
                return result.ToString("N0");
            return result.ToString("N0", settings.DisplaySettings.NumberFormatInfo);
        }

        /// <summary>
        /// Returns a double, not an int; "1,234" parses to 1234 under en-US, and unparsable text
        /// gives NaN.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var tmpValue = String.IsNullOrEmpty((string)value) ? "" : (string)value;

            double dRes;
            if (!double.TryParse(tmpValue, out dRes))
            {
                dRes = Double.NaN;
            }

            return dRes;
        }
    }
}
