/*
 * Builds one row for each held item whose definition is meant for the inventory screen. Each
 * icon's ItemHover is wired to the shared info panel, and then the screen enters menu mode.
 * HideInventory destroys the rows, hides the info panel and leaves menu mode.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists the local player's items shown in the inventory, with their counts; hovering an icon
/// shows the item's info.
/// </summary>
public class InventoryScreen : MonoBehaviour
{
	public Transform inventoryGrid;
	public GameObject inventoryItemPrefab;
	public ItemInfoPanel itemInfoPanel;

	private List<GameObject> inventoryItems = new List<GameObject>();

	public void ShowInventory()
	{
		Inventory inventory = GameState.localPlayerInventory;
		// GetItemList skips names with a zero or negative count, so only items actually held get
		// rows.
		foreach (string itemName in inventory.GetItemList())
		{
			Item itemData = inventory.GetObjectForItemName(itemName);
			// Names with no definition, and items whose showInInventoryScreen is false, get no
			// row.
			if (itemData == null || !itemData.showInInventoryScreen)
			{
				continue;
			}

			GameObject newItem = (GameObject)Instantiate(inventoryItemPrefab);
			newItem.transform.parent = inventoryGrid;
			newItem.transform.localPosition = new Vector3(0f, 0f, 0f);
			newItem.transform.localRotation = Quaternion.identity;
			newItem.transform.localScale = new Vector3(1f, 1f, 1f);
			newItem.name = itemData.itemDescription;
			GameObject icon = newItem.transform.Find("Icon").gameObject;
			icon.GetComponent<UISprite>().spriteName = itemData.iconName;
			icon.GetComponent<ItemHover>().itemName = itemName;
			icon.GetComponent<ItemHover>().itemInfoPanel = itemInfoPanel;
			newItem.transform.Find("Name").GetComponent<UILabel>().text = itemData.coloredItemDescription;
			// The count is read once, when the screen opens; it is not refreshed while the screen
			// stays shown.
			newItem.transform.Find("Details").GetComponent<UILabel>().text = inventory.GetCountForItem(itemName).ToString();
			inventoryItems.Add(newItem);
		}
		inventoryGrid.GetComponent<UIGrid>().repositionNow = true;

		LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().EnterMenu();
		gameObject.SetActive(true);
	}

	public void HideInventory()
	{
		foreach (GameObject child in inventoryItems)
		{
			Destroy(child);
		}
		inventoryItems.Clear();
		gameObject.SetActive(false);
		// The info panel is hidden as well, since it may still show the last hovered item.
		itemInfoPanel.gameObject.SetActive(false);
		LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().ExitMenu();
	}
}
