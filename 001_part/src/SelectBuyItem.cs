/*
 * Forwards a click on a shop entry to the buy screen, passing the entry and its item name.
 */
using UnityEngine;

public class SelectBuyItem : MonoBehaviour
{
	public BuyScreen buyScreen;
	public GameObject item;
	public string itemName;

	void OnClick()
	{
		buyScreen.OnSelectItem(item, itemName);
	}
}
