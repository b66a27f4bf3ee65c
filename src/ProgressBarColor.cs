/*
 * Tints a sprite each frame by sampling gradient at the progress bar's value.
 */
using UnityEngine;

public class ProgressBarColor : MonoBehaviour {

	public UISprite sprite;
	public Gradient gradient;
	
	private UIProgressBar mBar;

	void Start ()
	{
		mBar = GetComponent<UIProgressBar>();
		
		Update();
	}

	void Update ()
	{
		sprite.color = gradient.Evaluate(mBar.value);
	}
}
