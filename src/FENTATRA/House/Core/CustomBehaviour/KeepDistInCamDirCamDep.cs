/*
 * Keeps this object on the ray from the camera source toward its target, at a distance taken from
 * two curves evaluated against the stage manager's two module values and then clamped. SetValues
 * swaps in new curves and clamps either at once or blended over a duration. During a blend the
 * incoming set waits in the new* fields until Update finishes the blend and promotes it.
 * SetEndTransitionPosition and CancelingTransition share a one-shot flag that lets one
 * end-of-transition snap be skipped.
 */
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Cameras;
using FENTATRA.House.Core.Managers;

namespace FENTATRA.House.Core.CustomBehaviour
{
    public class KeepDistInCamDirCamDep : MonoBehaviour
    {
        [SerializeField]
        private AnimationCurve distanceX = AnimationCurve.Constant(0f, 1f, 0f);
        [SerializeField]
        private AnimationCurve distanceY = AnimationCurve.Constant(0f, 1f, 0f);
        [SerializeField]
        private float clampMin = 0;
        [SerializeField]
        private float clampMax = 0;
        private bool cancelingTransition;

        /* new values */
        private float duration = 0;
        /// <summary>
        /// Seconds elapsed in the current blend; a blend is running only while duration is above 0.
        /// </summary>
        private float time = 0;
        private AnimationCurve newDistanceX;
        private AnimationCurve newDistanceY;
        private float newClampMin = 0;
        private float newClampMax = 0;

        void Update()
        {
            if (duration > 0)
            {
                time += Time.deltaTime;
                // The old and pending positions are both recomputed from the live camera each
                // frame. InverseLerp clamps its result to 0..1; for example, duration 2 and time
                // 0.5 give a weight of 0.25.
                transform.position = Vector3.Lerp(CalculatePosition(MonoSingleton<CameraManager>.Instance(false).CameraSourceActualWPosition, MonoSingleton<CameraManager>.Instance(false).CameraTargetActualWPosition, distanceX, distanceY, clampMin, clampMax),
                                                  CalculatePosition(MonoSingleton<CameraManager>.Instance(false).CameraSourceActualWPosition, MonoSingleton<CameraManager>.Instance(false).CameraTargetActualWPosition, newDistanceX, newDistanceY, newClampMin, newClampMax),
                                                  Mathf.InverseLerp(0, duration, time));
                // Once the blend completes, the pending set becomes current and the pending fields
                // are cleared, so duration 0 again means no blend.
                if (time >= duration)
                {
                    duration = 0;
                    time = 0;
                    distanceX = newDistanceX;
                    distanceY = newDistanceY;
                    clampMin = newClampMin;
                    clampMax = newClampMax;
                    newDistanceX = null;
                    newDistanceY = null;
                    newClampMin = 0;
                    newClampMax = 0;
                }
            }
            else
            {
                transform.position = CalculatePosition(MonoSingleton<CameraManager>.Instance(false).CameraSourceActualWPosition, MonoSingleton<CameraManager>.Instance(false).CameraTargetActualWPosition, distanceX, distanceY, clampMin, clampMax);
            }

        }

        private Vector3 CalculateDirection(Vector3 source, Vector3 target)
        {
            return (target - source).normalized;
        }

        private float CalculateDistance(AnimationCurve pDistanceX, AnimationCurve pDistanceY, float pClampMin, float pClampMax)
        {
            Vector2 stageModuleValues = MonoSingleton<StageManager>.Instance(false).GetInternalModuleValues();
            // Curve X reads the x value and curve Y reads the y value; the two results are summed
            // and then clamped. For example, 1.5 + 0.8 with clamps 0 and 2 gives 2.
            return Mathf.Clamp(pDistanceX.Evaluate(stageModuleValues.x) + pDistanceY.Evaluate(stageModuleValues.y), pClampMin, pClampMax);
        }

        private Vector3 CalculatePosition(Vector3 source, Vector3 target, AnimationCurve pDistanceX, AnimationCurve pDistanceY, float pClampMin, float pClampMax)
        {
            return source + CalculateDirection(source, target) * CalculateDistance(pDistanceX, pDistanceY, pClampMin, pClampMax);
        }

        public void SetValues(AnimationCurve pDistanceX, AnimationCurve pDistanceY, float pClampMin, float pClampMax, float pDuration)
        {
            // There are four cases, split by whether a blend is running and whether the new
            // duration is positive; a negative duration matches none of them and changes nothing.
            if (duration == 0 && pDuration > 0)
            {
                duration = pDuration;
                time = 0;
                newDistanceX = pDistanceX;
                newDistanceY = pDistanceY;
                newClampMin = pClampMin;
                newClampMax = pClampMax;
            }
            else if (duration == 0 && pDuration == 0)
            {
                duration = 0;
                time = 0;
                distanceX = pDistanceX;
                distanceY = pDistanceY;
                clampMin = pClampMin;
                clampMax = pClampMax;
            }
            else if (duration > 0 && pDuration == 0)
            {
                duration = 0;
                time = 0;
                distanceX = pDistanceX;
                distanceY = pDistanceY;
                clampMin = pClampMin;
                clampMax = pClampMax;
                newDistanceX = null;
                newDistanceY = null;
                newClampMin = 0;
                newClampMax = 0;
            }
            else if (duration > 0 && pDuration > 0)
            {
                // Starting a blend mid-blend first jumps the current values to the previous
                // pending set, then blends from there to the new one.
                duration = pDuration;
                time = 0;
                distanceX = newDistanceX;
                distanceY = newDistanceY;
                clampMin = newClampMin;
                clampMax = newClampMax;
                newDistanceX = pDistanceX;
                newDistanceY = pDistanceY;
                newClampMin = pClampMin;
                newClampMax = pClampMax;
            }
        }

        public void SetEndTransitionPosition()
        {
            // A cancel skips only the next snap and then clears itself.
            if (cancelingTransition)
            {
                cancelingTransition = false;
                return;
            }
            transform.position = CalculatePosition(BaseTransitionModule.TransitionCameraSourceEndPoint, BaseTransitionModule.TransitionCameraTargetEndPoint, distanceX, distanceY, clampMin, clampMax);
        }

        public void CancelingTransition()
        {
            cancelingTransition = true;
        }
    }
}
