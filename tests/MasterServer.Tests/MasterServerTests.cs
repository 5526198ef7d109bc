using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MasterServerTests {

	// A server whose database holds a game-server user made as the README says, and its connection.
	static Wire ServerUser(out int port, string db) {
		new Database(db).CreateUser("gs", "servers", "pw");
		Wire.Sql(db, "UPDATE users SET type = 1 WHERE name = 'gs'");
		port = Wire.Start(db);
		// Skips the login reply's bool and id, so the returned connection is ready for the
		// caller's first Send.
		return new Wire(port).Send("Login", "gs", "pw").Skip("bi");
	}

	/// <summary>
	/// Later commands on the returned connection act as the new user, as NewCharacter and
	/// CharacterNameStatus rely on.
	/// </summary>
	static Wire Registered(int port, string user, string team = "team") {
		var w = new Wire(port).Send("Register", user, team, "pw");
		Assert.True(w.B);
		return w.Skip("is");
	}

	// A logged-in normal user's character, moved to its own map by the game server.
	static int NewCharacter(Wire player, Wire gs, string name, string map) {
		// The reply is a success bool followed by the new character's id.
		Assert.True(player.Send("CreateCharacter", name, 1).B);
		int id = player.I;
		Assert.True(gs.Send("SetLocation", id, map).B);
		return id;
	}

	[Fact]
	public void RegisterFoundsOrJoinsTeamAndFailsWhenTakenOrClosed() {
		int port = Wire.Start(Wire.NewDb());
		using (var a = new Wire(port)) {
			Assert.True(a.Send("RegistrationAllowed").B);
			Assert.True(a.Send("Register", "alice", "Hackers", "pw").B);
			int alice = a.I;
			string hash = a.S;
			Assert.Equal(32, hash.Length);
			// Passing the first user's 32-character hash as the team joins that team; the reply
			// repeats the same hash and a new id.
			Assert.True(a.Send("Register", "bob", hash, "pw").B);
			Assert.NotEqual(alice, a.I);
			Assert.Equal(hash, a.S);
			Assert.Same(Database.Instance.GetUser(alice).GetTeam(), Database.Instance.GetUserByName("bob").GetTeam());
			// A taken username fails even with a different team.
			Assert.False(a.Send("Register", "alice", "Other", "pw").B);
		}
		using (var c = new Wire(Wire.Start(Wire.NewDb(), "--registration", "closed"))) {
			Assert.False(c.Send("RegistrationAllowed").B);
			Assert.False(c.Send("Register", "carol", "T", "pw").B);
		}
	}

	[Fact]
	public void LoginChecksPasswordAndCachesIt() {
		string db = Wire.NewDb();
		new Database(db).CreateUser("dave", "T", "secret");
		using (var w = new Wire(Wire.Start(db))) {
			Assert.False(w.Send("Login", "dave", "wrong").B);
			Assert.True(w.Send("Login", "dave", "secret").B);
			int id = w.I;
			// After login the user object caches the plain password, and a repeated login returns
			// the same id.
			Assert.Equal("secret", Database.Instance.GetUser(id).GetCachedPassword());
			Assert.True(w.Send("Login", "dave", "secret").B);
			Assert.Equal(id, w.I);
			Assert.False(w.Send("Login", "nobody", "secret").B);
		}
	}

	[Fact]
	public void CharacterNameStatus() {
		using (var w = Registered(Wire.Start(Wire.NewDb()), "erin")) {
			w.Send("CreateCharacter", "Sir Erin", 0).Skip("bi");
			// Status codes: 2 free, 1 taken, 0 invalid. The empty name, one with "!", and a
			// 17-letter name are all invalid.
			Assert.Equal(2, w.Send("CharacterNameStatus", "Free Name 2").I);
			Assert.Equal(1, w.Send("CharacterNameStatus", "Sir Erin").I);
			foreach (string bad in new[] { "", "bad!", "abcdefghijklmnopq" })
				Assert.Equal(0, w.Send("CharacterNameStatus", bad).I);
		}
	}

	[Fact]
	public void PlayCharacterFindsServerAndCountsLogin() {
		int port;
		using (var gs = ServerUser(out port, Wire.NewDb()))
		using (var p = Registered(port, "frank")) {
			int id = NewCharacter(p, gs, "Frank", "PlayMap");
			int before = p.Send("LoggedInCharacterCount").I;
			// Without a registered server for the map, PlayCharacter fails and the online count
			// stays the same.
			Assert.False(p.Send("PlayCharacter", id).B);
			Assert.Equal(before, gs.Send("LoggedInCharacterCount").I);
			Assert.True(gs.Send("RegisterServer", "PlayMap", "10.1.2.3", 7000, 4).B);
			Assert.True(p.Send("PlayCharacter", id).B);
			// Success replies with host, port, then a 32-character token.
			Assert.Equal("10.1.2.3", p.S);
			Assert.Equal(7000, p.I);
			Assert.Equal(32, p.S.Length);
			Assert.Equal(before + 1, p.Send("LoggedInCharacterCount").I);
			// Each side is refused the other's commands: the game server cannot create characters,
			// and a player cannot register servers.
			Assert.False(gs.Send("CreateCharacter", "Robot", 0).B);
			Assert.False(p.Send("RegisterServer", "PlayMap", "h", 1, 1).B);
		}
	}

	[Fact]
	public void GameServerCommandsChangeTheSavedCharacter() {
		string db = Wire.NewDb();
		int port, id;
		using (var gs = ServerUser(out port, db))
		using (var p = Registered(port, "gina", "Gina's")) {
			id = NewCharacter(p, gs, "Gina", "GsMap");
			gs.Send("RegisterServer", "GsMap", "127.0.0.1", 7001, 8).Skip("b");
			p.Send("PlayCharacter", id).Skip("bsi");
			string token = p.S;
			int count = p.Send("LoggedInCharacterCount").I;
			// Only the game server can validate, only with the issued token, and only once, as the
			// repeat at 612 shows.
			Assert.False(p.Send("ValidateCharacter", id, token).B);
			Assert.False(gs.Send("ValidateCharacter", id, "nope").B);
			Assert.True(gs.Send("ValidateCharacter", id, token).B);
			Assert.Equal("Gina", gs.S);
			Assert.Equal(1, gs.I);
			Assert.Equal("GsMap", gs.S);
			// Passes over the remaining validation fields after name, the 1 and the map.
			gs.Skip("issssiis");
			Assert.False(gs.Send("ValidateCharacter", id, token).B);
			Assert.True(gs.Send("SyncItems", id, 2, "Gold", 5, 0, "Pistol", 1, 6, "Pistol", "", "", "", 1).B);
			// The second sync replaces the first, so the saved character holds only Gold with a
			// count of 9.
			Assert.True(gs.Send("SyncItems", id, 1, "Gold", 9, 0, "", "", "", "", 0).B);
			Assert.True(gs.Send("StartQuest", id, "RatQuest", "A", "t0").B);
			Assert.True(gs.Send("UpdateQuest", id, "RatQuest", "B", "t1").B);
			Assert.True(gs.Send("UpdateQuestTextState", id, "RatQuest", "t2").B);
			Assert.True(gs.Send("SetQuestKillCount", id, "RatQuest", 3).B);
			Assert.True(gs.Send("StartQuest", id, "BearQuest", "A", "").B);
			Assert.True(gs.Send("CompleteQuest", id, "BearQuest").B);
			Assert.True(gs.Send("SetActiveQuest", id, "RatQuest").B);
			Assert.True(gs.Send("MarkLooted", id, "Chest1").B);
			// Marking the same object looted a second time fails.
			Assert.False(gs.Send("MarkLooted", id, "Chest1").B);
			Assert.True(gs.Send("SetLocation", id, "Town").B);
			// Team state reads fail until a value is set.
			Assert.False(gs.Send("GetTeamState", id, "Door").B);
			Assert.True(gs.Send("SetTeamState", id, "Door", 2).B);
			Assert.True(gs.Send("GetTeamState", id, "Door").B);
			Assert.Equal(2, gs.I);
			Assert.Equal(1, gs.Send("GetTeamMembers", id).I);
			Assert.Equal(id, gs.I);
			// CharacterLeft is accepted only from the game server and lowers the online count by
			// one.
			Assert.False(p.Send("CharacterLeft", id).B);
			Assert.True(gs.Send("CharacterLeft", id).B);
			Assert.Equal(count - 1, p.Send("LoggedInCharacterCount").I);
		}
		// A fresh Database on the same file shows what was saved once both connections are closed.
		Character saved = new Database(db).GetCharacter(id);
		Assert.Equal("Town", saved.GetLocation());
		InventoryItem gold = Assert.Single(saved.GetItems());
		Assert.Equal(9, gold.count);
		Assert.Equal("RatQuest", saved.GetActiveQuest());
		Quest rat = saved.GetQuests().Find(q => q.name == "RatQuest");
		Assert.Equal(new object[] { "B", "t2", 3 }, new object[] { rat.state, rat.textState, rat.killCount });
		// Completing a quest stores the state "_End_".
		Assert.Equal("_End_", saved.GetQuests().Find(q => q.name == "BearQuest").state);
		Assert.True(saved.IsObjectLooted("Chest1"));
		Assert.Equal(2, saved.GetUser().GetTeam().GetState("Door"));
	}

	[Fact]
	public void ServerChoicePrefersTeammateWithRoom() {
		Team team = new Team(1, "T", "h", new Dictionary<string, int>(), false);
		Team other = new Team(2, "O", "o", new Dictionary<string, int>(), false);
		Func<int, Team, Character> make = (i, t) => new Character(i, new User(i, "u" + i, t, User.UserType.NormalUser), "c" + i, 0, "Arena",
			new List<InventoryItem>(), "", "", "", "", 0, new List<Quest>(), null, new List<string>());
		var map = new ArenaGameMap("Arena");
		// Capacities are 1, 1 and 2. full is never registered with the map, so it only serves to
		// hold characters.
		GameServer first = new GameServer("a", 1, 1), full = new GameServer("b", 2, 1), mate = new GameServer("c", 3, 2);
		map.RegisterServer(first);
		map.RegisterServer(mate);
		Character me = make(1, team);
		Assert.Same(first, map.FindServerForCharacter(me));
		// A teammate on an unregistered server does not change the choice, which stays on first.
		make(2, team).UpdateConnection(full);
		Assert.Same(first, map.FindServerForCharacter(me));
		make(3, team).UpdateConnection(mate);
		// With a teammate on mate and room left there, mate is preferred.
		Assert.Same(mate, map.FindServerForCharacter(me));
		make(4, other).UpdateConnection(mate);
		var five = make(5, other);
		five.UpdateConnection(first);
		// Trace: mate now holds 2 of 2 and first holds 1 of 1, so no server has room and the
		// result is null.
		Assert.Null(map.FindServerForCharacter(me));
		five.UpdateConnection(full);
		// Moving five to full frees first, which is chosen again.
		Assert.Same(first, map.FindServerForCharacter(me));
	}

	[Fact]
	public void ClosedServerLeavesListAndLogsOutItsPlayers() {
		int port;
		Wire gs = ServerUser(out port, Wire.NewDb()).Send("RegisterServer", "ListMap", "127.0.0.5", 7005, 8).Skip("b");
		using (var p = Registered(port, "lou")) {
			int id = NewCharacter(p, gs, "Lou", "ListMap"), mate = NewCharacter(p, gs, "Mate", "ListMap");
			int count = p.Send("PlayCharacter", id).Skip("bsis").Send("LoggedInCharacterCount").I;
			Func<bool> listed = () => {
				bool found = false;
				// The non-short-circuit & reads all three fields of every entry; && would skip
				// reads after a mismatch and misalign the rest of the reply.
				for (int n = p.Send("ActiveServerList").I; n > 0; n--)
					found |= p.S == "127.0.0.5" & p.I == 7005 & p.S == "ListMap";
				return found;
			};
			Assert.True(listed());
			gs.Dispose();
			// Polls up to 50 times at 50 ms, about 2.5 s, for the closed connection to log out its
			// player.
			for (int i = 0; i < 50 && p.Send("LoggedInCharacterCount").I == count; i++) Thread.Sleep(50);
			Assert.Equal(count - 1, p.Send("LoggedInCharacterCount").I);
			// The closed server's entry is gone, and a character on its map can no longer be
			// played.
			Assert.False(listed() || p.Send("PlayCharacter", mate).B);
		}
	}

	[Fact]
	public void ProductKeyRegistersOnce() {
		using (var w = new Wire(Wire.Start(Wire.NewDb()))) {
			// Registering a product key fails before login; after registration it succeeds once
			// and then fails.
			Assert.False(w.Send("RegisterProductKey", 1, "KEY-1").B);
			w.Send("Register", "hank", "T", "pw").Skip("bis");
			Assert.True(w.Send("RegisterProductKey", 1, "KEY-1").B);
			Assert.False(w.Send("RegisterProductKey", 1, "KEY-1").B);
		}
	}

	[Fact]
	public void FlagSolvedForWholeTeam() {
		string db = Wire.NewDb();
		new Database(db);
		Wire.Sql(db, "INSERT INTO flags (name, answer, message) VALUES ('Web1', 'flag{x}', 'Well done!')");
		int port = Wire.Start(db);
		using (var a = new Wire(port).Send("Register", "ivy", "Ivy's", "pw"))
		using (var b = new Wire(port)) {
			string hash = a.Skip("bi").S;
			b.Send("Register", "jack", hash, "pw").Skip("bis");
			Assert.False(a.Send("SubmitFlag", "Web1", "wrong").B);
			Assert.Equal("Incorrect answer.", a.S);
			// One member's correct flag marks it solved for a teammate on another connection; a
			// wrong answer returns "Incorrect answer.".
			Assert.False(b.Send("HasSolved", "Web1").B);
			Assert.True(a.Send("SubmitFlag", "Web1", "flag{x}").B);
			Assert.Equal("Well done!", a.S);
			Assert.True(b.Send("HasSolved", "Web1").B);
		}
	}

	[Fact]
	public void RegisterOverTls() {
		string pfx = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pfx");
		using (RSA key = RSA.Create(2048)) {
			var req = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			// Self-signed certificate for localhost, valid from a day before to a day after now,
			// exported as a password-protected PFX for the server.
			File.WriteAllBytes(pfx, req.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)).Export(X509ContentType.Pfx, "pw"));
		}
		int port = Wire.Start(Wire.NewDb(), "--certificate", pfx, "--password", "pw");
		using (var w = new Wire(port, s => {
			// The callback returns true for every certificate, so the self-signed one is accepted.
			var ssl = new SslStream(s, false, (a, b, c, d) => true);
			ssl.AuthenticateAsClient("localhost");
			return ssl;
		})) {
			Assert.True(w.Send("Register", "kim", "T", "pw").B);
			Assert.True(w.I > 0);
			Assert.Equal(32, w.S.Length);
		}
	}
}
