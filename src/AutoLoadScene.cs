/*
 * Waits delay seconds and loads scene additively. Once loading is done and delay2 seconds have
 * passed since loading began, it destroys its own object.
 */
using UnityEngine;
using System.Collections;

public class AutoLoadScene : MonoBehaviour
{
	public float delay = 1.5f;
	public float delay2 = 1.5f;
	
	public int scene;
	private float startTime;
	
	// Use this for initialization
	void Start ()
	{
		StartCoroutine(load());
	}
	
	IEnumerator load()
	{
		yield return new WaitForSeconds(delay);
		startTime = Time.time + delay2;

		AsyncOperation lvl = Application.LoadLevelAdditiveAsync(scene);
		
		yield return lvl;
		
		while(Time.time < startTime)
		{
			yield return null;
		}
		
		Destroy(gameObject);
	}
}
