/*
 * Opens the profile backup panel after a run of quick clicks on an invisible button. Each click
 * counts, and each click short of the target restarts a timer that zeroes the count. Reaching
 * requiredNumberOfTas resets the count, pushes the panel and refreshes its list. Example with 5
 * taps and 1 s: five clicks, each within 1 s of the last, open it.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIProfileBackupPanelCaller : MonoBehaviour
{
    [SerializeField]
    private Image buttonImage;
    [SerializeField]
    private float resetDelayAfterTap;
    [SerializeField]
    private int requiredNumberOfTas;

    [SerializeField]
    private Animator profileBackupPanelAnimator;
    [SerializeField]
    private UIProfileBackupPanel profileBackupPanelScript;
    [SerializeField]
    private UIProfileSelectPanel profileSelectPanelScript;

    private int noTaps;
    private Coroutine timer;

    private void Awake()
    {
        buttonImage.gameObject.SetActive(true);
        // Kept active but fully transparent, so it still takes clicks while unseen.
        buttonImage.color = Color.clear;
    }
    public void Click()
    {
        noTaps++;

        // Stops the previous countdown, so the reset window always runs from the latest click.
        if (timer != null)
        {
            StopCoroutine(timer);
            timer = null;
        }
        if (noTaps < requiredNumberOfTas)
        {
            timer = StartCoroutine(Timer());
        }
        else if (noTaps == requiredNumberOfTas)
        {
            noTaps = 0;
            UIPanelsManager.Instance().OpenPanel_PUSH(profileBackupPanelAnimator);
            profileBackupPanelScript.reloadBackupOptions();
        }
    }

    private IEnumerator Timer()
    {
        // Waits in scaled time, so the reset window pauses while time scale is zero.
        yield return new WaitForSeconds(resetDelayAfterTap);
        noTaps = 0;
        timer = null;
    }

}
