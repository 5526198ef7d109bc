/// <summary>
/// One step of a quest.
/// </summary>
public class Objective
{
	public string name;
	public string displayName;
}
