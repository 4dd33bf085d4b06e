using System;
using UnityEngine;
using FENTATRA.General.DesingPatterns;

namespace FENTATRA.House.Core.Managers {
	/// <summary>
	/// class persist your game setting - screen mode, resolution, shadow quality, texture quality and antialiasing
	/// <para/>
	/// should ask GlobalsettingsManager for all these values first
	/// </summary>
	public class QualitySettingsManager : MonoSingleton<QualitySettingsManager> {
        //satic parameter for target frame rate 
        public const int TAARGET_FRAME_RATE = 90;

        /// <summary>
        /// describes quality settings on our computer or phone
        /// </summary>
        [System.Serializable]
        public struct QualitySettings_t
        {
            /// <summary>
            /// Mirrors the five values stored in global settings, so the whole set can be read or
            /// applied at once.
            /// </summary>
            public Resolution_t Resolution;
            public ScreenMode_t ScreenMode;
            public TextureQuality_t TextureQuality;
            public ShadowQuality_t ShadowQuality;
            public bool Antialiasing;
        }
        
        #region Enum
        /// <summary>
        /// describes resolution
        /// </summary>
        [System.Serializable]
        public struct Resolution_t
        {
            public int Width , Height;

            public Resolution_t(Resolution resolution)
            {
                Width = resolution.width;
                Height = resolution.height;
            }

        }

        /// <summary>
        /// screen modes
        /// </summary>
        public enum ScreenMode_t
        {
            WINDOWED, FULLSCREEN
        }

        /// <summary>
        /// texture qualities
        /// </summary>
        public enum TextureQuality_t
        {
            LOW, MEDIUM, HIGH
        }


        /// <summary>
        /// shadow qualities
        /// </summary>
        public enum ShadowQuality_t
        {
            OFF, MEDIUM, HIGH
        }
        #endregion
        #region Private fields
        /// <summary>
        /// resolution for program
        /// </summary>
        Resolution_t resolution;

        /// <summary>
        /// screen mode
        /// </summary>
        ScreenMode_t screenMode = ScreenMode_t.FULLSCREEN;

        /// <summary>
        /// texture quality for game
        /// </summary>
        TextureQuality_t textureQuality = TextureQuality_t.HIGH;

        /// <summary>
        /// shadow quality
        /// </summary>
        ShadowQuality_t shadowQuality = ShadowQuality_t.HIGH;

        /// <summary>
        /// switch antialising on/off
        /// </summary>
        bool antialiasing = true;
        #endregion
        /// <summary>
        /// is called everytime we change any settings
        /// </summary>
        public event Action QSChangedEvent;

        #region Properties
        public Resolution_t Resolution
        {
            get
            {
                return resolution;
            }
            set
            {
                ChangeResolutionQuality(value, true);
            }
        }

        public ScreenMode_t ScreenMode
        {
            get
            {
                return this.screenMode;
            }
            set
            {
                ChangeScreenMode(value, true);
            }
        }

        public TextureQuality_t TextureQuality
        {
            get
            {
                return this.textureQuality;
            }
            set
            {
                ChangeTextureQuality(value, true);
            }
        }

        public ShadowQuality_t ShadowQuality
        {
            get
            {
                return this.shadowQuality;
            }
            set
            {
                ChangeShadowsQuality(value, true);
            }
        }

        public bool Antialiasing
        {
            get
            {
                return this.antialiasing;
            }
            set
            {
                ChangeAntialiasingQuality(value, true);
            }
        }

        /// <summary>
        /// Resolution defaults to the last entry of Screen.resolutions; every read builds a new
        /// value.
        /// </summary>
        static public QualitySettings_t QualitySettingsDefault
        {
            get
            {
                return new QualitySettings_t()
                {
                    Resolution = new Resolution_t(Screen.resolutions[Screen.resolutions.Length - 1]),
                    ScreenMode = ScreenMode_t.FULLSCREEN,
                    TextureQuality = TextureQuality_t.HIGH,
                    ShadowQuality = ShadowQuality_t.HIGH,
                    Antialiasing = true
                };
            }
            private set { }
        }

        /// <summary>
        /// property for whole setting in one class
        /// </summary>
        public QualitySettings_t QualitySettings
        {
            get
            {
                return new QualitySettings_t()
                {
                    Resolution = Resolution,
                    ScreenMode = ScreenMode,
                    TextureQuality = TextureQuality,
                    ShadowQuality = ShadowQuality,
                    Antialiasing = Antialiasing
                };
            }

            // Each assignment goes through its property setter, so applying a whole struct writes
            // global settings and raises QSChangedEvent five times, and resolution is applied
            // under the old screen mode before ScreenMode reapplies it.
            set
            {
                Resolution = value.Resolution;
                ScreenMode = value.ScreenMode;
                TextureQuality = value.TextureQuality;
                ShadowQuality = value.ShadowQuality;
                Antialiasing = value.Antialiasing;
            }
        }
        #endregion

        /// <summary>
        /// init manager - dont destroy on load
        /// </summary>
        public override void Init()
        {
            base.Init();
            // Kept across scene loads, so settings apply once and stay in effect.
            DontDestroyOnLoad(gameObject);

            PrepareForSpecificFPS( TAARGET_FRAME_RATE);
        }

        /// <summary>
        /// preparation for specific fps (if <see langword="TargetFrameRate"/> is not  pluged)
        /// </summary>
        /// <param name="fps"> specific frame rate</param>
        private void PrepareForSpecificFPS(int fps)
        {
            // Unity ignores targetFrameRate while vSync is on, so vSync is turned off for the 90
            // fps target to take effect.
            UnityEngine.QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = fps;
        }

        #region Change QualitySetttings
        /// <summary>
        /// change resolution, update global settings if <see langword="updateGlobalSettings"/> ==  <see langword="true"/>
        /// </summary>
        /// <param name="newResolution">resolution we want</param>
        /// <param name="updateGlobalSettings">update globals settings file</param>
        public void ChangeResolutionQuality(Resolution_t newResolution, bool updateGlobalSettings)
        {
            resolution = newResolution;

            if (updateGlobalSettings)
            {
                GlobalSettingsManager.Instance().CurrentGlobalSettings.QualitySettings.Resolution = newResolution;
            }

            // The current screen mode decides whether the new size is applied windowed or
            // fullscreen.
            if (screenMode == ScreenMode_t.WINDOWED)
            {
                Screen.SetResolution(newResolution.Width, newResolution.Height, false);
            }
            else if(screenMode == ScreenMode_t.FULLSCREEN)
            {
                Screen.SetResolution(newResolution.Width, newResolution.Height, true);
            }

            if(QSChangedEvent != null)
            {
                QSChangedEvent();
            }
        }

        /// <summary>
        /// change screen mode, update global settings if <see langword="updateGlobalSettings"/> ==  <see langword="true"/>
        /// </summary>
        /// <param name="newScreenMode">new screen mode</param>
        /// <param name="updateGlobalSettings">update global sesstings</param>
        public void ChangeScreenMode(ScreenMode_t newScreenMode, bool updateGlobalSettings)
        {
            screenMode = newScreenMode;

            if (updateGlobalSettings)
            {
                GlobalSettingsManager.Instance().CurrentGlobalSettings.QualitySettings.ScreenMode = newScreenMode;
            }

            // Reapplies the stored resolution, since Screen.SetResolution sets size and mode
            // together.
            if (newScreenMode == ScreenMode_t.WINDOWED)
            {
                Screen.SetResolution(resolution.Width, resolution.Height, false);
            }
            else if(newScreenMode == ScreenMode_t.FULLSCREEN)
            {
                Screen.SetResolution(resolution.Width, resolution.Height, true);
            }

            if (QSChangedEvent != null)
            {
                QSChangedEvent();
            }
        }

        /// <summary>
        /// change texture quality, update global settings if <see langword="updateGlobalSettings"/> ==  <see langword="true"/>
        /// </summary>
        /// <param name="newTextureQuality">new texture quality</param>
        /// <param name="updateGlobalSettings">update global settings</param>
        public void ChangeTextureQuality(TextureQuality_t newTextureQuality, bool updateGlobalSettings)
        {
            textureQuality = newTextureQuality;

            if (updateGlobalSettings)
            {
                GlobalSettingsManager.Instance().CurrentGlobalSettings.QualitySettings.TextureQuality = newTextureQuality;
            }

            // Each step of masterTextureLimit drops one mip level: 0 is full size, 1 half, 2 a
            // quarter of each side.
            if (newTextureQuality == TextureQuality_t.LOW)
            {
                UnityEngine.QualitySettings.masterTextureLimit = 2;
            }
            else if (newTextureQuality == TextureQuality_t.MEDIUM)
            {
                UnityEngine.QualitySettings.masterTextureLimit = 1;
            }
            else if (newTextureQuality == TextureQuality_t.HIGH)
            {
                UnityEngine.QualitySettings.masterTextureLimit = 0;
            }

            if (QSChangedEvent != null)
            {
                QSChangedEvent();
            }
        }

        /// <summary>
        /// change shadow quality, update global settings if <see langword="updateGlobalSettings"/> ==  <see langword="true"/>
        /// </summary>
        /// <param name="newShadowQuality">change shadow quality</param>
        /// <param name="updateGlobalSettings">update glbal settings</param>
        public void ChangeShadowsQuality(ShadowQuality_t newShadowQuality, bool updateGlobalSettings)
		{
			shadowQuality = newShadowQuality;

			if (updateGlobalSettings)
			{
				GlobalSettingsManager.Instance().CurrentGlobalSettings.QualitySettings.ShadowQuality = newShadowQuality;
			}

			// The texture limit is read before the shadow change and written back after, so
			// changing shadows leaves texture detail as it was.
			int tempTex = UnityEngine.QualitySettings.masterTextureLimit;

			if (newShadowQuality == ShadowQuality_t.OFF)
			{
				// MEDIUM maps to hard shadows only, HIGH to hard and soft.
				UnityEngine.QualitySettings.shadows = UnityEngine.ShadowQuality.Disable;
			}
			else if (newShadowQuality == ShadowQuality_t.MEDIUM)
			{
				UnityEngine.QualitySettings.shadows = UnityEngine.ShadowQuality.HardOnly;
			}
			else if (newShadowQuality == ShadowQuality_t.HIGH)
			{
				UnityEngine.QualitySettings.shadows = UnityEngine.ShadowQuality.All;
			}

			UnityEngine.QualitySettings.masterTextureLimit = tempTex;

			if (QSChangedEvent != null)
			{
				QSChangedEvent();
			}
		}
        
        /// <summary>
        /// change antialiasing status, update global settings if <see langword="updateGlobalSettings"/> ==  <see langword="true"/>
        /// </summary>
        /// <param name="newAntialiasing">new antialias staus</param>
        /// <param name="updateGlobalSettings">update global settings</param>
        public void ChangeAntialiasingQuality(bool newAntialiasing, bool updateGlobalSettings)
        {
            antialiasing = newAntialiasing;

            if (updateGlobalSettings)
            {
                GlobalSettingsManager.Instance().CurrentGlobalSettings.QualitySettings.Antialiasing = newAntialiasing;
            }

            //applying to all cameras
            CameraManager.Instance().UpdateCameraPostProcesses();

            if (QSChangedEvent != null)
            {
                QSChangedEvent();
            }
        }
        #endregion
    }
}
