using UnityEngine;

/// <summary>
/// Saves the preferences the game reads: the master server's host and port, and music on or off.
/// </summary>
public class SettingsDialog : MonoBehaviour
{
	public UIInput hostInput;
	public UIInput portInput;
	public UIToggle musicToggle;

	public void Activate()
	{
		PlayerPrefs.SetString("MasterServerHost", hostInput.text);
		int port;
		if (int.TryParse(portInput.text, out port))
		{
			PlayerPrefs.SetInt("MasterServerPort", port);
		}
		PlayerPrefs.SetInt("Music", musicToggle.value ? 1 : 0);
		PlayerPrefs.Save();
	}
}
