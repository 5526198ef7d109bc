using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shop keeper and quest giver. Each call goes to the game server.
/// </summary>
public class NPC : MonoBehaviour
{
	public string npcName;

	public void OnQuestTextComplete(Player player, NPCQuestText text)
	{
		GameState.gameServer.QuestTextComplete(this, text);
	}

	public void GetBuyList(Action<Dictionary<string, int>> callback)
	{
		GameState.gameServer.GetBuyList(this, callback);
	}

	public void OnSellItem(string itemName, int count)
	{
		GameState.gameServer.SellItem(this, itemName, count);
	}
}
