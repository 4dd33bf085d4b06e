/*
 * Keeps the game's global settings (language, UI scale and quality preset) in a JSON file under
 * the profile root and applies them to the localisation, quality and canvas-scaling systems. It
 * also records build and hardware details for bug reports. Init must run first: it collects the
 * scene's CanvasScaler components, loads or creates the saved settings, applies them, then copies
 * SystemInfo values into private fields. Later calls to scaleValue or UpdateUIScaleAfterResChange
 * recompute each scaler's reference height from the screen height, the height read at Init and the
 * stored scale value. Changes made through scaleValue stay in memory until SaveCurrentSettings
 * writes them.
 */
namespace FENTATRA.House.Core.Managers
{
    using FENTATRA.General.DesingPatterns;
    using FENTATRA.General.Helpers;
    using FENTATRA.House.Helpers;
    using FENTATRA.House.Tools;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using UnityEngine;
    using UnityEngine.Rendering;
    using UnityEngine.UI;

    public class GlobalSettingsManager : MonoSingleton<GlobalSettingsManager>
    {
        private const string defaultLanguageProfile = "EN";
        private const string GLOBAL_SETTINGS_FILE_NAME = "GlobalSettings";
        /// <summary>
        /// These defaults hold only until Init replaces them from the build settings asset.
        /// </summary>
        private int versionCode = 1;
        private string versionName = "1.0";
        private string versionCompression = "NON DEFINED";
        private string deviceModel;
        private string deviceName;
        private DeviceType deviceType;
        private int graphicsDeviceID;
        private string graphicsDeviceName;
        private GraphicsDeviceType graphicsDeviceType = GraphicsDeviceType.Null;
        private string graphicsDeviceVendor;
        private int graphicsDeviceVendorID;
        private string graphicsDeviceVersion;
        private int graphicsMemorySize;
        private bool graphicsMultiThreaded;
        private int graphicsShaderLevel;
        private int maxTextureSize;
        private string operatingSystem;
        private int processorCount;
        private int processorFrequency;
        private string processorType;
        private bool supportsComputeShaders;
        private bool supportsImageEffects;
        private bool supportsInstancing;
        private bool supportsRender3DTextures;
        private bool supportsShadows;
        private int systemMemorySize;
        private string qualitySettingsName;
        [Header("Scale UI"), SerializeField]
        private float scaleFactorMaxInPercentage = 10f;
        private CanvasScaler[] canvasScalers;
        /// <summary>
        /// Screen height divided by the first scaler's original reference height; it is recomputed
        /// after resolution changes.
        /// </summary>
        private float cashInitScale;
        /// <summary>
        /// Reference height of the first CanvasScaler, read once in Init so that repeated rescaling
        /// always starts from the unmodified value instead of compounding.
        /// </summary>
        private float defRefResY;
        public static string FINISHED_CHAPTER_AFTER_WHOLE_GAME;
        private SaveGlobalSettings currentGlobalSettings;

        private void loadInformationFromCurrentGlobalSettings()
        {
            // Version data comes from a GlobalBuildSettings asset in Resources, not from the saved
            // settings file; versionName takes its buildCode.
            GlobalBuildSettings globalBuildSettings = Resources.Load<GlobalBuildSettings>(GeneralPaths.CurrentGlobalBuildSettingsPath);
            this.versionCode = globalBuildSettings.versionCode;
            this.versionName = globalBuildSettings.buildCode;
        }

        public List<string> getInformationToBugReport()
        {
            List<string> list = new List<string>();
            // Lists every instance field of this class, public or not, as "name - value", reading
            // values from the singleton instance; Init should have run first so the fields hold
            // values to call ToString on.
            foreach (FieldInfo info in typeof(GlobalSettingsManager).GetFields((BindingFlags) (BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)))
            {
                list.Add(info.Name + " - " + info.GetValue(MonoSingleton<GlobalSettingsManager>.Instance(false)).ToString());
            }
            list.Add("QualitySettings.masterTextureLimit: " + QualitySettings.masterTextureLimit);
            return list;
        }

        public static bool DeviceHasNotch()
        {
            return false;
        }

        public override void Init()
        {
            base.Init();
            // Requires at least one CanvasScaler in the scene; the first one found supplies the
            // base reference height used for all of them.
            this.canvasScalers = UnityEngine.Object.FindObjectsOfType<CanvasScaler>();
            this.defRefResY = this.canvasScalers[0].referenceResolution.y;
            // Example: a 1080 pixel screen with a 720 reference height gives 1.5.
            this.cashInitScale = ((float) Screen.height) / this.defRefResY;
            // Settings load only while none are held, so a repeated Init keeps the in-memory
            // values and refreshes only the build and device fields.
            if (this.currentGlobalSettings == null)
            {
                string path = MonoSingleton<ProfileManager>.Instance(false).getRootProfilesPath("GlobalSettings");
                bool flag = false;
                string data = PersistenceHelper.loadData(path, out flag);
                if (flag)
                {
                    try
                    {
                        this.currentGlobalSettings = JsonUtility.FromJson<SaveGlobalSettings>(data);
                    }
                    catch (ArgumentException)
                    {
                        // Unparseable JSON is handled like a missing file and falls through to
                        // fresh defaults.
                        this.currentGlobalSettings = null;
                    }
                }
                if (this.currentGlobalSettings == null)
                {
                    this.currentGlobalSettings = new SaveGlobalSettings();
                    this.currentGlobalSettings.language = LocalisationManager.ResolveLanguageMarkBySystemLanguage();
                    this.currentGlobalSettings.QualitySettings = QualitySettingsManager.QualitySettingsDefault;
                    // Defaults are written out at once so that the next start finds a file.
                    this.SaveCurrentSettings();
                }
                MonoSingleton<LocalisationManager>.Instance(false).LanguagePackLoad(this.currentGlobalSettings.language);
                this.RecalculateUIScale();
                MonoSingleton<QualitySettingsManager>.Instance(false).QualitySettings = this.currentGlobalSettings.QualitySettings;
            }
            this.loadInformationFromCurrentGlobalSettings();
            this.deviceModel = SystemInfo.deviceModel;
            this.deviceName = SystemInfo.deviceName;
            this.deviceType = SystemInfo.deviceType;
            this.graphicsDeviceID = SystemInfo.graphicsDeviceID;
            this.graphicsDeviceName = SystemInfo.graphicsDeviceName;
            this.graphicsDeviceType = SystemInfo.graphicsDeviceType;
            this.graphicsDeviceVendor = SystemInfo.graphicsDeviceVendor;
            this.graphicsDeviceVendorID = SystemInfo.graphicsDeviceVendorID;
            this.graphicsDeviceVersion = SystemInfo.graphicsDeviceVersion;
            this.graphicsMemorySize = SystemInfo.graphicsMemorySize;
            this.graphicsMultiThreaded = SystemInfo.graphicsMultiThreaded;
            this.graphicsShaderLevel = SystemInfo.graphicsShaderLevel;
            this.maxTextureSize = SystemInfo.maxTextureSize;
            this.operatingSystem = SystemInfo.operatingSystem;
            this.processorCount = SystemInfo.processorCount;
            this.processorFrequency = SystemInfo.processorFrequency;
            this.processorType = SystemInfo.processorType;
            this.supportsComputeShaders = SystemInfo.supportsComputeShaders;
            this.supportsImageEffects = SystemInfo.supportsImageEffects;
            this.supportsInstancing = SystemInfo.supportsInstancing;
            this.supportsRender3DTextures = SystemInfo.supports3DRenderTextures;
            this.supportsShadows = SystemInfo.supportsShadows;
            this.systemMemorySize = SystemInfo.systemMemorySize;
            this.qualitySettingsName = QualitySettings.names[QualitySettings.GetQualityLevel()];
        }

        private IEnumerator waitForRefreshResolution()
        {
            // Screen.height is read only after three end-of-frame yields, so it reflects the
            // resolution after those frames rather than at the time of the call.
            yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
            yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
            yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
            this.cashInitScale = ((float) Screen.height) / this.defRefResY;
            this.RecalculateUIScale();
        }

        private void RecalculateUIScale()
        {
            foreach (CanvasScaler scaler in this.canvasScalers)
            {
                // Height is Screen.height / (cashInitScale + uiScaleValue *
                // scaleFactorMaxInPercentage / 100); with a 1080 screen, a base ratio of 1.5, a
                // uiScaleValue of 1 and a factor of 10, this gives 1080 / 1.6 = 675, while a
                // uiScaleValue of 0 gives back 720. Width is kept.
                scaler.referenceResolution = new Vector2(scaler.referenceResolution.x, ((float) Screen.height) / (this.cashInitScale + ((this.currentGlobalSettings.uiScaleValue * this.scaleFactorMaxInPercentage) / 100f)));
            }
        }

        public void SaveCurrentSettings()
        {
            string json = JsonUtility.ToJson(this.currentGlobalSettings);
            string path = MonoSingleton<ProfileManager>.Instance(false).getRootProfilesPath("GlobalSettings");
            // Uses the same path that Init reads from, so the next Init picks up what is saved
            // here.
            PersistenceHelper.saveData(json, path);
        }

        public void scaleValue(float scaleValue)
        {
            // Applied immediately but not persisted; SaveCurrentSettings must follow to keep it.
            this.currentGlobalSettings.uiScaleValue = scaleValue;
            this.RecalculateUIScale();
        }

        public void setQualityTexture(int quality)
        {
            // Unity drops this many top mip levels from textures: 0 is full resolution, 1 is half,
            // and so on.
            QualitySettings.masterTextureLimit = quality;
            this.unloadUnsedAssets();
        }

        public void unloadUnsedAssets()
        {
            Resources.UnloadUnusedAssets();
        }

        public void UpdateUIScaleAfterResChange(int prm)
        {
            // The work is deferred to the coroutine, so the scalers change a few frames after this
            // call returns.
            base.StartCoroutine(this.waitForRefreshResolution());
        }

        public SaveGlobalSettings CurrentGlobalSettings =>
            this.currentGlobalSettings;

        public int VersionCode =>
            this.versionCode;

        public string VersionName =>
            this.versionName;

        [Serializable]
        public class SaveGlobalSettings
        {
            /// <summary>
            /// JsonUtility serializes these fields as they are; uiScaleValue defaults to 0, which
            /// leaves every scaler at its original reference height.
            /// </summary>
            public string language = "EN";
            public float uiScaleValue;
            public QualitySettingsManager.QualitySettings_t QualitySettings;
        }
    }
}
