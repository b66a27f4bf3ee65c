/*
 * Scrolls this object from its start position to targetPos, waits finishWaitTime, fades its
 * UIWidget out, and then loads scene nextScene by build index.
 */
using UnityEngine;
using System.Collections;

public class IntroTextScroll : MBehaviour
{
	public float speed = 1;
	public float pressedSpeed = 1;
	public float fadeSpeed = 1;
	public Vector3 targetPos;
	
	private Vector3 startPos;
	private float currentSpeed;
	
	public float finishWaitTime;
	private float waiting;
	
	public int nextScene;
	
	void Start ()
	{
		startPos = transform.localPosition;
		currentSpeed = speed;
		StartCoroutine(rollout());
	}
	
	void OnPress (bool pressed)
	{
		// Holding the press switches to pressedSpeed. Any press or release also clears waiting,
		// which skips the rest of the end pause if that pause has begun.
		currentSpeed = pressed ? pressedSpeed : speed;
		waiting = 0f;
	}
	
	IEnumerator rollout ()
	{
		float timer = 0f;
		
		while( timer <= 1f )
		{	
			// Speed is reread each frame, so a press during the scroll changes the pace at once.
			timer += currentSpeed * Time.deltaTime;
			transform.localPosition = Vector3.Lerp(startPos, targetPos, timer);
			yield return null;
		}
		
		waiting = finishWaitTime;
		
		while( waiting > 0f ){
			waiting -= Time.deltaTime;
			yield return null;
		}
		
		timer = 0f;
		UIWidget text = GetComponent<UIWidget>();
		Color startC = text.color;
		Color endC = startC;
		endC.a = 0f;
		
		while( timer <= 1f )
		{	
			timer += fadeSpeed * Time.deltaTime;
			text.color = Color.Lerp(startC, endC, timer);
			yield return null;
		}
		
		Application.LoadLevel(nextScene);
	}
}
