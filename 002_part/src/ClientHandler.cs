/*
 * Runs the master server's side of one client. Each connection gets a ClientHandler on a
 * background thread, which reads commands until the stream ends and flushes after each answer.
 * Register or Login sets user, and user gates the character and server commands. RegisterServer
 * records the servers it adds, so the finally block can take them off their maps and make their
 * characters leave. Maps sit in a locked static dictionary, so ActiveServerList and PlayCharacter
 * see servers that other connections registered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

// Serves one connection on its own thread: a request is the command name and its arguments, the
// reply its fields, all written with BinaryWriter. After a false ok nothing more follows, but for
// SubmitFlag's message. See README.md for the commands.
public class ClientHandler {
	
	// Maps by name, made when first named. Shared by all connections.
	private static Dictionary<string, GameMap> maps = new Dictionary<string, GameMap>();
	
	private Stream stream;
	private Action startup;
	private BinaryReader reader;
	private BinaryWriter writer;
	private User user;
	// Game servers this connection registered, with their maps; they leave when it closes.
	private List<KeyValuePair<GameMap, GameServer>> servers = new List<KeyValuePair<GameMap, GameServer>>();
	
	public ClientHandler(Stream s, Action start) {
		stream = s;
		startup = start;
	}
	
	public void Start() {
		Thread thread = new Thread(Run);
		// A background thread does not keep the process alive when it exits.
		thread.IsBackground = true;
		thread.Start();
	}
	
	/// <summary>
	/// Any name not seen before creates an ArenaGameMap; the lock stops two connections from making
	/// two maps for one name.
	/// </summary>
	public static GameMap GetMap(string name) {
		lock(maps) {
			if (!maps.ContainsKey(name))
				maps[name] = new ArenaGameMap(name);
			return maps[name];
		}
	}
	
	private void Run() {
		try {
			// startup runs on this thread, before the reader and writer wrap the stream.
			startup();
			reader = new BinaryReader(stream, Encoding.UTF8);
			writer = new BinaryWriter(stream, Encoding.UTF8);
			while (true) {
				string command;
				try {
					command = reader.ReadString();
				} catch (EndOfStreamException) {
					// The stream ending while a command is awaited is a normal close; an end
					// partway through a request falls to the outer catch instead.
					break;
				}
				Handle(command);
				// Each reply is flushed only once the command has been fully answered.
				writer.Flush();
			}
		} catch (Exception e) {
			// An unknown command or any other failure ends the connection here, and the finally
			// block then cleans up.
			Console.WriteLine("Connection closed: " + e.Message);
		} finally {
			// Each registered server is first removed from its map, so it is no longer offered,
			// and then every character on it leaves.
			foreach (KeyValuePair<GameMap, GameServer> entry in servers) {
				entry.Key.RemoveServer(entry.Value);
				foreach (Character ch in entry.Value.GetCharacters())
					Leave(ch);
			}
			stream.Close();
		}
	}
	
	// 0 invalid, 1 taken, 2 valid.
	private static int NameStatus(string name) {
		// Example: "Bob 2" is valid if free, "Bob_2" gives 0 for the underscore, and a
		// 17-character name gives 0.
		if (name.Length == 0 || name.Length > 16)
			return 0;
		foreach (char c in name) {
			if (!char.IsLetterOrDigit(c) && c != ' ')
				return 0;
		}
		// Only a well-formed name reaches the database lookup.
		return Database.Instance.IsCharacterNameTaken(name) ? 1 : 2;
	}
	
	private bool IsServer() {
		return user != null && user.HasServerCommandPermissions();
	}
	
	// The character a server command names, or null when this connection may not touch it.
	private Character ServerCharacter(int id) {
		// Without server permissions every character command gets null here and answers false.
		return IsServer() ? Database.Instance.GetCharacter(id) : null;
	}
	
	private List<InventoryItem> ReadItems() {
		var items = new List<InventoryItem>();
		// Wire form: a count, then name, count and loadedAmmo for each item; a count of 0 or less
		// gives an empty list.
		for (int i = reader.ReadInt32(); i > 0; i--)
			items.Add(new InventoryItem { name = reader.ReadString(), count = reader.ReadInt32(), loadedAmmo = reader.ReadInt32() });
		return items;
	}
	
	/// <summary>
	/// The field order here is the reply format for ValidateCharacter; a null active quest is sent
	/// as an empty string.
	/// </summary>
	private void WriteState(Character ch) {
		writer.Write(ch.GetName());
		writer.Write(ch.GetAvatar());
		writer.Write(ch.GetLocation());
		List<InventoryItem> items = ch.GetItems();
		writer.Write(items.Count);
		foreach (InventoryItem item in items) {
			writer.Write(item.name);
			writer.Write(item.count);
			writer.Write(item.loadedAmmo);
		}
		writer.Write(ch.GetPrimaryWeaponSlot());
		writer.Write(ch.GetSecondaryWeaponSlot());
		writer.Write(ch.GetSwordGrenadeSlot());
		writer.Write(ch.GetAccessorySlot());
		writer.Write(ch.GetActiveSlot());
		List<Quest> quests = ch.GetQuests();
		writer.Write(quests.Count);
		foreach (Quest q in quests) {
			writer.Write(q.name);
			writer.Write(q.state);
			writer.Write(q.textState);
			writer.Write(q.killCount);
		}
		writer.Write(ch.GetActiveQuest() ?? string.Empty);
	}
	
	private void Handle(string command) {
		switch (command) {
		case "RegistrationAllowed":
			writer.Write(Program.registrationAllowed);
			break;
		case "Register": {
			string name = reader.ReadString(), team = reader.ReadString(), password = reader.ReadString();
			// With registration off, no user is created and the reply is a single false.
			User u = Program.registrationAllowed ? Database.Instance.CreateUser(name, team, password) : null;
			writer.Write(u != null);
			if (u != null) {
				u.SetCachedPassword(password);
				user = u;
				writer.Write(u.GetId());
				// A successful Register also logs in and replies id and team hash; Login replies
				// the id only.
				writer.Write(u.GetTeam().GetHash());
			}
			break;
		}
		case "Login": {
			string name = reader.ReadString(), password = reader.ReadString();
			User u = Database.Instance.GetUserByName(name);
			// A password equal to the cached one skips the database check; the cache is set again
			// on each success.
			bool ok = u != null && (password == u.GetCachedPassword() || Database.Instance.CheckPassword(u, password));
			writer.Write(ok);
			if (ok) {
				u.SetCachedPassword(password);
				user = u;
				writer.Write(u.GetId());
			}
			break;
		}
		case "CharacterNameStatus":
			writer.Write(NameStatus(reader.ReadString()));
			break;
		case "LoggedInCharacterCount":
			writer.Write(Character.LoggedInCharacterCount);
			break;
		case "ActiveServerList": {
			// The pairs are gathered under the maps lock and written after it, so no stream write
			// happens while the lock is held.
			var list = new List<KeyValuePair<string, GameServer>>();
			lock(maps) {
				foreach (GameMap map in maps.Values) {
					foreach (GameServer server in map.GetActiveServers())
						list.Add(new KeyValuePair<string, GameServer>(map.name, server));
				}
			}
			writer.Write(list.Count);
			foreach (KeyValuePair<string, GameServer> entry in list) {
				writer.Write(entry.Value.GetAddress());
				writer.Write(entry.Value.GetPort());
				writer.Write(entry.Key);
			}
			break;
		}
		case "RegisterProductKey": {
			int type = reader.ReadInt32();
			string key = reader.ReadString();
			writer.Write(user != null && Database.Instance.RegisterProductKey(user, type, key));
			break;
		}
		case "SubmitFlag": {
			string name = reader.ReadString(), answer = reader.ReadString();
			// This text is sent only when no user is logged in; otherwise SubmitFlag sets message,
			// and it is written whether or not the flag was accepted.
			string message = "Not logged in.";
			writer.Write(user != null && Database.Instance.SubmitFlag(user.GetTeam(), name, answer, out message));
			writer.Write(message);
			break;
		}
		case "HasSolved": {
			string name = reader.ReadString();
			writer.Write(user != null && Database.Instance.HasSolved(user.GetTeam(), name));
			break;
		}
		case "CreateCharacter": {
			string name = reader.ReadString();
			int avatar = reader.ReadInt32();
			int id = -1;
			// Needs a login with character permissions and a name status of 2; a negative id from
			// the database also counts as failure.
			if (user != null && user.HasCharacterLoginPermissions() && NameStatus(name) == 2)
				id = Database.Instance.CreateCharacter(user, name, avatar);
			writer.Write(id >= 0);
			if (id >= 0)
				writer.Write(id);
			break;
		}
		case "PlayCharacter": {
			int id = reader.ReadInt32();
			Character ch = user != null && user.HasCharacterLoginPermissions() ? Database.Instance.GetCharacter(id) : null;
			// A character that belongs to another user is refused just like a missing one.
			if (ch == null || ch.GetUser() != user) {
				writer.Write(false);
				break;
			}
			user.GetTeam().AddActiveCharacter(ch);
			ch.LogIn();
			string token = ch.GenerateLoginToken();
			GameServer server = GetMap(ch.GetLocation()).FindServerForCharacter(ch);
			if (server != null) {
				ch.UpdateConnection(server);
				// server becomes whatever WaitForConnection returns; a null there logs the
				// character out again just below.
				server = ch.WaitForConnection();
			}
			if (server == null)
				ch.LogOut();
			writer.Write(server != null);
			if (server == null)
				break;
			writer.Write(server.GetAddress());
			writer.Write(server.GetPort());
			// This token is what ValidateCharacter later checks for the character.
			writer.Write(token);
			break;
		}
		case "RegisterServer": {
			// All arguments are read before the permission check, so the stream stays aligned when
			// the request is refused.
			string map = reader.ReadString(), host = reader.ReadString();
			int port = reader.ReadInt32(), max = reader.ReadInt32();
			bool ok = IsServer();
			if (ok) {
				GameServer server = new GameServer(host, port, max);
				GameMap gameMap = GetMap(map);
				gameMap.RegisterServer(server);
				// Kept so the server is removed from its map when this connection closes.
				servers.Add(new KeyValuePair<GameMap, GameServer>(gameMap, server));
			}
			writer.Write(ok);
			break;
		}
		case "ValidateCharacter": {
			Character ch = ServerCharacter(reader.ReadInt32());
			string token = reader.ReadString();
			// On success the full character state follows, in WriteState order.
			bool ok = ch != null && ch.ValidateLoginToken(token);
			writer.Write(ok);
			if (ok)
				WriteState(ch);
			break;
		}
		default:
			HandleCharacterCommand(command);
			break;
		}
	}
	
	// A character leaves its game server: logged out, disconnected, no longer active in its team.
	private static void Leave(Character ch) {
		ch.LogOut();
		ch.Disconnect();
		ch.GetUser().GetTeam().RemoveActiveCharacter(ch);
	}
	
	// The server commands that change one character or its team: (int id, then the arguments).
	private void HandleCharacterCommand(string command) {
		// Every character command starts with the id, and its arguments are still read when ok is
		// false, which keeps the stream in step.
		Character ch = ServerCharacter(reader.ReadInt32());
		bool ok = ch != null;
		switch (command) {
		case "SetLocation": {
			string location = reader.ReadString();
			if (ok) ch.SetLocation(location);
			break;
		}
		case "SyncItems": {
			List<InventoryItem> items = ReadItems();
			string s1 = reader.ReadString(), s2 = reader.ReadString(), s3 = reader.ReadString(), s4 = reader.ReadString();
			int active = reader.ReadInt32();
			if (ok) ch.SyncItems(items, s1, s2, s3, s4, active);
			break;
		}
		case "StartQuest":
		case "UpdateQuest": {
			string name = reader.ReadString(), state = reader.ReadString(), text = reader.ReadString();
			if (ok && command == "StartQuest") ch.StartQuest(name, state, text);
			else if (ok) ch.UpdateQuest(name, state, text);
			break;
		}
		case "UpdateQuestTextState": {
			string name = reader.ReadString(), text = reader.ReadString();
			if (ok) ch.UpdateQuestTextState(name, text);
			break;
		}
		case "CompleteQuest": {
			string name = reader.ReadString();
			if (ok) ch.CompleteQuest(name);
			break;
		}
		case "SetActiveQuest": {
			string name = reader.ReadString();
			if (ok) ch.SetActiveQuest(name);
			break;
		}
		case "SetQuestKillCount": {
			string name = reader.ReadString();
			int kills = reader.ReadInt32();
			if (ok) ch.SetQuestKillCount(name, kills);
			break;
		}
		case "MarkLooted": {
			string name = reader.ReadString();
			// An object that is already looted answers false and is not marked again.
			ok = ok && !ch.IsObjectLooted(name);
			if (ok) ch.MarkObjectAsLooted(name);
			break;
		}
		case "GetTeamState": {
			string name = reader.ReadString();
			ok = ok && ch.GetUser().GetTeam().IsStatePresent(name);
			writer.Write(ok);
			if (ok) writer.Write(ch.GetUser().GetTeam().GetState(name));
			// Returns without the trailing ok: the reply is ok, then the value only if ok.
			return;
		}
		case "SetTeamState": {
			string name = reader.ReadString();
			int val = reader.ReadInt32();
			if (ok) ch.GetUser().GetTeam().SetState(name, val);
			break;
		}
		case "GetTeamMembers": {
			List<int> members = ok ? ch.GetUser().GetTeam().GetMembers() : new List<int>();
			writer.Write(members.Count);
			foreach (int member in members)
				writer.Write(member);
			// Writes only the count and the ids, with no ok; a refused id gives a count of 0.
			return;
		}
		case "CharacterLeft":
			if (ok) Leave(ch);
			break;
		default:
			// An unknown command ends the connection through Run's catch.
			throw new IOException("unknown command " + command);
		}
		// Commands that break out of the switch answer with a single ok.
		writer.Write(ok);
	}
}
