/*
 * Greys its sprite while held; on release, restores white, plays a click and deactivates its
 * parent object.
 */
using UnityEngine;

public class CloseParentObject : MonoBehaviour {
	private UISprite mySprite;

	void Start (){
		mySprite = GetComponent<UISprite>();
	}
	
	void OnPress (bool pressed){
		if(pressed)
			mySprite.color = Color.gray;
		else{
			mySprite.color = Color.white;
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f, null);
			transform.parent.gameObject.SetActive(false);
		}
	}
}
