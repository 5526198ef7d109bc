/*
 * Runs the shop sell panel for one NPC. ShowSellScreen stores the NPC, builds one entry per
 * sellable inventory item and enters menu mode. The sell buttons and number keys then send the
 * selected item and a count to the NPC. While an NPC is set, Update rewrites each entry's price
 * and owned count every frame and rebuilds the list once any shown item reaches zero;
 * HideInventory destroys the entries, clears the NPC and leaves menu mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class SellScreen : MonoBehaviour
{
	public LocalPlayer player;
	public UILabel goldLabel;
	public GameObject inventoryListObject;
	public Transform inventoryGrid;
	public GameObject inventoryItemPrefab;
	public ItemInfoPanel itemInfoPanel;
	
	/// <summary>
	/// selectedItem is the highlighted entry, and selectedItemName is the inventory name sent to
	/// the NPC; a list rebuild clears both.
	/// </summary>
	private GameObject selectedItem;
	private string selectedItemName;
	/// <summary>
	/// A non-null npc marks the screen as open and drives the per-frame refresh in Update.
	/// </summary>
	private NPC npc;
	/// <summary>
	/// Entries keyed by inventory item name; Dictionary.Add throws if GetItemList repeats a name.
	/// </summary>
	private Dictionary<string, GameObject> inventoryItems = new Dictionary<string, GameObject>();
	
	public void PopulateSellItems()
	{
		// Entries are deactivated before Destroy because Unity destroys them only at the end of
		// the frame.
		foreach (GameObject child in inventoryItems.Values)
		{
			child.SetActive(false);
			Destroy(child);
		}
		inventoryItems.Clear();
		selectedItem = null;
        selectedItemName = null;
		
		Inventory inventory = LocalPlayerEvents.instance.GetComponent<Player>().inventory;
		
		foreach(string itemName in inventory.GetItemList())
		{
			// Get item data from name
			Item itemData = inventory.GetObjectForItemName(itemName);
			// Names with no item data are skipped.
			if (itemData == null)
			{
				continue;
			}
			
			// Only add items that we can sell
			if (itemData.bound || !itemData.showInInventoryScreen)
			{
				continue;
			}
			
			// If the item is gold, don't consider it for selling
			if (itemData.itemType == Item.ItemType.Gold)
			{
				continue;
			}
			if (itemData.itemType == Item.ItemType.Quest)
			{	// Old behavior sometimes places the quest item in their inventory
				continue;
			}
			
			// Add the item to the shop screen
			GameObject newItem = (GameObject)Instantiate(inventoryItemPrefab);

			// Parenting under the grid and resetting the local transform puts the entry at the
			// grid origin, and the UIGrid reposition below lays the entries out.
			newItem.transform.parent = inventoryGrid;
			newItem.transform.localPosition = new Vector3(0f, 0f, 0f);
			newItem.transform.localRotation = Quaternion.identity;
			newItem.transform.localScale = new Vector3(1f, 1f, 1f);
			newItem.name = itemData.itemDescription;
			
			GameObject icon = newItem.transform.Find("Icon").gameObject;
			GameObject itemLabel = newItem.transform.Find("Name").gameObject;
			GameObject priceLabel = newItem.transform.Find("Details").gameObject;

			icon.GetComponent<UISprite>().spriteName = itemData.iconName;
			itemLabel.GetComponent<UILabel>().text = itemData.coloredItemDescription;

			// For example, sellValue 25 with 3 owned reads "25 gold, 3 owned"; the owned part is
			// left off when the count is zero.
			string priceLabelString = itemData.sellValue.ToString() + " gold";
			int count = inventory.GetCountForItem(itemName);
			if (count > 0)
			{
				priceLabelString += ", " + count.ToString() + " owned";
			}

			priceLabel.GetComponent<UILabel>().text = priceLabelString;
			
			icon.GetComponent<ItemHover>().itemName = itemName;
			icon.GetComponent<ItemHover>().itemInfoPanel = itemInfoPanel;
			// Dragging is switched off on shop icons. The three SelectSellItem components below
			// make the icon, the name and the price each select the entry.
			icon.GetComponent<DraggableItem>().enabled = false;

			var selectScript = icon.AddComponent<SelectSellItem>();
			selectScript.sellScreen = this;
			selectScript.item = newItem;
			selectScript.itemName = itemName;
			
			selectScript = itemLabel.AddComponent<SelectSellItem>();
			selectScript.sellScreen = this;
			selectScript.item = newItem;
			selectScript.itemName = itemName;
			
			selectScript = priceLabel.AddComponent<SelectSellItem>();
			selectScript.sellScreen = this;
			selectScript.item = newItem;
			selectScript.itemName = itemName;
			
			inventoryItems.Add(itemName, newItem);
		}
		
		// Update Grid
		inventoryGrid.GetComponent<UIGrid>().repositionNow = true;
		
		// Gold is shown from the inventory item named "Gold", which is kept out of the list
		// itself.
		goldLabel.text = inventory.GetCountForItem("Gold").ToString() + " Gold";
	}
	
	public void ShowSellScreen(NPC shopOwner)
	{
		// Abort if we're on the sell screen (just in case)
		if (gameObject.activeSelf)
		{
			return;
		}
		
		// The NPC is stored before the list is built, so Update starts refreshing on the next
		// frame.
		npc = shopOwner;
		
		// Fill in the items
		PopulateSellItems();
		
		// Lock the player in and show the panel
		player.EnterMenu();

		gameObject.SetActive(true);
		inventoryListObject.SetActive(true);
	}

	void OnSell(int count)
	{
		// Does nothing without a highlighted entry. Otherwise it passes the selected name and the
		// requested count to the NPC; for example, Alpha0 passes 10.
		if (selectedItem == null)
		{
			return;
		}

		// Tell our shop we want to sell to it
		this.npc.OnSellItem(this.selectedItemName, count);
	}
	
	/// <summary>
	/// OnSell1 and OnSell10 are the button entry points for selling one or ten.
	/// </summary>
	public void OnSell1()
	{
		OnSell(1);
	}
	public void OnSell10()
	{
		OnSell(10);
	}
	
	public void HideInventory()
	{
		// The entries are destroyed without the SetActive step because the whole panel is
		// deactivated below.
		foreach (GameObject child in inventoryItems.Values)
		{
			Destroy(child);
		}
		inventoryItems.Clear();
		selectedItem = null;
        selectedItemName = null;
		
		// Clearing npc stops the per-frame refresh in Update.
		npc = null;
		gameObject.SetActive(false);
		inventoryListObject.SetActive(false);
		itemInfoPanel.gameObject.SetActive(false);
		player.ExitMenu();
	}

	void Update()
	{
		// Only the first matching key acts in a frame. S and 1 sell one, 2 to 9 sell that many,
		// and 0 sells ten.
		if (Input.GetKeyDown(KeyCode.S) && gameObject.activeSelf)
		{
			OnSell(1);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha1) && gameObject.activeSelf)
		{
			OnSell(1);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha2) && gameObject.activeSelf)
		{
			OnSell(2);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha3) && gameObject.activeSelf)
		{
			OnSell(3);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha4) && gameObject.activeSelf)
		{
			OnSell(4);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha5) && gameObject.activeSelf)
		{
			OnSell(5);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha6) && gameObject.activeSelf)
		{
			OnSell(6);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha7) && gameObject.activeSelf)
		{
			OnSell(7);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha8) && gameObject.activeSelf)
		{
			OnSell(8);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha9) && gameObject.activeSelf)
		{
			OnSell(9);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha0) && gameObject.activeSelf)
		{
			OnSell(10);
		}
		
		if (npc != null)
		{
			// refresh records whether any shown item has reached a count of zero.
			bool refresh = false;
			
			foreach (string itemName in this.inventoryItems.Keys)
			{
				Item itemData = GameState.localPlayerInventory.GetObjectForItemName(itemName);
				GameObject item = this.inventoryItems[itemName];
				
				GameObject priceLabel = item.transform.Find("Details").gameObject;
				
				// Refresh the price and owned count for the item
                string priceLabelString = itemData.sellValue.ToString() + " gold";
                int count = GameState.localPlayerInventory.GetCountForItem(itemName);
                if (count > 0)
                {
                    priceLabelString += ", " + count.ToString() + " owned";
                }
                
                priceLabel.GetComponent<UILabel>().text = priceLabelString;

                // Compare the items we're showing to our inventory
                if (GameState.localPlayerInventory.GetCountForItem(itemName) == 0)
                {
                    // The list of items we can sell needs to be refreshed
                    refresh = true;
                }
			}
			
			// The gold label is rewritten each frame together with the prices.
			goldLabel.text = GameState.localPlayerInventory.GetCountForItem("Gold").ToString() + " Gold";

            // The list of items we can sell needs to be refreshed
            if (refresh)
            {
                // The rebuild happens after the loop because PopulateSellItems clears
                // inventoryItems, and changing it while the foreach enumerates its keys would
                // throw.
                PopulateSellItems();
            }
		}
	}

	/// <summary>
	/// Moves the highlight by turning off the previous entry's Selection child and lighting the new
	/// one. A null itemObj only clears the highlight and leaves selectedItemName as it was.
	/// </summary>
	public void OnSelectItem(GameObject itemObj, string itemName)
	{
		GameObject selectionBackground;
		
		if (selectedItem != null)
		{
			selectionBackground = selectedItem.transform.Find("Selection").gameObject;
			selectionBackground.SetActive(false);
			selectedItem = null;
		}

		if (itemObj == null)
		{
			return;
		}
		
		selectedItem = itemObj;
		selectedItemName = itemName;
		selectionBackground = selectedItem.transform.Find("Selection").gameObject;
		selectionBackground.SetActive(true);
	}
}
