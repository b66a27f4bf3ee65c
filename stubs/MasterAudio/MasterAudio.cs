// Stands in for DarkTonic's Master Audio: prints the sounds played, at the volume levels set.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public static class MasterAudio
	{
		public static float MasterVolumeLevel { get; set; } = 1f;
		public static float PlaylistMasterVolume { get; set; } = 1f;

		public static void PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
		{
			float v = volumePercentage * MasterVolumeLevel;
			if (v > 0f) Debug.Log("Sound: " + sType + " volume " + v.ToString("0.##"));
		}
	}
}
