/*
 * On enable, shows replay buttons for the tutorial parts the player has passed, plus a summary of
 * the current mission and its progress.
 */
using UnityEngine;
using System.Text;

public class MissionTab : MonoBehaviour {
	public UILabel missionText;
	public GameObject[] replayButtons = new GameObject[7];
	void OnEnable() {
		// Buttons 0 to 3 appear once the stage exceeds 0 to 3, button 4 after stage 7 and button 5
		// after stage 20. At stage 5, buttons 0 to 3 show.
		replayButtons[0].SetActive(SaveData.instance.tutorialStage>0);
		replayButtons[1].SetActive(SaveData.instance.tutorialStage>1);
		replayButtons[2].SetActive(SaveData.instance.tutorialStage>2);
		replayButtons[3].SetActive(SaveData.instance.tutorialStage>3);
		replayButtons[4].SetActive(SaveData.instance.tutorialStage>7);
		replayButtons[5].SetActive(SaveData.instance.tutorialStage>20);
		if (SaveData.instance.currentMission == ShepherdMissionEnum.none) {
			missionText.text = string.Empty;
			replayButtons[6].SetActive(false);
		} else {
			// Missions up to coin5k in the enum count as coin missions, and later ones as grow
			// missions.
			string missionName = (SaveData.instance.currentMission<=ShepherdMissionEnum.coin5k)?"coinMission":"growMission";
			// The leading NGUI colour tag makes the text black. Lines read 【title】, the mission
			// name, then (progress/total), with progress grouped by thousands, e.g. (1,250/5000).
			StringBuilder strB = new StringBuilder("[000000]【");
			strB.Append(TextLocalization.Language.text(missionName));
			strB.Append("】\n");
			strB.Append(TextLocalization.Language.text(SaveData.instance.currentMission.ToString()));
			strB.Append("\n(");
			strB.Append(SaveData.instance.missionProgress.ToString("N0"));
			strB.Append("/");
			strB.Append(ShepherdMission.ProgressTotal);
			strB.Append(')');
			missionText.text = strB.ToString();
			replayButtons[6].SetActive(true);
		}
	}
}
