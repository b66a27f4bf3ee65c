/*
 * Greys its sprite while held; on release, restores white, plays a click and opens URL.
 */
using UnityEngine;

public class ButtonURL : MonoBehaviour 
{
	public string URL;
	
	private UISprite mySprite;

	void Start ()
	{
		mySprite = GetComponent<UISprite>();
	}
	
	void OnPress (bool pressed)
	{
		if(pressed)
			mySprite.color = Color.gray;
		else{
			mySprite.color = Color.white;
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f, null);
			Application.OpenURL(URL);
		}
	}
}
