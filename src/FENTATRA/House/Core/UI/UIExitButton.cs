/*
 * Shows a question modal before quitting: confirming ends the application, while cancelling
 * unhooks the modal's events, pops it from the panel stack and destroys it three seconds later.
 */
using FENTATRA.General.Language;
using FENTATRA.House.Core.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace FENTATRA.House.Core.UI
{
    public class UIExitButton : MonoBehaviour
    {
        [SerializeField]
        private LocalisationKey modPanelHeader;
        [SerializeField]
        private LocalisationKey modPanelText;
        [SerializeField]
        private ModalPanel modalPanelPrefab;
        private ModalPanel modalPanelInstance;

        public void OnClick()
        {
            // Placed beside the panel opened on init, keeping its local layout, in the same way as
            // the other modals.
            modalPanelInstance = Instantiate(modalPanelPrefab, UIPanelsManager.Instance().UiOpenOnInit.gameObject.transform.parent, false);
            modalPanelInstance.modalType = ModalPanel.ModalType.QUESTION;
            modalPanelInstance.SetNewTexts(modPanelHeader, modPanelText);

            modalPanelInstance.modalPanelconfirmClick += ModalPanelConfirm;
            modalPanelInstance.modalPanelcancelClick += ModalPanelCancel;

            UIPanelsManager.Instance().OpenPanel_PUSH(modalPanelInstance.GetComponent<Animator>());
            
        }

        private void ModalPanelConfirm()
        {
            Application.Quit();
        }

        private void ModalPanelCancel()
        {
            // Handlers are removed before the pop so the object, alive for three more seconds, no
            // longer calls back; the field is cleared so the next click builds a new modal.
            modalPanelInstance.modalPanelconfirmClick -= ModalPanelConfirm;
            modalPanelInstance.modalPanelcancelClick -= ModalPanelCancel;

            UIPanelsManager.Instance().ClosePanel_POP();

            Destroy(modalPanelInstance.gameObject, 3);
            modalPanelInstance = null;
        }
    }
}
