/*
 * Sale result panel. On enable it reads the sheep from ObservePanel.subject and blanks the labels
 * if there is none. Otherwise it fills in the name, breed and stars, counts the price up from 0 to
 * the static sellingPrice, plays a sound and shows a sprite chosen by status. In both cases an
 * interstitial ad may be shown 3.7 seconds after enabling.
 */
using System.Collections;
using UnityEngine;

public class SoldPanel : MonoBehaviour
{
    /// <summary>
    /// Read on enable; a value of zero or less plays the "Sad" sound and leaves the price label at
    /// "0".
    /// </summary>
    public static int sellingPrice;

    public UILabel sheepName;
    public UILabel sheepBreed;
    public UILabel priceLabel;
    public SheepSprite sheepSprite;
    public UISprite[] stars = new UISprite[5];

    static Sheep subject
    {
        get { return ObservePanel.subject; }
    }

    void OnEnable()
    {
        if (subject == null)
        {
            sheepName.text = string.Empty;
            sheepBreed.text = string.Empty;
            SetStar(0);
            priceLabel.text = string.Empty;
        }
        else
        {
            sheepName.text = "[000000]" + subject.sheepName;
            sheepBreed.text = TextLocalization.Language.text(subject.breedName);
            SetStar(ShephardConfig.SheepCfg[subject.breedName]["star"].AsInt);
            priceLabel.text = "0";
            if (sellingPrice > 0)
            {
                StartCoroutine(numberUp(priceLabel, sellingPrice, 0, 0.6f));
                MasterAudio.PlaySoundAndForget("Good");
            }
            else
            {
                MasterAudio.PlaySoundAndForget("Sad");
            }
            string breedName = subject.breedName;
            Debug.Log(breedName);
            // Status 0 shows the breed's child sprite from config, status 2 a fixed sprite key,
            // and any other status the breed itself.
            switch(subject.status)
            {
                case 0:
                    breedName = ShephardConfig.SheepCfg[breedName]["child"];
                    break;
                case 2:
                    breedName = "ZZ00999";
                    break;
                default:
                    break;
            }
            sheepSprite.Show(breedName, true);
            sheepSprite.FadeIn();
        }

        Invoke("showAd", 3.7f);
    }

    void showAd()
    {
        // Below 2 total playing time the ad chance is 20%; otherwise it is 40%.
        if (SaveData.instance.totalPlayingTime < 2) // first 2 times
        {
            if (Random.value<0.2f)
                TelroTro.AdsController.showInterstitial();
        }
        else if (Random.value < 0.4f)
            TelroTro.AdsController.showInterstitial();
    }

    IEnumerator numberUp(UILabel label, int endNumber, int startNumber = 0, float speed = 1f)
    {
        float timer = 0f;
        while (timer < 1f)
        {
            // With speed 0.6 the count-up lasts about 1.67 seconds. The cast truncates, but timer
            // overshoots 1 and Lerp clamps, so the last frame shows endNumber.
            timer += Time.deltaTime * speed;
            label.text = ((int)Mathf.Lerp(startNumber, endNumber, timer)).ToString();
            yield return null;
        }
    }

    void SetStar(int rank)
    {
        StartCoroutine(StarAnim(rank));
    }

    IEnumerator StarAnim(int rank)
    {
        // Every star is reset to transparent before the fade-ins, including when rank is 0, so
        // unearned stars stay invisible.
        for (int i = 0; i < stars.Length; ++i)
        {
            stars[i].enabled = true;
            stars[i].alpha = 0;
        }
        yield return new WaitForSeconds(0.5f);

        // At this speed each star fades in over about 0.42 seconds, after a 0.5 second wait. The
        // first rank stars fade in one after another.
        float speed = 2.368421f;
        for (int i = 0; i < rank; ++i)
        {
            float timer = 0f;
            while (timer < 1f)
            {
                timer += Time.deltaTime * speed;
                stars[i].alpha = Mathf.Min(timer, 1f);
                yield return null;
            }
        }
    }
}
