/*
 * Animates a highlight value between 0 (off) and 1 (full) and passes each step to UpdateHighlight,
 * which subclasses implement to change their visuals. StartHighlight and EndHighlight either jump
 * straight to the end value or start a coroutine that fades from the current value. A fade
 * reversed halfway therefore continues from where the last one stopped. The shared
 * highlightroutine field holds the running fade, and each new fade stops it before starting.
 */
using System.Collections;
using UnityEngine;

namespace FENTATRA.House.Core.UI
{
    public abstract class NinControllableBaseHighlighter : MonoBehaviour
    {
        /// <summary>
        /// Fade lengths in seconds of unscaled time, so fades still play when Time.timeScale is
        /// zero.
        /// </summary>
        [SerializeField] private float StartHighlightDuration = 0.3f;
        [SerializeField] private float EndtHighlightDuration = 0.15f;

        /// <summary>
        /// The current highlight value in 0..1. It is kept between fades so the next fade starts
        /// from it.
        /// </summary>
        private float highlightPhase;
        private IEnumerator highlightroutine;
        /// <summary>
        /// True while the fade-in or fade-out runs, so repeated non-instant calls in the same
        /// direction don't restart it.
        /// </summary>
        private bool highlighting, removingHiglighting;

        public abstract void UpdateHighlight(float hphase);

        private void SafeStopHighlightCoroutine()
        {
            if (highlightroutine != null)
            {
                StopCoroutine(highlightroutine);
                highlighting = false;
                removingHiglighting = false;
            }
        }
        public virtual void StartHighlight(bool instant)
        {
            if (instant)
            {
                SafeStopHighlightCoroutine();
                highlightPhase = 1f;
                UpdateHighlight(highlightPhase);
            }
            else if (!highlighting)
            {
                // Reached only when no fade-in is running. A running fade-out is stopped, and the
                // fade-in starts from its current phase.
                SafeStopHighlightCoroutine();
                highlightroutine = startHl();
                StartCoroutine(highlightroutine);
            }
        }
        public virtual void EndHighlight(bool instant)
        {
            if (instant)
            {
                SafeStopHighlightCoroutine();
                highlightPhase = 0f;
                UpdateHighlight(highlightPhase);
            }
            else if (!removingHiglighting)
            {
                SafeStopHighlightCoroutine();
                highlightroutine = endHl();
                StartCoroutine(highlightroutine);
            }
        }

        /// <summary>
        /// Example: a fade-out stopped at 0.4 is followed by this over 0.3 s, which goes from 0.4
        /// to 1 over the full 0.3 s.
        /// </summary>
        IEnumerator startHl()
        {
            float t = 0f;
            float current = highlightPhase;
            float end = 1f;

            highlighting = true;
            // With a duration of zero or less the loop is skipped and the value jumps straight to
            // 1.
            while (t < StartHighlightDuration)
            {
                float phase = t / StartHighlightDuration;
                highlightPhase = Mathf.Lerp(current, end, phase);
                UpdateHighlight(highlightPhase);
                // Waits one frame before adding elapsed time, so the first step shows the starting
                // value.
                yield return null;
                t += Time.unscaledDeltaTime;
            }

            highlighting = false;
            // Inside the loop phase stays below 1, so the end value is set here.
            highlightPhase = end;
            UpdateHighlight(highlightPhase);
        }

        /// <summary>
        /// Works like startHl, but fades to 0 over EndtHighlightDuration and sets
        /// removingHiglighting while it runs.
        /// </summary>
        IEnumerator endHl()
        {
            float t = 0f;
            float current = highlightPhase;
            float end = 0f;

            removingHiglighting = true;
            while (t < EndtHighlightDuration)
            {
                float phase = t / EndtHighlightDuration;
                highlightPhase = Mathf.Lerp(current, end, phase);
                UpdateHighlight(highlightPhase);
                yield return null;
                t += Time.unscaledDeltaTime;
            }

            removingHiglighting = false;
            highlightPhase = end;
            UpdateHighlight(highlightPhase);
        }
    }
}
