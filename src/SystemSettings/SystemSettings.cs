// Player settings (kept in the save by SaveData) and their effect on MasterAudio's volumes.

namespace SystemSettings {
	public class SettingData {
		public static readonly SettingData instance = new SettingData();
		public float sfxVolume = 1f;
		public float musicVolume = 1f;
		public string language = "en";
		public int cloudSave = 1;
	}

	public static class SoundSettings {
		public static void updateVolume() {
			updateVolume(SettingData.instance.sfxVolume, SettingData.instance.musicVolume);
		}

		public static void updateVolume(float sfx, float music) {
			MasterAudio.MasterVolumeLevel = sfx;
			MasterAudio.PlaylistMasterVolume = music;
		}
	}
}
