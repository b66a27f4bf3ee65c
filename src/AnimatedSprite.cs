/*
 * Plays a ping-pong frame animation on a UISprite whose sprite names are frame numbers, advancing
 * about speed frames per second.
 */
using UnityEngine;

public class AnimatedSprite : MonoBehaviour
{
	public int start;
	public int end;
	public UISprite mySprite;
	public float speed;

	private int current;
	private float timer;
	private int next = 1;

	private void OnEnable ()
	{
		current = start;
		mySprite.spriteName = current.ToString ();
		timer = 0;
		next = 1;
	}

	private void Update ()
	{
		timer += Time.deltaTime * speed;

		if ( timer < 1f )
			return;

		timer = 0;
		
		current += next;
		mySprite.spriteName = current.ToString ();

		// The direction reverses before the frame would leave the range, so start 0 and end 3 show
		// 0,1,2,3,2,1,0,1.
		if( current + next > end || current + next < start )
			next *= -1;
			
	}
}
