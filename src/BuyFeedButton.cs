/*
 * Feed shop button: on release it checks the coin price from the feed config. If the player can
 * afford it, it asks for confirmation; otherwise it shows a floating "cannot afford" text. On yes
 * it spawns the feed, advances the tutorial from stage 1, charges coins locally and reports the
 * spend to the server.
 */
using UnityEngine;

public class BuyFeedButton : MonoBehaviour
{
    public string feedID;

    private UISprite mySprite;
    private ItemCost myCost;

    void Start()
    {
        mySprite = GetComponent<UISprite>();
        // The price is read once in Start, and feedID is the key into FeedCfg for both this price
        // and the feed id.
        myCost = new ItemCost(InGameCurrency.coin, ShephardConfig.FeedCfg[feedID]["price"].AsInt);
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
            if (SaveData.canAfford(myCost))
            {
                ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuy"), myCost, OnDialogue);
            }
            else
            {
                TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("cannotAfford"), 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
                    new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0), new Color(1, 0.2f, 0.2f, 1), 3.8f), new TextScaleTween(0.3f, 1, 3.8f), new TextPositionTween(new Vector3(0, 50), Vector3.zero, 3.8f)), 0.7f,
                    new TextEffectPackage(new TextColorTween(new Color(1, 0.2f, 0.2f, 1), new Color(1, 0.5f, 0.5f, 0), 3)));
            }
        }
    }

    private void OnDialogue(bool result)
    {
        if (result)
        {
            // The spawned feed takes its id from the same config entry that gave the price.
            SheepSpawner.AddFeed(feedID).id = ShephardConfig.FeedCfg[feedID]["id"].AsInt;
            // Buying feed during tutorial stage 1 moves the tutorial to stage 2 and queues event
            // 4.
            if (SaveData.instance.tutorialStage == 1)
            {
                SaveData.instance.tutorialStage = 2;
                ShepherdTutorial.instance.Load(4);
            }
            SaveData.pay(myCost);
            // Coins are deducted locally before the stats report. The callback takes no action on
            // either outcome, so the local charge stands whatever the server replies.
            ElbeTix.PlayerProfile.statsQuery(new ElbeTix.StatsQuery(ElbeTix.StatsAction.spend, "coin", myCost.amount), onCoinSpent);
        }
    }

    private void onCoinSpent(string error, string message)
    {
        if (error != null)
        {
            return;
        }
    }
}
