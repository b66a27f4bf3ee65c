/*
 * Support chat view: enabling it disables input, clears the list and requests the Q&A history. The
 * reply adds a greeting and each entry, then re-enables BugReportInput, which calls sendQnA for
 * each line the player submits.
 */
using UnityEngine;

public class BugReportController:MonoBehaviour
{
    public UITextList textList;
    public BugReportInput myInput;

    bool firstEnq;
    void OnEnable()
    {
        myInput.setActive(false);
        textList.Clear();
        ElbeTix.PlayerProfile.getQnA(OnQnALoaded);
        firstEnq = true;
    }

    void OnQnALoaded(string error, string message)
    {
        if (error == null)
        {
            textList.Add("[FF0000]" + TextLocalization.Language.text("bugreportGreet") + "[-]");
            // Entries are listed from the last index down to 0. Queries are labelled with the
            // saved player name, and other entries with the localized service name.
            for (int i = ElbeTix.PlayerProfile.QnA.Length - 1; i >= 0; --i)
            {
                textList.Add((ElbeTix.PlayerProfile.QnA[i].isQuery ? SaveData.instance.playerName : TextLocalization.Language.text("customerService")) + ": " + ElbeTix.PlayerProfile.QnA[i].message);
            }
            myInput.setActive(true);
        }
    }

    public void sendQnA(string msg)
    {
        ElbeTix.PlayerProfile.sendQnA(msg, OnQnASent);
    }

    void OnQnASent(string error, string message)
    {
        // A failed send is shown under the player's echoed line, in place of the auto reply.
        if (error != null)
        {
            textList.Add("[FF0000]" + error + "[-]");
            return;
        }
        // firstEnq resets on every enable, so the auto reply follows only the first successful
        // send each time the view opens.
        if (firstEnq)
        {
            textList.Add("[FF0000]" + TextLocalization.Language.text("bugreportAutoReply") + "[-]");
            firstEnq = false;
        }
    }

}
