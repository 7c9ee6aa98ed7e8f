/*
 * XML-mapped field definitions for descriptors and record definitions. A class field groups one or
 * more source column names under a name. A data field carries an incremental flag and a target. A
 * period field pairs a DatePeriodUnit with format and delimiter text.
 */
using System.Xml.Serialization;

namespace Solrotec.Data.Interfaces
{
	[XmlType]
	public class ClassField
	{
		[XmlAttribute] public string Name { get; set; }
		[XmlElement] public string[] FieldName { get; set; }
	}

	[XmlType]
	public class DataField
	{
		[XmlAttribute] public string Name { get; set; }
		[XmlAttribute] public bool Incremental { get; set; }
		[XmlAttribute] public string Target { get; set; }
	}

	[XmlType]
	public class PeriodField : IFieldDef
	{
		[XmlAttribute] public string Name { get; set; }
		[XmlAttribute] public DatePeriodUnit PeriodType { get; set; }
		[XmlAttribute] public string Format { get; set; }
		[XmlAttribute] public string Delimiter { get; set; }
	}

	public enum DatePeriodUnit
	{
		/// <summary>
		/// Only Month through Year have a length in DatePeriodHelper.GetLength.
		/// </summary>
		Instance,
		Day,
		Week,
		Month,
		Quarter,
		HalfYear,
		Year
	}
}
