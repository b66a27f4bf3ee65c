/*
 * On release during the matching saved tutorial stage, loads triggerEvent into the tutorial and
 * destroys this component, so it fires only once.
 */
using UnityEngine;

public class TutorialButton : MonoBehaviour
{
    public int tutorialStage;
    public int triggerEvent;

    void OnPress(bool pressed)
    {
        if (!pressed)
        {
            if (SaveData.instance.tutorialStage == tutorialStage)
            {
                ShepherdTutorial.instance.Load(triggerEvent);
                Destroy(this);
            }
        }
    }
}
