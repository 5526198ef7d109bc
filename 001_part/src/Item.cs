/// <summary>
/// One item's definition.
/// </summary>
public class Item
{
	public enum ItemType { Normal, Weapon, Gold, Quest }

	public string name;
	public ItemType itemType;
	public bool bound;
	/// <summary>
	/// True by default; InventoryScreen skips items set to false.
	/// </summary>
	public bool showInInventoryScreen = true;
	public string itemDescription;
	public string coloredItemDescription;
	public string iconName;
	/// <summary>
	/// Shown in gold by ItemInfoPanel.
	/// </summary>
	public int sellValue;
}
