/*
 * Backs one entry in a backup list. reload shows the assigned directory's name, or a placeholder
 * when none is set. loadBackup opens a question modal under the parent of UIPanelsManager's
 * initial panel and pushes it onto the panel stack. Confirm hands the directory to
 * BackupManager.loadBackup, and cancel pops the panel and destroys the modal. pressedOK, reset by
 * reload, makes confirm act once and blocks cancel after a confirm.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Language;
using FENTATRA.House.Core.Managers;
using System.IO;
using UnityEngine;

namespace FENTATRA.House.Core.UI
{
    [RequireComponent(typeof(UISetterLanguage))]
    public class UIBackupButton : MonoBehaviour
    {
        private const float MODAL_PANEL_DESTROY_DELAY = 3f;

        /// <summary>
        /// Set by UIProfileBackupPanel before reload; null means the slot has no backup and
        /// loadBackup does nothing.
        /// </summary>
        [HideInInspector]
        public DirectoryInfo dirInfo;

        private UISetterLanguage setter;

        [SerializeField]
        private Animator selectProfilePanelAnimator;
        [SerializeField]
        private ModalPanel modalPanelPrefab;
        [SerializeField]
        private LocalisationKey modPanDelProfileQuestionHeaderKey;
        [SerializeField]
        private LocalisationKey modPanDelProfileQuestionTextKey;
        private ModalPanel modalPanelInstance;
        private bool pressedOK;

        private void Awake()
        {
            setter = GetComponent<UISetterLanguage>();
        }

        public void reload() 
        {
            pressedOK = false;
            if (dirInfo != null)
            {
                // Takes the last path segment and drops anything from its last dot on. Example: a
                // folder named profileA.old shows as profileA.
                setter.changeTextByString(Path.GetFileNameWithoutExtension(dirInfo.FullName));
            }
            else
            {
                setter.changeTextByString("---");
            }
        }

        public void loadBackup() 
        {
            if (dirInfo != null)
            {
                modalPanelInstance = Instantiate(
                    modalPanelPrefab,
                    UIPanelsManager.Instance().UiOpenOnInit.gameObject.transform.parent, 
                    false);

                modalPanelInstance.modalType = ModalPanel.ModalType.QUESTION;
                modalPanelInstance.SetNewTexts(modPanDelProfileQuestionHeaderKey, modPanDelProfileQuestionTextKey);
                modalPanelInstance.modalPanelconfirmClick += ModalPanelInstance_AskToDelete_confirm;
                modalPanelInstance.modalPanelcancelClick += ModalPanelInstance_AskToDelete_cancel;
                UIPanelsManager.Instance().OpenPanel_PUSH(modalPanelInstance.GetComponent<Animator>());

            }
        }

        private void ModalPanelInstance_AskToDelete_confirm()
        {
            // Repeated confirm clicks start only one load.
            if (!pressedOK)
            {
                pressedOK = true;
                BackupManager.Instance().loadBackup(dirInfo, selectProfilePanelAnimator);

            }
        }

        private void ModalPanelInstance_AskToDelete_cancel()
        {
            if (!pressedOK)
            {
                pressedOK = false;
                UIPanelsManager.Instance().ClosePanel_POP();
                DestroyModalPanel();
            }
        }
        private void DestroyModalPanel()
        {
            // Handlers are removed first, so the panel, which lingers for
            // MODAL_PANEL_DESTROY_DELAY seconds, cannot call back into this button.
            modalPanelInstance.modalPanelconfirmClick -= ModalPanelInstance_AskToDelete_confirm;
            modalPanelInstance.modalPanelcancelClick -= ModalPanelInstance_AskToDelete_cancel;
            Destroy(modalPanelInstance.gameObject, MODAL_PANEL_DESTROY_DELAY);
            modalPanelInstance = null;
        }
    }
}
