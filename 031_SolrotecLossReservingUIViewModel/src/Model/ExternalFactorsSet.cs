/*
 * Models one named set of external factor values that belongs to an ExternalFactorsLibrary and is
 * checked against the current ProjectSettings. Interpolate and IsValidExternalFactorsSet both
 * compare the set's first period and period length with the project's first development month and
 * development period length, and a stored interpolation choice overrides a mismatch. Clone builds
 * a field-by-field copy for editing in a dialog, and Serialize reads or writes the fields under
 * fixed keys. The ISeriesModel members expose the factor values as a read-only, calculated series
 * indexed from zero.
 */
using Prirebex.Model.Interface;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    public class ExternalFactorsSet : BindableBase, ISpecialSerializer, ISeriesModel, IFormatStringProvider, ISupportInterpolation
    {
        /// <summary>
        /// Spelling that ConvertPeriodLength maps every listed half-year variant to, and so the
        /// text the set's own PeriodLength must hold to match a half-year project.
        /// </summary>
        private const string HalfYear = "Half Year";

        private Guid _id;
        private ExternalFactorsLibrary _externalFactorsLibrary;
        private string _name;
        private string _exhibitName;
        private string _periodLength;
        private int _firstPeriod;
        private ExternalFactors _externalFactors;

        /// <summary>
        /// Used for validating data having to do with Year (Calendar), Ending Month and Number of (Development) Periods
        /// </summary>
        private ProjectSettings _projectSettings;

        /// <summary>
        /// The ProjectSettings reference is taken from the ObjectManager singleton once, here, and
        /// is not read from the singleton again unless the ProjectSettings property is assigned.
        /// </summary>
        public ExternalFactorsSet(ExternalFactorsLibrary externalFactorsLibrary)
        {
            _id = Guid.NewGuid();
            _externalFactorsLibrary = externalFactorsLibrary;
            _externalFactors = new ExternalFactors();
            _projectSettings = ObjectManager.Instance.ProjectSettings;
        }

        /// <summary>
        /// Copy constructor behind Clone. It copies the raw _interpolate field rather than the
        /// Interpolate property, so the clone keeps the stored choice even where Interpolate would
        /// report null, and it keeps the original's Id.
        /// </summary>
        private ExternalFactorsSet(ExternalFactorsSet orig)
        {
            _id = orig._id;
            _externalFactorsLibrary = orig._externalFactorsLibrary;
            _name = orig._name;
            _exhibitName = orig._exhibitName;
            _periodLength = orig._periodLength;
            _firstPeriod = orig._firstPeriod;
            _externalFactors = orig._externalFactors;
            _projectSettings = orig._projectSettings;
            _interpolate = orig._interpolate;
        }


        #region Properties

        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public ExternalFactorsLibrary ExternalFactorsLibrary
        {
            get { return _externalFactorsLibrary; }
        }

        public string ExternalFactorsLibraryName
        {
            get { return _externalFactorsLibrary.Name; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Joins library and set names, e.g. library "Main" with set "Severity" gives "Main -
        /// Severity"; Title and the library's unique friendly-name list both use this text.
        /// </summary>
        public string FriendlyName
        {
            get { return ExternalFactorsLibraryName + " - " + Name; }
        }

        public string ExhibitName
        {
            get { return _exhibitName; }
            set { _exhibitName = value; }
        }

        public string PeriodLength
        {
            get { return _periodLength; }
            set { _periodLength = value; }
        }

        public int FirstPeriod
        {
            get { return _firstPeriod; }
            set { _firstPeriod = value; }
        }
        /// <summary>
        /// Taken from the ExternalFactors object on each read rather than stored, so it follows
        /// whatever values that object holds.
        /// </summary>
        public int NumberOfPeriods
        {
            get { return ExternalFactors.NrOfExternalFactorsValues; }
        }

        public ExternalFactors ExternalFactors
        {
            get { return _externalFactors; }
            set { _externalFactors = value; }
        }

        /// <summary>
        /// Recomputed on each read; the Interpolate setter raises a change notification for it
        /// because the result depends on the stored interpolation choice.
        /// </summary>
        public bool IsValid { get { return IsValidExternalFactorsSet(); } }

        public virtual ProjectSettings ProjectSettings
        {
            get { return _projectSettings; }
            set { _projectSettings = value; }
        }


        // Interpolate: serves to automatically prevent user from interpolating if the 
        // EFS development period/age is equal to the Project Settings Development period/age... 
        // In these cases, _interpolate does not have to be interpolated, as it's the same development age
        private bool _interpolate;

        /// <summary>
        /// Returns null when this EFS's first period and development period length match the Project Settings,
        /// as no interpolation is needed then; otherwise returns the user's interpolation selection.
        /// </summary>
        public bool? Interpolate
        {
            get
            {
                // Only ProjectSettings.LenDevPeriods is normalized before comparing; PeriodLength
                // is compared as stored, so a project value of "SemiAnnual" matches a set whose
                // PeriodLength is "Half Year". When both first period and length match, null tells
                // the UI there is nothing to choose.
                if (FirstPeriod == ProjectSettings.FirstDevelopmentMonth
                    && ConvertPeriodLength(ProjectSettings.LenDevPeriods) == PeriodLength)
                    { return null; }
                return _interpolate;
            }
            // A null coming from the UI is stored as false; IsValid is notified because validation
            // reads this field.
            set { _interpolate = value ?? false; RaisePropertyChanged("IsValid"); }
        }

        #endregion Properties


        #region Methods


        public ExternalFactorsSet Clone()
        {
            return new ExternalFactorsSet(this);
        }


        /// <summary>
        /// Reads the _interpolate field, not the Interpolate property, so a stored true makes the
        /// set valid even where the getter would return null. Example: with a project first
        /// development month of 12 and "Quarter" periods, a set with first period 12 and "Quarter"
        /// is valid; first period 3 with _interpolate false is not.
        /// </summary>
        public bool IsValidExternalFactorsSet()
        {
            // User can, or not, interpolate. Do not perform validation if this is the case... 
            if (_interpolate)
            {
                return true;
            }

            // Otherwise: Project Settings and EFS's following properties must match
            // 1) Development period length in Project Settings and External Factors Set
            if (ConvertPeriodLength(_projectSettings.LenDevPeriods) != _periodLength)
            {
                return false;
            }

            // 2) First month of development in Project Settings and External Factors Set
            if (_projectSettings.FirstDevelopmentMonth != _firstPeriod)
            {
                return false;
            }

            return true;
        }

        #endregion Methods

        public void Serialize(Serializer s, bool isLoading)
        {
            // The Guid goes through its text form: written as a string, and on load the read text
            // is parsed back into Id, so malformed text throws from Guid.Parse.
            string id = this.Id.ToString();
            s.Serialize(() => id, "ExternalFactorsSet_Id");
            if (isLoading) { Id = Guid.Parse(id); }

            // Saving and loading run through the same calls with the same keys, so any change to a
            // key or a step here affects both directions.
            s.Serialize(() => Name, "ExternalFactorsSet_Name");

            s.Serialize(() => ExhibitName, "ExternalFactorsSet_ExhibitName");

            s.Serialize(() => PeriodLength, "ExternalFactorsSet_PeriodLength");

            s.Serialize(() => FirstPeriod, "ExternalFactorsSet_FirstPeriod");

            s.Serialize(() => ExternalFactors, "ExternalFactorsSet_Factors");

            // When saving, the choice is written only if Interpolate is not null, that is, only
            // when the set's period differs from the project's; when loading, the key is always
            // requested, starting from false.
            if (isLoading || Interpolate != null)
            {
                bool interpolate = Interpolate ?? default(bool);
                s.Serialize(() => interpolate, "ExternalFactorsSet_Interpolate");
                // Assigning through the property stores the loaded value and raises the IsValid
                // notification.
                if (isLoading) { Interpolate = interpolate; }
            }
        }

        // Normalizes the various half-year spellings (SemiAnnual, HalfYear, Half_Year, Half-Year) to "Half Year"
        private string ConvertPeriodLength(string periodLength)
        {
            // Only the project's period length is passed through here; any text not listed, such
            // as "Quarter", is returned unchanged.
            if (periodLength == "SemiAnnual"
                || periodLength == "HalfYear"
                || periodLength == HalfYear
                || periodLength == "Half_Year"
                || periodLength == "Half-Year"
               )
            {
                return HalfYear;
            }

            return periodLength;
        }

        #region ISeriesModel Implementations - for Value Vaildation purpose

        public bool IsReferenceSource { get { return false; } }

        /// <summary>
        /// Every index reports CellState.Calculated, including indexes outside the value list.
        /// </summary>
        public CellState GetCellState(int x)
        {
            return CellState.Calculated;
        }

        public DoubleValue GetValue(int x)
        {
            // Returns the value at zero-based index x; a null list or an index outside 0..Count-1
            // gives NaN instead of throwing, e.g. with 5 values both x = 5 and x = -1 give NaN.
            var doubleValues = ExternalFactors.ExternalFactorsValues;
            if (doubleValues != null)
            {
                if (x >= 0 && x < doubleValues.Count)
                {
                    return doubleValues[x];
                }
            }

            return double.NaN;
        }

        public void SetValue(int x, double val)
        {
            // The series is read-only; every write attempt throws.
            throw new InvalidOperationException();
        }

        public IList<FormulaToken> Formula { get { return null; } }

        public bool IsHidden { get { return false; } }

        public SeriesType Type { get { return SeriesType.Reserve; } }

        public IEnumerable<ITableReference> SourceTables { get { return Enumerable.Empty<ITableReference>(); } }
        public int GetCount()
        {
            // A null value list counts as 0, in line with GetValue's handling of null.
            var doubleValues = ExternalFactors.ExternalFactorsValues;
            return doubleValues != null ? doubleValues.Count : 0;
        }

        public double GetAggregate(Prirebex.Model.ReservePro.AggregateFunctions agFunc, int subIndex)
        {
            // No aggregate is computed for any function or subindex; NaN is returned.
            return double.NaN;
        }

        public string NumberFormat { get { return "N"; } }
        public string Title { get { return FriendlyName; } }
        public void InsertOrUpdateCellNote(int x, string note) { }
        public void DeleteCellNote(int x) { }

        public string GetCellNote(int x)
        {
            return string.Empty;
        }

        public bool HasCellNote(int x) { return false; }

        public void Compress(Compression compression) {  }

        /// <summary>
        /// Not supported for this series; GetCount gives the number of values.
        /// </summary>
        public int GetCurrentCount()
        {
            throw new NotSupportedException();
        }

        public IEnumerable<double?> GetValues()
        {
            // Each value is wrapped as a nullable double, so no element of the result is null.
            return ExternalFactors.ExternalFactorsValues.Select(v => new double?(v));
            // For some reason, Ambiguous Match Found error when not using new double?
        }

        // Interpolate - to reuse Numbering Pattern code 
        public int FirstPerod { get { return FirstPeriod; } }
        /// <summary>
        /// Explicit implementation so the interface's month count can sit beside the string
        /// PeriodLength property. The text is trimmed, uppercased and stripped of spaces, so " Half
        /// Year " becomes "HALFYEAR" and yields 6; any other spelling, including "SemiAnnual" or
        /// "Half-Year", throws InvalidOperationException, and a null PeriodLength throws from Trim.
        /// </summary>
        int ISupportInterpolation.PeriodLength
        {
            get
            {
                switch (PeriodLength.Trim().ToUpper().Replace(" ", ""))
                {
                    case "MONTH":
                        return 1;
                    case "QUARTER":
                        return 3;
                    case "HALFYEAR":
                        return 6;
                    case "YEAR":
                        return 12;
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        #endregion ISeriesModel Implementations - for Value Vaildation purpose

    }
}
