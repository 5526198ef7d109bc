/*
 * Connects to the master server when Connect is called, using a host and port from PlayerPrefs or
 * the inspector defaults. After a successful connection it asks whether registration is allowed
 * and shows either the register button or the web button. It then replaces this panel with the
 * rules panel, or with the error dialog if the connection fails.
 */
using UnityEngine;

public class MasterServerConnectPanel : MonoBehaviour
{
	public GameObject rulesPanel;
    public GameObject registerButton;
    public GameObject webButton;
	public ErrorDialog errorPanel;
	public string hostname = "localhost";
	public int port = 13372;

	public void Connect()
	{
		// An existing connection is reused, so the panel goes straight to the rules panel without
		// reconnecting.
		if (GameState.masterServer != null)
		{
			rulesPanel.SetActive(true);
			
			gameObject.SetActive(false);
			
			return;
		}

        string host = PlayerPrefs.GetString("MasterServerHost", hostname);
        // The local port shadows the field, and this.port is only the fallback when PlayerPrefs
        // holds no value.
        int port = PlayerPrefs.GetInt("MasterServerPort", this.port);

		GameState.ConnectToMasterServer(host, port, delegate(bool ok, string errorMsg){
			GameState.isSpectator = false;
			
			if (ok)
			{
				GameState.masterServer.IsRegistrationAllowed(delegate(bool allowRegister){
					if (allowRegister)
					{
						registerButton.SetActive(true);
                        webButton.SetActive(false);
					}
					else
					{
						registerButton.SetActive(false);
                        webButton.SetActive(true);
					}
					
					rulesPanel.SetActive(true);
					
					gameObject.SetActive(false);
				});
			}
			else
			{
				errorPanel.ShowError(errorMsg);
				
				gameObject.SetActive(false);
			}
		});
	}
}
