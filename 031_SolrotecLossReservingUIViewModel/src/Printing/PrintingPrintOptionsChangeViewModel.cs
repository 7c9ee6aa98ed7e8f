/*
 * Holds the print option flags for a printing dialog and converts them to and from a
 * PrintingPrintOptionsItem. Most flags are independent bools with plain SetProperty setters. Three
 * array formats (cumulative, incremental, and incremental-and-cumulative) behave like a radio
 * group: turning one on turns the other two off. The calendar format sits outside that group. The
 * summary report choice is stored as a single SummaryReportPrintOptions value and exposed as four
 * bools for radio-style binding. SetSummaryReportOption raises notifications for both the
 * previously selected bool and the newly selected one. Reading PrintingPrintOptionsItem builds a
 * fresh item from the current state.
 */
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.LossReserving.UI.ViewModel.Printing;
using Prism.Mvvm;


namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    public class PrintingPrintOptionsChangeViewModel : BindableBase
    {
        private bool _tableBackgroundIsBlackAndWhite;
        private bool _displayHiddenColumns;
        private bool _displayHeatMaps;
        private bool _displayBordersOnDefault;

        private bool _presentArrayInCalendarFormat;
        private bool _presentArrayInCumulativeFormat;
        private bool _presentArrayInIncrementalFormat;
        private bool _presentArrayInIncrementalAndCumulativeFormats;

        private bool _displayDefaultAndManualSdf;

        private bool _displayMethodExtendedSelection;
        private bool _displayMethodDefaultsBorders;

        private SummaryReportPrintOptions _summaryOption;

        public PrintingPrintOptionsChangeViewModel()
        {
            // Defaults: black-and-white tables, default and manual Sdf shown, and extended method
            // selection on. The remaining fields keep their default values.
            _tableBackgroundIsBlackAndWhite = true;
            _displayHiddenColumns = false;
            _displayHeatMaps = false;
            _displayBordersOnDefault = false;

            _presentArrayInCalendarFormat = false;
            // Going through the setter, rather than the field, applies the group rule that clears
            // the other two array formats.
            PresentArrayInCumulativeFormat = true;

            _displayDefaultAndManualSdf = true;

            _displayMethodExtendedSelection = true;
        }

        public PrintingPrintOptionsChangeViewModel(PrintingPrintOptionsItem item)
        {
            this._tableBackgroundIsBlackAndWhite = item.TableBackgroundIsBlackAndWhite;
            this._displayHiddenColumns = item.DisplayHiddenColumns;
            this._displayHeatMaps = item.DisplayHeatMaps;
            this._displayBordersOnDefault = item.DisplayBordersOnDefault;

            // The array formats are assigned through their setters, in this order, so the group
            // rule applies. If the item has several of them set, the last true one wins. For
            // example, Cumulative and Incremental both true ends with only Incremental true,
            // because setting Incremental clears Cumulative.
            this.PresentArrayInCalendarFormat = item.PresentArrayInCalendarFormat;
            this.PresentArrayInCumulativeFormat = item.PresentArrayInCumulativeFormat;
            this.PresentArrayInIncrementalFormat = item.PresentArrayInIncrementalFormat;
            this.PresentArrayInIncrementalAndCumulativeFormats = item.PresentArrayInIncrementalAndCumulativeFormats;

            this._displayDefaultAndManualSdf = item.DisplayDefaultAndManualSdf;

            _displayMethodExtendedSelection = item.DisplayMethodExtendedSelection;
            _displayMethodDefaultsBorders = item.DisplayMethodDefaultsBorders;
            // Stored as given. A value that none of the four summary bools match leaves all four
            // false, and the PrintingPrintOptionsItem getter then falls back to WeightsInline.
            this._summaryOption = item.SummaryReportOption;
        }

        #region getters and public properties
        public bool IsOk
        {
            get
            {
                // Always true; no option combination here is rejected.
                return true;
            }
        }

        public PrintingPrintOptionsItem PrintingPrintOptionsItem
        {
            get
            {
                // WeightsInline is the fallback, so DisplayWithWeights needs no branch of its own.
                // Because _summaryOption holds a single value, at most one of the bools tested
                // below can be true.
                SummaryReportPrintOptions summaryOption = SummaryReportPrintOptions.WeightsInline;
                if (this.DisplayWeightsOnly)
                {
                    summaryOption = SummaryReportPrintOptions.WeightsOnly;
                }
                else if (this.DisplayWithoutWeights)
                {
                    summaryOption = SummaryReportPrintOptions.NoWeights;
                }
                else if (this.DisplayMethodsAndWeights)
                {
                    summaryOption = SummaryReportPrintOptions.WeightsSeparate;
                }

                // A new item is created on each read, so later edits here do not change an item
                // already handed out.
                return new PrintingPrintOptionsItem()
                {
                    TableBackgroundIsBlackAndWhite = this.TableBackgroundIsBlackAndWhite,
                    DisplayHiddenColumns = this.DisplayHiddenColumns,
                    DisplayHeatMaps = this.DisplayHeatMaps,
                    DisplayBordersOnDefault = this.DisplayBordersOnDefault,

                    PresentArrayInCalendarFormat = this.PresentArrayInCalendarFormat,
                    PresentArrayInCumulativeFormat = this.PresentArrayInCumulativeFormat,
                    PresentArrayInIncrementalFormat = this.PresentArrayInIncrementalFormat,
                    PresentArrayInIncrementalAndCumulativeFormats = this.PresentArrayInIncrementalAndCumulativeFormats,

                    DisplayDefaultAndManualSdf = this.DisplayDefaultAndManualSdf,

                    SummaryReportOption = summaryOption, 
                    DisplayMethodDefaultsBorders = this.DisplayMethodDefaultsBorders,
                    DisplayMethodExtendedSelection = this.DisplayMethodExtendedSelection
                };
            }
        }

        public bool TableBackgroundIsBlackAndWhite
        {
            get { return _tableBackgroundIsBlackAndWhite; }
            set
            {
                base.SetProperty(ref _tableBackgroundIsBlackAndWhite, value, "TableBackgroundIsBlackAndWhite");
            }
        }

        public bool DisplayHiddenColumns
        {
            get { return this._displayHiddenColumns; }
            set
            {
                base.SetProperty(ref _displayHiddenColumns, value, "DisplayHiddenColumns");
            }
        }

        public bool DisplayHeatMaps
        {
            get { return _displayHeatMaps; }
            set
            {
                base.SetProperty(ref _displayHeatMaps, value, "DisplayHeatMaps");
            }
        }

        public bool DisplayBordersOnDefault
        {
            get { return this._displayBordersOnDefault; }
            set
            {
                base.SetProperty(ref _displayBordersOnDefault, value, "DisplayBordersOnDefault");
            }
        }

        public bool PresentArrayInCalendarFormat
        {
            get
            {
                return this._presentArrayInCalendarFormat;
            }
            set
            {
                base.SetProperty(ref _presentArrayInCalendarFormat, value, "PresentArrayInCalendarFormat");
            }
        }

        public bool PresentArrayInCumulativeFormat
        {
            get
            {
                return this._presentArrayInCumulativeFormat;
            }
            set
            {
                // SetProperty returns true only when the value actually changed. The other two
                // formats are cleared only on a change to true, so setting false leaves them alone
                // and all three may end up false. The nested setters receive false, so they never
                // clear anything in turn and the recursion stops.
                if(base.SetProperty(ref _presentArrayInCumulativeFormat, value, "PresentArrayInCumulativeFormat") && value)
                {
                    PresentArrayInIncrementalFormat = false;
                    PresentArrayInIncrementalAndCumulativeFormats = false;
                }
            }
        }

        public bool PresentArrayInIncrementalFormat
        {
            get
            {
                return _presentArrayInIncrementalFormat;
            }
            set
            {
                // Same group rule as PresentArrayInCumulativeFormat, from the incremental side.
                if(base.SetProperty(ref _presentArrayInIncrementalFormat, value, "PresentArrayInIncrementalFormat") && value)
                {
                    PresentArrayInCumulativeFormat = false;
                    PresentArrayInIncrementalAndCumulativeFormats = false;
                }
            }
        }

        public bool PresentArrayInIncrementalAndCumulativeFormats
        {
            get
            {
                return _presentArrayInIncrementalAndCumulativeFormats;
            }
            set
            {
                // Same group rule, from the combined-format side.
                if(base.SetProperty(ref _presentArrayInIncrementalAndCumulativeFormats, value, "PresentArrayInIncrementalAndCumulativeFormats") && value)
                {
                    PresentArrayInCumulativeFormat = false;
                    PresentArrayInIncrementalFormat = false;
                }
            }
        }
		
		public bool DisplayDefaultAndManualSdf
        {
            get
            {
                return this._displayDefaultAndManualSdf;
            }
            set
            {
                base.SetProperty(ref _displayDefaultAndManualSdf, value, "DisplayDefaultAndManualSdf");
            }
        }

        /// <summary>
        /// This and the three properties after it are views of _summaryOption. Each reads true only
        /// for its own enum value.
        /// </summary>
        public bool DisplayMethodsAndWeights
        {
            get
            {
                return _summaryOption == SummaryReportPrintOptions.WeightsSeparate;
            }
            set
            {
                // Assigning false is ignored. A radio option is turned off only by selecting
                // another one, which changes _summaryOption and notifies the old property.
                if(value)
                {
                    SetSummaryReportOption(SummaryReportPrintOptions.WeightsSeparate);
                }
            }
        }

        public bool DisplayWithoutWeights
        {
            get
            {
                return _summaryOption == SummaryReportPrintOptions.NoWeights;
            }
            set
            {
                if(value)
                {
                    // Selecting this option moves _summaryOption to NoWeights.
                    // DisplayWithoutWeights then reads true and the previously selected bool reads
                    // false.
                    SetSummaryReportOption(SummaryReportPrintOptions.NoWeights);
                }
            }
        }

        public bool DisplayWithWeights
        {
            get
            {
                return _summaryOption == SummaryReportPrintOptions.WeightsInline;
            }
            set
            {
                if(value)
                {
                    // Selecting this option moves _summaryOption to WeightsInline, the same value
                    // the PrintingPrintOptionsItem getter falls back to.
                    SetSummaryReportOption(SummaryReportPrintOptions.WeightsInline);
                }
            }
        }

        public bool DisplayWeightsOnly
        {
            get
            {
                return _summaryOption == SummaryReportPrintOptions.WeightsOnly;
            }
            set
            {
                if(value)
                {
                    // Selecting this option moves _summaryOption to WeightsOnly.
                    SetSummaryReportOption(SummaryReportPrintOptions.WeightsOnly);
                }
            }
        }

        private void SetSummaryReportOption(SummaryReportPrintOptions newValue)
        {
            SummaryReportPrintOptions oldValue = this._summaryOption;
            // No notification is raised when the same option is chosen again.
            if(oldValue != newValue)
            {
                _summaryOption = newValue;

                // One enum change flips two bools, so both the old and the new property names are
                // raised. For example, going from NoWeights to WeightsOnly raises
                // DisplayWithoutWeights and then DisplayWeightsOnly.
                OnPropertyChanged(GetPropertyName(oldValue));
                OnPropertyChanged(GetPropertyName(newValue));
            }
        }

        /// <summary>
        /// Maps each enum value to the bool property that exposes it, so that
        /// SetSummaryReportOption can name the right property.
        /// </summary>
        private string GetPropertyName(SummaryReportPrintOptions oldValue)
        {
            switch (oldValue)
            {
                case SummaryReportPrintOptions.NoWeights:
                    return "DisplayWithoutWeights";
                case SummaryReportPrintOptions.WeightsInline:
                    return "DisplayWithWeights";
                case SummaryReportPrintOptions.WeightsOnly:
                    return "DisplayWeightsOnly";
                case SummaryReportPrintOptions.WeightsSeparate:
                    return "DisplayMethodsAndWeights";
                default:
                    // For an unmapped value the notification carries a name that matches no
                    // property.
                    return "Unknown";
                    
            }
        }

        public bool DisplayMethodExtendedSelection
        {
            get
            {
                return this._displayMethodExtendedSelection;
            }
            set
            {
                // A plain flag that is copied to and from the item without any rule tying it to
                // other options.
                base.SetProperty(ref _displayMethodExtendedSelection, value, "DisplayMethodExtendedSelection");
            }
        }

        public bool DisplayMethodDefaultsBorders
        {
            get
            {
                return this._displayMethodDefaultsBorders;
            }
            set
            {
                // A plain flag; the default constructor leaves it false.
                base.SetProperty(ref _displayMethodDefaultsBorders, value, "DisplayMethodDefaultsBorders");
            }
        }
        #endregion
    }
}
