/*
 * One hidden-table configuration entry, keyed by Id, with optional Type and Index values, all read
 * and written through the base ConfigurationElement property bag.
 */
using System;
using System.Configuration;
using System.Reflection;
using Prirebex.Model;

[DefaultMember("Item")]
internal class HiddenTable : ConfigurationElement
{
	public HiddenTable()
	{
		this.Index = 0;
		this.Type = default(DataObjectType);
		// The Id property descriptor is looked up only once and cached in a static field that all
		// instances share.
		if (HiddenTable._idProperty == null)
		{
			HiddenTable._idProperty = base.Properties["Id"];
		}
		// Sets the Id value to null; the true argument makes this write bypass any configuration
		// locks.
		base.SetPropertyValue(HiddenTable._idProperty, null, true);
	}

	[ConfigurationProperty("Id", IsRequired = false, IsKey = true)]
	public int Id
	{
		get
		{
			return (int)base["Id"];
		}
		set
		{
			base["Id"] = value;
		}
	}

	[ConfigurationProperty("Type", IsRequired = false)]
	public DataObjectType Type
	{
		get
		{
			return (DataObjectType)base["Type"];
		}
		set
		{
			base["Type"] = value;
		}
	}

	[ConfigurationProperty("Index", IsRequired = false)]
	public int Index
	{
		get
		{
			return (int)base["Index"];
		}
		set
		{
			base["Index"] = value;
		}
	}

	private static ConfigurationProperty _idProperty;
}
