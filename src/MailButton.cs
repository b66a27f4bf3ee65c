/*
 * Row button in the mail list. setup fills in the subject and an unread marker. A press and
 * release with no drag between them plays a click, clears the marker and opens that mail in
 * MailPanel.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class MailButton : MonoBehaviour
{
	public UILabel subjectLabel;
	public UILabel readLabel;

	public GameObject parentPanel;
	public MailPanel mailPanel;
	private int mailIndex;

	private bool ispressing;
	private UISprite mySprite;
	// Use this for initialization
	void Start()
	{
		mySprite = GetComponent<UISprite>();
	}

	public void setup(string subject, bool read, int index)
	{
		subjectLabel.text = subject;
		readLabel.enabled = !read;
		mailIndex = index;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// A drag cancels the pending press, so scrolling the list does not open a mail.
	/// </summary>
	void OnDrag() {
		if (ispressing){
			mySprite.color = Color.white;
		}
		ispressing = false;
	}
	
	void OnPress(bool pressed) {
		if (pressed) {
			mySprite.color = Color.grey;
			ispressing = true;
		} else {
			mySprite.color = Color.white;
			if (ispressing) {
				MasterAudio.PlaySoundAndForget("Click");
				readLabel.enabled = false;
				mailPanel.setup(mailIndex);
			}
			ispressing = false;
		}
	}


}
