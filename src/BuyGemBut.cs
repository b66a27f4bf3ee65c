/*
 * Gem package button: on release it puts its store price string and sku into BuyGemTab.instance
 * for the purchase.
 */
using UnityEngine;

public class BuyGemBut:MonoBehaviour
{
    public string sku;
    public string priceString = string.Empty;

    private UISprite mySprite;

    void Start()
    {
        mySprite = GetComponent<UISprite>();
        string tmp = ZalladexIAP.IapController.instance.getPriceString(sku);
        // The store price replaces the default only when it is longer than one character, so an
        // empty or one-character result keeps the inspector-set priceString.
        if (tmp.Length > 1)
        {
            priceString = tmp;
        }
    }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            mySprite.color = Color.gray;
        }
        else
        {
            MasterAudio.PlaySoundAndForget("Click");
            mySprite.color = Color.white;
            BuyGemTab.instance.priceLabel.text = priceString;
            BuyGemTab.instance.sku = sku;
        }
    }
}
