/*
 * Forwards a button press to HintPressed on HintManager's singleton instance.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using UnityEngine;

public class UIHintHelper : MonoBehaviour
{
    public void hintPressed()
    {
        MonoSingleton<HintManager>.Instance(false).HintPressed();
    }
}
