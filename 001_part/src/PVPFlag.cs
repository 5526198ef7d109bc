/*
 * Shows the flag each frame exactly while the local player has PvP enabled.
 */
using UnityEngine;

public class PVPFlag : MonoBehaviour
{
	public GameObject flag;

	void Update()
	{
		if (LocalPlayerEvents.localPlayer.pvpEnabled)
		{
			flag.SetActive(true);
		}
		else
		{
			flag.SetActive(false);
		}
	}
}
