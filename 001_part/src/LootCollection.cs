using System.Collections.Generic;

/// <summary>
/// The items in a lootable object, by name and count.
/// </summary>
public class LootCollection
{
	public Dictionary<string, int> items = new Dictionary<string, int>();
}
