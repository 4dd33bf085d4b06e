/*
 * Every frame this puts the object a fixed distance from the camera source toward its target, both
 * read from CameraManager. At a transition's end it can snap to the same spot computed from the
 * transition's end points, unless a cancel was flagged first.
 */
using UnityEngine;
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Core.Managers;
using FENTATRA.House.Core.Cameras;

namespace FENTATRA.House.Core.CustomBehaviour
{
    public class KeepDistInCamDir : MonoBehaviour
    {
        [SerializeField]
        private float distance = 1;
        private bool cancelingTransition;
        void Update()
        {
            transform.position = MonoSingleton<CameraManager>.Instance(false).CameraSourceActualWPosition + (MonoSingleton<CameraManager>.Instance(false).CameraTargetActualWPosition - MonoSingleton<CameraManager>.Instance(false).CameraSourceActualWPosition).normalized * distance;
        }

        public void SetEndTransitionPosition()
        {
            // A cancel suppresses only the next end-of-transition snap, and the flag is cleared
            // here.
            if (cancelingTransition)
            {
                cancelingTransition = false;
                return;
            }
            transform.position = BaseTransitionModule.TransitionCameraSourceEndPoint + (BaseTransitionModule.TransitionCameraTargetEndPoint - BaseTransitionModule.TransitionCameraSourceEndPoint).normalized * distance;
        }

        public void CancelingTransition()
        {
            cancelingTransition = true;
        }
    }
}
