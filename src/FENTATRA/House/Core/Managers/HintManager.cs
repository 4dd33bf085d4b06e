/*
 * Runs a timed, tiered hint system for the current game progress. The active hint is the first
 * entry with an unfinished progress node in the override ProgressHints, or in the default list
 * when no override is set. Each of its localisation keys is one level, shown on a pooled row of
 * buttons built in Init. After loading ends, value graph changes and stage entries re-resolve the
 * hint, and a new hint opens the hint button after HintTimeForNextHint seconds. Each press shows
 * the current level's text and starts an hourglass timer that unlocks the next button.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.General.Helpers;
using FENTATRA.General.Language;
using FENTATRA.House.Core.Graphs.Hint;
using FENTATRA.House.Core.Graphs.Stage;
using FENTATRA.House.Core.Graphs.Value;
using FENTATRA.House.Core.Profile;
using FENTATRA.House.Core.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FENTATRA.General.UI;

namespace FENTATRA.House.Core.Managers
{
    public class HintManager : BaseUIManager<HintManager>
    {
        /// <summary>
        /// Seconds of display per character of hint text. showHintPanel multiplies it by the text
        /// length and the language group multiplier, so 40 characters at multiplier 1 stay open 40
        /// × 0.085 = 3.4 s before DelayedClose runs.
        /// </summary>
        public const float TimePerChar = 0.085f;

        /// <summary>
        /// Wait after pressing at level 1 before level 2 unlocks; GetTimeByLevel maps level 1 to
        /// this value.
        /// </summary>
        [SerializeField] private float _hintSecondLevelTime = 60.0f;        
        /// <summary>
        /// Wait after pressing at level 2 before level 3 unlocks.
        /// </summary>
        [SerializeField] private float _hintThirdLevelTime = 60.0f;
        /// <summary>
        /// Wait used for every other level, so for level 3 and above.
        /// </summary>
        [SerializeField] private float _hintMoreThanThirdLevelTime = 30.0f;
        /// <summary>
        /// Delay that NewHintTimer waits after a new hint is resolved, before it opens the hint
        /// button panel and plays NewHintAudioItem.
        /// </summary>
        [SerializeField] private float _hintTimeForNextHint = 30.0f;
        [SerializeField] private ProgressHints _progressHint;
        /// <summary>
        /// When assigned, this list replaces _progressHint in both getCurrentHint and prepareGUI.
        /// Both read the same list, so the hint found by one is found again by the other.
        /// </summary>
        [SerializeField] private ProgressHints _progressHintOverride;
        [SerializeField] private GameObject _panelButton;
        /// <summary>
        /// Prefab instantiated maxHints times by createButtonInstances. It must have an Animator, a
        /// RotatingHourGlass, a child Button and a HintButtonHolder, plus children named
        /// TopMediumWheel, BottomMediumWheel and HelpArrow.
        /// </summary>
        [SerializeField] private GameObject _button;
        [SerializeField] private ValueGraph _valueProgressGraph;
        [SerializeField] private ControlAnimator _panelHintButton;
        [SerializeField] private ControlAnimator _panelMagicColor;

        public string NewHintAudioItem = "ui_new_hint_S";
        public string HintPressedAudioItem = "ui_text_hint_S";
        /// <summary>
        /// Set while a level timer runs; Update advances hourGlassElapsedTime only while it is
        /// true.
        /// </summary>
        [HideInInspector] public bool hourGlassIsOpened = false;
        [HideInInspector] public float hourGlassElapsedTime = 0.0f;
        [HideInInspector] public float hourGlassDurationTime = 0.0f;
        /// <summary>
        /// Set once the player has pressed through to the last level of the current hint, so
        /// HintPressed treats a press while the text is open as a close. resolveHint clears it for
        /// a new hint.
        /// </summary>
        private bool AllSubHintsAvailable = false;
        /// <summary>
        /// Guards NewHintLevelTimer so only one level timer runs. It is reset wherever coroutines
        /// are stopped, since a stopped coroutine never reaches its own reset.
        /// </summary>
        private bool NewHintLevelTimerInProgress = false;
        /// <summary>
        /// Pool of button instances, with index 0 for level 1. Indices past the current hint's key
        /// count are parked outside the render panel.
        /// </summary>
        private List<GameObject> _panelButtons = new List<GameObject>();
        private Hint _currentHint;
        /// <summary>
        /// One-based level of the current hint; the matching button and key index is this value
        /// minus one.
        /// </summary>
        private int _currentHintLevel = 1;
        [SerializeField]
        private int maxHints = 4;
        private static readonly string StringSwitchParamClTrans = "ClosedTransparency";
        private static readonly string OpenenedParamTrans = "Opened";
        private static readonly string OpenParamTrans = "Open";
        /// <summary>
        /// Animator parameter hashes, computed in Init from the strings above.
        /// </summary>
        private int SwitchParamClTrans;
        private int OpenenedParam;
        private int OpenParam;

    #region Properties
        GameObject Button
        {
            get { return _button; }
            set { _button = value; }
        }
        ControlAnimator PanelHintButton
        {
            get { return _panelHintButton; }
            set { _panelHintButton = value; }
        }
        ControlAnimator PanelMagicColor
        {
            get { return _panelMagicColor; }
            set { _panelMagicColor = value; }
        }
        GameObject PanelButton
        {
            get { return _panelButton; }
            set { _panelButton = value; }
        }
        List<GameObject> PanelButtons
        {
            get { return _panelButtons; }
            set { _panelButtons = value; }
        }

        public ProgressHints ProgressHints
        {
            get { return _progressHint; }
            set { _progressHint = value; }
        }
        public ProgressHints ProgressHintOverrride
        {
            get { return _progressHintOverride; }
            set { _progressHintOverride = value; }
        }
        public ValueGraph ValueProgressGraph
        {
            get { return _valueProgressGraph; }
            set { _valueProgressGraph = value; }
        }

        public float HintMoreThanThirdLevelTime
        {
            get { return _hintMoreThanThirdLevelTime; }
            // Negative times are clamped to zero here and in the three setters below. Values set
            // in the inspector bypass this clamp.
            set { _hintMoreThanThirdLevelTime = Mathf.Max(0, value); }
        }
        public float HintTimeForNextHint
        {
            get { return _hintTimeForNextHint; }
            set { _hintTimeForNextHint = Mathf.Max(0, value); }
        }
        public float HintSecondLevelTime
        {
            get { return _hintSecondLevelTime; }
            set { _hintSecondLevelTime = Mathf.Max(0, value); }
        }
        public float HintThirdLevelTime
        {
            get { return _hintThirdLevelTime; }
            set { _hintThirdLevelTime = Mathf.Max(0, value); }
        }

        public int CurrentHintLevel
        {
            get { return _currentHintLevel; }
            private set { _currentHintLevel = value; }
        }
        public Hint CurrentHint
        {
            get { return _currentHint; }
            private set { _currentHint = value; } 
        }

    #endregion

        /// <summary>
        /// Subscriptions to the value graph and stage events wait for the end-of-loading callback.
        /// The hashes are computed before createButtonInstances because it uses SwitchParamClTrans.
        /// </summary>
        public override void Init()
        {
            base.Init();
            LoadingGameManager.Instance().endLoad.endLoad += Instance_LoadingFinishedEvent;
            SwitchParamClTrans = Animator.StringToHash(StringSwitchParamClTrans);
            OpenenedParam = Animator.StringToHash(OpenenedParamTrans);
            OpenParam = Animator.StringToHash(OpenParamTrans);
            createButtonInstances();
        }

        public override void Start()
        {
            base.Start();
            // The hint panel button and the GUI are shown only when the profile's HINT flag is
            // set.
            _panelHintButton.gameObject.SetActive((ProfileManager.Instance().CurrentProfile).IsSetProfileDataFlagNonSynchronize(ProfileContainer.ProfileDataNonSynchronize.HINT));
            if ((ProfileManager.Instance().CurrentProfile).IsSetProfileDataFlagNonSynchronize(ProfileContainer.ProfileDataNonSynchronize.HINT))
            {
                ControlAnimator.activateGUI();
            }
            else
            {
                ControlAnimator.deactivateGUI();
            }
        }

        /// <summary>
        /// Enabling restarts the hint flow from scratch. Clearing CurrentHint makes prepareGUI
        /// treat the current hint as new and rebuild the buttons, and the next-hint timer starts
        /// again only if that hint has text.
        /// </summary>
        public void panelHintButtonEnabled(bool enabled)
        {
            _panelHintButton.gameObject.SetActive(enabled);
            if (!enabled)
            {
                ControlAnimator.deactivateGUI();
            }
            else
            {
                StopAllCoroutines();
                NewHintLevelTimerInProgress = false;
                CurrentHint = null;
                ControlAnimator.activateGUI();
                prepareGUI();
                if ((CurrentHint != null) && (CurrentHint.LocalisationKeys.Count > 0))
                {
                    StartCoroutine(NewHintTimer());
                }
            }
        }

        /// <summary>
        /// Builds the button pool once. Button 0 stays interactable; the rest start closed,
        /// non-interactable and at half alpha. Passing i+1 multiplies the wheel speeds, so the
        /// button at i = 1 spins twice as fast and gets wheel indices 5 and 6.
        /// </summary>
        private void createButtonInstances()
        {
            for (int i = 0; i < maxHints; i++)
            {
                var item = Instantiate(Button);
                item.transform.SetParent(_panelButton.transform);
                item.transform.localScale = GeneralMath.VECTOR3_ONE;
                if (i > 0)
                {
                    item.GetComponentInChildren<Button>().interactable = false;
                    item.GetComponent<Animator>().SetBool(SwitchParamClTrans, true);
                    transparencyAndRotating(item, 0.5f, false, i+1);
                }
                var holder = item.GetComponentInChildren<HintButtonHolder>();
                item.GetComponent<RotatingHourGlass>().enabled = false;

                // Zero-based level number used for the holder's label.
                holder.LevelHint = i;
                holder.setTextOnButton();
                PanelButtons.Add(item);
            }
        }

        /// <summary>
        /// Runs when loading ends; from here on, value changes and stage entries re-resolve the
        /// hint.
        /// </summary>
        private void Instance_LoadingFinishedEvent()
        {
            _valueProgressGraph.ValueNodeChanged += _checkNewHintAvaible;
            StageManager.Instance().EnteredStage += HintManager_EnteredStage;
            prepareGUI();
            if ((CurrentHint != null) && (CurrentHint.LocalisationKeys.Count > 0))
            {
                StartCoroutine(NewHintTimer());
            }
        }

        private void HintManager_EnteredStage(StageControl newStageControl, float tranDur)
        {
            checkResolveHint();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            _valueProgressGraph.ValueNodeChanged -= _checkNewHintAvaible;
            // Only the stage unsubscribe is guarded, by Instance(true). The value graph handler
            // needs no guard, because removing a handler that was never added does nothing.
            if (StageManager.Instance(true) != null)
            {
                StageManager.Instance().EnteredStage -= HintManager_EnteredStage;
            }
        }

        /// <summary>
        /// Acts only on change. A different hint with text resets the sub-hint state and restarts
        /// the flow. No hint, or a hint without text, just closes the panels. The same hint leaves
        /// everything running. NewHintTimer starts after clearGuiForNextHint because that call
        /// stops all coroutines.
        /// </summary>
        private void resolveHint()
        {
            Hint hint = getCurrentHint();
            if ((CurrentHint != hint) && (hint != null) && (hint.LocalisationKeys.Count > 0))
            {
                AllSubHintsAvailable = false;
                clearGuiForNextHint();
                StartCoroutine(NewHintTimer());
                // prepareGUI sets CurrentHint, so it must run after the comparison above.
                prepareGUI();
            }
            else if ((hint == null) || (hint.LocalisationKeys.Count == 0))
            {
                clearGuiForNextHint();
            }
        }

        private void checkResolveHint()
        {
            // Skipped outside play mode and when hints are disabled in the profile.
            if (Application.isPlaying && (ProfileManager.Instance().CurrentProfile).IsSetProfileDataFlagNonSynchronize(ProfileContainer.ProfileDataNonSynchronize.HINT))
            {
                resolveHint();
            }
        }

        private void _checkNewHintAvaible(ValueNode valNode)
        {
            checkResolveHint();
        }

        /// <summary>
        /// Stops every coroutine, including a running level timer and DelayedClose, then closes
        /// both panels. The in-progress flag is reset here because the stopped timer cannot reset
        /// it.
        /// </summary>
        private void clearGuiForNextHint(bool deactivateGUI = false)
        {
            StopAllCoroutines();
            if (PanelHintButton.panelInOpenedState())
            {
                PanelHintButton.SetPanelToClosedState(deactivateGUI, true);
            }
            ControlAnimator.SetPanelToClosedState(deactivateGUI, true);
            NewHintLevelTimerInProgress = false;
        }

        public void showHintPanel(LocalisationKey item)
        {
            if(string.IsNullOrEmpty(item.LocalKey))
            {
                return;
            }
            // Restarts the close timer so a new text gets its full time. DelayedClose is started
            // by name because StopCoroutine with a string only stops coroutines started with that
            // string.
            StopCoroutine("DelayedClose");
            ControlAnimator.changeTextKey(ControlAnimator.UITexts[0], item);
            ControlAnimator.OpenAnimationPanel();            
            StartCoroutine("DelayedClose", ControlAnimator.GetCurrentLengthOfText(ControlAnimator.UITexts[0]) * TimePerChar * LocalisationManager.Instance().getMultiplicatorTextByCurrentGroup());
            // Sound plays only if the panel does not already report the opened state after the
            // open call.
            if (!ControlAnimator.panelInOpenedState())
            {
                AudioManager.Instance().PlayAudioSound(HintPressedAudioItem);
            }
        }

        /// <summary>
        /// Rebuilds the buttons only when the resolved hint differs from CurrentHint and has text,
        /// so repeated calls for the same hint keep level progress. For a hint with 2 keys, buttons
        /// 0 and 1 are reset under the panel and buttons 2 and 3 are parked.
        /// </summary>
        public void prepareGUI()
        {
            Hint hint = getCurrentHint();
            
            if ((hint != null) && (CurrentHint != hint) && (hint.LocalisationKeys.Count > 0))
            {
                ProgressHints progressHints = (_progressHintOverride == null) ? _progressHint : _progressHintOverride;
                
                for (int i = 0; i < progressHints.Hints.Count; i++)
                {
                    if (progressHints.Hints[i] == hint)
                    {
                        for(int j = 0; j < progressHints.Hints[i].LocalisationKeys.Count; j++)
                        {
                            // Reparenting also recovers buttons parked by an earlier hint with
                            // fewer keys.
                            PanelButtons[j].transform.SetParent(_panelButton.transform);
                            PanelButtons[j].transform.localScale = GeneralMath.VECTOR3_ONE;
                            if (j > 0)
                            {
                                Animator anima = PanelButtons[j].GetComponent<Animator>();
                                PanelButtons[j].GetComponentInChildren<Button>().interactable = false;
                                // Pending triggers are cleared and the ClosedTransparency state is
                                // replayed from its start, so a half-finished open animation from
                                // the last hint does not carry over.
                                anima.ResetTrigger(OpenenedParam);
                                anima.ResetTrigger(OpenParam);
                                anima.ResetTrigger(SwitchParamClTrans);
                                anima.Play("ClosedTransparency", 0, 0);
                                transparencyAndRotating(PanelButtons[j], 0.5f, false, 0);
                            }
                            
                            PanelButtons[j].GetComponent<RotatingHourGlass>().enabled = false;
                        }
                        deactivateNotNeccesaryButtons(progressHints.Hints[i].LocalisationKeys.Count);
                        CurrentHint = hint;
                        CurrentHintLevel = 1;
                        break;                        
                    }
                }
            }
        }

        /// <summary>
        /// Parks every button at index maxButtons and above outside the render panel, at its
        /// origin, at half alpha and without rotation.
        /// </summary>
        private void deactivateNotNeccesaryButtons(int maxButtons)
        {
            for(int i = 0; i < PanelButtons.Count; i++)
            {
                if (i > maxButtons-1)
                {                    
                    PanelButtons[i].transform.SetParent(ControlAnimator.outOfRenderPanel);
                    PanelButtons[i].GetComponent<RectTransform>().localPosition = Vector3.zero;
                    transparencyAndRotating(PanelButtons[i], 0.5f, false);
                }
            }
        }

        private Color setAlpha(float alpha, Color color)
        {
            Color c = color;
            c.a = alpha;
            return c;
        }

        /// <summary>
        /// Returns the first hint with at least one unfinished progress node. Hints whose nodes are
        /// all finished, or that have no nodes, are skipped. When none is found it also clears
        /// CurrentHint.
        /// </summary>
        private Hint getCurrentHint()
        {
            ProgressHints progressHints = (_progressHintOverride == null) ? _progressHint : _progressHintOverride;

            for (int i = 0; i < progressHints.Hints.Count; i++)
            {
                for (int j = 0; j < progressHints.Hints[i].ProgressNodes.Count; j++)
                {
                    if (!(progressHints.Hints[i].ProgressNodes[j].IsFinished()))
                    {
                        return progressHints.Hints[i];
                    }
                }
            }

            CurrentHint = null;
            return null;
        }

        /// <summary>
        /// Maps the level just shown to the wait before the next one: 1 gives HintSecondLevelTime,
        /// 2 gives HintThirdLevelTime, and anything else gives HintMoreThanThirdLevelTime.
        /// </summary>
        private float GetTimeByLevel(int level)
        {
            float time = HintMoreThanThirdLevelTime;
            if (level == 1)
            {
                time = HintSecondLevelTime;
            }
            else if (level == 2)
            {
                time = HintThirdLevelTime;
            }
            else
            {
                time = HintMoreThanThirdLevelTime;
            }
            return time;
        }
        
        /// <summary>
        /// A second call while a timer is running exits at once. Index CurrentHintLevel + 1 - 1 is
        /// the next level's button, so at level 1 it is button 1. After the wait the level rises,
        /// so CurrentHintLevel - 1 in hintLevelAvailable names that same button.
        /// </summary>
        IEnumerator NewHintLevelTimer(float time)
        {
            if (!NewHintLevelTimerInProgress)
            {
                NewHintLevelTimerInProgress = true;
                transparencyAndRotating(PanelButtons[CurrentHintLevel + 1 - 1], 1.0f, true);
                PanelButtons[CurrentHintLevel + 1 - 1].GetComponent<ControlAnimator>().OpenAnimationPanel(false);
                PanelButtons[CurrentHintLevel + 1 - 1].GetComponent<RotatingHourGlass>().enabled = true;
                setStartRotatingHourGlass(time);
                hourGlassIsOpened = true;
                yield return new WaitForSeconds(time);
                CurrentHintLevel++;
                hintLevelAvailable();
                NewHintLevelTimerInProgress = false;
            }
        }

        /// <summary>
        /// Unlocks the button for the level just reached: it becomes interactable, full alpha, with
        /// wheels spinning, and an open button panel is closed first. The hourglass gets one last
        /// Update before it is disabled, and elapsed-time counting stops.
        /// </summary>
        private void hintLevelAvailable()
        {
            PanelMagicColor.OpenAnimationPanel(false);
            if(_panelHintButton.gameObject.activeInHierarchy)
            {
                AudioManager.Instance().PlayAudioSound(NewHintAudioItem);
            }
            PanelButtons[CurrentHintLevel-1].GetComponentInChildren<Button>().interactable = true;
            transparencyAndRotating(PanelButtons[CurrentHintLevel - 1], 1.0f, true);
            ControlAnimator anima = PanelButtons[CurrentHintLevel - 1].GetComponent<ControlAnimator>();
            // if panel is opened then hide it first
            if(anima.panelIsActive())
            {
                anima.CloseAnimationPanel();
                PanelButtons[CurrentHintLevel - 1].GetComponent<Animator>().SetBool(SwitchParamClTrans, false);
            }
            RotatingHourGlass hourGlass = PanelButtons[CurrentHintLevel - 1].GetComponent<RotatingHourGlass>();
            hourGlass.Update();
            hourGlass.enabled = false;
            hourGlassIsOpened = false;
        }

        /// <summary>
        /// Finds TopMediumWheel, BottomMediumWheel and HelpArrow by name, so the prefab must
        /// contain them. A non-zero index multiplies the current speed, so repeated calls with an
        /// index compound it; every call here except in createButtonInstances passes zero.
        /// </summary>
        private void transparencyAndRotating(GameObject go, float alpha, bool active, int index = 0)
        {
            Transform topMedium = go.transform.Find("TopMediumWheel");
            Transform bottomMedium = go.transform.Find("BottomMediumWheel");
            RotatingSpriteGame topMediumRotate = topMedium.GetComponent<RotatingSpriteGame>();
            RotatingSpriteGame bottomMediumRotate = bottomMedium.GetComponent<RotatingSpriteGame>();
            if (index != 0)
            {
                topMediumRotate.speed = topMediumRotate.speed * index;
                topMediumRotate.index = (index * 2) + 1;
                bottomMediumRotate.speed = bottomMediumRotate.speed * index;
                bottomMediumRotate.index = (index * 2) + 2;
            }
            topMedium.GetComponent<RotatingSpriteGame>().enabled = active;
            bottomMedium.GetComponent<RotatingSpriteGame>().enabled = active;
            Image topMediumImage = topMedium.GetComponent<Image>();
            Image bottomMediumImage = bottomMedium.GetComponent<Image>();
            Image hourglassImage = go.transform.Find("HelpArrow").GetComponent<Image>();
            topMediumImage.color = setAlpha(alpha, topMediumImage.color);
            bottomMediumImage.color = setAlpha(alpha, bottomMediumImage.color);
            hourglassImage.color = setAlpha(alpha, hourglassImage.color);
        }

        /// <summary>
        /// Acts as a toggle. If the text is open and either a timer is running or all levels are
        /// unlocked, a press closes it. Otherwise it shows the current level's text and, if more
        /// keys remain, starts the next level's timer. Example with 3 keys and default field
        /// values: presses at levels 1 and 2 each start a 60 s timer, and the press at level 3 sets
        /// AllSubHintsAvailable.
        /// </summary>
        public void HintPressed()
        {
            if (ControlAnimator.panelInOpenedState() && (NewHintLevelTimerInProgress || AllSubHintsAvailable))
            {
                StopCoroutine("DelayedClose");
                ControlAnimator.DelayedClosePanel(false, true);
            }
            else
            {
                prepareGUI();
                if (!NewHintLevelTimerInProgress)
                { 
                    PanelMagicColor.DelayedClosePanel(false, false);
                }
                if (CurrentHint != null)
                {
                    showHintPanel(CurrentHint.LocalisationKeys[CurrentHintLevel - 1]);
                    if (CurrentHintLevel < CurrentHint.LocalisationKeys.Count)
                    {
                        // While a timer is already running, this coroutine exits at once because
                        // of its guard.
                        StartCoroutine(NewHintLevelTimer(GetTimeByLevel(CurrentHintLevel)));
                    }
                    else
                    {
                        AllSubHintsAvailable = true;
                    }
                }
            }            
        }

        /// <summary>
        /// index is zero-based into the current hint's keys, and CurrentHint must be set.
        /// </summary>
        public void showButtonText(int index)
        {
            showHintPanel(CurrentHint.LocalisationKeys[index]);
        }

        IEnumerator DelayedClose(float time)
        {
            yield return new WaitForSeconds(time);
            ControlAnimator.DelayedClosePanel();
        }

        /// <summary>
        /// Delayed by HintTimeForNextHint; the sound plays only if the hint button is active in the
        /// hierarchy.
        /// </summary>
        IEnumerator NewHintTimer()
        {
            yield return new WaitForSeconds(HintTimeForNextHint);
            PanelHintButton.OpenAnimationPanel(true);
            PanelMagicColor.OpenAnimationPanel(false);
            if (_panelHintButton.gameObject.activeInHierarchy)
            {
                AudioManager.Instance().PlayAudioSound(NewHintAudioItem);
            }
        }

        /// <summary>
        /// Resets the hourglass progress that Update advances; the values are exposed through
        /// public fields.
        /// </summary>
        public void setStartRotatingHourGlass(float time)
        {
            hourGlassElapsedTime = 0.0f;
            hourGlassDurationTime = time;
        }

        public void stopCurrentHintTimer()
        {
            clearGuiForNextHint();
        }

        /// <summary>
        /// Clearing CurrentHint makes resolveHint treat the current hint as new, so the buttons are
        /// rebuilt and NewHintTimer restarts.
        /// </summary>
        public void playCurrentHintTimer()
        {
            CurrentHint = null;
            checkResolveHint();            
        }

        /// <summary>
        /// Adds frame time to the hourglass only while a level timer is open.
        /// </summary>
        public override void Update()
        {
            if(hourGlassIsOpened)
            {
                hourGlassElapsedTime += Time.deltaTime;
            }
        }
    }
}
