/*
 * On click, asks the player event handler to start a reload.
 */
using UnityEngine;

public class ReloadButton : MonoBehaviour
{
	public vp_FPPlayerEventHandler player;

	void OnClick()
	{
		player.Reload.TryStart(true);
	}
}
