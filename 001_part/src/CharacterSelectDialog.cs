using UnityEngine;

public class CharacterSelectDialog : MonoBehaviour
{
	private GameObject selectedItem;

	/// <summary>
	/// Highlights the clicked row; a null itemObj only clears the highlight.
	/// </summary>
	public void OnSelectItem(GameObject itemObj, string itemName)
	{
		if (selectedItem != null)
		{
			selectedItem.transform.Find("Selection").gameObject.SetActive(false);
			selectedItem = null;
		}

		if (itemObj == null)
		{
			return;
		}

		selectedItem = itemObj;
		selectedItem.transform.Find("Selection").gameObject.SetActive(true);
	}
}
