using System;
using System.IO;
using UnityEngine;
using Xunit;

// Arena, map, music, labels and effects.
public class ArenaEffectsTests {
	static LocalPlayer Enter(bool arena = false, bool spectator = false) {
		LevelTests.Enter(spectator, arena);
		return LevelTests.lp;
	}

	static Player Other(string name, int team, int kills, int assists = 0) {
		var p = Scene.Make<Player>(name, true, null, typeof(ReplicatedObject));
		p.tag = "Player";
		p.GetComponent<ReplicatedObject>().replicationName = name;
		p.arenaTeamIndex = team;
		p.arenaKills = kills;
		p.arenaAssists = assists;
		return p;
	}

	[Fact]
	public void ArenaScoresOrderRowsAndFollowTab() {
		LocalPlayer lp = Enter(true);
		lp.GetComponent<Player>().arenaKills = 2;
		Other("Bob", 0, 5); Other("Al", 0, 2, 1); Other("Cy", 2, 9); Other("Wu", 1, 1);
		ArenaScorePanel panel = lp.arenaScoresPanel;
		Scene.Frame("Update", new[] { KeyCode.Tab }, lp);
		Assert.True(panel.gameObject.activeSelf && lp.IsInMenu());
		Assert.Equal(new[] { "Bob", "Al", "[8080ff]Ann", "Wu" }, new[] { panel.blackPlayers[0].text, panel.blackPlayers[1].text, panel.blackPlayers[2].text, panel.whitePlayers[0].text });
		Assert.False(panel.blackPlayers[3].gameObject.activeSelf || panel.whitePlayers[1].gameObject.activeSelf);
		Assert.Equal(new[] { "[8080ff]Black Hats - 3", "[8080ff]4[ffffff] - White Hats", "Team Deathmatch - [8080ff]20[ffffff] points to win" }, new[] { panel.blackScore.text, panel.whiteScore.text, panel.goal.text });
		Assert.Equal("[8080ff]Black Hats: 3\n[ffffff]White Hats: 4", lp.arenaScoreText.text);
		Input.keysUp.Add(KeyCode.Tab);
		Scene.Frame("Update", new KeyCode[0], lp);
		Input.keysUp.Clear();
		Assert.False(panel.gameObject.activeSelf || lp.IsInMenu());
		ArenaState.instance.teamScores[1] = 20;
		Scene.Frame("Update", new KeyCode[0], lp);
		Assert.True(panel.gameObject.activeSelf);
	}

	[Fact]
	public void FullscreenMapClickTogglesMenuMode() {
		LocalPlayer lp = Enter();
		var map = Scene.Make<KGFMapSystem>("Map", true, null, typeof(KGFMapNGUIFullscreen));
		map.SendMessage("OnClick");
		Assert.True(map.GetFullscreen() && map.GetModeStatic() && lp.IsInMenu());
		map.SendMessage("OnClick");
		Assert.False(map.GetFullscreen() || map.GetModeStatic() || lp.IsInMenu());
	}

	[Fact]
	public void DynamicMusicWaitsThenFollowsEnemiesAndBoss() {
		LocalPlayer lp = Enter();
		Scene.Make<AudioController>("Audio");
		var level = Scene.Make<DynamicMusicGameLevel>("Level");
		level.tag = "GameLevel";
		level.musicName = "Calm";
		level.mediumActionMusicName = "Medium";
		level.highActionMusicName = "High";
		level.bossMusicName = "Boss";
		level.SendMessage("Start");
		Assert.Equal("Calm", GameState.currentMusic);
		Action<float, string> after = (seconds, music) => {
			Time.deltaTime = seconds;
			level.SendMessage("Update");
			Assert.Equal(music, AudioController.GetCurrentMusic().audioID);
		};
		lp.OnEnemyTargeting();
		after(5, "Calm");
		after(1.1f, "Medium");
		lp.OnEnemyTargeting();
		lp.OnEnemyTargeting();
		after(5, "Medium");
		after(1.1f, "High");
		level.StartBoss();
		after(6.1f, "Boss");
		level.EndBoss();
		for (int i = 0; i < 3; i++) lp.OnEnemyLost();
		after(6.1f, "Calm");
	}

	[Fact]
	public void LabelsShowLevelTextAndAd() {
		Scene.New();
		var level = Scene.Make<GameLevel>("Level");
		level.tag = "GameLevel";
		level.levelName = "Dark Cave";
		var name = Scene.Make<MapNameLabel>("Name", true, null, typeof(UILabel));
		name.SendMessage("Start");
		Assert.Equal("Dark Cave", name.GetComponent<UILabel>().text);
		var background = Scene.Make<BackgroundLabel>("Background", true, null, typeof(UILabel));
		background.data = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Wëlcome"));
		background.SendMessage("Start");
		Assert.Equal("Wëlcome", background.GetComponent<UILabel>().text);
		string file = Path.GetTempFileName();
		File.WriteAllBytes(file, new byte[] { 137, 80, 78, 71 });
		var ad = Scene.Make<Advertisement>("Ad", true, null, typeof(UITexture), typeof(AdDownload));
		ad.GetComponent<AdDownload>().url = new Uri(file).AbsoluteUri;
		ad.SendMessage("Start");
		for (int i = 0; i < 100 && ad.GetComponent<UITexture>().mainTexture == null; i++) { System.Threading.Thread.Sleep(10); ad.SendMessage("Update"); }
		Assert.Equal(4, ((Texture2D)ad.GetComponent<UITexture>().mainTexture).data.Length);
	}

	[Fact]
	public void EffectsTurnLightAnimateAndSelect() {
		Scene.New();
		var planet = Scene.Make<SU_Planet>("Planet");
		planet.planetRotation = new Vector3(0, 10, 0);
		planet.SendMessage("Start");
		Time.deltaTime = 2;
		planet.SendMessage("Update");
		Assert.Equal(20, planet.transform.rotation.eulerAngles.y, 3);
		var impact = Scene.Make<SU_LaserImpact>("Impact", true, null, typeof(ParticleEmitter));
		var light = Scene.Make<Light>("light", true, impact.gameObject);
		impact.SendMessage("Start");
		impact.particleEmitter.particleCount = 25;
		impact.SendMessage("Update");
		Assert.Equal(new[] { 5f, 0.5f }, new[] { light.transform.position.y, light.intensity });
		var preview = Scene.Make<ScriptTestAnimation>("Preview");
		preview.baseModel.AddComponent<Animation>();
		preview.anim = new AnimationClip[10];
		preview.pixelOffset = new Vector2[11];
		for (int i = 0; i < 11; i++) preview.pixelOffset[i] = new Vector2(0.1f, 0.05f * Math.Max(i, 1));
		for (int i = 0; i < 10; i++) preview.anim[i] = new AnimationClip { name = "clip" + i };
		Input.mousePosition = new Vector3(110, Screen.height - 0.2f * Screen.height - 5);
		Scene.Frame("OnGUI", new[] { KeyCode.Mouse0 }, preview);
		Assert.True(preview.baseModel.animation.IsPlaying("clip3"));
		Assert.Same(Scene.Make<SelectOnEnable>("Select").target, UICamera.selectedObject);
	}

	[Fact]
	public void SpectatorFollowsALivingPlayer() {
		LocalPlayer lp = Enter(false, true);
		lp.GetComponent<Player>().health = 0;
		Player bob = Other("Bob", 0, 0);
		bob.transform.position = new Vector3(0, 0, 100);
		Time.deltaTime = 5.1f;
		lp.SendMessage("Update");
		Assert.Equal(new Vector3(0, 1, 96), lp.transform.position);
		bob.transform.position = new Vector3(0, 0, 200);
		Time.deltaTime = 0.1f;
		lp.SendMessage("Update");
		Assert.Equal(97.5f, lp.transform.position.z, 3);
		UnityEngine.Object.Destroy(bob.gameObject);
		Other("Cy", 1, 0).transform.position = new Vector3(50, 0, 0);
		Time.deltaTime = 5;
		lp.SendMessage("Update");
		Assert.Equal(new Vector3(50, 1, -4), lp.transform.position);
	}
}
