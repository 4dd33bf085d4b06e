/*
 * Lets the director's left and right keys move a Unity Slider. A press nudges the value by a fixed
 * step. Once the key has been held for half a second of real time, each hold event moves it by an
 * amount scaled by unscaled frame time. Each press is wrapped in the extension's begin and end
 * drag calls. Pointer enter and exit go through the director, and losing the highlight ends any
 * slide in progress.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FENTATRA.House.Core.UI
{
    public class NinControllableSlider : NinControllable, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Fixed change per press; with a slider range of 0 to 1 this is 1% per press.
        /// </summary>
        private const float SLIDER_DOWN_STEP = 0.01f;
        /// <summary>
        /// Real-time delay after a press before hold events start moving the value.
        /// </summary>
        private const float ENABLE_SLIDING_AFTER_DURATION = 0.5f;

        [SerializeField]
        private Slider slider;
        /// <summary>
        /// Value units per real second while held. Example: if hold fires every frame at 60 fps,
        /// each frame adds about 0.1 / 60 ≈ 0.00167, which is 0.1 per second.
        /// </summary>
        [SerializeField]
        private float SliderHoldStepSpeed = 0.1f;
        [SerializeField]
        private SliderEventExtension sliderEventExtensin;

        /// <summary>
        /// False until the hold delay elapses; reset on release.
        /// </summary>
        private bool slidingEnabled;
        private IEnumerator enableSlidingAfter;

        /// <summary>
        /// Pairs OnBeginDrag with exactly one OnEndDrag.
        /// </summary>
        private bool beginDragCaled;


        public override void NpadButLeft_Down_CursorDisable()
        {
            NpadButDownUpdateSlider(ButtonInput.Left);
        }

        public override void NpadButRight_Down_CursorDisable()
        {
            NpadButDownUpdateSlider(ButtonInput.Right);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Drops the live selection instantly, then unhighlights this element by its Order.
            ninControllableDirector.DisableSelection(true);
            ninControllableDirector.highlightUIElement(Order, false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            ninControllableDirector.highlightUIElement(Order, true);
        }

        private void NpadButDownUpdateSlider(ButtonInput buttonInput)
        {
            // Keeps the selection from timing out while the key is used.
            ninControllableDirector.ProlongSelection();
            sliderEventExtensin.OnBeginDrag();
            beginDragCaled = true;
            switch (buttonInput)
            {
                case ButtonInput.Left:

                    slider.value -= SLIDER_DOWN_STEP;

                    break;

                case ButtonInput.Right:

                    slider.value += SLIDER_DOWN_STEP;

                    break;
            }

            // Starts the delay once per press sequence; further press events while it runs do not
            // restart it.
            if (!slidingEnabled && enableSlidingAfter == null)
            {
                enableSlidingAfter = ActivateSlidingAfter(ENABLE_SLIDING_AFTER_DURATION);
                StartCoroutine(enableSlidingAfter);
            }
        }

        public override void NpadButLeft_Hold_CursorDisable()
        {
            NpadButHoldUpdateSlider(ButtonInput.Left);
        }

        public override void NpadButRight_Hold_CursorDisable()
        {
            NpadButHoldUpdateSlider(ButtonInput.Right);
        }

        private void NpadButHoldUpdateSlider(ButtonInput buttonInput)
        {
            ninControllableDirector.ProlongSelection();
            // Before the delay elapses, hold events only keep the selection alive and leave the
            // value unchanged.
            if (slidingEnabled)
            {
                switch (buttonInput)
                {
                    case ButtonInput.Left:

                        slider.value -= (Time.unscaledDeltaTime * SliderHoldStepSpeed);

                        break;

                    case ButtonInput.Right:

                        slider.value += (Time.unscaledDeltaTime * SliderHoldStepSpeed);

                        break;
                }
            }
        }

        public override void NpadButLeft_Release_CursorDisable()
        {
            NpadButReleaseUpdateSlider();
        }

        public override void NpadButRight_Release_CursorDisable()
        {
            NpadButReleaseUpdateSlider();
        }

        /// <summary>
        /// Resets the sliding state so the next press starts the delay again; OnEndDrag fires only
        /// when an OnBeginDrag preceded it.
        /// </summary>
        private void NpadButReleaseUpdateSlider()
        {
            slidingEnabled = false;

            if (enableSlidingAfter != null)
            {
                StopCoroutine(enableSlidingAfter);
            }

            enableSlidingAfter = null;

            if (beginDragCaled)
            {
                beginDragCaled = false;
                sliderEventExtensin.OnEndDrag();
            }
        }

        private IEnumerator ActivateSlidingAfter(float duration)
        {
            yield return new WaitForSecondsRealtime(duration);
            slidingEnabled = true;
            // Clears its own handle so a later press can start a new delay.
            enableSlidingAfter = null;
        }

        public override void Highlighting(bool highlighted, bool instant)
        {
            base.Highlighting(highlighted, instant);

            // Ending the slide on unhighlight stops it when the selection times out or is cleared
            // while a key is held.
            if (!highlighted)
            {
                NpadButReleaseUpdateSlider();
            }
        }

        private enum ButtonInput
        {
            Left,
            Right
        }
    }
}
