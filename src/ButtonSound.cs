/*
 * Plays the click sound when a press is released.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour {
	void OnPress (bool pressed)
	{
		if(pressed)
			return;
		
		MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f, null);
	}
}
