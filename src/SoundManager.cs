/*
 * Caches the sound on/off setting, with -1 marking it as not yet read. The stored key
 * "SoundDisabled" holds the inverse, and each change is flushed to storage at once.
 */
using UnityEngine;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class SoundManager : MonoBehaviour
{
	static int soundEnabled = -1;

	public static bool IsSoundEnabled()
	{
		if(soundEnabled == -1)
			soundEnabled = (PlayerPrefs.GetBool("SoundDisabled")?0:1);

		return soundEnabled==1?true:false;
	}

	public static void SetSoundEnabled(bool bEnabled)
	{
		soundEnabled = bEnabled?1:0;
		PlayerPrefs.SetBool("SoundDisabled", bEnabled?false:true);
		PlayerPrefs.Flush();
	}
}
