using UnityEngine;

public class FadeButton : MonoBehaviour 
{
	public FadeInOut fadeBar;
	/// <summary>
	/// Toggled on each release; it decides if the next release shows or hides.
	/// </summary>
	public bool showing = false; //this means visibility on screen, it can be hidden for good though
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
			showing = !showing;
			
			if(showing)
				fadeBar.Show();
			else
				fadeBar.Hide();
		}
	}
}
