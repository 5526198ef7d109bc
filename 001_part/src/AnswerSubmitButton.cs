/*
 * Blocks gameplay input while the button is enabled, ends the dialog on a click or Return, and
 * aborts it on Escape.
 */
using UnityEngine;

public class AnswerSubmitButton : MonoBehaviour
{
	public QuestTextDialog dialog;

	void OnEnable()
	{
		LocalPlayerEvents.localPlayer.GetComponent<vp_FPInput>().AllowGameplayInput = false;
	}

	void OnDisable()
	{
		LocalPlayerEvents.localPlayer.GetComponent<vp_FPInput>().AllowGameplayInput = true;
	}

	void OnClick()
	{
		dialog.End();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Return))
		{
			// Return submits the same way a click does.
			OnClick();
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			dialog.Abort();
		}
	}
}
