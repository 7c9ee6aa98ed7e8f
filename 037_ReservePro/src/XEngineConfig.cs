/*
 * Configuration section exposing a hiddenTables collection whose child elements named add, remove
 * and clear are read into HiddenTable entries.
 */
using System.Configuration;
using System.Reflection;
using System.Xml;
using Prirebex.Model;

[DefaultMember("Item")]
internal class XEngineConfig : ConfigurationSection
{
	/// <summary>
	/// Returns null whatever its arguments.
	/// </summary>
	public virtual object Create(object parent, object configContext, XmlNode section)
	{
		return null;
	}

	[ConfigurationCollection(typeof(HiddenTablesCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "remove")]
	[ConfigurationProperty("hiddenTables", IsDefaultCollection = false)]
	public HiddenTablesCollection HiddenTables
	{
		get
		{
			return (HiddenTablesCollection)base["hiddenTables"];
		}
	}
}
