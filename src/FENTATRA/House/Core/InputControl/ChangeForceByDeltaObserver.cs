/*
 * Pushes a rigidbody along one of its own axes with a force proportional to each incoming delta,
 * in a fixed or randomly chosen direction.
 */
using System;
using UnityEngine;
namespace FENTATRA.House.Core.InputControl
{
    public class ChangeForceByDeltaObserver : BaseServeDeltaObserver
    {
        private enum Axis { X, Y, Z };

        private enum RotatingVector { Up, Right, Forward }

        /// <summary>
        /// The enum's integer values are the sign applied to the force; Random uses 0 only as a
        /// marker.
        /// </summary>
        private enum Direction { Forward = 1, Back = -1, Random = 0 }

        [SerializeField] private Rigidbody rigidBody;
        [SerializeField] private RotatingVector rotationVector = RotatingVector.Forward;
        [SerializeField] private Direction directionSign = Direction.Back;

        /// <summary>
        /// Returns the transform's up, forward or right vector, with up as the fallback.
        /// </summary>
        private Vector3 getRotatingVector(Transform objectTransform, RotatingVector worldDirection)
        {
            Vector3 rotatingV = objectTransform.up;

            switch (worldDirection)
            {
                case RotatingVector.Up:
                    rotatingV = objectTransform.up;
                    break;
                case RotatingVector.Forward:
                    rotatingV = objectTransform.forward;
                    break;
                case RotatingVector.Right:
                    rotatingV = objectTransform.right;
                    break;
            }

            return rotatingV;
        }
        protected override void updateServeDeltaObserver(float delta, float currentValue, BaseActionObject ao)
        {
            int direction = 0;

            // The sign is drawn again on each update, so consecutive pushes can alternate. A
            // sample above 0 gives +1 and anything else gives -1.
            if (directionSign == Direction.Random)
            {
                var randomSample = UnityEngine.Random.Range(-0.5f, 0.5f);

                if (randomSample > 0)
                    direction = 1;
                else
                    direction = -1;
            }
            else
                direction = (int)directionSign;

            // Forward axis, Back direction and delta 0.2 apply a force of 0.2 along the negative
            // forward vector, in AddForce's default mode.
            rigidBody.AddForce(getRotatingVector(rigidBody.transform, rotationVector) * direction * delta);
        }
    }
}
