/*
 * After a confirmation dialog, this button queues a fixed run of localized dialog lines into
 * DialogWindow for the tutorial chosen by type, or for questlog describes the current mission.
 * OnPress greys the sprite while it is held, and OnDrag cancels the press, so only a release
 * without dragging asks for confirmation.
 */
using UnityEngine;

public class ReplayButton : MonoBehaviour
{
	public ReplayEnum type;

	/// <summary>
	/// OnPress and OnDrag use it without a null check, so the object needs a UISprite.
	/// </summary>
	private UISprite mySprite;
	/// <summary>
	/// True from press until release or drag; it decides whether a release counts as a click.
	/// </summary>
	private bool ispressing;
	
	// Use this for initialization
	void Start ()
	{
		mySprite = GetComponent<UISprite>();
	}

	void OnDrag()
	{
		// Restores the white tint only when a press was active, since a drag after a cancel has
		// nothing to undo.
		if (ispressing)
		{
			mySprite.color = Color.white;
		}
		ispressing = false;
	}
	
	void OnPress(bool pressed)
	{
		if (pressed)
		{
			mySprite.color = Color.grey;
			ispressing = true;
		}
		else
		{
			mySprite.color = Color.white;
			// Plays the click and opens the confirmation only when no drag happened since the
			// press; OnDialog then receives the answer.
			if (ispressing)
			{
				MasterAudio.PlaySoundAndForget("Click");
				ConfirmationWindow.Create(TextLocalization.Language.text("confirmReplay"), new GenericCallback(OnDialog)); 
			}
			ispressing = false;
		}
	}

	private void OnDialog(bool confirm)
	{
		// A declined confirmation queues nothing.
		if (confirm)
		{
			// Each case is an explicit key list, not a numeric range: tut1 jumps from A006 to A010
			// and tut5 from A038 to A043, so any change must edit the list itself.
			switch(type)
			{
			// tut1 queues nine lines, tut2 three, tut3 eight, tut4 six, tut5 sixteen and tut6
			// nine.
			case ReplayEnum.tut1:
				DialogWindow.Add(TextLocalization.Language.dialog("A001"));
				DialogWindow.Add(TextLocalization.Language.dialog("A002"));
				DialogWindow.Add(TextLocalization.Language.dialog("A003"));
				DialogWindow.Add(TextLocalization.Language.dialog("A004"));
				DialogWindow.Add(TextLocalization.Language.dialog("A005"));
				DialogWindow.Add(TextLocalization.Language.dialog("A006"));
				DialogWindow.Add(TextLocalization.Language.dialog("A010"));
				DialogWindow.Add(TextLocalization.Language.dialog("A011"));
				DialogWindow.Add(TextLocalization.Language.dialog("A012"));
				break;
			case ReplayEnum.tut2:
				DialogWindow.Add(TextLocalization.Language.dialog("A013"));
				DialogWindow.Add(TextLocalization.Language.dialog("A015"));
				DialogWindow.Add(TextLocalization.Language.dialog("A016"));
				break;
			case ReplayEnum.tut3:
				DialogWindow.Add(TextLocalization.Language.dialog("A017"));
				DialogWindow.Add(TextLocalization.Language.dialog("A018"));
				DialogWindow.Add(TextLocalization.Language.dialog("A019"));
				DialogWindow.Add(TextLocalization.Language.dialog("A020"));
				DialogWindow.Add(TextLocalization.Language.dialog("A021a"));
				DialogWindow.Add(TextLocalization.Language.dialog("A021b"));
				DialogWindow.Add(TextLocalization.Language.dialog("A021c"));
				DialogWindow.Add(TextLocalization.Language.dialog("A022"));
				break;
			case ReplayEnum.tut4:
				DialogWindow.Add(TextLocalization.Language.dialog("A023"));
				DialogWindow.Add(TextLocalization.Language.dialog("A024"));
				DialogWindow.Add(TextLocalization.Language.dialog("A025"));
				DialogWindow.Add(TextLocalization.Language.dialog("A026"));
				DialogWindow.Add(TextLocalization.Language.dialog("A027"));
				DialogWindow.Add(TextLocalization.Language.dialog("A028"));
				break;
			case ReplayEnum.tut5:
				DialogWindow.Add(TextLocalization.Language.dialog("A029"));
				DialogWindow.Add(TextLocalization.Language.dialog("A030"));
				DialogWindow.Add(TextLocalization.Language.dialog("A031"));
				DialogWindow.Add(TextLocalization.Language.dialog("A032"));
				DialogWindow.Add(TextLocalization.Language.dialog("A033"));
				DialogWindow.Add(TextLocalization.Language.dialog("A034"));
				DialogWindow.Add(TextLocalization.Language.dialog("A035"));
				DialogWindow.Add(TextLocalization.Language.dialog("A036"));
				DialogWindow.Add(TextLocalization.Language.dialog("A037"));
				DialogWindow.Add(TextLocalization.Language.dialog("A038"));
				DialogWindow.Add(TextLocalization.Language.dialog("A043"));
				DialogWindow.Add(TextLocalization.Language.dialog("A044"));
				DialogWindow.Add(TextLocalization.Language.dialog("A045"));
				DialogWindow.Add(TextLocalization.Language.dialog("A046"));
				DialogWindow.Add(TextLocalization.Language.dialog("A047"));
				DialogWindow.Add(TextLocalization.Language.dialog("A047a"));
				break;
			case ReplayEnum.tut6:
				DialogWindow.Add(TextLocalization.Language.dialog("A048"));
				DialogWindow.Add(TextLocalization.Language.dialog("A049"));
				DialogWindow.Add(TextLocalization.Language.dialog("A050"));
				DialogWindow.Add(TextLocalization.Language.dialog("A051"));
				DialogWindow.Add(TextLocalization.Language.dialog("A052"));
				DialogWindow.Add(TextLocalization.Language.dialog("A055"));
				DialogWindow.Add(TextLocalization.Language.dialog("A056"));
				DialogWindow.Add(TextLocalization.Language.dialog("A057"));
				DialogWindow.Add(TextLocalization.Language.dialog("A058"));
				break;
			// Unlike the tutorials, this case reads SaveData when the player confirms, so it
			// reflects the mission current at that moment.
			case ReplayEnum.questlog:
				// Without a mission nothing is queued, so the quest log stays silent.
				if (SaveData.instance.currentMission != ShepherdMissionEnum.none)
				{
					string missionName = "growMission";
					// The coin missions, coin1k to coin5k, are described as coin missions and every
					// higher one as a grow mission.
					if (SaveData.instance.currentMission <= ShepherdMissionEnum.coin5k)
					{
						missionName = "coinMission";
					}
					// A059 gets the localized mission kind and A060 the localized text keyed by
					// the enum member's name, e.g. coin1k looks up the text key "coin1k".
					DialogWindow.Add(TextLocalization.Language.dialog("A059", TextLocalization.Language.text(missionName)));
					DialogWindow.Add(TextLocalization.Language.dialog("A060", TextLocalization.Language.text(SaveData.instance.currentMission.ToString())));
				}
				break;
			}
		}
	}
}
