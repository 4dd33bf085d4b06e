/*
 * Handles a submitted profile name: when it is non-empty and Enter is pressed, ProfileManager is
 * asked to add it, and an information modal is shown for success, a duplicate name or bad
 * characters. Two other results only log an error. Each confirm handler unsubscribes itself, then
 * either pushes the main menu (after success) or pops the current panel, and destroys the modal
 * after a delay. Only the latest modal is tracked in modalPanelInstance.
 */
using FENTATRA.General.Debugging;
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Language;
using FENTATRA.House.Core.Managers;
using System;
using TMPro;
using UnityEngine;

namespace FENTATRA.House.Core.UI
{
    public class UICreateProfile : MonoBehaviour
    {
        /// <summary>
        /// This is the number of seconds between a confirm click and destruction of the modal's
        /// GameObject.
        /// </summary>
        const float MODAL_PANEL_DESTROY_DELAY = 3f;

        [SerializeField] private LocalisationKey modPanNewProfileSuccessHeader;
        [SerializeField] private LocalisationKey modPanNewProfileSuccessText;

        [SerializeField] private LocalisationKey modPanNewProfileExistHeader;
        [SerializeField] private LocalisationKey modPanNewProfileExistText;

        [SerializeField] private LocalisationKey modPanNewProfileWrongCharactersHeader;
        [SerializeField] private LocalisationKey modPanNewProfileWrongCharactersText;

        [SerializeField] private Animator mainMenuPanelAnimator;
        [SerializeField] private ModalPanel modalPanelPrefab;

        private ModalPanel modalPanelInstance;
        [SerializeField] private TMP_InputField inputField;


        #region Unity UI methods
        /// <summary>
        /// A profile is added only when the trimmed name is non-empty and Return or keypad Enter is
        /// down this frame. Any other submission, an all-space name included, closes the panel with
        /// ClosePanel_POP instead. The name must not be null, since Trim is called on it.
        /// </summary>
        public void newProfile(string newProfName)
        {
            newProfName = newProfName.Trim();

            if (!string.IsNullOrEmpty(newProfName) && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
            {
                AddingProfileAndModalWindows(newProfName);
            }
            else
            {
                MonoSingleton<UIPanelsManager>.Instance().ClosePanel_POP();
            }
        }
        #endregion


        #region Modal panels
        private void AddingProfileAndModalWindows(string profName)
        {
            // The result picks the modal to show. Only Succefull also activates the new profile
            // and clears the input field.
            ProfileManager.AddProfileResultEnum profManagerResult = MonoSingleton<ProfileManager>.Instance().AddNewPlayerProfile(profName);

            if (profManagerResult == ProfileManager.AddProfileResultEnum.Succefull)
            {
                MonoSingleton<ProfileManager>.Instance().ActivateAnotherProfile(profName);

                inputField.text = string.Empty;

                CreateModalPanel(modPanNewProfileSuccessHeader, modPanNewProfileSuccessText, ModalPanelInstance_NewProfileSuccessfull_confirm);
            }
            else if (profManagerResult == ProfileManager.AddProfileResultEnum.DuplicitName)
            {
                CreateModalPanel(modPanNewProfileExistHeader, modPanNewProfileExistText, ModalPanelInstance_General_confirm);
            }
            else if (profManagerResult == ProfileManager.AddProfileResultEnum.WrongCharacters)
            {
                CreateModalPanel(modPanNewProfileWrongCharactersHeader, modPanNewProfileWrongCharactersText, ModalPanelInstance_General_confirm);
            }
            else if (profManagerResult == ProfileManager.AddProfileResultEnum.NameTooLong)
            {
                // NameTooLong and TooManyProfiles open no modal; they log an error, and the panel
                // stays as it is.
                Logging.LogError("AddProfileResultEnum.NameTooLong -> Nemalo by nastat Input ma byt je Limitovany");
            }
            else if (profManagerResult == ProfileManager.AddProfileResultEnum.TooManyProfiles)
            {
                Logging.LogError("AddProfileResultEnum.TooManyProfiles -> Nemalo by nastat. Design MainMenu umoznuje vytvorit len tolko profilov, kolko je slotov volnych.");
            }
        }

        private void CreateModalPanel(LocalisationKey headerKey, LocalisationKey textKey, Action confirmDelegate)
        {
            // The modal is created under the parent of UiOpenOnInit with local coordinates kept,
            // and its Animator is then pushed as the open panel.
            modalPanelInstance = Instantiate(modalPanelPrefab, MonoSingleton<UIPanelsManager>.Instance().UiOpenOnInit.gameObject.transform.parent, false);
            modalPanelInstance.modalType = ModalPanel.ModalType.INFORMATION;
            modalPanelInstance.SetNewTexts(headerKey, textKey);
            modalPanelInstance.modalPanelconfirmClick += confirmDelegate;

            MonoSingleton<UIPanelsManager>.Instance().OpenPanel_PUSH(modalPanelInstance.GetComponent<Animator>());
        }

        #region Click on modal panel button
        void ModalPanelInstance_NewProfileSuccessfull_confirm()
        {
            modalPanelInstance.modalPanelconfirmClick -= ModalPanelInstance_NewProfileSuccessfull_confirm;

            // After a successful creation the main menu is pushed instead of popping back to the
            // creation panel.
            MonoSingleton<UIPanelsManager>.Instance().OpenPanel_PUSH(mainMenuPanelAnimator, mainMenuPanelAnimator);

            // Destruction is delayed while the reference is cleared at once, so a new modal can be
            // created before the old object is gone.
            Destroy(modalPanelInstance.gameObject, MODAL_PANEL_DESTROY_DELAY);
            modalPanelInstance = null;
        }

        void ModalPanelInstance_General_confirm()
        {
            modalPanelInstance.modalPanelconfirmClick -= ModalPanelInstance_General_confirm;

            MonoSingleton<UIPanelsManager>.Instance().ClosePanel_POP();

            Destroy(modalPanelInstance.gameObject, MODAL_PANEL_DESTROY_DELAY);
            modalPanelInstance = null;
        }
        #endregion
        #endregion
    }
}
