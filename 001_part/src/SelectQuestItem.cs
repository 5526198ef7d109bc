/*
 * Forwards a click on a quest label to the quest screen, passing the entry and its quest name.
 */
using UnityEngine;

public class SelectQuestItem : MonoBehaviour
{
	public QuestScreen questScreen;
	public GameObject item;
	public string itemName;

	void OnClick()
	{
		questScreen.OnSelectItem(item, itemName);
	}
}
