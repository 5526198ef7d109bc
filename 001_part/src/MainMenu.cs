/*
 * Sets up the menu scene on start. It plays every clip of the assigned Animation at a tenth of
 * normal speed and, when an AudioController exists, starts the menu music.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	public Animation anim;

	void Start()
	{
		// Animation speed
		foreach( AnimationState animState in anim )
		{
            animState.speed = 0.1f;
		}

        // Play music
        if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
        {
            AudioController.EnableMusic(PlayerPrefs.GetInt("Music", 1) != 0);

            // The shared GameState name keeps the track from restarting when the menu loads while
            // it is already playing.
            if ("Menu Music" != GameState.currentMusic)
            {
                AudioController.PlayMusic("Menu Music");
                GameState.currentMusic = "Menu Music";
            }
        }
	}
}
