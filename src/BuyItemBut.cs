/*
 * Button that greys its sprite while held. On release it plays a click, sets its FarmItem as the
 * shared BuyItemTab's choice and refreshes that tab.
 */
using UnityEngine;

public class BuyItemBut : MonoBehaviour {
	public FarmItem item;
	
	UISprite mySprite;
	// Use this for initialization
	void Start () {
		mySprite = GetComponent<UISprite>();
	}
	void OnPress(bool pressed) {
		if (pressed)
		{
			mySprite.color = Color.gray;
		}
		else
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("Click");
			mySprite.color = Color.white;
			BuyItemTab.instance.chosenItem = item;
			BuyItemTab.instance.Refresh();
		}
	}
}
