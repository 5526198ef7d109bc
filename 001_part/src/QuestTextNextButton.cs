/*
 * Advances the quest dialog on click, Return or Space, and aborts it on Escape. The keys are
 * checked every frame while this component runs.
 */
using UnityEngine;

public class QuestTextNextButton : MonoBehaviour
{
	public QuestTextDialog dialog;

	void OnClick()
	{
		dialog.End();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space))
		{
			OnClick();
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			dialog.Abort();
		}
	}
}
