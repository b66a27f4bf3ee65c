/*
 * Greys its sprite while held; on release, plays a click and answers the open ConfirmationWindow
 * with its confirm flag.
 */
using UnityEngine;

public class ConfirmationButton : MonoBehaviour 
{
	public bool confirm;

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
			ConfirmationWindow.Confirm(confirm);
		}
	}
}
