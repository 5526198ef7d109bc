/*
 * Keeps a map icon visible only while the local player's current quest is requiredQuest and that
 * quest is in requiredState. Server instances skip the check entirely.
 */
using UnityEngine;

public class QuestMarker : MonoBehaviour
{
	public string requiredQuest;
	public string requiredState;
	public GameObject icon;

	private bool IsMarkerActive()
	{
		if (GameState.localQuestState.currentQuest != requiredQuest)
		{
			return false;
		}

		if (GameState.localQuestState.GetQuestState(requiredQuest) != requiredState)
		{
			return false;
		}

		return true;
	}

	void Update()
	{
		if (GameState.isServer)
		{
			return;
		}

		bool isActive = IsMarkerActive();

        // Visibility is changed only when it differs from the wanted state, so SetVisibility is
        // not called every frame.
        if (isActive && !icon.GetComponent<KGFMapIcon>().GetIsVisible())
		{
            icon.GetComponent<KGFMapIcon>().SetVisibility(true);
		}
        else if (!isActive && icon.GetComponent<KGFMapIcon>().GetIsVisible())
		{
            icon.GetComponent<KGFMapIcon>().SetVisibility(false);
		}
	}
}
