/*
 * Keeps the inventory panel's visibility in step with the inventory and diary managers. Start and
 * each show or stop event run one refresh, which reads both states and opens or closes the panel
 * through ControlAnimator. Subscriptions made in Awake are removed in OnDestroy, but only for
 * managers that Instance(true) still returns.
 */
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using UnityEngine.EventSystems;
using FENTATRA.General.Debugging;
using FENTATRA.House.Core.UI;
using FENTATRA.House.Core;
using UnityEngine.UI;

[RequireComponent(typeof(ControlAnimator))]
public class UIInventoryPanel : MonoBehaviour {

    ControlAnimator contAnimator;
    /// <summary>
    /// Fetched from the required component on first use and cached.
    /// </summary>
    ControlAnimator ContAnimator {
        get {
            if (contAnimator == null) contAnimator = GetComponent<ControlAnimator>();
            return contAnimator;
        }
    }

    private void Awake() {

        InventoryManager.Instance().InventoryStartShowItem += UIInventoryPanel_GeneralRefresh;
        InventoryManager.Instance().InventoryStopShowItem += UIInventoryPanel_GeneralRefresh;
        DiaryManager.Instance().DiaryStartShow += UIInventoryPanel_GeneralRefresh;
        DiaryManager.Instance().DiaryStopShow += UIInventoryPanel_GeneralRefresh;
    }

    private void Start() {
        // Sets the initial state directly instead of waiting for the first manager event.
        UIInventoryPanel_GeneralRefresh();
    }

    private void OnDestroy() {

        if (InventoryManager.Instance(true) != null) {
            InventoryManager.Instance().InventoryStartShowItem -= UIInventoryPanel_GeneralRefresh;
            InventoryManager.Instance().InventoryStopShowItem -= UIInventoryPanel_GeneralRefresh;
        }

        if (DiaryManager.Instance(true) != null) {
            DiaryManager.Instance().DiaryStartShow -= UIInventoryPanel_GeneralRefresh;
            DiaryManager.Instance().DiaryStopShow -= UIInventoryPanel_GeneralRefresh;
        }
    }

    void UIInventoryPanel_GeneralRefresh() {
        bool showing = InventoryManager.Instance().IsShowingItem;
        bool diaryShowing = DiaryManager.Instance().DiaryShowing;
        

        // The diary takes priority: with an item showing and the diary open, the second branch
        // closes the panel, while an item showing on its own leaves it open.
        if (!showing && !diaryShowing) {
            ContAnimator.OpenAnimationPanel(true);
        } else if (diaryShowing) {
            ContAnimator.CloseAnimationPanel(true);
        } else if (showing) {
            ContAnimator.OpenAnimationPanel(true);
        }
    }
}
