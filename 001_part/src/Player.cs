using UnityEngine;

/// <summary>
/// A player's replicated state: inventory, quests, health, ammunition, position and arena score.
/// </summary>
public class Player : MonoBehaviour
{
	public Inventory inventory;
	public QuestState questState;
	public int id;
	public int health = 100;
	public int ammo;
	public int clip;
	public int clipSize;
	public string currentWeapon = string.Empty;
	public Vector3 remotePosition;
	public Quaternion remoteLookDirection;
	public string team;
	public bool pvpEnabled;
	public GameObject mapIcon;
	public int arenaTeamIndex;
	public int arenaKills;
	public int arenaAssists;
	public int arenaDeaths;

	private bool reloading;

	/// <summary>
	/// Refused while reloading, with a full clip or with no ammo. Otherwise ammo goes into the clip:
	/// the Boomstick takes one shell, other weapons as much as fits.
	/// </summary>
	public bool StartReload()
	{
		if (reloading || clip >= clipSize || ammo <= 0)
		{
			return false;
		}

		int shells = (currentWeapon == "Boomstick") ? 1 : clipSize - clip;
		if (shells > ammo)
		{
			shells = ammo;
		}
		clip += shells;
		ammo -= shells;
		reloading = true;
		return true;
	}

	public void StopReload()
	{
		reloading = false;
	}
}
