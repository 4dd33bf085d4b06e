/*
 * Tests for the main menu's options panel, localisation, saved global settings, quality settings
 * and audio volumes. StartMenu loads the real MainMenu scene. StartOptions then builds an options
 * panel by hand, wiring switchers, sliders, dropdowns and localised labels into a
 * UISwitchersGamePlayHandler, and returns their references in Options. Tests change values through
 * the widgets and read the effects from the localisation manager, QualitySettings, the audio mixer
 * and the saved JSON files. To simulate a next run, a test keeps the folder returned by
 * Engine.Fresh, calls Host.Reset, points Host.PersistentDataPath back at that folder and starts
 * the menu again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using FENTATRA.General.Helpers;
using FENTATRA.General.Language;
using FENTATRA.General.UI;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.UI;
using FENTATRA.House.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.Engine;

namespace Tests
{
    public class OptionsTests
    {
        /// <summary>
        /// References to the widgets that StartOptions creates, so tests can operate them and read
        /// them back after wiring.
        /// </summary>
        sealed class Options
        {
            public UISwitchersGamePlayHandler Handler;
            public UISwitcher Language, Hint, Screen, Textures, Shadows, Antialiasing;
            public Slider Music, Sfx;
            public TMP_Dropdown Localised;
            public TextMeshProUGUI PlayLabel, MusicText;
        }

        static UISwitcher Switcher(string name, Transform parent, params string[] keys)
        {
            UISwitcher switcher = AddUI<UISwitcher>(name, parent);
            switcher.textForSwitching = Text("Label", switcher.transform);
            // The order of keys is the order the switcher steps through with its left and right
            // calls, so each test's expected result depends on it.
            switcher.possibleQuality = keys.Select(Key).ToList();
            return switcher;
        }

        static string Shown(UISwitcher switcher)
        {
            return switcher.textForSwitching.Text.text;
        }

        static void StartMenu()
        {
            Program.RegisterScenes();
            SceneManager.LoadScene("MainMenu");
            // One frame lets the scene's managers run their start-up, including loading saved
            // settings, before tests use them.
            Host.RunFrame();
        }

        /// <summary>Starts the main menu with a profile and opens the options panel, wired as the scene wires it.</summary>
        static Options StartOptions()
        {
            StartMenu();
            ProfileManager.Instance().AddNewPlayerProfile("Anna");
            ProfileManager.Instance().ActivateAnotherProfile("Anna");
            // The panel is placed under the same canvas as the panel the UI manager opens on
            // start.
            Transform canvas = UIPanelsManager.Instance().UiOpenOnInit.transform.parent;
            GameObject panel = new GameObject("OptionsPanel", typeof(RectTransform));
            // The panel stays inactive until every field is assigned, so the components'
            // activation callbacks never see unset references.
            panel.SetActive(false);
            panel.transform.SetParent(canvas, false);
            Options o = new Options { Handler = panel.AddComponent<UISwitchersGamePlayHandler>() };
            o.Handler.switcherChangeLanguage = o.Language = Switcher("Language", panel.transform, "LANGUAGE_EN", "LANGUAGE_CZ");
            o.Handler.switcherChangeHintEnable = o.Hint = Switcher("Hints", panel.transform, "OPTION_ON", "OPTION_OFF");
            o.Handler.switcherScreen = o.Screen = Switcher("Screen", panel.transform, "SCREEN_WINDOWED", "SCREEN_FULLSCREEN");
            o.Handler.switcherTextures = o.Textures = Switcher("Textures", panel.transform, "QUALITY_LOW", "QUALITY_MEDIUM", "QUALITY_HIGH");
            o.Handler.switcherShadows = o.Shadows = Switcher("Shadows", panel.transform, "OPTION_OFF", "QUALITY_MEDIUM", "QUALITY_HIGH");
            o.Handler.switcherAntialiasing = o.Antialiasing = Switcher("Antialiasing", panel.transform, "OPTION_OFF", "OPTION_ON");
            o.Handler.switcherSound = o.Music = AddUI<Slider>("Music", panel.transform);
            o.Handler.switcherSoundSFX = o.Sfx = AddUI<Slider>("Sfx", panel.transform);
            o.Handler.switcherScale = AddUI<Slider>("Scale", panel.transform);
            o.Handler.dropDown = AddUI<TMP_Dropdown>("Resolution", panel.transform);

            // The slider text shows the music volume, and its two wheel transforms are rotated by
            // the slider value in the given direction.
            UISliderTextChanger musicText = AddUI<TextMeshProUGUI>("MusicValue", panel.transform).gameObject.AddComponent<UISliderTextChanger>();
            musicText.componentSlider = o.Music;
            musicText.direction = 1f;
            musicText.wheelLeft = AddUI<RectTransform>("WheelLeft", musicText.transform);
            musicText.wheelRight = AddUI<RectTransform>("WheelRight", musicText.transform);
            o.MusicText = musicText.GetComponent<TextMeshProUGUI>();
            AudioMixerManager audio = AudioMixerManager.Instance();
            // Music changes set the mixer volume, save the audio settings and refresh the text, in
            // that order. Sfx gets the same handling without a text.
            o.Music.onValueChanged.AddListener(audio.SetMusicVol);
            o.Music.onValueChanged.AddListener(v => audio.SaveCurrentSettings());
            o.Music.onValueChanged.AddListener(musicText.UpdateText);
            o.Sfx.onValueChanged.AddListener(audio.SetSFXVol);
            o.Sfx.onValueChanged.AddListener(v => audio.SaveCurrentSettings());

            o.Localised = AddUI<TMP_Dropdown>("TextureQualityNames", panel.transform);
            // localizationKeys and localKey are set with Host.SetField, which assigns the named
            // fields on the components directly.
            Host.SetField(o.Localised.gameObject.AddComponent<DropDownOptions>(), "localizationKeys", new List<LocalisationKey> { Key("QUALITY_LOW"), Key("QUALITY_HIGH") });
            UISetterLanguage play = Text("PlayLabel", panel.transform);
            Host.SetField(play, "localKey", Key("MENU_PLAY"));
            o.PlayLabel = play.Text;
            // The label starts with English text, so a later change shows it was re-localised.
            o.PlayLabel.text = "Play";
            GameObject broadcaster = new GameObject("RegisterEvents");
            // The broadcaster is created inactive so its rootBroadcaster is already set to the
            // panel when it activates.
            broadcaster.SetActive(false);
            broadcaster.AddComponent<BroadCastRegisterEventManager>().rootBroadcaster = panel.transform;
            broadcaster.SetActive(true);

            panel.SetActive(true);
            // Three frames let the panel's components start and show the loaded settings.
            Host.RunFrames(3);
            return o;
        }

        static float Mixer(string parameter)
        {
            // Reads an exposed parameter of the master mixer, in decibels.
            AudioMixerManager.Instance().masterMixer.GetFloat(parameter, out float value);
            return value;
        }

        [Fact]
        public void PlayerSwitchesLanguageSoundHintsAndShadowsAndTheNextRunKeepsThem()
        {
            string folder = Engine.Fresh();
            Options o = StartOptions();
            Assert.Equal("English", Shown(o.Language));
            // From EN, one step right reaches CZ. The play label, the language name and the
            // dropdown's localised options all change with it.
            o.Language.switchGraphicQualityRight();
            Assert.Equal("Hrát", o.PlayLabel.text);
            Assert.Equal("Čeština", Shown(o.Language));
            Assert.Equal(new[] { "Nízká", "Vysoká" }, o.Localised.options.Select(x => x.text));

            o.Music.value = 0f;
            o.Sfx.value = 0.5f;
            // A music value of 0 maps to -80 dB, the mixer's silent level. The slider text shows
            // it as "0".
            Assert.Equal(-80f, Mixer("musicVol"), 3);
            Assert.Equal(-8f, Mixer("sfxVol"), 1);
            Assert.Equal("0", o.MusicText.text);
            o.Hint.switchGraphicQualityRight();
            Assert.Equal("Vypnuto", Shown(o.Hint));
            // The shadows switcher starts on its default HIGH, the last entry, so a step right
            // wraps to the first entry, OFF.
            o.Shadows.switchGraphicQualityRight();
            Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);

            Host.Reset();
            // The same data folder after a reset makes the restart read what the first run saved.
            Host.PersistentDataPath = folder;
            o = StartOptions();
            Assert.Equal("CZ", LocalisationManager.Instance().LanguageTitle());
            Assert.Equal("Čeština", Shown(o.Language));
            Assert.Equal("Vypnuto", Shown(o.Hint));
            Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
            Assert.Equal("Vypnuto", Shown(o.Shadows));
            Assert.Equal(0.5f, o.Sfx.value);
            Assert.Equal(-80f, Mixer("musicVol"), 3);

            // With no profile loaded the panel still opens and its hint switch turns without an error.
            ProfileManager.Instance().DeactivateCurrentProfile();
            // Error output is captured while the panel is re-enabled and its hint switch is used
            // without a profile. The stream is restored before the assertion so later output goes
            // to the real stream.
            StringWriter errors = new StringWriter();
            TextWriter oldError = System.Console.Error;
            System.Console.SetError(errors);
            o.Handler.gameObject.SetActive(false);
            o.Handler.gameObject.SetActive(true);
            o.Hint.switchGraphicQualityRight();
            System.Console.SetError(oldError);
            Assert.Equal("", errors.ToString());
        }

        [Fact]
        public void MissingPackOrKeyIsReportedInsteadOfText()
        {
            Engine.Fresh();
            StartMenu();
            LocalisationManager localisation = LocalisationManager.Instance();
            // This key, which has a prefix, still resolves to the English play text.
            Assert.Equal("Play", localisation.Item("D_MENU_PLAY"));
            Assert.Equal("Key: NOPE is not in current language pack.", localisation.ItemPlatformSpecific("NOPE"));
            Assert.Equal("Input key is null or empty", localisation.ItemPlatformSpecific(""));

            // Loading the SK pack fails and leaves no pack loaded, so lookups report that instead
            // of text. Resolving by system language then brings back English.
            Assert.False(localisation.LanguagePackLoad("SK"));
            Assert.Equal("Cannot get language item: No language pack loaded.", localisation.ItemPlatformSpecific("MENU_PLAY"));
            localisation.CheckResolveLanguageMarkBySystemLanguage();
            Assert.Equal("English", localisation.LanguageName());
        }

        [Fact]
        public void FirstRunWritesDefaultSettingsAndABrokenFileFallsBackToThem()
        {
            string folder = Engine.Fresh();
            StartMenu();
            // The global settings file is written by the first start, so it exists before anything
            // is saved by hand.
            string file = ProfileManager.Instance().getRootProfilesPath("GlobalSettings");
            var saved = JsonUtility.FromJson<GlobalSettingsManager.SaveGlobalSettings>(PersistenceHelper.loadData(file, out bool found));
            Assert.True(found);
            Assert.Equal("EN", saved.language);
            Assert.Equal(1920, saved.QualitySettings.Resolution.Width);
            Assert.Equal(QualitySettingsManager.ShadowQuality_t.HIGH, saved.QualitySettings.ShadowQuality);
            Assert.Equal("1.0", GlobalSettingsManager.Instance().VersionName);

            GlobalSettingsManager.Instance().CurrentGlobalSettings.language = "CZ";
            GlobalSettingsManager.Instance().SaveCurrentSettings();
            // The file is read and written as UTF-16, so a plain text replace can find "CZ". This
            // saves a language code that has no pack. On the next start the language falls back to
            // EN, and EN is written back to the file.
            File.WriteAllText(file, File.ReadAllText(file, System.Text.Encoding.Unicode).Replace("CZ", "DE"), System.Text.Encoding.Unicode);
            Host.Reset();
            Host.PersistentDataPath = folder;
            StartMenu();
            Assert.Equal("EN", LocalisationManager.Instance().LanguageTitle());
            Assert.Equal("EN", JsonUtility.FromJson<GlobalSettingsManager.SaveGlobalSettings>(PersistenceHelper.loadData(file, out found)).language);

            // A write that was cut off before its first line leaves an empty file.
            File.WriteAllText(file, "");
            Host.Reset();
            Host.PersistentDataPath = folder;
            StartMenu();
            Assert.Equal("EN", LocalisationManager.Instance().LanguageTitle());
            Assert.Equal(1920, GlobalSettingsManager.Instance().CurrentGlobalSettings.QualitySettings.Resolution.Width);
        }

        [Fact]
        public void QualitySwitchesAndTheResolutionListApplyToTheEngineAndAreSaved()
        {
            Engine.Fresh();
            Options o = StartOptions();
            TMP_Dropdown resolutions = o.Handler.dropDown;
            // The list has three resolutions, with the last, 1920x1080, selected by default.
            Assert.Equal(new[] { "1280x720", "1600x900", "1920x1080" }, resolutions.options.Select(x => x.text));
            Assert.Equal(2, resolutions.value);
            Assert.Equal("Fullscreen", Shown(o.Screen));

            // From their HIGH defaults, one step left gives MEDIUM for both. That means a texture
            // limit of 1 and HardOnly shadows.
            o.Textures.switchGraphicQualityLeft();
            o.Shadows.switchGraphicQualityLeft();
            Assert.Equal(1, QualitySettings.masterTextureLimit);
            Assert.Equal(ShadowQuality.HardOnly, QualitySettings.shadows);
            // Screen moves from Fullscreen, the last entry, and wraps to Windowed. Choosing index
            // 0 of the dropdown applies 1280x720.
            o.Screen.switchGraphicQualityRight();
            resolutions.value = 0;
            Assert.Equal(720, UnityEngine.Screen.height);
            o.Antialiasing.switchGraphicQualityLeft();
            Assert.False(QualitySettingsManager.Instance().Antialiasing);

            // Each change is saved at once, so the file already holds all four choices without an
            // explicit save.
            var saved = JsonUtility.FromJson<GlobalSettingsManager.SaveGlobalSettings>(
                PersistenceHelper.loadData(ProfileManager.Instance().getRootProfilesPath("GlobalSettings"), out bool found)).QualitySettings;
            Assert.Equal(QualitySettingsManager.ScreenMode_t.WINDOWED, saved.ScreenMode);
            Assert.Equal(QualitySettingsManager.TextureQuality_t.MEDIUM, saved.TextureQuality);
            Assert.Equal(1280, saved.Resolution.Width);
            Assert.False(saved.Antialiasing);

            // setQuality(2) on the test canvas sets the texture limit directly to 2.
            new GameObject("QualityTest").AddComponent<QualityTestCanvas>().setQuality(2);
            Assert.Equal(2, QualitySettings.masterTextureLimit);
        }

        [Fact]
        public void VolumesAreSavedOnlyOutsideLoadingAndTheSliderTextTruncates()
        {
            string folder = Engine.Fresh();
            Options o = StartOptions();
            AudioMixerManager audio = AudioMixerManager.Instance();
            string file = ProfileManager.Instance().getRootProfilesPath("Audio");
            // While LoadingAudio is true, the change reaches the mixer and the text but is not
            // saved, so the file keeps the default music volume of 1.
            audio.LoadingAudio = true;
            o.Music.value = 0.999f;
            audio.LoadingAudio = false;
            // 0.999 is shown as "99": the percentage 99.9 is truncated, not rounded.
            Assert.Equal("99", o.MusicText.text);
            Assert.Equal(1f, JsonUtility.FromJson<AudioMixerManager.SaveSoundSettings>(PersistenceHelper.loadData(file, out bool found)).currentMusicVol);

            audio.SetMasterVol(AudioMixerManager.MasterSoundEnabled.OFF);
            Assert.Equal(-80f, Mixer("masterVol"));
            o.Music.value = 0.5f;
            // With direction 1, a value of 0.5 turns the left wheel to 180 degrees about Z. This
            // change is made outside loading, so 0.5 is saved.
            Assert.Equal(180f, o.MusicText.transform.Find("WheelLeft").eulerAngles.z, 3);

            Host.Reset();
            Host.PersistentDataPath = folder;
            StartMenu();
            // Here the scene starts without the options panel, so the restored values come from
            // the audio manager's own loading of the saved file.
            Host.RunFrames(3);
            Assert.Equal(0.5f, AudioMixerManager.Instance().GetMusicVol());
            Assert.False(AudioMixerManager.Instance().GetMasterVol());
            Assert.Equal(-80f, Mixer("masterVol"));
        }

        [Fact]
        public void FontSpacingAndLocalisedTexturesFollowTheLanguage()
        {
            Engine.Fresh();
            StartMenu();
            LocalisationManager localisation = LocalisationManager.Instance();
            // Maps EN to font group 0 and CZ to group 1. The label's settings below are chosen by
            // these groups.
            Host.SetField(localisation, "fontAssets", new List<LocalisationManager.SeriallizableWrapperTMProFontAsset>
            {
                new LocalisationManager.SeriallizableWrapperTMProFontAsset { languageTitle = "EN", groupIndex = 0 },
                new LocalisationManager.SeriallizableWrapperTMProFontAsset { languageTitle = "CZ", groupIndex = 1 }
            });
            GameObject label = new GameObject("Label", typeof(RectTransform));
            // The label and each sign stay inactive until they are configured, so their activation
            // applies settings to complete components.
            label.SetActive(false);
            AdjustFontSettingsByLangGroup adjust = label.AddComponent<AdjustFontSettingsByLangGroup>();
            adjust.settingsForGroups.Add(new AdjustFontSettingsByLangGroup.FontSettins { LanguageGroup = 0, SpacingChar = 1f, AutoSizeMax = 40f });
            adjust.settingsForGroups.Add(new AdjustFontSettingsByLangGroup.FontSettins { LanguageGroup = 1, SpacingChar = 3f, AutoSizeMax = 30f });
            label.SetActive(true);
            Assert.Equal(1f, adjust.Text.characterSpacing);

            Renderer[] signs = new Renderer[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject sign = new GameObject("Sign" + i);
                sign.SetActive(false);
                signs[i] = sign.AddComponent<MeshRenderer>();
                Material material = new Material(Shader.Find("Standard"));
                // The material starts with no texture, so any texture found later was set by the
                // updater.
                material.SetTexture("_MainTex", null);
                signs[i].sharedMaterial = material;
                LocalisedTexture texture = ScriptableObject.CreateInstance<LocalisedTexture>();
                texture.InternalLocalisedTexureName = "Sign";
                // Only the second sign uses AlwaysTheSame.
                texture.AlwaysTheSame = i == 1;
                LocalisationTextureMaterialUpdater updater = sign.AddComponent<LocalisationTextureMaterialUpdater>();
                Host.SetField(updater, "localisedTexture", texture);
                Host.SetField(updater, "updateOnAwake", true);
                sign.SetActive(true);
            }
            // With EN loaded, the first sign's texture is named after the language.
            Assert.Equal("EN", signs[0].material.GetTexture("_MainTex").name);

            localisation.LanguagePackLoad("CZ");
            // Loading CZ reapplies group 1's spacing and maximum size. The first sign switches to
            // the CZ texture, while the AlwaysTheSame sign shows a texture that is not named after
            // either language.
            Assert.Equal(3f, adjust.Text.characterSpacing);
            Assert.Equal(30f, adjust.Text.fontSizeMax);
            Assert.Equal("CZ", signs[0].material.GetTexture("_MainTex").name);
            Assert.Equal("XX", signs[1].material.GetTexture("_MainTex").name);
        }
    }
}
