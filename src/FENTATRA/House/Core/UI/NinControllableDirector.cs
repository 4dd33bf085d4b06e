/*
 * Drives keyboard-style selection across a list of NinControllable elements that is kept sorted by
 * Order. While enabled, it subscribes to GlobalInputManager key events. Up, down and Tab move one
 * selected index with wrap-around, and submit and left/right presses go to the selected element. A
 * selection exists only while isControllableSelected is true. Each selection or ProlongSelection
 * call restarts a real-time coroutine that clears it after DISABLE_SELECTION_AFTER seconds. Moving
 * and entering a selection are blocked while the pause menu shows unless WorksInPause is set. With
 * SpecialCaseInventoryControllable set, the inventory item count bounds the index, and the index
 * resets to 0 at several points.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace FENTATRA.House.Core.UI
{
    public class NinControllableDirector : MonoBehaviour
    {
        /// <summary>
        /// Seconds a selection survives without input, measured in real time by the timeout
        /// coroutine; OnEnable also uses it as its look-back window. Example: with 4, a selection
        /// made at 10 s clears at 14 s unless ProlongSelection runs again first.
        /// </summary>
        [SerializeField]
        private float DISABLE_SELECTION_AFTER = 4f;
        /// <summary>
        /// When set, OnEnable restores the highlight at curSelectedIndex if any director marked a
        /// selection within the last DISABLE_SELECTION_AFTER seconds.
        /// </summary>
        [SerializeField]
        private bool SelectCurrentInOnEnable;
        /// <summary>
        /// Changes which checks the NpadButAorZR handlers apply before forwarding to the selected
        /// element.
        /// </summary>
        [SerializeField]
        private bool ConfirmOnlyWhenCursorDisabled;

        [Header("Ak tam nie je pauza tak defailtne funguje")]
        [SerializeField]
        private bool WorksInPause;
        [SerializeField]
        private bool SpecialCaseInventoryControllable;

        /// <summary>
        /// Index of the selected or last selected element; it is kept after the selection times
        /// out, so a later key press resumes there.
        /// </summary>
        private int curSelectedIndex;
        /// <summary>
        /// True while a selection is live; every forwarding handler checks it before indexing
        /// allControllables.
        /// </summary>
        private bool isControllableSelected;
        /// <summary>
        /// Sorted ascending by Order on insert, so up and down steps follow Order.
        /// </summary>
        private List<NinControllable> allControllables = new List<NinControllable>();
        /// <summary>
        /// Handle of the running timeout, kept so it can be stopped and restarted; null when none
        /// runs.
        /// </summary>
        private System.Collections.IEnumerator selectionDisableCoroutine;
        /// <summary>
        /// Static, so it is shared by every director: the level time when any director last made a
        /// selection, read by OnEnable.
        /// </summary>
        private static float lastActiveControllableTime;

        private void OnEnable()
        {
            // These subscriptions must mirror the removals in OnDisable, or handlers stay attached
            // after this object is disabled. Tab reuses SelectDown, so it steps forward like the
            // down arrow.
            GlobalInputManager.Instance().ArrowUPDown += SelectUp;
            GlobalInputManager.Instance().ArrowDownDown += SelectDown;
            GlobalInputManager.Instance().TabDown += SelectDown;
            GlobalInputManager.Instance().EnterDown += Enter_Down_CursorDisable;
            GlobalInputManager.Instance().EnterUP += Enter_Up_CursorDisable;
            GlobalInputManager.Instance().LeftArrowDown += NpadButLeft_Down_CursorDisable;
            GlobalInputManager.Instance().LeftArrowHold += NpadButLeft_Hold_CursorDisable;
            GlobalInputManager.Instance().RightArrowDown += NpadButRight_Down_CursorDisable;
            GlobalInputManager.Instance().RightArrowHold += NpadButRight_Hold_CursorDisable;
            GlobalInputManager.Instance().LeftArrowUp += NpadButLeft_Release_CursorDisable;
            GlobalInputManager.Instance().RightArrowUp += NpadButRight_Release_CursorDisable;

            // Restores the highlight only if the stored index is still in range and some director
            // selected recently. Example with 4 s: a selection marked at 10 s is restored by an
            // enable at 13.5 s, but not by one at 14.5 s.
            if (SelectCurrentInOnEnable && IsValidControllableIndex(curSelectedIndex)
                && lastActiveControllableTime >= Time.timeSinceLevelLoad - DISABLE_SELECTION_AFTER)
            {
                SetControllableAndMarkTime();
                allControllables[curSelectedIndex].Highlighting(true, false);
                ProlongSelection();
            }
        }

        private void OnDisable()
        {
            // Guards teardown when the input manager may already be gone; the local state below is
            // cleared either way.
            if (GlobalInputManager.Instance() != null)
            {
                GlobalInputManager.Instance().ArrowUPDown -= SelectUp;
                GlobalInputManager.Instance().ArrowDownDown -= SelectDown;
                GlobalInputManager.Instance().TabDown -= SelectDown;
                GlobalInputManager.Instance().EnterDown -= Enter_Down_CursorDisable;
                GlobalInputManager.Instance().EnterUP -= Enter_Up_CursorDisable;
                GlobalInputManager.Instance().LeftArrowDown -= NpadButLeft_Down_CursorDisable;
                GlobalInputManager.Instance().LeftArrowHold -= NpadButLeft_Hold_CursorDisable;
                GlobalInputManager.Instance().RightArrowDown -= NpadButRight_Down_CursorDisable;
                GlobalInputManager.Instance().RightArrowHold -= NpadButRight_Hold_CursorDisable;
                GlobalInputManager.Instance().LeftArrowUp -= NpadButLeft_Release_CursorDisable;
                GlobalInputManager.Instance().RightArrowUp -= NpadButRight_Release_CursorDisable;
            }

            // Stops the timeout and unhighlights every element instantly, so nothing stays
            // highlighted or fires later while disabled.
            DisableInstantAll();
        }

        /// <summary>
        /// Resets only the index; it leaves highlighting and isControllableSelected unchanged.
        /// </summary>
        public void InitIndexInDirector()
        {
            curSelectedIndex = 0;
        }

        /// <summary>
        /// Range check used before restoring or forwarding; in the inventory case the bound can
        /// differ from the list size.
        /// </summary>
        private bool IsValidControllableIndex(int index)
        {
            int length = allControllables.Count;

            if (SpecialCaseInventoryControllable)
            {
                length = InventoryManager.Instance().CurrentItemsCount;
            }

            return index >= 0 && index < length;
        }

        private void SelectUp()
        {
            SelectNextControllableInDirection(SelectionDirection.Up);
        }

        private void SelectDown()
        {
            SelectNextControllableInDirection(SelectionDirection.Down);
        }

        private void SetControllableAndMarkTime()
        {
            lastActiveControllableTime = Time.timeSinceLevelLoad;
            isControllableSelected = true;
        }

        /// <summary>
        /// With no live selection, the first press only highlights the current index. Later presses
        /// move it with wrap-around, and every successful call restarts the timeout.
        /// </summary>
        private void SelectNextControllableInDirection(SelectionDirection direction)
        {
            // The pause branches reduce to this: blocked only when a PauseManager exists, its
            // pause menu shows and WorksInPause is false.
            bool functioning = false;
            if (PauseManager.Instance(true) != null)
            {
                if (PauseManager.Instance().PauseMenuShowed)
                {
                    if (WorksInPause)
                    {
                        functioning = true;
                    }
                    else
                    {
                        functioning = false;
                    }
                }
                else
                {
                    functioning = true;
                }
            }
            else
            {
                functioning = true;
            }

            int length = allControllables.Count;

            if (SpecialCaseInventoryControllable)
            {
                length = InventoryManager.Instance().CurrentItemsCount;

                // An index left past the current item count is reset to 0 before it becomes the
                // starting selection.
                if (!isControllableSelected
                    && curSelectedIndex >= length)
                {
                    InitIndexInDirector();
                }
            }

            // An empty list does nothing, which also keeps the indexing below in range.
            if (length > 0)
            {
                if (functioning)
                {
                    if (!isControllableSelected)
                    {
                        SetControllableAndMarkTime();
                        allControllables[curSelectedIndex].Highlighting(true, false);
                        ProlongSelection();
                    }
                    else
                    {
                        int lastIndex = curSelectedIndex;
                        switch (direction)
                        {
                            case SelectionDirection.Up:

                                // Wraps around. Example with 3 elements: Up from 0 gives 2, and
                                // Down from 2 gives 0.
                                curSelectedIndex = curSelectedIndex <= 0 ? length - 1 : curSelectedIndex - 1;

                                break;

                            case SelectionDirection.Down:

                                curSelectedIndex = curSelectedIndex + 1 >= length ? 0 : curSelectedIndex + 1;

                                break;
                        }

                        // Marks the time even when the index did not move, as with a single
                        // element, so the selection still counts as fresh.
                        SetControllableAndMarkTime();
                        // highlight new index and dehighlight old
                        if (curSelectedIndex != lastIndex)
                        {
                            // Swaps the highlight only when the index changed; with one element it
                            // is left as is.
                            allControllables[lastIndex].Highlighting(false, false);
                            allControllables[curSelectedIndex].Highlighting(true, false);
                        }

                        ProlongSelection();
                    }
                }
            }
        }


        /// <summary>
        /// Pointer handlers call this with their Order as the index. It clears all highlights, then
        /// highlights or unhighlights that index. Enabling marks a live selection but starts no
        /// timeout here. The index is used directly as a list position.
        /// </summary>
        public void highlightUIElement(int index, bool enable)
        {
            bool functioning = false;
            // Runs before the pause check, so highlights are cleared even when the pause then
            // blocks the new one.
            DisableInstantAll();
            if (PauseManager.Instance(true) != null)
            {
                if (PauseManager.Instance().PauseMenuShowed)
                {
                    if (WorksInPause)
                    {
                        functioning = true;
                    }
                    else
                    {
                        functioning = false;
                    }
                }
                else
                {
                    functioning = true;
                }
            }
            else
            {
                functioning = true;
            }

            if (allControllables.Count > 0)
            {
                if (functioning)
                {
                    curSelectedIndex = index;

                    if (enable)
                    {
                        SetControllableAndMarkTime();
                    }
                    allControllables[index].Highlighting(enable, false);
                }
            }
        }

        /// <summary>
        /// Restarts the timeout from zero. It does nothing without a live selection, so it cannot
        /// revive an expired one.
        /// </summary>
        public void ProlongSelection()
        {
            if (isControllableSelected)
            {
                if (selectionDisableCoroutine != null)
                {
                    StopCoroutine(selectionDisableCoroutine);
                }

                selectionDisableCoroutine = DisableSelectionAfter(DISABLE_SELECTION_AFTER);
                StartCoroutine(selectionDisableCoroutine);
            }
        }

        /// <summary>
        /// Unlike DisableSelection, this clears every element and passes instant true.
        /// </summary>
        private void DisableInstantAll()
        {
            if (selectionDisableCoroutine != null)
            {
                StopCoroutine(selectionDisableCoroutine);
                selectionDisableCoroutine = null;
            }

            isControllableSelected = false;
            foreach (NinControllable item in allControllables)
            {
                item.Highlighting(false, true);
            }
        }

        /// <summary>
        /// Stops the timeout and unhighlights only the current index; instant is passed through to
        /// Highlighting.
        /// </summary>
        public void DisableSelection(bool instant)
        {
            if (selectionDisableCoroutine != null)
            {
                StopCoroutine(selectionDisableCoroutine);
                selectionDisableCoroutine = null;
            }

            isControllableSelected = false;
            allControllables[curSelectedIndex].Highlighting(false, instant);
        }

        /// <summary>
        /// Waits in real time, so the timeout still runs while time scale is zero. The call to
        /// DisableSelection also nulls selectionDisableCoroutine.
        /// </summary>
        private System.Collections.IEnumerator DisableSelectionAfter(float duration)
        {
            yield return new WaitForSecondsRealtime(duration);

            DisableSelection(false);

            if (SpecialCaseInventoryControllable)
            {
                InitIndexInDirector();
            }
        }

        /// <summary>
        /// Duplicate registrations are ignored.
        /// </summary>
        public void RegisterControllable(NinControllable controllable)
        {
            if (!allControllables.Contains(controllable))
            {
                InsertControllableAtCorrectPosition(controllable);
            }
        }

        private void InsertControllableAtCorrectPosition(NinControllable controllable)
        {
            if (allControllables.Count == 0)
            {
                allControllables.Add(controllable);
                return;
            }

            // Insert the controllable in the correct order
            for (int i = 0; i < allControllables.Count; i++)
            {
                // Skips elements with a lower Order and inserts before the first with equal or
                // higher Order, so a new element goes ahead of equal ones. Example: orders [1,3,3]
                // plus a new 3 inserts at position 1.
                if (controllable.Order > allControllables[i].Order)
                {
                    continue;
                }

                allControllables.Insert(i, controllable);
                return;
            }

            // Reached when the new Order exceeds every existing one.
            allControllables.Add(controllable);
        }

        /// <summary>
        /// The selection is dropped and the index reset to 0 only when removal leaves the index out
        /// of range. Otherwise the same index now refers to the element that followed the removed
        /// one.
        /// </summary>
        public void UnRegisterControllable(NinControllable controllable)
        {
            allControllables.Remove(controllable);

            if (curSelectedIndex >= allControllables.Count)
            {
                if (selectionDisableCoroutine != null)
                {
                    StopCoroutine(selectionDisableCoroutine);
                    selectionDisableCoroutine = null;
                }

                isControllableSelected = false;
                InitIndexInDirector();
            }
        }

        /// <summary>
        /// Forwards a confirm press to the selected element; with ConfirmOnlyWhenCursorDisabled and
        /// the inventory case, it also resets the index.
        /// </summary>
        private void NpadButAorZR_Down_CursorDisabled()
        {
            if (ConfirmOnlyWhenCursorDisabled)
            {
                if (isControllableSelected)
                {
                    allControllables[curSelectedIndex].NpadButA_Down_CursorDisabled();

                    if (SpecialCaseInventoryControllable)
                    {
                        InitIndexInDirector();
                    }
                }

            }
            else
            {
                if (isControllableSelected)
                {
                    allControllables[curSelectedIndex].NpadButA_Down_CursorDisabled();
                }
            }



        }

        /// <summary>
        /// The branches differ. With ConfirmOnlyWhenCursorDisabled, a live selection is required.
        /// Otherwise an in-range index is enough, so the release is forwarded even after a timeout,
        /// and the index then resets in the inventory case.
        /// </summary>
        private void NpadButAorZR_Released_CursorDisabled()
        {
            if (ConfirmOnlyWhenCursorDisabled)
            {
                if (isControllableSelected)
                {
                    allControllables[curSelectedIndex].NpadButA_Released_CursorDisabled();
                }
            }
            else
            {

                if (IsValidControllableIndex(curSelectedIndex))
                {
                    allControllables[curSelectedIndex].NpadButA_Released_CursorDisabled();
                }

                if (SpecialCaseInventoryControllable)
                {
                    InitIndexInDirector();
                }
            }
        }

        // Event: Button press left arrow while cursor is disabled
        private void NpadButLeft_Down_CursorDisable()
        {
            if (isControllableSelected)
            {
                allControllables[curSelectedIndex].NpadButLeft_Down_CursorDisable();
            }
        }

        // Event: Button press right arrow while cursor is disabled
        private void NpadButRight_Down_CursorDisable()
        {
            if (isControllableSelected)
            {
                allControllables[curSelectedIndex].NpadButRight_Down_CursorDisable();
            }
        }

        // Event: Button release for submit while cursor is disabled
        private void Enter_Up_CursorDisable()
        {
            if (isControllableSelected)
            {
                allControllables[curSelectedIndex].Enter_Up_CursorDisable();
            }
        }

        // Event: Button press for submit while cursor is disabled
        private void Enter_Down_CursorDisable()
        {
            // Submit forwards to the element when a selection is live. With none, the first submit
            // only restores the highlight at the current index, under the same pause rule as
            // moving.
            if (isControllableSelected)
            {
                allControllables[curSelectedIndex].Enter_Down_CursorDisable();
            }
            else
            {
                bool functioning = false;
                if (PauseManager.Instance(true) != null)
                {
                    if (PauseManager.Instance().PauseMenuShowed)
                    {
                        if (WorksInPause)
                        {
                            functioning = true;
                        }
                        else
                        {
                            functioning = false;
                        }
                    }
                    else
                    {
                        functioning = true;
                    }
                }
                else
                {
                    functioning = true;
                }

                if (functioning && IsValidControllableIndex(curSelectedIndex))
                {
                    SetControllableAndMarkTime();
                    allControllables[curSelectedIndex].Highlighting(true, false);
                    ProlongSelection();
                }
            }
        }

        // Event:button held down continuously
        private void NpadButLeft_Hold_CursorDisable()
        {
            if (isControllableSelected)
            {
                allControllables[curSelectedIndex].NpadButLeft_Hold_CursorDisable();
            }
        }

        // Event: button held down continuously
        private void NpadButRight_Hold_CursorDisable()
        {
            if (isControllableSelected)
            {
                allControllables[curSelectedIndex].NpadButRight_Hold_CursorDisable();
            }
        }

        // Event: button release left arrow while cursor is disabled
        private void NpadButLeft_Release_CursorDisable()
        {
            if (isControllableSelected)
            {
                allControllables[curSelectedIndex].NpadButLeft_Release_CursorDisable();
            }
        }

        // Event: button release right arrow while cursor is disabled
        private void NpadButRight_Release_CursorDisable()
        {
            if (isControllableSelected)
            {
                allControllables[curSelectedIndex].NpadButRight_Release_CursorDisable();
            }
        }

        private enum SelectionDirection
        {
            Up,
            Down
        }
    }


}
