using UnityEngine;

/// <summary>
/// A level: its name, its music, and how many enemies target the player.
/// </summary>
public class GameLevel : MonoBehaviour
{
	public string levelName;
	public string musicName;
	public int currentEnemies;

	// Entering the level starts its music.
	void Start()
	{
		if (AudioController.DoesInstanceExist())
		{
			AudioController.PlayMusic(musicName);
			GameState.currentMusic = musicName;
		}
	}

	// A plain level keeps its one track.
	protected virtual void UpdateMusic()
	{
		if (LocalPlayerEvents.instance != null)
		{
			LocalPlayerEvents.instance.OnPlayMusic(musicName);
		}
	}

	public virtual void StartBoss()
	{
	}

	public virtual void EndBoss()
	{
	}

	public void OnEnemyTargeting()
	{
		currentEnemies++;
		UpdateMusic();
	}

	public void OnEnemyLost()
	{
		if (currentEnemies > 0)
		{
			currentEnemies--;
		}
		UpdateMusic();
	}
}
