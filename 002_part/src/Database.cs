/*
 * Maps users, teams, characters and their items, quests, looted objects, team state, product keys
 * and flags onto SQL statements over one open SQLite connection. Every public method goes through
 * Execute or Query. Both lock this object and build the command with Command, which binds the
 * arguments. GetTeam, GetUser and GetCharacter look in a cache dictionary first, under that
 * dictionary's own lock, and read rows only on a miss. GetCharacter calls GetUser, which calls
 * GetTeam, so every loaded object shares its cached owners. The constructor must run first, since
 * it opens the connection and applies the schema.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Data.Sqlite;

// The master server's store: SQLite, schema in schema.sql. It keeps one object per user, team and
// loaded character, so every connection sees the same ones. Every value goes in as a parameter.
public class Database {
	
	/// <summary>
	/// Program.Main assigns this before it starts the listener.
	/// </summary>
	public static Database Instance;
	
	/// <summary>
	/// The one connection every statement uses; Execute and Query lock this Database so that only
	/// one thread uses it at a time.
	/// </summary>
	private SqliteConnection connection;
	/// <summary>
	/// Caches keyed by row id. Entries are never removed, so repeated Get calls return the same
	/// instance. The Update and Add methods below write only to the database and never change these
	/// cached objects.
	/// </summary>
	private Dictionary<int, User> users = new Dictionary<int, User>();
	private Dictionary<int, Team> teams = new Dictionary<int, Team>();
	private Dictionary<int, Character> characters = new Dictionary<int, Character>();
	
	// Opens (or makes) the database file and runs the schema.
	public Database(string file) {
		connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file }.ToString());
		connection.Open();
		// The schema file is found next to the executable, not in the working directory, and runs
		// as one batch.
		Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
	}
	
	// Runs one statement; the arguments are bound as @p0, @p1, ...
	private int Execute(string sql, params object[] args) {
		// Locks are always taken in the order characters, then users, then teams, with the lock on
		// this object last. GetCharacter, GetUser and CreateUser nest them that way.
		lock(this) {
			using (SqliteCommand cmd = Command(sql, args)) {
				return cmd.ExecuteNonQuery();
			}
		}
	}
	
	/// <summary>
	/// All rows are copied out before the lock is released, so a caller may run further queries
	/// while walking the result. Integer columns come back as 64-bit values, which is why callers
	/// use Convert.ToInt32.
	/// </summary>
	private List<object[]> Query(string sql, params object[] args) {
		var rows = new List<object[]>();
		lock(this) {
			using (SqliteCommand cmd = Command(sql, args))
			using (SqliteDataReader reader = cmd.ExecuteReader()) {
				while (reader.Read()) {
					object[] row = new object[reader.FieldCount];
					reader.GetValues(row);
					rows.Add(row);
				}
			}
		}
		return rows;
	}
	
	private SqliteCommand Command(string sql, object[] args) {
		SqliteCommand cmd = connection.CreateCommand();
		cmd.CommandText = sql;
		for (int i = 0; i < args.Length; i++) {
			// A null argument is bound as DBNull.Value, so the column receives SQL NULL.
			cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
		}
		return cmd;
	}
	
	private static string RandomHex() {
		// 16 random bytes become 32 lowercase hex digits. These serve both as password salts and
		// as team join hashes.
		return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
	}
	
	private static string HashPassword(string password, string salt) {
		// The stored form is "salt:hash": PBKDF2 with HMAC-SHA256, 10000 iterations and a 32-byte
		// key written as 64 uppercase hex digits. Keeping the salt before the colon lets
		// CheckPassword recover it.
		return salt + ":" + Convert.ToHexString(Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromHexString(salt), 10000, HashAlgorithmName.SHA256, 32));
	}
	
	/**************************** Users and teams ****************************/
	
	public Team GetTeam(int id) {
		lock(teams) {
			if (teams.ContainsKey(id))
				return teams[id];
			// A missing team gives null and is not cached, so a later call queries again.
			List<object[]> rows = Query("SELECT name, hash, admin FROM teams WHERE id = @p0", id);
			if (rows.Count == 0)
				return null;
			var state = new Dictionary<string, int>();
			foreach (object[] row in Query("SELECT name, value FROM team_state WHERE team_id = @p0", id))
				state[(string)row[0]] = Convert.ToInt32(row[1]);
			Team team = new Team(id, (string)rows[0][0], (string)rows[0][1], state, Convert.ToInt32(rows[0][2]) != 0);
			teams[id] = team;
			return team;
		}
	}
	
	public User GetUser(int id) {
		lock(users) {
			if (users.ContainsKey(id))
				return users[id];
			List<object[]> rows = Query("SELECT name, team_id, type FROM users WHERE id = @p0", id);
			if (rows.Count == 0)
				return null;
			// GetTeam runs while the users lock is held. If the team row is missing, the user is
			// built with a null team.
			User user = new User(id, (string)rows[0][0], GetTeam(Convert.ToInt32(rows[0][1])), (User.UserType)Convert.ToInt32(rows[0][2]));
			users[id] = user;
			return user;
		}
	}
	
	/// <summary>
	/// The name is looked up in the database on every call; only the id-to-object step is cached.
	/// </summary>
	public User GetUserByName(string name) {
		List<object[]> rows = Query("SELECT id FROM users WHERE name = @p0", name);
		return rows.Count == 0 ? null : GetUser(Convert.ToInt32(rows[0][0]));
	}
	
	public bool CheckPassword(User user, string password) {
		// The user must have a row. With none, rows[0] throws.
		List<object[]> rows = Query("SELECT password FROM users WHERE id = @p0", user.GetId());
		string stored = (string)rows[0][0];
		// The text before the first colon is the salt. The password is hashed again with it, and
		// the whole "salt:hash" string must match exactly.
		return HashPassword(password, stored.Split(':')[0]) == stored;
	}
	
	// Makes a normal user. The team text is an existing team's hash to join it, or else the name
	// of a new team. Null when the name is empty or taken.
	public User CreateUser(string name, string teamText, string password) {
		lock(users) {
			// The users lock is held from this check through the insert, so two CreateUser calls
			// with the same name cannot both pass.
			if (name == string.Empty || GetUserByName(name) != null)
				return null;
			// If teamText equals an existing team's hash, the user joins that team. Otherwise a
			// new team named teamText is inserted with a fresh random hash. For example, "Team
			// One" matches no hash, so a team called "Team One" is created.
			List<object[]> rows = Query("SELECT id FROM teams WHERE hash = @p0", teamText);
			int teamId;
			if (rows.Count > 0) {
				teamId = Convert.ToInt32(rows[0][0]);
			} else {
				teamId = Convert.ToInt32(Query("INSERT INTO teams (name, hash) VALUES (@p0, @p1) RETURNING id", teamText, RandomHex())[0][0]);
			}
			// Each user gets a fresh salt.
			Execute("INSERT INTO users (name, password, team_id) VALUES (@p0, @p1, @p2)", name, HashPassword(password, RandomHex()), teamId);
			// Reading back through GetUserByName returns, and caches, the same User object that
			// later GetUser calls give.
			return GetUserByName(name);
		}
	}
	
	public List<int> GetTeamMembers(Team team) {
		var members = new List<int>();
		// Returns character ids, not user ids: every character of every user on the team, in
		// ascending id order.
		foreach (object[] row in Query("SELECT c.id FROM characters c JOIN users u ON c.user_id = u.id WHERE u.team_id = @p0 ORDER BY c.id", team.GetId()))
			members.Add(Convert.ToInt32(row[0]));
		return members;
	}
	
	public void UpdateTeamState(Team team, string name, int val) {
		// Changes only an existing row; an unknown name updates nothing, so new names go through
		// AddTeamState. Neither method changes the cached Team.
		Execute("UPDATE team_state SET value = @p2 WHERE team_id = @p0 AND name = @p1", team.GetId(), name, val);
	}
	
	public void AddTeamState(Team team, string name, int val) {
		Execute("INSERT INTO team_state (team_id, name, value) VALUES (@p0, @p1, @p2)", team.GetId(), name, val);
	}
	
	// False when the key is already registered.
	public bool RegisterProductKey(User user, int type, string key) {
		// When the insert is ignored, ExecuteNonQuery reports 0 changed rows, and this returns
		// false.
		return Execute("INSERT OR IGNORE INTO product_keys (key, type, user_id) VALUES (@p0, @p1, @p2)", key, type, user.GetId()) == 1;
	}
	
	// Checks an answer against the flag an administrator set; a right one is solved for the team.
	public bool SubmitFlag(Team team, string name, string answer, out string message) {
		List<object[]> rows = Query("SELECT answer, message FROM flags WHERE name = @p0", name);
		if (rows.Count == 0) {
			message = "Unknown challenge.";
			return false;
		}
		// The comparison is ordinal and case-sensitive.
		if ((string)rows[0][0] != answer) {
			message = "Incorrect answer.";
			return false;
		}
		// A repeat solve inserts nothing but still returns true with the flag's message.
		Execute("INSERT OR IGNORE INTO solved_flags (team_id, name) VALUES (@p0, @p1)", team.GetId(), name);
		message = (string)rows[0][1];
		return true;
	}
	
	public bool HasSolved(Team team, string name) {
		return Query("SELECT 1 FROM solved_flags WHERE team_id = @p0 AND name = @p1", team.GetId(), name).Count > 0;
	}
	
	/**************************** Characters ****************************/
	
	public bool IsCharacterNameTaken(string name) {
		return Query("SELECT 1 FROM characters WHERE name = @p0", name).Count > 0;
	}
	
	// New characters start in the StartingCave. -1 when the name is taken.
	public int CreateCharacter(User user, string name, int avatar) {
		lock(characters) {
			// The name check and the insert both run under the characters lock, so concurrent
			// CreateCharacter calls cannot claim the same name.
			if (IsCharacterNameTaken(name))
				return -1;
			// RETURNING id yields the new row's id as the only row of the result.
			return Convert.ToInt32(Query("INSERT INTO characters (user_id, name, avatar, location) VALUES (@p0, @p1, @p2, 'StartingCave') RETURNING id", user.GetId(), name, avatar)[0][0]);
		}
	}
	
	public Character GetCharacter(int id) {
		lock(characters) {
			if (characters.ContainsKey(id))
				return characters[id];
			// Columns r[0] through r[9] feed the Character constructor below in this order.
			List<object[]> rows = Query("SELECT user_id, name, avatar, location, primary_weapon, secondary_weapon, sword_grenade, accessory, active_slot, active_quest FROM characters WHERE id = @p0", id);
			if (rows.Count == 0)
				return null;
			object[] r = rows[0];
			var items = new List<InventoryItem>();
			foreach (object[] row in Query("SELECT name, count, loaded_ammo FROM items WHERE character_id = @p0", id))
				items.Add(new InventoryItem { name = (string)row[0], count = Convert.ToInt32(row[1]), loadedAmmo = Convert.ToInt32(row[2]) });
			var quests = new List<Quest>();
			foreach (object[] row in Query("SELECT name, state, text_state, kill_count FROM quests WHERE character_id = @p0", id))
				quests.Add(new Quest { name = (string)row[0], state = (string)row[1], textState = (string)row[2], killCount = Convert.ToInt32(row[3]) });
			var loot = new List<string>();
			foreach (object[] row in Query("SELECT name FROM looted WHERE character_id = @p0", id))
				loot.Add((string)row[0]);
			// active_quest is read with "as string", so a NULL column gives null. The four slot
			// columns use a cast, so they are expected not to be NULL.
			Character ch = new Character(id, GetUser(Convert.ToInt32(r[0])), (string)r[1], Convert.ToInt32(r[2]), (string)r[3], items,
				(string)r[4], (string)r[5], (string)r[6], (string)r[7], Convert.ToInt32(r[8]), quests, r[9] as string, loot);
			characters[id] = ch;
			return ch;
		}
	}
	
	/// <summary>
	/// Takes a character id rather than a Character and updates only the row, not any cached
	/// object.
	/// </summary>
	public void UpdateCharacterLocation(int id, string location) {
		Execute("UPDATE characters SET location = @p1 WHERE id = @p0", id, location);
	}
	
	public void UpdateItemCounts(Character ch, string name, int count, int loadedAmmo) {
		// Rows are matched by character and item name, so this updates every row carrying that
		// name.
		Execute("UPDATE items SET count = @p2, loaded_ammo = @p3 WHERE character_id = @p0 AND name = @p1", ch.GetId(), name, count, loadedAmmo);
	}
	
	public void AddItem(Character ch, string name, int count, int loadedAmmo) {
		Execute("INSERT INTO items (character_id, name, count, loaded_ammo) VALUES (@p0, @p1, @p2, @p3)", ch.GetId(), name, count, loadedAmmo);
	}
	
	public void RemoveItem(Character ch, string name) {
		Execute("DELETE FROM items WHERE character_id = @p0 AND name = @p1", ch.GetId(), name);
	}
	
	public void UpdateEquippedItems(Character ch, string slot1, string slot2, string slot3, string slot4, int active) {
		Execute("UPDATE characters SET primary_weapon = @p1, secondary_weapon = @p2, sword_grenade = @p3, accessory = @p4, active_slot = @p5 WHERE id = @p0",
			ch.GetId(), slot1, slot2, slot3, slot4, active);
	}
	
	public void UpdateQuest(Character ch, string name, string state, string text, int killCount) {
		Execute("UPDATE quests SET state = @p2, text_state = @p3, kill_count = @p4 WHERE character_id = @p0 AND name = @p1", ch.GetId(), name, state, text, killCount);
	}
	
	public void AddQuest(Character ch, string name, string state, string text, int killCount) {
		Execute("INSERT INTO quests (character_id, name, state, text_state, kill_count) VALUES (@p0, @p1, @p2, @p3, @p4)", ch.GetId(), name, state, text, killCount);
	}
	
	public void UpdateActiveQuest(Character ch, string name) {
		Execute("UPDATE characters SET active_quest = @p1 WHERE id = @p0", ch.GetId(), name);
	}
	
	public void AddLootedObject(Character ch, string name) {
		Execute("INSERT INTO looted (character_id, name) VALUES (@p0, @p1)", ch.GetId(), name);
	}
}
