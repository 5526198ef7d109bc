using UnityEngine;
using Xunit;

public class LevelTests {
	[Fact]
	public void PlayOfflineLoadsStartingCave() {
		Scene.New();
		var menu = Scene.Make<Transform>("Menu");
		var button = Scene.Make<PlayOfflineButton>("Play", true, menu.gameObject);
		button.loadingPanel.SetActive(false);
		button.SendMessage("OnClick");
		Assert.Equal("Player", GameState.localPlayerInfo.name);
		Assert.Equal("StartingCave", Application.loadedLevelName);
		Assert.False(menu.gameObject.activeSelf);
		Assert.True(button.loadingPanel.activeSelf);
	}
}
