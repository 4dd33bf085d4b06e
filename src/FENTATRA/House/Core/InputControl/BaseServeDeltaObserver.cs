/*
 * Turns each incoming phase into a speed-scaled delta, filters or folds its sign by the chosen
 * mode, adds it to a running total, and passes both values to the subclass through
 * updateServeDeltaObserver. When a LogicHandler is assigned, Awake builds one signal event. After
 * that, every update resends it while the total's magnitude is at or above triggerValue.
 */
using FENTATRA.General.DesingPatterns;
using System;
using UnityEngine;
using FENTATRA.House.Core.Managers;

namespace FENTATRA.House.Core.InputControl
{
    public abstract class BaseServeDeltaObserver : BaseServeObserver
    {
        /// <summary>
        /// Positive and Negative pass only deltas of that sign and drop the rest.
        /// PositiveNegativeToPositive passes the absolute value. Both passes every delta unchanged.
        /// </summary>
        [Serializable] private enum ObserverDeltaCumulation { Positive, Negative, PositiveNegativeToPositive, Both };
        [Serializable] private enum ObserverCurrentValueCummulation { Both, Clamp01 };

        [SerializeField] private LogicHandler logicHandler;

        [SerializeField] private string signalValue;

        [SerializeField] private ObserverDeltaCumulation cumulationObserver;
        [SerializeField] private ObserverCurrentValueCummulation cummulationCurrentValue;

        [Header("DeltaInformation")]
        [SerializeField] private float triggerValue = 0.25f;
        [SerializeField] private float speed = 0.5f;

        /// <summary>
        /// Persists across updates and is never reset by this class.
        /// </summary>
        private float currentValue;

        CustomSignalEventData signalData;
        public virtual void Awake()
        {
            if (logicHandler != null)
            {
                signalData = new CustomSignalEventData(string.Empty);
                signalData.CustomSignal = signalValue;
            }
        }
        public sealed override void updateServeObserver(float phase, BaseActionObject ao)
        {
            // With speed 0.5, phase 0.4 passes 0.2 in Positive mode and is dropped in Negative
            // mode. Phase -0.4 becomes 0.2 in PositiveNegativeToPositive mode.
            if (cumulationObserver == ObserverDeltaCumulation.Positive)
            {
                if (phase > 0)
                {
                    serveDeltaObserver(phase * speed, ao);
                }
            }
            else if (cumulationObserver == ObserverDeltaCumulation.Negative)
            {
                if (phase < 0)
                {
                    serveDeltaObserver(phase * speed, ao);
                }
            }
            else if (cumulationObserver == ObserverDeltaCumulation.PositiveNegativeToPositive)
            {
                serveDeltaObserver(Math.Abs(phase * speed), ao);
            }
            else
            {
                serveDeltaObserver(phase * speed, ao);
            }

            // Runs even when the delta was dropped above, so a total already past the threshold
            // keeps resending the signal.
            if (logicHandler != null)
            {
                checkTriggerValue();
            }
        }
        private void serveDeltaObserver(float phase, BaseActionObject ao)
        {
            if (cummulationCurrentValue == ObserverCurrentValueCummulation.Both)
            {
                currentValue += phase;
            }
            else if (cummulationCurrentValue == ObserverCurrentValueCummulation.Clamp01)
            {
                // Example: a total of 0.9 plus 0.2 gives 1.0, and 0.1 minus 0.3 gives 0.
                currentValue = Mathf.Clamp01(currentValue + phase);
            }

            updateServeDeltaObserver(phase, currentValue, ao);
        }
        private void checkTriggerValue()
        {
            // With triggerValue 0.25 and speed 0.5, phases of 0.3 give totals of 0.15 and then
            // 0.3, so the signal is first sent on the second update.
            if (Mathf.Abs(currentValue) >= triggerValue)
            {
                logicHandler.NewEvent(signalData, false);
            }
        }
        protected abstract void updateServeDeltaObserver(float delta, float totalDeltaValue, BaseActionObject ao);
    }
}
