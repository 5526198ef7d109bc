/*
 * Drives the client's UI scripts against a master server started in the same process. Each test
 * builds objects with Scene, starts a server on a fresh database through Wire, then sends Unity
 * messages and checks panels, labels and GameState. Start must come before Connect: the database
 * and any flag rows exist before the server takes its port. Connect calls Scene.New, so objects
 * made before it are destroyed. The tests share static state (GameState,
 * Server::Database.Instance, Time, Application), so they depend on tests not running in parallel
 * and on Scene.New resetting that state.
 */
extern alias Server;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// The master server's start, for Wire.Start.
public static class Program {
	/// <summary>
	/// The field binds the server assembly's entry point through the Server alias; callers invoke
	/// it like a method, passing command-line arguments as a string array.
	/// </summary>
	public static System.Action<string[]> Main = Server::Program.Main;
}

// The client's scripts against the real master server, run in-process on a free loopback port.
public class MasterServerClientTests {
	/// <summary>
	/// Constructs Server::Database on the new file before any SQL runs, the same order
	/// FlagSolvedForWholeTeam uses, then returns the port of a server started in the given
	/// registration mode.
	/// </summary>
	static int Start(string flagSql = null, string registration = "open") {
		string db = Wire.NewDb();
		new Server::Database(db);
		if (flagSql != null) Wire.Sql(db, flagSql);
		return Wire.Start(db, "--registration", registration);
	}

	/// <summary>
	/// Resets the scene, then connects GameState to the loopback server; the callback asserts that
	/// the connection succeeded.
	/// </summary>
	static void Connect(int port) {
		Scene.New();
		GameState.ConnectToMasterServer("127.0.0.1", port, (ok, msg) => Assert.True(ok));
	}

	[Fact]
	public void MainMenuStartSlowsAnimationAndPlaysMenuMusicOnce() {
		Scene.New();
		Scene.Make<AudioController>("Audio");
		// Made inactive so the Animation and its clip are in place before the object first becomes
		// active.
		var menu = Scene.Make<MainMenu>("Menu", false, null, typeof(Animation));
		menu.anim = menu.GetComponent<Animation>();
		menu.anim.AddClip(new AnimationClip(), "Fly");
		menu.gameObject.SetActive(true);
		var apply = Scene.Make<ApplySettingsButton>("Apply");
		apply.dialog.musicToggle.value = false;
		// Applying settings with the music toggle off disables music before Start runs. The test
		// still expects "Menu Music" to become current.
		apply.SendMessage("OnClick");
		menu.SendMessage("Start");
		foreach (AnimationState s in menu.anim) Assert.Equal(0.1f, s.speed);
		Assert.False(AudioController.IsMusicEnabled());
		AudioObject music = AudioController.GetCurrentMusic();
		Assert.Equal("Menu Music", music.audioID);
		// A second Start must not replace the current music, which is checked by reference
		// identity.
		menu.SendMessage("Start");
		Assert.Same(music, AudioController.GetCurrentMusic());
	}

	[Fact]
	public void ConnectPanelShowsRulesOrError() {
		// Each registration mode gets its own scene and its own server on a fresh database.
		foreach (string registration in new[] { "open", "closed" }) {
			Scene.New();
			var panel = Scene.Make<MasterServerConnectPanel>("Connect");
			var apply = Scene.Make<ApplySettingsButton>("Apply");
			apply.dialog.hostInput.text = "127.0.0.1";
			apply.dialog.portInput.text = Start(null, registration).ToString();
			apply.SendMessage("OnClick");
			panel.Connect();
			// A successful Connect hides the connect panel and shows the rules panel.
			Assert.True(panel.rulesPanel.activeSelf && !panel.gameObject.activeSelf);
			// The register button shows only when registration is open, and the web button only
			// when it is closed.
			Assert.Equal(registration == "open", panel.registerButton.activeSelf);
			Assert.Equal(registration == "closed", panel.webButton.activeSelf);
			panel.rulesPanel.SetActive(false);
			panel.gameObject.SetActive(true);
			// Connecting again while already connected still reopens the rules panel.
			panel.Connect();
			Assert.True(panel.rulesPanel.activeSelf);
			var lost = Scene.Make<MasterServerErrorPanel>("Error", false);
			GameState.masterServer.Close();
			// After Close, the next request is expected to show the error panel and clear
			// GameState.masterServer.
			GameState.masterServer.HasSolved("Web1", s => { });
			Assert.True(lost.gameObject.activeSelf && GameState.masterServer == null);
			panel.Connect();
			Assert.True(GameState.IsMasterServerConnected());
		}
		Scene.New();
		var down = Scene.Make<MasterServerConnectPanel>("Connect");
		// Port 1 is expected to refuse, so the error panel reports it and the connect panel hides.
		down.port = 1;
		down.Connect();
		Assert.StartsWith("Could not connect", down.errorPanel.messageLabel.text);
		Assert.False(down.gameObject.activeSelf);
	}

	[Fact]
	public void RegisterButtonShowsEachOutcome() {
		Connect(Start());
		var form = Scene.Make<Transform>("Form");
		var button = Scene.Make<RegisterButton>("Register", true, form.gameObject);
		GameObject[] panels = { button.invalidPanel, button.passwordsDoNotMatchPanel, button.successPanel, button.serverErrorPanel };
		// Resets every outcome panel, fills the form and clicks. The form must hide, and First
		// returns the one active panel; it throws if no panel is active.
		System.Func<string, string, GameObject> click = (pw1, pw2) => {
			foreach (GameObject p in panels) p.SetActive(false);
			form.gameObject.SetActive(true);
			button.username.text = "lee";
			button.team.text = "Lee's";
			button.password1.text = pw1;
			button.password2.text = pw2;
			button.SendMessage("OnClick");
			Assert.False(form.gameObject.activeSelf);
			return panels.First(p => p.activeSelf);
		};
		Assert.Same(button.invalidPanel, click("", ""));
		Assert.Same(button.passwordsDoNotMatchPanel, click("a", "b"));
		Assert.Same(button.successPanel, click("a", "a"));
		Assert.EndsWith("\n(Click to copy)", button.successHashLabel.text);
		Assert.Equal("Lee's", GameState.localPlayerInfo.teamName);
		// Registering the same username again reports through the invalid panel, not the
		// server-error panel.
		Assert.Same(button.invalidPanel, click("a", "a"));
		GameState.masterServer.Close();
		Assert.Same(button.serverErrorPanel, click("a", "a"));
	}

	[Fact]
	public void CharacterNameInputShowsStatus() {
		int port = Start();
		// The taken name is created directly in the server's database, which needs Start to have
		// run first.
		Server::Database.Instance.CreateCharacter(Server::Database.Instance.CreateUser("u", "T", "pw"), "Taken One", 0);
		Connect(port);
		var input = Scene.Make<CharacterNameInput>("Name", true, null, typeof(UIInput));
		foreach (var c in new[] { new[] { "Free One", "Valid" }, new[] { "Taken One", "Taken" }, new[] { "bad!", "Invalid" } }) {
			input.GetComponent<UIInput>().text = c[0];
			input.SendMessage("Update");
			Assert.Equal(c[1], input.statusText.text);
			// The green channel is 1 only for "Valid"; "Taken" and "Invalid" both use 0.5.
			Assert.Equal(c[1] == "Valid" ? 1f : 0.5f, input.statusText.color.g);
		}
	}

	[Fact]
	public void OnlineCountFollowsPlayedCharacters() {
		int port = Start();
		Connect(port);
		var label = Scene.Make<OnlineUserCountLabel>("Online", false, null, typeof(UILabel));
		var db = Server::Database.Instance;
		// The label is read on activation, so it is toggled off and on around each check. After
		// the first check one character logs in, giving "1 player online" in the singular.
		foreach (string text in new[] { "0 players online", "1 player online" }) {
			label.gameObject.SetActive(true);
			Assert.Equal(text, label.GetComponent<UILabel>().text);
			label.gameObject.SetActive(false);
			// text[0] is '0' or '1', which keeps the user and character names unique across the
			// two iterations.
			db.GetCharacter(db.CreateCharacter(db.CreateUser("p" + text[0], "T", "pw"), "C" + text[0], 0)).LogIn();
		}
	}

	[Fact]
	public void ProductKeyDialogRefusesEveryKey() {
		Scene.New();
		LocalPlayer lp = Scene.Player();
		var dialog = Scene.Make<ProductKeyDialog>("Key", false);
		dialog.Show();
		Assert.True(lp.IsInMenu());
		dialog.productKey.text = "AAAA-BBBB-CCCC-DDDD";
		// Any key is rejected: the dialog closes, the error shows, and the player leaves the menu.
		dialog.SendMessage("OnAccept");
		Assert.Equal("Invalid product key.", dialog.errorDialog.messageLabel.text);
		Assert.False(dialog.gameObject.activeSelf);
		Assert.False(lp.IsInMenu());
		dialog.errorDialog.gameObject.SetActive(false);
		dialog.Show();
		dialog.SendMessage("OnCancel");
		Assert.False(dialog.errorDialog.gameObject.activeSelf);
		Assert.False(lp.IsInMenu());
	}

	[Fact]
	public void ChallengeAnswersGoToMasterServer() {
		Connect(Start("INSERT INTO flags (name, answer, message) VALUES ('Web1', 'flag{x}', 'Well done!')"));
		// A registered user is needed so that the submission and the solved check have a team to
		// record against.
		GameState.masterServer.Register("mia", "Mia's", "pw", (ok, id, hash) => Assert.True(ok));
		LocalPlayer lp = Scene.Player();
		QuestTextDialog dialog = lp.challengeText;
		var submit = Scene.Make<AnswerSubmitButton>("Submit", true, dialog.gameObject);
		var text = Scene.Make<NPCQuestText>("Challenge");
		text.textType = NPCQuestText.NPCQuestTextType.WebFlag;
		text.targetName = "Web1";
		text.text = "Find the flag.";
		foreach (string answer in new[] { "wrong", "flag{x}" }) {
			lp.OnQuestText(Scene.Make<NPC>("Sphinx"), text);
			Assert.True(dialog.gameObject.activeSelf);
			Assert.True(dialog.answer.gameObject.activeSelf);
			dialog.answer.text = answer;
			// The wrong answer is submitted through the Return key in a frame, and the right one
			// through OnClick, so both submit paths are covered.
			if (answer == "wrong") Scene.Frame("Update", new[] { KeyCode.Return }, submit); else submit.SendMessage("OnClick");
			Assert.False(dialog.gameObject.activeSelf);
			Assert.Equal(answer == "wrong" ? "Incorrect answer." : "Well done!", dialog.errorDialog.messageLabel.text);
		}
		lp.OnQuestText(Scene.Make<NPC>("Sphinx"), text);
		// Once solved, reopening the challenge appends "Already solved!" and hides the answer
		// field.
		Assert.EndsWith("Already solved!", dialog.contentsLabel.text);
		Assert.False(dialog.answer.gameObject.activeSelf);
	}

	[Fact]
	public void SpectatorPicksAServerThenFadesOut() {
		Connect(Start());
		GameState.isSpectator = true;
		Scene.Make<Entrance>("Entrance");
		var server = new Server::GameServer("10.0.0.7", 7777, 8);
		foreach (bool registered in new[] { false, true }) {
			if (registered) Server::ClientHandler.GetMap("Snow").RegisterServer(server);
			Application.loadedLevelName = "Town";
			LocalPlayer lp = Scene.Player();
			lp.SendMessage("Start");
			// A large deltaTime over three Updates moves the spectator on. It is reset to 0.02 so
			// later code sees a normal frame time.
			Time.deltaTime = 31;
			for (int i = 0; i < 3; i++) lp.SendMessage("Update");
			Time.deltaTime = 0.02f;
			// With no registered server, the host stays null but a map name is still chosen; with
			// one, host, port and map come from it.
			Assert.Equal(registered ? "10.0.0.7" : null, GameState.newSpectatorHost);
			if (registered) Assert.Equal(new object[] { 7777, "Snow" }, new object[] { GameState.newSpectatorPort, GameState.newMapName });
			else Assert.NotNull(GameState.newMapName);
			Assert.Equal("SpectatorLoadingScreen", Application.loadedLevelName);
			Object.Destroy(lp.gameObject);
		}
		// The map is reached through a static call, so its server is removed to keep it out of
		// later tests.
		Server::ClientHandler.GetMap("Snow").RemoveServer(server);
	}
}
