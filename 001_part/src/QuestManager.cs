using System.Collections.Generic;

/// <summary>
/// The quest definitions, filled by the scene. The current objective is the current quest's
/// objective named by the quest's state.
/// </summary>
public class QuestManager
{
	public List<Quest> quests = new List<Quest>();

	public Quest GetQuestByName(string name)
	{
		return quests.Find(delegate(Quest quest) { return quest.name == name; });
	}

	public Quest GetCurrentQuest(Player player)
	{
		return GetQuestByName(player.questState.currentQuest);
	}

	public Objective GetCurrentObjective(Player player)
	{
		Quest quest = GetCurrentQuest(player);
		if (quest == null)
		{
			return null;
		}
		return quest.GetObjectiveByName(player.questState.GetQuestState(quest.name));
	}
}
