/*
 * Builds the mail list on enable from PlayerProfile.Mail. The template serves as the first row,
 * and existing rows are reused where possible. New rows are cloned from the template when needed,
 * and surplus rows are destroyed.
 */
using UnityEngine;
using ElbeTix;

public class MailController : MonoBehaviour
{
	public GameObject buttonTemplate;
	
	public MailButton[] buttons;
	public UIPanel scrollView;
	
	float buttonHeight = 70;

	public void OnEnable()
	{
		// With no mail, the template is hidden and the existing rows array is left as it is.
		if (PlayerProfile.Mail.Length == 0) {
			buttonTemplate.SetActive(false);
			return;
		}
		MailButton[] newButtons = new MailButton[PlayerProfile.Mail.Length];
		newButtons[0] = buttonTemplate.GetComponent<MailButton>();
		Vector3 tmpLocalPos = buttonTemplate.transform.localPosition;
		Transform parentTrans = scrollView.cachedTransform;
		for (int i = 1; i < newButtons.Length; i++) {
			// Rows up to the old array's length are reused, and rows past it are cloned from the
			// template.
			if (buttons.Length <= i) {
				newButtons[i] = ((GameObject)Instantiate(buttonTemplate)).GetComponent<MailButton>();
			} else {
				newButtons[i] = buttons[i];
			}
			Transform myTrans = newButtons[i].transform;
			myTrans.parent = parentTrans;
			myTrans.localPosition = tmpLocalPos;
			myTrans.localScale = Vector3.one;
			// Rows stack 70 units apart below the template, so row 3 sits 210 below it.
			myTrans.localPosition += new Vector3(0, -buttonHeight*i, 0);
		}
		for (int i = newButtons.Length; i < buttons.Length; i ++) {
			Destroy(buttons[i].gameObject);
		}
		buttons = newButtons;
		for (int i = 0; i < buttons.Length; i ++) {
			buttons[i].setup(PlayerProfile.Mail[i].subject, PlayerProfile.Mail[i].isRead, i);
		}
	}
}
