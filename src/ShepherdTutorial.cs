/*
 * Scripted tutorial. On a stage-0 save it hides the HUD, pans the camera right and then left until
 * the background edges report stop, and queues intro dialog whose callbacks reveal the HUD and
 * open the shop. Later steps arrive through Load from TutorialButton and game code. Each step
 * queues dialog lines and may start or stop one blinking highlight, which Update animates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShepherdTutorial : MonoBehaviour
{
    public static ShepherdTutorial instance;
    public GameObject HUD;
    public TouchBackground background;
    public UISprite shopSprite;
    public GameObject shopPanel;
    public UISprite buySheepSprite;
    public GameObject observePanel;
    public UISprite feedSprite;
    public UISprite grassSprite;
    public GameObject itemPanel;
    public UISprite itemSprite;
    public UISprite vaccineSprite;
    public UISprite sellSprite;
    /// <summary>
    /// Only one sprite blinks at a time. blinkSprite replaces it without restoring the previous
    /// sprite's color; unblink is what resets that color.
    /// </summary>
    UISprite spriteToBlink;
    bool blinking;
    /// <summary>
    /// The sign sets the direction: positive fades toward grey and negative back to white, at 2
    /// units per second, so one full cycle takes about a second.
    /// </summary>
    float blinkspeed = 2f;
    float timer;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (SaveData.instance.tutorialStage == 0)
        {
            HUD.SetActive(false);
            StartCoroutine(demoFarm());
        }
    }

    void Update()
    {
        if (!blinking) return;
        // Example at 60 fps: timer grows about 0.033 per frame. Once it passes 1 the speed flips
        // and it falls back, flipping again below 0; Lerp clamps, so any overshoot just holds
        // white or grey for a frame.
        timer += Time.deltaTime * blinkspeed;
        spriteToBlink.color = Color.Lerp(Color.white, Color.grey, timer);
        if (timer > 1f && blinkspeed > 0) blinkspeed = -blinkspeed;
        if (timer < 0f && blinkspeed < 0) blinkspeed = -blinkspeed;
    }

    IEnumerator demoFarm()
    {
        // The background component is disabled for the scripted pan and re-enabled before the
        // dialog starts.
        background.enabled = false;
        Transform camTrans = background.worldCam.transform;
        yield return new WaitForSeconds(0.3f);
        // The camera moves 8 units per second right until background.right.stop is set, then left
        // until background.left.stop is. The coroutine stays in a loop until its flag is set.
        while (!background.right.stop)
        {
            camTrans.localPosition += new Vector3(Time.deltaTime * 8, 0, 0);
            yield return null;
        }
        yield return new WaitForSeconds(0.3f);
        while (!background.left.stop)
        {
            camTrans.localPosition += new Vector3(Time.deltaTime * -8, 0, 0);
            yield return null;
        }
        yield return new WaitForSeconds(0.15f);
        background.enabled = true;
        DialogWindow.Add(TextLocalization.Language.dialog("A001"));
        DialogWindow.Add(TextLocalization.Language.dialog("A002"));
        DialogWindow.Add(TextLocalization.Language.dialog("A003"));
        DialogWindow.Add(TextLocalization.Language.dialog("A004"));
        DialogWindow.Add(TextLocalization.Language.dialog("A005"));
        DialogWindow.Add(TextLocalization.Language.dialog("A006"));
        DialogWindow.Add(TextLocalization.Language.dialog("A007"));
        DialogWindow.Add(TextLocalization.Language.dialog("A008"));
        // Callbacks run when their line is reached: A009 shows the HUD and blinks the shop button,
        // and A010 opens the shop and blinks the buy-sheep button.
        DialogWindow.Add(TextLocalization.Language.dialog("A009", ShowUI));
        DialogWindow.Add(TextLocalization.Language.dialog("A010", ShowBuySheepButton));
        DialogWindow.Add(TextLocalization.Language.dialog("A011"));
    }

    /// <summary>
    /// The number is an event id, e.g. from TutorialButton.triggerEvent or BuyFeedButton's Load(4).
    /// It is not SaveData.tutorialStage itself, though some cases change that value.
    /// </summary>
    public void Load(int stage)
    {
        // Numbers with no case fall through the switch with no effect.
        switch (stage)
        {
            case 1:// done buying
                unblink();
                DialogWindow.Add(TextLocalization.Language.dialog("A012"));
                DialogWindow.Add(TextLocalization.Language.dialog("A013"));
                DialogWindow.Add(TextLocalization.Language.dialog("A015"));
                DialogWindow.Add(TextLocalization.Language.dialog("A016", ShowFeed));
                DialogWindow.Add(TextLocalization.Language.dialog("A017"));
                DialogWindow.Add(TextLocalization.Language.dialog("A018"));
                DialogWindow.Add(TextLocalization.Language.dialog("A019"));
                DialogWindow.Add(TextLocalization.Language.dialog("A020"));
                DialogWindow.Add(TextLocalization.Language.dialog("A021a"));
                break;
            case 2://done feeding
                unblink();
                // After feeding, the grass sprite blinks until event 3 clears it.
                blinkSprite(grassSprite);
                DialogWindow.Add(TextLocalization.Language.dialog("A021b"));
                break;
            case 3://grass finished
                unblink();
                break;
            case 4:
                DialogWindow.Add(TextLocalization.Language.dialog("A021c"));
                break;
            case 5:// sheep returned
                DialogWindow.Add(TextLocalization.Language.dialog("A022"));
                DialogWindow.Add(TextLocalization.Language.dialog("A023"));
                DialogWindow.Add(TextLocalization.Language.dialog("A024", ShowItemBlink));
                DialogWindow.Add(TextLocalization.Language.dialog("A025", ShowBuyVaccine));
                DialogWindow.Add(TextLocalization.Language.dialog("A026"));
                break;
            case 6:// bought vaccine
                unblink();
                DialogWindow.Add(TextLocalization.Language.dialog("A027"));
                DialogWindow.Add(TextLocalization.Language.dialog("A028"));
                break;
            case 7:// vaccine used
                DialogWindow.Add(TextLocalization.Language.dialog("A029"));
                DialogWindow.Add(TextLocalization.Language.dialog("A030A"));
                break;
            case 8://cured
                DialogWindow.Add(TextLocalization.Language.dialog("A029"));
                DialogWindow.Add(TextLocalization.Language.dialog("A030"));
                DialogWindow.Add(TextLocalization.Language.dialog("A031"));
                DialogWindow.Add(TextLocalization.Language.dialog("A032"));
                DialogWindow.Add(TextLocalization.Language.dialog("A033", ShowSellBlink));
                break;
            case 9://sold
                unblink();
                DialogWindow.Add(TextLocalization.Language.dialog("A034"));
                DialogWindow.Add(TextLocalization.Language.dialog("A035"));
                DialogWindow.Add(TextLocalization.Language.dialog("A036"));
                DialogWindow.Add(TextLocalization.Language.dialog("A037"));
                DialogWindow.Add(TextLocalization.Language.dialog("A038"));
                break;
            case 10:// mission tutorial
                DialogWindow.Add(TextLocalization.Language.dialog("A043"));
                DialogWindow.Add(TextLocalization.Language.dialog("A044"));
                DialogWindow.Add(TextLocalization.Language.dialog("A045"));
                DialogWindow.Add(TextLocalization.Language.dialog("A046"));
                break;
            case 11:// mission done
                DialogWindow.Add(TextLocalization.Language.dialog("A047"));
                DialogWindow.Add(TextLocalization.Language.dialog("A047a"));
                DialogWindow.Add(TextLocalization.Language.dialog("A048"));
                DialogWindow.Add(TextLocalization.Language.dialog("A049"));
                DialogWindow.Add(TextLocalization.Language.dialog("A050"));
                DialogWindow.Add(TextLocalization.Language.dialog("A051"));
                DialogWindow.Add(TextLocalization.Language.dialog("A052"));
                // Finishing the mission tutorial writes stage 8 and saves at once. Case 12
                // replaces the current mission and resets its progress without calling save.
                SaveData.instance.tutorialStage = 8;
                SaveData.save();
                break;
            case 12:
                DialogWindow.Add(TextLocalization.Language.dialog("A029"));
                DialogWindow.Add(TextLocalization.Language.dialog("A055"));
                DialogWindow.Add(TextLocalization.Language.dialog("A056"));
                DialogWindow.Add(TextLocalization.Language.dialog("A057"));
                DialogWindow.Add(TextLocalization.Language.dialog("A058"));
                SaveData.instance.currentMission = ShepherdMission.Generate();
                SaveData.instance.missionProgress = 0;
                break;
        }
    }

    /// <summary>
    /// The bool passed by the dialog callback is not used by any of the Show methods.
    /// </summary>
    void ShowUI(bool result)
    {
        HUD.SetActive(true);
        blinkSprite(shopSprite);
    }

    void ShowBuySheepButton(bool result)
    {
        // The shop highlight is cleared before the shop panel opens and the buy-sheep sprite
        // starts blinking.
        unblink();
        OpenPanelButton.Open(shopPanel);
        blinkSprite(buySheepSprite);
    }

    void ShowFeed(bool result)
    {
        observePanel.SetActive(false);
        blinkSprite(feedSprite);
    }

    void ShowItemBlink(bool result)
    {
        blinkSprite(itemSprite);
    }

    void ShowBuyVaccine(bool result)
    {
        unblink();
        OpenPanelButton.Open(itemPanel);
        blinkSprite(vaccineSprite);
    }

    void ShowSellBlink(bool result)
    {
        blinkSprite(sellSprite);
    }

    void blinkSprite(UISprite sprite)
    {
        spriteToBlink = sprite;
        blinking = true;
    }

    void unblink()
    {
        // The color is reset to white so the sprite does not stay at a grey midpoint when blinking
        // stops.
        if (spriteToBlink != null) spriteToBlink.color = Color.white;
        blinking = false;
    }
}
