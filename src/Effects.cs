/*
 * Four shared audio sources and one sound flag sit behind static calls that play sounds or vibrate
 * the device. InitAudioSources must run before any Play method, because each Play method uses the
 * source stored from one fixed argument position.
 */
using UnityEngine;

namespace MySpace {
public class Effects {

	static AudioSource KeyClickSound;
	static AudioSource AddWordSound;
	static AudioSource GameWinSound;
	static AudioSource GameLoseSound;
	static bool sound = true;

	public static void InitAudioSources(params AudioSource[] sources)
	{
		// Argument order matters: key click, add word, game win, then game lose.
		KeyClickSound = sources[0];
		AddWordSound = sources[1];
		GameWinSound = sources[2];
		GameLoseSound = sources[3];
	}

	public static void VirateGameStartFinish()
	{
		Vibration.Vibrate(500);
	}

	public static void VibrateWordAdded()
	{
		Vibration.Vibrate (50);
	}

	public static void VibrateKeyBoardClick()
	{
		Vibration.Vibrate (50);
	}

	public static void PlayKeyClickSound()
	{
		if (sound) {
			KeyClickSound.Play ();
		}
	}

	public static void PlayAddWordSound()
	{
		if (sound) {
			AddWordSound.Play();
		}
	}

	public static void PlayGameWinSound()
	{
		if (sound) {
			GameWinSound.Play();
		}
	}

	public static void PlayGameLoseSound()
	{
		if (sound) {
			GameLoseSound.Play();
		}
	}

	public static void setSound(bool on) {
		// The choice is stored under the SOUND key as 1 or 0 and saved at once, then the in-memory
		// flag changes.
		PlayerPrefs.SetInt ("SOUND", on ? 1 : 0);
		PlayerPrefs.Save ();
		sound = on;
	}

	public static bool getSound() {
		return sound;
	}
}
}
