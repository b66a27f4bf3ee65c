// Names for new sheep: gender 0 draws from the first list, any other from the second.
using UnityEngine;

public static class SheepFunction {
	static string[][] names = {
		new string[] {"Rambo", "Woolly", "Barney", "Chops", "Shaun", "Buck", "Curly", "Dusty"},
		new string[] {"Daisy", "Fluffy", "Bella", "Molly", "Lamby", "Clover", "Dolly", "Poppy"}
	};

	public static string RandomName(int gender) {
		string[] list = names[gender == 0 ? 0 : 1];
		return list[Random.Range(0, list.Length)];
	}
}
