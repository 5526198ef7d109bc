using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The local player in the level, with the game-server stand-in.
public class LevelTests {
	static LocalPlayer lp;
	static Player me;

	static void Enter(bool spectator = false) {
		Scene.New();
		GameState.isSpectator = spectator;
		if (spectator) Scene.Make<Entrance>("Entrance").transform.position = new Vector3(7, 1, 3);
		Time.deltaTime = 0.02f;
		GameState.localPlayerInfo.name = "Ann";
		lp = Scene.Player();
		me = lp.GetComponent<Player>();
		lp.blackTexture = lp.damageFlashTexture = new Texture();
		lp.SendMessage("Start");
	}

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
		var kill = new KillObjective { name = "A", displayName = "Kill rats", targetCount = 5 };
		quest.objectives.Add(kill);
		GameState.GetQuestManager().quests.Add(quest);
		Application.loadedLevelName = "Cave";
		foreach (int count in new[] { 5, 0 }) {
			Enter();
			kill.targetCount = count;
			kill.targetMapName = "Cave";
			kill.enemyName = "Rat";
			GameState.localQuestState.SetQuestState("Rats", "A");
			GameState.localQuestState.currentQuest = "Rats";
			GameState.localQuestState.currentQuestKillCount = 2;
			foreach (int health in new[] { 5, 0, 5 }) {
				var rat = Scene.Make<Enemy>("Rat");
				rat.tag = "Enemy";
				rat.enemyName = "Rat";
				rat.health = health;
			}
			Object.FindObjectsOfType(typeof(Enemy)).Cast<Enemy>().Last().enabled = false;
			lp.SendMessage("Start");
			Assert.Same(GameState.localPlayerInventory, me.inventory);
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
		Assert.False(lp.gamePanel.activeSelf || me.enabled || lp.GetComponent<vp_FPInput>().enabled || lp.GetComponent<vp_FPWeaponHandler>().enabled);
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
}
