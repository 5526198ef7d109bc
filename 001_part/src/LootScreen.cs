/*
 * Builds one row for each loot entry, showing its name and count, then enters menu mode and shows
 * the screen. HideLoot destroys the rows and leaves menu mode.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists the items of a loot collection, one row each with its name and count.
/// </summary>
public class LootScreen : MonoBehaviour
{
	public Transform lootGrid;
	public GameObject lootItemPrefab;

	private List<GameObject> lootItems = new List<GameObject>();

	public void ShowLoot(LootCollection collection, GameObject owner)
	{
		// Returns while the screen is shown, so rows are not added twice; HideLoot must run first.
		if (gameObject.activeSelf)
		{
			return;
		}

		foreach (KeyValuePair<string, int> entry in collection.items)
		{
			Item itemData = GameState.GetInventoryItemCollection().GetItemByName(entry.Key);
			GameObject newItem = (GameObject)Instantiate(lootItemPrefab);
			newItem.transform.parent = lootGrid;
			newItem.transform.localPosition = new Vector3(0f, 0f, 0f);
			newItem.transform.localRotation = Quaternion.identity;
			newItem.transform.localScale = new Vector3(1f, 1f, 1f);
			// Rows are named by item key, not by description.
			newItem.name = entry.Key;
			// Unlike the buy screen, an item with no definition still gets a row, labelled with
			// its key.
			newItem.transform.Find("Name").GetComponent<UILabel>().text = (itemData != null) ? itemData.coloredItemDescription : entry.Key;
			newItem.transform.Find("Details").GetComponent<UILabel>().text = entry.Value.ToString();
			lootItems.Add(newItem);
		}
		lootGrid.GetComponent<UIGrid>().repositionNow = true;

		LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().EnterMenu();
		gameObject.SetActive(true);
	}

	public void HideLoot()
	{
		foreach (GameObject child in lootItems)
		{
			Destroy(child);
		}
		lootItems.Clear();
		gameObject.SetActive(false);
		LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().ExitMenu();
	}
}
