/*
 * Selling the sheep in ObservePanel.subject takes a press, a confirmation and a server query. Only
 * after the server answers without error does onPetSold remove the sheep locally, open the sold
 * panel and update counters, coins, stats and experience. The price field carries the amount from
 * onPetSold to onCoinUpdate.
 */
using UnityEngine;

public class SellSheepButton : MonoBehaviour
{
	public GameObject soldPanel;

	private UISprite mySprite;
	private int price;
	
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
			
			// With nothing selected, the press only shows a red floating notice and no
			// confirmation opens.
			if (ObservePanel.subject == null)
			{
				TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("No Sheep selected"),
				                                120,
				                                new UnityEngine.Vector3(0.5f*Screen.width, 0.8f*Screen.height),
				                                new TextEffectPackage(new TextColorTween(new Color(1f, 1f, 1f, 0f), new Color(1f, 0.2f, 0.2f, 1f), 3.8f),
				                                                      new TextScaleTween(0.3f, 1f, 3.8f),
				                                                      new TextPositionTween(new Vector3(0f, 50f), Vector3.zero, 3.8f)),
				                                0.7f,
				                                new TextEffectPackage(new TextColorTween(new Color(1f, 0.2f, 0.2f, 1f), new Color(1f, 0.5f, 0.5f, 0f), 3f)));
			}
			else
			{
				ConfirmationWindow.Create(TextLocalization.Language.text("confirmSell"), new GenericCallback(OnDialogue)); 
			}
		}
	}

	private void OnDialogue(bool result)
	{
		if (result)
		{
			Debug.Log("sell sheep");
			
			// sheepID must be numeric text, or int.Parse throws before the query is sent. The
			// loading overlay stays up until onPetSold hides it.
			ElbeTix.PlayerProfile.petQuery(new ElbeTix.PetQuery(ElbeTix.PetAction.updateStatus, int.Parse(ObservePanel.subject.sheepID), 99), onPetSold);
			Loading.Show();
		}
	}
	
	private void onPetSold(string error, string message)
	{	    
		Loading.Hide();
		if (error != null)
		{
			// On error nothing local changes, so the sheep stays in the save data.
			return;
		}

		price = 0;
		string breed = ObservePanel.subject.breedName;
		// Experience is 3 × ((star − 1) / 2) + 5 with integer division: star 1 or 2 gives 5, star
		// 3 or 4 gives 8, star 5 gives 11.
		int myxp = 3*((ShephardConfig.SheepCfg[ObservePanel.subject.breedName]["star"].AsInt - 1)/2) + 5;

		// Only status 1 earns the configured price. Any other status sells for 0, which skips the
		// coin, revenue and experience updates below and calls SaveData.save directly.
		if (ObservePanel.subject.status == 1)
		{
			price = ShephardConfig.SheepCfg[ObservePanel.subject.breedName]["price"].AsInt;
		}

		SoldPanel.sellingPrice = price;
		
		OpenPanelButton.Open(soldPanel);
		
		SaveData.instance.RemoveSheep(ObservePanel.subject);
		SaveData.instance.sheepSoldTotal += 1;
		ElbeTix.PlayerProfile.statsQuery(new ElbeTix.StatsQuery(ElbeTix.StatsAction.set, "sheepSold", SaveData.instance.sheepSoldTotal), onUpdate);
		
		FarmController.instance.UpdateLocalNotifications();
		
		if (SaveData.instance.tutorialStage == 5)
		{
			SaveData.instance.tutorialStage = 6;
			ShepherdTutorial.instance.Load(9);
		}
		
		if (price > 0)
		{			
			SaveData.earnCurrency(InGameCurrency.coin, price);
			ElbeTix.PlayerProfile.statsQuery(new ElbeTix.StatsQuery(ElbeTix.StatsAction.earn, "coin", price), onCoinUpdate);
			
			SaveData.instance.sheepSold[breed].AsInt = SaveData.instance.sheepSold[breed].AsInt + 1;
			SaveData.instance.dailyRevenue += price;
				
			// dailyRevenueHi holds the best dailyRevenue seen, e.g. 300 earned today after a best
			// of 250 raises it to 300.
			if (SaveData.instance.dailyRevenue > SaveData.instance.dailyRevenueHi)
				SaveData.instance.dailyRevenueHi = SaveData.instance.dailyRevenue;
			SaveData.instance.revenueTotal += price;
			SaveData.instance.salesDate = ElbeTix.PlayerProfile.ServerTime.ToString("MM-dd-yyyy");
			
			ElbeTix.PlayerProfile.statsQuery(new ElbeTix.StatsQuery(ElbeTix.StatsAction.set, "dailyRevenue", SaveData.instance.dailyRevenueHi), onUpdate);
			ElbeTix.PlayerProfile.statsQuery(new ElbeTix.StatsQuery(ElbeTix.StatsAction.set, "sheepUnlocked", SaveData.instance.sheepUnlocked), onUpdate);
			
			SaveData.earnXp(myxp); 
		}
		else
		{
			SaveData.save();
		}
	}
	
	private void onCoinUpdate(string error, string message)
	{
		ShepherdMission.AddCoinEarned(price);
	}
	
	private void onUpdate(string error, string message)
	{
	}
}
