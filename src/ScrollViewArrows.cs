/*
 * Hides the left or right arrow when the horizontal scroll bar is within 0.02 of its start or end.
 * The arrows refresh on each enable and whenever the scroll view stops.
 */
using UnityEngine;

public class ScrollViewArrows : MonoBehaviour 
{
	public UIScrollView myScrollView;
	
	public GameObject leftArrow;
	public GameObject rightArrow;
	
	private bool inited;
	

	void OnEnable ()
	{
		if(!inited)
		{
			inited = true;
			myScrollView.onStoppedMoving += stopped;
		}
		
		stopped();
	}
	
	void stopped ()
	{
		if(myScrollView.horizontalScrollBar.value < 0.02f)
			leftArrow.SetActive(false);
		else
			leftArrow.SetActive(true);
		
		if(myScrollView.horizontalScrollBar.value > 0.98f)
			rightArrow.SetActive(false);
		else
			rightArrow.SetActive(true);
	}
}
