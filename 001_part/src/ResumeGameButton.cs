/*
 * Leaves menu mode and hides the menu panel on click or on Escape.
 */
using UnityEngine;

public class ResumeGameButton : MonoBehaviour
{
    public GameObject localPlayer;
    public GameObject menuPanel;
    /// <summary>
    /// Escape is ignored for 0.1 seconds at start and again after each resume, so a single Escape
    /// press is not taken as a resume straight away.
    /// </summary>
    private float delayEscape = 0.1f;

	void OnClick()
	{
        localPlayer.GetComponent<LocalPlayer>().ExitMenu();
		menuPanel.SetActive(false);
        delayEscape = 0.1f;
	}

	void Update()
	{
		// Escape key is used to resume
        if (delayEscape > 0f)
        {
            delayEscape -= Time.deltaTime;
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClick();
        }
	}
}
