/*
 * Holds one character's in-memory state: inventory, equipped slots, quests, looted objects, login
 * status and its current game server. Most mutators update memory and then write the same change
 * to Database.Instance. UpdateConnection moves the character from its old server to the new one
 * and signals an event that WaitForConnection waits on. A static counter, changed under a lock,
 * tracks how many characters are logged in.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Security.Cryptography;

public class Character
{
	private int id;
	private string name;
	private int avatar;
	private string location;
	private User user;
	
	GameServer connection;
	/// <summary>
	/// Starts unsignalled, so WaitForConnection waits until UpdateConnection sets it, and
	/// auto-reset releases one waiter per Set.
	/// </summary>
	AutoResetEvent connectionEvent = new AutoResetEvent(false);
	
	/// <summary>
	/// Keyed by item name, so each name maps to a single entry.
	/// </summary>
	Dictionary<string, InventoryItem> items = new Dictionary<string, InventoryItem>(); //file-visible list of items in inventory
	
	private string primaryWeaponSlot;
	private string secondaryWeaponSlot;
	private string swordGrenadeSlot;
	private string accessorySlot;
	private int activeSlot;
	
	Dictionary<string, Quest> quests = new Dictionary<string, Quest>(); //file-visible list of quests
	private string activeQuest;
	
	private List<string> loot;
	
	private bool loggedIn;
	private static object characterCountMutex = new object();
	/// <summary>
	/// Shared by all characters and changed only inside LogIn and LogOut while holding
	/// characterCountMutex.
	/// </summary>
	private static int characterCount = 0;
	/// <summary>
	/// Null means no token is outstanding, and ValidateLoginToken then rejects every token.
	/// </summary>
	private string loginToken = null;
    
	public static int LoggedInCharacterCount
	{
		get { return characterCount; }
	}
	
	public Character(int i, User u, string n, int a, string l, List<InventoryItem> itemList,
		string slot1, string slot2, string slot3, string slot4, int active, List<Quest> questList, string questName, List<string> lootList)
	{
		id = i;
		user = u;
		name = n;
		avatar = a;
		location = l;
		primaryWeaponSlot = slot1;
		secondaryWeaponSlot = slot2;
		swordGrenadeSlot = slot3;
		accessorySlot = slot4;
		activeSlot = active;
		activeQuest = questName;
		loot = lootList;
		
		// Dictionary.Add throws ArgumentException if two items or quests share a name.
		foreach (InventoryItem item in itemList) //copy from list to Dictionary
		{
			items.Add(item.name, item);
		}
		foreach (Quest quest in questList) //copy from list to Dictionary
		{
			quests.Add(quest.name, quest);
		}
		// Registers the character with the user's team, so u and its team must be non-null.
		user.GetTeam().AddActiveCharacter(this);
	}
	
	public int GetId() { return id; }
	public string GetName() { return name; }
	public int GetAvatar() { return avatar; }
	public string GetLocation() { return location; }
	public void SetLocation(string locationName)
	{
		location = locationName;
		Database.Instance.UpdateCharacterLocation(id, locationName);
	}
	public User GetUser() { return user; }
	public GameServer GetConnection() { return connection; }
	
	public void UpdateConnection(GameServer server)
	{
		// Reference comparison, so passing the current server skips the detach, re-add and signal.
		if (this.connection == server) //no change
		{
			return;
		}
		
		// server is dereferenced here, so it must be non-null.
		Console.WriteLine("Character " + name + " assigned to " + server.GetAddress() + ":" + server.GetPort());
		// Detaching from the old server first keeps the character from being listed on two
		// servers.
		Disconnect();
		this.connection = server;
		this.connection.AddCharacter(this);
		this.connectionEvent.Set();
	}
	
	public void Disconnect()
	{
		if (connection != null)
		{
			connection.RemoveCharacter(this);
		}
		connection = null;
	}
	
	public GameServer WaitForConnection()
	{
		// Checks up to five times and waits up to 10 seconds after each miss, so it gives up after
		// about 50 seconds. The wait's result is ignored because the field is re-read on the next
		// pass.
		for (int i = 5; i > 0; i--)
		{
			GameServer conn = this.connection;
			if (conn != null)
			{
				return conn;
			}
			this.connectionEvent.WaitOne(10000);
		}
		return null;
	}
	
	/**************************** Inventory ****************************/
	
	public List<InventoryItem> GetItems()
	{
		// Returns a new list, so callers can't add to or remove from the dictionary through it,
		// though the item objects are shared.
		return new List<InventoryItem>(items.Values);
	}
	
	public string GetPrimaryWeaponSlot() { return primaryWeaponSlot; }
	public string GetSecondaryWeaponSlot() { return secondaryWeaponSlot; }
	public string GetSwordGrenadeSlot() { return swordGrenadeSlot; }
	public string GetAccessorySlot() { return accessorySlot; }
	public int GetActiveSlot() { return activeSlot; }
	
	/// <summary>
	/// Diffs the client list against stored items: stored {A:2, B:1} with new [A:3, C:1] updates A
	/// to 3, adds C and removes B. Each change is written to the database.
	/// </summary>
	public void SyncItems(List<InventoryItem> newList, string slot1, string slot2, string slot3, string slot4, int active)
	{
		//mark all item names as not found
		HashSet<string> unusedItems = new HashSet<string>();
		foreach (string itemName in items.Keys)
		{
			unusedItems.Add(itemName);
		}
		foreach (InventoryItem item in newList)
		{
			if (items.ContainsKey(item.name)) //character already has this item: sync counts if different
			{
				unusedItems.Remove(item.name); //mark this item as found
				// The database is written only when the count or loaded ammo differs.
				if (item.count != items[item.name].count || item.loadedAmmo != items[item.name].loadedAmmo)
				{
					items[item.name].count = item.count;
					items[item.name].loadedAmmo = item.loadedAmmo;
					Database.Instance.UpdateItemCounts(this, item.name, item.count, item.loadedAmmo);
				}
			}
			else //new item for this character: add to list
			{
				// Keeps the caller's object, so a second entry with the same name in newList takes
				// the update branch.
				items.Add(item.name, item);
				Database.Instance.AddItem(this, item.name, item.count, item.loadedAmmo);
			}
		}
		//delete unused items (character has them, but client doesn't)
		foreach (string itemName in unusedItems)
		{
			items.Remove(itemName);
			Database.Instance.RemoveItem(this, itemName);
		}
		
		this.primaryWeaponSlot = slot1;
		this.secondaryWeaponSlot = slot2;
		this.swordGrenadeSlot = slot3;
		this.accessorySlot = slot4;
		this.activeSlot = active;
		// The slots and active index are saved every time, even when they are unchanged.
		Database.Instance.UpdateEquippedItems(this, slot1, slot2, slot3, slot4, active);
	}
	
	/**************************** Quests ****************************/
	
	public List<Quest> GetQuests()
	{
		return new List<Quest>(quests.Values);
	}
	
	public string GetActiveQuest()
	{
		return activeQuest;
	}
	
	public void StartQuest(string name, string state, string text) //state is like "@QA" or "ABCDE"
	{
		// Restarting an existing quest overwrites its state and text and sets its kill count back
		// to 0.
		if (quests.ContainsKey(name)) //already started
		{
			Quest q = quests[name];
			q.state = state; //reset state
			q.textState = text;
			q.killCount = 0;
			Database.Instance.UpdateQuest(this, name, state, text, 0);
		}
		else
		{
			Quest q = new Quest();
			q.name = name;
			q.state = state;
			q.textState = text;
			q.killCount = 0;
			quests.Add(name, q);
			Database.Instance.AddQuest(this, name, state, text, 0);
		}
	}
	
	public void UpdateQuest(string name, string state, string text)
	{
		if (quests.ContainsKey(name))
		{
			Quest q = quests[name];
			q.state = state;
			q.textState = text;
			// Unlike UpdateQuestTextState and CompleteQuest, this resets the kill count. Unknown
			// quest names are ignored.
			q.killCount = 0;
			Database.Instance.UpdateQuest(this, name, state, text, 0);
		}
	}
	
	public void UpdateQuestTextState(string name, string text)
	{
		if (quests.ContainsKey(name))
		{
			Quest q = quests[name];
			q.textState = text;
			Database.Instance.UpdateQuest(this, name, q.state, q.textState, q.killCount);
		}
	}
	
	public void CompleteQuest(string name)
	{
		if (quests.ContainsKey(name))
		{
			Quest q = quests[name];
			// Completion only replaces the state string, so the text state and kill count are
			// kept.
			q.state = "_End_";
			Database.Instance.UpdateQuest(this, name, q.state, q.textState, q.killCount);
		}
	}
	
	public void SetActiveQuest(string name)
	{
		// The name is not checked against the quests dictionary.
		activeQuest = name;
		Database.Instance.UpdateActiveQuest(this, name);
	}
	
	public void SetQuestKillCount(string name, int kills)
	{
		if (quests.ContainsKey(name))
		{
			Quest q = quests[name];
			q.killCount = kills;
			Database.Instance.UpdateQuest(this, name, q.state, q.textState, kills);
		}
	}
	
	/**************************** Misc Stuff ****************************/
	
	public bool IsLoggedIn()
	{
		return loggedIn;
	}
	
	public void LogIn()
	{
		// The flag guard makes repeated LogIn or LogOut calls change the counter only once.
		if (!loggedIn)
		{
			loggedIn = true;
			lock (characterCountMutex) { characterCount++; }
		}
	}
	
	public void LogOut()
	{
		if (loggedIn)
		{
			loggedIn = false;
			lock (characterCountMutex) { characterCount--; }
		}
	}
	
	public string GenerateLoginToken()
	{
		// Draws 16 cryptographic random bytes and writes each as two lowercase hex digits, giving
		// a 32-character token that replaces any previous one.
		var rng = RandomNumberGenerator.Create();
		byte[] bytes = new byte[16];
		rng.GetBytes(bytes);
		var hashString = new StringBuilder();
		for (int i = 0; i < bytes.Length; i++)
		{
			hashString.Append(bytes[i].ToString("x2"));
		}
		this.loginToken = hashString.ToString();
		return this.loginToken;
	}
	
	public bool ValidateLoginToken(string token)
	{
		if (this.loginToken == null)
		{
			return false;
		}
		
		// Ordinal string equality, so a null argument does not match a set token.
		bool result = (this.loginToken == token);
		if (result)
		{
			// The token is cleared only on a match, so a wrong token leaves it valid.
			this.loginToken = null; //make it one-time-use
		}
		return result;
	}

	public bool IsObjectLooted(string name)
	{
		// Linear search of the list.
		return loot.Contains(name);
	}
	
	public void MarkObjectAsLooted(string name)
	{
		if (loot.Contains(name))
		{
			return; //already looted
		}
		// Names already in the list return early, so AddLootedObject is called once per name.
		loot.Add(name);
		Database.Instance.AddLootedObject(this, name);
	}
}
