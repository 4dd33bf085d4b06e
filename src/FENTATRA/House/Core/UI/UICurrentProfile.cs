/*
 * Shows the active profile's name in this object's TextMeshProUGUI and keeps the grandparent
 * object visible only while a profile is active, following ProfileManager's activation and
 * deactivation events.
 */
using FENTATRA.General.Helpers;
using FENTATRA.House.Core.Managers;
using TMPro;
using UnityEngine;

namespace FENTATRA.House.Core.UI
{
    public class UICurrentProfile : MonoBehaviour, RegisterEventInterface
    {
        private TextMeshProUGUI profileText;


        #region Register
        /// <summary>
        /// This must run before either event fires, because it caches profileText; it also applies
        /// the current profile state once.
        /// </summary>
        public void RegisterEvents()
        {
            profileText = GetComponent<TextMeshProUGUI>();

            ProfileManager.Instance().AnotherProfileActivated += AnotherProfileActivated;
            ProfileManager.Instance().ProfileDeactivated += ProfileDeactivated;

            if (ProfileManager.Instance().CurrentProfile == null)
            {
                transform.parent.parent.gameObject.SetActive(false);
            }
            else
            {
                transform.parent.parent.gameObject.SetActive(true);
                profileText.text = ProfileManager.Instance().CurrentProfile.profileName;
            }
        }
        #endregion

        private void AnotherProfileActivated()
        {
            if (!transform.parent.parent.gameObject.activeInHierarchy)
            {
                transform.parent.parent.gameObject.SetActive(true);
            }

            profileText.text = ProfileManager.Instance().CurrentProfile.profileName;
        }

        /// <summary>
        /// Deactivation hides the grandparent and blanks the text until another profile is
        /// activated.
        /// </summary>
        private void ProfileDeactivated()
        {
            transform.parent.parent.gameObject.SetActive(false);
            profileText.text = string.Empty;
        }
    }
}
