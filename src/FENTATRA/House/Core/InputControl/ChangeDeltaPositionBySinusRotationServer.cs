/*
 * Moves a transform along one axis by the change in a sine of a SnapNormalRotationActionObject's
 * signed total angle. The transform follows a circular offset of the given radius as that object
 * turns. The delta from the base class is ignored.
 */
using UnityEngine;

namespace FENTATRA.House.Core.InputControl
{
    public class ChangeDeltaPositionBySinusRotationServer : BaseServeDeltaObserver
    {
        private enum Axis { X, Y, Z };

        [HideInInspector] public SnapNormalRotationActionObject.Direction lastDirection = SnapNormalRotationActionObject.Direction.Back;

        [Header("Position info")]
        [SerializeField] private Transform objectToTranslate;
        [SerializeField] private Axis axisToTranslate;
        [SerializeField] private bool localPosition;
        public float initRotationObject;

        [SerializeField] private bool opositeDirection;
        [SerializeField] private float radius = 0.05f;

        private float previousSinusCalculation;
        [HideInInspector] public bool newInit = false;


        protected override void updateServeDeltaObserver(float delta, float currentValue, BaseActionObject ao)
        {
            float value = 0;

            // Other action object types produce no movement, and so does a rotation whose
            // LastDirection differs from lastDirection.
            var aoSnapLinear = ao as SnapNormalRotationActionObject;

            if (aoSnapLinear != null && lastDirection == aoSnapLinear.LastDirection)
            {
                value = Mathf.Sin(Mathf.Deg2Rad * (aoSnapLinear.SignedTotalDeltaAngle + initRotationObject)) * radius;

                // The first call after newInit is cleared only records the current sine. This
                // gives a zero step instead of a jump by the full offset, and other code can clear
                // newInit to reseed.
                if (!newInit)
                {
                    previousSinusCalculation = value;
                    newInit = true;
                }

                // The step is previous minus current. With radius 0.05, turning from 0 to 90
                // degrees gives a step of -0.05, or +0.05 with opositeDirection.
                delta = (previousSinusCalculation - value);
                delta = !opositeDirection ? delta : delta * -1;

                switch (axisToTranslate)
                {
                    case Axis.X:
                        objectToTranslate.transform.Translate(delta, 0, 0, !localPosition ? Space.World : Space.Self);
                        break;
                    case Axis.Y:
                        objectToTranslate.transform.Translate(0, delta, 0, !localPosition ? Space.World : Space.Self);
                        break;
                    case Axis.Z:
                        objectToTranslate.transform.Translate(0, 0, delta, !localPosition ? Space.World : Space.Self);
                        break;
                }

                previousSinusCalculation = value;
            }
        }
    }
}
