/*
 * Shows the arena scoreboard for two teams, with up to eight rows each. Awake copies the per-team
 * label arrays set in the inspector into [team, row] grids. UpdatePanel is called from outside
 * this class and shows the panel while a BeginRequest/EndRequest request is held or once an arena
 * game is complete. It enters or leaves the local player's menu only when the panel switches
 * between hidden and shown. Each refresh groups tagged Player objects by arena team index, sorts
 * each team, fills their rows, hides unused rows and then writes the team scores and goal text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArenaScorePanel : MonoBehaviour
{
	public UILabel[] blackPlayers;

	public UILabel[] blackTeams;

	public UILabel[] blackKills;

	public UILabel[] blackAssists;

	public UILabel[] blackDeaths;

	public UILabel blackScore;

	public UILabel[] whitePlayers;

	public UILabel[] whiteTeams;

	public UILabel[] whiteKills;

	public UILabel[] whiteAssists;

	public UILabel[] whiteDeaths;

	public UILabel whiteScore;

	public UILabel goal;

	/// <summary>
	/// Indexed [team, row]: team 0 is the Black Hats, team 1 the White Hats, and rows run 0 to 7.
	/// </summary>
	private UILabel[,] names;

	private UILabel[,] teams;

	private UILabel[,] kills;

	private UILabel[,] assists;

	private UILabel[,] deaths;

	/// <summary>
	/// Set by BeginRequest and cleared by EndRequest; it is one of the two reasons UpdatePanel
	/// shows the panel.
	/// </summary>
	private bool requested;

	private void Awake()
	{
		this.names = new UILabel[2, 8];
		this.teams = new UILabel[2, 8];
		this.kills = new UILabel[2, 8];
		this.assists = new UILabel[2, 8];
		this.deaths = new UILabel[2, 8];
		// Each of the ten inspector arrays needs at least eight labels, or this loop throws
		// IndexOutOfRangeException.
		for (int i = 0; i < 8; i++)
		{
			this.names[0, i] = this.blackPlayers[i];
			this.names[1, i] = this.whitePlayers[i];
			this.teams[0, i] = this.blackTeams[i];
			this.teams[1, i] = this.whiteTeams[i];
			this.kills[0, i] = this.blackKills[i];
			this.kills[1, i] = this.whiteKills[i];
			this.assists[0, i] = this.blackAssists[i];
			this.assists[1, i] = this.whiteAssists[i];
			this.deaths[0, i] = this.blackDeaths[i];
			this.deaths[1, i] = this.whiteDeaths[i];
		}
	}

	public void UpdatePanel()
	{
		bool show = this.requested;
		if (GameState.isArena && ArenaState.instance.IsGameComplete())
		{
			show = true;
		}
		if (show)
		{
			// EnterMenu runs only on the hidden-to-shown switch, so repeated refreshes while open
			// don't call it again.
			if (!gameObject.activeSelf)
			{
				LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().EnterMenu();
				gameObject.SetActive(true);
			}
			List<Player>[] teamPlayers = new List<Player>[2];
			teamPlayers[0] = new List<Player>();
			teamPlayers[1] = new List<Player>();
			GameObject[] playerObjects = GameObject.FindGameObjectsWithTag("Player");
			for (int i = 0; i < playerObjects.Length; i++)
			{
				Player player = playerObjects[i].GetComponent<Player>();
				if (player != null)
				{
					// Players with any other team index are left off the scoreboard.
					if (player.arenaTeamIndex == 0 || player.arenaTeamIndex == 1)
					{
						teamPlayers[player.arenaTeamIndex].Add(player);
					}
				}
			}
			foreach (List<Player> players in teamPlayers)
			{
				// Ranks players by more kills, then more assists, then fewer deaths, then name.
				// For example, 5/1/2 (kills/assists/deaths) ranks above 5/0/0, and 5/1/2 ranks
				// above 5/1/3.
				players.Sort(delegate(Player a, Player b)
				{
					if (a.arenaKills < b.arenaKills)
					{
						return 1;
					}
					if (a.arenaKills > b.arenaKills)
					{
						return -1;
					}
					if (a.arenaAssists < b.arenaAssists)
					{
						return 1;
					}
					if (a.arenaAssists > b.arenaAssists)
					{
						return -1;
					}
					if (a.arenaDeaths < b.arenaDeaths)
					{
						return -1;
					}
					if (a.arenaDeaths > b.arenaDeaths)
					{
						return 1;
					}
					return a.name.CompareTo(b.name);
				});
			}
			for (int j = 0; j < 2; j++)
			{
				for (int k = 0; k < 8; k++)
				{
					// If a team has more than eight players, only the first eight after sorting
					// are shown, and rows past the team's count are hidden.
					if (k < teamPlayers[j].Count)
					{
						this.names[j, k].gameObject.SetActive(true);
						this.teams[j, k].gameObject.SetActive(true);
						this.kills[j, k].gameObject.SetActive(true);
						this.assists[j, k].gameObject.SetActive(true);
						this.deaths[j, k].gameObject.SetActive(true);
						// The local player's row uses the local name and team, with the name
						// tinted blue, instead of the replicated values.
						if (teamPlayers[j][k] == LocalPlayerEvents.localPlayer)
						{
							this.names[j, k].text = "[8080ff]" + GameState.localPlayerInfo.name;
							this.teams[j, k].text = GameState.localPlayerInfo.teamName;
						}
						else
						{
							this.names[j, k].text = teamPlayers[j][k].GetComponent<ReplicatedObject>().replicationName;
							this.teams[j, k].text = teamPlayers[j][k].team;
						}
						this.kills[j, k].text = teamPlayers[j][k].arenaKills.ToString();
						this.assists[j, k].text = teamPlayers[j][k].arenaAssists.ToString();
						this.deaths[j, k].text = teamPlayers[j][k].arenaDeaths.ToString();
					}
					else
					{
						this.names[j, k].gameObject.SetActive(false);
						this.teams[j, k].gameObject.SetActive(false);
						this.kills[j, k].gameObject.SetActive(false);
						this.assists[j, k].gameObject.SetActive(false);
						this.deaths[j, k].gameObject.SetActive(false);
					}
				}
			}
			// If the local player is on this team, the whole label is tinted blue; otherwise only
			// the score is tinted.
			if (LocalPlayerEvents.localPlayer.arenaTeamIndex == 0)
			{
				this.blackScore.text = "[8080ff]Black Hats - " + ArenaState.instance.GetTeamScore(0).ToString();
			}
			else
			{
				this.blackScore.text = "Black Hats - [8080ff]" + ArenaState.instance.GetTeamScore(0).ToString();
			}
			if (LocalPlayerEvents.localPlayer.arenaTeamIndex == 1)
			{
				this.whiteScore.text = "[8080ff]" + ArenaState.instance.GetTeamScore(1).ToString() + " - White Hats";
			}
			else
			{
				this.whiteScore.text = "[8080ff]" + ArenaState.instance.GetTeamScore(1).ToString() + "[ffffff] - White Hats";
			}
			this.goal.text = "Team Deathmatch - [8080ff]" + ArenaState.instance.goalScore.ToString() + "[ffffff] points to win";
		}
		else if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
			LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().ExitMenu();
		}
	}

	public void BeginRequest()
	{
		this.requested = true;
	}

	public void EndRequest()
	{
		this.requested = false;
	}
}
