/*
 * Plays a chain of narrated scenes, each pairing a video, a music track, localized text and a
 * voice clip loaded per audio group. startKronika runs kronikaAction for currentSceneIndex, which
 * fades, sets up the UI and video, starts voice and music, and scrolls the text over the voice
 * clip's length. When the scroll ends, moveText advances the index and calls startKronika again. A
 * click after setup shows arrows for a few seconds, during which LeftClick or RightClick signals
 * jump back or forward one scene. Pausing saves voice progress in elapsedPhase, which unpausing
 * and language changes use to resume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using FENTATRA.General.Helpers;
using FENTATRA.General.Language;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using FENTATRA.House.Helpers;
using FENTATRA.House.Tools;
using FENTATRA.House.Core.InputControl;

namespace FENTATRA.House.Core.CustomBehaviour
{
    public class Kronika : MonoBehaviour, IReceiveSignalHandler
    {
        /// <summary>
        /// currentKronDescriptor is filled only by UpdateKronikaDescriptors, from the asset named
        /// by descriptoLocalisaAudio. Playback, pausing and scrolling all read its audio clip and
        /// its length, so it must be loaded before the scene plays.
        /// </summary>
        [Serializable]
        public class KronikaDescriptorPart
        {
            [HideInInspector]
            public KronikaDescriptorWithAudio currentKronDescriptor;
            public DialogueLocalisedName descriptoLocalisaAudio;
        }

        [Serializable]
        public class KronikaDescriptor
        {
            public KronikaDescriptorPart kronikDescriptorAudi;
            public string mainMusic;
            public VideoClip videoClip;
            public LocalisationKey sceneText;

        }

        [Header("KronikaMainDescriptors")]
        [SerializeField]
        private List<KronikaDescriptor> kronikaScenes = new List<KronikaDescriptor>();

        /// <summary>
        /// Index of the playing scene; moveText increments it, arrow signals move it in either
        /// direction, and startKronika treats 9 as the end of the sequence.
        /// </summary>
        private int currentSceneIndex;
        private HouseVideoPlayer houseVideoPlayer;
        private UISetterLanguage mainKronSetter;
        private RectTransform mainTextRect;
        private RectTransform layouText;

        [SerializeField]
        private AudioSource dabbingScene;

        [Header("FadeOptions")]
        [SerializeField]
        private float fadeOutDuration = 1f;
        [SerializeField]
        private Color fadeOutFinalColor = Color.clear;
        [SerializeField]
        private AnimationCurve fadeOutCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        [SerializeField]
        private float fadeInDuration = 1f;
        [SerializeField]
        private Color fadeInFinalColor = Color.black;
        [SerializeField]
        private AnimationCurve fadeInCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        [Header("ShowingText")]

        [SerializeField]
        private AnimationCurve curveMovingText = AnimationCurve.Linear(0f, 0f, 1f, 1f);


        [SerializeField]
        private float waitForDissappearArrows = 3f;

        [Header("UIDescription Kronika")]
        [SerializeField]
        private GameObject mainKronikaUI;
        [SerializeField]
        private Transform leftArrowRayCast;
        [SerializeField]
        private Transform rightArrowRayCast;
        [SerializeField]
        private float neccesaryOffset = 40;

        [SerializeField]
        private ControlAnimator leftArrowCA;
        [SerializeField]
        private ControlAnimator rightArrowCA;

        [Header("UIDescription<=4/3"),SerializeField]
        private GameObject prefab43;

        [Header("UIDescription>=16/9"),SerializeField]
        private GameObject prefab169;

        /// <summary>
        /// True while the arrows are shown; only then are LeftClick and RightClick signals
        /// honoured, and further clicks do not reopen the arrows.
        /// </summary>
        private bool waitingForSkip;
        /// <summary>
        /// Set only once a scene's fade-out has finished, so clicks during the fade-in and setup do
        /// not bring up the arrows.
        /// </summary>
        private bool enableSkipping;

        /// <summary>
        /// Fraction of the voice clip played when the game last paused, 0 before any pause; it is
        /// turned back into seconds on unpause and on re-layout.
        /// </summary>
        private float elapsedPhase;
        private bool kronikaStart;

        private Coroutine moveTextC;
        private Coroutine moveObjectC;

        private Image leftArrowZoneImage;
        private Image rightArrowZoneImage;


        /// <summary>
        /// The arrow Image lookups must come before deactivateArrows, which writes their
        /// raycastTarget; CalcAspectGUI must run first because it fills the references the other
        /// methods use.
        /// </summary>
        private void Awake()
        {
            PauseManager.Instance().PauseStateChengedEvent += DialogueManager_PauseStateChengedEvent;
            GlobalInputManager.Instance().ClickedDown += DialogueManager_ClickedDown;
            LocalisationManager.Instance().changeAudioGroup += UpdateKronikaDescriptors;
            LocalisationManager.Instance().languagePackChanged += Kronika_languagePackChanged;
            CalcAspectGUI();
            leftArrowZoneImage = leftArrowRayCast.GetComponent<Image>();
            rightArrowZoneImage = rightArrowRayCast.GetComponent<Image>();
            deactivateArrows();
        }

        private void Kronika_languagePackChanged()
        {
            if (kronikaStart)
            {
                StartCoroutine(reAsignMovingText(mainTextRect.sizeDelta.y));
            }

        }

        private IEnumerator reAsignMovingText( float oldMaxValue)
        {
            // Waits one frame so the changed language text can be laid out before its height is
            // measured.
            yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
            if (moveTextC != null)
            {
                StopCoroutine(moveTextC);
            }
            if (moveObjectC != null)
            {
                StopCoroutine(moveObjectC);
            }

            layouText.anchoredPosition = new Vector2(0, neccesaryOffset);
            // Converts the saved fraction into seconds, clamped to the clip length; for example,
            // 0.25 of a 40 s clip resumes the scroll at 10 s while the text restarts from the top
            // offset.
            float elapsedPhase = Mathf.Clamp(this.elapsedPhase * kronikaScenes[currentSceneIndex].kronikDescriptorAudi.currentKronDescriptor.audio.length , 0, kronikaScenes[currentSceneIndex].kronikDescriptorAudi.currentKronDescriptor.audio.length);

            // Rebuilds the layout now, so the height read on the next line reflects the new text
            // rather than the previous frame's.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)layouText.transform);
            moveTextC = StartCoroutine(moveText(mainTextRect.sizeDelta.y, elapsedPhase));
        }

        /// <summary>
        /// Hides both arrows and their click zones and stops the zone images from catching
        /// raycasts; this runs at setup, at the arrow timeout, on stop and before each scene.
        /// </summary>
        private void deactivateArrows()
        {
            leftArrowCA.CloseAnimationPanel(false);
            rightArrowCA.CloseAnimationPanel(false);
            leftArrowRayCast.gameObject.SetActive(false);
            rightArrowRayCast.gameObject.SetActive(false);
            leftArrowZoneImage.raycastTarget = false;
            rightArrowZoneImage.raycastTarget = false;
        }

        private void DialogueManager_PauseStateChengedEvent(PauseManager.GameState gameState)
        {
            if (kronikaStart)
            {
                if (gameState == PauseManager.GameState.UnPaused)
                {

                    leftArrowZoneImage.raycastTarget = true;
                    rightArrowZoneImage.raycastTarget = true;

                    // Resume the voice from the saved fraction, clamped to the clip length; time
                    // is set after the clip is assigned, as a new clip starts from its beginning.
                    float elapsedPhase = Mathf.Clamp(this.elapsedPhase * kronikaScenes[currentSceneIndex].kronikDescriptorAudi.currentKronDescriptor.audio.length, 0, kronikaScenes[currentSceneIndex].kronikDescriptorAudi.currentKronDescriptor.audio.length);

                    dabbingScene.clip = kronikaScenes[currentSceneIndex].kronikDescriptorAudi.currentKronDescriptor.audio;
                    dabbingScene.time = elapsedPhase;
                    dabbingScene.Play();
                }
                else if (gameState == PauseManager.GameState.Paused)
                {
                    leftArrowZoneImage.raycastTarget = false;
                    rightArrowZoneImage.raycastTarget = false;
                    // Stores progress as a fraction so the resume point can be recomputed from the
                    // clip length; for example, 10 s into a 40 s clip stores 0.25.
                    elapsedPhase = dabbingScene.time / kronikaScenes[currentSceneIndex].kronikDescriptorAudi.currentKronDescriptor.audio.length;
                    dabbingScene.Pause();
                }
            }
        }

        private void CalcAspectGUI()
        {
            GameObject mainPref = null;
            float currentAspect = (float)Screen.width / (float)Screen.height;
            // A width/height ratio at or above 1.7 picks the widescreen prefab (16:9 is about
            // 1.78); narrower screens such as 4:3 (about 1.33) get the other one.
            if (currentAspect >= 1.7)
            {
                mainPref = prefab169;
            }
            else
            {
                mainPref = prefab43;
            }
            // The spawned prefab must contain the HouseVideoPlayer, UISetterLanguage and
            // VerticalLayoutGroup looked up next; GetComponentInChildren takes the first match
            // under mainKronikaUI.
            Instantiate(mainPref, mainKronikaUI.transform.GetChild(0).transform);

            houseVideoPlayer = mainKronikaUI.GetComponentInChildren<HouseVideoPlayer>();
            mainKronSetter = mainKronikaUI.GetComponentInChildren<UISetterLanguage>();
            mainTextRect = mainKronSetter.GetComponent<RectTransform>();
            layouText = mainKronikaUI.GetComponentInChildren<VerticalLayoutGroup>().GetComponent<RectTransform>();
        }

        private void DialogueManager_ClickedDown()
        {
            if (kronikaStart)
            {
                if (!waitingForSkip)
                {
                    if (enableSkipping)
                    {
                        // The first scene has no earlier scene to go back to, so only the right
                        // arrow is shown.
                        if (currentSceneIndex == 0)
                        {
                            rightArrowCA.OpenAnimationPanel(false);
                            rightArrowRayCast.gameObject.SetActive(true);
                        }
                        else
                        {
                            leftArrowCA.OpenAnimationPanel(false);
                            rightArrowCA.OpenAnimationPanel(false);
                            leftArrowRayCast.gameObject.SetActive(true);
                            rightArrowRayCast.gameObject.SetActive(true);
                        }
                        // StartCoroutine runs arrowsTimerClose up to its first yield at once, so
                        // waitingForSkip is already true when this returns and blocks further
                        // clicks until the timer ends.
                        StartCoroutine(arrowsTimerClose());
                        leftArrowZoneImage.raycastTarget = true;
                        rightArrowZoneImage.raycastTarget = true;
                    }
                }
            }


        }
        private IEnumerator arrowsTimerClose()
        {
            waitingForSkip = true;
            yield return new WaitForSeconds(waitForDissappearArrows);
            waitingForSkip = false;
            deactivateArrows();
        }
        public void OnDestroy()
        {
            if (GlobalInputManager.Instance(true)!=null)
            {
                GlobalInputManager.Instance().ClickedDown -= DialogueManager_ClickedDown;
            }
            if (PauseManager.Instance(true) != null)
            {
                PauseManager.Instance().PauseStateChengedEvent -= DialogueManager_PauseStateChengedEvent;
            }
            if (LocalisationManager.Instance(true) != null)
            {
                LocalisationManager.Instance().changeAudioGroup -= UpdateKronikaDescriptors;
                LocalisationManager.Instance().languagePackChanged -= Kronika_languagePackChanged;
            }
        }

        private KronikaDescriptorWithAudio LoadLipSyncFromResources(string assetName, string currentGroup)
        {
            // The path is ResourcesKronikaPath/group/assetName; for example, group 2 with asset
            // "Scene1" loads ResourcesKronikaPath/2/Scene1, and Resources.Load returns null when
            // nothing is found there.
            return Resources.Load<KronikaDescriptorWithAudio>(GeneralPaths.ResourcesKronikaPath+"/"+currentGroup +"/"+ assetName);
        }

        public void UpdateKronikaDescriptors(int currentGroupDialogue)
        {
            foreach (KronikaDescriptor KD in kronikaScenes)
            {
                // Scenes without a localized audio name keep their current descriptor unchanged.
                if (KD.kronikDescriptorAudi.descriptoLocalisaAudio != null)
                {
                    KronikaDescriptorWithAudio actualDescriptor = LoadLipSyncFromResources(KD.kronikDescriptorAudi.descriptoLocalisaAudio.name
                                                         , currentGroupDialogue.ToString());
                    KronikaDescriptorWithAudio toUnload = null;
                    if (KD.kronikDescriptorAudi.currentKronDescriptor!=null)
                    {
                        toUnload = KD.kronikDescriptorAudi.currentKronDescriptor;
                    }

                    KD.kronikDescriptorAudi.currentKronDescriptor = actualDescriptor;
                    // The old descriptor is unloaded only after the new one is assigned. Its audio
                    // clip is unloaded separately, because Resources.UnloadAsset frees only the
                    // asset passed to it.
                    if (toUnload!=null)
                    {
                        Resources.UnloadAsset(toUnload);
                        Resources.UnloadAsset(toUnload.audio);
                    }
                }

            }
        }

        [Reflection]
        public void startKronika()
        {
            kronikaStart = true;
            // Index 9 ends the sequence: coroutines stop and the current stage gets "SkipKronika"
            // instead of another scene playing.
            if (currentSceneIndex == 9)
            {
                StopAllCoroutines();
                StageManager.Instance().SendSignalToCurrentStage("SkipKronika");
            }
            else
            {
                StartCoroutine(kronikaAction());
            }
        }

        [Reflection]
        public void stopKronika()
        {
            // Stops playback without changing currentSceneIndex, so a later startKronika plays the
            // same scene again from its beginning.
            StopAllCoroutines();
            AudioManager.Instance().StopAudioMusic();
            dabbingScene.Stop();
            deactivateArrows();
            kronikaStart = false;

        }
        [Reflection]
        public void turnOffKronikaUI()
        {
            mainKronikaUI.SetActive(false);
            houseVideoPlayer.Stop();
        }
        private IEnumerator kronikaAction()
        {

            dabbingScene.Stop();
            dabbingScene.time = 0;
            enableSkipping = false;
            // The following UI and video swaps happen only after the fade-in duration has passed,
            // while the screen shows the fade colour.
            CameraManager.Instance().StartCameraFading(fadeInFinalColor, fadeInDuration, fadeInCurve, 10, false);
            yield return new WaitForSeconds(fadeInDuration);
            mainKronikaUI.SetActive(true);
            // Puts the text back at its top offset before the new scene's text is assigned.
            layouText.anchoredPosition = new Vector2(0, neccesaryOffset);

            mainKronSetter.changeDynamicKey(kronikaScenes[currentSceneIndex].sceneText);
            AudioManager.Instance().StopAudioMusic();

            houseVideoPlayer.Stop();
            deactivateArrows();

            // Two frames let the new localized text and layout settle; toggling the setter object
            // off and on then triggers its OnDisable and OnEnable, so the height read later
            // matches the new text.
            yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
            yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
            mainKronSetter.gameObject.SetActive(false);
            mainKronSetter.gameObject.SetActive(true);

            houseVideoPlayer.VideoClip = kronikaScenes[currentSceneIndex].videoClip;
            houseVideoPlayer.Play();
            // The video gets half a second's head start before voice and music begin.
            yield return new WaitForSeconds(.5f);
            dabbingScene.clip = kronikaScenes[currentSceneIndex].kronikDescriptorAudi.currentKronDescriptor.audio;
            AudioManager.Instance().PlayAudioMusic(kronikaScenes[currentSceneIndex].mainMusic);
            dabbingScene.Play();
            // The scroll distance equals the text height and its duration equals the voice clip
            // length, so the text finishes scrolling as the voice ends; the fade-out below runs
            // while it scrolls.
            moveTextC = StartCoroutine(moveText(mainTextRect.sizeDelta.y));



            CameraManager.Instance().StartCameraFading(fadeOutFinalColor, fadeOutDuration, fadeOutCurve, 10, false);
            yield return new WaitForSeconds(fadeOutDuration);
            enableSkipping = true;

        }

        private IEnumerator moveText(float offsetMove, float elapsedTime = 0)
        {
            // The target is the current position moved up by offsetMove in anchored units.
            Vector2 endOffset = new Vector2(layouText.anchoredPosition.x, layouText.anchoredPosition.y + offsetMove);
            moveObjectC = StartCoroutine(moveObject(layouText, endOffset, kronikaScenes[currentSceneIndex].kronikDescriptorAudi.currentKronDescriptor.audio.length, curveMovingText, elapsedTime));
            yield return moveObjectC;

            // Advancing happens only after the scroll completes; startKronika then either plays
            // the next scene or ends the sequence at index 9.
            currentSceneIndex++;
            startKronika();

        }

        private IEnumerator moveObject(RectTransform movingObject, Vector2 endPosition, float duration, AnimationCurve phaseCurve, float elapsedTime)
        {
            Vector2 endPoint = endPosition;
            Vector2 startPosition = movingObject.anchoredPosition;
            // A nonzero elapsedTime starts the scroll partway; with duration 40 and elapsedTime 10
            // the first frame evaluates a phase just above 0.25. If elapsedTime already exceeds
            // duration, the loop is skipped and the final line snaps straight to endPoint.
            while (duration >= elapsedTime)
            {
                elapsedTime += Time.deltaTime;
                float totalPhase = Mathf.Clamp01(elapsedTime / duration);
                movingObject.anchoredPosition = Vector2.Lerp(startPosition, endPoint, phaseCurve.Evaluate(totalPhase));
                yield return GeneralMath.WAIT_FOR_END_OF_FRAME;
            }
            movingObject.anchoredPosition = endPoint;
        }

        /// <summary>
        /// LeftClick steps one scene back and RightClick one forward, each playing its arrow's
        /// Click state. Any signal received while the arrows are up stops all coroutines and
        /// restarts at the resulting index, so any other signal replays the current scene.
        /// </summary>
        public void OnReceiveSignal(MonoBehaviour from, string signal, bool sendOutOfCurrentStage = false)
        {
            if (waitingForSkip)
            {
                if (signal == "LeftClick")
                {
                    currentSceneIndex--;
                    leftArrowCA.panelAnimator.Play("Click", 0, 0);
                }
                else if (signal == "RightClick")
                {
                    currentSceneIndex++;
                    rightArrowCA.panelAnimator.Play("Click", 0, 0);
                }
                waitingForSkip = false;
                enableSkipping = false;
                StopAllCoroutines();
                startKronika();
            }
        }
    }
}
