/*
 * Looks an item up by name in the shared collection and shows its colored description and its sell
 * value in gold; an unknown name leaves the panel unchanged.
 */
using UnityEngine;

/// <summary>
/// Shows one item's name and value.
/// </summary>
public class ItemInfoPanel : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel detailsLabel;

	public void ShowItem(string itemName)
	{
		Item item = GameState.GetInventoryItemCollection().GetItemByName(itemName);
		if (item == null)
		{
			return;
		}
		nameLabel.text = item.coloredItemDescription;
		detailsLabel.text = item.sellValue.ToString() + " gold";
		gameObject.SetActive(true);
	}
}
