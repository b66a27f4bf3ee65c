/*
 * While activated, releasing Escape (the Android back key in Unity) opens a localized yes/no
 * dialog, and a yes answer quits the application. SetActive creates one instance on first call
 * that survives scene loads, so callers only switch it on or off.
 */
using UnityEngine;

public class AndroidQuitDialog : MonoBehaviour
{
	private static AndroidQuitDialog _instance;
	public bool activated = false;
	public bool showing = false;

	public static void SetActive(bool on)
	{
		if (_instance == null)
		{
			GameObject go = new GameObject();
			go.name = "Android ESC";
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<AndroidQuitDialog>();
		}
		_instance.activated = on;
	}
	
	void Update()
	{
		if (activated && !showing && Input.GetKeyUp(KeyCode.Escape))
		{
			// showing stays true until onDiagClose runs, so repeated presses cannot stack dialogs.
			showing = true;
			AndroidDialog msg = AndroidDialog.Create(TextLocalization.Language.text("quitTitle"), TextLocalization.Language.text("quitMsg"), TextLocalization.Language.text("quitYes"), TextLocalization.Language.text("quitNo"));
			msg.addEventListener( "complete", onDiagClose );
		}
	}

	private void onDiagClose(UnionAssets.FLE.CEvent e)
	{
		(e.dispatcher as AndroidDialog).removeEventListener( "complete", onDiagClose );
		switch((AndroidDialogResult)(int)e.data)
		{
		case AndroidDialogResult.YES:
			Application.Quit();
			break;
		case AndroidDialogResult.NO:
			break;
		}
		showing = false;
	}
}
