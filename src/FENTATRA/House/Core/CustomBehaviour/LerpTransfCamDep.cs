/*
 * Each frame this places the object between p0 and p1 at a fraction computed from two curves. The
 * curves are evaluated against the stage manager's two module values, each result is added or
 * subtracted according to its flag, and the total is clamped to 0..1. SetNewInterpolationCurves
 * replaces the curve set at once or blends the fraction toward a pending set over a duration.
 * Update advances the blend and promotes the pending set when it ends.
 */
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;

namespace FENTATRA.House.Core.CustomBehaviour
{
    public class LerpTransfCamDep : MonoBehaviour
    {
        [SerializeField]
        private GameObject p0;
        [SerializeField]
        private GameObject p1;
        [SerializeField]
        private AnimationCurve linInterpolationX = AnimationCurve.Constant(0f, 1f, 0f);
        [SerializeField]
        private bool subLinInterpolationX;
        [SerializeField]
        private AnimationCurve linInterpolationY = AnimationCurve.Constant(0f, 1f, 0f);
        [SerializeField]
        private bool subLinInterpolationY;

        /* new values*/
        private float duration = 0;
        /// <summary>
        /// Seconds into the current blend; a blend runs only while duration is above 0.
        /// </summary>
        private float time = 0;
        private AnimationCurve newLinInterpolationX;
        private bool newSubLinInterpolationX;
        private AnimationCurve newLinInterpolationY;
        private bool newSubLinInterpolationY;
        void Update()
        {
            float interpolation;
            if (duration > 0)
            {
                time += Time.deltaTime;

                // The blend mixes the two fractions, not two positions, with the weight clamped to
                // 0..1. For example, fractions 0.2 and 0.6 at half the duration give 0.4.
                interpolation = Mathf.Lerp(CalculateInterpolation(linInterpolationX, subLinInterpolationX, linInterpolationY, subLinInterpolationY), CalculateInterpolation(newLinInterpolationX, newSubLinInterpolationX, newLinInterpolationY, newSubLinInterpolationY), Mathf.InverseLerp(0, duration, time));
                // At the end of the blend the pending set becomes current and the pending fields
                // reset, leaving duration at 0.
                if (time >= duration)
                {
                    duration = 0;
                    time = 0;
                    linInterpolationX = newLinInterpolationX;
                    subLinInterpolationX = newSubLinInterpolationX;
                    linInterpolationY = newLinInterpolationY;
                    subLinInterpolationY = newSubLinInterpolationY;
                    newLinInterpolationX = null;
                    newSubLinInterpolationX = false;
                    newLinInterpolationY = null;
                    newSubLinInterpolationY = false;
                }
            }
            else
            {
                interpolation = CalculateInterpolation(linInterpolationX, subLinInterpolationX, linInterpolationY, subLinInterpolationY);
                
            }
            // Both end points are read live, so the object follows p0 and p1 as they move even
            // when the fraction is fixed.
            transform.position = Vector3.Lerp(p0.transform.position, p1.transform.position, interpolation);
        }

        /// <summary>
        /// For each axis, subX or subY turns the curve's value into a subtraction. For example, X
        /// 0.7 added and Y 0.3 subtracted give 0.4, while 0.3 minus 0.7 would clamp to 0.
        /// </summary>
        private float CalculateInterpolation(AnimationCurve axeX, bool subX, AnimationCurve axeY, bool subY)
        {
            Vector2 stageModuleValues = MonoSingleton<StageManager>.Instance(false).GetInternalModuleValues();
            float result = 0;
            if (!subX)
                result += axeX.Evaluate(stageModuleValues.x);
            else
                result -= axeX.Evaluate(stageModuleValues.x);

            if (!subY)
                result += axeY.Evaluate(stageModuleValues.y);
            else
                result -= axeY.Evaluate(stageModuleValues.y);
            return Mathf.Clamp(result, 0, 1);
        }

        public void SetNewInterpolationCurves(AnimationCurve pLinInterpolationX, bool pSubLinInterpolationX, AnimationCurve pLinInterpolationY, bool pSubLinInterpolationY, float pDuration)
        {
            // The cases split on whether a blend is running and whether pDuration is positive; a
            // negative pDuration changes nothing.
            if (duration == 0 && pDuration > 0)
            {
                duration = pDuration;
                time = 0;
                newLinInterpolationX = pLinInterpolationX;
                newSubLinInterpolationX = pSubLinInterpolationX;
                newLinInterpolationY = pLinInterpolationY;
                newSubLinInterpolationY = pSubLinInterpolationY;
            }
            else if (duration == 0 && pDuration == 0)
            {
                duration = 0;
                time = 0;
                linInterpolationX = pLinInterpolationX;
                subLinInterpolationX = pSubLinInterpolationX;
                linInterpolationY = pLinInterpolationY;
                subLinInterpolationY = pSubLinInterpolationY;
            }
            else if (duration > 0 && pDuration == 0)
            {
                // A zero duration during a blend drops the pending set and applies the new curves
                // immediately.
                duration = 0;
                time = 0;
                linInterpolationX = pLinInterpolationX;
                subLinInterpolationX = pSubLinInterpolationX;
                linInterpolationY = pLinInterpolationY;
                subLinInterpolationY = pSubLinInterpolationY;
                newLinInterpolationX = null;
                newSubLinInterpolationX = false;
                newLinInterpolationY = null;
                newSubLinInterpolationY = false;
            }
            else if (duration > 0 && pDuration > 0)
            {
                // A new blend started mid-blend first jumps the current values to the old pending
                // set, then blends toward the new curves from time 0.
                duration = pDuration;
                time = 0;
                linInterpolationX = newLinInterpolationX;
                subLinInterpolationX = newSubLinInterpolationX;
                linInterpolationY = newLinInterpolationY;
                subLinInterpolationY = newSubLinInterpolationY;
                newLinInterpolationX = pLinInterpolationX;
                newSubLinInterpolationX = pSubLinInterpolationX;
                newLinInterpolationY = pLinInterpolationY;
                newSubLinInterpolationY = pSubLinInterpolationY;
            }
        }
    }
}
