/*
 * Makes a group of buttons act as radio tabs. Selecting one switches every sibling off, shows its
 * own active sprite, and then either activates its own tab object or asks an IRadioSwitch
 * component on that object to show panel ctrlrIdx. OnPress does this on press-down with a click
 * sound, while switchOn does it silently for callers in code.
 */
using UnityEngine;

public class ButtonRadioSwitchPanel : MonoBehaviour 
{
	public enum RadioSwitchType {SetActive, Controller};
	
	public RadioSwitchType type;
	
	public string activeSprite;
	public string inactiveSprite;
	public UISprite mySprite;
	public GameObject myTab;
	
	//if using ctrlr, set the panel through the controller
	private IRadioSwitch myController;
	public int ctrlrIdx;
	
	public ButtonRadioSwitchPanel [] siblings = new ButtonRadioSwitchPanel[1];

	void Start ()
	{
		if(type == RadioSwitchType.Controller){
			// This is resolved once in Start, so Controller mode needs Start to have run before a
			// press arrives.
			myController = (IRadioSwitch) myTab.GetComponent(typeof(IRadioSwitch));
		}
	}
	
	public void OnPress (bool pressed)
	{
		if(!pressed)
			return;

		MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f, null);
		
		for(int i = 0; i < siblings.Length; i++){
			siblings[i].switchOff();
		}
		mySprite.spriteName = activeSprite;
		
		if(type == RadioSwitchType.SetActive){
			myTab.SetActive(true);
		}
		else if(type == RadioSwitchType.Controller){
			myController.SetPanel(ctrlrIdx);
		}
	}
	
	public void switchOn()
	{
		for(int i = 0; i < siblings.Length; i++){
			siblings[i].switchOff();
		}
		
		mySprite.spriteName = activeSprite;
		
		if(type == RadioSwitchType.SetActive){
			myTab.SetActive(true);
		}
		else if(type == RadioSwitchType.Controller){
			myController.SetPanel(ctrlrIdx);
		}
	}
	
	public void switchOff ()
	{
		mySprite.spriteName = inactiveSprite;
		
		if(type == RadioSwitchType.SetActive){
			myTab.SetActive(false);
		}
	}
}
