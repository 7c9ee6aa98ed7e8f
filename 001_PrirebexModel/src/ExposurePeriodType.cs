using System;
using System.Collections.Generic;

namespace Prirebex.Model
{
    /// <summary>
    /// Type of exposure period... helpful for applying stochastic period rules when selecting factors
    /// </summary>
    public class ExposurePeriodType
    {
        /// <summary>
        /// The constructor is private, so these four are the only instances. Report resolves to
        /// Accident and Underwriting resolves to Policy.
        /// </summary>
        private static IReadOnlyList<ExposurePeriodType> _all = new List<ExposurePeriodType>
        {
            new ExposurePeriodType {Name = "Accident", Deterministic = PeriodEnum.Accident},
            new ExposurePeriodType {Name = "Policy",  Deterministic = PeriodEnum.Policy},
            new ExposurePeriodType {Name = "Report",  Deterministic = PeriodEnum.Accident},
            new ExposurePeriodType {Name = "Underwriting",  Deterministic = PeriodEnum.Policy, ShortName = "U/W"},
        }.AsReadOnly();

        private string _shortName;

        private readonly Lazy<string> _generic;

        public static IReadOnlyList<ExposurePeriodType> All { get { return _all; } }
        
        private ExposurePeriodType()
        {
            // This is lazy because the object initializer assigns Name after this constructor
            // runs. For example, "Report" gives "Report Period".
            _generic = new Lazy<string>(() => Name + " Period");
        }

        public PeriodEnum Deterministic { get; private set; }

        // Reserve and derivative managers both denote policy and accident periods when applying the stochastic
        // discriminator... since report and underwriter both have relatives for each period type, we can resolve them the same
        public string Stochastic { get { return Deterministic == PeriodEnum.Policy ? "Policy Period" : "Accident Period"; } }

        public string Name { get; private set; }

        public string ShortName
        {
            // Only Underwriting sets a short name ("U/W"). The others fall back to Name.
            get { return _shortName ?? Name; }
            private set { _shortName = value; }
        }

        public string GenericPeriod { get { return _generic.Value; } }

        /// <inheritdoc />
        protected bool Equals(ExposurePeriodType other)
        {
            // Identity is Name alone, so Deterministic and ShortName play no part in equality or
            // hashing.
            return string.Equals(Name, other.Name);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ExposurePeriodType) obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Name is guaranteed not to be null
            return Name.GetHashCode();
        }

        public static bool operator ==(ExposurePeriodType left, ExposurePeriodType right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ExposurePeriodType left, ExposurePeriodType right)
        {
            return !Equals(left, right);
        }
    }
}
