/*
 * Rotates a transform about one axis by each incoming delta, in world space or in its own space.
 */
using UnityEngine;

namespace FENTATRA.House.Core.InputControl
{
    public class ChangeDeltaRotationServeObserver : BaseServeDeltaObserver
    {
        private enum Axis { X, Y, Z };

        [Header("Rotation info")]
        [SerializeField] private Transform objectToRotate;
        [SerializeField] private Axis axisOfRotation;
        [SerializeField] private bool localRotation;
        [SerializeField] private bool negativeDelta;

        /// <summary>
        /// The first parameter holds the scaled delta despite its name. Rotate takes degrees, so
        /// phase 10 with speed 0.5 turns 5 degrees, or -5 with negativeDelta.
        /// </summary>
        protected override void updateServeDeltaObserver(float phase, float totalDeltaValue, BaseActionObject ao)
        {
            phase = !negativeDelta ? phase : -phase;

            switch (axisOfRotation)
            {
                case Axis.X:
                    // Vector3.right, up and forward are fixed axes; Space.Self applies them
                    // relative to the object's own orientation.
                    objectToRotate.transform.Rotate(Vector3.right, phase, !localRotation ? Space.World : Space.Self);
                    break;
                case Axis.Y:
                    objectToRotate.transform.Rotate(Vector3.up, phase, !localRotation ? Space.World : Space.Self);
                    break;
                case Axis.Z:
                    objectToRotate.transform.Rotate(Vector3.forward, phase, !localRotation ? Space.World : Space.Self);
                    break;
            }
        }
    }
}
