/*
 * Login button for one of three routes, chosen by type. Normal login sends a first-time player to
 * the register panel, starts offline when there is no network, and otherwise logs in with the
 * saved name. FB and Google login first default an empty name to "Player". A successful login
 * chains to fetching player info, which is copied into SaveData before ShephardInit.StartGame;
 * failures go to ShephardInit.OfflineStart with a prefixed message.
 */
using UnityEngine;

public class ShephardLogin : MonoBehaviour
{
    public enum LoginType
    {
        Normal,
        FB,
        Google
    }
    public LoginType type;
    private UISprite mySprite;
    public GameObject parentPanel;
    public GameObject registerPanel;

    void Start()
    {
        mySprite = GetComponent<UISprite>();
    }

    public void OnPress(bool pressed)
    {
        if (pressed)
        {
            mySprite.color = Color.gray;
        }
        else
        {
            mySprite.color = Color.white;
            MasterAudio.PlaySoundAndForget("Click");
            if (type == LoginType.Normal)
            {
                // The saved name is checked before network state, so a new player sees
                // registration even when offline.
                if (SaveData.instance.playerName == null || SaveData.instance.playerName.Length <1)
                {
                    parentPanel.SetActive(false);
                    registerPanel.SetActive(true);
                }
                else if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    parentPanel.SetActive(false);
                    ShephardInit.OfflineStart("No Internet");
                }
                else
                {
                    // login returns false when the request cannot start. In that case the panel
                    // stays visible and no error is shown, unlike the FB and Google branches.
                    if (ElbeTix.PlayerProfile.login(SaveData.instance.playerName, SystemSettings.SettingData.instance.language, loginFinished))
                    {
                        parentPanel.SetActive(false);
                        Loading.Show();
                    }
                }
            }

            // These are separate ifs rather than else-ifs, but type holds one value, so only one
            // branch runs.
            if (type == LoginType.FB)
            {
                if (SaveData.instance.playerName == null || SaveData.instance.playerName.Length < 1)
                {
                    SaveData.instance.playerName = "Player";
                }
                if (ElbeTix.PlayerProfile.loginFB(SystemSettings.SettingData.instance.language, loginFinished))
                {
                    parentPanel.SetActive(false);
                    Loading.Show();
                }
                else
                {
                    ShephardInit.OfflineStart("FB login fail");
                }
            }

            if (type == LoginType.Google)
            {
                if (SaveData.instance.playerName == null || SaveData.instance.playerName.Length < 1)
                {
                    SaveData.instance.playerName = "Player";
                }
                if (ElbeTix.PlayerProfile.loginGoogle(SystemSettings.SettingData.instance.language, loginFinished))
                {
                    parentPanel.SetActive(false);
                    Loading.Show();
                }
                else
                {
                    ShephardInit.OfflineStart("Google login fail");
                }
            }
        }
    }

    void loginFinished(string error, string message)
    {
        if (error != null)
        {
            // The "login:" and "info:" prefixes show in the error label which stage failed.
            ShephardInit.OfflineStart("login:" + error);
            return;
        }

        if (!ElbeTix.PlayerProfile.getPlayerInfo(playerInfoFinished))
        {
            Debug.Log("failed to initiate get player info");
            ShephardInit.OfflineStart("info:failed to initiate get player info");
        }
    }

    void playerInfoFinished(string error, string message)
    {
        if (error != null)
        {
            ShephardInit.OfflineStart("info:" + error);
            return;
        }
        // The server's nick replaces the locally stored name, including the "Player" default set
        // above.
        SaveData.instance.playerName = ElbeTix.PlayerProfile.playerInfo.nick;
        SaveData.instance.playerID = ElbeTix.PlayerProfile.playerInfo.pid;
        SaveData.instance.fbID = ElbeTix.PlayerProfile.playerInfo.fbID;
        SaveData.instance.googleID = ElbeTix.PlayerProfile.playerInfo.googleID;
        ShephardInit.StartGame();
    }
}
