/*
 * Each time the object is enabled, fades a UIWidget from transparent to opaque while sliding it
 * from its original position plus flyInOrigin back to that original position.
 */
using UnityEngine;
using System.Collections;

public class FadeIn : MonoBehaviour 
{
	private UIWidget myWidget;
	private float fadeInTimer = 0.0f;
	private float flyInTimer = 0.0f;
	public float fadeInSpeed;
	public float flyInSpeed;
	public Vector3 flyInOrigin;

	private bool init = false;
	
	private Vector3 origPos;
	private Vector3 startPos;
	
	void OnEnable ()
	{
		if(!init)
			initialize();
		
		StartCoroutine(tween());
	}
	
	public void resetPos ()
	{
		if(!init)
			initialize();
		
		myWidget.cachedTransform.localPosition = origPos;
	}
	public void initialize ()
	{
		myWidget = GetComponent<UIWidget>();
		// Positions are recorded once on first use, so later enables restart from the same points.
		// For example, origin (0,0,0) with flyInOrigin (0,-100,0) starts the slide at (0,-100,0).
		origPos = myWidget.cachedTransform.localPosition;
		startPos = origPos + flyInOrigin;
		
		init = true;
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
}
