/*
 * Shows the store and enters menu mode; OnComplete hides it and leaves menu mode.
 */
using UnityEngine;

public class GearStorePanel : MonoBehaviour
{
	public void ShowStore()
	{
		LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().EnterMenu();
		gameObject.SetActive(true);
	}

	public void OnComplete()
	{
		gameObject.SetActive(false);
		LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().ExitMenu();
	}
}
