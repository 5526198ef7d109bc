/*
 * On click, puts the local player into menu mode and opens the in-game menu.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour
{
	public vp_FPInput inputObject;
	public GameObject inGameMenu;
	
	void OnClick()
	{
        inputObject.GetComponent<LocalPlayer>().EnterMenu();
		inGameMenu.SetActive(true);
	}
}
