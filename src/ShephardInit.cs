/*
 * Boot scene controller. Awake picks the language from the system locale, loads saved data and
 * local text, and sets up the profile service, in-app purchases and ads; Start then requests
 * server time. A login component calls StartGame, which runs a coroutine that loads the cloud
 * save, server language text and pet list and waits on their flags. It then either shows the
 * offline alert or fetches player stats and changes scene based on the tutorial stage.
 */
using System.Collections;
using UnityEngine;

public class ShephardInit : MonoBehaviour
{
    /// <summary>
    /// Static so that login components and OfflineStart can reach the scene object. It is cleared
    /// on disable and in Restart.
    /// </summary>
    static ShephardInit instance;
    public static int versionCode = 1;
    bool textLoading;
    bool stageLoading;
    bool coreLvlLoading;
    /// <summary>
    /// 1 while the pet request is pending, 0 on success and -1 on failure. StartGameC waits while
    /// it is above zero and treats -1 as offline.
    /// </summary>
    int petLoading;
    string languageFile;

    public SpriteRenderer logo;
    public GameObject offlineAlert;
    public GameObject normalLogin;
    public ShephardLogin fblogin;
    public UILabel errorLabel;
    public UILabel idLabel;
    public Sprite[] logoMat = new Sprite[3];

    bool timeLoaded;

    void Awake()
    {
        instance = this;
        // Any language other than Chinese or Japanese falls back to "en", which picks both the
        // Text/ resource and the logo.
        if (Application.systemLanguage == SystemLanguage.Chinese)
        {
            SystemSettings.SettingData.instance.language = "zh-tw";
        }
        else if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            SystemSettings.SettingData.instance.language = "jp";
        }
        else
        {
            SystemSettings.SettingData.instance.language = "en";
        }
        SaveData.load();
        TextLocalization.Language.loadFromResources("Text/" + SystemSettings.SettingData.instance.language);
        // English keeps the logo sprite set in the scene; only jp and zh-tw swap it, using logoMat
        // indices 0 and 1.
        if (SystemSettings.SettingData.instance.language == "jp")
            logo.sprite = logoMat[0];
        else if (SystemSettings.SettingData.instance.language == "zh-tw")
            logo.sprite = logoMat[1];

        ElbeTix.PlayerProfile.setGame("YOUR_GAME_ID");
        // BuyGemTab's static completion handler is registered here, so gem purchases finish
        // through it whichever scene is open.
        ZalladexIAP.IapController.instance.Init(OnIapInited, BuyGemTab.OnTransactionCompleted);
        TelroTro.AdsController.init();
    }

    void OnIapInited(string error, string message)
    {
    }

    void Start ()
    {
        SystemSettings.SoundSettings.updateVolume();
        // The ID label stays empty for a null or empty player ID.
        idLabel.text = SaveData.instance.playerID == null || SaveData.instance.playerID == string.Empty ? string.Empty : "ID " + SaveData.instance.playerID;
        // A saved social login hides the name-based login button. fbID and googleID are read with
        // Length, so neither can be null here.
        if (SaveData.instance.fbID.Length > 1 || SaveData.instance.googleID.Length > 1)
        {
            normalLogin.SetActive(false);
        }
        ElbeTix.PlayerProfile.LoadServerTime(ServerTimeLoaded);
    }

    void ServerTimeLoaded(string error, string message)
    {
        if (error == null)
        {
            Debug.Log(ElbeTix.PlayerProfile.ServerTime);
            // timeLoaded stays false on error, and StartGameC then shows the offline alert even
            // when every other load succeeded.
            timeLoaded = true;
        }
    }

    public static void StartGame()
    {
        instance.StartCoroutine(instance.StartGameC());
    }

    public static void OfflineStart(string error)
    {
        Loading.Hide();
        instance.errorLabel.text = error;
        instance.offlineAlert.SetActive(true);
    }

    IEnumerator StartGameC()
    {
        SaveData.CloudLoad();
        LoadLanguage();
        LoadPet();

        while(SaveData.cloudLoading)
        {
            yield return null;
        }
        while(textLoading || petLoading>0)
        {
            yield return null;
        }

        // An empty languageFile, set when the language request fails, skips merging server text
        // and leaves the local file in use.
        if (languageFile.Length > 0) TextLocalization.Language.appendLanguage(languageFile);

        // A failed pet list or missing server time stops the start here; stats are fetched only
        // when both succeeded.
        if (petLoading ==-1 || !timeLoaded)
        {
            Loading.Hide();
            offlineAlert.SetActive(true);
        }
        else
        {
            ElbeTix.PlayerProfile.getPlayerStats(StatsLoaded);
        }
    }

    void StatsLoaded(string error, string message)
    {
        if (error == null)
        {
            SaveData.UpdateStats(ElbeTix.PlayerProfile.playerStats);
            LoadLevel();
        }
        else
        {
            Loading.Hide();
            instance.offlineAlert.SetActive(true);
        }
    }

    void LoadLanguage()
    {
        textLoading = true;
        ElbeTix.PlayerProfile.getLanguage(OnLanguageLoaded);
    }

    void OnLanguageLoaded(string error, string message)
    {
        if (error == null)
        {
            languageFile = message;
        }
        else
        {
            languageFile = string.Empty;
        }
        textLoading = false;
    }
 
    void LoadPet()
    {
        petLoading = 1;
        ElbeTix.PlayerProfile.petQuery(new ElbeTix.PetQuery(ElbeTix.PetAction.list), OnPetLoaded);
    }

    void OnPetLoaded(string error, string message)
    {
        if (error != null)
        {
            petLoading = -1;
        }
        else
        {
            petLoading = 0;
        }
    }

    void OnStageLoaded(string error, string message)
    {
        stageLoading = false;
    }

    void OnDisable()
    {
        instance = null;
    }

    public void LoadLevel()
    {
        // Stage 0 means the tutorial has not begun, so scene 3 is loaded instead of scene 2.
        if (SaveData.instance.tutorialStage == 0)
        {
            SceneController.ChangeScene(3, true);
        }
        else
        {
            SceneController.ChangeScene(2, true);
        }
    }
    public void Restart()
    {
        ElbeTix.PlayerProfile.Release();
        TextEffect.Release();
        instance = null;
        // The profile and text effects are released and the static reference is cleared before
        // scene 0 reloads, so the next Awake starts from scratch.
        Application.LoadLevel(0);
    }

    IEnumerator reset()
    {
        yield return null;
        Application.LoadLevel(0);
    }
}
