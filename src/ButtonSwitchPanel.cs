/*
 * On release, hides this button's parent object, shows targetPanel and plays a click.
 */
using UnityEngine;

public class ButtonSwitchPanel : MonoBehaviour
{
	public GameObject targetPanel;
	
	void OnPress (bool pressed)
	{
		if(pressed) return;
		transform.parent.gameObject.SetActive(false);
		targetPanel.SetActive(true);
		MasterAudio.PlaySoundAndForget("Click", 1f, null, 0f, null);
	}
}
