/*
 * Tracks the panel last opened through these buttons in a static field shared by all of them.
 * Opening another panel, on release or through Open, first hides that one.
 */
using UnityEngine;

public class OpenPanelButton : MonoBehaviour {
	
	private static GameObject activePanel;
	
	public GameObject targetPanel;
	
	private UISprite mySprite;

	void Awake ()
	{
		mySprite = GetComponent<UISprite>();
	}
	
	void OnPress (bool pressed)
	{
		if(pressed)
			mySprite.color = Color.grey;
		else{
			mySprite.color = Color.white;
			
			
			if(activePanel != null)
				activePanel.SetActive(false);
			
			// A null target only hides the current panel and leaves activePanel pointing at it.
			if(targetPanel != null)
			{
				activePanel = targetPanel;
				targetPanel.SetActive(true);
			}
			
			MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f, null);
		}
	}
	
	public static void Open (GameObject target)
	{
		if(activePanel != null)
			activePanel.SetActive(false);

		activePanel = target;
		target.SetActive(true);
	}
}
