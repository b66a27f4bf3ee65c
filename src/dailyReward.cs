/*
 * Gives the fixed reward for days 1 to 7 as a ClientReward, which can pay currency rewards into
 * SaveData.
 */
using UnityEngine;

public static class dailyReward
{
	public static ClientReward atDay(int i)
	{
		switch (i)
		{
		case 1:
			return new ClientReward(RewardType.currency, 0, 500);
		case 2:
			return new ClientReward(RewardType.currency, 0, 1000);
		case 3:
			return new ClientReward(RewardType.item, 0, 1);
		case 4:
			return new ClientReward(RewardType.item, 3, 1);
		case 5:
			return new ClientReward(RewardType.item, 6, 1);
		case 6:
			return new ClientReward(RewardType.item, 9, 1);
		case 7:
			return new ClientReward(RewardType.item, 12, 1);
		// Any other day, including 0 or 8, gets 0 currency.
		default:
			return new ClientReward(RewardType.currency, 0, 0);
		}
	}
}

public struct ClientReward
{
	public RewardType type;

	public int rewardEnum;

	public int amount;

	public ClientReward(RewardType t, int e, int a)
	{
		type = t;
		rewardEnum = e;
		amount = a;
	}

	public void collect()
	{
		// Only currency rewards change SaveData here, with rewardEnum read as the InGameCurrency.
		if (type == RewardType.currency)
		{
			SaveData.earnCurrency((InGameCurrency)rewardEnum, amount);
		}
	}
}
