using UnityEngine;

//this thing will disable all children in parents with the exception in defaultPanel
public class DefaultPanelSelect : MonoBehaviour 
{
	public Transform defaultPanel;
	
	protected virtual void OnEnable ()
	{
		// If the default panel is already active, the current children are left as they are.
		if(defaultPanel.gameObject.activeSelf)
			return;
		
		Transform myTransform = this.transform;
		
		for(int i = 0; i < myTransform.childCount; i++)
		{
			Transform child = myTransform.GetChild(i);
		
			//if it's the default panel, don't disable it!
			if(child != defaultPanel)
				child.gameObject.SetActive(false);
		}
		
		defaultPanel.gameObject.SetActive(true);
	}
}
