using UnityEngine;

/// <summary>
/// One text an NPC says. A remote text was sent by the game server and owns its object.
/// </summary>
public class NPCQuestText : MonoBehaviour
{
	public enum NPCQuestTextType { Text, SyncState, StartQuest, WebFlag, ConsumeItem, BuySellNext }

	public NPCQuestTextType textType;
	public string text;
	public string targetName;
	public string link;
	public int points;
	public bool remote;

	public bool IsRemote()
	{
		return remote;
	}
}
