/*
 * Checks a typed character name with the master server and shows Invalid, Taken, Valid or Unknown
 * in a colored label. Only one request runs at a time.
 */
using UnityEngine;

public class CharacterNameInput : MonoBehaviour {
	public UILabel statusText;

	bool changed = false;
	/// <summary>
	/// Starts true so that the first edit can send a request; it is set back to true in the
	/// callback.
	/// </summary>
	bool done = true;

	void Update () {
		if(changed && done) {
			// Clearing the flag before sending means edits made while a request is pending cause
			// one more check after it returns.
			changed = false;
			done = false;
			string name = GetComponent<UIInput>().text;
			GameState.masterServer.GetCharacterNameStatus(name, delegate (MasterServerConnection.NameStatusResult result) {
				switch(result) {
				case MasterServerConnection.NameStatusResult.Invalid:
					statusText.text = "Invalid";
					statusText.color = new Color(1,0.5f,0.5f);
					break;
				case MasterServerConnection.NameStatusResult.Taken:
					statusText.text = "Taken";
					statusText.color = new Color(1,0.5f,0.5f);
					break;
				case MasterServerConnection.NameStatusResult.Valid:
					statusText.text = "Valid";
					statusText.color = new Color(0.5f,1,0.5f);
					break;
				default:
					statusText.text = "Unknown";
					statusText.color = new Color(1,0.5f,0.5f);
					break;
				}
				done = true;
			});
		}
	}

	void OnInputChanged() {
		changed = true;
	}
}
