/*
 * Represents one slot in the profile list. It shows either a literal string or a localised key,
 * and its button activates the profile named by ProfileName, opens the create-profile panel, or
 * does nothing. Each click setter removes all listeners first, so the button always ends with one
 * action or none.
 */
using FENTATRA.General.Debugging;
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Language;
using FENTATRA.House.Core.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace FENTATRA.House.Core.UI
{
    public class UIProfileButton : MonoBehaviour
    {
        public string ProfileName;

        [SerializeField] private Button button;
        [SerializeField] private UISetterLanguage butttonsText;
        [SerializeField] private Animator mainMenuPanelAnimator;
        [SerializeField] private Animator createProfilePanelAnimator;


        #region Button text
        public void SetShownText(string shownText)
        {
            // The dynamic key is cleared before the literal text is set, so the button is left
            // showing a plain string instead of a key.
            butttonsText.changeDynamicKey(null);
            butttonsText.changeTextByString(shownText);
        }

        public void SetShownText(LocalisationKey localKey)
        {
            butttonsText.changeDynamicKey(localKey);
        }
        #endregion

        #region Set OnClick methods
        public void SetOnClickEmpty()
        {
            button.onClick.RemoveAllListeners();
        }

        public void SetOnClickSelectProfile()
        {
            SetOnClickEmpty();

            button.onClick.AddListener(SelectProfile);
        }

        public void SetOnClickCreateProfile()
        {
            SetOnClickEmpty();

            button.onClick.AddListener(CreateProfile);
        }
        #endregion

        private void SelectProfile()
        {
            // On success the main menu is pushed; any other result is logged, and the current
            // panel stays open.
            ProfileManager.ActivateProfileResultEnum result = MonoSingleton<ProfileManager>.Instance().ActivateAnotherProfile(ProfileName);

            if (result == ProfileManager.ActivateProfileResultEnum.Succefull)
            {
                MonoSingleton<UIPanelsManager>.Instance().OpenPanel_PUSH(mainMenuPanelAnimator, mainMenuPanelAnimator);
                return;
            }

            Logging.LogError("Activating profile error encountered: " + result);
        }

        private void CreateProfile()
        {
            MonoSingleton<UIPanelsManager>.Instance().OpenPanel_PUSH(createProfilePanelAnimator);
        }
    }
}
