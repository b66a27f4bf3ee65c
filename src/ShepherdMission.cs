/*
 * Runs one shepherd mission at a time, stored in SaveData as currentMission and missionProgress.
 * Game code reports coins, grows and evolves through the Add methods. Each one ignores events that
 * do not match the current mission's type, adds to the progress and, on reaching the target,
 * queues reward dialogs, draws the next mission with Generate and zeroes the progress. Generate
 * first copies the completed mission into finished, which Rewarded reads when the dialog answers,
 * so it can pay the matching xp and coin.
 */
using UnityEngine;

public class ShepherdMission
{
	/// <summary>
	/// Only Generate writes this; it keeps the completed mission after currentMission is replaced.
	/// </summary>
	static ShepherdMissionEnum finished;

	public static ShepherdMissionEnum Generate()
	{
		finished = SaveData.instance.currentMission;
		// Integer Random.Range excludes the upper bound, so the draw is 1 to 9, and the same
		// mission can come up twice in a row.
		ShepherdMissionEnum mission = (ShepherdMissionEnum)Random.Range(1, 10);
		string missionName = "growMission";
		// Enum values at or below coin5k count as coin missions; any other value uses the
		// growMission text in the first dialog.
		if (mission <= ShepherdMissionEnum.coin5k)
		{
			missionName = "coinMission";
		}
		// Two dialogs are queued: the mission category, then the specific mission named by the
		// enum value's text key.
		DialogWindow.Add(TextLocalization.Language.dialog("A059", TextLocalization.Language.text(missionName)));
		DialogWindow.Add(TextLocalization.Language.dialog("A060", TextLocalization.Language.text(mission.ToString())));
		return mission;
	}

	public static void AddCoinEarned(int coin)
	{
		// Only coin missions, from above none up to coin5k, take coin progress.
		if (SaveData.instance.currentMission <= ShepherdMissionEnum.coin5k && SaveData.instance.currentMission > ShepherdMissionEnum.none)
		{
			// Surplus is dropped: at 1,800 of coin2k, earning 300 makes 2,100, which completes the
			// mission, and progress restarts at 0.
			SaveData.instance.missionProgress += coin;
			switch (SaveData.instance.currentMission)
			{
			case ShepherdMissionEnum.coin1k:
				if (SaveData.instance.missionProgress >= 1000)
				{
					// The reward is paid in the dialog callback, by the mission that Generate
					// records as finished before it draws the next one.
					DialogWindow.Add(TextLocalization.Language.dialog("A061", Rewarded));
					// The two strings are the xp and coin shown to the player; they must match
					// what Rewarded pays for the same mission, here 10 xp and 50 coins.
					DialogWindow.Add(TextLocalization.Language.dialog("A062", "10", "50"));
					// Generate runs before the assignment, so finished gets the completed mission;
					// resetting progress afterwards starts the new mission at 0.
					SaveData.instance.currentMission = Generate();
					SaveData.instance.missionProgress = 0;
				}
				break;
			case ShepherdMissionEnum.coin2k:
				if (SaveData.instance.missionProgress >= 2000)
				{
					DialogWindow.Add(TextLocalization.Language.dialog("A061", Rewarded));
					DialogWindow.Add(TextLocalization.Language.dialog("A062", "30", "150"));
					SaveData.instance.currentMission = Generate();
					SaveData.instance.missionProgress = 0;
				}
				break;
			case ShepherdMissionEnum.coin3k:
				if (SaveData.instance.missionProgress >= 3000)
				{
					DialogWindow.Add(TextLocalization.Language.dialog("A061", Rewarded));
					DialogWindow.Add(TextLocalization.Language.dialog("A062", "50", "250"));
					SaveData.instance.currentMission = Generate();
					SaveData.instance.missionProgress = 0;
				}
				break;
			case ShepherdMissionEnum.coin4k:
				if (SaveData.instance.missionProgress >= 4000)
				{
					DialogWindow.Add(TextLocalization.Language.dialog("A061", Rewarded));
					DialogWindow.Add(TextLocalization.Language.dialog("A062", "70", "350"));
					SaveData.instance.currentMission = Generate();
					SaveData.instance.missionProgress = 0;
				}
				break;
			case ShepherdMissionEnum.coin5k:
				if (SaveData.instance.missionProgress >= 5000)
				{
					DialogWindow.Add(TextLocalization.Language.dialog("A061", Rewarded));
					DialogWindow.Add(TextLocalization.Language.dialog("A062", "100", "500"));
					SaveData.instance.currentMission = Generate();
					SaveData.instance.missionProgress = 0;
				}
				break;
			}
		}
	}

	public static void AddGrow()
	{
		// Counts one per call; only grow5 and grow20 advance.
		if (SaveData.instance.currentMission == ShepherdMissionEnum.grow5 || SaveData.instance.currentMission == ShepherdMissionEnum.grow20)
		{
			SaveData.instance.missionProgress++;
			switch (SaveData.instance.currentMission)
			{
			case ShepherdMissionEnum.grow5:
				if (SaveData.instance.missionProgress >= 5)
				{
					DialogWindow.Add(TextLocalization.Language.dialog("A061", Rewarded));
					DialogWindow.Add(TextLocalization.Language.dialog("A062", "20", "100"));
					SaveData.instance.currentMission = Generate();
					SaveData.instance.missionProgress = 0;
				}
				break;
			case ShepherdMissionEnum.grow20:
				if (SaveData.instance.missionProgress >= 20)
				{
					DialogWindow.Add(TextLocalization.Language.dialog("A061", Rewarded));
					DialogWindow.Add(TextLocalization.Language.dialog("A062", "100", "700"));
					SaveData.instance.currentMission = Generate();
					SaveData.instance.missionProgress = 0;
				}
				break;
			}
		}
	}

	public static void AddEvolve()
	{
		// Follows the same pattern as AddGrow, for evolve3 and evolve15, one per call.
		if (SaveData.instance.currentMission == ShepherdMissionEnum.evolve3 || SaveData.instance.currentMission == ShepherdMissionEnum.evolve15)
		{
			SaveData.instance.missionProgress++;
			switch (SaveData.instance.currentMission)
			{
			case ShepherdMissionEnum.evolve3:
				if (SaveData.instance.missionProgress >= 3)
				{
					DialogWindow.Add(TextLocalization.Language.dialog("A061", Rewarded));
					DialogWindow.Add(TextLocalization.Language.dialog("A062", "60", "300"));
					SaveData.instance.currentMission = Generate();
					SaveData.instance.missionProgress = 0;
				}
				break;
			case ShepherdMissionEnum.evolve15:
				if (SaveData.instance.missionProgress >= 15)
				{
					DialogWindow.Add(TextLocalization.Language.dialog("A061", Rewarded));
					DialogWindow.Add(TextLocalization.Language.dialog("A062", "250", "1200"));
					SaveData.instance.currentMission = Generate();
					SaveData.instance.missionProgress = 0;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Pays by the finished mission when the dialog answers; the result flag is ignored.
	/// </summary>
	private static void Rewarded(bool result)
	{
		// The payout table mirrors the A062 strings in the Add methods; a mission not listed here,
		// such as none, pays nothing.
		switch (finished)
		{
		case ShepherdMissionEnum.coin1k:
			GetReward(10, 50);
			break;
		case ShepherdMissionEnum.coin2k:
			GetReward(30, 150);
			break;
		case ShepherdMissionEnum.coin3k:
			GetReward(50, 250);
			break;
		case ShepherdMissionEnum.coin4k:
			GetReward(70, 350);
			break;
		case ShepherdMissionEnum.coin5k:
			GetReward(100, 500);
			break;
		case ShepherdMissionEnum.grow5:
			GetReward(20, 100);
			break;
		case ShepherdMissionEnum.grow20:
			GetReward(100, 700);
			break;
		case ShepherdMissionEnum.evolve3:
			GetReward(60, 300);
			break;
		case ShepherdMissionEnum.evolve15:
			GetReward(250, 1200);
			break;
		}
	}

	/// <summary>
	/// Adds coins and xp locally and reports the coin earning to the ElbeTix stats service;
	/// onUpdate discards its result.
	/// </summary>
	private static void GetReward(int xp, int coin)
	{
		SaveData.earnCurrency(InGameCurrency.coin, coin);
		ElbeTix.PlayerProfile.statsQuery(new ElbeTix.StatsQuery(ElbeTix.StatsAction.earn, "coin", coin), onUpdate);
		SaveData.earnXp(xp);
	}

	private static void onUpdate(string error, string message)
	{
	}

	/// <summary>
	/// Gives the target text for the current mission, with thousands separators; a mission without
	/// a target shows "0".
	/// </summary>
	public static string ProgressTotal
	{
		get
		{
			switch (SaveData.instance.currentMission)
			{
			case ShepherdMissionEnum.coin1k:
				return "1,000";
			case ShepherdMissionEnum.coin2k:
				return "2,000";
			case ShepherdMissionEnum.coin3k:
				return "3,000";
			case ShepherdMissionEnum.coin4k:
				return "4,000";
			case ShepherdMissionEnum.coin5k:
				return "5,000";
			case ShepherdMissionEnum.grow5:
				return "5";
			case ShepherdMissionEnum.grow20:
				return "20";
			case ShepherdMissionEnum.evolve3:
				return "3";
			case ShepherdMissionEnum.evolve15:
				return "15";
			default:
				return "0";
			}
		}
	}
}
