using UnityEngine;

/// <summary>
/// Shows the scores while requested; menu mode is entered on showing and left on hiding.
/// </summary>
public class TopScoresPanel : MonoBehaviour
{
	public void BeginRequest()
	{
		if (!gameObject.activeSelf)
		{
			LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().EnterMenu();
			gameObject.SetActive(true);
		}
	}

	public void EndRequest()
	{
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
			LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().ExitMenu();
		}
	}
}
