using UnityEngine;

/// <summary>
/// The bear chest once it is no longer plain loot: the game server decides what opening it does.
/// </summary>
public class BearChest : MonoBehaviour
{
	public void Interact(Player player)
	{
		GameState.gameServer.Interact(gameObject);
	}
}
