/*
 * Moves an object along one of several spline curves in an endless loop. After a random pause it
 * picks a profile, enables the object and moves it each frame along that profile's curve, facing
 * the curve tangent. It also scales the animator speed by the profile's curve, then hides the
 * object again. The loop is started once from Start and runs for the component's lifetime.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using BansheeGz.BGSpline.Curve;
using BansheeGz.BGSpline.Components;

namespace FENTATRA.House.Core.CustomBehaviour
{

    public class CritterAnimation : MonoBehaviour
    {
        [SerializeField]
        private Transform objectRoot = null;

        [SerializeField]
        private Animator objectAnimator = null;

        [SerializeField]
        public float PauseMin;

        [SerializeField]
        public float PauseMax = 5;

        [Header("Possible")]

        [SerializeField]
        private List<CritAnimationProfile> possibleAnimations = new List<CritAnimationProfile>();
        
        [Header("If -1 ignored")]

        [SerializeField]
        public int DEBUGINDEX = -1;

        [System.Serializable]
        public class CritAnimationProfile
        {
            public BGCurve crv;
            public float duration = 5f;
            public AnimationCurve distanceMod = AnimationCurve.Linear(0, 0, 1, 1);
            public float maxSpeed = 1f;
            public AnimationCurve animSpeedMod = AnimationCurve.Linear(1, 1, 1, 1);
        }

        public void Start()
        {
            StartCoroutine(Core());
        }

        private IEnumerator Core()
        {
            while (true)
            {
                // With float arguments Random.Range can return either bound, so the pause lies
                // anywhere from PauseMin to PauseMax inclusive.
                yield return new WaitForSeconds(Random.Range(PauseMin, PauseMax));

                CritAnimationProfile tmp = null;

                if (DEBUGINDEX < 0)
                {
                    // Integer Random.Range excludes the upper bound, so every index from 0 to
                    // Count-1 can be picked; the list must hold at least one profile.
                    tmp = possibleAnimations[Random.Range(0, possibleAnimations.Count)];
                }
                else
                {
                    tmp = possibleAnimations[DEBUGINDEX];
                }

                float timer = 0;

                objectRoot.gameObject.SetActive(true);

                BGCcMath bg3 = tmp.crv.GetComponent<BGCcMath>();

                // A duration of zero or less skips this loop, so the object is enabled and
                // disabled again within the same frame.
                while (timer < tmp.duration)
                {
                    // phase runs from 0 up to just below 1; for example, duration 5 and timer 2.5
                    // give 0.5, which feeds both the speed curve and the distance curve.
                    float phase = timer / tmp.duration;

                    objectAnimator.speed = tmp.animSpeedMod.Evaluate(phase) * tmp.maxSpeed;

                    Vector3 direction;
                    Vector3 calc = bg3.CalcPositionAndTangentByDistanceRatio(tmp.distanceMod.Evaluate(phase), out direction, false);
                    objectRoot.transform.position = calc;
                    objectRoot.transform.rotation = Quaternion.LookRotation(direction);

                    timer += Time.deltaTime;

                    yield return null;
                }

                objectRoot.gameObject.SetActive(false);
            }
        }
    }
}
