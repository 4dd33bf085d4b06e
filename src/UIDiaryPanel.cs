/*
 * Drives the diary button on the HUD from manager events. A general refresh opens or closes the
 * panel through ControlAnimator whenever inventory visibility, diary visibility or diary usability
 * changes. A new diary entry makes the button glow and show its opened sprite until the diary is
 * next shown. Locking or unlocking the UseDiary flag fades the button's images into or out of
 * monochrome. Glow alpha and monochrome amount are held in fields that short fade coroutines move
 * toward 0 or 1, while the looping glowAnim and UpdateMonochromeParamOnMaterial copy those values
 * to the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using UnityEngine.EventSystems;
using FENTATRA.General.Debugging;
using FENTATRA.House.Core.UI;
using FENTATRA.House.Core;
using UnityEngine.UI;

[RequireComponent(typeof(ControlAnimator))]
public class UIDiaryPanel : MonoBehaviour {

    ControlAnimator contAnimator;
    /// <summary>
    /// Looks up the required ControlAnimator on first use and caches it.
    /// </summary>
    ControlAnimator ContAnimator {
        get {
            if (contAnimator == null) contAnimator = GetComponent<ControlAnimator>();
            return contAnimator;
        }
    }

    public Image onlyDiaryImage, onlyDiaryGlowImage;
    public Sprite diaryOpened, diaryClosed;


    [SerializeField]
    private float monochromeActivationDuration = 1f;
    [SerializeField]
    private float monochromeDeActivationDuration = 1f;

    public List<Image> diaryBtnImagesForMonochrome = new List<Image>();
    float currentMonochromeParam;
    /// <summary>
    /// A single copy of the first image's material, shared by every image in the list, so one
    /// SetFloat tints them all without changing the material asset.
    /// </summary>
    Material instanceOfUIMaterialForMonochrome;
    readonly string monochromeParam = "_Monochrome";
    /// <summary>
    /// Cached shader property ID for the monochrome parameter, filled in Awake.
    /// </summary>
    int monochromeParamID;

    /// <summary>
    /// True from a new diary entry until the diary is next shown.
    /// </summary>
    bool diaryGlowing;
    [SerializeField]
    Gradient glowGradient;
    [SerializeField]
    float glowDuration = 5f;
    [SerializeField]
    float activateGlowDuration = 0.25f;
    [SerializeField]
    float deactivateGlowDuration = 0.5f;
    /// <summary>
    /// Target alpha for the glow image; the fade coroutines write it and glowAnim applies it every
    /// frame.
    /// </summary>
    float currentGlowAlpha;
    /// <summary>
    /// Handles to the running fades, kept so a new fade can stop the one it replaces and each value
    /// has only one writer.
    /// </summary>
    Coroutine activeGlow, deactiveGlow, activeM, deactiveM;

    void Awake() {


        InventoryManager.Instance().InventoryStartShowItem += UIDiaryPanel_GeneralRefresh;
        InventoryManager.Instance().InventoryStopShowItem += UIDiaryPanel_GeneralRefresh;
        DiaryManager.Instance().DiaryCanUseStateChanged += UIDiaryPanel_GeneralRefresh;
        DiaryManager.Instance().DiaryStartShow += UIDiaryPanel_GeneralRefresh;
        // DiaryStartShow is hooked in addition to the refresh, so opening the diary also ends a
        // pending glow.
        DiaryManager.Instance().DiaryStartShow += DiaryStartShow;
        DiaryManager.Instance().DiaryStopShow += UIDiaryPanel_GeneralRefresh;

        LogicControllerManager.Instance().FlagChanged += UIPowerPanel_FlagChanged;

        DiaryManager.Instance().NewDiaryEntryEvent += NewDiaryEntry;

        monochromeParamID = Shader.PropertyToID(monochromeParam);
        // With an empty list no material is made and the loop below does nothing.
        if (diaryBtnImagesForMonochrome.Count > 0) {
            instanceOfUIMaterialForMonochrome = new Material(diaryBtnImagesForMonochrome[0].material);
            instanceOfUIMaterialForMonochrome.SetFloat(monochromeParamID, currentMonochromeParam);
        }
        foreach (Image img in diaryBtnImagesForMonochrome) {
            img.material = instanceOfUIMaterialForMonochrome;
        }

        // The glow loop runs for the life of the object; the glow is shown or hidden only through
        // currentGlowAlpha.
        StartCoroutine(glowAnim());
    }

    IEnumerator glowAnim() {

        float tick = 0;
        Color c;
        while (true) {
            tick += Time.deltaTime;
            // Wraps time within one cycle: with glowDuration 5, a tick of 5.02 becomes 0.02 and
            // the gradient is sampled at 0.004.
            if (tick >= glowDuration) tick -= glowDuration;
            c = glowGradient.Evaluate(tick / glowDuration);
            // The gradient supplies the colour, and its alpha is replaced by the fade-driven
            // value.
            c.a = currentGlowAlpha;
            onlyDiaryGlowImage.color = c;

            yield return null;
        }        
    }

    void DiaryStartShow() {
        // Does nothing unless an entry is pending.
        if (diaryGlowing) {
            diaryGlowing = false;
            onlyDiaryImage.sprite = diaryClosed;
            if (activeGlow != null) StopCoroutine(activeGlow);
            if (deactiveGlow != null)
                StopCoroutine(deactiveGlow);
            deactiveGlow = StartCoroutine(deactivateGlow());
        }
    }

    void NewDiaryEntry() {
        diaryGlowing = true;
        onlyDiaryImage.sprite = diaryOpened;
        // Both fades are stopped first so the new one starts from the current alpha and nothing
        // else writes that value.
        if (activeGlow != null) StopCoroutine(activeGlow);
        if (deactiveGlow != null)
            StopCoroutine(deactiveGlow);
        activeGlow = StartCoroutine(activateGlow());
    }

    private void OnDestroy() {

        // Each manager is unsubscribed only when Instance(true) returns a non-null instance.
        if (InventoryManager.Instance(true) != null) {
            InventoryManager.Instance().InventoryStartShowItem -= UIDiaryPanel_GeneralRefresh;
            InventoryManager.Instance().InventoryStopShowItem -= UIDiaryPanel_GeneralRefresh;
        }


        if (DiaryManager.Instance(true) != null) {
            DiaryManager.Instance().DiaryCanUseStateChanged -= UIDiaryPanel_GeneralRefresh;
            DiaryManager.Instance().DiaryStartShow -= UIDiaryPanel_GeneralRefresh;
            DiaryManager.Instance().DiaryStartShow -= DiaryStartShow;
            DiaryManager.Instance().DiaryStopShow -= UIDiaryPanel_GeneralRefresh;
        }

        if (LogicControllerManager.Instance(true) != null)
            LogicControllerManager.Instance().FlagChanged -= UIPowerPanel_FlagChanged;

        if (DiaryManager.Instance(true) != null)
            DiaryManager.Instance().NewDiaryEntryEvent -= NewDiaryEntry;
    }


    void UIPowerPanel_FlagChanged(LogicControllerManager.GameControlingFlagsEnum flag, LogicControllerManager.Operation operation, LogicControllerManager.GameControlingFlagsEnum stackImage) {

        // Only the UseDiary flag matters; Lock fades to monochrome, Unlock fades back, and any
        // other operation is ignored.
        if (flag != LogicControllerManager.GameControlingFlagsEnum.UseDiary)
            return;

        if (operation == LogicControllerManager.Operation.Lock) {

            if (deactiveM != null) StopCoroutine(deactiveM);
            if (activeM != null) StopCoroutine(activeM);
            activeM = StartCoroutine(activateMonochrome());
        } else if (operation == LogicControllerManager.Operation.Unlock) {

            if (deactiveM != null) StopCoroutine(deactiveM);
            if (activeM != null) StopCoroutine(activeM);
            deactiveM = StartCoroutine(deactivateMonochrome());
        }
    }

    /// <summary>
    /// Fades from the current alpha, so an interrupted fade continues without a jump: starting from
    /// 0.4 with a 0.25-second duration, 0.125 seconds in gives 0.7.
    /// </summary>
    IEnumerator activateGlow() {
        float tick = 0;
        float start = currentGlowAlpha;
        float per;

        while (tick < activateGlowDuration) {
            tick += Time.deltaTime;
            per = Mathf.Clamp01(tick / activateGlowDuration);
            currentGlowAlpha = Mathf.Lerp(start, 1, per);
            yield return null;
        }
        // Also sets the end value when the duration is zero, in which case the loop never runs.
        currentGlowAlpha = 1;
    }

    IEnumerator deactivateGlow() {
        float tick = 0;
        float start = currentGlowAlpha;
        float per;

        while (tick < deactivateGlowDuration) {
            tick += Time.deltaTime;
            per = Mathf.Clamp01(tick / deactivateGlowDuration);
            currentGlowAlpha = Mathf.Lerp(start, 0, per);
            yield return null;
        }
        currentGlowAlpha = 0;
    }

    IEnumerator activateMonochrome() {
        float tick = 0;
        float start = currentMonochromeParam;
        float per;
        while (tick < monochromeActivationDuration) {
            tick += Time.deltaTime;
            per = Mathf.Clamp01(tick / monochromeActivationDuration);
            currentMonochromeParam = Mathf.Lerp(start, 1, per);
            // The value is pushed to the material on every frame and again at the end, since the
            // shader reads only the material.
            UpdateMonochromeParamOnMaterial();
            yield return null;
        }
        currentMonochromeParam = 1;
        UpdateMonochromeParamOnMaterial();
    }

    IEnumerator deactivateMonochrome() {
        float tick = 0;
        float start = currentMonochromeParam;
        float per;

        while (tick < monochromeDeActivationDuration) {
            tick += Time.deltaTime;
            per = Mathf.Clamp01(tick / monochromeDeActivationDuration);
            currentMonochromeParam = Mathf.Lerp(start, 0, per);
            UpdateMonochromeParamOnMaterial();
            yield return null;
        }
        currentMonochromeParam = 0;
        UpdateMonochromeParamOnMaterial();
    }

    void UpdateMonochromeParamOnMaterial() {
        instanceOfUIMaterialForMonochrome.SetFloat(monochromeParamID, currentMonochromeParam);
    }

    void UIDiaryPanel_GeneralRefresh() {

        bool showing = InventoryManager.Instance().IsShowingItem;
        bool canUse = DiaryManager.Instance().CanUseDiary;
        bool diaryShowing = DiaryManager.Instance().DiaryShowing;

        // Closes the panel while the diary or an item is on show, opens it when the diary can be
        // used, and closes it otherwise; with no item shown, the diary hidden and CanUseDiary
        // false, the third branch runs.
        if (diaryShowing || showing) {

            ContAnimator.DelayedClosePanel(false, true);

        } else if (!diaryShowing && (canUse != false))

        {
            ContAnimator.OpenAnimationPanel(true);

        } else if (!diaryShowing && !canUse) {

            ContAnimator.DelayedClosePanel(false, true);
        }
    }
}
