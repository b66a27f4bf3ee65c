/*
 * Chat input box that forwards non-empty text to the controller and echoes it locally, ignoring
 * submits until the controller activates it.
 */
using UnityEngine;

public class BugReportInput:MonoBehaviour
{
    public BugReportController myController;
    public UITextList textList;

    private UIInput mInput;
    private bool activated;

    void Start()
    {
        mInput = GetComponent<UIInput>();
        mInput.label.maxLineCount = 1;
    }

    public void setActive(bool on)
    {
        activated = on;
        // The collider is switched with the flag, so the field cannot be clicked while the history
        // is loading.
        collider.enabled = on;
    }

    public void OnSubmit()
    {
        // Ignore if not activated
        if (!activated) return;

        if (textList != null)
        {
            // Symbols are stripped before the emptiness check, so input made only of markup is
            // dropped.
            string text = NGUIText.StripSymbols(mInput.value);

            if (!string.IsNullOrEmpty(text))
            {
                myController.sendQnA(text);
                textList.Add(SaveData.instance.playerName + ": " + text);
                mInput.value = "";
                mInput.isSelected = false;
            }
        }
    }
}
