using System;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// The game's shared state: who the local player is, its inventory and quests, and the
/// connections to the master server and the game server.
/// </summary>
public static class GameState
{
	public class PlayerInfo
	{
		public int id;
		public string name;
		public string teamName;
		public int modelIndex;
		public int firstColor;
		public int secondColor;
		public int thirdColor;
	}

	public static bool isArena;
	public static bool isSpectator;
	public static bool isServer;

	public static MasterServerConnection masterServer;
	// The game server stand-in serves offline play from the start.
	public static GameServerConnection gameServer = new GameServerConnection();

	public static PlayerInfo localPlayerInfo = new PlayerInfo();
	public static Inventory localPlayerInventory = new Inventory();
	public static QuestState localQuestState = new QuestState();

	public static string currentMusic;
	public static string previousExit;
	public static string newMapName;
	public static string newSpectatorHost;
	public static int newSpectatorPort;

	private static QuestManager questManager = new QuestManager();
	private static InventoryItemCollection itemCollection = new InventoryItemCollection();

	/// <summary>
	/// Opens the master server connection; on failure the callback gets the reason.
	/// </summary>
	public static void ConnectToMasterServer(string host, int port, Action<bool, string> callback)
	{
		try
		{
			masterServer = new MasterServerConnection(host, port);
		}
		catch (SocketException e)
		{
			masterServer = null;
			callback(false, "Could not connect to the master server: " + e.Message);
			return;
		}
		callback(true, null);
	}

	public static void DisconnectFromMasterServer()
	{
		if (masterServer != null)
		{
			masterServer.Close();
			masterServer = null;
		}
	}

	public static bool IsMasterServerConnected()
	{
		return masterServer != null && masterServer.IsConnected();
	}

	public static bool IsGameServerConnected()
	{
		return gameServer != null && gameServer.IsConnected();
	}

	public static QuestManager GetQuestManager()
	{
		return questManager;
	}

	public static InventoryItemCollection GetInventoryItemCollection()
	{
		return itemCollection;
	}
}
