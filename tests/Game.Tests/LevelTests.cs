using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The local player in the level, with the game-server stand-in.
public class LevelTests {
	internal static LocalPlayer lp;
	static Player me;

	internal static void Enter(bool spectator = false, bool arena = false) {
		Scene.New();
		GameState.isSpectator = spectator;
		GameState.isArena = arena;
		Scene.Make<Entrance>("Entrance").transform.position = new Vector3(7, 1, 3);
		Scene.Make<ArenaState>("Arena").teamScores = new[] { 3, 4 };
		Time.deltaTime = 0.02f;
		GameState.localPlayerInfo.name = "Ann";
		lp = Scene.Player();
		me = lp.GetComponent<Player>();
		lp.blackTexture = lp.damageFlashTexture = new Texture();
		lp.SendMessage("Start");
	}

	static vp_FPCamera Cam { get { return lp.transform.Find("FPSCamera").GetComponent<vp_FPCamera>(); } }

	static void Key(params KeyCode[] keys) { Scene.Frame("Update", keys, lp); }

	[Fact]
	public void PlayOfflineLoadsStartingCave() {
		Scene.New();
		var menu = Scene.Make<Transform>("Menu");
		var button = Scene.Make<PlayOfflineButton>("Play", true, menu.gameObject);
		button.SendMessage("OnClick");
		Assert.Equal("Player", GameState.localPlayerInfo.name);
		Assert.Equal("StartingCave", Application.loadedLevelName);
		Assert.False(menu.gameObject.activeSelf);
		Assert.True(button.loadingPanel.activeSelf);
	}

	[Fact]
	public void EnteringShowsQuestFadesInOrSpectates() {
		Scene.New();
		var quest = new Quest { name = "Rats", displayName = "Rat Trouble" };
		var kill = new KillObjective { name = "A", displayName = "Kill rats", targetMapName = "Cave", enemyName = "Rat" };
		quest.objectives.Add(kill);
		GameState.GetQuestManager().quests.Add(quest);
		Application.loadedLevelName = "Cave";
		foreach (int count in new[] { 5, 0 }) {
			Enter();
			kill.targetCount = count;
			GameState.localQuestState.SetQuestState("Rats", "A");
			GameState.localQuestState.currentQuest = "Rats";
			GameState.localQuestState.currentQuestKillCount = 2;
			foreach (int health in new[] { 5, 0, 5 }) {
				var rat = Scene.Make<Enemy>("Rat");
				rat.tag = "Enemy";
				rat.enemyName = rat.name;
				rat.health = health;
			}
			Object.FindObjectsOfType(typeof(Enemy)).Cast<Enemy>().Last().enabled = false;
			lp.SendMessage("Start");
			Assert.Same(me, GameState.localQuestState.owner);
			Assert.Equal("Rat Trouble", lp.questName.text);
			Assert.Equal(count == 5 ? "Kill rats (2/5)" : "Kill rats (1 remaining)", lp.questText.text);
		}
		Time.deltaTime = 0.5f;
		lp.SendMessage("Update");
		GUI.drawn.Clear();
		lp.SendMessage("OnGUI");
		Assert.Equal(0.5f, GUI.drawn.Last().Value.a);
		Enter(true);
		Assert.False(lp.gamePanel.activeSelf || me.enabled || lp.GetComponent<vp_FPInput>().enabled);
		Assert.True(lp.spectatorPanel.activeSelf && lp.spectatorCamera.gameObject.activeSelf);
		Assert.Equal(7, lp.transform.position.x);
	}

	[Fact]
	public void HudShowsHealthAmmoDamageAndCountdown() {
		Enter();
		me.health = -5;
		me.ammo = 20;
		Key();
		Assert.Equal("0", lp.healthLabel.GetComponent<UILabel>().text);
		Assert.Equal("20", lp.ammoLabel.GetComponent<UILabel>().text);
		me.clipSize = 6;
		me.clip = 3;
		Key();
		Assert.Equal("3[808080] / 20", lp.ammoLabel.GetComponent<UILabel>().text);
		me.health = 100;
		lp.OnUpdateHealth(70);
		Time.deltaTime = 0;
		GUI.drawn.Clear();
		lp.SendMessage("OnGUI");
		Assert.Equal(0.3f, GUI.drawn.First(d => d.Key == lp.damageFlashTexture).Value.a, 3);
		lp.OnUpdateCountdown(125, "Boss fight");
		Assert.Equal("2:05", lp.countdownLabel.GetComponent<UILabel>().text);
		Assert.Equal("Boss fight", lp.countdownSubtextLabel.GetComponent<UILabel>().text);
		lp.OnUpdateCountdown(-1, "");
		Assert.False(lp.countdownLabel.activeSelf || lp.countdownSubtextLabel.activeSelf);
	}

	[Fact]
	public void MenusNestAndChatOpensSendsAndHides() {
		Enter();
		lp.EnterMenu();
		lp.EnterMenu();
		lp.ExitMenu();
		Assert.False(lp.gamePanel.activeSelf);
		lp.ExitMenu();
		Assert.True(lp.gamePanel.activeSelf && Screen.lockCursor);
		var pause = Scene.Make<PauseButton>("Pause", true, lp.gameObject);
		var resume = Scene.Make<ResumeGameButton>("Resume", true, lp.gameObject);
		lp.inGameMenu.SetActive(false);
		resume.menuPanel = pause.inGameMenu = lp.inGameMenu;
		resume.localPlayer = lp.gameObject;
		pause.SendMessage("OnClick");
		Assert.True(pause.inGameMenu.activeSelf && lp.IsInMenu());
		Time.deltaTime = 0.05f;
		Scene.Frame("Update", new[] { KeyCode.Escape }, resume);
		Assert.True(lp.IsInMenu());
		Scene.Frame("Update", new[] { KeyCode.Escape }, resume, resume);
		Assert.False(pause.inGameMenu.activeSelf || lp.IsInMenu());
		float y = lp.chatText.transform.localPosition.y;
		Key(KeyCode.T);
		Assert.True(lp.chatInput.gameObject.activeSelf && !lp.GetComponent<vp_FPInput>().AllowGameplayInput);
		Assert.Equal(new object[] { y + 40, 15 }, new object[] { lp.chatText.transform.localPosition.y, lp.chatText.maxLineCount });
		lp.EnterInGameMenu();
		Assert.False(lp.chatInput.gameObject.activeSelf || lp.inGameMenu.activeSelf);
		Key(KeyCode.Return);
		lp.chatInput.text = "hello";
		Key(KeyCode.Return);
		Assert.EndsWith("\nAnn: hello", lp.chatText.text);
		Assert.Equal(y, lp.chatText.transform.localPosition.y);
		FieldInfo last = typeof(LocalPlayer).GetField("lastChatMessage", BindingFlags.NonPublic | BindingFlags.Instance);
		last.SetValue(lp, DateTime.Now.AddSeconds(-5));
		Key();
		Assert.True(lp.chatText.gameObject.activeSelf);
		last.SetValue(lp, DateTime.Now.AddSeconds(-70));
		Key();
		Assert.False(lp.chatText.gameObject.activeSelf);
		lp.EnterInGameMenu();
		Assert.True(lp.inGameMenu.activeSelf && lp.IsInMenu());
		Enter(true);
		lp.OnChatMessage("hi");
		Assert.EndsWith("\nhi", lp.spectatorChatText.text);
		Assert.DoesNotContain("hi", lp.chatText.text);
	}

	[Fact]
	public void HotkeysOpenAndCloseMapPanelsAndFlag() {
		Enter();
		var map = Scene.Make<KGFMapSystem>("Map");
		lp.EnterMenu();
		Key(KeyCode.M);
		Assert.False(map.GetFullscreen());
		lp.ExitMenu();
		Key(KeyCode.M);
		Assert.True(map.GetFullscreen() && map.GetModeStatic() && lp.IsInMenu());
		Key(KeyCode.M);
		Assert.False(map.GetFullscreen() || lp.IsInMenu());
		var panels = new Component[] { lp.inventoryScreen, lp.gearStorePanel, lp.questListPanel, lp.topScoresPanel };
		var keys = new[] { KeyCode.I, KeyCode.P, KeyCode.J, KeyCode.Tab };
		for (int i = 0; i < 4; i++) {
			Key(keys[i]);
			Assert.True(panels[i].gameObject.activeSelf && lp.IsInMenu());
			Input.keysUp.Add(KeyCode.Tab);
			Key(i == 3 ? KeyCode.None : keys[i]);
			Input.keysUp.Clear();
			Assert.False(panels[i].gameObject.activeSelf || lp.IsInMenu());
		}
		var flag = Scene.Make<PVPFlag>("Flag");
		Key(KeyCode.V);
		flag.SendMessage("Update");
		Assert.True(me.pvpEnabled && flag.flag.activeSelf);
	}

	[Fact]
	public void WeaponsFireReloadSwitchZoomAndFlash() {
		Enter();
		var events = lp.GetComponent<vp_FPPlayerEventHandler>();
		lp.GetComponent<vp_FPWeaponHandler>().weapons.AddRange(new[] { "Pistol", "Boomstick" });
		me.clipSize = 3;
		me.ammo = 4;
		Assert.False(events.DepleteAmmo.Try());
		Assert.True(events.Reload.Active && me.clip == 3 && me.ammo == 1);
		me.clip = 1;
		Assert.False(events.DepleteAmmo.Try());
		Time.deltaTime = 1;
		Key();
		Assert.True(events.DepleteAmmo.Try());
		me.currentWeapon = "Boomstick";
		me.ammo = 5;
		Scene.Make<ReloadButton>("Reload", true, lp.gameObject).SendMessage("OnClick");
		for (int i = 0; i < 3; i++) Key();
		Assert.Equal(new[] { 3, 3 }, new[] { me.clip, me.ammo });
		me.clip = 0;
		Assert.False(events.DepleteAmmo.Try() || lp.OnSetWeaponBySlot(1));
		me.inventory.primaryWeaponName = "Pistol";
		me.inventory.SetCountForItem("Pistol", 1);
		Assert.True(lp.OnSetWeaponBySlot(0) && lp.OnSetWeaponBySlot(1) && events.DepleteAmmo.Try());
		Assert.False(events.SetWeapon.TryStart(2));
		Assert.True(events.SetWeapon.TryStart(1));
		me.currentWeapon = "SniperRifle";
		events.Zoom.TryStart();
		Assert.True(events.IsStateEnabled("SniperZoom") && !lp.weaponCamera.activeSelf);
		events.Zoom.Stop();
		Assert.True(!events.IsStateEnabled("SniperZoom") && lp.weaponCamera.activeSelf);
		var aim = Scene.Make<AimButton>("Aim", true, lp.gameObject);
		aim.SendMessage("OnClick");
		Assert.True(aim.inputObject.AimRequest);
		var flash = Scene.Make<vp_MuzzleFlash>("Flash");
		lp.OnShowMuzzleFlash(flash.gameObject);
		Assert.Equal(1, flash.alpha);
		GameState.isArena = true;
		ArenaState.instance.teamScores[0] = 20;
		Assert.False(events.DepleteAmmo.Try());
	}

	[Fact]
	public void DeathRespawnAndArenaRespawn() {
		Enter();
		lp.transform.position = new Vector3(1, 2, 3);
		lp.deathPanel.SetActive(false);
		lp.Die();
		Assert.True(lp.deathPanel.activeSelf && lp.IsInMenu());
		Assert.False(lp.mapPanel.activeSelf || lp.mapObject.activeSelf || lp.playerCamera.activeSelf);
		Assert.Equal(3, GameObject.Find("deathCamera(Clone)").transform.position.y);
		var respawn = Scene.Make<RespawnButton>("Respawn", true, lp.deathPanel);
		respawn.player = lp.gameObject;
		me.health = 0;
		respawn.SendMessage("OnClick");
		Assert.True(me.health == 100 && lp.gamePanel.activeSelf && lp.playerCamera.activeSelf && !lp.deathPanel.activeSelf);
		Assert.Null(GameObject.Find("deathCamera(Clone)"));
		GameState.isArena = true;
		ArenaState.instance.teamScores[1] = 20;
		lp.Die();
		respawn.SendMessage("Update");
		Assert.False(lp.deathPanel.activeSelf || lp.IsInMenu());
	}

	[Fact]
	public void LeavingThroughTheSky() {
		foreach (string run in new[] { "Town", "Space", "dead" }) {
			Enter();
			Application.loadedLevelName = run == "Space" ? "Space" : "Town";
			GameState.newMapName = null;
			me.health = run == "dead" ? 0 : 100;
			lp.transform.position = new Vector3(0, 601, 0);
			Key();
			Assert.Equal(run == "dead" ? null : run == "Town" ? "Space" : "Town", GameState.newMapName);
			Assert.Equal(run == "dead" ? "Town" : "LoadingScreen", Application.loadedLevelName);
		}
	}

	[Fact]
	public void WineSwaysTheCameraForItsTime() {
		Enter();
		lp.OnUseAccessory("Wine", "", 5, 3);
		Time.deltaTime = 0.5f;
		for (int i = 0; i < 6; i++) { lp.SendMessage("FixedUpdate"); Key(); }
		float yaw = Cam.Yaw;
		Key();
		Assert.True(yaw != 0 && yaw == Cam.Yaw);
	}

	[Fact]
	public void InteractPromptAndMapIcons() {
		Enter();
		var door = Scene.Make<vp_Interactable>("Door", true, null, typeof(LevelTransition));
		door.InteractText = "enter";
		door.GetComponent<LevelTransition>().levelDescription = "The Town";
		var events = lp.GetComponent<vp_FPPlayerEventHandler>();
		events.HUDInteractEnable.Send(door);
		Assert.Equal("Press 'F' to enter", lp.interactLabel.GetComponent<UILabel>().text);
		Assert.Equal("The Town", lp.enterMapNameLabel.GetComponent<UILabel>().text);
		events.HUDInteractDisable.Send();
		Assert.False(lp.interactLabel.activeSelf || lp.enteringLabel.activeSelf || lp.enterMapNameLabel.activeSelf);
		var other = Scene.Make<Player>("Bob");
		var icon = other.mapIcon.AddComponent<KGFMapIcon>();
		GameState.localPlayerInfo.teamName = other.team = "Blue";
		lp.OnUpdatePlayerMapIcon(other, "Bob");
		Assert.True(icon.GetIsVisible() && icon.GetToolTipText() == "Bob" && icon.GetColor().b == 1);
		GameState.isArena = true;
		other.arenaTeamIndex = 1;
		other.health = 0;
		lp.OnUpdatePlayerMapIcon(other, "Bob");
		Assert.True(!icon.GetIsVisible() && icon.GetColor().r == 1);
	}

	[Fact]
	public void MusicSoundAndResetPosition() {
		Enter();
		lp.OnPlayMusic("Cave");
		Assert.Null(GameState.currentMusic);
		Scene.Make<AudioController>("Audio");
		lp.OnPlayMusic("Cave");
		AudioObject music = AudioController.GetCurrentMusic();
		lp.OnPlayMusic("Cave");
		Assert.True(music.audioID == "Cave" && AudioController.GetCurrentMusic() == music);
		lp.transform.position = new Vector3(4, 0, 0);
		lp.OnPlaySound("Boom", lp.transform);
		Assert.Equal(4, AudioController.GetPlayingAudioObjects().Last().position.x);
		lp.transform.rotation = Quaternion.Euler(0, 90, 0);
		Cam.Pitch = 30;
		lp.ResetPosition();
		Assert.Equal(new[] { 0f, 90f }, new[] { Cam.Pitch, (float)Math.Round(Cam.Yaw) });
	}
}
