/*
 * Builds a read-only summary of one segment's reserving settings for display and export. The outer
 * view model takes a segment and creates eight nested wrappers. Three of them read project-wide
 * values from the owner's ProjectSettings. The other five keep only the segment's UID and fetch
 * their option objects from ObjectManager each time one of their properties is read. Each wrapper
 * listens to PropertyChanged on the objects it reads and raises its own PropertyChanged in turn,
 * so bindings to a wrapper refresh when the underlying settings change.
 */
using Solrotec.LossReserving.UI.Common;
using Prism.Mvvm;
using System.ComponentModel;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Root of the summary. It holds one wrapper per settings group. The wrappers have private
    /// setters and are assigned only in the segment constructor, so they are fixed for the object's
    /// lifetime.
    /// </summary>
    public class SettingsSummary : VMBase
    {
        /// <summary>
        /// Global, Simulation and ResultPercentiles all wrap the same ProjectSettings instance,
        /// taken from the segment's owner, so one settings change notifies all three.
        /// </summary>
        public GlobalSettings Global { get; private set; }
        public SimulationSettings Simulation { get; private set; }
        public ResultPercentilesSettings ResultPercentiles { get; private set; }
        public DiagnosticOptionsSettings DiagnosticsOptions { get; private set; }
        /// <summary>
        /// ModelOptions and the wrappers below it are per segment; they store the segment's UID
        /// rather than any settings object.
        /// </summary>
        public ModelOptionsSettings ModelOptions { get; private set; }
        public ChainLadderOptionsSettings ChainLadderOptions { get; private set; }
        public BFOptionsSettings BFOptions { get; private set; }
        public CCOptionsSettings CCOptions { get; private set; }

        /// <summary>
        /// Leaves all eight wrappers and CompositeTitle null, so code reading them from an instance
        /// built this way must handle null.
        /// </summary>
        public SettingsSummary() { }
        public SettingsSummary(Segment segment)
            : base(segment)
        {
            // Project-level settings come from the segment's owner. The base constructor runs
            // first, and then a null segment or a segment without an owner throws a
            // NullReferenceException here.
            var setting = segment.Owner.Settings;
            Global = new GlobalSettings(setting);
            Simulation = new SimulationSettings(setting);
            ResultPercentiles = new ResultPercentilesSettings(setting);
            // These five constructors only copy segment.UID, so building the summary does not
            // require their option objects to be registered yet; lookups happen on first property
            // read.
            DiagnosticsOptions = new DiagnosticOptionsSettings(segment);
            this.ModelOptions = new ModelOptionsSettings(segment);
            ChainLadderOptions = new ChainLadderOptionsSettings(segment);
            BFOptions = new BFOptionsSettings(segment);
            CCOptions = new CCOptionsSettings(segment);
        }

        /// <summary>
        /// Neither constructor assigns this and it is a plain auto-property, so it stays null until
        /// a caller sets it and raises no change notification.
        /// </summary>
        public string CompositeTitle { get; set; }

        #region IExportData Members

        /// <summary>
        /// This override and _ExportID below both return SettingSummary, so either member
        /// identifies the summary with the same export type.
        /// </summary>
        public override eDataObjectType GetObjectExportID()
        {
            return eDataObjectType.SettingSummary;
        }

        protected override eDataObjectType _ExportID => eDataObjectType.SettingSummary;

        #endregion

        /// <summary>
        /// Base for the three project-level wrappers. It owns the subscription to one
        /// ProjectSettings object and forwards its change events as changes of the wrapper.
        /// </summary>
        public class ProjectSettingsWrapper : INotifyPropertyChanged
        {
            private ProjectSettings _settings;
            /// <summary>
            /// The private setter keeps the event subscription in step with the stored object:
            /// detach from the old value, store, then attach to the new one.
            /// </summary>
            protected ProjectSettings Settings
            {
                get { return _settings; }
                private set
                {
                    // Assigning a value that compares equal to the current one does nothing, which
                    // prevents the handler from being attached twice to the same object.
                    if (_settings != value)
                    {
                        // Detach before replacing so the old settings object stops raising events
                        // into this wrapper.
                        if (_settings != null)
                        {
                            _settings.PropertyChanged -= DoPropertyChanged;
                        }
                        _settings = value;
                        if (_settings != null)
                        {
                            _settings.PropertyChanged += DoPropertyChanged;
                        }
                    }
                }
            }

            /// <summary>
            /// A null settings object is accepted; the derived Data properties then return their
            /// defaults instead of throwing.
            /// </summary>
            public ProjectSettingsWrapper(ProjectSettings settings)
            {
                // Assigning through the setter is what creates the subscription. Nothing else
                // assigns Settings, so the handler stays attached for the wrapper's lifetime.
                Settings = settings;
            }

            /// <summary>
            /// The incoming property name is discarded; the event is re-raised with this wrapper as
            /// sender and an empty property name, so listeners cannot tell which setting changed.
            /// </summary>
            private void DoPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                EventHelper.FireEvent(PropertyChanged, this, "");
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// Each Data getter returns one ProjectSettings value unchanged, or 0 or empty text when
        /// Settings is null. Nothing is cached, so every read reflects the current settings.
        /// </summary>
        public class GlobalSettings : ProjectSettingsWrapper
        {
            public int Data1
            {
                get
                {
                    if (Settings == null)
                    {
                        return 0;
                    }
                    return Settings.nExpoPeriods;
                }
            }

            public int Data2
            {
                get
                {
                    if (Settings == null)
                    {
                        return 0;
                    }
                    return Settings.nDevlPeriods;
                }
            }
            public int Data3
            {
                get
                {
                    if (Settings == null)
                    {
                        return 0;
                    }
                    return Settings.FirstExposurePeriodYear;
                }
            }
            public int Data4
            {
                get
                {
                    if (Settings == null)
                    {
                        return 0;
                    }
                    return Settings.FirstDevelopmentMonth;
                }
            }
            /// <summary>
            /// LenExpoPeriods is a string, unlike the integer length values beside it, so the
            /// fallback here is empty text rather than 0.
            /// </summary>
            public string Data5
            {
                get
                {
                    if (Settings == null)
                    {
                        return "";
                    }
                    return Settings.LenExpoPeriods;
                }
            }

            public int Data6
            {
                get
                {
                    if (Settings == null)
                    {
                        return 0;
                    }
                    return Settings.LenLastCalPeriod;
                }
            }
            public int Data7
            {
                get
                {
                    if (Settings == null)
                    {
                        return 0;
                    }
                    return Settings.LenDevlPeriods;
                }
            }
            /// <summary>
            /// AsOfDate is passed through as the stored string; no date parsing or formatting
            /// happens here.
            /// </summary>
            public string Data8
            {
                get
                {
                    if (Settings == null)
                    {
                        return "";
                    }
                    return Settings.AsOfDate;
                }
            }
            public GlobalSettings(ProjectSettings settings)
                : base(settings)
            {
            }
        }
        /// <summary>
        /// Wraps the simulation-related project settings. Most getters pass values through, but
        /// Data4 and Data6 translate the stored codes into display text.
        /// </summary>
        public class SimulationSettings : ProjectSettingsWrapper
        {
            public string Data1
            {
                get
                {
                    if (Settings == null)
                    {
                        return "";
                    }
                    return Settings.SaveResultsOpt;
                }
            }
            public int Data2
            {
                get
                {
                    if (Settings == null)
                    {
                        return 0;
                    }
                    return Settings.nSimulations;
                }
            }
            public int Data3
            {
                get
                {
                    if (Settings == null)
                    {
                        return 0;
                    }
                    return Settings.Seed;
                }
            }
            /// <summary>
            /// Converts the stored CorrType code into the display text of the matching entry in
            /// CorrelationTypeList.
            /// </summary>
            public string Data4
            {
                get
                {
                    string res = "";
                    if (Settings != null)
                    {
                        // Each item's Data is cast to string before comparing. An item whose Data
                        // is not a string throws InvalidCastException, and a null
                        // CorrelationTypeList makes FirstOrDefault throw ArgumentNullException.
                        DataDisplay item = Settings.CorrelationTypeList.FirstOrDefault(dd => (string)dd.Data == Settings.CorrType);
                        // With no matching entry the result stays empty text, so an unknown
                        // CorrType and a missing Settings look the same to the view.
                        if (item != null)
                        {
                            res = (string)item.Display;
                        }
                    }
                    return res;
                }
            }
            public string Data5
            {
                get
                {
                    if (Settings == null)
                    {
                        return "";
                    }
                    // Only Settings is null-checked here; the value is read through ExpoType's
                    // GenericPeriod.
                    return Settings.ExpoType.GenericPeriod;
                }
            }

            /// <summary>
            /// Maps ModelName to a label. Only three exact values are recognised, and the two ODP
            /// values gain a "Time Horizon - " prefix.
            /// </summary>
            public string Data6
            {
                get
                {
                    string res = "";
                    if (Settings != null)
                    {
                        // The switch is ordinal and case-sensitive, and a null or unlisted
                        // ModelName matches no case, so res stays empty. For example, "ODP
                        // Residual" becomes "Time Horizon - ODP Residual", "Ultimate" is shown
                        // unchanged, and "ultimate" shows empty text.
                        switch (Settings.ModelName)
                        {
                            case "Ultimate":
                            {
                                res = "Ultimate";
                                break;
                            }

                            case "ODP Process":
                            {
                                res = "Time Horizon - ODP Process";
                                break;
                            }

                            case "ODP Residual":
                            {
                                res = "Time Horizon - ODP Residual";
                                break;
                            }
                        }
                    }
                    return res;
                }
            }
            public int Data7
            {
                get
                {
                    if (Settings == null)
                    {
                        return 0;
                    }
                    return Settings.Horizon;
                }
            }
            /// <summary>
            /// DiscountRate is returned as a raw double with 0 as the fallback; any percentage or
            /// rounding format is left to the view.
            /// </summary>
            public double Data8
            {
                get
                {
                    if (Settings == null)
                    {
                        return 0;
                    }
                    return Settings.DiscountRate;
                }
            }
            public SimulationSettings(ProjectSettings settings)
                : base(settings)
            {
            }
        }
        /// <summary>
        /// Exposes the percentile list from project settings for the results section.
        /// </summary>
        public class ResultPercentilesSettings : ProjectSettingsWrapper
        {
            /// <summary>
            /// Returns null, not an empty array, when Settings is missing, so consumers must check
            /// for null before iterating. Otherwise it returns whatever Settings.Percentiles
            /// yields, with no copy made here.
            /// </summary>
            public double[] DataPart
            {
                get
                {
                    if (Settings == null)
                    {
                        return null;
                    }
                    return Settings.Percentiles;
                }
            }
            public ResultPercentilesSettings(ProjectSettings settings)
                : base(settings)
            {
            }
        }

        /// <summary>
        /// Reads tail-factor options for the segment from four looked-up objects. Data1 to Data7
        /// come from the Paid objects and Data8 to Data14 from the Incd objects, in the same order:
        /// TFDist, ColData1, ColData2, ColData5, ColData6, ExtrapNYears and ColData9.
        /// </summary>
        public class DiagnosticOptionsSettings : INotifyPropertyChanged
        {
            /// <summary>
            /// Leaves SegmentUID null, so every lookup from an instance built this way passes a
            /// null UID to ObjectManager.
            /// </summary>
            public DiagnosticOptionsSettings()
            { }
            /// <summary>
            /// The only state captured at construction. Every source object is found on demand from
            /// this UID and an export ID.
            /// </summary>
            private string SegmentUID { get; set; }
            /// <summary>
            /// Remembers the last object found so the setter can detach its handler when a later
            /// lookup returns a different object.
            /// </summary>
            private TailFactor _paidTailFactorInstance;
            /// <summary>
            /// No subscription exists until some Data property reads this, so changes made before
            /// the first read raise nothing from this wrapper.
            /// </summary>
            private TailFactor PaidTailFactorInstance
            {
                get
                {
                    // Each read repeats the lookup and stores the result through the setter, which
                    // swaps the event subscription if the registered object has changed. The `as`
                    // cast turns an object of another type into null, which detaches the old
                    // handler. A Data getter that null-checks and then reads the value performs
                    // two lookups.
                    PaidTailFactorInstance = ObjectManager.Instance.FindObjectFromExportID(SegmentUID, eDataObjectType.Paid_TailFactorOptions.ToString(), "") as TailFactor;
                    return _paidTailFactorInstance;
                }
                set
                {
                    // The same detach, store and attach sequence as
                    // ProjectSettingsWrapper.Settings; an equal value leaves the subscription
                    // untouched.
                    if (_paidTailFactorInstance != value)
                    {
                        if (_paidTailFactorInstance != null)
                        {
                            _paidTailFactorInstance.PropertyChanged -= DoPropertyChanged;
                        }
                        _paidTailFactorInstance = value;
                        if (_paidTailFactorInstance != null)
                        {
                            _paidTailFactorInstance.PropertyChanged += DoPropertyChanged;
                        }
                    }
                }
            }
            /// <summary>
            /// Shared by all four source objects. A change in any of them is reported as one change
            /// of this wrapper, with an empty property name and this wrapper as sender.
            /// </summary>
            private void DoPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                EventHelper.FireEvent(PropertyChanged, this, "");
            }
            /// <summary>
            /// Tracks the TailFactor registered under Incd_TailFactorOptions, using the same lazy
            /// lookup and resubscription as the Paid instance.
            /// </summary>
            private TailFactor _incdTailFactorInstance;
            private TailFactor IncdTailFactorInstance
            {
                get
                {
                    IncdTailFactorInstance = ObjectManager.Instance.FindObjectFromExportID(SegmentUID, eDataObjectType.Incd_TailFactorOptions.ToString(), "") as TailFactor;
                    return _incdTailFactorInstance;
                }
                set
                {
                    if (_incdTailFactorInstance != value)
                    {
                        if (_incdTailFactorInstance != null)
                        {
                            _incdTailFactorInstance.PropertyChanged -= DoPropertyChanged;
                        }
                        _incdTailFactorInstance = value;
                        if (_incdTailFactorInstance != null)
                        {
                            _incdTailFactorInstance.PropertyChanged += DoPropertyChanged;
                        }
                    }
                }
            }
            /// <summary>
            /// Tracks the TailFactorsTable registered under ODP_Bootstrap_Paid_Loss_Tail_Factors;
            /// the Paid table's ColData values supply Data2 to Data5 and Data7.
            /// </summary>
            private TailFactorsTable _paidTailFactorsTableInstance;
            private TailFactorsTable PaidTailFactorsTableInstance
            {
                get
                {
                    PaidTailFactorsTableInstance = ObjectManager.Instance.FindObjectFromExportID(SegmentUID, eDataObjectType.ODP_Bootstrap_Paid_Loss_Tail_Factors.ToString(), "") as TailFactorsTable;
                    return _paidTailFactorsTableInstance;
                }
                set
                {
                    if (_paidTailFactorsTableInstance != value)
                    {
                        if (_paidTailFactorsTableInstance != null)
                        {
                            _paidTailFactorsTableInstance.PropertyChanged -= DoPropertyChanged;
                        }
                        _paidTailFactorsTableInstance = value;
                        if (_paidTailFactorsTableInstance != null)
                        {
                            _paidTailFactorsTableInstance.PropertyChanged += DoPropertyChanged;
                        }
                    }
                }
            }
            /// <summary>
            /// Tracks the TailFactorsTable registered under ODP_Bootstrap_Incd_Loss_Tail_Factors,
            /// which supplies the numeric Incd values.
            /// </summary>
            private TailFactorsTable _incdTailFactorsTableInstance;
            private TailFactorsTable IncdTailFactorsTableInstance
            {
                get
                {
                    IncdTailFactorsTableInstance = ObjectManager.Instance.FindObjectFromExportID(SegmentUID, eDataObjectType.ODP_Bootstrap_Incd_Loss_Tail_Factors.ToString(), "") as TailFactorsTable;
                    return _incdTailFactorsTableInstance;
                }
                set
                {
                    if (_incdTailFactorsTableInstance != value)
                    {
                        if (_incdTailFactorsTableInstance != null)
                        {
                            _incdTailFactorsTableInstance.PropertyChanged -= DoPropertyChanged;
                        }
                        _incdTailFactorsTableInstance = value;
                        if (_incdTailFactorsTableInstance != null)
                        {
                            _incdTailFactorsTableInstance.PropertyChanged += DoPropertyChanged;
                        }
                    }
                }
            }
            /// <summary>
            /// Empty text when no Paid TailFactor is registered for the segment; otherwise its
            /// TFDist unchanged.
            /// </summary>
            public string Data1
            {
                get
                {
                    if (PaidTailFactorInstance == null)
                    {
                        return "";
                    }
                    return PaidTailFactorInstance.TFDist;
                }
            }
            /// <summary>
            /// A missing table yields 0, so the view cannot tell an absent table from a stored
            /// zero.
            /// </summary>
            public double Data2
            {
                get
                {
                    if (PaidTailFactorsTableInstance == null)
                    {
                        return 0;
                    }
                    return PaidTailFactorsTableInstance.ColData1;
                }
            }
            public double Data3
            {
                get
                {
                    if (PaidTailFactorsTableInstance == null)
                    {
                        return 0;
                    }
                    return PaidTailFactorsTableInstance.ColData2;
                }
            }
            public double Data4
            {
                get
                {
                    if (PaidTailFactorsTableInstance == null)
                    {
                        return 0;
                    }
                    return PaidTailFactorsTableInstance.ColData5;
                }
            }
            public double Data5
            {
                get
                {
                    if (PaidTailFactorsTableInstance == null)
                    {
                        return 0;
                    }
                    return PaidTailFactorsTableInstance.ColData6;
                }
            }
            /// <summary>
            /// ExtrapNYears is turned into text with the default ToString, so it follows the
            /// current culture. A missing object gives empty text rather than "0".
            /// </summary>
            public string Data6
            {
                get
                {
                    if (PaidTailFactorInstance == null)
                    {
                        return "";
                    }
                    return PaidTailFactorInstance.ExtrapNYears.ToString();
                }
            }

            public double Data7
            {
                get
                {
                    if (PaidTailFactorsTableInstance == null)
                    {
                        return 0;
                    }

                    return PaidTailFactorsTableInstance.ColData9;
                }
            }
            /// <summary>
            /// Data8 to Data14 mirror Data1 to Data7 but read the Incd TailFactor and Incd table.
            /// </summary>
            public string Data8
            {
                get
                {
                    if (IncdTailFactorInstance == null)
                    {
                        return "";
                    }
                    return IncdTailFactorInstance.TFDist;
                }
            }
            public double Data9
            {
                get
                {
                    if (IncdTailFactorsTableInstance == null)
                    {
                        return 0;
                    }
                    return IncdTailFactorsTableInstance.ColData1;
                }
            }
            public double Data10
            {
                get
                {
                    if (IncdTailFactorsTableInstance == null)
                    {
                        return 0;
                    }
                    return IncdTailFactorsTableInstance.ColData2;
                }
            }
            public double Data11
            {
                get
                {
                    if (IncdTailFactorsTableInstance == null)
                    {
                        return 0;
                    }
                    return IncdTailFactorsTableInstance.ColData5;
                }
            }
            public double Data12
            {
                get
                {
                    if (IncdTailFactorsTableInstance == null)
                    {
                        return 0;
                    }

                    return IncdTailFactorsTableInstance.ColData6;
                }
            }
            /// <summary>
            /// Same as Data6 but for the Incd TailFactor: culture-default text, or empty when
            /// missing.
            /// </summary>
            public string Data13
            {
                get
                {
                    if (IncdTailFactorInstance == null)
                    {
                        return "";
                    }
                    return IncdTailFactorInstance.ExtrapNYears.ToString();
                }
            }

            public double Data14
            {
                get
                {
                    if (IncdTailFactorsTableInstance == null)
                    {
                        return 0;
                    }

                    return IncdTailFactorsTableInstance.ColData9;
                }
            }
            /// <summary>
            /// Only the UID is kept; a null segment throws a NullReferenceException at segment.UID.
            /// </summary>
            public DiagnosticOptionsSettings(Segment segment)
            {
                SegmentUID = segment.UID;
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }
        /// <summary>
        /// Summarises model options for the segment. The values come from a CLModelOptions object
        /// registered under CL_ModelOptions and from the ModelOptions object under
        /// All_Model_Options, whose CLOptions member is read. Data1 to Data6 cover the Paid side
        /// and Data7 to Data12 the Incd side.
        /// </summary>
        public class ModelOptionsSettings : INotifyPropertyChanged
        {
            private string SegmentUID { get; set; }
            /// <summary>
            /// Leaves SegmentUID null; lookups then pass a null UID to ObjectManager.
            /// </summary>
            public ModelOptionsSettings()
            { }
            private CLModelOptions _paidDiagnosticsOptionsSettingsInstance;
            private CLModelOptions PaidDiagnosticsOptionsSettingsInstance
            {
                get
                {
                    // Each read resolves CL_ModelOptions for the segment again and resubscribes
                    // through the setter if the returned object differs from the stored one.
                    PaidDiagnosticsOptionsSettingsInstance = ObjectManager.Instance.FindObjectFromExportID(SegmentUID, eDataObjectType.CL_ModelOptions.ToString(), "") as CLModelOptions;
                    return _paidDiagnosticsOptionsSettingsInstance;
                }
                set
                {
                    if (_paidDiagnosticsOptionsSettingsInstance != value)
                    {
                        if (_paidDiagnosticsOptionsSettingsInstance != null)
                        {
                            _paidDiagnosticsOptionsSettingsInstance.PropertyChanged -= DoPropertyChanged;
                        }
                        _paidDiagnosticsOptionsSettingsInstance = value;
                        if (_paidDiagnosticsOptionsSettingsInstance != null)
                        {
                            _paidDiagnosticsOptionsSettingsInstance.PropertyChanged += DoPropertyChanged;
                        }
                    }
                }
            }
            /// <summary>
            /// Every tracked source funnels into this handler, which re-raises with an empty
            /// property name and this wrapper as sender.
            /// </summary>
            private void DoPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                EventHelper.FireEvent(PropertyChanged, this, "");
            }
            private CLModelOptions _incdDiagnosticsOptionsSettingsInstance;
            private CLModelOptions IncdDiagnosticsOptionsSettingsInstance
            {
                get
                {
                    // Looked up under CL_ModelOptions; the Incd Data properties read the members
                    // whose names end in I.
                    IncdDiagnosticsOptionsSettingsInstance = ObjectManager.Instance.FindObjectFromExportID(SegmentUID, eDataObjectType.CL_ModelOptions.ToString(), "") as CLModelOptions;
                    return _incdDiagnosticsOptionsSettingsInstance;
                }
                set
                {
                    if (_incdDiagnosticsOptionsSettingsInstance != value)
                    {
                        if (_incdDiagnosticsOptionsSettingsInstance != null)
                        {
                            _incdDiagnosticsOptionsSettingsInstance.PropertyChanged -= DoPropertyChanged;
                        }
                        _incdDiagnosticsOptionsSettingsInstance = value;
                        if (_incdDiagnosticsOptionsSettingsInstance != null)
                        {
                            _incdDiagnosticsOptionsSettingsInstance.PropertyChanged += DoPropertyChanged;
                        }
                    }
                }
            }
            /// <summary>
            /// The field and property share the type's name. Inside the `as` expressions the name
            /// is resolved as a type, so the cast still targets the ModelOptions class.
            /// </summary>
            private ModelOptions _modelOptions;
            private ModelOptions ModelOptions
            {
                get
                {
                    // Looks up All_Model_Options again on every read. A result that is not a
                    // ModelOptions becomes null and detaches the previous handler.
                    ModelOptions = ObjectManager.Instance.FindObjectFromExportID(SegmentUID, eDataObjectType.All_Model_Options.ToString(), "") as ModelOptions;
                    return _modelOptions;
                }
                set
                {
                    if (_modelOptions != value)
                    {
                        if (_modelOptions != null)
                        {
                            _modelOptions.PropertyChanged -= DoPropertyChanged;
                        }
                        _modelOptions = value;
                        if (_modelOptions != null)
                        {
                            _modelOptions.PropertyChanged += DoPropertyChanged;
                        }
                    }
                }
            }
            /// <summary>
            /// Reports the flag as the text "1" or "0" rather than Yes or No; a missing options
            /// object also shows "0".
            /// </summary>
            public string Data1
            {
                get
                {
                    if (PaidDiagnosticsOptionsSettingsInstance != null)
                    {
                        return PaidDiagnosticsOptionsSettingsInstance.EnableExpoAdjP ? "1" : "0";
                    }
                    return "0";
                }
            }
            /// <summary>
            /// ChainLatestNP is returned as an int, with 0 when the options object is missing.
            /// </summary>
            public int Data2
            {
                get
                {
                    if (PaidDiagnosticsOptionsSettingsInstance == null)
                    {
                        return 0;
                    }
                    return PaidDiagnosticsOptionsSettingsInstance.ChainLatestNP;
                }
            }
            /// <summary>
            /// A missing options object and a false flag both show "No".
            /// </summary>
            public string Data3
            {
                get
                {
                    if (PaidDiagnosticsOptionsSettingsInstance != null)
                    {
                        return PaidDiagnosticsOptionsSettingsInstance.EnableResZeroP ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            /// <summary>
            /// Only ModelOptions is null-checked; the value comes from its
            /// CLOptions.Paid_ResidualOption, with empty text when ModelOptions is missing.
            /// </summary>
            public string Data4
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.CLOptions.Paid_ResidualOption;
                }
            }
            /// <summary>
            /// Yes or No from CLOptions.EnablePrcsVar, with "No" when the options object is
            /// missing.
            /// </summary>
            public string Data5
            {
                get
                {
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.EnablePrcsVar ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            public string Data6
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.CLOptions.PrVrDist;
                }
            }

            /// <summary>
            /// Incd counterpart of Data1, read from EnableExpoAdjI and formatted as "1" or "0".
            /// </summary>
            public string Data7
            {
                get
                {
                    if (IncdDiagnosticsOptionsSettingsInstance != null)
                    {
                        return IncdDiagnosticsOptionsSettingsInstance.EnableExpoAdjI ? "1" : "0";
                    }
                    return "0";
                }
            }
            /// <summary>
            /// Incd counterpart of Data2, from ChainLatestNI, with 0 when missing.
            /// </summary>
            public int Data8
            {
                get
                {
                    if (IncdDiagnosticsOptionsSettingsInstance == null)
                    {
                        return 0;
                    }
                    return IncdDiagnosticsOptionsSettingsInstance.ChainLatestNI;
                }
            }
            public string Data9
            {
                get
                {
                    if (IncdDiagnosticsOptionsSettingsInstance != null)
                    {
                        return IncdDiagnosticsOptionsSettingsInstance.EnableResZeroI ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            /// <summary>
            /// Incd counterpart of Data4, from CLOptions.Incd_ResidualOption, with empty text when
            /// missing.
            /// </summary>
            public string Data10
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.CLOptions.Incd_ResidualOption;
                }
            }
            /// <summary>
            /// Reads the same EnablePrcsVar member as Data5; the Incd side has no separate member
            /// in these reads.
            /// </summary>
            public string Data11
            {
                get
                {
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.EnablePrcsVar ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            /// <summary>
            /// Reads the same PrVrDist member as Data6, with empty text when the options object is
            /// missing.
            /// </summary>
            public string Data12
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.CLOptions.PrVrDist;
                }
            }
            /// <summary>
            /// Only the UID is kept, so the sources can be registered after this wrapper is built;
            /// a null segment throws here.
            /// </summary>
            public ModelOptionsSettings(Segment segment)
            {
                SegmentUID = segment.UID;
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// Shows four Yes/No flags from ModelOptions.CLOptions: EnableLimitIncHistorical and
        /// EnableLimitIncFuture for the PaidCL and IncdCL prefixes. Each flag shows "No" when the
        /// options object is missing.
        /// </summary>
        public class ChainLadderOptionsSettings : INotifyPropertyChanged
        {
            private string SegmentUID { get; set; }
            private ModelOptions _modelOptions;
            private ModelOptions ModelOptions
            {
                get
                {
                    // Each read resolves All_Model_Options for the segment again and keeps the
                    // event subscription on whatever object is currently registered.
                    ModelOptions = ObjectManager.Instance.FindObjectFromExportID(SegmentUID, eDataObjectType.All_Model_Options.ToString(), "") as ModelOptions;
                    return _modelOptions;
                }
                set
                {
                    if (_modelOptions != value)
                    {
                        if (_modelOptions != null)
                        {
                            _modelOptions.PropertyChanged -= DoPropertyChanged;
                        }
                        _modelOptions = value;
                        if (_modelOptions != null)
                        {
                            _modelOptions.PropertyChanged += DoPropertyChanged;
                        }
                    }
                }
            }
            private void DoPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                EventHelper.FireEvent(PropertyChanged, this, "");
            }
            /// <summary>
            /// Leaves SegmentUID null, so lookups pass a null UID to ObjectManager.
            /// </summary>
            public ChainLadderOptionsSettings()
            { }
            public string Data1
            {
                get
                {
                    // A missing options object and a false flag both yield "No", so the display
                    // cannot tell them apart.
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.PaidCL_EnableLimitIncHistorical ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            public string Data2
            {
                get
                {
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.PaidCL_EnableLimitIncFuture ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            public string Data3
            {
                get
                {
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.IncdCL_EnableLimitIncHistorical ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            public string Data4
            {
                get
                {
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.IncdCL_EnableLimitIncFuture ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            public ChainLadderOptionsSettings(Segment segment)
            {
                SegmentUID = segment.UID;
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// Combines CLOptions limit flags with BFOptions values from the segment's
        /// All_Model_Options object. Data1, Data2, Data6 and Data7 are Yes/No flags that show "No"
        /// when the object is missing. The remaining properties are strings that show empty text
        /// when it is missing.
        /// </summary>
        public class BFOptionsSettings : INotifyPropertyChanged
        {
            private string SegmentUID { get; set; }
            public BFOptionsSettings()
            { }
            private ModelOptions _modelOptions;
            private ModelOptions ModelOptions
            {
                get
                {
                    // Same lazy lookup and resubscription as the other option wrappers; the
                    // subscription is created only once a Data property has been read.
                    ModelOptions = ObjectManager.Instance.FindObjectFromExportID(SegmentUID, eDataObjectType.All_Model_Options.ToString(), "") as ModelOptions;
                    return _modelOptions;
                }
                set
                {
                    if (_modelOptions != value)
                    {
                        if (_modelOptions != null)
                        {
                            _modelOptions.PropertyChanged -= DoPropertyChanged;
                        }
                        _modelOptions = value;
                        if (_modelOptions != null)
                        {
                            _modelOptions.PropertyChanged += DoPropertyChanged;
                        }
                    }
                }
            }
            private void DoPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                EventHelper.FireEvent(PropertyChanged, this, "");
            }
            public string Data1
            {
                get
                {
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.PaidCL_EnableLimitIncHistorical ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            public string Data2
            {
                get
                {
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.PaidCL_EnableLimitIncFuture ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            /// <summary>
            /// Passes PaidBF_ExposureBase through unchanged.
            /// </summary>
            public string Data3
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.BFOptions.PaidBF_ExposureBase;
                }
            }
            public string Data4
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.BFOptions.PaidBF_BfModel;
                }
            }
            public string Data5
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.BFOptions.PaidBF_RatioDist;
                }
            }

            /// <summary>
            /// Data6 and Data7 read the IncdCL limit flags from CLOptions, not from BFOptions.
            /// </summary>
            public string Data6
            {
                get
                {
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.IncdCL_EnableLimitIncHistorical ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            public string Data7
            {
                get
                {
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.IncdCL_EnableLimitIncFuture ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            public string Data8
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.BFOptions.PaidBF_ExposureBase;
                }
            }
            public string Data9
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.BFOptions.PaidBF_BfModel;
                }
            }
            public string Data10
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.BFOptions.PaidBF_RatioDist;
                }
            }
            /// <summary>
            /// Stores only the UID; a null segment throws a NullReferenceException here.
            /// </summary>
            public BFOptionsSettings(Segment segment)
            {
                SegmentUID = segment.UID;
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// Combines CLOptions limit flags with CCOptions values from the segment's
        /// All_Model_Options object. Data1, Data2, Data7 and Data8 are Yes/No flags. Data3 to Data6
        /// read the PaidCC members and Data9 to Data12 the IncdCC members.
        /// </summary>
        public class CCOptionsSettings : INotifyPropertyChanged
        {
            private string SegmentUID { get; set; }
            public CCOptionsSettings()
            { }
            private ModelOptions _modelOptions;
            private ModelOptions ModelOptions
            {
                get
                {
                    // Re-resolved on every read, as in the other option wrappers, so the displayed
                    // values follow whichever object is currently registered.
                    ModelOptions = ObjectManager.Instance.FindObjectFromExportID(SegmentUID, eDataObjectType.All_Model_Options.ToString(), "") as ModelOptions;
                    return _modelOptions;
                }
                set
                {
                    if (_modelOptions != value)
                    {
                        if (_modelOptions != null)
                        {
                            _modelOptions.PropertyChanged -= DoPropertyChanged;
                        }
                        _modelOptions = value;
                        if (_modelOptions != null)
                        {
                            _modelOptions.PropertyChanged += DoPropertyChanged;
                        }
                    }
                }
            }
            private void DoPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                EventHelper.FireEvent(PropertyChanged, this, "");
            }
            public string Data1
            {
                get
                {
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.PaidCL_EnableLimitIncHistorical ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            public string Data2
            {
                get
                {
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.PaidCL_EnableLimitIncFuture ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            public string Data3
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.CCOptions.PaidCC_ExposureBase;
                }
            }
            public string Data4
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.CCOptions.PaidCC_BfModel;
                }
            }
            /// <summary>
            /// Translates the stored PaidCC_TrendFactorsOpt code into Yes or No, and into empty
            /// text when the code is not recognised.
            /// </summary>
            public string Data5
            {
                get
                {
                    string res = "";
                    if (ModelOptions != null)
                    {
                        // The comparison is ordinal and case-sensitive. "Input1" shows Yes and
                        // "None" shows No. Any other value, including null or "none", leaves empty
                        // text, as does a missing options object.
                        if (ModelOptions.CCOptions.PaidCC_TrendFactorsOpt == "Input1")
                        {
                            res = "Yes";
                        }
                        else if (ModelOptions.CCOptions.PaidCC_TrendFactorsOpt == "None")
                        {
                            res = "No";
                        }
                    }
                    return res;
                }
            }
            /// <summary>
            /// The decay rate is formatted with the current culture, so 0.25 shows as "0.25" under
            /// a culture with a point separator and "0,25" under one with a comma. Missing options
            /// give empty text.
            /// </summary>
            public string Data6
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.CCOptions.PaidCC_DecayRate.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }
            }
            /// <summary>
            /// Data7 and Data8 read the IncdCL limit flags, with "No" for a false flag or a missing
            /// object.
            /// </summary>
            public string Data7
            {
                get
                {
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.IncdCL_EnableLimitIncHistorical ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            public string Data8
            {
                get
                {
                    if (ModelOptions != null)
                    {
                        return ModelOptions.CLOptions.IncdCL_EnableLimitIncFuture ? "Yes" : "No";
                    }
                    return "No";
                }
            }
            public string Data9
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.CCOptions.IncdCC_ExposureBase;
                }
            }
            public string Data10
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.CCOptions.IncdCC_BfModel;
                }
            }
            /// <summary>
            /// Incd counterpart of Data5, using the same exact "Input1" and "None" codes on
            /// IncdCC_TrendFactorsOpt, with empty text for anything else.
            /// </summary>
            public string Data11
            {
                get
                {
                    string res = "";
                    if (ModelOptions != null)
                    {
                        if (ModelOptions.CCOptions.IncdCC_TrendFactorsOpt == "Input1")
                        {
                            res = "Yes";
                        }
                        else if (ModelOptions.CCOptions.IncdCC_TrendFactorsOpt == "None")
                        {
                            res = "No";
                        }
                    }
                    return res;
                }
            }
            /// <summary>
            /// Incd decay rate, formatted with the current culture like Data6.
            /// </summary>
            public string Data12
            {
                get
                {
                    if (ModelOptions == null)
                    {
                        return "";
                    }
                    return ModelOptions.CCOptions.IncdCC_DecayRate.ToString(System.Globalization.CultureInfo.CurrentCulture);
                }
            }
            /// <summary>
            /// Stores only the UID, so constructing the summary never requires the options object
            /// to exist; a null segment throws a NullReferenceException here.
            /// </summary>
            public CCOptionsSettings(Segment segment)
            {
                SegmentUID = segment.UID;
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
