/*
 * On click, closes the quest text dialog through Abort, so the NPC is not told the text was
 * completed.
 */
using UnityEngine;

public class QuestTextDeclineButton : MonoBehaviour
{
	public QuestTextDialog dialog;

	void OnClick()
	{
		dialog.Abort();
	}
}
