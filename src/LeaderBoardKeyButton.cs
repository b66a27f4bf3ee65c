/*
 * One tab in a group of score-key buttons: a press clicks, tints it brown, whites its neighbors
 * and has the controller redraw with this key, keeping the board type.
 */
using UnityEngine;

public class LeaderBoardKeyButton : MonoBehaviour {
	public UISprite mySprite;
	public LeaderBoardController boardController;
	public string key;
	public bool defaultButton = false;
	public LeaderBoardKeyButton[] neigbor = new LeaderBoardKeyButton[2];
	
	private static Color brown = new Color(225f/255f, 200f/255f, 150f/255f);

	// Use this for initialization
	void Start () {
		if (defaultButton) {
			mySprite.color = brown;
		}
	}
	
	void OnPress(bool pressed) {
		if (pressed) {
			MasterAudio.PlaySoundAndForget("Click");
			select();
		}
	}

	public void deselect() {
		mySprite.color = Color.white;
	}

	public void select() {
		mySprite.color = brown;
		// Every neigbor slot must be assigned before a press.
		for (int i = 0; i < neigbor.Length; i++) {
			neigbor[i].deselect();
		}
		boardController.showBoard(key);
	}
}
