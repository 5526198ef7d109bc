/*
 * Builds and runs the quest log panel. PopulateQuestList rebuilds one entry per quest in the
 * player's quest state, keyed by quest name, and gives both labels click handlers that call back
 * into OnSelectItem; the current quest starts selected. ShowQuestScreen fills the list and enters
 * menu mode. HideQuestScreen asks the game server to activate the selected quest if it differs
 * from the current one, then destroys the entries and leaves menu mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestScreen : MonoBehaviour
{
	public GameObject questListObject;
	public Transform questGrid;
	public GameObject questItemPrefab;
	
	/// <summary>
	/// selectedItem is the entry whose Selection child is lit and is null when nothing is
	/// highlighted; selectedItemName holds the internal quest name behind it.
	/// </summary>
	private GameObject selectedItem;
	private string selectedItemName;
	/// <summary>
	/// Entries keyed by internal quest name; Dictionary.Add throws if GetQuestList returns the same
	/// name twice.
	/// </summary>
	private Dictionary<string, GameObject> questItems = new Dictionary<string, GameObject>();
	
	public void PopulateQuestList()
	{
		// Entries are deactivated before Destroy because Unity destroys them only at the end of
		// the frame, and deactivating hides them at once.
		foreach (GameObject child in questItems.Values)
		{
			child.SetActive(false);
			Destroy(child);
		}
		questItems.Clear();
		selectedItem = null;
        selectedItemName = null;

        QuestState questState = LocalPlayerEvents.instance.GetComponent<Player>().questState;
		
		foreach (string questName in questState.GetQuestList())
		{
			// Get quest data from state
			Quest quest = GameState.GetQuestManager().GetQuestByName(questName);
			if (quest == null)
			{
				// Quest doesn't exist
				continue;
			}
			
			// Get objective data from quest
			Objective objective = quest.GetObjectiveByName(questState.GetQuestState(questName));
			if (objective == null)
			{
				// Objective doesn't exist. This is not a problem per-se, some quests don't have objectives
				continue;
			}
			
			// Add the quest to the screen
			GameObject newItem = (GameObject)Instantiate(questItemPrefab);

			// Parenting under the grid and resetting the local transform puts each entry at the
			// grid origin with unit scale, and the UIGrid reposition below spreads them out.
			newItem.transform.parent = questGrid;
			newItem.transform.localPosition = new Vector3(0f, 0f, 0f);
			newItem.transform.localRotation = Quaternion.identity;
			newItem.transform.localScale = new Vector3(1f, 1f, 1f);
			newItem.name = quest.displayName;
			
			GameObject questNameLabel = newItem.transform.Find("Name").gameObject;
			GameObject objectiveLabel = newItem.transform.Find("Details").gameObject;

			questNameLabel.GetComponent<UILabel>().text = quest.displayName;
			objectiveLabel.GetComponent<UILabel>().text = objective.displayName;
			
			// Both labels get a SelectQuestItem so a click on either one selects the entry;
			// itemName carries the internal quest name, not the display name.
			var selectScript = questNameLabel.AddComponent<SelectQuestItem>();
			selectScript.questScreen = this;
			selectScript.item = newItem;
			selectScript.itemName = questName;
			
			selectScript = objectiveLabel.AddComponent<SelectQuestItem>();
			selectScript.questScreen = this;
			selectScript.item = newItem;
			selectScript.itemName = questName;
			
			questItems.Add(questName, newItem);
			
			// The current quest starts selected, so closing the screen without clicking sends no
			// activation.
			if (questName == questState.currentQuest)
			{
				selectedItem = newItem;
				selectedItemName = questName;
				
				GameObject selectionBackground = selectedItem.transform.Find("Selection").gameObject;
				selectionBackground.SetActive(true);
			}
			
		}

		// Update Grid
		questGrid.GetComponent<UIGrid>().repositionNow = true;
	}
	
	public void ShowQuestScreen()
	{
		// Abort if we're on the quest screen (just in case)
		if (gameObject.activeSelf)
		{
			return;
		}
		
		// Fill in the missions
		PopulateQuestList();

        // Lock the player in and show the panel
        LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().EnterMenu();
		gameObject.SetActive(true);
		questListObject.SetActive(true);
	}
	
	public void HideQuestScreen()
	{
		// ActivateQuest is sent only when an entry is highlighted and its name differs from the
		// player's current quest.
		if (selectedItem != null)
		{
			if (selectedItemName != LocalPlayerEvents.localPlayer.GetComponent<Player>().questState.currentQuest)
			{	// Selected quest changed
				GameState.gameServer.ActivateQuest(selectedItemName);
			}
		}
		
		foreach (GameObject child in questItems.Values)
		{
			Destroy(child);
		}
		questItems.Clear();
		selectedItem = null;
        selectedItemName = null;
		
		gameObject.SetActive(false);
		questListObject.SetActive(false);

        LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().ExitMenu();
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
