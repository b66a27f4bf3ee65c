/*
 * Stretches UI on screens wider than a fixed aspect ratio, either by resizing this sprite, by
 * scaling this transform, or by spreading child positions along one axis. The ratio check runs
 * only once, and its result lives in static fields shared by every instance, so later instances
 * reuse the first instance's result whatever their own orientation is. Each instance applies its
 * chosen adjustment once, in Start.
 */
using UnityEngine;

public class AspectRatioFixer : MonoBehaviour 
{
	private static bool init = false;
	private static bool needFix = false;
	private static float fixRate = 1.0f;
	
	public fixerType type;
	public orientationType orientation;
	
	public enum fixerType
	{
		scaleThis, 
		scaleThisAndChildren,
		repositionChildren,
		scaleThisAndRepositionChildren 
	};
	
	public enum orientationType
	{
		vertical,
		horizontal
	};
	
	private static void initialize(orientationType orient)
	{
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		
		if(orient == orientationType.horizontal)
			aspectRatio = 1.0f / aspectRatio;
		
		if(aspectRatio > 0.563f){
			needFix = true;
			// For example, a 768x1024 vertical screen gives 0.75, so fixRate = 0.75 / 0.5625 =
			// 1.333. Ratios at or below 0.563 leave needFix false, and nothing is changed.
			fixRate = aspectRatio / 0.5625f;
		}
		init = true;
	}

	void Start ()
	{
		if(!init)
			initialize(orientation);
		
		if(!needFix) return;
		
		switch(type)
		{
			case fixerType.scaleThis:
				ScaleThis();
				break;
				
			case fixerType.scaleThisAndChildren:
				ScaleThisAndChildren();
				break;
			
			case fixerType.repositionChildren:
				RepositionChildren();
				break;
			
			case fixerType.scaleThisAndRepositionChildren:
				ScaleThis();
				RepositionChildren();
				break;
			
			default:
				break;
		}
	}
	
	void ScaleThis()
	{
		UISprite sprite = GetComponent<UISprite>();
		if(sprite != null)
		{
			if(orientation == orientationType.vertical){
				// SetDimensions takes ints, so the scaled width is truncated.
				sprite.SetDimensions((int)(sprite.localSize.x * fixRate), (int)(sprite.localSize.y));
			}else{
				sprite.SetDimensions((int)(sprite.localSize.x), (int)(sprite.localSize.y * fixRate));
			}
		}
	}
	
	
	void ScaleThisAndChildren()
	{
		if(orientation == orientationType.vertical)
			transform.localScale = new Vector3(fixRate, 1.0f, 1.0f);
		else
			transform.localScale = new Vector3(1.0f, fixRate, 1.0f);
	}
	
	void RepositionChildren()
	{
		Transform myTransform = this.transform;
		
		for(int i = 0; i < myTransform.childCount; i++)
		{
			Transform child = myTransform.GetChild(i);
			
			
			if(orientation == orientationType.vertical)
				child.localPosition = new Vector3(fixRate * child.localPosition.x, child.localPosition.y, child.localPosition.z);
			else
				child.localPosition = new Vector3(child.localPosition.x, fixRate * child.localPosition.y, child.localPosition.z);
		}
	}
}
