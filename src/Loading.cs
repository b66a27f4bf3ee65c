/*
 * Counts nested Show calls so the loading label stays visible until the same number of Hide calls
 * arrive. For example, Show, Show, Hide leaves it shown, and extra Hide calls stop the count at
 * zero.
 */
using UnityEngine;

public class Loading : MonoBehaviour 
{
	private static Loading instance;
	
	public GameObject loadingLabel;
	
	private int showCount = 0;
	


	void Awake ()
	{
		instance = this;
	}
	
	public static void Show ()
	{
		instance.showCount++;
		instance.loadingLabel.SetActive(true);
	}
	
	public static void Hide ()
	{
		instance.showCount--;
		
		if(instance.showCount < 0)
			instance.showCount = 0;
		
		if(instance.showCount == 0)
			instance.loadingLabel.SetActive(false);
	}
}
