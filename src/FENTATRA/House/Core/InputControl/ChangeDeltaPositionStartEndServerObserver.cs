/*
 * Moves a transform between the local positions of start and end, using its own wrapped,
 * curve-shaped counter of deltas.
 */
using UnityEngine;

namespace FENTATRA.House.Core.InputControl
{
    public class ChangeDeltaPositionStartEndServerObserver : BaseServeDeltaObserver
    {
        [Header("Position info")]
        [SerializeField] private Transform objectToTranslate;
        [SerializeField] private Transform start;
        [SerializeField] private Transform end;

        [SerializeField] private AnimationCurve modificationCurve = AnimationCurve.Linear(0, 0, 1, 1);

        private float innerValue;

        protected override void updateServeDeltaObserver(float delta, float totalDeltaValue, BaseActionObject ao)
        {
            // Wraps into [0,1): 0.9 plus 0.2 gives 0.1, and 0.05 minus 0.1 gives 0.95, so the
            // object jumps to the other end.
            innerValue = Mathf.Repeat(innerValue + delta, 1);

            // Local positions are copied as they are, so they line up only when all three
            // transforms share a parent.
            var objetPosition = Vector3.Lerp(start.localPosition, end.localPosition, modificationCurve.Evaluate(innerValue));

            objectToTranslate.localPosition = objetPosition;
        }
    }
}
