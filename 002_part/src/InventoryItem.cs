// One row of a character's inventory.
public class InventoryItem
{
	public string name;
	public int count;
	public int loadedAmmo;
}
