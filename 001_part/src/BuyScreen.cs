/*
 * Fills a grid with one row per NPC good that has an item definition, showing its icon, name and
 * price, then enters menu mode and shows the screen. A click on a row's name or price calls
 * OnSelectItem, which moves the highlight and keeps the item's key. OnBuy then asks the game
 * server for one of that item from the stored NPC. HideBuyScreen destroys the rows and clears the
 * selection and the NPC, and ShowBuyScreen does nothing while the screen is active.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists an NPC's goods with their prices. A click selects an item, and OnBuy buys one of it from
/// that NPC through the game server.
/// </summary>
public class BuyScreen : MonoBehaviour
{
	public UILabel goldLabel;
	public Transform itemGrid;
	public GameObject itemPrefab;

	private GameObject selectedItem;
	private string selectedItemName;
	private NPC npc;
	private List<GameObject> buyItems = new List<GameObject>();

	public void ShowBuyScreen(NPC shopOwner, Dictionary<string, int> items)
	{
		// Rows are added without clearing old ones, so a second call while shown returns early;
		// HideBuyScreen must run before the screen is filled again.
		if (gameObject.activeSelf)
		{
			return;
		}
		npc = shopOwner;

		foreach (KeyValuePair<string, int> entry in items)
		{
			Item itemData = GameState.GetInventoryItemCollection().GetItemByName(entry.Key);
			// Goods with no item definition get no row, so they can be neither selected nor
			// bought.
			if (itemData == null)
			{
				continue;
			}

			GameObject newItem = (GameObject)Instantiate(itemPrefab);
			newItem.transform.parent = itemGrid;
			newItem.transform.localPosition = new Vector3(0f, 0f, 0f);
			newItem.transform.localRotation = Quaternion.identity;
			newItem.transform.localScale = new Vector3(1f, 1f, 1f);
			newItem.name = itemData.itemDescription;
			newItem.transform.Find("Icon").GetComponent<UISprite>().spriteName = itemData.iconName;
			newItem.transform.Find("Name").GetComponent<UILabel>().text = itemData.coloredItemDescription;
			newItem.transform.Find("Details").GetComponent<UILabel>().text = entry.Value.ToString() + " gold";

			// Clicking the name or the price selects the row.
			foreach (string part in new string[] { "Name", "Details" })
			{
				SelectBuyItem selectScript = newItem.transform.Find(part).gameObject.AddComponent<SelectBuyItem>();
				selectScript.buyScreen = this;
				selectScript.item = newItem;
				// The dictionary key, not the display name, is what BuyItem later receives.
				selectScript.itemName = entry.Key;
			}
			buyItems.Add(newItem);
		}
		itemGrid.GetComponent<UIGrid>().repositionNow = true;
		goldLabel.text = GameState.localPlayerInventory.GetCountForItem("Gold").ToString() + " Gold";

		LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().EnterMenu();
		gameObject.SetActive(true);
	}

	public void OnBuy()
	{
		if (selectedItem == null)
		{
			return;
		}
		// Always one unit per click; Update shows the changed gold once the inventory is updated.
		GameState.gameServer.BuyItem(npc, selectedItemName, 1);
	}

	// The game server answers a purchase later, so the gold is shown afresh each frame.
	void Update()
	{
		goldLabel.text = GameState.localPlayerInventory.GetCountForItem("Gold").ToString() + " Gold";
	}

	public void HideBuyScreen()
	{
		foreach (GameObject child in buyItems)
		{
			Destroy(child);
		}
		buyItems.Clear();
		selectedItem = null;
		selectedItemName = null;
		npc = null;
		gameObject.SetActive(false);
		LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().ExitMenu();
	}

	public void OnSelectItem(GameObject itemObj, string itemName)
	{
		if (selectedItem != null)
		{
			// Only one row is highlighted at a time: the old row's Selection child is hidden
			// first.
			selectedItem.transform.Find("Selection").gameObject.SetActive(false);
			selectedItem = null;
		}

		if (itemObj == null)
		{
			return;
		}

		selectedItem = itemObj;
		selectedItemName = itemName;
		selectedItem.transform.Find("Selection").gameObject.SetActive(true);
	}
}
