/*
 * Forwards a click on a sell-list part to the sell screen, passing the entry and its item name.
 */
using UnityEngine;

public class SelectSellItem : MonoBehaviour
{
	public SellScreen sellScreen;
	public GameObject item;
	public string itemName;

	void OnClick()
	{
		sellScreen.OnSelectItem(item, itemName);
	}
}
