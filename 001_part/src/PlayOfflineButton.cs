/*
 * Starts offline play. It resets the local player info to a default name, model and colors, loads
 * the starting level asynchronously, hides the parent menu and shows the loading panel.
 */
using UnityEngine;

public class PlayOfflineButton : MonoBehaviour
{
	public GameObject loadingPanel;

	void OnClick()
	{
		GameState.localPlayerInfo.name = "Player";
		GameState.localPlayerInfo.modelIndex = 0;
		GameState.localPlayerInfo.firstColor = 0;
		GameState.localPlayerInfo.secondColor = 0;
		GameState.localPlayerInfo.thirdColor = 0;

		Application.LoadLevelAsync("StartingCave");

		gameObject.transform.parent.gameObject.SetActive(false);
		loadingPanel.SetActive(true);
	}
}
