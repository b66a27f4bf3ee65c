/*
 * Shop tab for farm items bought with coins. Picking an item and calling Refresh update the price,
 * the description and the buy button. confirmBuy asks for confirmation, and OnDialogue sends a
 * coin spend query to the server. The static OnTransactionCompleted then reaches the tab through
 * instance, deducts the coins locally, grants the item, applies its effect and saves.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using ElbeTix;
public class BuyItemTab : MonoBehaviour {
	/// <summary>
	/// Both arrays are indexed by (int)chosenItem, so their order must follow FarmItem's numbering:
	/// index 6 costs 300 and uses description key food1.
	/// </summary>
	private int[] prices = new int[]{500,1000,1000,1000,1000,1000,300,500};
	private string[] des = new string[]{"doll","vaccine","sunny","cleaner","dog","saving","food1","food2"};
	public static BuyItemTab instance;
	public UILabel priceLabel;
	public UILabel itemDescription;
	public FarmItem chosenItem;
	public Collider buyButton;
	public UILabel buttonLabel;

	void Awake () {
		instance = this;
	}

	void OnEnable() {
		Refresh();
	}

	public void Refresh() {
		priceLabel.text = prices[(int)chosenItem].ToString("N0");
		itemDescription.text = TextLocalization.Language.text(des[(int)chosenItem]);
		// Owned items disable the button's collider, so they can't be bought twice.
		if (SaveData.instance.HasItem(chosenItem))
		{
			buyButton.enabled = false;
			buttonLabel.text = TextLocalization.Language.text("owned");
		}
		else
		{
			buyButton.enabled = true;
			buttonLabel.text = TextLocalization.Language.text("buy");
		}
	}
	public static void OnTransactionCompleted(string error, string message) {
		Loading.Hide();
		if (error==null)
		{
			// Runs only after the server accepted the spend, and the local coin balance then drops
			// by the same price.
			SaveData.pay(new ItemCost(InGameCurrency.coin,instance.prices[(int)instance.chosenItem]));
			SaveData.instance.AddItem(instance.chosenItem);
			switch (instance.chosenItem) {
			case FarmItem.food1:
				// Food lasts 4 hours from server time for food1 and 8 hours for food2, and
				// notifications are rescheduled for the new expiry.
				SaveData.instance.foodExpire = PlayerProfile.ServerTime.AddHours(4);
				SheepSpawner.AddItem("food");
				FarmController.instance.UpdateLocalNotifications();
				break;
			case FarmItem.food2:
				SaveData.instance.foodExpire = PlayerProfile.ServerTime.AddHours(8);
				SheepSpawner.AddItem("food");
				FarmController.instance.UpdateLocalNotifications();
				break;
			case FarmItem.dog:
				SheepSpawner.AddItem("dog");
				break;
			case FarmItem.cleaner:
				SheepSpawner.AddItem("cleaner");
				break;
			case FarmItem.doll:
				SheepSpawner.AddItem("doll");
				break;
			case FarmItem.vaccine:
				SheepSpawner.Vaccine.SetActive(true);
				break;
			case FarmItem.sunny:
				SheepSpawner.SunnyDoll.SetActive(true);
				break;
			case FarmItem.saving:
				SheepSpawner.SavingPlan.SetActive(true);
				break;
			default:
				break;
			}
			instance.Refresh();
			// Buying in tutorial stage 3 moves it to 4 and loads tutorial step 6. This comes
			// before the save, so the new stage is stored.
			if (SaveData.instance.tutorialStage == 3) {
				SaveData.instance.tutorialStage = 4;
				ShepherdTutorial.instance.Load(6);
			}
			SaveData.save();
		}
	}

	public void confirmBuy() {
		ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuy"), new GenericCallback(OnDialogue));
	}
	void OnDialogue(bool result) {
		if (result) {
			Loading.Show();
			PlayerProfile.statsQuery(new StatsQuery(StatsAction.spend, "coin", prices[(int)chosenItem]), new ZallaDexProfileCallback(OnTransactionCompleted));
		}
	}
}
