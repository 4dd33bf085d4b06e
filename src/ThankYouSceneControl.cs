/*
 * Runs the end screen. On Start it shows the total play time as hours, minutes and seconds,
 * unlocks up to three time-limit achievements when the achievement manager is authenticated, and
 * hides the rate button. It can open a mailto link with a localised subject and body, and it
 * returns to the main menu after ending every AudioObject and disabling the EventSystem.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Language;
using FENTATRA.House.Core.Audio;
using FENTATRA.House.Core.Managers;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ThankYouSceneControl : MonoBehaviour
{
    public UISetterLanguage TotalPlayTime;

    [Header("Mail")]
    [SerializeField] private LocalisationKey mailBodyKey;
    [SerializeField] private LocalisationKey mailSubjectKey;

    public GameObject RateUsBtn;

    /// <summary>
    /// Each holder pairs with a limit in seconds; a total at or under that limit unlocks the
    /// achievement.
    /// </summary>
    [SerializeField] private AchievementIDHolder WALKER;
    [SerializeField] private float WALKER_Time_Sec;
    [SerializeField] private AchievementIDHolder RUNNER;
    [SerializeField] private float RUNNER_Time_Sec;
    [SerializeField] private AchievementIDHolder SPRINTER;
    [SerializeField] private float SPRINTER_Time_Sec;


    #region MonoBehaviours
    private void Start()
    {
        ShowFinishTime();

        RateUsBtn.SetActive(false);
    }
    #endregion


    #region Achievements
    private void ShowFinishTime()
    {
        float totalGameTimeSec = TimeAndCloudProgressManager.TotalTimePlayed();
        TimeSpan timeSpan = TimeSpan.FromSeconds(totalGameTimeSec);
        // Hours come from TimeSpan.Hours, which drops whole days. 3725 s shows 01:02:05, but 90000
        // s (one day and one hour) shows 01:00:00.
        string timeText = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);

        TotalPlayTime.NewLocalKey(null);
        TotalPlayTime.changeTextByString(timeText);

        //-----------------
        //Achievements
        //-----------------
        AchievementManager achieveManager = AchievementManager.Instance();

        // The three checks are independent, so a time under the smallest limit unlocks every
        // achievement whose limit it meets. Nothing is unlocked without a manager or when
        // SetAuthenticate is false.
        if (achieveManager != null && achieveManager.SetAuthenticate)
        {
            if (totalGameTimeSec <= WALKER_Time_Sec)
            {
                achieveManager.UnlockAchievement(WALKER.AchievementID, 100);
            }
            if (totalGameTimeSec <= RUNNER_Time_Sec)
            {
                achieveManager.UnlockAchievement(RUNNER.AchievementID, 100);
            }
            if (totalGameTimeSec <= SPRINTER_Time_Sec)
            {
                achieveManager.UnlockAchievement(SPRINTER.AchievementID, 100);
            }
        }
    }
    #endregion


    #region Mail & WWW
    public void RateUs()
    {
    }


    public void InviteFriend()
    {
        // An empty recipient leaves the address to be filled in by the user in the mail client.
        string recipient = string.Empty;

        string subject = MyEscapeURL(MonoSingleton<LocalisationManager>.Instance().ItemPlatformSpecific(mailSubjectKey.LocalKey));
        string body = MonoSingleton<LocalisationManager>.Instance().ItemPlatformSpecific(mailBodyKey.LocalKey);

        Application.OpenURL("mailto:" + recipient + "?subject=" + subject + "&body=" + MyEscapeURL(body));
    }


    private string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
    #endregion


    public void BackToMainMenu()
    {
        //Stop WIND sound!!
        var audioObjects = FindObjectsOfType<AudioObject>();
        foreach (var item in audioObjects)
        {
            item.EndAudioAndDestroy();
        }

        //Disable EventSystem
        EventSystem.current.enabled = false;

        // Disabling the EventSystem first means no further clicks reach this scene while the
        // loader unloads ThankYouScreen.
        MonoSingleton<SceneLoaderManager>.Instance().LoadSceneAdditiveWithUnload("LoadingToMainMenu", "ThankYouScreen", "MainMenu", false, 1f, null, null, 2f, null, null, 1.5f, null, null);
    }
}
