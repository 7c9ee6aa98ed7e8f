/*
 * Holds HiddenTable entries keyed by their Id, in add/remove/clear map style, so configuration can
 * add, remove or clear entries; each new entry starts as an empty HiddenTable.
 */
using System.Configuration;
using System.Reflection;

[DefaultMember("Item")]
internal class HiddenTablesCollection : ConfigurationElementCollection
{
	public override ConfigurationElementCollectionType CollectionType
	{
		get
		{
			return ConfigurationElementCollectionType.AddRemoveClearMap;
		}
	}

	protected override ConfigurationElement CreateNewElement()
	{
		return new HiddenTable();
	}

	protected override object GetElementKey(ConfigurationElement element)
	{
		return ((HiddenTable)element).Id;
	}
}
