// Small types the game's scripts share: base behaviour, callbacks, dialog lines, costs and enums.
using UnityEngine;

/// <summary>
/// Adds nothing to MonoBehaviour; Sheep and TouchBackground derive from it, so members added here
/// would reach both.
/// </summary>
public class MBehaviour : MonoBehaviour {
}

public delegate void GenericCallback(bool result);

/// <summary>
/// A line of text with a callback that may be null; Language.dialog fills content from the text
/// table and leaves callback null when it formats arguments.
/// </summary>
public class Dialog {
	public string content;
	public GenericCallback callback;
	public Dialog(string content, GenericCallback callback) {
		this.content = content;
		this.callback = callback;
	}
}

/// <summary>
/// A price: amount is counted in the given currency.
/// </summary>
public struct ItemCost {
	public InGameCurrency currency;
	public int amount;
	public ItemCost(InGameCurrency currency, int amount) {
		this.currency = currency;
		this.amount = amount;
	}
}

public interface IRadioSwitch {
	void SetPanel(int idx);
}

public enum InGameCurrency {coin, gem, tickC, tickG};
public enum FarmItem {doll, vaccine, sunny, cleaner, dog, saving, food1, food2};
public enum ItemType {doll, vaccine, sunny, cleaner, dog, saving, food1, food2};
public enum FarmEventEnum {none, rain, snow, famine, hygene, wolf};
public enum ShepherdMissionEnum {none, coin1k, coin2k, coin3k, coin4k, coin5k, grow5, grow20, evolve3, evolve15};
public enum ReplayEnum {tut1, tut2, tut3, tut4, tut5, tut6, questlog};
public enum leaderboardType {me, friend, top};
public enum RewardType {currency, item};
/// <summary>
/// TrophyClass.list has one slot for each value here, and a value's name is used as its Google
/// achievement name, so renaming or reordering values changes that mapping.
/// </summary>
public enum TrophyEnum {sheepSold10, sheepSold100, revenue10k, playerLvl10, sheepUnlocked10};
