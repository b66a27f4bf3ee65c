/*
 * Holds the selected gem cost for a gem-to-coin exchange. Buttons set gemCost, confirmBuy opens a
 * confirmation dialog, and a yes sends the exchange request. The static completion callback then
 * deducts the gems locally and credits the coins the server reported.
 */
using UnityEngine;

public class BuyCoinTab : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; BuyCoinBut and the static callback reach the panel through it, so the last
    /// panel to wake is the one used.
    /// </summary>
    public static BuyCoinTab instance;
    public UILabel priceLabel;
    public int gemCost;

    void Awake()
    {
        instance = this;
        priceLabel.text = gemCost.ToString("N0");
    }

    public static void OnTransactionCompleted(string error, string message)
    {
        if (error == null)
        {
            // The gem charge uses instance.gemCost as it is when the reply arrives, not when the
            // request was sent. message must be an integer string or int.Parse throws.
            SaveData.pay(new ItemCost(InGameCurrency.gem, instance.gemCost));
            SaveData.earnCurrency(InGameCurrency.coin, int.Parse(message));
            TextEffect.PlayOnQueueAndForget(message + " Coin Received", 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
            new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0), new Color(1, 0.2f, 0.2f, 1), 3.8f), new TextScaleTween(0.3f, 1, 3.8f), new TextPositionTween(new Vector3(0, 50), Vector3.zero, 3.8f)), 0.7f,
            new TextEffectPackage(new TextColorTween(new Color(1, 0.2f, 0.2f, 1), new Color(1, 0.5f, 0.5f, 0), 3)));
        }
    }

    public void confirmBuy()
    {
        ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuy"), OnDialogue);
    }

    private void OnDialogue(bool result)
    {
        if (result)
        {
            // The "Gem => Coin" text shows only when a network is reachable, but the exchange
            // request below is sent either way.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                TextEffect.PlayOnQueueAndForget("Gem => Coin", 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
                    new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0), new Color(1, 0.2f, 0.2f, 1), 3.8f), new TextScaleTween(0.3f, 1, 3.8f), new TextPositionTween(new Vector3(0, 50), Vector3.zero, 3.8f)), 0.7f,
                    new TextEffectPackage(new TextColorTween(new Color(1, 0.2f, 0.2f, 1), new Color(1, 0.5f, 0.5f, 0), 3)));
            }
            ElbeTix.PlayerProfile.currencyExchange("gem", "coin", gemCost, OnTransactionCompleted);
        }
    }
}
