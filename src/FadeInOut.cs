/*
 * Shows or hides a UIWidget by fading its alpha and sliding it between origPos plus flyInOrigin
 * and origPos. Show and Hide only set the direction and enable the component. Update then moves
 * both timers toward 1 or 0 each frame and disables the component once both arrive, so it does no
 * work while idle.
 */
using UnityEngine;
using System.Collections;

public class FadeInOut : MonoBehaviour 
{
	private UIWidget myWidget;
	private float fadeInTimer = 0.0f;
	private float flyInTimer = 0.0f;
	public float fadeInSpeed;
	public float flyInSpeed;
	public Vector3 flyInOrigin;
	
	private Vector3 origPos;
	private Vector3 startPos;
	
	private bool toShow;

	public void Show ()
	{
		// Enabling before Start has cached the widget is fine, since Update first runs after
		// Start.
		enabled = true;
		toShow = true;
	}
	
	public void Hide ()
	{
		enabled = true;
		toShow = false;
	}
	
	void Start ()
	{
		myWidget = GetComponent<UIWidget>();
		origPos = myWidget.cachedTransform.localPosition;
		startPos = origPos + flyInOrigin;
	}
	
	IEnumerator tween ()
	{
		fadeInTimer = flyInTimer = 0.0f;
		
		while(fadeInTimer <= 1.0f || flyInTimer <= 1.0f)
		{
			fadeInTimer += Time.deltaTime * fadeInSpeed;
			flyInTimer += Time.deltaTime * flyInSpeed;
			
			myWidget.alpha = Mathf.Lerp(0.0f, 1.0f, fadeInTimer);
			myWidget.cachedTransform.localPosition = Vector3.Lerp(startPos, origPos, flyInTimer);
			yield return null;
		}
	}
	
	void Update ()
	{
		if(toShow){
			fadeInTimer += Time.deltaTime * fadeInSpeed;
			flyInTimer += Time.deltaTime * flyInSpeed;
		}
		else{
			fadeInTimer -= Time.deltaTime * fadeInSpeed;
			flyInTimer -= Time.deltaTime * flyInSpeed;
		}
		
		// Clamping lets the exact comparisons below succeed. With fadeInSpeed 2, a full fade takes
		// half a second.
		fadeInTimer = Mathf.Clamp(fadeInTimer, 0.0f, 1.0f);
		flyInTimer = Mathf.Clamp(flyInTimer, 0.0f, 1.0f);
		
		myWidget.alpha = Mathf.Lerp(0.0f, 1.0f, fadeInTimer);
		myWidget.cachedTransform.localPosition = Vector3.Lerp(startPos, origPos, flyInTimer);
		
		if(toShow){
			if(fadeInTimer == 1f && flyInTimer == 1f)
				enabled = false;
		}
		else{
			if(fadeInTimer == 0 && flyInTimer == 0)
				enabled = false;
		}
	}
}
