// A character's progress in one quest.
public class Quest
{
	public string name;
	public string state;
	public string textState;
	public int killCount;
}
