using UnityEngine;

/// <summary>
/// The arena's team scores; the game is complete once a team reaches goalScore.
/// </summary>
public class ArenaState : MonoBehaviour
{
	public static ArenaState instance;

	public int goalScore = 20;
	public int[] teamScores = new int[2];

	void Awake()
	{
		instance = this;
	}

	public int GetTeamScore(int team)
	{
		return teamScores[team];
	}

	public bool IsGameComplete()
	{
		return teamScores[0] >= goalScore || teamScores[1] >= goalScore;
	}
}
