/*
 * Forwards a click on a character list entry to the dialog, passing the entry and its name.
 */
using UnityEngine;

public class SelectCharacterListItem : MonoBehaviour
{
	public CharacterSelectDialog dialog;
	public GameObject item;
	public string itemName;

	void OnClick()
	{
		dialog.OnSelectItem(item, itemName);
	}
}
