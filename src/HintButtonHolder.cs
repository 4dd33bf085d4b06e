/*
 * Shows a hint's level as a one-based number on a button and, when triggered, asks HintManager to
 * show the text for that level.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using TMPro;
using UnityEngine;

public class HintButtonHolder : MonoBehaviour
{
    private int levelHint;
    public TextMeshProUGUI text;

    public int LevelHint
    {
        get
        {
            return this.levelHint;
        }
        set
        {
            this.levelHint = value;
        }
    }

    public void setTextOnButton()
    {
        if (this.text != null)
        {
            // The stored level is zero-based, so level 0 displays as "1".
            this.text.text = (this.levelHint + 1).ToString();
        }
    }

    public void showText()
    {
        MonoSingleton<HintManager>.Instance(false).showButtonText(this.LevelHint);
    }
}
