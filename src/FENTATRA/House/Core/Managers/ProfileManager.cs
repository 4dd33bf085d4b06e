using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Helpers;
using FENTATRA.House.Core.Profile;
using FENTATRA.General.Debugging;

namespace FENTATRA.House.Core.Managers {

	/// <summary>
	/// class that manages profiles.
	/// <para/>
	/// Has an active profile, all changes are done in the current active profile.
	/// <para/>
	/// Operation like:
	/// <para/>
	/// Create, remove, activate, deactivate profiles, and generally work with profile on scripting level.
	/// <para/>
	/// Utilize persistance helper to save and load profile
	/// <para/>
	/// Folder structure:
	/// <para/>
	/// "PersistentFolder/Profiles/ProfileLists/XXX"
	/// <para/>
	/// Implements <see cref="MonoSingleton{ProfileManager}"/>
	/// </summary>
	public class ProfileManager : MonoSingleton<ProfileManager>
	{
        //folder with all profiles
        const string DEFAULT_PROFILES_FOLDER = "Profiles";
        //folder with all profiles
        const string DEFAULT_PROFILELIST_FOLDER = "ProfileLists";
        //default file name for profile
        public const string DEFAULT_PROFILE_FILE_NAME = "Profile";
        //folder where is informations about profile
        const string DEFAULT_INFO_ABOUT_PROFILE = "CurrentProfile";

        //default Profile name
        const string DEFAULT_PROFILE_NAME = "Default";
        //max number of characters in the name
        const int MaxNameSize = 15;
        //max number of profiles
        public const int MaxNumberOfProfiles = 3;

        //not available characters (not in file path)
        const string NotAvailableCharacters = "!@#$%^&*(){}\\/<>?'\":";

        //serialiazable field
		[SerializeField]
		private List<ProfileContainer> profilesList = new List<ProfileContainer>();
        //currently active profile
        private ProfileContainer currentProfile;

        //serialiazable field
        [SerializeField]
        private string currentProfilePath = string.Empty;
        //serialiazable field
        [SerializeField]
        private string rootProfileDataPath = string.Empty;
        //serialiazable field
        [SerializeField]
        private string profilesPath = string.Empty;

        /// <summary>
        /// full name of last profile, to which player has signed in
        /// </summary>
        static string lastActivatedProfile;

        //events, which provides informations about changes of our profile
        public event Action AnotherProfileActivated;
        public event Action ProfileDeactivated;
        public event Action<ProfileContainer> NewProfileCreated;


        #region Property
        public ProfileContainer CurrentProfile { get { return currentProfile; } private set { currentProfile = value; } }

        public static string LastActivatedProfile { get { return lastActivatedProfile; } }


        /// <summary>
        /// Returns a new array on each read, so callers can change it without touching
        /// profilesList.
        /// </summary>
        public string[] ProfileNames
        {
            get
            {
                string[] messages = new string[profilesList.Count];

                for(int i = 0; i < messages.Length; i++)
                {
                    messages[i] = profilesList[i].profileName;
                }

                return messages;
            }
        }

        #endregion


        #region Enums
        //result of adding new profile
        public enum AddProfileResultEnum
        {
            /// <summary>
            /// Codes start at 1, so a default-valued field of this type is never mistaken for
            /// success.
            /// </summary>
            Succefull = 1,
            EmptyName,
            DuplicitName,
            WrongCharacters,
            NameTooLong,
            TooManyProfiles
        }

        //result of deleting profile
        public enum RemoveProfileResultEnum
        {
            Succefull = 1,
            EmptyName,
            /// <summary>
            /// Set to 4 explicitly; callers comparing raw numbers see 4, not 3.
            /// </summary>
            NotFound = 4
        }

        //result of activating new profile
        public enum ActivateProfileResultEnum
        {
            Succefull = 1,
            EmptyName,
            NameNotFound
        }

        #endregion

        /// <summary>
        /// initialization of object
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Paths are built before the folder check below, and that check needs them; the result
            // is Persistent/Profiles/ProfileLists for profiles and
            // Persistent/Profiles/CurrentProfile beside it.
            this.rootProfileDataPath = Path.Combine(StorageManager.Instance().PersistentDataPath, DEFAULT_PROFILES_FOLDER);
            this.profilesPath = Path.Combine(rootProfileDataPath, DEFAULT_PROFILELIST_FOLDER);
            this.currentProfilePath = Path.Combine(rootProfileDataPath, DEFAULT_INFO_ABOUT_PROFILE);

            CreateProfileDataFoldersIfDoestExist();

            // lastActivatedProfile is static, so a new instance in the same run reactivates the
            // profile the player last used; on a fresh start it is null and nothing is activated.
            LoadProfilesList(lastActivatedProfile);

        }

        /// <summary>
        /// check, if is given character in given alphabet
        /// </summary>
        /// <param name="input">character we test</param>
        /// <param name="alphabet">our alphabet</param>
        /// <returns></returns>
        private bool IsCharacterInAlphabet(string input, string alphabet)
        {
            bool res = false;
            if (!string.IsNullOrEmpty(input))
            {
                if (input.Length == 1)
                {
                    for (int i = 0; i < alphabet.Length; i++)
                    {
                        if (input.Equals(alphabet.Substring(i, 1)))
                        {
                            res = true;
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// check, if given profile is in profiles (playerprofiles)
        /// </summary>
        /// <param name="name">name of profile we test</param>
        /// <returns></returns>
        private bool ProfileListContainsProfileName(string name)
        {
            bool res = false;
            if (!string.IsNullOrEmpty(name))
            {
                for(int i = 0; i < profilesList.Count; i++)
                {
                    if (profilesList[i] != null)
                    {
                        if (profilesList[i].profileName == name)
                        {
                            res = true;
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// delete folder with player profile (if exist)
        /// </summary>
        /// <param name="playerProfileFolder">folder name of the profile we want to delete</param>
        /// <returns></returns>
        private bool DeletePlayerProfileFolderIfExist(string playerProfileFolder)
        {
            bool res = false;
            if (!string.IsNullOrEmpty(playerProfileFolder))
            {
                string playerProfilePath = Path.Combine(profilesPath, playerProfileFolder);
                if (playerProfilePath != null)
                {
                    if (StorageManager.DirectoryExist(playerProfilePath))
                    {
                        StorageManager.DeleteDirectory(playerProfilePath, true);
                        res = true;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// create directories for saving profiles if are not created
        /// </summary>
        private void CreateProfileDataFoldersIfDoestExist()
        {
            if (!StorageManager.DirectoryExist(rootProfileDataPath))
            {
                StorageManager.CreateDirectory(rootProfileDataPath);
            }
            if (!StorageManager.DirectoryExist(profilesPath))
            {
                StorageManager.CreateDirectory(profilesPath);
            }
        }

        /// <summary>
        /// Add new player profile to profilesList, if can't show why
        /// </summary>
        /// <param name="name"> name of the new profile</param>
        /// <returns></returns>
        public AddProfileResultEnum AddNewPlayerProfile(string name, bool activateProfile = false)
        {
            AddProfileResultEnum res = AddProfileResultEnum.Succefull;

            // TooManyProfiles can still be replaced by EmptyName below; either way no later check
            // runs because the result is no longer Succefull.
            if (profilesList.Count >= MaxNumberOfProfiles)
            {
                res = AddProfileResultEnum.TooManyProfiles;
            }

            if (string.IsNullOrEmpty(name))
            {
                res = AddProfileResultEnum.EmptyName;
            }

            // The trimmed name is what gets validated, stored and compared, so " Bob " is saved as
            // "Bob" and counts as a duplicate of it.
            string trimmedName = (name ?? string.Empty).Trim();

            if (string.IsNullOrEmpty(trimmedName))
            {
                res = AddProfileResultEnum.EmptyName;
            }

            if (res == AddProfileResultEnum.Succefull)
            {
                bool CanBeatWholeName = true;

                for (int i = 0; i < trimmedName.Length; i++)
                {
                    if (IsCharacterInAlphabet(trimmedName.Substring(i, 1), NotAvailableCharacters))
                    {
                        CanBeatWholeName = false;
                        break;
                    }
                }

                if (!CanBeatWholeName)
                {
                    res = AddProfileResultEnum.WrongCharacters;
                }

                // The limit applies after trimming; 15 characters pass, 16 fail.
                if (trimmedName.Length > MaxNameSize)
                {
                    res = AddProfileResultEnum.NameTooLong;
                }

                if (ProfileListContainsProfileName(trimmedName))
                {
                    res = AddProfileResultEnum.DuplicitName;
                }

                if (res == AddProfileResultEnum.Succefull)
                {
                    // The folder name is a fresh GUID, not the display name, so renaming or
                    // reusing a name never collides on disk.
                    ProfileContainer profile = new ProfileContainer(trimmedName, System.Guid.NewGuid().ToString());

                    profilesList.Add(profile);
                    // Saved before activation so the profile file exists when
                    // AnotherProfileActivated listeners run.
                    saveProfile(profile);

                    if (activateProfile)
                    {
                        ActivateAnotherProfile(trimmedName);
                    }

                    // Raised after activation, so listeners already see the new profile as current
                    // when activateProfile is true.
                    if (NewProfileCreated != null)
                    {
                        NewProfileCreated(profile);
                    }

                }
            }

            return res;
        }

        /// <summary>
        /// return path to curret profile in persistent memory
        /// </summary>
        /// <param name="combine">file name</param>
        /// <returns></returns>
        public  string  getCurrentProfilePath(string combine = "")
        {
            string folderPath = Path.Combine(profilesPath, currentProfile.folderName);
            return Path.Combine(folderPath, combine);
        }

        /// <summary>
        /// return path to root profile (path is built up to ("persistent"/Profiles)
        /// </summary>
        /// <param name="combine">folder name where profiles are saved</param>
        /// <returns></returns>
        public string getRootProfilesPath(string combine = "")
        {
            return Path.Combine(rootProfileDataPath, combine);
        }

        /// <summary>
        /// return path to profiles
        /// </summary>
        /// <param name="combine">file name</param>
        /// <returns></returns>
        public string getProfilesPath(string combine = "")
        {
            return Path.Combine(profilesPath, combine);
        }

        /// <summary>
        /// static way to return path to profiles, ("persistent"/Profiles/ProfileLists/combine) - we can combine <see cref="DEFAULT_PROFILE_FILE_NAME"/> directly
        /// </summary>
        /// <param name="combine">other directories after <see cref="StorageManager.PersistentDataPath"/> up to our directory</param>
        /// <returns></returns>
        public static string GetProfilesPath(string combine = "")
        {
            return Path.Combine(Path.Combine(Path.Combine(StorageManager.Instance().PersistentDataPath, DEFAULT_PROFILES_FOLDER), DEFAULT_PROFILELIST_FOLDER), combine);
        }

        /// <summary>
        /// getting path to given profile
        /// <para/>
        /// can be called on the game, its goods if you recall persistan data directly in the game (like recorded games)
        /// <para/>
        /// profile with given id should exist, if it doesn't, it wont work
        /// </summary>
        /// <param name="profileDirName"></param>
        /// <returns></returns>
        public static string GetProfileContainerPath(string profileDirName)
        {
            return Path.Combine(GetProfilesPath(profileDirName), DEFAULT_PROFILE_FILE_NAME);
        }

        /// <summary>
        /// saving profile
        /// </summary>
        public void saveProfile(ProfileContainer profil = null)
        {
            // A null argument means the current profile; if that is also null,
            // saveProfileContainer only logs an error.
            if(profil != null)
            {
                saveProfileContainer(profil);
            }
            else
            {
                saveProfileContainer(this.currentProfile);
            }
        }

        /// <summary>
        /// saves player profile in a given file path
        /// </summary>
        /// <returns></returns>
        private void saveProfileContainer(ProfileContainer profile)
        {
            if(profile != null)
            {
                string playerProfilePath = Path.Combine(profilesPath, profile.folderName);

                // The folder is created on first save, so a newly added profile needs no separate
                // setup.
                CreateProfileFolderIfDoesntExist(playerProfilePath);

                PersistenceHelper.saveData(JsonUtility.ToJson(profile), Path.Combine(playerProfilePath, DEFAULT_PROFILE_FILE_NAME));
            }
            else
            {
                Logging.LogError("saveProfileContainer: ProfileContainer is null", LoggingTagsEnum.PERSISTANCE);
            }


        }

        /// <summary>
        /// load all player profiles into profilesList
        /// </summary>
        /// <param name="currentProfile">name of the profile, that will be active at the start, optional parametr</param>
        public void LoadProfilesList(string currentProfile = null)
        {
            this.profilesList.Clear();

            if (StorageManager.DirectoryExist(profilesPath))
            {
                foreach (string playerProfilePath in StorageManager.GetDirsSubDirs(profilesPath))
                {
                    // Only the first file named exactly "Profile" in each subfolder is read; other
                    // files and folders without it are ignored.
                    foreach (string playerProfileFilePath in StorageManager.GetDirsSubFiles(playerProfilePath))
                    {
                        if (Path.GetFileName(playerProfileFilePath) == DEFAULT_PROFILE_FILE_NAME)
                        {
                            bool success;
                            string profileContainer = PersistenceHelper.loadData(playerProfileFilePath, out success);

                            if (success)
                            {
                                this.profilesList.Add(JsonUtility.FromJson<ProfileContainer>(profileContainer));
                            }
                            // Stops after the profile file even when loading failed, so that
                            // folder simply yields no profile.
                            break;
                        }
                    }
                }

            }

            // Activation runs after the list is rebuilt, since it searches profilesList by name.
            if (!string.IsNullOrEmpty(currentProfile))
            {
                ActivateAnotherProfile(currentProfile);
            }

        }

        /// <summary>
        /// create profile folder if it doesnt exist
        /// </summary>
        private void CreateProfileFolderIfDoesntExist(string profileFolderPath)
        {
            if (!StorageManager.DirectoryExist(profileFolderPath))
            {
                StorageManager.CreateDirectory(profileFolderPath);
            }
        }

        /// <summary>
        /// deactivate current profile - set to null
        /// </summary>
        public void DeactivateCurrentProfile()
        {
            // The event fires only on an actual change from a profile to none.
            if (this.currentProfile != null)
            {
                this.currentProfile = null;

                if (ProfileDeactivated != null)
                {
                    ProfileDeactivated();
                }
            }
        }

        /// <summary>
        /// check for tho exceptions (empty name, can't find "name"), then tries to find and delete profile from profilesList
        /// </summary>
        /// <param name="name"> name of profile, we wante to delete</param>
        /// <returns></returns>
        public RemoveProfileResultEnum RemovePlayerProfile(string name)
        {
            RemoveProfileResultEnum res = RemoveProfileResultEnum.NotFound;

            if (string.IsNullOrEmpty(name))
            {
                res = RemoveProfileResultEnum.EmptyName;
            }

            if (res == RemoveProfileResultEnum.NotFound)
            {
                bool RemovedSomething = false;
                bool RemovedCurrentProfile = false;

                for (int i = 0; i < profilesList.Count; i++)
                {
                    if (profilesList[i] != null)
                    {
                        if (profilesList[i].profileName.Equals(name))
                        {
                            RemovedSomething = true;

                            // The folder name is read before RemoveAt, which would otherwise shift
                            // another profile into index i.
                            DeletePlayerProfileFolderIfExist(this.profilesList[i].folderName);

                            this.profilesList.RemoveAt(i);

                            if (currentProfile != null)
                            {
                                if (this.currentProfile.profileName.Equals(name))
                                {
                                    RemovedCurrentProfile = true;
                                    // currentProfile is cleared before ProfileDeactivated fires,
                                    // so listeners never see the deleted profile as current.
                                    this.currentProfile = null;
                                }
                            }
                            break;

                        }
                    }
                }

                if (RemovedSomething)
                {
                    res = RemoveProfileResultEnum.Succefull;
                    if (RemovedCurrentProfile)
                    {
                        if (ProfileDeactivated != null)
                        {
                            ProfileDeactivated();
                        }
                    }
                }

            }

            return res;
        }

        /// <summary>
        /// check, if we can activate given profile by name
        /// <para/>
        /// if it is needed, it calls <see cref="AnotherProfileActivated"/>
        /// </summary>
        /// <param name="name"> name of the profile we want to activate</param>
        /// <returns></returns>
        public ActivateProfileResultEnum ActivateAnotherProfile(string name)
        {
            ActivateProfileResultEnum res = ActivateProfileResultEnum.NameNotFound;

            if (string.IsNullOrEmpty(name))
            {
                res = ActivateProfileResultEnum.EmptyName;
            }

            if (res == ActivateProfileResultEnum.NameNotFound)
            {
                if (this.profilesList.Count > 0)
                {
                    for (int i = 0; i < profilesList.Count; i++)
                    {
                        if (profilesList[i] != null)
                        {
                            if (profilesList[i].profileName.Equals(name))
                            {
                                this.currentProfile = profilesList[i];
                                // The last activated name is remembered statically for the next
                                // Init.
                                lastActivatedProfile = name;

                                // Names are kept unique by AddNewPlayerProfile, so this fires at
                                // most once per call.
                                if (AnotherProfileActivated != null)
                                {
                                    AnotherProfileActivated();
                                }

                                res = ActivateProfileResultEnum.Succefull;
                            }
                        }
                    }

                }

            }

            return res;
        }

    }
}
