using System.Collections.Generic;

/// <summary>
/// The player's quests and the state each is in; currentQuest is the one followed.
/// </summary>
public class QuestState
{
	public Player owner;
	public string currentQuest;
	public int currentQuestKillCount;

	private List<string> quests = new List<string>();
	private Dictionary<string, string> states = new Dictionary<string, string>();

	public bool HasQuest(string name)
	{
		return states.ContainsKey(name);
	}

	public List<string> GetQuestList()
	{
		return new List<string>(quests);
	}

	/// <summary>
	/// Null for a quest the player does not have.
	/// </summary>
	public string GetQuestState(string name)
	{
		string state;
		return states.TryGetValue(name, out state) ? state : null;
	}

	public void SetQuestState(string name, string state)
	{
		if (!states.ContainsKey(name))
		{
			quests.Add(name);
		}
		states[name] = state;
	}
}
