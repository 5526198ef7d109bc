// Stand-in for Audio Toolkit: the audio controller singleton knows its current music, where it
// started in the track, and the sounds played; nothing is heard.
using System.Collections.Generic;
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T instance;

	public static bool DoesInstanceExist() { return instance != null; }

	protected virtual void Awake() { instance = (T)(object)this; }

	protected virtual void OnDestroy()
	{
		if (instance == (object)this) instance = null;
	}
}

public class AudioObject
{
	public string audioID;
	public float audioTime;
	public Vector3 position;
}

public class AudioController : SingletonMonoBehaviour<AudioController>
{
	private bool musicEnabled = true;
	private AudioObject music;
	private List<AudioObject> sounds = new List<AudioObject>();

	public static AudioObject PlayMusic(string audioID) { return PlayMusic(audioID, 1, 0, 0); }

	/// <summary>
	/// This stub ignores volume and delay and plays nothing, whereas Audio Toolkit plays the track
	/// at that volume after that delay.
	/// </summary>
	public static AudioObject PlayMusic(string audioID, float volume, float delay, float startTime)
	{
		instance.music = new AudioObject { audioID = audioID, audioTime = startTime };
		return instance.music;
	}

	public static void EnableMusic(bool enabled) { instance.musicEnabled = enabled; }
	public static bool IsMusicEnabled() { return instance.musicEnabled; }
	public static AudioObject GetCurrentMusic() { return instance.music; }

	public static AudioObject Play(string audioID, Transform parentObj)
	{
		AudioObject sound = new AudioObject { audioID = audioID, position = parentObj.position };
		instance.sounds.Add(sound);
		return sound;
	}

	public static List<AudioObject> GetPlayingAudioObjects() { return new List<AudioObject>(instance.sounds); }
}
