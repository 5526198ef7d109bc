using System.Collections.Generic;

/// <summary>
/// A quest definition; each objective is named by the quest state it belongs to.
/// </summary>
public class Quest
{
	public string name;
	public string displayName;
	public List<Objective> objectives = new List<Objective>();

	public Objective GetObjectiveByName(string name)
	{
		return objectives.Find(delegate(Objective objective) { return objective.name == name; });
	}
}
