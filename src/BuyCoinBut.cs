/*
 * Package button that, on release, copies its gemCost into BuyCoinTab.instance as both the pending
 * cost and N0 text, e.g. 1200 shows "1,200" under an en-US culture.
 */
using UnityEngine;

public class BuyCoinBut : MonoBehaviour
{
    public int gemCost;

    private UISprite mySprite;

    void Start()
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
            MasterAudio.PlaySoundAndForget("Click");
            mySprite.color = Color.white;
            BuyCoinTab.instance.priceLabel.text = gemCost.ToString("N0");
            BuyCoinTab.instance.gemCost = gemCost;
        }
    }
}
