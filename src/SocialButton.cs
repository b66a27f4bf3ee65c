/*
 * A button that greys while held. On release it plays a click and calls the share, invite or
 * second share method on myController, chosen by type; a release always triggers it, since no drag
 * cancels the press.
 */
using UnityEngine;

public class SocialButton : MonoBehaviour 
{
	public enum FbSocialType
	{
		share,
		invite,
		googleShare
	}
	
	public ShepherdProfile myController;
	public FbSocialType type;
	private UISprite mySprite;

	// Use this for initialization
	void Start ()
	{
		mySprite = GetComponent<UISprite>();
	}
	
	void OnPress(bool pressed)
	{
		if (pressed)
		{
			mySprite.color = Color.gray;
		}
		else
		{
			mySprite.color = Color.white;
			MasterAudio.PlaySoundAndForget("Click");
			
			switch (type)
			{
			case FbSocialType.share: myController.shareFB(); break;
			case FbSocialType.invite: myController.reqFB(); break;
			case FbSocialType.googleShare: myController.shareG(); break;
			}
		}
	}
}
