/*
 * Validates the registration form, sends it to the master server and then swaps the form (this
 * button's parent) for a result panel. An empty first password counts as invalid, and mismatched
 * passwords get their own panel; neither case contacts the server. On success, the team name is
 * stored and the returned team hash is shown.
 */
using UnityEngine;

public class RegisterButton : MonoBehaviour
{
	public GameObject registerWaitPanel;
	public GameObject passwordsDoNotMatchPanel;
	public GameObject invalidPanel;
	public GameObject serverErrorPanel;
	public GameObject successPanel;
	public UIInput username;
    public UIInput team;
	public UIInput password1;
	public UIInput password2;
    public UILabel successHashLabel;

	void OnClick()
	{
		if (password1.text.Length == 0)
		{
			invalidPanel.SetActive(true);

			transform.parent.gameObject.SetActive(false);

			return;
		}

		if (password1.text != password2.text)
		{
			passwordsDoNotMatchPanel.SetActive(true);
			
			transform.parent.gameObject.SetActive(false);
			
			return;
		}

		GameState.masterServer.Register(username.text, team.text, password1.text, delegate(bool ok, int id, string teamHash){
			if (ok)
			{
                GameState.localPlayerInfo.teamName = team.text;

                this.successHashLabel.text = teamHash + "\n(Click to copy)";

				successPanel.SetActive(true);
				
				transform.parent.gameObject.SetActive(false);
			}
			else
			{
				// After a failed Register, a connection that is still open is treated as a
				// rejected name and a lost connection as a server error.
				if (GameState.IsMasterServerConnected())
				{	// Failed because the user is invalid (in use) most likely
					invalidPanel.SetActive(true);
					
					transform.parent.gameObject.SetActive(false);
				}
				else
				{	// Connection error
					serverErrorPanel.SetActive(true);
					
					transform.parent.gameObject.SetActive(false);
				}
			}
		});
	}
}
