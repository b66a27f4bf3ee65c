/*
 * Loads the sheep and feed configuration JSON from Resources once, on the first access to
 * instance, and groups breed keys by star rating. That first access creates a GameObject that
 * persists across scene loads, adds this component and runs Init, so SheepCfg, FeedCfg and
 * BreedList work for any caller without scene setup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;     //for MD5 and SHA1
using System.Text;                      //for encodeing
using System.IO;                        //for stream
using System.Text.RegularExpressions;   //for regex

using SimpleJSON;
using TextLocalization;

public class ShephardConfig : MonoBehaviour {
    /// <summary>
    /// Creation is guarded by this flag rather than by a null check on _instance.
    /// </summary>
    private static bool _instantiated = false;
    
    private JSONClass _sheepCfg;
    private JSONClass _feedCfg;

    /// <summary>
    /// One list per star rating from 1 to 5, indexed by star minus one.
    /// </summary>
    private List<string>[] _breedList =
    {
        new List<string>(),
        new List<string>(),
        new List<string>(),
        new List<string>(),
        new List<string>(),
    };

    static ShephardConfig _instance = null;
    public static ShephardConfig instance
    {
        get
        {
            if (!_instantiated)
            {
                _instantiated = true;

                GameObject obj = new GameObject();
                _instance = obj.AddComponent<ShephardConfig>();
                obj.name = "Shepard Config";
                _instance.Init();
                DontDestroyOnLoad(obj);
            }
            return _instance;
        }
    }

    public static JSONClass SheepCfg
    {
        get { return instance._sheepCfg; }
    }
    public static JSONClass FeedCfg
    {
        get { return instance._feedCfg; }
    }

    public static List<string>[] BreedList
    {
        get { return instance._breedList; }
    }

    void Init()
    {
        _sheepCfg = (JSONClass)JSON.Parse(((TextAsset)Resources.Load("Config/sheepCfg")).text);
        _feedCfg = (JSONClass)JSON.Parse(((TextAsset)Resources.Load("Config/feedCfg")).text);
        
        for(int i = 0; i < _sheepCfg.Count; i++)
        {
            // Example: a breed with star 3 goes into _breedList[2]; a star outside 1 to 5 throws
            // an index error.
            _breedList[_sheepCfg[i]["star"].AsInt - 1].Add(_sheepCfg.getKeyAt(i));
        }
    }
}
