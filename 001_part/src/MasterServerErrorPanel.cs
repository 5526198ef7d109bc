/*
 * Drops the master server connection, then shows this error panel.
 */
using UnityEngine;

public class MasterServerErrorPanel : MonoBehaviour
{
	public void Show()
	{
		GameState.DisconnectFromMasterServer();
		
		gameObject.SetActive(true);
	}
}
