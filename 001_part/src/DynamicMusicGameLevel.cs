/*
 * Switches level music between calm, medium-action, high-action and boss tracks based on the boss
 * flag and the enemy count. When UpdateMusic picks a new state, it plays that track at the current
 * track's audio time and locks switching for six seconds. Update counts the lock down and checks
 * again once it ends. StartBoss and EndBoss set the flag and check again.
 */
using UnityEngine;

public class DynamicMusicGameLevel : GameLevel
{
	public string mediumActionMusicName;
	public string highActionMusicName;
	public string bossMusicName;
	public int highActionEnemies = 3;

	bool boss = false;
	/// <summary>
	/// Starts locked, so no switch can happen during the first six seconds. Calls made while locked
	/// are dropped, and Update's single check when the lock ends catches up.
	/// </summary>
	bool preventMusicChange = true;

	float preventMusicChangeTimer = 6f;

	enum MusicState { CalmMusic, MediumMusic, HighMusic, BossMusic };
	/// <summary>
	/// Defaults to CalmMusic, so a level with no enemies plays nothing new when the first lock
	/// ends.
	/// </summary>
	MusicState musicState;

	void Update () {
		if (preventMusicChange) {
			preventMusicChangeTimer -= Time.deltaTime;
			if(preventMusicChangeTimer < 0) {
				preventMusicChange = false;
				UpdateMusic();
			}
		}
	}

	protected override void UpdateMusic() {
		if (preventMusicChange)
			return;

		// The boss state overrides the enemy count until EndBoss clears it.
		if (boss) {
			if (musicState != MusicState.BossMusic) {
				musicState = MusicState.BossMusic;
				// Fade out the current music, fade in the boss music
				if(SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
					AudioController.PlayMusic(bossMusicName, 1f, 0f, AudioController.GetCurrentMusic().audioTime);
				preventMusicChange = true;
				preventMusicChangeTimer = 6f;
			}
		} else {
			if (currentEnemies == 0) {
				if (musicState != MusicState.CalmMusic) {
					musicState = MusicState.CalmMusic;
					// Fade out the current music, fade in the calm music
					if(SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
						AudioController.PlayMusic(musicName, 1f, 0f, AudioController.GetCurrentMusic().audioTime);
					preventMusicChange = true;
					preventMusicChangeTimer = 6f;
				}
			} else if (currentEnemies < highActionEnemies) {
				if (musicState != MusicState.MediumMusic) {
					musicState = MusicState.MediumMusic;
					// Fade out the current music, fade in the medium action music
					if(SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
						AudioController.PlayMusic(mediumActionMusicName, 1f, 0f, AudioController.GetCurrentMusic().audioTime);
					preventMusicChange = true;
					preventMusicChangeTimer = 6f;
				}
			} else {
				if (musicState != MusicState.HighMusic){
					musicState = MusicState.HighMusic;
					// Fade out the current music, fade in the high action music
					if(SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
						AudioController.PlayMusic(highActionMusicName, 1f, 0f, AudioController.GetCurrentMusic().audioTime);
					preventMusicChange = true;
					preventMusicChangeTimer = 6f;
				}
			}
		}
	}

	public override void StartBoss() {
		boss = true;
		UpdateMusic();
	}

	public override void EndBoss() {
		boss = false;
		UpdateMusic();
	}
}
