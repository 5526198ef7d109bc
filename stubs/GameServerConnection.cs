// Stand-in for the game server, compiled into the client. The game server is not part of this
// project: this stand-in answers each request at once, on the local player's own state, as the
// server would for a player alone on its map. It is never connected to a real server.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameServerConnection
{
	// The last position and look direction the player sent.
	public Vector3 position;
	public Quaternion lookDirection;

	public bool IsConnected()
	{
		return false;
	}

	private static LocalPlayer Local()
	{
		return LocalPlayerEvents.instance as LocalPlayer;
	}

	public void UpdatePosition(Vector3 newPosition, Quaternion newLookDirection)
	{
		position = newPosition;
		lookDirection = newLookDirection;
	}

	// Chat comes back as a chat message from the player.
	public void Chat(string line)
	{
		LocalPlayerEvents.instance.OnChatMessage(GameState.localPlayerInfo.name + ": " + line);
	}

	public void ActivateQuest(string name)
	{
		GameState.localQuestState.currentQuest = name;
		GameState.localQuestState.currentQuestKillCount = 0;
		if (Local() != null)
		{
			Local().OnQuestUpdated();
		}
	}

	public void TogglePVPFlag()
	{
		LocalPlayerEvents.localPlayer.pvpEnabled = !LocalPlayerEvents.localPlayer.pvpEnabled;
	}

	// A living player may move on; a dead one may not.
	public void MoveToNewMap(string map, Action<bool> callback)
	{
		callback(LocalPlayerEvents.localPlayer.health > 0);
	}

	public void RequestRespawn()
	{
		LocalPlayerEvents.localPlayer.health = 100;
		LocalPlayerEvents.instance.OnRespawn();
	}

	// Offline there is no account to mark as registered.
	public void ValidateProductRegistration(ProductKeyVerifier.ProductType type)
	{
	}

	// A finished text starts its quest at the quest's first objective, or consumes its item.
	public void QuestTextComplete(NPC npc, NPCQuestText text)
	{
		if (text.textType == NPCQuestText.NPCQuestTextType.StartQuest)
		{
			Quest quest = GameState.GetQuestManager().GetQuestByName(text.targetName);
			GameState.localQuestState.SetQuestState(text.targetName, (quest != null && quest.objectives.Count > 0) ? quest.objectives[0].name : string.Empty);
			ActivateQuest(text.targetName);
		}
		else if (text.textType == NPCQuestText.NPCQuestTextType.ConsumeItem)
		{
			Inventory inventory = GameState.localPlayerInventory;
			inventory.SetCountForItem(text.targetName, Math.Max(0, inventory.GetCountForItem(text.targetName) - 1));
		}
	}

	// Shops sell every item a player could sell them, at twice what they pay for it.
	private static int Price(Item item)
	{
		return item.sellValue * 2;
	}

	public void GetBuyList(NPC npc, Action<Dictionary<string, int>> callback)
	{
		Dictionary<string, int> goods = new Dictionary<string, int>();
		foreach (Item item in GameState.GetInventoryItemCollection().items)
		{
			if (!item.bound && item.showInInventoryScreen && item.itemType != Item.ItemType.Gold && item.itemType != Item.ItemType.Quest)
			{
				goods[item.name] = Price(item);
			}
		}
		callback(goods);
	}

	public void BuyItem(NPC npc, string itemName, int count)
	{
		Inventory inventory = GameState.localPlayerInventory;
		int cost = Price(inventory.GetObjectForItemName(itemName)) * count;
		if (inventory.GetCountForItem("Gold") < cost)
		{
			return;
		}
		inventory.SetCountForItem("Gold", inventory.GetCountForItem("Gold") - cost);
		inventory.SetCountForItem(itemName, inventory.GetCountForItem(itemName) + count);
	}

	// Sells as many as asked, up to the number owned.
	public void SellItem(NPC npc, string itemName, int count)
	{
		Inventory inventory = GameState.localPlayerInventory;
		int sold = Math.Min(count, inventory.GetCountForItem(itemName));
		inventory.SetCountForItem(itemName, inventory.GetCountForItem(itemName) - sold);
		inventory.SetCountForItem("Gold", inventory.GetCountForItem("Gold") + sold * inventory.GetObjectForItemName(itemName).sellValue);
	}

	// Opening an object unlocks its loot and shows it.
	public void Interact(GameObject target)
	{
		LootableObject loot = target.GetComponent<LootableObject>();
		loot.enabled = true;
		Local().ShowLoot(loot.collection, target);
	}
}
