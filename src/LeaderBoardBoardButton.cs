/*
 * One tab in a group of board-type buttons: a press clicks, tints it brown, whites its neighbors
 * and has the controller redraw for this type, keeping the score key.
 */
using UnityEngine;

public class LeaderBoardBoardButton : MonoBehaviour {
	public UISprite mySprite;
	public LeaderBoardController boardController;
	public leaderboardType type;
	public bool defaultButton = false;
	public LeaderBoardBoardButton[] neigbor = new LeaderBoardBoardButton[2];
	
	private static Color brown = new Color(225f/255f, 200f/255f, 150f/255f);

	// Use this for initialization
	void Start () {
		// Only the default tab starts tinted, marking it as selected.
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
		for (int i = 0; i < neigbor.Length; i++) {
			neigbor[i].deselect();
		}
		boardController.showBoard(type);
	}
}
