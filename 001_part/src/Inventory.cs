using System.Collections.Generic;

/// <summary>
/// The items a player holds, by count, and the names of its equipped items. Item data comes from
/// the item collection.
/// </summary>
public class Inventory
{
	public Player owner;
	public string primaryWeaponName = string.Empty;
	public string secondaryWeaponName = string.Empty;
	public string swordGrenadeName = string.Empty;
	public string accessoryName = string.Empty;

	private Dictionary<string, int> counts = new Dictionary<string, int>();

	/// <summary>
	/// The names of the items held, in the order they were first added.
	/// </summary>
	public List<string> GetItemList()
	{
		List<string> names = new List<string>();
		foreach (KeyValuePair<string, int> entry in counts)
		{
			if (entry.Value > 0)
			{
				names.Add(entry.Key);
			}
		}
		return names;
	}

	public Item GetObjectForItemName(string name)
	{
		return GameState.GetInventoryItemCollection().GetItemByName(name);
	}

	public int GetCountForItem(string name)
	{
		int count;
		return counts.TryGetValue(name, out count) ? count : 0;
	}

	public void SetCountForItem(string name, int count)
	{
		counts[name] = count;
	}
}
