/*
 * XML-serializable description of a data set: its base and development period fields, class and
 * data fields, partition sets, a missing-as-zero flag and a ProjectConfig. ProjectConfig keeps its
 * base and evaluation dates as raw attribute strings. Typed DateTime? properties, excluded from
 * serialization, parse and format those strings with the invariant culture, so the XML holds only
 * the text. Each axis config pairs a DatePeriodUnit with one integer: Number for the base axis,
 * First for development.
 */
using System.Xml.Serialization;

namespace Solrotec.Data.Interfaces
{
	[XmlType]
	public class DataSetDescriptor
	{
		[XmlElement] public PeriodField BasePeriod { get; set; }
		[XmlElement] public PeriodField DevelopmentPeriod { get; set; }
		[XmlElement] public ClassField[] ClassField { get; set; }
		[XmlElement] public DataField[] DataField { get; set; }
		[XmlElement] public bool TreatMissingDataAsZero { get; set; }
		[XmlElement] public ProjectConfig Project { get; set; }
		/// <summary>
		/// Each array item serializes as its own PartitionSet element, with no wrapping element.
		/// </summary>
		[XmlElement("PartitionSet")] public PartitionSet[] PartitionSets { get; set; }
		[XmlAttribute] public string Name { get; set; }
	}

	public class ProjectConfig {
		[XmlAttribute("HasAllPrior")]
		public bool HasAllPrior { get; set; }
		[XmlAttribute("BaseDate")]
		public string BaseDateStr { get; set; }
		[XmlAttribute("EvalDate")]
		public string EvalDateStr { get; set; }

		[XmlIgnore]
		public System.DateTime? BaseDate {
			get {
				System.DateTime d;
				// TryParse returns false for null, empty or unparseable text, so the getter yields
				// null instead of throwing.
				if (System.DateTime.TryParse(BaseDateStr, System.Globalization.CultureInfo.InvariantCulture, 
					System.Globalization.DateTimeStyles.None, out d)) {
						return d;
					} else {
						return null;
					}
			}
			set {
				// Format "d" in the invariant culture writes MM/dd/yyyy, which the getter's
				// invariant parse reads back, so any time of day is lost. Null stores an empty
				// string, which the getter turns back into null.
				BaseDateStr = value.HasValue ? value.Value.ToString("d", System.Globalization.CultureInfo.InvariantCulture) : string.Empty;
			}
		}

		[XmlIgnore]
		public System.DateTime? EvalDate {
			get {
				System.DateTime d;
				if (System.DateTime.TryParse(EvalDateStr, System.Globalization.CultureInfo.InvariantCulture, 
					System.Globalization.DateTimeStyles.None, out d)) {
						return d;
					} else {
						return null;
					}
			}
			set {
				EvalDateStr = value.HasValue ? value.Value.ToString("d", System.Globalization.CultureInfo.InvariantCulture) : string.Empty;
			}
		}
		public BaseAxisConfig Base { get; set; }
		public DevAxisConfig Development { get; set; }
	}

	public class BaseAxisConfig {
		[XmlAttribute] public DatePeriodUnit PeriodType { get; set; }
		[XmlAttribute] public int Number { get; set; }
	}

	public class DevAxisConfig {
		[XmlAttribute] public DatePeriodUnit PeriodType { get; set; }
		[XmlAttribute] public int First { get; set; }
	}
}
