// Achievements: one entry a TrophyEnum value, named as the Google achievement.
public struct TrophyClass {
	public bool unlocked;
	public static TrophyClass[] list = new TrophyClass[System.Enum.GetNames(typeof(TrophyEnum)).Length];

	public static string getName(TrophyEnum trophy) {
		return trophy.ToString();
	}
}
