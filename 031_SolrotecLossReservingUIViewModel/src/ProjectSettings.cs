/*
 * Holds the shape and option settings of a loss-reserving project and keeps the loaded triangle
 * structure in line with them. The shape covers the number and length of exposure and development
 * periods, the first exposure month and year, and the partial last calendar period; the options
 * cover discounting, simulation and output. Setters record validation messages in an error
 * dictionary read through IDataErrorInfo, and most shape setters recompute the derived as-of and
 * accounting dates. Edits follow IEditableObject: BeginEdit snapshots a shallow copy, CancelEdit
 * copies it back by reflection, and EndEdit validates the shape, pushes it into the Structure and
 * resizes or recalculates every object. Settings are exchanged as segment-prefixed key/value pairs
 * for project files and engine input, and through a Serializer for saved projects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Subjects;
using System.Reflection;
using System.Windows.Input;

using CommonServiceLocator;
using Newtonsoft.Json.Linq;
using SyvaLio;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interaction;
using Prism.Commands;
using Prism.Events;

using Prirebex.Model;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel.DataProcessing;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.ViewModel
{
  public class ProjectSettings : VMThatCanGenerateLabels, IEditableObject, IDataErrorInfo
  {
    /// <summary>
    /// Read once by the static constructor from the executable's appSettings key
    /// "enableAsymmetric"; it stays false when the key is missing or does not parse as a bool. When
    /// true, IsStochasticAvailable and the simulation and diagnostic buttons stay on even if
    /// development and exposure period lengths differ.
    /// </summary>
    private static readonly bool EnableAsymmetric;

    /// <summary>
    /// SetToDefaultValues assigns this through ExpoTypeName, so it only takes effect if an
    /// ExposurePeriodType has this GenericPeriod.
    /// </summary>
    public const string AccidentPeriod = "Accident Period";
    private const string HalfYear = "HalfYear";
    /// <summary>
    /// ExposureForDisplay and DevelopmentForDisplay swap the enum name held in SemiAnnual for this
    /// text before adding the plural "s".
    /// </summary>
    private const string Half_Year = "Half Year";
    private const string SemiAnnual = "SemiAnnual";

    /// <summary>
    /// Shallow snapshot taken by BeginEdit and cleared by ResetState and EndEdit.
    /// UnlockTablesIfNeeded and UpdateProjectFromStructureChanges compare against it to find which
    /// shape values the edit changed.
    /// </summary>
    private ProjectSettings PreviousState;
    private ProjectViewModel _MyViewModel;
    private Structure _MyStructure;

    /// <summary>
    /// These static defaults are set only by InitializeDebugEnvironment; ProjectTemplate and
    /// TemplatesFolder fall back to them while their instance fields are null.
    /// </summary>
    private static string defaultProjectTemplate;
    private static string defaultTemplatesFolder;

    private int numPeriods;
    private string _ProjectName;
    private ProjectDisplayFormatSettings _displaySettings;
    private string _CompanyName;
    private string _PrimaryAnalyst;
    private string _ProjectStatusValues;
    private string _ProjectStatus;
    private string _LastActivity;
    private bool __runlocal;
    private string _Description;
    private string _History;
    /// <summary>
    /// Counts from before an import; SetToDefaultValues and AdjustStructureAfterRPImport refresh
    /// them.
    /// </summary>
    private int _nExpoPeriods;
    private int _PreviousnExpoPeriods;
    private int _nDevlPeriods;
    private int _PreviousnDevlPeriods;
    private int _FirstExposurePeriodYear;
    private int _FirstExposurePeriodEndMonth;
    private int _ExposurePeriodInterval;
    private bool _IsFirstExpPerIncAllPrior;
    /// <summary>
    /// Both lengths are also used as integers meaning months: LenDevlPeriods accepts 1, 3, 6 or 12
    /// and casts them to this enum, and AsOfDateHelper adds (int)_LenExpoPeriods as a month count.
    /// </summary>
    private DevelopmentPeriodHelper.DevelopmentPeriodLengthValues _LenDevPeriods;
    private DevelopmentPeriodHelper.DevelopmentPeriodLengthValues _LenExpoPeriods;
    /// <summary>
    /// Months in the first development period; validation keeps it between 1 and the exposure
    /// period length.
    /// </summary>
    private int _FirstDevelopmentMonth;
    /// <summary>
    /// Months in the last calendar period; the LenLastCalPeriod setter caps it at the development
    /// period length.
    /// </summary>
    private int _LenLastCalPeriod;
    /// <summary>
    /// Null until AsOfDateHelper succeeds; AsOfDate then shows "Invalid!" and AsOfDateAsDateTime
    /// yields DateTime.MinValue.
    /// </summary>
    private DateTime? _asOfDate;
    private string _AccountingDate;
    private int _nSimulations;
    private string _ModelName;
    private System.Windows.Input.ICommand _CloseWindowCommand;
    private string projectTemplate;
    private string templatesFolder;
    private DefaultModelSelections _DefaultModelSelections = new DefaultModelSelections();
    /// <summary>
    /// Two long option names are kept in an abbreviated form here; see SaveResultsOpt.
    /// </summary>
    private string _SaveResultsOpt = "No";

    /// <summary>
    /// Runs once per process, before any instance is built, so the flag cannot change while the
    /// application runs.
    /// </summary>
    static ProjectSettings()
    {
      bool enableAsymmetric;
      KeyValueConfigurationElement setting = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["enableAsymmetric"];
      if (setting != null && setting.Value != null && bool.TryParse(setting.Value, out enableAsymmetric))
        EnableAsymmetric = enableAsymmetric;
    }

    /// <summary>
    /// Builds an instance with no view model or structure: AsOfDateHelper stops at its structure
    /// check, and TermDiscountVM and the stochastic table mapper stay unset.
    /// </summary>
    public ProjectSettings()
    {
      _asymmetricConfirmationRequest = new NovusInteractionWeakHolder<Confirmation>();
      _saveChangesCommand = new DelegateCommand(SaveChanges);
      _saveChangesInBatchModeCommand = new DelegateCommand(SaveChangesInBatchMode);
      _changesConfirmed = new NovusInteractionWeakHolder<Notification>();
      // DisplaySettings is still null at this point, so UpdateCurrentNumberFormat copies the
      // digits from the local NumberFormat.
      InitializeDisplaySettings();
      _CloseWindowCommand = new DelegateCommand<string>(CloseProjectSettingsAction);
      _allPriorAlgorithm = AllPriorAlgorithm.All.First();
    }

    /// <summary>
    /// Defaults are applied before AsOfDateHelper so the first as-of date comes from them, and
    /// _currentValuationDate takes that date so SaveChanges only resends prior data once the date
    /// really moves.
    /// </summary>
    public ProjectSettings(ProjectViewModel theMyViewModel, Structure ActiveStructure)
      : base((Segment)null)
    {
      _asymmetricConfirmationRequest = new NovusInteractionWeakHolder<Confirmation>();
      _saveChangesCommand = new DelegateCommand(SaveChanges);
      _saveChangesInBatchModeCommand = new DelegateCommand(SaveChangesInBatchMode);
      _changesConfirmed = new NovusInteractionWeakHolder<Notification>();
      InitializeDisplaySettings();
      _MyViewModel = theMyViewModel;
      _MyStructure = ActiveStructure;
      TermDiscountVM = new TermDiscountVM(this);
      _CloseWindowCommand = new DelegateCommand<string>(CloseProjectSettingsAction);
      // Runs after TermDiscountVM and the structure are set, because changeDDLScale reaches
      // FirstDevelopmentMonth, whose setter validates and recomputes the dates.
      SetToDefaultValues();
      _displaySettings = new ProjectDisplayFormatSettings(theMyViewModel);
      AsOfDateHelper();
      _currentValuationDate = AsOfDateAsDateTime;
      // Each instance gets its own clone of the first algorithm, so changes on it do not touch the
      // shared AllPriorAlgorithm.All entry.
      _allPriorAlgorithm = AllPriorAlgorithm.All.First().Clone();
      _stochasticTableMapper = new StochasticTableMapper(theMyViewModel);
    }

    /// <summary>
    /// Creates a Templates folder under the user's Personal folder and uses "tables.apt" there as
    /// the default template only when that file exists; otherwise the default template is an empty
    /// string.
    /// </summary>
    private static void InitializeDebugEnvironment()
    {
      defaultTemplatesFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Solrotec\Arius\Templates");
      Directory.CreateDirectory(defaultTemplatesFolder);
      defaultProjectTemplate = Path.Combine(defaultTemplatesFolder, "tables.apt");
      if (!File.Exists(defaultProjectTemplate))
        defaultProjectTemplate = "";
    }

    #region internal pass-throughs
    /// <summary>
    /// EndEdit copies these selections into every segment that uses defaults; BeginEdit stores a
    /// clone so cancelling an edit can restore them.
    /// </summary>
    public DefaultModelSelections DefaultModelSelections
    {
      get { return _DefaultModelSelections; }
      set { _DefaultModelSelections = value; }
    }

    #endregion

    public ProjectViewModel MyViewModel
    {
      get { return _MyViewModel; }
    }

    [Description("Project.Information.ProjectName")]
    public string ProjectName
    {
      get { return _ProjectName; }
      set
      {
        // The value is stored even when invalid; any stale message is removed first so the error
        // text always matches the current value.
        _ProjectName = value;
        if (string.IsNullOrEmpty(value))
        {
          if (_errors.ContainsKey("ProjectName"))
            _errors.Remove("ProjectName");
          if (!_errors.ContainsKey("ProjectName"))
            _errors.Add("ProjectName", "Project Name Required");
        }
        else
        {
          if (_errors.ContainsKey("ProjectName"))
            _errors.Remove("ProjectName");
          // The check uses the platform's invalid file-name characters, since the project name can
          // become part of a file name.
          if ((_ProjectName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
             && !_errors.ContainsKey("ProjectName"))
            _errors.Add("ProjectName", "A Project Name can't contain any of the following characters:\n\\ / : * ? \" < > |");
        }
        OnPropertyChanged(() => ProjectName);
      }
    }

    public ProjectDisplayFormatSettings DisplaySettings
    {
      get { return _displaySettings; }
    }

    /// <summary>
    /// Always empty; errors are reported per property through the indexer only.
    /// </summary>
    public string Error
    {
      get { return string.Empty; }
    }

   
    /// <summary>
    /// A blank error clears the entry and a non-blank one replaces it, both under the trimmed name.
    /// The change notification makes a bound view query the indexer again; a blank property name
    /// does nothing.
    /// </summary>
    private void SetError(string propertyName, string error)
    {
      if (String.IsNullOrWhiteSpace(propertyName))
        return;
      if (String.IsNullOrWhiteSpace(error))
      {
        _errors.Remove(propertyName.Trim());
      }
      else
      {
        _errors[propertyName.Trim()] = error.Trim();
      }
      OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Returns null when the property has no entry, which IDataErrorInfo bindings read as valid.
    /// </summary>
    public string this[string columnName]
    {
      get
      {
        string result = null;
        if (_errors.ContainsKey(columnName))
          result = _errors[columnName];
        return result;
      }
    }

    /// <summary>
    /// Both values are bounded by the exposure period length, not the development length. Example:
    /// quarterly exposure periods (3 months) with FirstDevelopmentMonth 4 store "values should be
    /// from 1 to 3". Old entries are removed before new ones are added, and both properties raise
    /// change so both bound fields refresh their error state.
    /// </summary>
    private void ValidateFirstDevelopmentMonthAndLastCalendarPeriodInMonths()
    {
      string firstDevelopmentMonthError = null;
      string lastCalendarPeriodInMonthsError = null;

      if (this.FirstDevelopmentMonth < 1 || this.FirstDevelopmentMonth > (int)this._LenExpoPeriods)
      {
        firstDevelopmentMonthError = "First Development Month values should be from 1 to " + (int)this._LenExpoPeriods;
      }

      if (this.LenLastCalPeriod < 1 || this.LenLastCalPeriod > (int)this._LenExpoPeriods)
      {
        lastCalendarPeriodInMonthsError = "Last Calendar Period In Months values should be from 1 to " + (int)this._LenExpoPeriods;
      }

      if (this._errors.ContainsKey("FirstDevelopmentMonth"))
      {
        this._errors.Remove("FirstDevelopmentMonth");
      }

      if (this._errors.ContainsKey("LenLastCalPeriod"))
      {
        this._errors.Remove("LenLastCalPeriod");
      }

      if (firstDevelopmentMonthError != null)
        this._errors.Add("FirstDevelopmentMonth", firstDevelopmentMonthError);

      if (lastCalendarPeriodInMonthsError != null)
        this._errors.Add("LenLastCalPeriod", lastCalendarPeriodInMonthsError);

      OnPropertyChanged(() => this.FirstDevelopmentMonth);
      OnPropertyChanged(() => this.LenLastCalPeriod);
    }

    public string ProjectTemplate
    {
      // Only null falls back to the static default; an empty string set by the user is kept.
      get { return projectTemplate ?? defaultProjectTemplate; }
      set
      {
        if (value == projectTemplate)
          return;
        projectTemplate = value;
        OnPropertyChanged("ProjectTemplate");
      }
    }

    public string TemplatesFolder
    {
      get { return templatesFolder ?? defaultTemplatesFolder; }
      set
      {
        if (value == templatesFolder)
          return;
        templatesFolder = value;
        OnPropertyChanged("TemplatesFolder");
      }
    }

    public string CompanyName
    {
      get { return _CompanyName; }
      set { _CompanyName = value; }
    }

    [Description("Project.Information.PrimaryAnalyst")]
    public string PrimaryAnalyst
    {
      get { return _PrimaryAnalyst; }
      set { _PrimaryAnalyst = value; }
    }

    public string[] ProjectStatusValues
    {
      get { return new[] { "Pending", "Open", "In Review", "Complete"}; }
    }

    [Description("Project.Information.ProjectStatus")]
    public string ProjectStatus
    {
      get { return _ProjectStatus; }
      set { _ProjectStatus = value; }
    }

    [Description("Project.Information.LastActivity")]
    public string LastActivity
    {
      get { return _LastActivity; }
      set { _LastActivity = value; }
    }

    /// <summary>
    /// Under automation, a RunLocal.txt file in the common application data folder overrides the
    /// stored flag whenever its whole text parses as a bool. The file is read on every get. The
    /// setter writes only the field, so the override never reaches Serialize, which reads
    /// __runlocal directly.
    /// </summary>
    private bool _RunLocal
    {
      get
      {
        if (ObjectManager.isFromAutomation)
        {
          string overridePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Solrotec\Arius\MatlabOverride\RunLocal.txt");
          if (File.Exists(overridePath))
          {
            using (var reader = new StreamReader(overridePath))
            {
              bool isOverriden;
              if (bool.TryParse(reader.ReadToEnd(), out isOverriden))
                return isOverriden;
            }
          }
        }
        return __runlocal;
      }
      set { __runlocal = value; }
    }
    [Description("Project.Information.RunLocation")]
    public bool RunLocal
    {
      get { return _RunLocal; }
      set { _RunLocal = value; }
    }

    /// <summary>
    /// Returns an empty array when no structure is attached; otherwise one string per development
    /// age from the structure's live calculations.
    /// </summary>
    public string[] GetDevelopmentLabels()
    {
      if (_MyStructure == null)
        return new string[] { };

      return _MyStructure.LiveCalculations.DevAgeProcessor().Select(v => v.ToString()).ToArray();
    }

    public NumberFormatInfo NumberFormat
    {
      get { return _numberFormat; }
      set
      {
        if (Equals(value, _numberFormat))
          return;
        _numberFormat = value;
        OnPropertyChanged(() => NumberFormat);
      }
    }

    /// <summary>
    /// These private wrappers let Serialize save and restore the digit counts inside the
    /// NumberFormat object, which they change in place.
    /// </summary>
    private int NumberDecimalDigits
    {
      get { return NumberFormat.NumberDecimalDigits; }
      set { NumberFormat.NumberDecimalDigits = value; }
    }

    private int PercentDecimalDigits
    {
      get { return NumberFormat.PercentDecimalDigits; }
      set { NumberFormat.PercentDecimalDigits = value; }
    }

    /// <summary>
    /// Follows _RunLocal, so the automation override file also decides this value.
    /// </summary>
    public bool RunServer
    {
      get { return !_RunLocal; }
    }

    [Description("Project.Information.ProjectDescription")]
    public string Description
    {
      get { return _Description; }
      set { _Description = value; }
    }

    [Description("Project.Information.ProjectHistory")]
    public string History
    {
      get { return _History; }
      set { _History = value; }
    }

    [Description("Project.Properties.nExpoPeriods")]
    public int nExpoPeriods
    {
      get { return _nExpoPeriods; }
      // The setter does not check the value; shape rules run later in ValidateShapeParameters,
      // which is why it only clears the nDevlPeriods message here.
      set
      {
        // numPeriods only carries the value through this setter and the nDevlPeriods one.
        numPeriods = value;
        _nExpoPeriods = numPeriods;
        SetError("nDevlPeriods", string.Empty);
        // The as-of date depends on the number of periods, so it is recomputed on each set.
        this.AsOfDateHelper();
        OnPropertyChanged(() => this.ExposureForDisplay);
      }
    }

    [Description("Project.Properties.nDevlPeriods")]
    public int nDevlPeriods
    {
      get { return _nDevlPeriods; }
      set
      {
        numPeriods = value;
        _nDevlPeriods = numPeriods;
        SetError("nDevlPeriods", string.Empty);
        this.AsOfDateHelper();
        OnPropertyChanged(() => this.DevelopmentForDisplay);
      }
    }

    [Description("Project.Properties.FirstExposurePeriodYear")]
    public int FirstExposurePeriodYear
    {
      get { return _FirstExposurePeriodYear; }
      set
      {
        // The year is stored even when out of range; only the message marks it invalid.
        // AsOfDateHelper still runs and may produce a date from it.
        _FirstExposurePeriodYear = value;
        int maxYear = 2999;
        if (_FirstExposurePeriodYear < 1900 || _FirstExposurePeriodYear > maxYear)
        {
          if (!_errors.ContainsKey("FirstExposurePeriodYear"))
            _errors.Add("FirstExposurePeriodYear", "Year of First Exposure Period value must be between 1900 and " + maxYear);
        }
        else
        {
          if (_errors.ContainsKey("FirstExposurePeriodYear"))
            _errors.Remove("FirstExposurePeriodYear");
        }

        this.AsOfDateHelper();
      }
    }

    [Description("Project.Properties.FirstExposurePeriodEndMonth")]
    public int FirstExposurePeriodEndMonth
    {
      get { return _FirstExposurePeriodEndMonth; }
      set
      {
        // An out-of-range month is stored too; AsOfDateHelper then fails to build a DateTime and
        // AccountingDate becomes "Invalid!".
        _FirstExposurePeriodEndMonth = value;
        if (FirstExposurePeriodEndMonth > 12 || FirstExposurePeriodEndMonth < 1)
        {
          if (!_errors.ContainsKey("FirstExposurePeriodEndMonth"))
            _errors.Add("FirstExposurePeriodEndMonth", "Exposure Periods values must be between 1 and 12");
        }
        else
        {
          if (_errors.ContainsKey("FirstExposurePeriodEndMonth"))
            _errors.Remove("FirstExposurePeriodEndMonth");
        }

        this.AsOfDateHelper();
      }
    }

    public int ExposurePeriodInterval
    {
      get { return this._ExposurePeriodInterval; }
      set { this._ExposurePeriodInterval = value; }
    }

    /// <summary>
    /// Zero-based view of the interval for index-based bindings: an interval of 3 reads as 2, and
    /// setting 2 stores 3.
    /// </summary>
    public int ExposurePeriodIntervalMinusOne
    {
      get { return this._ExposurePeriodInterval - 1; }
      set { this._ExposurePeriodInterval = value + 1; }
    }

    [Description("Project.Properties.LenDevlPeriods")]
    public virtual int LenDevlPeriods
    {
      get { return (int) _LenDevPeriods; }
      set
      {
        // Only month counts 1, 3, 6 and 12 are accepted; any other value throws
        // InvalidOperationException before anything changes.
        switch (value)
        {
          case 1:
          case 3:
          case 6:
          case 12:
            // SetProperty returns false when the value is unchanged, so an identical length leaves
            // the dropdowns and their selections alone.
            if (!this.SetProperty(ref this._LenDevPeriods, (DevelopmentPeriodHelper.DevelopmentPeriodLengthValues) value))
              return;
            this.AsOfDateHelper();
            // Rebuilds the first-development-month and last-calendar-period choices for the new
            // length and resets the selected month to a full period.
            this.changeDDLScale(this._LenDevPeriods);
            return;
          default: throw new InvalidOperationException();
        }
      }
    }

    public int PreviousLenDevlPeriods { get; set; }

    [Description("Project.Properties.IsLastDiagnalPartialPer")]
    public bool IsLastDiagonalPartialPer
    {
      // True when the last calendar period is shorter (or otherwise different) than a full
      // development period. Example: annual development (12) with LenLastCalPeriod 6 gives true.
      get { return !(this.LenDevlPeriods == this.LenLastCalPeriod); }
    }

    [Description("Project.Properties.IsFirstExpPerIncAllPrior")]
    public bool IsFirstExpPerIncAllPrior
    {
      get { return this._IsFirstExpPerIncAllPrior; }
      set
      {
        // Change notifications are raised only on a real change;
        // IsAllPriorAlgorithmSelectionAllowed is raised too because it depends on this flag.
        if (_IsFirstExpPerIncAllPrior == value)
          return;

        _IsFirstExpPerIncAllPrior = value;
        this.OnPropertyChanged(() => this.IsFirstExpPerIncAllPrior);
        this.OnPropertyChanged(() => this.IsAllPriorAlgorithmSelectionAllowed);
      }
    }

    public bool IsAllPriorAlgorithmSelectionAllowed
    {
      get
      {
        bool isDataImportEnabled = false;
        // The result also depends on the project controller having data import enabled; with no
        // controller registered it is false.
        ProjectController projectController = ServiceLocator.Current.GetInstance<ProjectController>();

        if (projectController != null)
        {
          isDataImportEnabled = projectController.IsDataImportEnabled;
        }

        return this._IsFirstExpPerIncAllPrior && isDataImportEnabled;
      }
    }

    [Description("Project.Properties.LenDevPeriods")]
    public virtual string LenDevPeriods
    {
      get { return this._LenDevPeriods.ToString(); }
      set
      {
        // A null value is ignored. Enum.Parse accepts a member name or a numeric string and throws
        // on anything else, so an unknown name leaves the old length in place.
        if (value != null && _LenDevPeriods != (DevelopmentPeriodHelper.DevelopmentPeriodLengthValues)Enum.Parse(typeof(DevelopmentPeriodHelper.DevelopmentPeriodLengthValues), value))
        {
          _LenDevPeriods = (DevelopmentPeriodHelper.DevelopmentPeriodLengthValues)Enum.Parse(typeof(DevelopmentPeriodHelper.DevelopmentPeriodLengthValues), value);
          // Shape errors are cleared here and rebuilt by ValidateShapeParameters when the edit
          // ends.
          SetError("LenExpoPeriods", string.Empty);
          SetError("nDevlPeriods", string.Empty);
          // The dropdowns are rebuilt before validation so the bounds check runs on the new
          // default months. Unlike the int setter, this path does not call AsOfDateHelper itself;
          // the dates move only when FirstDevelopmentMonth or LenLastCalPeriod change under
          // changeDDLScale.
          changeDDLScale(_LenDevPeriods);

          this.ValidateFirstDevelopmentMonthAndLastCalendarPeriodInMonths();

          OnPropertyChanged(() => AsOfDate);
          OnPropertyChanged(() => AccountingDate);
          OnPropertyChanged(() => IsStochasticAvailable);
          OnPropertyChanged(() => DevelopmentForDisplay);
        }
      }
    }

    /// <summary>
    /// Exposure and development lengths as month counts, e.g. 3 for Quarter.
    /// </summary>
    public int ExpoPeriodLength
    {
      get { return (int)_LenExpoPeriods; }
    }

    public int DevPeriodLength
    {
      get { return (int)_LenDevPeriods; }
    }

    [Description("Project.Properties.LenExpoPeriods")]
    public string LenExpoPeriods
    {
      get { return _LenExpoPeriods.ToString(); }

      set
      {
        // A null value is ignored; a name that does not parse makes Enum.Parse throw before any
        // state changes.
        if (value == null)
          return;

        DevelopmentPeriodHelper.DevelopmentPeriodLengthValues newValue =
          (DevelopmentPeriodHelper.DevelopmentPeriodLengthValues)Enum.Parse(typeof(DevelopmentPeriodHelper.DevelopmentPeriodLengthValues), value);
        if (_LenExpoPeriods != newValue)
        {
          UpdateExpoPeriodLength(newValue);
        }
      }
    }

    public System.Windows.Input.ICommand CloseWindowCommand
    {
      get { return _CloseWindowCommand; }
    }

    public bool isTimeHorizonVisible
    {
      get
      {
        // Hidden only when ModelName is exactly "Ultimate" (case-sensitive); the ModelName setter
        // raises this name.
        return ("Ultimate".Equals(ModelName) ? false : true);
      }
    }
    public bool isTimeHorizonEnabled
    {
      get
      {
        return true;
      }
      private set
      {
        _isTimeHorizonEnabled = value;
        OnPropertyChanged(() => isTimeHorizonEnabled);
      }
    }

    /// <summary>
    /// Shared by the LenExpoPeriods setter and UpdateFromRpProject. It assigns without an equality
    /// check, so an import always revalidates. Validation is needed because the allowed
    /// first-development and last-calendar months are bounded by the exposure length.
    /// </summary>
    private void UpdateExpoPeriodLength(DevelopmentPeriodHelper.DevelopmentPeriodLengthValues newValue)
    {
      _LenExpoPeriods = newValue;
      SetError("LenExpoPeriods", string.Empty);
      SetError("nDevlPeriods", string.Empty);

      this.ValidateFirstDevelopmentMonthAndLastCalendarPeriodInMonths();

      AsOfDateHelper();
      // The development-length text is raised again because dependent displays and
      // IsStochasticAvailable compare it with the exposure length.
      OnPropertyChanged(() => LenDevPeriods);
      OnPropertyChanged(() => IsStochasticAvailable);
      OnPropertyChanged(() => ExposureForDisplay);
    }

    /// <summary>
    /// Raised by SaveChanges with the title "Warning" when the shape can still change but
    /// stochastic models would not be available; the change runs only if the user confirms.
    /// </summary>
    public NovusInteractionRequest<Confirmation> AsymmetricConfirmation
    {
      get { return _asymmetricConfirmationRequest.Request; }
    }

    readonly NovusInteractionWeakHolder<Confirmation> _asymmetricConfirmationRequest;
    /// <summary>
    /// Raised at the start of every applied change so the view can react to the committed settings.
    /// </summary>
    public NovusInteractionRequest<Notification> ChangesConfirmed
    {
      get { return _changesConfirmed.Request; }
    }

    readonly NovusInteractionWeakHolder<Notification> _changesConfirmed;
    private readonly DelegateCommand _saveChangesCommand;
    public ICommand SaveChangesCommand
    {
      get { return _saveChangesCommand; }
    }

    private readonly DelegateCommand _saveChangesInBatchModeCommand;
    public ICommand SaveChangesInBatchModeCommand
    {
      get { return _saveChangesInBatchModeCommand; }
    }

    /// <summary>
    /// Each dropdown lists the months of one development period in descending order, e.g. Quarter
    /// gives {3, 2, 1}; any unmatched length gets the twelve-month list, like Year.
    /// </summary>
    private void changeDDLScale(DevelopmentPeriodHelper.DevelopmentPeriodLengthValues pervalues)
    {
      switch (pervalues)
      {
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Month:
          this.FirstDevelopmentMonthValues = new[] { 1 };
          this.LastCalendarPeriodMonthValues = new[] { 1 };
          break;
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Quarter:
          this.FirstDevelopmentMonthValues = new[] { 3, 2, 1 };
          this.LastCalendarPeriodMonthValues = new[] { 3, 2, 1 };
          break;
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.SemiAnnual:
          this.FirstDevelopmentMonthValues = new[] { 6, 5, 4, 3, 2, 1 };
          this.LastCalendarPeriodMonthValues = new[] { 6, 5, 4, 3, 2, 1 };
          break;
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Year:
          this.FirstDevelopmentMonthValues = new[] { 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 };
          this.LastCalendarPeriodMonthValues = new[] { 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 };
          break;
        default:
          this.FirstDevelopmentMonthValues = new[] { 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 };
          this.LastCalendarPeriodMonthValues = new[] { 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 };
          break;
      }

      this.setDefaultDDLScale();
    }

    /// <summary>
    /// Skipped while ResetState copies values back, so restoring the length does not overwrite the
    /// restored first-development month and last calendar period.
    /// </summary>
    private void setDefaultDDLScale()
    {
      if (_isResetingState)
        return;
      // The default first development month is a full development period, e.g. 6 for SemiAnnual.
      switch (_LenDevPeriods)
      {
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Month:
          this.FirstDevelopmentMonth = 1;
          break;
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Quarter:
          this.FirstDevelopmentMonth = 3;
          break;
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.SemiAnnual:
          this.FirstDevelopmentMonth = 6;
          break;
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Year:
          this.FirstDevelopmentMonth = 12;
          break;
        default:
          this.FirstDevelopmentMonth = 12;
          break;
      }

      // The last calendar period follows the first development month only when no structure-change
      // rule is pending; other rules set it in ApplyRuleAfterStuctureChange.
      if (this.AfterStructureChangeRule == AfterStructureChangeRule.NoChange)
      {
        this.LenLastCalPeriod = this.FirstDevelopmentMonth;
      }
    }

    [Description("Project.Properties.LenInitDevlPeriod")]
    public virtual int FirstDevelopmentMonth
    {
      get { return this._FirstDevelopmentMonth; }
      set
      {
        // Validation and the date update run only when the value changes.
        if (this.SetProperty(ref this._FirstDevelopmentMonth, value))
        {
          this.ValidateFirstDevelopmentMonthAndLastCalendarPeriodInMonths();
          this.AsOfDateHelper();
        }
      }
    }

    [Description("Project.Properties.LenLastCalPeriod")]
    public int LenLastCalPeriod
    {
      get { return this._LenLastCalPeriod; }
      set
      {
        // The stored value is capped at the development length: with quarterly development (3) a
        // value of 12 becomes 3. An unchanged capped value returns early without notifications.
        if (!SetProperty(ref this._LenLastCalPeriod, Math.Min(value, (int)this._LenDevPeriods)))
          return;

        this.ValidateFirstDevelopmentMonthAndLastCalendarPeriodInMonths();
        this.AsOfDateHelper();
        // The partial-period flag depends on this value, so its change is raised here.
        this.OnPropertyChanged(() => this.IsLastDiagonalPartialPer);
      }
    }

    [Description("Project.Properties.AsOfDate")]
    public string AsOfDate
    {
      get
      {
        // Formatted with the current culture's short date pattern; AsOfDateAsDateTime parses this
        // string back with the same pattern.
        return _asOfDate.HasValue ? _asOfDate.Value.ToShortDateString() : "Invalid!";
      }
    }

    [Description("Project.Properties.AccountingDate")]
    public string AccountingDate
    {
      get { return _AccountingDate; }
    }

    public string[] SaveResultsOptValues
    {
      get
      {
        // GetFoutput, IsSavedResultsbyIterationSelected and IsSavedResultsForGlmSelected rely on
        // the positions in this array.
        return new[] { "No", "Exposure Totals", "All Incrementals, by Iteration", "All Incrementals, by Year", "Correlation Ranks", "GLM Diagnostics" };
      }
    }

    [Description("Project.Options.SaveResultsOpt")]
    public string SaveResultsOpt
    {
      get
      {
        // Comparisons ignore case, so the abbreviated stored forms always come back as the long
        // names shown in SaveResultsOptValues.
        if (string.Compare(_SaveResultsOpt, "All Incr (x Iter)", true) == 0)
          return "All Incrementals, by Iteration";
        if (string.Compare(_SaveResultsOpt, "All Incr (x Yr)", true) == 0)
          return "All Incrementals, by Year";

        return _SaveResultsOpt;
      }
      set
      {
        // The two long names are stored abbreviated; every other value, including ones not in the
        // list, is stored as given.
        if (string.Compare(value, "All Incrementals, by Iteration", true) == 0)
          _SaveResultsOpt = "All Incr (x Iter)";
        else if (string.Compare(value, "All Incrementals, by Year", true) == 0)
          _SaveResultsOpt = "All Incr (x Yr)";
        else
          _SaveResultsOpt = value;

        OnPropertyChanged(() => SaveResultsOpt);
      }
    }

    public bool[] GetFoutput()
    {
      // Finds the position of the current option in SaveResultsOptValues; SingleOrDefault gives 0
      // when nothing matches, which is treated like "No". The switch maps options to four flags:
      // Exposure Totals sets flag 0, Correlation Ranks flag 1, by Iteration flag 2 and by Year
      // flag 3. "No" and GLM Diagnostics give all false; GLM is reported separately through
      // GlmSaveCsv.
      switch (SaveResultsOptValues.Zip(Enumerable.Range(0, SaveResultsOptValues.Length), (s, i) => Tuple.Create(s == SaveResultsOpt, i)).Where(t => t.Item1).Select(t => t.Item2).SingleOrDefault())
      {
        case 0:
          return new bool [4];
        case 1:
          return new bool [] { true, false, false, false };
        case 4:
          return new bool [] { false, true, false, false };
        case 2:
          return new bool [] { false, false, true, false };
        case 3:
          return new bool [] { false, false, false, true };
      }
      return new bool[4];
    }

    public bool IsSavedResultsbyIterationSelected()
    {
      // Compares with position 2 of SaveResultsOptValues ("All Incrementals, by Iteration").
      return this.SaveResultsOpt == this.SaveResultsOptValues[2];
    }

    public bool IsSavedResultsForGlmSelected()
    {
      // Compares with position 5 of SaveResultsOptValues ("GLM Diagnostics").
      return this.SaveResultsOpt == this.SaveResultsOptValues[5];
    }

    [Description("Project.Options.nSimulations")]
    public int nSimulations
    {
      get { return _nSimulations; }
      set
      {
        _nSimulations = value;
        OnPropertyChanged(() => nSimulations);
      }
    }

    [Description("Model.Options.ModelName")]
    public string ModelName
    {
      get { return _ModelName; }
      set
      {
        // Only the dependent visibility flag is raised; isTimeHorizonVisible reads this value.
        _ModelName = value;
        OnPropertyChanged("isTimeHorizonVisible");
      }
    }

    private bool _isTimeHorizonEnabled;

    private bool _ExposureTypeEnabled;

    /// <summary>
    /// Starts at 1, which is also the floor the Horizon setter enforces.
    /// </summary>
    private int _Horizon = 1;

    private bool _IsHorizonEnabled;

    private int _Seed;

    private string _EnDiscRate;

    private double _DiscountRate;

    private double[] _Percentiles;

    private DataDisplay[] _correlationTypeList;

    private string _CorrelationType;

    /// <summary>
    /// Choices for the two month dropdowns, rebuilt by changeDDLScale whenever the development
    /// length changes.
    /// </summary>
    private int[] _FirstDevelopmentMonthValues;

    private int[] _LastCalendarPeriodMonthValues;

    private void CloseProjectSettingsAction(string arg)
    {
      // Only the "Close" argument rolls back; the rollback is queued on the global task manager
      // rather than run inline.
      if (arg == "Close")
      {
        Global.TaskManager.BeginInvoke(() =>
        {
          this.ResetState();
        });
      }
    }

    private void SaveChanges()
    {
      // The change work is built once so both branches below can run the same steps.
      Action changeAction = () =>
      {
        _changesConfirmed.Request.NovusRaise(new Notification());
        var ea = ServiceLocator.Current.GetInstance<IEventAggregator>();
        if (ea != null)
        {
          ea.GetEvent<UpdateTableHeaderEvent>().Publish(null);
        }
        // Interpolation options are applied before the controller refreshes its commands so they
        // see the new shape.
        Project.SetInterpolationOptions(this);
        ProjectController controller = ServiceLocator.Current.GetInstance<ProjectController>();
        if (controller != null)
        {
          // The shape string is attached to the telemetry context only for the one tracked event,
          // then removed so it does not ride along with later events.
          controller?.Telemetry?.SetTelemetryProperty("Data Shape Parameters", this.GetDataShapeParameters());
          controller?.Telemetry?.TrackEvent("AriusDesktop.Project Shape Parameters");
          controller?.Telemetry?.RemoveTelemetryProperty("Data Shape Parameters");
          controller.UpdateCommands();

          // With a partial last diagonal the controller's smoothing ranges are adjusted to that
          // period.
          if (IsLastDiagonalPartialPer)
          {
            controller.AdjustSmoothingRangesForPartialPeriod();
          }

          // Prior data is resent when the as-of date moved since the last send. Because of the ||,
          // PriorAsOfDate is recomputed only when the as-of date is unchanged; a true result there
          // also triggers a resend.
          if (_currentValuationDate != AsOfDateAsDateTime || SetPriorValuationDate())
          {
            _currentValuationDate = this.AsOfDateAsDateTime;
            this.MyViewModel?.SendPriorSdfToXEngine();
          }
        }
      };

      // CanChangeShape is true only with no segments; when stochastic models would then be
      // unavailable the user must confirm first, and a refusal applies nothing.
      if (this.CanChangeShape && !IsStochasticAvailable)
      {
        _asymmetricConfirmationRequest.Request.NovusRaise(new Confirmation { Title = "Warning" }, e =>
        {
          if (e.Confirmed)
            RunWithSegmentDispatcher(changeAction);
        });
      }
      else
      {
        RunWithSegmentDispatcher(changeAction);
      }
    }

    /// <summary>
    /// Takes a DelayedDispatcher disposable from every segment model before running the action and
    /// disposes them all in finally, even when the action throws. The controller returned by the
    /// service locator is used without a null check.
    /// </summary>
    private void RunWithSegmentDispatcher(System.Action action)
    {
      var controller = CommonServiceLocator.ServiceLocator.Current.GetInstance<ProjectController>();
      var delayedDisposables = new List<IDisposable>();
      if (controller.ProjectVM != null)
        foreach (var s in controller.ProjectVM.Segments)
        {
          delayedDisposables.Add(s.Model.DelayedDispatcher());
        }
      try
      {
        action();
      }
      finally
      {
        delayedDisposables.ForEach(a=> a.Dispose());
      }
    }

    /// <summary>
    /// Example with the defaults: "NumberOfExposurePeriods=10, NumberOfDevelopmentPeriods=10,
    /// LengthOfExposurePeriods= Year, LengthOfDevelopmentPeriods=Year".
    /// </summary>
    private string GetDataShapeParameters()
    {
      return String.Format("NumberOfExposurePeriods={0}, NumberOfDevelopmentPeriods={1}, LengthOfExposurePeriods= {2}, LengthOfDevelopmentPeriods={3}",
                                   nExpoPeriods, nDevlPeriods, LenExpoPeriods, LenDevPeriods);
    }
    /// <summary>
    /// Batch variant of SaveChanges: no confirmation, notifications, telemetry or segment
    /// dispatcher, only the interpolation options and the prior-data resend.
    /// </summary>
    private void SaveChangesInBatchMode()
    {
      Project.SetInterpolationOptions(this);

      if (_currentValuationDate != AsOfDateAsDateTime || SetPriorValuationDate())
      {
        _currentValuationDate = this.AsOfDateAsDateTime;
        this.MyViewModel?.SendPriorSdfToXEngine();
      }
    }

    /// <summary>
    /// Needs a BeginEdit snapshot, since PreviousState is read directly. Any difference in the
    /// shape values, exposure type or all-prior setup unlocks every table so their data can follow
    /// the new shape.
    /// </summary>
    private void UnlockTablesIfNeeded()
    {
      if (this.PreviousState.nExpoPeriods != this.nExpoPeriods
       || this.PreviousState.nDevlPeriods != this.nDevlPeriods
       || this.PreviousState.LenExpoPeriods != this.LenExpoPeriods
       || this.PreviousState.LenDevPeriods != this.LenDevPeriods
       || this.PreviousState.FirstExposurePeriodEndMonth != this.FirstExposurePeriodEndMonth
       || this.PreviousState.FirstDevelopmentMonth != this.FirstDevelopmentMonth
       || this.PreviousState.LenLastCalPeriod != this.LenLastCalPeriod
       || this.PreviousState.FirstExposurePeriodYear != this.FirstExposurePeriodYear
       || this.PreviousState.LastDevPerOfLastExpoPer != this.LastDevPerOfLastExpoPer
       || this.PreviousState.ExpoType != this.ExpoType
       || this.PreviousState.IsFirstExpPerIncAllPrior != this.IsFirstExpPerIncAllPrior
       || this.PreviousState.AllPriorAlgorithm != this.AllPriorAlgorithm)
      {
        this.MyViewModel?.UnlockAllTables();
      }
    }

    public bool ExposureTypeEnabled
    {
      get { return _ExposureTypeEnabled; }
      set
      {
        _ExposureTypeEnabled = value;
        OnPropertyChanged(() => this.ExposureTypeEnabled);
      }
    }

    [Description("Project.Options.Horizon")]
    public int Horizon
    {
      get { return _Horizon; }
      set
      {
        // Values below 1 are stored as 1, e.g. 0 becomes 1.
        if (value < 1)
        {
          _Horizon = 1;
        }
        else
        {
          _Horizon = value;
        }
        OnPropertyChanged(() => Horizon);
      }
    }

    public bool IsHorizonEnabled
    {
      get
      {
        return this._IsHorizonEnabled;
      }

      set
      {
        this._IsHorizonEnabled = value;
        OnPropertyChanged(() => this.IsHorizonEnabled);
      }
    }


    [Description("Project.Options.Seed")]
    public int Seed
    {
      get { return _Seed; }
      set
      {
        _Seed = value;
        OnPropertyChanged(() => Seed);
      }
    }

    public string[] EnDiscRateValues
    {
      get { return new string[] { "No", "Yes, Annual", "Yes, Term" }; }
    }

    [Description("Project.Options.EnableDiscountRate")]
    public string EnDiscRate
    {
      get { return _EnDiscRate; }
      set
      {
        _EnDiscRate = value;
        // Turning discounting off zeroes the rate through its property, so the rate's change
        // notification is raised as well.
        if (value == "No")
          DiscountRate = 0;
        OnPropertyChanged(() => EnDiscRate);
        OnPropertyChanged(() => IsTermDiscountTermEnabled);
        OnPropertyChanged(() => IsDiscountRateEnabled);
      }
    }

    public bool IsTermDiscountTermEnabled
    {
      get
      {
        // Only "Yes, Term" enables the term-structure controls.
        if (_EnDiscRate != null && _EnDiscRate.Equals("Yes, Term")) return (true);
        return (false);
      }
    }
    [Description("Project.Options.DisountRate")]
    public double DiscountRate
    {
      get { return _DiscountRate; }
      set
      {
        _DiscountRate = value;
        OnPropertyChanged(() => DiscountRate);
      }
    }
    public bool IsDiscountRateEnabled
    {
      get
      {
        // Enabled for any value other than exactly "No", including null and the empty string that
        // LoadFromProjectKVPs stores when the key is missing.
        if (_EnDiscRate != null && _EnDiscRate.Equals("No")) return (false);
        return (true);
      }
    }

    [Description("Project.Options.Percentiles")]
    public double[] Percentiles
    {
      get { return _Percentiles; }
      set
      {
        _Percentiles = value;
      }
    }

    /// <summary>
    /// The ten indexed accessors read and write the array in place and need at least ten entries,
    /// as SetToDefaultValues supplies; a null or shorter array makes them throw.
    /// </summary>
    public double Percentiles0
    {
      get { return _Percentiles[0]; }
      set { _Percentiles[0] = value; }
    }
    public double Percentiles1
    {
      get { return _Percentiles[1]; }
      set { _Percentiles[1] = value; }
    }
    public double Percentiles2
    {
      get { return _Percentiles[2]; }
      set { _Percentiles[2] = value; }
    }
    public double Percentiles3
    {
      get { return _Percentiles[3]; }
      set { _Percentiles[3] = value; }
    }
    public double Percentiles4
    {
      get { return _Percentiles[4]; }
      set { _Percentiles[4] = value; }
    }
    public double Percentiles5
    {
      get { return _Percentiles[5]; }
      set { _Percentiles[5] = value; }
    }
    public double Percentiles6
    {
      get { return _Percentiles[6]; }
      set { _Percentiles[6] = value; }
    }
    public double Percentiles7
    {
      get { return _Percentiles[7]; }
      set { _Percentiles[7] = value; }
    }
    public double Percentiles8
    {
      get { return _Percentiles[8]; }
      set { _Percentiles[8] = value; }
    }
    public double Percentiles9
    {
      get { return _Percentiles[9]; }
      set { _Percentiles[9] = value; }
    }

    public DataDisplay[] CorrelationTypeList
    {
      get
      {
        // Built lazily once; Data is the value stored in CorrType and written to engine input,
        // Display the label shown.
        return _correlationTypeList ?? (_correlationTypeList = new[] { new DataDisplay { Data = "MLECopula", Display = "MLE Copula" }, new DataDisplay { Data = "Pairwise", Display = "Pairwise" } });
      }
    }

    [Description("Model.Options.General.ResidCorrMethod")]
    public string CorrType
    {
      get { return this._CorrelationType; }
      set
      {
        this._CorrelationType = value;
        OnPropertyChanged(() => CorrType);
      }
    }

    public IReadOnlyList<ExposurePeriodType> ExposureType
    {
      get { return ExposurePeriodType.All; }
    }

    public int[] FirstExposurePeriodEndMonthValues
    {
      // Fixed choices; setting the property only raises the notification and keeps no value.
      get { return new[] { 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 }; }
      set { this.OnPropertyChanged(() => this.FirstExposurePeriodEndMonthValues); }
    }

    public int[] FirstDevelopmentMonthValues
    {
      get { return this._FirstDevelopmentMonthValues; }
      set
      {
        this._FirstDevelopmentMonthValues = value;
        this.OnPropertyChanged(() => this.FirstDevelopmentMonthValues);
      }
    }

    public int[] LastCalendarPeriodMonthValues
    {
      get { return _LastCalendarPeriodMonthValues; }
      set
      {
        this._LastCalendarPeriodMonthValues = value;
        this.OnPropertyChanged(() => this.LastCalendarPeriodMonthValues);
      }
    }

    /// <summary>
    /// Same pattern as the month list above: fixed choices 0 to 11, and the setter only raises the
    /// notification.
    /// </summary>
    public int[] RollForwardValues
    {
      get { return new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }; }
      set { this.OnPropertyChanged(() => this.RollForwardValues); }
    }

    [Description("Model.Options.BF.ExposureType")]
    public string ExpoTypeName
    {
      // The getter reads _exposureType directly, so it needs an exposure type to have been set.
      get { return this._exposureType.GenericPeriod; }
      set
      {
        // Matches on GenericPeriod; a name with no match leaves ExpoType unchanged.
        ExposurePeriodType et = ExposureType.FirstOrDefault(t => t.GenericPeriod == value);
        if (et != null)
          this.ExpoType = et;
      }
    }

    private ExposurePeriodType _exposureType;

    public ExposurePeriodType ExpoType
    {
      get { return this._exposureType; }
      set
      {
        this.SetProperty(ref this._exposureType, value);
      }
    }

    /// <summary>
    /// Recomputes the as-of date, the last development period of the last exposure period and the
    /// accounting date. Any exception, such as a month outside 1 to 12 or a zero development
    /// length, is caught and leaves AccountingDate as "Invalid!". _asOfDate is not cleared first,
    /// so it keeps its previous value. Without a structure only the notifications are raised.
    /// </summary>
    private void AsOfDateHelper()
    {
      _AccountingDate = "Invalid!";
      if (_MyStructure != null)
      {
        try
        {
          // The first exposure period starts one exposure length before its end month. Example
          // with defaults: December 2000 with annual periods starts twelve months earlier.
          MonthDate firstExposureStart = new MonthDate(new DateTime(FirstExposurePeriodYear, FirstExposurePeriodEndMonth, 1)).AddMonths(-(int)_LenExpoPeriods);
          // Months from that start to the as-of month: first period, full middle periods, then the
          // last calendar period. Defaults give 12 + (10 - 2) × 12 + 12 = 120.
          int totalMonths = FirstDevelopmentMonth + (nDevlPeriods - 2) * LenDevlPeriods + LenLastCalPeriod;
          MonthDate asOfMonth = firstExposureStart.AddMonths(totalMonths);
          _asOfDate = (DateTime)asOfMonth;

          // Counts full exposure periods covered by the development columns. Annual exposure with
          // quarterly development: 12 / 3 = 4 per exposure period, and 40 columns give 10 with
          // remainder 0, reduced to 9 so the last exposure period is not counted.
          int devPeriodsPerExpoPeriod = (int)_LenExpoPeriods / LenDevlPeriods;
          int remainder;
          int fullExpoPeriods = Math.DivRem(nDevlPeriods, devPeriodsPerExpoPeriod, out remainder);
          if (remainder == 0)
            fullExpoPeriods--;

          // Months left in the last exposure period. With the quarterly example and a 3-month
          // first and last period: totalMonths = 3 + 38 × 3 + 3 = 120, and 120 - 9 × 12 = 12.
          int lastDevPeriod = totalMonths - fullExpoPeriods * (int)_LenExpoPeriods;
          if (lastDevPeriod > FirstDevelopmentMonth)
          {
            // Past the first development period the value becomes the length of the last
            // development period, with 0 meaning a full one: (12 - 3) % 3 = 0, so 3.
            lastDevPeriod = (lastDevPeriod - FirstDevelopmentMonth) % LenDevlPeriods;
            if (lastDevPeriod == 0)
              lastDevPeriod = LenDevlPeriods;
          }
          LastDevPerOfLastExpoPer = lastDevPeriod;

          // The lag is zero, so the accounting date is the last day of the as-of month.
          int accountingLag = 0;
          MonthDate accountingMonth = asOfMonth.AddMonths(accountingLag);
          _AccountingDate = new DateTime(accountingMonth.Year, accountingMonth.Month, DateTime.DaysInMonth(accountingMonth.Year, accountingMonth.Month)).ToShortDateString();
        }
        catch
        {
        }
      }
      OnPropertyChanged(() => AsOfDate);
      OnPropertyChanged(() => AccountingDate);
    }

    /// <summary>
    /// Set only by AsOfDateHelper; AddToMatlabInput writes it under the "LenLastCalPeriod" key.
    /// </summary>
    public int LastDevPerOfLastExpoPer
    {
      get { return this._lastDevPerOfLastExpoPer; }

      private set
      {
        this._lastDevPerOfLastExpoPer = value;
        this.OnPropertyChanged(() => this.LastDevPerOfLastExpoPer);
      }

    }

    private NumberFormatInfo _numberFormat;

    public TermDiscountVM TermDiscountVM { get; private set; }

    private void InitializeDisplaySettings()
    {
      // The current culture's format is cloned so these defaults do not alter the shared format:
      // three decimals, one percent decimal, and negative pattern 0, which shows negatives in
      // parentheses.
      this.NumberFormat = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
      this.NumberFormat.NumberDecimalDigits = 3;
      this.NumberFormat.PercentDecimalDigits = 1;
      this.NumberFormat.NumberNegativePattern = 0;
      this.UpdateCurrentNumberFormat();
    }

    /// <summary>
    /// Increases on every AddToMatlabInput call to form job short names such as "Name(1)" then
    /// "Name(2)"; InterfaceVersion is written without a segment prefix.
    /// </summary>
    int JobRunIndex = 1;
    string InterfaceVersion = "20a";

    /// <summary>
    /// Keyed by property name; the indexer reads it and the setters and validators write it.
    /// </summary>
    private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

    private int _lastDevPerOfLastExpoPer;

    /// <summary>
    /// The as-of date last sent with prior data; SaveChanges, SaveChangesInBatchMode and
    /// UpdateFromRpProject compare against it before resending.
    /// </summary>
    private System.DateTime _currentValuationDate;
    private System.DateTime _priorValuationDate;

    /// <summary>
    /// True only inside ResetState; it stops setDefaultDDLScale from overwriting restored months.
    /// </summary>
    private bool _isResetingState;

    /// <summary>
    /// Returns true, so EndEdit always takes the commit branch.
    /// </summary>
    private bool DataLossOKWithUser()
    {
      return true;
    }

    private void ResetState()
    {
      // The flag stays set while every restored setter runs, so their side effects cannot reset
      // the dropdown selections.
      _isResetingState = true;

      if (PreviousState != null)
      {
        // Set some fields and/or reset MyViewModel graph
        foreach (var p in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.DeclaringType == typeof(ProjectSettings)).ToList())
        {
          // The mapper is skipped here; it is restored through the StochasticTableMapperSerialized
          // property, whose public setter builds a fresh mapper from the snapshot text.
          if (p.Name != "StochasticTableMapper")
          {
            MethodInfo getter = p.GetGetMethod();
            // GetSetMethod without arguments returns only public setters, so get-only and
            // privately set values are not copied and are rebuilt by the setters that do run.
            // Reflection gives no fixed property order, so each restored setter must tolerate the
            // others not yet being restored.
            MethodInfo setter = p.GetSetMethod();
            if (setter != null)
            {
              var value = getter.Invoke(PreviousState, null);
              setter.Invoke(this, new[] { value });
            }
          }
        }

        // TermDiscountVM has a private setter and is missed by the loop, so the clone taken by
        // BeginEdit is put back explicitly.
        if (PreviousState.TermDiscountVM != null)
          TermDiscountVM = PreviousState.TermDiscountVM;
      }

      _isResetingState = false;
      PreviousState = null;
    }

    // rowOffset represents how many rows on the table were removed form the start (if addOptionForRows <= 0) and how many rows were added (if addOptionForRows > 0)
    public void UpdateProjectFromStructureChanges(int rowOffset = 0, bool clearAssumptions = false)
    {
      // Resize is needed only when the period counts differ from the structure; a refresh is
      // needed when the counts or any other shape value differ. The comparisons must come before
      // the structure is overwritten below.
      bool bResize = (_MyStructure.NumDevPeriods != _nDevlPeriods) || (_MyStructure.NumExpPeriods != _nExpoPeriods);
      _MyStructure.NumDevPeriods = _nDevlPeriods;
      _MyStructure.NumExpPeriods = _nExpoPeriods;
      bool bRefresh = bResize;
      if ((_MyStructure.FirstExpMonth != _FirstExposurePeriodEndMonth) ||
          (_MyStructure.FirstExpYear != _FirstExposurePeriodYear) ||
          (_MyStructure.LenDevPeriod != LenDevlPeriods) ||
          (_MyStructure.LenExpPeriod != (int)_LenExpoPeriods) ||
          (_MyStructure.LastCalMonth != _LenLastCalPeriod) ||
          (_MyStructure.InitialDev != _FirstDevelopmentMonth))
      {
        bRefresh = true;
      }
      _MyStructure.FirstExpMonth = _FirstExposurePeriodEndMonth;
      _MyStructure.FirstExpYear = _FirstExposurePeriodYear;
      _MyStructure.LenDevPeriod = LenDevlPeriods;
      _MyStructure.LenExpPeriod = (int)_LenExpoPeriods;
      _MyStructure.LastCalMonth = _LenLastCalPeriod;
      _MyStructure.InitialDev = _FirstDevelopmentMonth;
      _MyStructure.ExpPerInterval = this.ExposurePeriodInterval;

      if (!ObjectManager.isFromAutomation)
      {
        ProjectController controller = ServiceLocator.Current.GetInstance<ProjectController>();
        if (controller != null)
        {
          // Simulation, diagnostic and heterogeneity commands are enabled only when development
          // and exposure lengths match, the development length is 0, or the config flag allows
          // asymmetric shapes.
          bool enableButton = LenDevlPeriods == 0 || LenDevlPeriods == (int)_LenExpoPeriods || EnableAsymmetric;

          controller.IsSelHeteroEnabled = enableButton;
          controller.IsAllHeteroEnabled = enableButton;
          controller.IsAllDiagEnabled = enableButton;
          controller.IsSelDiagEnabled = enableButton;
          controller.IsSelSimEnabled = enableButton;
          controller.IsAllSimEnabled = enableButton;
        }
      }

      // Work is done only if the structure reports a change. Service-provided data is removed
      // before resizing and resizing comes before recalculation, so results are never recalculated
      // on the old shape. Failures are reported, not thrown.
      var manager = ObjectManager.Instance;
      if (_MyStructure.StructureChanged())
      {
        if (bResize)
        {
          manager.RemoveServiceProvidedData(ObjectManager.BehaviorScope.ALL, null, clearAssumptions);

          if (!manager.Resize(ObjectManager.BehaviorScope.ALL, null, rowOffset))
          {
            ErrorHandler.Report(@"Failed to resize all objects");
          }
        }

        if (bRefresh)
        {
          if (!manager.ReCalculate(ObjectManager.BehaviorScope.ALL))
          {
            ErrorHandler.Report(@"Failed to resize all objects");
          }
        }

        if (!ObjectManager.isFromAutomation)
        {
          Global.RefreshSystem();
        }
      }

      // The table corners show the exposure type and all-prior setup, so they are refreshed when
      // either differs from the edit snapshot; outside an edit there is no snapshot and nothing is
      // refreshed.
      if (this.PreviousState != null && this._exposureType != this.PreviousState._exposureType)
      {
        manager.RefreshTableTopLeftCorner();
      }

      if (this.PreviousState != null && this._allPriorAlgorithm != this.PreviousState._allPriorAlgorithm)
      {
        manager.RefreshTableTopLeftCorner();
      }
    }

    /// <summary>
    /// Same steps as UpdateProjectFromStructureChanges with no row offset, always clearing
    /// assumptions, without the all-prior corner check. It ends by raising change for every
    /// property through the empty name.
    /// </summary>
    public void UpdateProjectDueToCompression()
    {
      bool bResize = (_MyStructure.NumDevPeriods != _nDevlPeriods) || (_MyStructure.NumExpPeriods != _nExpoPeriods);
      _MyStructure.NumDevPeriods = _nDevlPeriods;
      _MyStructure.NumExpPeriods = _nExpoPeriods;
      bool bRefresh = bResize;
      if ((_MyStructure.FirstExpMonth != _FirstExposurePeriodEndMonth) ||
          (_MyStructure.FirstExpYear != _FirstExposurePeriodYear) ||
          (_MyStructure.LenDevPeriod != LenDevlPeriods) ||
          (_MyStructure.LenExpPeriod != (int)_LenExpoPeriods) ||
          (_MyStructure.LastCalMonth != _LenLastCalPeriod) ||
          (_MyStructure.InitialDev != _FirstDevelopmentMonth))
      {
        bRefresh = true;
      }
      _MyStructure.FirstExpMonth = _FirstExposurePeriodEndMonth;
      _MyStructure.FirstExpYear = _FirstExposurePeriodYear;
      _MyStructure.LenDevPeriod = LenDevlPeriods;
      _MyStructure.LenExpPeriod = (int)_LenExpoPeriods;
      _MyStructure.LastCalMonth = _LenLastCalPeriod;
      _MyStructure.InitialDev = _FirstDevelopmentMonth;
      _MyStructure.ExpPerInterval = this.ExposurePeriodInterval;

      if (!ObjectManager.isFromAutomation)
      {
        ProjectController controller = ServiceLocator.Current.GetInstance<ProjectController>();
        if (controller != null)
        {
          bool enableButton = LenDevlPeriods == 0 || LenDevlPeriods == (int)_LenExpoPeriods || EnableAsymmetric;

          controller.IsSelHeteroEnabled = enableButton;
          controller.IsAllHeteroEnabled = enableButton;
          controller.IsAllDiagEnabled = enableButton;
          controller.IsSelDiagEnabled = enableButton;
          controller.IsSelSimEnabled = enableButton;
          controller.IsAllSimEnabled = enableButton;
        }
      }

      var manager = ObjectManager.Instance;
      if (_MyStructure.StructureChanged())
      {
        if (bResize)
        {
          manager.RemoveServiceProvidedData(ObjectManager.BehaviorScope.ALL, null, true);

          if (!manager.Resize(ObjectManager.BehaviorScope.ALL, null,0))
          {
            ErrorHandler.Report(@"Failed to resize all objects");
          }
        }

        if (bRefresh)
        {
          if (!manager.ReCalculate(ObjectManager.BehaviorScope.ALL))
          {
            ErrorHandler.Report(@"Failed to resize all objects");
          }
        }

        if (!ObjectManager.isFromAutomation)
        {
          Global.RefreshSystem();
        }
      }

      if (this.PreviousState != null && this._exposureType != this.PreviousState._exposureType)
      {
        manager.RefreshTableTopLeftCorner();
      }

      OnPropertyChanged(string.Empty);
    }

    public void BeginEdit()
    {
      // MemberwiseClone copies references, so the objects this class changes in place get their
      // own copies: the percentile array, the term discount view model and the default model
      // selections. The mapper is kept as its serialized text.
      PreviousState = MemberwiseClone() as ProjectSettings;
      PreviousState._Percentiles = _Percentiles?.Clone() as double[];
      PreviousState.TermDiscountVM = TermDiscountVM.GetClone();
      PreviousState.DefaultModelSelections = DefaultModelSelections.GetClone();
      PreviousState.StochasticTableMapperSerialized = this.StochasticTableMapper.Serialized;
    }

    public void CancelEdit()
    {
      ResetState();
    }

    public void EndEdit()
    {
      // ValidateShapeParameters returns true when errors exist; the edit then stays open,
      // PreviousState is kept, and the caller gets InvalidOperationException.
      if (this.ValidateShapeParameters())
        throw new InvalidOperationException();

      if (DataLossOKWithUser())
      {
        // Runs before the structure update so the snapshot comparison sees the edited values
        // against the old ones.
        UnlockTablesIfNeeded();
        UpdateCurrentNumberFormat();
        UpdateProjectFromStructureChanges(0, false);
        // Leaving term discounting resets the term view model to manual mode with its default
        // structure.
        if ((EnDiscRate == "No") || (EnDiscRate == "Yes, Annual"))
          if (PreviousState != null && PreviousState.EnDiscRate == "Yes, Term")
          {
            TermDiscountVM.TermDiscountMode = TermDiscountMode.Manual;
            TermDiscountVM.TermDiscountAction("Default");
          }
        CopyDefaultModelSelectionsToSegment();
        IsDirty = true;
        // Committed changes mark the project dirty and unlock the view model.
        MyViewModel.Locked = false;
      }
      else
      {
        ResetState();
        IsDirty = false;
      }
      PreviousState = null;
    }

    public void UpdateCurrentNumberFormat()
    {
      // Digit settings are written into the current culture's own format object; a read-only
      // format is left untouched.
      NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;
      if (numberFormat.IsReadOnly)
        return;

      // Display settings win over the local NumberFormat, and currency digits always follow the
      // number digits.
      if (DisplaySettings != null)
      {
        numberFormat.CurrencyDecimalDigits = DisplaySettings.NumberFormatInfo.NumberDecimalDigits;
        numberFormat.NumberDecimalDigits = DisplaySettings.NumberFormatInfo.NumberDecimalDigits;
        numberFormat.PercentDecimalDigits = DisplaySettings.NumberFormatInfo.PercentDecimalDigits;
      }
      else
      {
        numberFormat.CurrencyDecimalDigits = NumberFormat.NumberDecimalDigits;
        numberFormat.NumberDecimalDigits = NumberFormat.NumberDecimalDigits;
        numberFormat.PercentDecimalDigits = NumberFormat.PercentDecimalDigits;
      }
    }

    private void CopyDefaultModelSelectionsToSegment()
    {
      // Only segments flagged to use default selections are updated; segments with their own
      // selections keep them.
      ProjectViewModel pvm = ObjectManager.Instance.ProjectModel;
      if (pvm != null)
      {
        IEnumerable<Segment> segments = pvm.Segments.Where(seg => seg.UseDefaultModelSelections);
        foreach (Segment s in segments)
        {
          s.ODPBootstrap.ModelSelections.PaidCLEnable = this.DefaultModelSelections.ODP_PaidCLEnable;
          s.ODPBootstrap.ModelSelections.IncdCLEnable = this.DefaultModelSelections.ODP_IncdCLEnable;
          s.ODPBootstrap.ModelSelections.PaidBFEnable = this.DefaultModelSelections.ODP_PaidBFEnable;
          s.ODPBootstrap.ModelSelections.IncdBFEnable = this.DefaultModelSelections.ODP_IncdBFEnable;
          s.ODPBootstrap.ModelSelections.PaidCCEnable = this.DefaultModelSelections.ODP_PaidCCEnable;
          s.ODPBootstrap.ModelSelections.IncdCCEnable = this.DefaultModelSelections.ODP_IncdCCEnable;

          s.Mack.PaidUltimate.RunInclude = this.DefaultModelSelections.Mack_PaidUltimate_RunInclude;
          s.Mack.PaidTimeHorizon.RunInclude = this.DefaultModelSelections.Mack_PaidTimeHorizon_RunInclude;

          s.HayneMLE.BQ.Severity.RunInclude = this.DefaultModelSelections.HayneMLE_BQ_Severity_RunInclude;
          s.HayneMLE.BQ.Frequency.RunInclude = this.DefaultModelSelections.HayneMLE_BQ_Frequency_RunInclude;
          s.HayneMLE.CC.Severity.RunInclude = this.DefaultModelSelections.HayneMLE_CC_Severity_RunInclude;
          s.HayneMLE.CC.Frequency.RunInclude = this.DefaultModelSelections.HayneMLE_CC_Frequency_RunInclude;
          s.HayneMLE.CL.Severity.RunInclude = this.DefaultModelSelections.HayneMLE_CL_Severity_RunInclude;
          s.HayneMLE.CL.Frequency.RunInclude = this.DefaultModelSelections.HayneMLE_CL_Frequency_RunInclude;
          s.HayneMLE.HC.Severity.RunInclude = this.DefaultModelSelections.HayneMLE_HC_Severity_RunInclude;
          s.HayneMLE.HC.Frequency.RunInclude = this.DefaultModelSelections.HayneMLE_HC_Frequency_RunInclude;

          s.GLM.PaidUltimate.RunInclude = this.DefaultModelSelections.GLM_PaidUltimate_RunInclude;
        }
      }
    }

    public void AdjustStructureAfterRPImport(int rowOffset, bool clearAssumptions)
    {
      // The structure is updated first, then the previous development length and exposure count
      // are refreshed from the imported values.
      this.UpdateProjectFromStructureChanges(rowOffset, clearAssumptions);

      // refresh these when RP project is loaded
      PreviousLenDevlPeriods = LenDevlPeriods;
      _PreviousnExpoPeriods = _nExpoPeriods;
    }

    /// <summary>
    /// Fields are mostly assigned directly to avoid setter side effects; ExpoTypeName and
    /// changeDDLScale go through properties, and changeDDLScale sets FirstDevelopmentMonth through
    /// its setter, which validates and recomputes dates.
    /// </summary>
    public override void SetToDefaultValues()
    {
      _ProjectName = String.Empty;
      _CompanyName = String.Empty;
      _PrimaryAnalyst = String.Empty;
      _ProjectStatusValues = String.Empty;
      _LastActivity = String.Empty;
      _Description = String.Empty;
      _History = String.Empty;
      _asOfDate = null;
      // Goes through the private property, which writes only the field, so the automation override
      // is not involved.
      _RunLocal = true;
      _EnDiscRate = "No";
      _CorrelationType = "MLECopula";
      ExpoTypeName = ProjectSettings.AccidentPeriod;   // global default (but see BF model for mdl-specific default)
      _ModelName = "Ultimate";
      _Horizon = 1;
      _nExpoPeriods = 10;
      _PreviousnExpoPeriods = _nExpoPeriods;
      _nDevlPeriods = 10;
      _PreviousnDevlPeriods = _nDevlPeriods;
      _FirstExposurePeriodYear = 2000;
      _FirstExposurePeriodEndMonth = 12;
      // Reads LenDevlPeriods before _LenDevPeriods is assigned below, so it records the length
      // held before this reset.
      PreviousLenDevlPeriods = LenDevlPeriods;
      _LenExpoPeriods = DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Year;
      _LenDevPeriods = DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Year;
      // Called with the lengths already set to Year, so the default first development month
      // becomes 12.
      changeDDLScale(DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Year);
      _nSimulations = 10000;
      _Seed = 0;
      _DiscountRate = 0.0;
      // Ten percentiles, matching the ten indexed accessors.
      _Percentiles = new double[] { 0.5, 0.75, 0.8, 0.85, 0.9, 0.95, 0.975, 0.99, 0.995, 0.999 };
    }

    public override bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
    {
      // Project files and engine input share one key layout, so saving through this path also
      // advances JobRunIndex.
      return AddToMatlabInput(KVPInfo, SegmentIndex);
    }

    public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
    {
      // Keys carry the segment prefix. Missing text keys load as empty strings and missing numbers
      // as 0; Horizon falls back to 1 and RunLocal to true.
      string key = Utilities.CreateLOBPrefix(SegmentIndex) + "ProjectName";
      _ProjectName = KVPInfo.ContainsKey(key) ? KVPInfo[key] : string.Empty;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "CompanyName";
      _CompanyName = KVPInfo.ContainsKey(key) ? KVPInfo[key] : string.Empty;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "PrimaryAnalyst";
      _PrimaryAnalyst = KVPInfo.ContainsKey(key) ? KVPInfo[key] : string.Empty;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "ProjectStatus";
      _ProjectStatus = KVPInfo.ContainsKey(key) ? KVPInfo[key] : string.Empty;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "LastActivity";
      _LastActivity = KVPInfo.ContainsKey(key) ? KVPInfo[key] : string.Empty;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "SaveResultsOpt";
      _SaveResultsOpt = KVPInfo.ContainsKey(key) ? KVPInfo[key] : string.Empty;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "Description";
      _Description = KVPInfo.ContainsKey(key) ? KVPInfo[key] : string.Empty;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "History";
      _History = KVPInfo.ContainsKey(key) ? KVPInfo[key] : string.Empty;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "RunLocal";
      _RunLocal = !KVPInfo.ContainsKey(key) || Convert.ToBoolean(KVPInfo[key]);
      // A "RunLocation" key overrides the bool "RunLocal" key; any value other than "Server" means
      // local.
      string runLocationKey = Utilities.CreateLOBPrefix(SegmentIndex) + "RunLocation";
      if (KVPInfo.ContainsKey(runLocationKey))
        _RunLocal = KVPInfo[runLocationKey] != "Server";
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "EnableDiscountRate";
      _EnDiscRate = KVPInfo.ContainsKey(key) ? KVPInfo[key] : string.Empty;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "ResidCorrMethod";
      _CorrelationType = KVPInfo.ContainsKey(key) ? KVPInfo[key] : string.Empty;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "ExposureType";
      ExpoTypeName = KVPInfo.ContainsKey(key) ? KVPInfo[key] : string.Empty;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "ModelName";
      _ModelName = KVPInfo.ContainsKey(key) ? KVPInfo[key] : string.Empty;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "Horizon";
      _Horizon = KVPInfo.ContainsKey(key) ? Convert.ToInt32(KVPInfo[key]) : 1;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "nExpoPeriods";
      _nExpoPeriods = KVPInfo.ContainsKey(key) ? Convert.ToInt32(KVPInfo[key]) : 0;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "nDevlPeriods";
      _nDevlPeriods = KVPInfo.ContainsKey(key) ? Convert.ToInt32(KVPInfo[key]) : 0;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "FirstExposurePeriodYear";
      _FirstExposurePeriodYear = KVPInfo.ContainsKey(key) ? Convert.ToInt32(KVPInfo[key]) : 0;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "FirstExposurePeriodEndMonth";
      _FirstExposurePeriodEndMonth = KVPInfo.ContainsKey(key) ? Convert.ToInt32(KVPInfo[key]) : 0;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "LenDevlPeriods";
      // Goes through the property, so the value must be 1, 3, 6 or 12 or the setter throws. Its
      // dropdown reset runs before the first development month is loaded on the next line, so the
      // loaded value wins over the default.
      LenDevlPeriods = KVPInfo.ContainsKey(key) ? Convert.ToInt32(KVPInfo[key]) : 0;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "FirstDevelopmentMonth";
      _FirstDevelopmentMonth = KVPInfo.ContainsKey(key) ? Convert.ToInt32(KVPInfo[key]) : 0;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "LenLastCalPeriod";
      // The file stores the last development period of the last exposure period under this key, so
      // it is converted back below.
      int lastDevPeriod = KVPInfo.ContainsKey(key) ? Convert.ToInt32(KVPInfo[key]) : 0;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "LenExpoPeriods";
      // Read without a presence check; a missing key makes the dictionary lookup throw. It is
      // assigned after the setters above, so their validation used the previous exposure length.
      _LenExpoPeriods = (DevelopmentPeriodHelper.DevelopmentPeriodLengthValues)Enum.ToObject(typeof(DevelopmentPeriodHelper.DevelopmentPeriodLengthValues), Convert.ToInt32(KVPInfo[key]));
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "nSimulations";
      _nSimulations = KVPInfo.ContainsKey(key) ? Convert.ToInt32(KVPInfo[key]) : 0;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "Seed";
      _Seed = KVPInfo.ContainsKey(key) ? Convert.ToInt32(KVPInfo[key]) : 0;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "DiscountRate";
      _DiscountRate = KVPInfo.ContainsKey(key) ? KVPInfo[key].N_ToDouble() : 0.0;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "Percentiles";
      _Percentiles = KVPInfo.ContainsKey(key) ? KVPInfo[key].N_FromRowVectorString<double>() : null;
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "TermStructure";
      TermDiscountVM.TermStructure = KVPInfo.ContainsKey(key) ? KVPInfo[key] : string.Empty;
      _IsFirstExpPerIncAllPrior = false;
      // Converts the stored value back to a last calendar period: annual development, first month
      // 12 and stored 12 give 12 - 12 + 12 = 12. The setter then caps it at the development length
      // and validates it against the now-loaded exposure length.
      LenLastCalPeriod = LenDevlPeriods - FirstDevelopmentMonth + lastDevPeriod;
      AsOfDateHelper();
      // Dates are recomputed from the loaded fields before the structure is updated from them.
      UpdateProjectFromStructureChanges(0, false);
      return base.LoadFromProjectKVPs(KVPInfo, SegmentIndex);
    }

    public override eDataObjectType GetObjectExportID()
    {
      return eDataObjectType.Project_Settings;
    }

    public override bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
    {
      string key = Utilities.CreateLOBPrefix(SegmentIndex) + "ProjectName";
      KVPInfo.AddOrUpdate(key, _ProjectName);
      // Written without the segment prefix, as is TermStructure below.
      KVPInfo.AddOrUpdate("InterfaceVersion", InterfaceVersion);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "JobShortName";
      string jobShortName = ProjectName + "(" + JobRunIndex + ")";
      JobRunIndex++;
      KVPInfo.AddOrUpdate(key, jobShortName);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "CompanyName";
      KVPInfo.AddOrUpdate(key, _CompanyName);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "PrimaryAnalyst";
      KVPInfo.AddOrUpdate(key, _PrimaryAnalyst);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "ProjectStatus";
      KVPInfo.AddOrUpdate(key, _ProjectStatus);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "LastActivity";
      KVPInfo.AddOrUpdate(key, _LastActivity);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "SaveResultsOpt";
      KVPInfo.AddOrUpdate(key, _SaveResultsOpt);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "Description";
      KVPInfo.AddOrUpdate(key, _Description);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "History";
      KVPInfo.AddOrUpdate(key, _History);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "RunLocation";
      KVPInfo.AddOrUpdate(key, _RunLocal ? "Local" : "Server");
      // The date is recomputed on demand; if it still cannot be computed the AsOfDate key is
      // omitted.
      if (!_asOfDate.HasValue)
        AsOfDateHelper();
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "AsOfDate";
      // Month without padding and four-digit year, e.g. December 2009 becomes "12_2009".
      if (_asOfDate.HasValue)
        KVPInfo.AddOrUpdate(key, _asOfDate.Value.ToString("M_yyyy"));
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "EnableDiscountRate";
      KVPInfo.AddOrUpdate(key, _EnDiscRate);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "ResidCorrMethod";
      KVPInfo.AddOrUpdate(key, _CorrelationType);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "ExposureType";
      // Writes the exposure type's Stochastic form, while loading matches names against
      // GenericPeriod.
      KVPInfo.AddOrUpdate(key, ExpoType.Stochastic);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "ModelName";
      KVPInfo.AddOrUpdate(key, _ModelName);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "Horizon";
      KVPInfo.AddOrUpdate(key, _Horizon.ToString());
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "nExpoPeriods";
      KVPInfo.AddOrUpdate(key, _nExpoPeriods.ToString());
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "nDevlPeriods";
      KVPInfo.AddOrUpdate(key, _nDevlPeriods.ToString());
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "FirstExposurePeriodYear";
      KVPInfo.AddOrUpdate(key, _FirstExposurePeriodYear.ToString());
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "FirstExposurePeriodEndMonth";
      KVPInfo.AddOrUpdate(key, _FirstExposurePeriodEndMonth.ToString());
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "LenDevlPeriods";
      KVPInfo.AddOrUpdate(key, LenDevlPeriods.ToString());
      // The first development month is written under two keys with the same value.
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "LenInitDevlPeriod";
      KVPInfo.AddOrUpdate(key, _FirstDevelopmentMonth.ToString());
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "FirstDevelopmentMonth";
      KVPInfo.AddOrUpdate(key, _FirstDevelopmentMonth.ToString());
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "LenLastCalPeriod";
      // The engine gets the last development period of the last exposure period, not the
      // calendar-period length; loading converts it back.
      KVPInfo.AddOrUpdate(key, LastDevPerOfLastExpoPer.ToString());
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "LenExpoPeriods";
      KVPInfo.AddOrUpdate(key, ((int)_LenExpoPeriods).ToString());
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "nSimulations";
      KVPInfo.AddOrUpdate(key, _nSimulations.ToString());
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "Seed";
      KVPInfo.AddOrUpdate(key, _Seed.ToString());
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "DiscountRate";
      KVPInfo.AddOrUpdate(key, _DiscountRate.ToString());
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "Percentiles";
      KVPInfo.AddOrUpdate(key, _Percentiles.N_ToRowVectorString());
      key = "TermStructure";
      KVPInfo.AddOrUpdate(key, TermDiscountVM.TermStructure);
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "Foutput";
      KVPInfo.AddOrUpdate(key, GetFoutput().ToString0_1());
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "IsFirstExpPerIncAllPrior";
      KVPInfo.AddOrUpdate(key, IsFirstExpPerIncAllPrior ? "Yes" : "No");
      key = Utilities.CreateLOBPrefix(SegmentIndex) + "GlmSaveCsv";
      KVPInfo.AddOrUpdate(key, IsSavedResultsForGlmSelected() ? "Yes" : "No");
      return base.AddToMatlabInput(KVPInfo, SegmentIndex);
    }

    public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
    {
      // Discount factors come back under a fixed key without a segment prefix.
      string key = "LOBAggr_DiscFactors";
      if (KVPInfo.ContainsKey(key))
        TermDiscountVM.LobAggr_discFactors = KVPInfo[key];
      return base.LoadFromMatlabResults(KVPInfo, SegmentIndex);
    }

    public override void RemoveServiceProvidedData(bool includeAssumptions)
    {
      // Clears the discount factors returned by the engine before the base class removes its own
      // service data.
      if (TermDiscountVM != null)
        TermDiscountVM.LobAggr_discFactors = string.Empty;
      base.RemoveServiceProvidedData(includeAssumptions);
    }

    /// <summary>
    /// One method both loads and saves, depending on isLoading. The code treats a false result from
    /// Serialize as the name being absent. The run-local field is used rather than the property so
    /// the automation override is never saved.
    /// </summary>
    public override void Serialize(Serializer serializer, bool isLoading)
    {
      serializer.Serialize(() => _ProjectName, "ProjectName");
      serializer.Serialize(() => _CompanyName, "CompanyName");
      serializer.Serialize(() => _PrimaryAnalyst, "PrimaryAnalyst");
      serializer.Serialize(() => _ProjectStatus, "ProjectStatus");
      serializer.Serialize(() => _LastActivity, "LastActivity");
      serializer.Serialize(() => _SaveResultsOpt, "SaveResultsOpt");
      serializer.Serialize(() => _Description, "Description");
      serializer.Serialize(() => _History, "History");
      serializer.Serialize(() => __runlocal, "RunLocal");
      serializer.Serialize(() => _EnDiscRate, "EnableDiscountRate");
      serializer.Serialize(() => _CorrelationType, "ResidCorrMethod");
      // The exposure type is stored under two names, "ExposureType" and "ExpoType".
      serializer.Serialize(() => ExpoTypeName, "ExposureType");
      serializer.Serialize(() => _ModelName, "ModelName");
      serializer.Serialize(() => Horizon, "Horizon");
      serializer.Serialize(() => _nExpoPeriods, "nExpoPeriods");
      serializer.Serialize(() => _nDevlPeriods, "nDevlPeriods");
      serializer.Serialize(() => _FirstExposurePeriodYear, "FirstExposurePeriodYear");
      serializer.Serialize(() => _FirstExposurePeriodEndMonth, "FirstExposurePeriodEndMonth");
      serializer.Serialize(() => LenDevlPeriods, "LenDevlPeriods");
      serializer.Serialize(() => _FirstDevelopmentMonth, "FirstDevelopmentMonth");
      serializer.Serialize(() => _LenExpoPeriods, "LenExpoPeriods");
      serializer.Serialize(() => _nSimulations, "nSimulations");
      serializer.Serialize(() => _Seed, "Seed");
      serializer.Serialize(() => _DiscountRate, "DiscountRate");
      serializer.Serialize(() => _Percentiles, "Percentiles");
      serializer.Serialize(() => DefaultModelSelections);
      serializer.Serialize(() => _LenDevPeriods, "LenDevPeriods");
      serializer.Serialize(() => _AccountingDate, "AccountingDate");
      serializer.Serialize(() => ExpoTypeName, "ExpoType");
      serializer.Serialize(() => TermDiscountVM);
      serializer.Serialize(() => _displaySettings, "ProjectDisplayFormatSettings");
      // Checked after the entry is handled, so on load it reports whether the project carried an
      // explicit development length.
      bool hasLenDevPeriods = serializer.AttrExists(() => _LenDevPeriods, "LenDevPeriods");
      serializer.Serialize(() => NumberDecimalDigits, "NumberDecimalDigits");
      serializer.Serialize(() => PercentDecimalDigits, "PercentDecimalDigits");
      serializer.Serialize(() => AllPriorAlgorithm, "AllPriorAlgorithm");
      serializer.Serialize(() => HideCollectionPreviewPane, "HideCollectionPreviewPane");
      serializer.Serialize(() => StochasticTableMapper, "StochasticTableMapper");

      if (isLoading)
      {
        serializer.Serialize(() => projectTemplate, "ProjectTemplateFileName");
        // Newer projects store the calendar-period length itself under "LenLastDevPeriod". Older
        // names hold the last development period of the last exposure period and are converted
        // with the same formula as LoadFromProjectKVPs.
        if (!serializer.Serialize(() => _LenLastCalPeriod, "LenLastDevPeriod"))
        {
          if (!serializer.Serialize(() => _LenLastCalPeriod, "LenLastCalPeriod"))
            serializer.Serialize(() => _LenLastCalPeriod, "LastCalendarPeriodMonth");
          LenLastCalPeriod = LenDevlPeriods - FirstDevelopmentMonth + _LenLastCalPeriod;
        }
        // Dates are derived after every shape value is loaded; a missing or zero development
        // length falls back to the value the LenDevlPeriods entry produced.
        AsOfDateHelper();
        if ((int)_LenDevPeriods == 0 || !hasLenDevPeriods)
          _LenDevPeriods = (DevelopmentPeriodHelper.DevelopmentPeriodLengthValues)LenDevlPeriods;
        // The loaded shape is pushed into the structure and the number format into the current
        // culture before returning, so the save-only writes below do not run on load.
        UpdateProjectFromStructureChanges(0, false);
        UpdateCurrentNumberFormat();
        return;
      }

      serializer.Serialize(() => _LenLastCalPeriod, "LenLastDevPeriod");
      // The template name is written whenever one is set, empty included, and read back when
      // loading. A null name writes nothing.
      serializer.Serialize(() => projectTemplate, "ProjectTemplateFileName");
    }

    protected override void UpdateLabelProcessor(LabelProcessor proc)
    {
      proc.ExposureType = ExpoTypeName;
      proc.FirstExposurePeriodEndMonth = FirstExposurePeriodEndMonth;
      proc.FirstExposurePeriodYear = FirstExposurePeriodYear;
      proc.LenDevlPeriods = LenDevlPeriods;
      proc.FirstDevelopmentMonth = FirstDevelopmentMonth;
      proc.LenLastCalPeriod = LenLastCalPeriod;
      // Parses the exposure-length name back to its month count, ignoring case.
      proc.LenExpoPeriods = (int)(DevelopmentPeriodHelper.DevelopmentPeriodLengthValues)Enum.Parse(typeof(DevelopmentPeriodHelper.DevelopmentPeriodLengthValues), LenExpoPeriods, true);
      proc.NumExpoPeriods = nExpoPeriods;
      proc.NumDevlPeriods = nDevlPeriods;
    }

    public string FileLocation
    {
      get
      {
        // Empty when there is no view model or it has no save path yet.
        if (MyViewModel != null && !string.IsNullOrEmpty(MyViewModel.ProjectSaveFilePath))
          return MyViewModel.ProjectSaveFilePath;
        return string.Empty;
      }
    }

    public string FileCreateTime
    {
      get
      {
        // The creation time is read from the file system each time and formatted with the current
        // culture.
        if (!string.IsNullOrEmpty(FileLocation))
          return File.GetCreationTime(FileLocation).ToString();
        return string.Empty;
      }
    }

    public string ExposureTypeByPeriod(bool crLfFlag)
    {
      // Example: a short name, then a newline or a space, then the period display name.
      return _exposureType.ShortName + (crLfFlag ? "\n" : " ") + PeriodHelper.ToDisplayName(_LenExpoPeriods);
    }

    public bool CanChangeShape
    {
      get
      {
        // The shape may change only while there is no project view model or it has no segments;
        // the controller returned by the service locator is used without a null check.
        ProjectViewModel pvm = ServiceLocator.Current.GetInstance<ProjectController>().ProjectVM;
        return pvm == null || pvm.Segments.Count == 0;
      }
    }

    public bool ValidateShapeParameters()
    {
      // Returns true when errors exist. Earlier messages are cleared first so a fixed value loses
      // its error.
      bool hasErrors = false;
      SetError("LenExpoPeriods", string.Empty);
      SetError("nDevlPeriods", string.Empty);
      if ((int)_LenExpoPeriods < (int)_LenDevPeriods)
      {
        SetError("LenExpoPeriods", "Exposure periods have to be at least as long as development periods");
        hasErrors = true;
      }
      // Development columns must exceed the exposure rows scaled to development periods. Annual
      // exposure with quarterly development and 10 exposures gives 12 / 3 × 9 = 36, so at least 37
      // columns are required.
      if (nDevlPeriods <= (int)_LenExpoPeriods / (int)_LenDevPeriods * (nExpoPeriods - 1))
      {
        SetError("nDevlPeriods", "Too few development periods");
        hasErrors = true;
      }
      return hasErrors;
    }

    public bool IsStochasticAvailable
    {
      // Compares the enum names as strings; the config flag allows stochastic runs for mixed
      // lengths.
      get { return EnableAsymmetric || LenDevPeriods == LenExpoPeriods; }
    }

    public string ExposurePeriodDisplayName
    {
      get { return PeriodHelper.ToDisplayName(_LenExpoPeriods); }
    }

    public string ExposureForDisplay
    {
      get
      {
        // Example: 10 periods of "SemiAnnual" give "10 Half Years", "Year" gives "10 Years".
        string period = LenExpoPeriods;
        if (period.Equals(SemiAnnual))
          period = Half_Year;
        if (!period.EndsWith("s"))
          period += "s";
        return string.Format("{0} {1}", nExpoPeriods, period);
      }
    }

    public string DevelopmentPeriodDisplayName
    {
      get { return PeriodHelper.ToUpperCaseDisplayName(_LenDevPeriods); }
    }

    public string DevelopmentForDisplay
    {
      get
      {
        string period = LenDevPeriods;
        if (period.Equals(SemiAnnual))
          period = Half_Year;
        if (!period.EndsWith("s"))
          period += "s";
        return string.Format("{0} {1}", nDevlPeriods, period);
      }
    }

    public static string DefaultTemplateFolder
    {
      get { return defaultTemplatesFolder; }
    }

    /// <summary>
    /// Chosen by DetermineStructureChangeRule and used by setDefaultDDLScale and
    /// ApplyRuleAfterStuctureChange; cleared by ClearStructureChangeRule.
    /// </summary>
    private AfterStructureChangeRule AfterStructureChangeRule { get; set; }

    /// <summary>
    /// Called before a structure change to choose how the last calendar period carries over. New or
    /// removed evaluations make it a full development period. Row changes and compression recompute
    /// it from the old values when the last diagonal is partial. Column compression keeps it when
    /// partial. Unknown types keep the previous rule.
    /// </summary>
    public void DetermineStructureChangeRule(StructureChangeType type)
    {
      // Enable user to edit the aggregations
      MyViewModel.Locked = false;
      // The old lengths are recorded for every change type; Calc_New_Based_On_Old uses both.
      this.oldLenLastCalPeriod = this.LenLastCalPeriod;
      this.oldLenDevPeriods = (int)this._LenDevPeriods;
      switch (type)
      {
        case StructureChangeType.AppendNewEval:
        case StructureChangeType.RemoveLastEval:
          this.AfterStructureChangeRule = AfterStructureChangeRule.LCP_Should_Be_LDEV;
          break;

        case StructureChangeType.AppendOldestExp:
        case StructureChangeType.RemoveOldestExp:
        case StructureChangeType.AppendAllPriorRow:
        case StructureChangeType.RemoveAllPriorRow:
        case StructureChangeType.CompressRows:
          this.AfterStructureChangeRule = this.IsLastDiagonalPartialPer ? AfterStructureChangeRule.Calc_New_Based_On_Old : AfterStructureChangeRule.NoChange;
          break;

        case StructureChangeType.CompressCols:
          this.AfterStructureChangeRule = this.IsLastDiagonalPartialPer ? AfterStructureChangeRule.Keep_LCP_The_Same : AfterStructureChangeRule.NoChange;
          break;

        default:
          break;
      }
    }

    private int oldLenLastCalPeriod;
    private int oldLenDevPeriods;

    /// <summary>
    /// Writes the field directly, bypassing the setter's cap and validation. Example for the row
    /// rule: old period 9, old and new development length 12 gives 9 + 12 - 12 = 9.
    /// Keep_LCP_The_Same and NoChange leave the field as it is.
    /// </summary>
    public void ApplyRuleAfterStuctureChange(int newLenDevPeriods)
    {
      switch (this.AfterStructureChangeRule)
      {
        case AfterStructureChangeRule.LCP_Should_Be_LDEV:
          this._LenLastCalPeriod = newLenDevPeriods;
          break;

        case AfterStructureChangeRule.Calc_New_Based_On_Old:
          this._LenLastCalPeriod = this.oldLenLastCalPeriod + newLenDevPeriods - this.oldLenDevPeriods;
          break;
      }

      // The project view is refreshed only when the value changed from the one recorded before the
      // structure change.
      if (oldLenLastCalPeriod != this._LenLastCalPeriod)
      {
        ProjectViewModel pvm = ServiceLocator.Current.GetInstance<ProjectController>().ProjectVM;
        if (pvm != null)
          pvm.RefreshLastCalendarPeriod(this._LenLastCalPeriod);
      }
    }

    public void ClearStructureChangeRule()
    {
      // With NoChange, setDefaultDDLScale again ties the last calendar period to the first
      // development month.
      this.AfterStructureChangeRule = AfterStructureChangeRule.NoChange;
    }

    /// <summary>
    /// Steps back from the as-of date by whole exposure periods: the last row has offset 0 and row
    /// 0 is nExpoPeriods - 1 periods earlier, then the result moves to the month end. Example: 10
    /// annual rows with an as-of month of December 2009 give 31 December 2000 for row 0. Unmatched
    /// lengths keep the as-of month.
    /// </summary>
    public DateTime GetExposureDateForRow(int rowIndex)
    {
      DateTime exposureDate = this.ProjectSettings.AsOfDateAsDateTime;
      switch ((DevelopmentPeriodHelper.DevelopmentPeriodLengthValues)ExpoPeriodLength)
      {
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Month:
          exposureDate = exposureDate.AddMonths(rowIndex - nExpoPeriods + 1);
          break;
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Quarter:
          exposureDate = exposureDate.AddMonths(3 * (rowIndex - nExpoPeriods + 1));
          break;
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.SemiAnnual:
          exposureDate = exposureDate.AddMonths(6 * (rowIndex - nExpoPeriods + 1));
          break;
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Year:
          exposureDate = exposureDate.AddMonths(12 * (rowIndex - nExpoPeriods + 1));
          break;
      }
      int lastDay = DateTime.DaysInMonth(exposureDate.Year, exposureDate.Month);
      exposureDate = new DateTime(exposureDate.Year, exposureDate.Month, lastDay);
      return exposureDate;
    }

    #region initialization helpers

    public void UpdateFromRpProject(Solrotec.ReservePro.ObjectModel.Project rpProj, int rowOffset, bool clearAssumptions)
    {
      // The values go through their setters, so each one is validated and recomputes the dates.
      // LenDevlPeriods throws if the imported length is not 1, 3, 6 or 12.
      FirstExposurePeriodEndMonth = rpProj.FirstExposureDate.Month;
      ExposurePeriodInterval = rpProj.IntervalFirstExpoPeriod;
      FirstExposurePeriodYear = rpProj.YearFirstExpoPeriod;
      LenDevlPeriods = rpProj.DevPeriodLength;
      FirstDevelopmentMonth = rpProj.NumMonthsFirstDevPeriod;
      // The exposure length is applied after the first development month so the final validation
      // uses the imported exposure length.
      UpdateExpoPeriodLength((DevelopmentPeriodHelper.DevelopmentPeriodLengthValues)rpProj.ExpoPeriodLength);
      nExpoPeriods = rpProj.NumExposures;
      nDevlPeriods = rpProj.NumDevelopments;

      // The structure is updated before the valuation check so it sees the imported shape.
      this.AdjustStructureAfterRPImport(rowOffset, clearAssumptions);

      if (ServiceLocator.Current.GetInstance<ProjectController>() != null)
      {
        if (_currentValuationDate != AsOfDateAsDateTime || SetPriorValuationDate())
        {
          _currentValuationDate = this.AsOfDateAsDateTime;
          this.MyViewModel?.NotifyHistoricalFilterChanged();
          this.MyViewModel?.SendPriorSdfToXEngine();
        }
      }
    }

    /// <summary>
    /// The prior date is the as-of date moved back by the last calendar period and snapped to the
    /// month end, e.g. 31 December 2009 less 3 months gives 30 September 2009. Returns true only
    /// when the stored date changed; any exception, such as stepping back from DateTime.MinValue,
    /// returns false.
    /// </summary>
    private bool SetPriorValuationDate()
    {
      try
      {
        DateTime currentDate = AsOfDateAsDateTime.AddMonths(-LenLastCalPeriod);

        // Set the day to the last day of the month.
        int lastDay = DateTime.DaysInMonth(currentDate.Year, currentDate.Month);

        return SetProperty(ref this._priorValuationDate, new DateTime(currentDate.Year, currentDate.Month, lastDay), "PriorAsOfDate"); // Emit the property changed notification
      }
      catch (Exception)
      {
        return false;
      }
    }

    public DateTime ValuationDate
    {
      // DateTime's default value when no as-of date has been computed.
      get { return _asOfDate.GetValueOrDefault(); }
    }

    public virtual DateTime AsOfDateAsDateTime
    {
      get
      {
        // Round-trips through the display string, so it carries only the date; "Invalid!" fails to
        // parse and yields DateTime.MinValue.
        string format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        DateTime date;
        DateTime.TryParseExact(AsOfDate, format, null, DateTimeStyles.None, out date);
        return date;
      }
    }

    [Description("Project.Properties.PriorAsOfDate")]
    public DateTime PriorAsOfDate
    {
      get
      {
        return this._priorValuationDate;
      }
      private set
      {
        this.SetProperty(ref this._priorValuationDate, value);
      }
    }
    #endregion

    #region compression logic

    public virtual bool CanCompressStructure()
    {
      return this.CanCompressRows() || this.CanCompressColumns();
    }

    /// <summary>
    /// Rows can be compressed only when exposure periods are shorter than a year.
    /// </summary>
    public virtual bool CanCompressRows()
    {
      if (this._LenExpoPeriods == DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Year)
        return false;
      return true;
    }

    public virtual bool CanCompressColumns()
    {
      // Columns can be compressed only when development periods are shorter than a year.
      if (this._LenDevPeriods == DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Year)
        return false;
      return true;
    }

    public virtual bool CanCompressRows(DevelopmentPeriodHelper.DevelopmentPeriodLengthValues newExposurePeriodLength, out string message)
    {
      if (newExposurePeriodLength < this._LenDevPeriods)
      {
        message = "Cannot compress rows.  The length of the new exposure period cannot be smaller than the length of the development period.";
        return false;
      }

      // Number of current exposure periods per new one: quarterly to annual gives 12 / 3 = 4.
      int tempRatio = (int)newExposurePeriodLength / (int)this._LenExpoPeriods;

      int tempNumExpoPeriods = this.nExpoPeriods;
      // An all-prior first row is not part of the regular periods, so it is left out of the
      // divisibility check: 41 rows with all-prior become 40, giving 10 annual rows.
      if (this.IsFirstExpPerIncAllPrior)
        tempNumExpoPeriods -= 1;

      if (tempNumExpoPeriods % tempRatio != 0)
      {
        string tempMessage = string.Format("Cannot compress rows. The number of exposure periods is not divisible by {0}.", tempRatio);
        message = tempMessage + "  Please append either oldest exposure periods or new evaluations to your file.";
        return false;
      }

      int numberOfRowsAfterCompression = tempNumExpoPeriods / tempRatio;

      // At least three rows must remain, and no more rows than development columns.
      if (numberOfRowsAfterCompression < 3)
      {
        message = "Cannot compress rows.  The number of exposure periods cannot be less than 3.";
        return false;
      }

      if (numberOfRowsAfterCompression > this.nDevlPeriods)
      {
        message = "Cannot compress rows.  The new number of exposure periods cannot be greater than the number of development periods.";
        return false;
      }

      // "ok" marks success; callers get the reason text otherwise.
      message = "ok";
      return true;
    }

    public virtual bool CanCompressColumns(DevelopmentPeriodHelper.DevelopmentPeriodLengthValues newDevelopmentPeriodLength, out string message)
    {
      if (this._LenExpoPeriods < newDevelopmentPeriodLength)
      {
        message = "Cannot compress columns.  The length of the exposure period cannot be smaller than the length of the new development period.";
        return false;
      }

      // The column count is rounded up to a multiple of the ratio: 10 monthly columns compressed
      // to quarters (ratio 3) become 12, then 4 new columns.
      int numberOfColumns = this.nDevlPeriods;
      int ratio = (int)newDevelopmentPeriodLength / (int)this._LenDevPeriods;
      while (numberOfColumns % ratio > 0)
      {
        numberOfColumns++;
      }

      int numOfRows = numberOfColumns / ratio;

      // numOfRows holds the new number of development columns; it must be at least 3 and not less
      // than the number of exposure periods.
      if (numOfRows < 3)
      {
        message = "Cannot compress columns.  The number of development periods cannot be less than 3.";
        return false;
      }

      if (this.nExpoPeriods > numOfRows)
      {
        message = "Cannot compress columns.  The number of exposure periods cannot be greater than the new number of development periods.";
        return false;
      }

      message = "ok";
      return true;
    }

    #endregion

    /// <summary>Returns the origin value of the specified row index. </summary>
    public double GetPeriod(int index)
    {
      // Without a structure the row index itself is returned.
      if (_MyStructure == null)
        return index;
      return _MyStructure.GetPeriod(index);
    }

    /// <summary>
    /// Requires three exposure periods' worth of development periods: 3 × (exposure length /
    /// development length). Annual exposure with quarterly development needs 12, with monthly
    /// development 36.
    /// </summary>
    public int MinimumNumberOfEvaluationPeriods()
    {
      DevelopmentPeriodHelper.DevelopmentPeriodLengthValues div = (DevelopmentPeriodHelper.DevelopmentPeriodLengthValues)LenDevlPeriods;
      switch ((DevelopmentPeriodHelper.DevelopmentPeriodLengthValues)ExpoPeriodLength)
      {
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Month:
          return 3;
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Quarter:
          return div == DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Quarter ? 3 : 9;
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.SemiAnnual:
          return div == DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.SemiAnnual ? 3 : div == DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Quarter ? 6 : 18;
        case DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Year:
          return div == DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Year ? 3 : div == DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.SemiAnnual ? 6 : div == DevelopmentPeriodHelper.DevelopmentPeriodLengthValues.Quarter ? 12 : 36;
      }
      return 3;
    }

    public IReadOnlyList<AllPriorAlgorithm> AllPriorAlgorithms
    {
      get { return AllPriorAlgorithm.All; }
    }

    /// <summary>
    /// Each instance holds a clone, so changes on it never reach the shared list; ResetState
    /// restores it through the public property.
    /// </summary>
    AllPriorAlgorithm _allPriorAlgorithm;
    public AllPriorAlgorithm AllPriorAlgorithm
    {
      get { return this._allPriorAlgorithm; }
      set
      {
        this.SetProperty(ref this._allPriorAlgorithm, value);
      }
    }

    /// <summary>
    /// Persists only the algorithm name, e.g. {"Algorithm": name}; a null algorithm writes an empty
    /// object.
    /// </summary>
    public JToken AllPriorAlgorithmSerializer
    {
      get
      {
        if (this._allPriorAlgorithm == null)
          return new JObject();
        Dictionary<string, string> portable = new Dictionary<string, string>() { { "Algorithm", this._allPriorAlgorithm.Name } };
        return JObject.FromObject(portable);
      }
      set
      {
        // A value without an "Algorithm" entry makes the indexer throw, and a name with no match
        // makes First throw; a match is cloned from the shared list.
        IDictionary<string, string> portable = value.ToObject<IDictionary<string, string>>();
        if (portable == null)
          return;

        string algo = portable["Algorithm"];
        _allPriorAlgorithm = AllPriorAlgorithms.First(apr => apr.Name == algo).Clone();
      }
    }

    bool _hideCollectionPreviewPane;
    [Description("Project.View.HideCollectionPreviewPane")]
    public bool HideCollectionPreviewPane
    {
      get { return this._hideCollectionPreviewPane; }
      set { this.SetProperty(ref this._hideCollectionPreviewPane, value); }
    }

    /// <summary>
    /// Inverse of HideCollectionPreviewPane, for bindings that need the positive form.
    /// </summary>
    public bool ShowCollectionPreviewPane
    {
      get { return !this._hideCollectionPreviewPane; }
    }

    /// <summary>
    /// Built by the main constructor from the view model; ResetState does not copy it by reflection
    /// but restores it through StochasticTableMapperSerialized.
    /// </summary>
    StochasticTableMapper _stochasticTableMapper;
    public StochasticTableMapper StochasticTableMapper
    {
      get { return this._stochasticTableMapper; }
      set { this.SetProperty(ref this._stochasticTableMapper, value); }
    }

    public string StochasticTableMapperSerialized
    {
      get { return this._stochasticTableMapper.Serialized; }
      set
      {
        // Setting the text replaces the mapper with a new one bound to this instance's view model,
        // so a snapshot never shares a mapper with the live settings.
        this._stochasticTableMapper = new StochasticTableMapper(this._MyViewModel);
        this._stochasticTableMapper.Serialized = value;
      }
    }
  }
}
