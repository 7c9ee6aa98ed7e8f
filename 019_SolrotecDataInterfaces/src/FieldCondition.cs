/*
 * Defines an XML-serializable model of named partition sets, where each partition holds record
 * conditions and split field names, and each record condition holds field conditions that pair a
 * field name with allowed values. GetRequiredFields walks this tree and lists every field name it
 * references.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Solrotec.Data.Interfaces
{
	public class PartitionSet
	{
		public PartitionSet() {
			// XmlSerializer calls this constructor before setting attributes, so a deserialized Id
			// attribute replaces this fresh GUID.
			this.Id = System.Guid.NewGuid().ToString();
		}

		[XmlAttribute("Id")]
		public string Id { get; set; }

		[XmlAttribute("Name")]
		public string Name { get; set; }

		[XmlElement("Partition")]
		public Partition[] Partitions { get; set; }

		/// <summary>
		/// Lazily yields, per partition, the condition field names and then the split fields.
		/// Duplicates are kept and null partitions are skipped.
		/// </summary>
		public IEnumerable<string> GetRequiredFields()
		{
			if(this.Partitions != null)
			{
				foreach (var ps in this.Partitions)
				{
					if(ps != null) {
						if(ps.RecordConditions != null) {
							foreach (var fieldName in ps.RecordConditions.SelectMany(rc =>  rc.FieldConditions.Select(fc => fc.Name)))
							{
								yield return fieldName;
							}
						}

						if(ps.SplitFields != null) {
							foreach (var f in ps.SplitFields) { 
								yield return f;
							}
						}
					}
				}
			}
		}
	}

	public class Partition
	{
		public Partition() {
			Id = System.Guid.NewGuid().ToString();
		}

		[XmlElement("RecordCondition")]
		public RecordCondition[] RecordConditions { get; set; }

		[XmlElement("SplitField")]
		public string[] SplitFields { get; set; }

		[XmlAttribute("Name")]
		public string Name { get; set; }
		[XmlAttribute("Id")]
		public string Id { get; set; }
	}

	public class RecordCondition
	{
		public RecordCondition()
		{
			// A RecordCondition never holds null FieldConditions, so the SelectMany in
			// GetRequiredFields cannot fail on it.
			FieldConditions = FieldCondition.NoConditions;
		}

		private FieldCondition[] fieldConditions;

		[XmlElement("FieldCondition")]
		public FieldCondition[] FieldConditions
		{
			get { return fieldConditions; }
			// Null is replaced rather than stored, which also covers XML with no FieldCondition
			// elements.
			set { fieldConditions = value ?? FieldCondition.NoConditions; }
		}
	}

	public class FieldCondition
	{
		/// <summary>
		/// A zero-length array can be shared by every instance without risk, because it has no
		/// elements to change.
		/// </summary>
		public static readonly FieldCondition[] NoConditions = new FieldCondition[] { };

		[XmlAttribute] public string Name { get; set; }

		[XmlElement("Value")] public string[] Values { get; set; }
	}
}
