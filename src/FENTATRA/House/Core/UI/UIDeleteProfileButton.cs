/*
 * Asks the player, through a question modal, whether to remove the current profile and then
 * carries out the answer. DeleteProfile creates the modal, wires its confirm and cancel events to
 * this component and pushes the modal onto the panel stack. Both answers end in DestroyModalPanel,
 * which unhooks the events and schedules the modal's destruction. A removal that does not succeed
 * is handled as a cancel and then logged.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Language;
using FENTATRA.House.Core.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace FENTATRA.House.Core.UI
{
    public class UIDeleteProfileButton : MonoBehaviour
    {
        /// <summary>
        /// Seconds the modal object stays alive after its handlers are removed.
        /// </summary>
        private const float MODAL_PANEL_DESTROY_DELAY = 3f;

        [SerializeField]
        private LocalisationKey modPanDelProfileQuestionHeaderKey;
        [SerializeField]
        private LocalisationKey modPanDelProfileQuestionTextKey;
        
        [SerializeField]
        private Animator selectProfilePanelAnimator;

        [SerializeField]
        private ModalPanel modalPanelPrefab;
        /// <summary>
        /// Set by DeleteProfile and cleared by DestroyModalPanel; the handlers below use it between
        /// those two calls.
        /// </summary>
        private ModalPanel modalPanelInstance;

        public void DeleteProfile()
        {
            // Parented beside the panel opened on init, and keeps its local layout because
            // instantiateInWorldSpace is false.
            modalPanelInstance = Instantiate(modalPanelPrefab, UIPanelsManager.Instance().UiOpenOnInit.gameObject.transform.parent, false);
            modalPanelInstance.modalType = ModalPanel.ModalType.QUESTION;
            modalPanelInstance.SetNewTexts(modPanDelProfileQuestionHeaderKey, modPanDelProfileQuestionTextKey);

            modalPanelInstance.modalPanelconfirmClick += ModalPanelInstance_AskToDelete_confirm;
            modalPanelInstance.modalPanelcancelClick += ModalPanelInstance_AskToDelete_cancel;

            UIPanelsManager.Instance().OpenPanel_PUSH(modalPanelInstance.GetComponent<Animator>());
        }

        private void ModalPanelInstance_AskToDelete_confirm()
        {
            // Removes the profile whose name matches the one currently in use.
            ProfileManager.RemoveProfileResultEnum result = ProfileManager.Instance().RemovePlayerProfile(ProfileManager.Instance().CurrentProfile.profileName);

            if(result == ProfileManager.RemoveProfileResultEnum.Succefull)
            {
                // On success the select-profile panel is pushed rather than the modal popped, so
                // the player is sent to choose a profile.
                UIPanelsManager.Instance().OpenPanel_PUSH(selectProfilePanelAnimator);

                DestroyModalPanel();
            }
            else
            {
                // Any other result reuses the cancel path, which pops the modal before the result
                // is logged.
                ModalPanelInstance_AskToDelete_cancel();
                General.Debugging.Logging.LogError("Delete Profile failed: " + result.ToString(), 11);
            }                       
        }

        private void ModalPanelInstance_AskToDelete_cancel()
        {
            UIPanelsManager.Instance().ClosePanel_POP();
            DestroyModalPanel();
        }

        private void DestroyModalPanel()
        {
            // Handlers come off first so the lingering object no longer calls back into this
            // component; clearing the field makes the next DeleteProfile build a fresh modal.
            modalPanelInstance.modalPanelconfirmClick -= ModalPanelInstance_AskToDelete_confirm;
            modalPanelInstance.modalPanelcancelClick -= ModalPanelInstance_AskToDelete_cancel;

            Destroy(modalPanelInstance.gameObject, MODAL_PANEL_DESTROY_DELAY);
            modalPanelInstance = null;
        }
    }
}
