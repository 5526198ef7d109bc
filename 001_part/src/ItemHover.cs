using UnityEngine;

public class ItemHover : MonoBehaviour
{
	public string itemName;
	public ItemInfoPanel itemInfoPanel;

	void OnHover(bool isOver)
	{
		// Hovering shows the item's info panel; leaving hides it.
		if (itemInfoPanel == null)
		{
			return;
		}
		if (isOver)
		{
			itemInfoPanel.ShowItem(itemName);
		}
		else
		{
			itemInfoPanel.gameObject.SetActive(false);
		}
	}
}
