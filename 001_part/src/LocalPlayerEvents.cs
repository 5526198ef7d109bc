using UnityEngine;

/// <summary>
/// Base of LocalPlayer: the events the game server raises for the local player. Respawn requests
/// and position updates go to the game server.
/// </summary>
public class LocalPlayerEvents : MonoBehaviour
{
	public static LocalPlayerEvents instance;

	// The Player beside instance.
	public static Player localPlayer
	{
		get { return instance != null ? instance.GetComponent<Player>() : null; }
	}

	public static void RequestRespawn()
	{
		GameState.gameServer.RequestRespawn();
	}

	public void RemoteUpdate()
	{
		Player player = localPlayer;
		lock (player)
		{
			GameState.gameServer.UpdatePosition(player.remotePosition, player.remoteLookDirection);
		}
	}

	public virtual void OnRespawn() { }
	public virtual void OnUpdateHealth(int health) { }
	public virtual void OnUpdateCountdown(int t, string desc) { }
	public virtual bool OnSetWeaponBySlot(int id) { return false; }
	public virtual void OnUseAccessory(string name, string details, int intensity, float timeLeft) { }
	public virtual void OnQuestText(NPC npc, NPCQuestText text) { }
	public virtual void OnPlayMusic(string name) { }
	public virtual void OnPlaySound(string name, Transform position) { }
	public virtual void OnUpdatePlayerMapIcon(Player player, string name) { }
	public virtual void OnShowMuzzleFlash(GameObject flash) { }
	public virtual void OnChatMessage(string text) { }
}
