/*
 * Holds the player's farm progress in one lazily created instance and moves it to and from JSON.
 * save() builds a fresh JSON document from the instance, the settings and every live Sheep, adds
 * an MD5 of playerID, playerName and dailyRevenueHi, stores it encrypted under the PlayerPrefs key
 * "data" and uploads it. load() reads that key and falls back to "backup" when decryption, parsing
 * or the hash check fails. It restores only identity, settings and tutorialStage; items, events,
 * sales and mission fields are read back only in OnCloudLoadComplete, and level and currency in
 * UpdateStats. AddSheep reads each sheep's stored fields from saveJSON, so a load must run before
 * sheep are added, or they start from defaults.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;     //for MD5 and SHA1
using System.Text;                      //for encodeing
using System.IO;                        //for stream
using System.Text.RegularExpressions;   //for regex
using System.Globalization;

using SimpleJSON;
using GameSecurity;
using TextLocalization;
using SystemSettings;
using ElbeTix;

public class SaveData
{
    /// <summary>
    /// True from the moment CloudLoad starts a download until OnCloudLoadComplete runs; it is reset
    /// before the error check, so it also clears when the download fails.
    /// </summary>
    public static bool cloudLoading = false;

    /// <summary>
    /// Backing field for instance; created on first access and never cleared here, since Release
    /// only swaps the sheep list.
    /// </summary>
    static SaveData _instance = null;

    public string playerID;
    public string playerName;
    public string fbID;
    public string googleID;
    public int tutorialStage;

    /// <summary>
    /// Overwritten from PlayerProfile.playerStats after each XP award and from UpdateStats, so
    /// local changes to these do not last past those calls.
    /// </summary>
    public safeInt level;
    public safeInt xp;

    /// <summary>
    /// Balances start at 1000 coins and 10 gems; pay and earnCurrency change them and refresh the
    /// HUD, and UpdateStats replaces all four from a server stats object.
    /// </summary>
    public safeInt coin;
    public safeInt gem;
    public safeInt ticketC;
    public safeInt ticketG;

    /// <summary>
    /// Part of the save hash together with playerID and playerName, so any change to how it turns
    /// into text stops existing saves from matching.
    /// </summary>
    public safeInt dailyRevenueHi;
    public safeInt dailyRevenue;
    public string salesDate;
    public safeInt sheepSoldTotal;
    public safeInt revenueTotal;

    /// <summary>
    /// Written as a float through an explicit cast and restored with setTime.
    /// </summary>
    public LogTime totalPlayingTime;

    public ShepherdMissionEnum currentMission;
    public safeInt missionProgress;

    /// <summary>
    /// Bit set indexed by FarmItem value; see HasItem.
    /// </summary>
    public int items;
    public DateTime foodExpire;
    /// <summary>
    /// Added to each loaded sheep's feedtime in AddSheep when positive; save() does not write it.
    /// </summary>
    public double minutesFed;
    /// <summary>
    /// Per-breed sold counts, saved and reloaded as a whole node; sheepUnlocked counts the entries
    /// above zero.
    /// </summary>
    public JSONClass sheepSold = new JSONClass();
    /// <summary>
    /// Set from the saved server time in OnCloudLoadComplete, or from the current server time when
    /// the save has none.
    /// </summary>
    public DateTime timeStamp;
    public DateTime saveTime;

    /// <summary>
    /// Ten slots; save() writes and OnCloudLoadComplete reads exactly this many, so slots a stored
    /// array lacks read as 0.
    /// </summary>
    public int[] eventOccurred = new int[10];
    public FarmEventEnum currentEvent;
    public int eventArg;
    public DateTime eventTime;

    public List<Sheep> Sheeps = new List<Sheep>();

    /// <summary>
    /// Last loaded save document; AddSheep reads per-sheep data from its sheepData node, and save()
    /// builds its own local document without updating this field.
    /// </summary>
    JSONClass saveJSON;

    /// <summary>
    /// Starting values for a new player; saveJSON starts empty, so sheepJSON lookups find nothing
    /// until a load replaces it.
    /// </summary>
    public SaveData()
    {
        playerID = string.Empty;
        playerName = string.Empty;
        fbID = string.Empty;
        googleID = string.Empty;
        level = 1;
        coin = 1000;
        gem = 10;
        xp = 0;
        ticketC = 0;
        ticketG = 0;
        dailyRevenueHi = 0;
        dailyRevenue = 0;
        sheepSoldTotal = 0;
        revenueTotal = 0;
        items = 0;

        totalPlayingTime = new LogTime(36f, 0.01f);
        totalPlayingTime.renameLooper("Total Playing Time");

        saveJSON = new JSONClass();
    }

    /// <summary>
    /// Lazily creates the shared SaveData; the static helpers such as save, pay and load all go
    /// through it.
    /// </summary>
    public static SaveData instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SaveData();
            }

            return _instance;
        }
    }

    /// <summary>
    /// AddSheep tests each per-sheep entry from this node against null before reading it.
    /// </summary>
    public JSONNode sheepJSON
    {
        get { return saveJSON["sheepData"]; }
    }

    /// <summary>
    /// Replaces the sheep list without calling GetSold on each sheep; every other field keeps its
    /// value.
    /// </summary>
    public static void Release()
    {
        instance.Sheeps = new List<Sheep>();
    }

    /// <summary>
    /// Returns 0 offline or without a Google profile; otherwise casts each index of
    /// TrophyClass.list to a TrophyEnum and counts the unlocked achievements, so that enum's order
    /// must match the list.
    /// </summary>
    public int TrophyCount
    {
        get
        {
            if (Application.internetReachability == NetworkReachability.NotReachable ||
                PlayerProfile.playerGoogleInfo == null)
            {
                return 0;
            }

            int result = 0;

            for (int i = 0; i < TrophyClass.list.Length; i++)
            {
                TrophyEnum trophy = (TrophyEnum)i;

                if (GooglePlayManager.instance.GetAchievement(TrophyClass.getName(trophy)).state == GPAchievementState.STATE_UNLOCKED)
                {
                    result++;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Walks sheepSold by position; for example the counts {a:3, b:0, c:1} give 2.
    /// </summary>
    public int sheepUnlocked
    {
        get
        {
            int result = 0;

            for(int i = 0; i < sheepSold.Count; i++)
            {
                if(sheepSold[i].AsInt > 0)
                {
                    result++;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Raises level locally only; the next onXpUpdated overwrites it from the server stats.
    /// </summary>
    public static void levelUp()
    {
        instance.level++;
    }

    /// <summary>
    /// Only coin and gem costs are compared with the balance; any other currency returns false.
    /// </summary>
    public static bool canAfford(ItemCost cost)
    {
        switch (cost.currency)
        {
            case InGameCurrency.coin:
                return instance.coin >= cost.amount;
            case InGameCurrency.gem:
                return instance.gem >= cost.amount;
            default:
                return false;
        }
    }
    /// <summary>
    /// Deducts without a balance check; for example a 300-coin cost on 1000 coins leaves 700. The
    /// HUD refresh is skipped when no FarmController exists.
    /// </summary>
    public static void pay(ItemCost cost)
    {
        switch (cost.currency)
        {
            case InGameCurrency.coin:
                instance.coin -= cost.amount;
                break;
            case InGameCurrency.gem:
                instance.gem -= cost.amount;
                break;
            case InGameCurrency.tickC:
                instance.ticketC -= cost.amount;
                break;
            case InGameCurrency.tickG:
                instance.ticketG -= cost.amount;
                break;
        }

        if (FarmController.instance != null)
            FarmController.instance.updateHUD();
    }
    /// <summary>
    /// Adds to the matching balance; an unlisted currency changes nothing but still refreshes the
    /// HUD.
    /// </summary>
    public static void earnCurrency(InGameCurrency currency, int amount)
    {
        switch (currency)
        {
            case InGameCurrency.coin:
                instance.coin += amount;
                break;
            case InGameCurrency.gem:
                instance.gem += amount;
                break;
            case InGameCurrency.tickC:
                instance.ticketC += amount;
                break;
            case InGameCurrency.tickG:
                instance.ticketG += amount;
                break;
        }

        if (FarmController.instance != null)
            FarmController.instance.updateHUD();
    }

    /// <summary>
    /// Sends the XP to PlayerProfile and lets onXpUpdated copy back the resulting level and xp, so
    /// the local values change only once that callback runs.
    /// </summary>
    public static void earnXp(int _xp)
    {
        PlayerProfile.addXP(_xp, instance.onXpUpdated);
    }

    /// <summary>
    /// Runs whether or not error is set, reading playerStats as they stand, then refreshes the HUD
    /// and writes a full save.
    /// </summary>
    void onXpUpdated(string error, string message)
    {
        level = PlayerProfile.playerStats["playerLvl"].AsInt;
        xp = PlayerProfile.playerStats["xp"].AsInt;

        if (FarmController.instance != null)
            FarmController.instance.updateHUD();

        save();
    }

    /// <summary>
    /// food2 shares food1's bit, so owning either reports both. Example: a FarmItem value of 3
    /// gives flag 8, and items 13 (binary 1101) contains it.
    /// </summary>
    public bool HasItem(FarmItem item)
    {
        if (item == FarmItem.food2)
            item = FarmItem.food1;

        int flag = 1 << (int)item;

        return (flag & items) == flag;
    }
    /// <summary>
    /// Setting a bit that is already set leaves items unchanged.
    /// </summary>
    public void AddItem(FarmItem item)
    {
        if (item == FarmItem.food2)
            item = FarmItem.food1;

        int flag = 1 << (int)item;

        items |= flag;
    }
    /// <summary>
    /// Removing food2 clears food1 as well, because both map to one bit.
    /// </summary>
    public void RemoveItem(FarmItem item)
    {
        if (item == FarmItem.food2)
            item = FarmItem.food1;

        int flag = 1 << (int)item;

        items &= ~flag;
    }
    /// <summary>
    /// Registers the sheep, then fills it in layers: LastPet defaults, then the matching PetList
    /// entry, then stored fields from saveJSON, with each later layer overwriting whatever it sets.
    /// </summary>
    public void AddSheep(Sheep newSheep, int id)
    {
        string sheepID = id.ToString();

        Sheeps.Add(newSheep);
        newSheep.sheepID = sheepID;

        //default sheep info
        if(PlayerProfile.LastPet.id == id)
        {
            newSheep.breedName = PlayerProfile.LastPet.type;
            newSheep.gender = PlayerProfile.LastPet.gender;
        }
        // Default birth time; replaced below when the save holds one.
        newSheep.birthtime = PlayerProfile.ServerTime;

        for(int i = 0; i < PlayerProfile.PetList.Length; i++)
        {
            if (PlayerProfile.PetList[i].id == id)
            {
                newSheep.breedName = PlayerProfile.PetList[i].type;
                newSheep.gender = PlayerProfile.PetList[i].gender;
                newSheep.status = PlayerProfile.PetList[i].status;
                break;
            }
        }

        //load from save
        if (sheepJSON[sheepID] != null)
        {
            newSheep.sheepName = sheepJSON[sheepID]["sheepName"];
            // Keeps the higher of the PetList status and the stored one, so a stored status cannot
            // lower what the pet list reports.
            newSheep.status = Mathf.Max(newSheep.status, sheepJSON[sheepID]["status"].AsInt);            
            newSheep.hunger = sheepJSON[sheepID]["hunger"].AsFloat;
            newSheep.age = sheepJSON[sheepID]["age"].AsFloat;
            newSheep.eaten = sheepJSON[sheepID]["eaten"].AsInt;

            // favefood is reallocated to the stored length, while knownfood keeps its existing
            // array and is filled from index 0.
            newSheep.favefood = new int[sheepJSON[sheepID]["favefood"].Count];
            for (int i = 0; i < newSheep.favefood.Length; i++)
            {
                newSheep.favefood[i] = sheepJSON[sheepID]["favefood"][i].AsInt;
            }
            for (int i = 0; i < sheepJSON[sheepID]["knownfood"].Count; i++)
            {
                newSheep.knownfood[i] = sheepJSON[sheepID]["knownfood"][i].AsInt;
            }

            if (sheepJSON[sheepID]["birthtime"] != null)
            {
                // Uses the same pattern save() writes, so the format strings on both sides must
                // stay identical.
                newSheep.birthtime =
                    DateTime.ParseExact(
                        sheepJSON[sheepID]["birthtime"],
                        "MM-dd-yyyy HH:mm:ss",
                        DateTimeFormatInfo.CurrentInfo,
                        DateTimeStyles.None);
            }

            newSheep.feedtime =
                DateTime.ParseExact(
                    sheepJSON[sheepID]["feedtime"],
                    "MM-dd-yyyy HH:mm:ss",
                    DateTimeFormatInfo.CurrentInfo,
                    DateTimeStyles.None);

            // Moves feedtime forward, as if the sheep had been fed that many minutes later.
            if (minutesFed > 0)
                newSheep.feedtime = newSheep.feedtime.AddMinutes(minutesFed);

            //check if sheep die of hunger on load
            float offlineTime = ((float)(PlayerProfile.ServerTime - newSheep.feedtime).TotalMinutes);
            float hungerTime = ShephardConfig.SheepCfg[newSheep.breedName]["hunger"].AsFloat;

            // Example: a breed hunger value of 120 and 30 minutes since feedtime give hunger 1 -
            // 30/120 = 0.75; 120 minutes or more give 0.
            if (offlineTime >= hungerTime)
            {
                newSheep.hunger = 0;
            }
            else
            {
                newSheep.hunger = 1f - (offlineTime / hungerTime);
                newSheep.hungerUpdate();
            }
        }

        // Only sheep without a name, new ones or stored ones lacking it, get a random name and
        // possibly favourite foods.
        if (newSheep.sheepName == null || newSheep.sheepName == string.Empty)
        {
            newSheep.sheepName = SheepFunction.RandomName(newSheep.gender);

            int _star = ShephardConfig.SheepCfg[newSheep.breedName]["star"].AsInt;
            // Favourite foods are rolled for breeds above one star once the tutorial has started,
            // or for any breed at tutorial stage 6; each pair is drawn from {2,4} with {7,9} or
            // from {3,5} with {6,8}, every choice at even odds.
            if (((_star > 1) && (tutorialStage > 0)) || (tutorialStage == 6))
            {
                newSheep.favefood = new int[2];
                if (UnityEngine.Random.value > 0.5f)
                {
                    newSheep.favefood[0] = (UnityEngine.Random.value > 0.5f) ? 2 : 4;
                    newSheep.favefood[1] = (UnityEngine.Random.value > 0.5f) ? 7 : 9;
                }
                else
                {
                    newSheep.favefood[0] = (UnityEngine.Random.value > 0.5f) ? 3 : 5;
                    newSheep.favefood[1] = (UnityEngine.Random.value > 0.5f) ? 6 : 8;
                }
            }
        }
    }
    /// <summary>
    /// Takes the sheep off the list before GetSold, so the next save() leaves it out.
    /// </summary>
    public void RemoveSheep(Sheep sheep)
    {
        Sheeps.Remove(sheep);

        sheep.GetSold();
    }

    /// <summary>
    /// Builds a new document from scratch, so keys not written here are not carried over from the
    /// loaded save; saveVersion 1 marks the format that load() hash-checks.
    /// </summary>
    public static void save()
    {
        JSONClass saveJSON = new JSONClass();
        saveJSON["saveVersion"].AsInt = 1;

        //other info
        saveJSON["playerID"] = instance.playerID;
        saveJSON["playerName"] = instance.playerName;
        saveJSON["fbID"] = instance.fbID;
        saveJSON["googleID"] = instance.googleID;
        saveJSON["level"].AsInt = instance.level;
        saveJSON["xp"].AsInt = instance.xp;
        saveJSON["coin"].AsInt = instance.coin;
        saveJSON["gem"].AsInt = instance.gem;
        saveJSON["ticketC"].AsInt = instance.ticketC;
        saveJSON["ticketG"].AsInt = instance.ticketG;
        saveJSON["sheepSoldTotal"].AsInt = instance.sheepSoldTotal;
        saveJSON["dailyRevenue"].AsInt = instance.dailyRevenue;
        saveJSON["dailyRevenueHi"].AsInt = instance.dailyRevenueHi;
        saveJSON["salesDate"] = instance.salesDate;
        saveJSON["revenueTotal"].AsInt = instance.revenueTotal;
        saveJSON["items"].AsInt = instance.items;
        saveJSON["foodExpire"] = instance.foodExpire.ToString("MM-dd-yyyy HH:mm:ss");
        saveJSON["sheepSold"] = instance.sheepSold;

        for(int i = 0; i < instance.eventOccurred.Length; i++)
        {
            saveJSON["eventOccurred"][i].AsInt = instance.eventOccurred[i];
        }

        saveJSON["currentEvent"].AsInt = (int)instance.currentEvent;
        saveJSON["eventArg"].AsInt = instance.eventArg;
        saveJSON["eventTime"] = instance.eventTime.ToString("MM-dd-yyyy HH:mm:ss");

        saveJSON["tutorialStage"].AsInt = instance.tutorialStage;
        saveJSON["totalPlayingTime"].AsFloat = (float)instance.totalPlayingTime;

        saveJSON["currentMission"].AsInt = (int)instance.currentMission;
        saveJSON["missionProgress"].AsInt = instance.missionProgress;

        // saveTime uses the device clock and is not written out; the stored timeStamp uses server
        // time.
        instance.saveTime = DateTime.Now;
        //set real time stamp
        saveJSON["timeStamp"] = PlayerProfile.ServerTime.ToString("MM-dd-yyyy HH:mm:ss");

        //sheep data
        for (int i = 0; i < instance.Sheeps.Count; i++)
        {
            // Sheep are keyed by sheepID, so two sheep with the same id write into one entry and
            // the last one wins.
            string sheepID = instance.Sheeps[i].sheepID;

            saveJSON["sheepData"][sheepID]["sheepName"] = instance.Sheeps[i].sheepName;
            saveJSON["sheepData"][sheepID]["breedName"] = instance.Sheeps[i].breedName;
            saveJSON["sheepData"][sheepID]["gender"].AsInt = instance.Sheeps[i].gender;
            saveJSON["sheepData"][sheepID]["status"].AsInt = instance.Sheeps[i].status;
            saveJSON["sheepData"][sheepID]["hunger"].AsFloat = instance.Sheeps[i].hunger;
            saveJSON["sheepData"][sheepID]["age"].AsFloat = instance.Sheeps[i].age;
            saveJSON["sheepData"][sheepID]["eaten"].AsInt = instance.Sheeps[i].eaten;

            for (int j = 0; j < instance.Sheeps[i].favefood.Length; j++)
            {
                saveJSON["sheepData"][sheepID]["favefood"][j].AsInt = instance.Sheeps[i].favefood[j];
            }
            for (int j = 0; j < instance.Sheeps[i].knownfood.Length; j++)
            {
                saveJSON["sheepData"][sheepID]["knownfood"][j].AsInt = instance.Sheeps[i].knownfood[j];
            }

            saveJSON["sheepData"][sheepID]["feedtime"] = instance.Sheeps[i].feedtime.ToString("MM-dd-yyyy HH:mm:ss");
            saveJSON["sheepData"][sheepID]["birthtime"] = instance.Sheeps[i].birthtime.ToString("MM-dd-yyyy HH:mm:ss");
        }

        //setting value
        saveJSON["sound"].AsFloat = SettingData.instance.sfxVolume;
        saveJSON["music"].AsFloat = SettingData.instance.musicVolume;
        saveJSON["lang"] = SettingData.instance.language;
        saveJSON["cloudSave"].AsInt = SettingData.instance.cloudSave;

        //MD5 hash for save
        saveJSON["hash"] = EncryptionHash.Md5Sum(instance.playerID + instance.playerName + instance.dailyRevenueHi.ToString());

        //save
        try
        {
            // The local copy is encrypted with StringCipher, while the uploaded copy is the plain
            // JSON text; any exception from either call is caught, so save() never throws, and a
            // failed encrypt also skips the upload.
            PlayerPrefs.SetString("data", StringCipher.Encrypt(saveJSON.ToString()));
            PlayerProfile.uploadSave(saveJSON.ToString(), instance.OnCloudSaveComplete);
        }
        catch { }
    }

    /// <summary>
    /// The upload result is not acted on.
    /// </summary>
    void OnCloudSaveComplete(string error, string message)
    {
    }

    /// <summary>
    /// Runs only when cloud saving is set to 1 and an access token exists; the result arrives later
    /// in OnCloudLoadComplete.
    /// </summary>
    public static void CloudLoad()
    {
        if(SettingData.instance.cloudSave != 1 || PlayerProfile.AccessToken == null)
        {
            return;
        }

        cloudLoading = true;
        PlayerProfile.downloadSave(instance.OnCloudLoadComplete);
    }
    /// <summary>
    /// Applies a downloaded save; a message shorter than 10 characters counts as no save and leaves
    /// state unchanged.
    /// </summary>
    void OnCloudLoadComplete(string error, string message)
    {
        cloudLoading = false;

        if (error != null)
        {
            return;
        }

        if(message != null && message.Length >= 10)
        {
            JSONClass _json = (JSONClass)JSONNode.Parse(message);

            // Versioned saves, or text not ending in '}', go through the hash check. On a mismatch
            // or any exception the encrypted local "data" is parsed instead, and if that is absent
            // or unreadable the method returns without applying anything.
            if (_json["saveVersion"].AsInt > 0 || message[message.Length-1] != '}')
            {
                try
                {
                    if((string)_json["hash"] != EncryptionHash.Md5Sum((string)_json["playerID"] + (string)_json["playerName"] + _json["dailyRevenueHi"].AsInt.ToString()))
                    {
                        throw new Exception();
                    }

                    instance.playerID = _json["playerID"];
                    instance.playerName = _json["playerName"];
                    instance.dailyRevenueHi = _json["dailyRevenueHi"].AsInt;
                }
                catch
                {
                    if (!PlayerPrefs.HasKey("data")) { return; }

                    try
                    {
                        _json = (JSONClass)JSONNode.Parse(StringCipher.Decrypt(PlayerPrefs.GetString("data")));
                    }
                    catch
                    {
                        return;
                    }
                }
            }

            //load game
            if (_json["lang"] != null)
            {
                //load JSON data
                //general
                instance.items = _json["items"].AsInt;

                if (_json["foodExpire"] != null)
                {
                    instance.foodExpire =
                                     DateTime.ParseExact(
                                         _json["foodExpire"],
                                         "MM-dd-yyyy HH:mm:ss",
                                         DateTimeFormatInfo.CurrentInfo,
                                         DateTimeStyles.None);
                }

                //event
                instance.currentEvent = (FarmEventEnum)_json["currentEvent"].AsInt;
                instance.eventArg = _json["eventArg"].AsInt;
                if (_json["eventTime"] != null)
                {
                    instance.eventTime =
                                      DateTime.ParseExact(
                                          _json["eventTime"],
                                          "MM-dd-yyyy HH:mm:ss",
                                          DateTimeFormatInfo.CurrentInfo,
                                          DateTimeStyles.None);
                }                

                if(_json["sheepSold"] != null)
                {
                    // Replaces the whole sold-count node with the downloaded one.
                    instance.sheepSold = (JSONClass)_json["sheepSold"];
                }

                for(int i = 0; i < instance.eventOccurred.Length; i++)
                {
                    instance.eventOccurred[i] = _json["eventOccurred"][i].AsInt;
                }
                
                //specific
                instance.tutorialStage = _json["tutorialStage"].AsInt;

                instance.dailyRevenue = _json["dailyRevenue"].AsInt;
                instance.dailyRevenueHi = _json["dailyRevenueHi"].AsInt;
                instance.salesDate = _json["salesDate"];
                instance.sheepSoldTotal = _json["sheepSoldTotal"].AsInt;
                instance.revenueTotal = _json["revenueTotal"].AsInt;

                instance.currentMission = (ShepherdMissionEnum)_json["currentMission"].AsInt;
                instance.missionProgress = _json["missionProgress"].AsInt;

                instance.totalPlayingTime.setTime(_json["totalPlayingTime"].AsFloat);

                if(_json["timeStamp"] == null)
                {
                    // Falls back to the current server time when the save carries no time stamp.
                    instance.timeStamp = PlayerProfile.ServerTime;
                }
                else
                {
                    instance.timeStamp =
                                     DateTime.ParseExact(
                                         _json["timeStamp"],
                                         "MM-dd-yyyy HH:mm:ss",
                                         DateTimeFormatInfo.CurrentInfo,
                                         DateTimeStyles.None);
                }                

                //load setting data
                SettingData.instance.sfxVolume = _json["sound"].AsFloat;
                SettingData.instance.musicVolume = _json["music"].AsFloat;
                SettingData.instance.language = _json["lang"];
                SettingData.instance.cloudSave = _json["cloudSave"].AsInt;

                // Reloads the text table for the restored language from the Text/<language>
                // resource path and reapplies the volumes, so the UI follows the downloaded
                // settings at once.
                Language.loadFromResources("Text/" + SettingData.instance.language);
                SoundSettings.updateVolume();

                // Later AddSheep calls read their stored data from this downloaded document.
                instance.saveJSON = _json;
            }
        }
    }
    
    /// <summary>
    /// Copies level, xp and the four balances from a server stats object whose ticket keys are
    /// tickC and tickG; a null object leaves everything as it is, and missing keys become 0.
    /// </summary>
    public static void UpdateStats(JSONClass json)
    {
        if(json == null)
        {
            return;
        }
        
        instance.level = json["playerLvl"].AsInt;
        instance.xp = json["xp"].AsInt;
        instance.coin = json["coin"].AsInt;
        instance.gem = json["gem"].AsInt;
        instance.ticketC = json["tickC"].AsInt;
        instance.ticketG = json["tickG"].AsInt;
    }
    
    /// <summary>
    /// Reads the encrypted local save; a versioned save must pass the hash check, and on success
    /// the same ciphertext is copied to "backup". Any failure restores from "backup" and writes it
    /// back to "data"; if that also fails the method returns with nothing loaded.
    /// </summary>
    public static void load()
    {
        if (!PlayerPrefs.HasKey("data")) { return; }

        string _encryptedStr = PlayerPrefs.GetString("data");
        string _decryptedStr;
        JSONClass _json = new JSONClass();

        try
        {
            _decryptedStr = StringCipher.Decrypt(_encryptedStr);
            Debug.Log(_encryptedStr);
            Debug.Log(_decryptedStr);
            _json = (JSONClass)JSONNode.Parse(_decryptedStr);
            
            //lastest save on local
            if (_json["saveVersion"].AsInt > 0)
            {
                // These are assigned before the hash check, so a rejected save still leaves them
                // set unless the backup below sets them again.
                instance.playerID = _json["playerID"];
                instance.playerName = _json["playerName"];
                instance.dailyRevenueHi = _json["dailyRevenueHi"].AsInt;

                //check integrity
                if ((string)_json["hash"] != EncryptionHash.Md5Sum(instance.playerID + instance.playerName + instance.dailyRevenueHi.ToString()))
                {
                    throw new Exception();
                }

                PlayerPrefs.SetString("backup", _encryptedStr);
            }
            else
            {
                //old save
                PlayerPrefs.SetString("backup", _encryptedStr);
            }
        }
        catch
        {
            //corrupt save
            if (PlayerPrefs.HasKey("backup"))
            {
                // The backup is decrypted and parsed but not hash-checked before it replaces
                // "data".
                _encryptedStr = PlayerPrefs.GetString("backup");

                try
                {
                    _decryptedStr = StringCipher.Decrypt(_encryptedStr);
                    _json = (JSONClass)JSONNode.Parse(_decryptedStr);

                    PlayerPrefs.SetString("data", _encryptedStr);
                }
                catch
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }

        if (_json != null)
        {
            //load game
            if (_json["lang"] != null)
            {
                instance.playerID = _json["playerID"];
                instance.playerName = _json["playerName"];
                instance.dailyRevenueHi = _json["dailyRevenueHi"].AsInt;
                instance.fbID = _json["fbID"];
                instance.googleID = _json["googleID"];

                // Saves without these keys yield null, which is turned into an empty string.
                if (instance.fbID == null)
                    instance.fbID = string.Empty;
                if (instance.googleID == null)
                    instance.googleID = string.Empty;

                //load setting data
                SettingData.instance.sfxVolume = _json["sound"].AsFloat;
                SettingData.instance.musicVolume = _json["music"].AsFloat;
                SettingData.instance.language = _json["lang"];
                SettingData.instance.cloudSave = _json["cloudSave"].AsInt;

                instance.tutorialStage = _json["tutorialStage"].AsInt;

                // Keeps the whole document so that AddSheep can read sheep data from it later.
                instance.saveJSON = _json;
            }
        }
    }
}
