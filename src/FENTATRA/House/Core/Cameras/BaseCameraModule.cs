using System;
using UnityEngine;

namespace FENTATRA.House.Core.Cameras
{
    /// <summary>
    /// Shared settings and the contract for a camera module's position, step and input handling.
    /// </summary>
    public abstract class BaseCameraModule : ScriptableObject
    {
        [Header("Hodnota normalizujuca resolution")]
        public float ResolutionNormalizator = 1.0f;
        [Header("InStageZoomIn Negative")]
        [Range(0.0f, 1.0f)]
        public float InStageZoomModifikatorNegative = 0.0f;
        [Header("InStageZoomIn Positive")]
        [Range(0.0f, 1.0f)]
        public float InStageZoomModifikatorPositiveX = 0.4f;

        [Header("Horizontal ZoomInMod CURVE")]
        public AnimationCurve HorizontalZoomInModCurve = AnimationCurve.Linear(0.0f, 1f, 1f, 1f);
        [Header("Vertical ZoomInMod CURVE")]
        public AnimationCurve VerticalZoomInModCurve = AnimationCurve.Linear(0.0f, 1f, 1f, 1f);


        [Header("Krivka na vypocet inertia time")]
        public AnimationCurve InertiaCalcCurve = new AnimationCurve(new Keyframe(0f, 0.5f, 0, 1), new Keyframe(1f, 1.0f, 0, 0));
        /// <summary>
        /// Magnitudes are clamped to this value and then used as the X input of the inertia curve.
        /// </summary>
        [Header("X na inertia time krivke + max possible MagnitudeValue")]
        public float InertiaCurve_X_MagClamp = 7.5f;
        [Header("Y na inertia time krivke - osa vysledneho casu")]
        public float InertiaCurve_Y_FinTime = 1f;
        [Header("Magnitude Decay over time in inertia")]
        public AnimationCurve InertiaMagOverTime = new AnimationCurve(new Keyframe(0f, 1f, 0f, -8f), new Keyframe(0.2f, 0.3f, -1.3f, -1.3f), new Keyframe(1, 0, 0, 0));

        /// <summary>
        /// Flag values are powers of two so directions can be combined, e.g. Left|Up is 5.
        /// </summary>
        [Flags]
        public enum CameraBounceType
        {
            Left = 1,
            Right = 2,
            Up = 4,
            Down = 8
        }

        [Header("Bounces")]
        public CameraBounceType PossibleBounces = CameraBounceType.Left | CameraBounceType.Right;
        public float BounceDampModifikator = 0.06f;

        /// <summary>
        /// True only when every flag in b is allowed; passing Left|Up needs both directions.
        /// </summary>
        public bool IsBounce(CameraBounceType b)
        {
            bool r = false;
            if ((PossibleBounces & b) == b) r = true;
            return r;
        }

        /// <summary>
        /// Vector2 internal module values for movement.
        /// </summary>
        protected Vector2 internalModuleValues = new Vector2(0.5f, 0.5f);
        public virtual Vector2 InternalModuleValues
        {
            get { return internalModuleValues; }
            set { internalModuleValues = value; }
        }

        /// <summary>
        /// Initializes camera module in game
        /// </summary>
        public abstract void InitInGameCameraModule();

        public virtual void InitWhenEntered()
        {
        }

        /// <summary>
        /// Calculates a MovementAndRotation on camera module from camera position and target position. 
        /// </summary>
        /// <param name="source">to position</param>
        /// <param name="target">from position</param>
        /// <returns>Camera.angleRotation -> MovementAndRotation</returns>
        public virtual Vector2 InversCalc(GameObject source, GameObject target)
        {
            // The base module returns zero; modules that support it override this.
            return Vector2.zero;
        }

        /// <summary>
        /// Calculates current CAMERA POSITIONS for camera. 
        /// </summary>
        /// <param name="cameraSource">Camera source position</param>
        /// <param name="cameraTarget">Camera target position</param>
        /// <param name="upVector">Camera up vector</param>
        public abstract void GetCameraPositionsBasedOnCurrentValues(out Vector3 cameraSource, out Vector3 cameraTarget,
            out Vector3 upVector);

        /// <summary>
        /// Calculates MOVEMENT'N'ROTATION step(s) - just like sampling or something
        /// Calculates NEXT CAMERA POSITIONS.
        /// </summary>
        /// <param name="deltaTime">DeltaTime</param>
        /// <param name="cameraSourceNextStep">Camera source position next step</param>
        /// <param name="cameraTargetNextStep">Camera target position next step</param>
        /// <param name="vectorUpNextStep">Camera up vector next step</param>
        /// <param name="cameraSourceCurrent">Current camera source position</param>
        /// <param name="cameraTargetCurrent">Current camera target position</param>
        /// <param name="cameraSourceDestination">Camera source position destinatiom</param>
        /// <param name="cameraTargetDestination">Current camera target position destinatiom</param>
        /// <param name="vectorUpCurrent">Current Camera up vector</param>
        /// <param name="vectorUpDestination">Camera up vector destinatiom</param>
        /// <param name="fov">Camera FOV</param>
        public abstract void ExecuteNextStep(float deltaTime,
            out Vector3 cameraSourceNextStep, out Vector3 cameraTargetNextStep,
            out Vector3 vectorUpNextStep,
            Vector3 cameraSourceCurrent, Vector3 cameraTargetCurrent,
            Vector3 cameraSourceDestination, Vector3 cameraTargetDestination,
            Vector3 vectorUpCurrent, Vector3 vectorUpDestination, out float fov);

        /// <summary>
        /// Performs MOVEMENT'N'ROTATION on camera module.
        /// </summary>
        /// <param name="delta">Delta of movement.</param>
        public abstract void DeltaMovement(Vector2 delta);
    }
}
