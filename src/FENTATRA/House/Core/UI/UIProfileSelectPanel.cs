/*
 * Pages profile names from ProfileManager across the fixed buttons in profileList. Every enable
 * reloads the names and returns to the first page, then UpdateProfilePage fills the slots. The up
 * and down buttons are shown only where a neighbouring page exists. Empty slots become new-profile
 * buttons on the first page and are hidden on later pages.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Language;
using FENTATRA.House.Core.Managers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FENTATRA.House.Core.UI
{
    public class UIProfileSelectPanel : MonoBehaviour
    {
        [SerializeField] private LocalisationKey mainMenuProfButtonNewProfile;
        [SerializeField] private LocalisationKey mainMenuProfButtonSynchronising;
        [SerializeField] private Button buttonUp;
        [SerializeField] private Button buttonDown;
        [SerializeField] private List<UIProfileButton> profileList;

        /// <summary>
        /// These are filled by InitProfileNames; pagesCount is the ceiling of the name count
        /// divided by the slot count.
        /// </summary>
        private string[] profileNames;
        private int currentPage;
        private int pagesCount;


        #region Unity methods
        void OnEnable()
        {
            LoadProfilesAndUpdateGUI();
        }
        #endregion


        #region Unity UI methods
        public void ProfilePageInc()
        {
            if (currentPage + 1 >= pagesCount) return;

            currentPage++;
            UpdateProfilePage();
        }

        public void ProfilePageDcr()
        {
            if (currentPage - 1 < 0) return;

            currentPage--;
            UpdateProfilePage();
        }
        #endregion


        #region Init methods
        private void LoadProfilesAndUpdateGUI()
        {
            MonoSingleton<ProfileManager>.Instance().LoadProfilesList();
            InitProfileNames();

            UpdateProfilePage();
        }

        private void InitProfileNames()
        {
            profileNames = MonoSingleton<ProfileManager>.Instance().ProfileNames;
            currentPage = 0;

            // profileList must hold at least one button, or this division throws. Example: 7 names
            // over 3 slots give 7 / 3 = 2, plus 1 for the remainder, so 3 pages. 6 names give
            // exactly 2 pages, and no names give 0.
            pagesCount = profileNames.Length / profileList.Count;
            if (profileNames.Length % profileList.Count > 0)
            {
                pagesCount++;
            }
        }
        #endregion


        /// <summary>
        /// Puts every slot into a synchronising state: no click action, no profile name, the
        /// synchronising key shown, and both page buttons hidden.
        /// </summary>
        private void SetProfilePageSyncState()
        {
            buttonUp.gameObject.SetActive(false);
            buttonDown.gameObject.SetActive(false);

            foreach (var item in profileList)
            {
                item.SetOnClickEmpty();
                item.ProfileName = string.Empty;
                item.SetShownText(mainMenuProfButtonSynchronising);
                item.gameObject.SetActive(true);
            }
        }


        #region Update profile page
        private void UpdateProfilePage()
        {
            // Example with 3 slots on page 2: startIndex is 6, so with 7 names slot 0 shows name 6
            // and slots 1 and 2 fall through to the later branches.
            int startIndex = currentPage * profileList.Count;

            for (int i = 0; i < profileList.Count; i++)
            {
                // With 2 names and 3 slots, page 0 shows two profiles and one new-profile slot.
                // With exactly 3 names no new-profile slot appears, since page 0 has no empty
                // slot.
                if (startIndex + i < profileNames.Length)
                {
                    //Panel with existing Profiles
                    profileList[i].ProfileName = profileNames[startIndex + i];
                    profileList[i].SetShownText(profileNames[startIndex + i]);
                    profileList[i].SetOnClickSelectProfile();
                    profileList[i].gameObject.SetActive(true);
                }
                else if (currentPage == 0)
                {
                    //Set new Profile Button
                    profileList[i].ProfileName = string.Empty;
                    profileList[i].SetShownText(mainMenuProfButtonNewProfile);
                    profileList[i].SetOnClickCreateProfile();
                    profileList[i].gameObject.SetActive(true);
                }
                else
                {
                    // Spare slots on later pages are cleared and hidden.
                    profileList[i].ProfileName = string.Empty;
                    profileList[i].SetShownText(string.Empty);
                    profileList[i].SetOnClickEmpty();
                    profileList[i].gameObject.SetActive(false);
                }
            }

            UpdateUpButton();
            UpdateDownButton();
        }

        private void UpdateUpButton()
        {
            if (currentPage - 1 < 0)
            {
                buttonUp.gameObject.SetActive(false);
            }
            else
            {
                buttonUp.gameObject.SetActive(true);
            }
        }

        private void UpdateDownButton()
        {
            // With no names pagesCount is 0, so both page buttons stay hidden while page 0 shows
            // only new-profile slots.
            if (currentPage + 1 >= pagesCount)
            {
                buttonDown.gameObject.SetActive(false);
            }
            else
            {
                buttonDown.gameObject.SetActive(true);
            }
        }
        #endregion
    }
}
