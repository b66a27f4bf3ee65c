/*
 * When enabled, selects defaultButton as a radio tab, or otherwise activates sibling.
 */
using UnityEngine;

public class OpenSiblingPanel : MonoBehaviour 
{
	public GameObject sibling;
	public ButtonRadioSwitchPanel defaultButton;
	
	void OnEnable ()
	{
		if(defaultButton != null){
			defaultButton.switchOn();
		}
		else{
			sibling.SetActive(true);
		}
	}
}
