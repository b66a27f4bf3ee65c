/*
 * Registration panel: submit and button release both run the same handler. It ignores an empty
 * name, saves the name and starts offline when there is no network, and otherwise logs in with it.
 * The login then chains to player info, which is stored in SaveData before ShephardInit.StartGame.
 */
using UnityEngine;

public class ShephardRegister : MonoBehaviour
{
    public UISprite mySprite;
    public UIInput nameInput;
    public GameObject parentPanel;

    public void submit()
    {
        // Calling OnPress(false) reuses the release path, so submitting from the input behaves
        // like a tap.
        OnPress(false);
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
            if (nameInput.value == null || nameInput.value.Length <1)
            {
                return;
            }
            else
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    // Offline, the typed name is saved as entered, without the newline stripping
                    // applied to the online login.
                    SaveData.instance.playerName = nameInput.value;
                    parentPanel.SetActive(false);
                    ShephardInit.OfflineStart("No internet");
                }
                else
                {
                    // Carriage returns and newlines are removed from the name sent to the server.
                    // If login cannot start, the panel stays open.
                    if (ElbeTix.PlayerProfile.login(nameInput.value.Replace("\n",string.Empty).Replace("\r",string.Empty), SystemSettings.SettingData.instance.language, loginFinished))
                    {
                        parentPanel.SetActive(false);
                        Loading.Show();
                    }
                }
            }
        }
    }

    void loginFinished(string error, string message)
    {
        if (error != null)
        {
            // Errors are passed on as they are, without the stage prefixes ShephardLogin adds.
            ShephardInit.OfflineStart(error);
            return;
        }

        if (!ElbeTix.PlayerProfile.getPlayerInfo(playerInfoFinished))
        {
            Debug.Log("failed to initiate get player info");
            ShephardInit.OfflineStart("failed to initiate get player info");
        }
    }

    void playerInfoFinished(string error, string message)
    {
        if (error != null)
        {
            ShephardInit.OfflineStart(error);
            return;
        }
        SaveData.instance.playerName = ElbeTix.PlayerProfile.playerInfo.nick;
        SaveData.instance.playerID = ElbeTix.PlayerProfile.playerInfo.pid;
        SaveData.instance.fbID = ElbeTix.PlayerProfile.playerInfo.fbID;
        SaveData.instance.googleID = ElbeTix.PlayerProfile.playerInfo.googleID;
        ShephardInit.StartGame();
    }
}
