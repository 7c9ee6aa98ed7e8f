/*
 * Holds one historical factors library's settings and decides, against the current
 * ProjectSettings, whether it is valid and whether the user may choose to interpolate. Interpolate
 * and CheckIsValid share the same comparisons: the valuation date against the project's as-of
 * date, and the first period and period length against the project's development settings, with a
 * stored interpolation choice overriding a period mismatch. ToXml and FromXml convert to and from
 * a HistoricalFactorLibrary element whose attribute names mirror the properties, and Matches
 * compares the settings with a HistoricalFactor.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Xml.Linq;
using Prirebex.Model.Interface;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    /// <summary>
    /// Represents a Library of Historical Factors Settings set by the User in the Historical Factors Calc Tools Dialog
    /// </summary>
    public class HistoricalFactorsLibrary : BindableBase
    {
        private bool _display;
        private string _name;
        private DateTime _valuatioDate;
        private string _sdfType;
        private int _numberOfPeriods;
        private string _periodLength;
        private int _firstPeriod;
        private string _comments;
        private bool _interpolate;
        private ProjectSettings _projectSettings;

        public HistoricalFactorsLibrary() { _comments = string.Empty; }


        #region Properties

        public ProjectSettings ProjectSettings
        {
            get
            {
                // Falls back to the ObjectManager singleton's settings on the first read and keeps
                // that reference; a value assigned through the setter takes precedence.
                return _projectSettings ?? (_projectSettings = ObjectManager.Instance.ProjectSettings);
            }

            set { _projectSettings = value; }
        }

        public bool Display
        {
            get { return _display; }
            set
            {
                // Returns early when the value is unchanged, so no notification is raised.
                if (_display == value)
                    return;

                _display = value;
                OnPropertyChanged(() => Display);
            }
        }

        public bool IsValid { get { return CheckIsValid(); } }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        public DateTime ValuationDate
        {
            get { return _valuatioDate; }
            set
            {
                // Notifies ValuationDateAsString, the formatted form, rather than ValuationDate
                // itself.
                _valuatioDate = value;
                OnPropertyChanged(() => ValuationDateAsString);
            }
        }

        public string ValuationDateAsString
        {
            // Month without a leading zero, two-digit day and four-digit year; the "/" separator
            // follows the current culture's date separator.
            get { return  string.Format("{0:M/dd/yyyy}", ValuationDate); }
        }
        
        public string SdfType
        {
            get { return _sdfType; }
            set { _sdfType = value; }
        }

        /// <summary>
        /// The SdfType a library of factors of this type carries ("Selected" or "Interpolated", the
        /// names Type and the saved libraries use). HistoricalFactorsType has several names for
        /// each of these values, so ToString may give any of them.
        /// </summary>
        public static string SdfTypeOf(HistoricalFactorsType type)
        {
            return type == HistoricalFactorsType.Selected ? "Selected"
                : type == HistoricalFactorsType.Interpolated ? "Interpolated"
                : type.ToString();
        }

        public int NumberOfPeriods
        {
            get { return _numberOfPeriods; }
            set { _numberOfPeriods = value; }
        }

        public string PeriodName
        {
            get { return _periodLength; }
            set
            {
                // Only the exact text "SemiAnnual" is rewritten to "Half Year"; other spellings
                // are kept as given. ToXml writes this text under the attribute name PeriodLength.
                _periodLength = value;
                if (_periodLength == "SemiAnnual")
                    _periodLength = "Half Year";
            }
        }

        public int PeriodLength
        {
            // Converted on each read through DevelopmentPeriodHelper; this numeric form is what
            // Matches compares.
            get { return DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(PeriodName); }
        }

        public int FirstPeriod
        {
            get { return _firstPeriod; }
            set { _firstPeriod = value; }
        }

        public string Comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        public HistoricalFactorsType Type
        {
            get
            {
                // Any SdfType other than exactly "Selected" maps to Interpolated; SdfType must not
                // be null, since Equals is called on it.
                return SdfType.Equals("Selected")
                    ? HistoricalFactorsType.Selected
                    : HistoricalFactorsType.Interpolated;
            }
        }

        public bool? Interpolate
        {
            get
            {
                // Returns null in two cases: the valuation date is on or after the project's as-of
                // date, or the first period and period length both equal the project's. Only
                // otherwise is the stored choice returned.
                if (ValuationDate >= ProjectSettings.AsOfDateAsDateTime)
                {
                    return null;
                }
                else
                {
                    if (FirstPeriod == ProjectSettings.FirstDevelopmentMonth &&
                        DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(PeriodName) == ProjectSettings.LenDevlPeriods)
                    {
                        return null;
                    }
                    else
                    {
                        return _interpolate;
                    }
                }
            }
            set
            {
                // Null is stored as false, and IsValid is notified because CheckIsValid reads this
                // field.
                _interpolate = value ?? false;
                RaisePropertyChanged("IsValid");
            }
        }


        #endregion Properties


        private bool CheckIsValid()
        {
            // A Selected library needs a valuation date strictly before the as-of date, while an
            // Interpolated one allows equality. Example: with both dates equal, Selected is
            // invalid while Interpolated goes on to the period checks.
            if (SdfType.Equals("Selected") && ValuationDate >= ProjectSettings.AsOfDateAsDateTime)
                return false;

            if (SdfType.Equals("Interpolated") && ValuationDate > ProjectSettings.AsOfDateAsDateTime)
                return false;

            // A stored interpolation choice skips the period checks; otherwise first period and
            // period length must both equal the project's.
            if (_interpolate) return true;

            if (FirstPeriod != ProjectSettings.FirstDevelopmentMonth)
                return false;

            return DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(PeriodName) == ProjectSettings.LenDevlPeriods;
        }


        #region Methods

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares the same ProjectSettings
        /// reference and carries the raw _interpolate field.
        /// </summary>
        public HistoricalFactorsLibrary Clone() { return (HistoricalFactorsLibrary)MemberwiseClone(); }


        public XElement ToXml()
        {
            var xElement = new XElement("HistoricalFactorLibrary");

            xElement.Add(new XAttribute("Display", Display));
            // Written only when Interpolate is not null; FromXml treats this attribute as
            // optional.
            if (Interpolate != null)
                {xElement.Add(new XAttribute("Interpolate", Interpolate)); }

            xElement.Add(new XAttribute("Name", Name));
            // Written in DateTime's default text form, which FromXml reads back with
            // DateTime.Parse.
            xElement.Add(new XAttribute("ValuationDate", ValuationDate));
            xElement.Add(new XAttribute("SdfType", SdfType));
            xElement.Add(new XAttribute("NumberOfPeriods", NumberOfPeriods));
            xElement.Add(new XAttribute("PeriodLength", PeriodName));
            xElement.Add(new XAttribute("FirstPeriod", FirstPeriod));
            xElement.Add(new XAttribute("Comments", Comments ?? string.Empty));

            return xElement;
        }



        public static HistoricalFactorsLibrary FromXml(XElement element)
        {
            // Every attribute except Comments and Interpolate is required: a missing one makes
            // Attribute return null and the Value access throw, and malformed text throws from the
            // Parse calls.
            var newObject = new HistoricalFactorsLibrary
            {
                Display = bool.Parse(element.Attribute("Display").Value),
                
                Name = element.Attribute("Name").Value,
                ValuationDate = DateTime.Parse(element.Attribute("ValuationDate").Value),
                SdfType = element.Attribute("SdfType").Value,
                NumberOfPeriods = int.Parse(element.Attribute("NumberOfPeriods").Value),
                PeriodName = element.Attribute("PeriodLength").Value,
                FirstPeriod = int.Parse(element.Attribute("FirstPeriod").Value),
                Comments = element.Attribute("Comments") != null ? element.Attribute("Comments").Value : string.Empty

            };

            // Set after construction and only when present, so a library saved without the
            // attribute keeps false.
            if (element.Attribute("Interpolate") != null)
                newObject.Interpolate = bool.Parse(element.Attribute("Interpolate").Value);

            return newObject;
        }


        public bool Matches(HistoricalFactor hf)
        {
            // All four must be equal; the period length is compared in its numeric form and the
            // valuation date exactly, including its time of day.
            return
                Type == hf.Type &&
                FirstPeriod == hf.FirstPeriod &&
                hf.LengthOfDevelopmentPeriod == PeriodLength &&
                ValuationDate == hf.ValuationDate;
        }

        #endregion Methods


    }
}
