/// <summary>
/// An objective to kill targetCount enemies, or, with no count, every enemyName on targetMapName.
/// </summary>
public class KillObjective : Objective
{
	public int targetCount;
	public string targetMapName;
	public string enemyName;
}
