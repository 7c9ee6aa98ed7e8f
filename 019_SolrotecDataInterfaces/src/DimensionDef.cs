/*
 * Plain definitions of a named dimension made of named, typed attributes; DataType lists the
 * attribute type codes.
 */
using System;

namespace Solrotec.Data.Interfaces
{
	public class DimensionDef
	{
		public string Name { get; set; }
		public AttributeDef[] Attributes { get; set; }
	}

	public class AttributeDef 
	{
		public string Name { get; set; }
		public DataType Type { get; set; }
	}

	public enum DataType
	{
		SQL_Varchar,
		SQL_Decimal,
		Description,
		SQL_int,
		SQL_DateTime,
		Stg_Varchar
	}
}
