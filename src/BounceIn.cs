/*
 * Each time the object is enabled, fades a UIWidget in while scaling it by an animation curve.
 * resetPos restores scale 1, and the widget is looked up lazily on first use.
 */
using UnityEngine;
using System.Collections;

public class BounceIn : MonoBehaviour 
{
	private UIWidget myWidget;
	private float fadeInTimer = 0.0f;
	private float BounceTimer = 0.0f;
	public float fadeInSpeed = 0.0f;
	public float BounceInSpeed = 0.0f;
	

	public AnimationCurve BounceCurve;

	private bool init = false;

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

		myWidget.cachedTransform.localScale = Vector3.one;
	}
	public void initialize ()
	{
		myWidget = GetComponent<UIWidget>();
	

		init = true;
	}

	IEnumerator tween ()
	{
		fadeInTimer = BounceTimer = 0.0f;
		
		// Runs until both timers pass 1. Mathf.Lerp clamps alpha to 0..1, while the curve is
		// sampled at the raw timer.
		while(fadeInTimer <= 1.0f || BounceTimer <= 1.0f)
		{

		fadeInTimer += Time.deltaTime * fadeInSpeed;
		BounceTimer += Time.deltaTime * BounceInSpeed;
	

		myWidget.alpha = Mathf.Lerp(0.0f, 1.0f, fadeInTimer);
		myWidget.cachedTransform.localScale = Vector3.one * BounceCurve.Evaluate(BounceTimer);
			yield return null;
		}
	}
}
