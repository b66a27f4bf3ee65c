/*
 * Button that draws a random sheep in exchange for coins, gems or a ticket. OnEnable and
 * checkTicket decide whether a ticket will be used and label the button. OnPress checks the sheep
 * cap and affordability, then opens a confirmation. OnDialogue sends the draw to the server with
 * the matching currency key and amount. On success, onPetDrawn spawns and registers the sheep,
 * opens the observe panel, deducts the same cost locally, advances the tutorial and saves.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using ElbeTix;

public class BuySheepButton : MonoBehaviour {
	public GameObject observePanel;
	public UILabel myLabel;
	/// <summary>
	/// Price variants: coin400 costs 400 coins or one C ticket, coin5k costs 5000 coins with no
	/// ticket option, and gem costs 10 gems or one G ticket.
	/// </summary>
	public enum BuySheepEnum
	{
		coin400,
		coin5k,
		gem
	}
	public BuySheepEnum type;
	public UISprite mySprite;

	/// <summary>
	/// Set by checkTicket and read at press, request and payment time. The ticket choice shown on
	/// the label therefore decides what is sent to the server and what is charged locally.
	/// </summary>
	private bool useTicket;
	void OnEnable()
	{
		checkTicket();
	}
	/// <summary>
	/// A positive ticket count switches the label to useTicket. The coin5k variant ignores tickets.
	/// </summary>
	private void checkTicket()
	{
		if(type==BuySheepEnum.gem)
		{
			if(SaveData.instance.ticketG>0)
			{
				useTicket = true;
				myLabel.text = TextLocalization.Language.text("useTicket");
			}
			else
			{
				useTicket=false;
				myLabel.text = TextLocalization.Language.text("buy");
			}
		}
		else if (type== BuySheepEnum.coin400)
		{
			if(SaveData.instance.ticketC>0)
			{
				useTicket = true;
				myLabel.text = TextLocalization.Language.text("useTicket");
			}
			else
			{
				useTicket=false;
				myLabel.text = TextLocalization.Language.text("buy");
			}
		}
		else
		{
			useTicket = false;
			myLabel.text = TextLocalization.Language.text("buy");
		}
	}
	void OnPress(bool pressed) {
		if (pressed)
			mySprite.color = Color.gray;
		else {
			mySprite.color = Color.white;
			MasterAudio.PlaySoundAndForget("Click");
			// Ten or more sheep block any purchase, before affordability is checked.
			if (SaveData.instance.Sheeps.Count>9){
				TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("tooManySheep"), 120, new Vector3(0.5f*Screen.width, 0.8f*Screen.height), 
				new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0), new Color(1, 0.2f, 0.2f, 1), 3.8f),
				                              new TextScaleTween(0.3f, 1f, 3.8f),
				                              new TextPositionTween(new Vector3(0f,50f), Vector3.zero, 3.8f)
				                              ), 0.7f, new TextEffectPackage(new TextColorTween(new Color(1,0.2f,0.2f,1), new Color(1,0.5f,0.5f,0), 3f))
				);
			}
			else if(type==BuySheepEnum.gem)
			{
				// Holding a ticket skips the currency check, so a player with a ticket but no gems
				// can still confirm.
				if (useTicket || SaveData.canAfford(new ItemCost(InGameCurrency.gem, 10))) {
					ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuySheep"), new GenericCallback(OnDialogue));
				} else {
					TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("cannotAffordGem"), 120, new Vector3(0.5f*Screen.width, 0.8f*Screen.height), 
							new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0), new Color(1, 0.2f, 0.2f, 1), 3.8f),
							                              new TextScaleTween(0.3f, 1f, 3.8f),
							                              new TextPositionTween(new Vector3(0f,50f), Vector3.zero, 3.8f)
							                              ), 0.7f, new TextEffectPackage(new TextColorTween(new Color(1,0.2f,0.2f,1), new Color(1,0.5f,0.5f,0), 3f))
							);
				}
			}
			else if(type==BuySheepEnum.coin400)
			{
				if (useTicket || SaveData.canAfford(new ItemCost(InGameCurrency.coin, 400))) {
					ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuySheep"), new GenericCallback(OnDialogue));
				} else {
					TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("cannotAfford"), 120, new Vector3(0.5f*Screen.width, 0.8f*Screen.height), 
							new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0), new Color(1, 0.2f, 0.2f, 1), 3.8f),
							                              new TextScaleTween(0.3f, 1f, 3.8f),
							                              new TextPositionTween(new Vector3(0f,50f), Vector3.zero, 3.8f)
							                              ), 0.7f, new TextEffectPackage(new TextColorTween(new Color(1,0.2f,0.2f,1), new Color(1,0.5f,0.5f,0), 3f))
							);
				}
			}
			else
			{
				if (useTicket ||SaveData.canAfford(new ItemCost(InGameCurrency.coin, 5000))) {
					ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuySheep"), new GenericCallback(OnDialogue));
				} else {
					TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("cannotAfford"), 120, new Vector3(0.5f*Screen.width, 0.8f*Screen.height), 
													new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0), new Color(1, 0.2f, 0.2f, 1), 3.8f),
					                              new TextScaleTween(0.3f, 1f, 3.8f),
					                              new TextPositionTween(new Vector3(0f,50f), Vector3.zero, 3.8f)
					                              ), 0.7f, new TextEffectPackage(new TextColorTween(new Color(1,0.2f,0.2f,1), new Color(1,0.5f,0.5f,0), 3f))
					);
				}
			}
		}
	}

	void OnDialogue(bool result) {
		if (result) {
			if (type==BuySheepEnum.gem){
				if(useTicket)
				{
					// Ticket draws send a cost of 1 under tickG or tickC, while currency draws
					// send the full price.
					PlayerProfile.drawPet(ShephardInit.versionCode, "tickG", 1,1, new ZallaDexProfileCallback(onPetDrawn));
				}
				else
				{
					PlayerProfile.drawPet(ShephardInit.versionCode, "gem", 10,1, new ZallaDexProfileCallback(onPetDrawn));
				}
				// The loading overlay stays up until onPetDrawn hides it.
				Loading.Show();
			}
			else if (type== BuySheepEnum.coin400){
				if(useTicket)
				{
					PlayerProfile.drawPet(ShephardInit.versionCode, "tickC", 1,1, new ZallaDexProfileCallback(onPetDrawn));
				}
				else
				{
					PlayerProfile.drawPet(ShephardInit.versionCode, "coin", 400,1, new ZallaDexProfileCallback(onPetDrawn));
				}
				Loading.Show();
			}
			else
			{
				PlayerProfile.drawPet(ShephardInit.versionCode, "coin", 5000,1, new ZallaDexProfileCallback(onPetDrawn));
				Loading.Show();
			}
		}
	}

	void onPetDrawn(string error, string message) {
		// Hidden on both outcomes. On error nothing is spawned and nothing is charged locally.
		Loading.Hide();
		if (error == null) {
			// The new sheep's breed is the config's child entry for the pet type the server
			// returned in LastPet.
			Sheep newSheep = SheepSpawner.AddSheep(ShephardConfig.SheepCfg[PlayerProfile.LastPet.type]["child"]);
			SaveData.instance.AddSheep(newSheep, PlayerProfile.LastPet.id);
			ObservePanel.subject = newSheep;
			OpenPanelButton.Open(observePanel);
			// The deduction mirrors the currency and amount sent in OnDialogue, e.g. a gem draw
			// without a ticket pays 10 gems.
			if (type==BuySheepEnum.gem){
				if(useTicket){
					SaveData.pay(new ItemCost(InGameCurrency.tickG,1));
				}
				else
				{
					SaveData.pay(new ItemCost(InGameCurrency.gem,10));
				}
			}
			else if (type==BuySheepEnum.coin400){
				if(useTicket){
					SaveData.pay(new ItemCost(InGameCurrency.tickC,1));
				}
				else
				{
					SaveData.pay(new ItemCost(InGameCurrency.coin,400));
				}
			}
			else
			{
				SaveData.pay(new ItemCost(InGameCurrency.coin,5000));
			}
			// Stage 0 moves to 1 and loads step 1; stage 6 moves to 7 and loads step 10. The
			// checks run in turn, but a stage just set to 1 cannot match 6, so at most one fires
			// per draw.
			if (SaveData.instance.tutorialStage==0) {
				SaveData.instance.tutorialStage = 1;
				ShepherdTutorial.instance.Load(1);
			}
			if (SaveData.instance.tutorialStage==6) {
				SaveData.instance.tutorialStage = 7;
				ShepherdTutorial.instance.Load(10);
			}
			FarmController.instance.UpdateLocalNotifications();
			SaveData.save();
			// Rechecked last, so the label switches back to buy once the ticket count has reached
			// zero.
			checkTicket();
		}
	}
}
