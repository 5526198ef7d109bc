/*
 * Reactivates the player and hides the parent panel in two cases. A click requests a respawn, and
 * a completed arena game respawns the player locally, checked every frame.
 */
using UnityEngine;

public class RespawnButton : MonoBehaviour
{
	public GameObject player;

	void OnClick()
	{
		player.SetActive(true);
		LocalPlayerEvents.RequestRespawn();
		
		gameObject.transform.parent.gameObject.SetActive(false);
	}

	void Update()
	{
		if (GameState.isArena && ArenaState.instance.IsGameComplete())
		{
			player.SetActive(true);
			LocalPlayerEvents.instance.OnRespawn();
			
			gameObject.transform.parent.gameObject.SetActive(false);
		}
	}
}
