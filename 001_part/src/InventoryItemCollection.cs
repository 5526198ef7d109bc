using System.Collections.Generic;

/// <summary>
/// The item definitions, filled by the scene.
/// </summary>
public class InventoryItemCollection
{
	public List<Item> items = new List<Item>();

	public Item GetItemByName(string name)
	{
		return items.Find(delegate(Item item) { return item.name == name; });
	}
}
