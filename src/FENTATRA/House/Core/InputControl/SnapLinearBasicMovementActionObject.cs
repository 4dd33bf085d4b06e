/*
 * Moves a rigidbody object along the segment between startPoint and endPoint while the pointer
 * drags it, and pulls it onto a snap zone once it is released. InitializePotentialDrag records
 * where the object was grabbed, and PhysicFixedUpdateZAO then projects the pointer target onto the
 * segment each physics step. In Normal mode the object is stepped with MovePosition through
 * moveObjectToMovingVector, which raycasts for a move boundary; in Force mode it is pushed with
 * AddForce. The last step's direction and speed are shared with the isAO* motion queries and with
 * the inertia push on release. Trigger contacts freeze motion except away from the contact.
 */
using FENTATRA.General.Helpers;
using FENTATRA.House.Helpers;
using UnityEngine;

namespace FENTATRA.House.Core.InputControl
{
    public class SnapLinearBasicMovementActionObject : BaseLinearMovementSnapTriggerActionObject, ISnapZone
    {
        /// <summary>
        /// Normal moves the body directly with MovePosition and records lastSpeed and
        /// lastMovingVector; Force pushes it with AddForce and leaves motion state to the rigidbody
        /// velocity.
        /// </summary>
        public enum MovingType: int {
            Force,
            Normal
        }

        /// <summary>
        /// Selects which local axis getMovingVector returns; in Force mode the drag vector is
        /// rotated around this axis.
        /// </summary>
        private enum MovingVector : int
        {
            Up,
            Right,
            Forward
        }

        [Header("MovingBetweenPoints")]
        public Transform startPoint;
        public Transform endPoint;
        [HideInInspector]
        [SerializeField]
        private MovingVector transformDirection;
        [HideInInspector]
        [SerializeField]
        public bool stopOnEndPoints;

        [Header("MovingType")]
        [HideInInspector]
        [SerializeField]
        private MovingType movingType = MovingType.Normal;

        [HideInInspector]
        [SerializeField]
        private float stopFactor = 4;
        [Header("Innertia")]
        [HideInInspector]
        [SerializeField]
        private float innertiaMultipleFactor = 4;

        /// <summary>
        /// Unit direction and speed of the last Normal-mode step, read by the isAO* queries and the
        /// inertia push in PointerUp; stopObject clears both in Normal mode.
        /// </summary>
        private float lastSpeed = 0;
        private Vector3 lastMovingVector = GeneralMath.VECTOR3_ZERO;
        private Vector3 initPotenzialDragVector;

        /// <summary>
        /// lastCollisionMovingVector holds the travel direction at trigger entry, so
        /// moveObjectToMovingVector only lets the object move away from the contact.
        /// </summary>
        private bool inCollision = false;
        private Vector3 lastCollisionMovingVector;

        [Header("Snap Other")]
        [HideInInspector]
        [SerializeField]
        private float snapMinimumSQRMagnitude = 0.01f;

        public override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Falls back to transform.up for any value not matched below.
        /// </summary>
        private Vector3 getMovingVector(MovingVector movingVector)
        {
            Vector3 returnVector = this.transform.up;
            if (movingVector == MovingVector.Up)
            {
                returnVector = this.transform.up;
            }
            else if (movingVector == MovingVector.Forward)
            {
                returnVector = this.transform.forward;
            }
            else if (movingVector == MovingVector.Right)
            {
                returnVector = this.transform.right;
            }
            return returnVector;
        }

        /// <summary>
        /// The direction is captured before stopObject because, in Normal mode, stopObject zeros
        /// lastMovingVector. If the object was already still, the captured vector is zero, the dot
        /// product in moveObjectToMovingVector is 0, and no move is allowed until the trigger is
        /// exited.
        /// </summary>
        public override void EnterTriggerOccur(Collider collision)
        {
            base.EnterTriggerOccur(collision);
            inCollision = true;
            lastCollisionMovingVector = lastMovingVector;
            stopObject();
        }
        public override void ExitTriggerOccur(Collider collision)
        {
            base.ExitTriggerOccur(collision);

            inCollision = false;
        }

        /// <summary>
        /// These three helpers read rigidbody velocity and are used when motion comes from physics
        /// rather than from MovePosition steps.
        /// </summary>
        private bool checkVelocityEndMoving()
        {
            bool returnv = false;
            if (MathematicFunctions.checkVector3CompareValues(rigidBody.velocity, 0, 0, 0))
            {
                returnv = true;
            }
            return returnv;
        }
        private bool checkVelocityMoving()
        {
            bool returnv = false;
            if (MathematicFunctions.checkABSVector3HigherValues(rigidBody.velocity, 0, 0, 0))
            {
                returnv = true;
            }

            return returnv;
        }
        private bool checkVelocityStartMoving()
        {
            bool returnv = false;
            if (MathematicFunctions.checkABSVector3HigherValues(rigidBody.velocity, 0, 0, 0) && wasEndMoveSend)
            {
                returnv = true;
            }
            return returnv;
        }

        /// <summary>
        /// When the object is stepped by MovePosition (user drag in Normal mode, or snapping),
        /// motion state comes from lastSpeed; otherwise it comes from velocity. In Force mode a
        /// user drag applies forces, so only snapping reads lastSpeed.
        /// </summary>
        protected override bool isAOEndMoving()
        {
            bool returnv = false;
            if (movingType == MovingType.Normal)
            {
                if (controlByUser || inSnap)
                {
                    if (lastSpeed == 0f)
                    {
                        returnv = true;
                    }
                }
                else
                {
                    returnv = checkVelocityEndMoving();

                }
            }
            else if (movingType == MovingType.Force)
            {
                if (inSnap)
                {
                    if (lastSpeed == 0f)
                    {
                        returnv = true;
                    }
                }
                else
                {
                    returnv = checkVelocityEndMoving();
                }
            }
            return returnv;
        }

        protected override bool isAOMoving()
        {
            bool returnv = false;
            if (movingType == MovingType.Normal)
            {
                if (controlByUser || inSnap)
                {
                    if (lastSpeed > 0)
                    {
                        returnv = true;
                    }
                }
                else
                {
                    returnv = checkVelocityMoving();
                }
            }
            else if (movingType == MovingType.Force)
            {
                if (inSnap)
                {
                    if (lastSpeed > 0)
                    {
                        returnv = true;
                    }
                }
                else
                {
                    returnv = checkVelocityMoving();
                }
            }
            return returnv;
        }

        /// <summary>
        /// A start is reported only while the base wasEndMoveSend flag is set.
        /// </summary>
        protected override bool isAOStartMoving()
        {
            bool returnv = false;
            if (movingType == MovingType.Normal)
            {
                if (controlByUser || inSnap)
                {
                    if (lastSpeed > 0 && wasEndMoveSend)
                    {
                        returnv = true;
                    }
                }
                else
                {
                    returnv = checkVelocityStartMoving();

                }
            }
            else if (movingType == MovingType.Force)
            {
                if (inSnap)
                {
                    if (lastSpeed > 0 && wasEndMoveSend)
                    {
                        returnv = true;
                    }
                }
                else
                {
                    returnv = checkVelocityStartMoving();
                }
            }
            return returnv;

        }


        /// <summary>
        /// Stores the offset from the body to the hit point on the input area, so later steps move
        /// the grabbed point rather than the body origin. It also halts motion and leaves any snap.
        /// </summary>
        protected override void InitializePotentialDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.InitializePotentialDrag(eventData);
            initPotenzialDragVector = rayCastResultOnInputArea.worldPosition - rigidBody.position;
            stopObject();
            callEndSnap();
        }
        /// <summary>
        /// Inertia pushes the body along the last step direction; for example, lastSpeed 2 with
        /// factor 4 gives a force of 8. It is skipped while snapping and in Force mode.
        /// </summary>
        protected override void PointerUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.PointerUp(eventData);
            if (movingType == MovingType.Normal && innertiaMultipleFactor != 0 && !inSnap)
            {
                rigidBody.AddForce(lastMovingVector * lastSpeed * innertiaMultipleFactor);
            }
        }


        /// <summary>
        /// Normal mode also clears the recorded step so the isAO* queries see a stop; Force mode
        /// keeps it.
        /// </summary>
        public override void stopObject(bool sleepRigidBody = false)
        {
            if (movingType == MovingType.Normal)
            {
                rigidBody.velocity = GeneralMath.VECTOR3_ZERO;
                lastMovingVector = GeneralMath.VECTOR3_ZERO;
                lastSpeed = 0;

            }
            else if (movingType == MovingType.Force)
            {
                rigidBody.velocity = GeneralMath.VECTOR3_ZERO;
            }
            base.stopObject(sleepRigidBody);
        }


        protected override void PhysicFixedUpdateZAO()
        {
            if (controlByUser && startPoint != null && endPoint != null)
            {
                // The target is the pointer hit moved offsetInputArea along the surface normal,
                // minus the grab offset, taken relative to the current body position.
                Vector3 potentialDragVector = (rayCastResultOnInputArea.worldPosition + rayCastResultOnInputArea.worldNormal * offsetInputArea) - (rigidBody.position + initPotenzialDragVector);
                float potentialDragMovingSpeed = 0f;

                if (movingType == MovingType.Force)
                {

                    // While the body is already moving, a drag pointing with the velocity is
                    // rotated about the chosen axis by its signed angle onto the velocity. A drag
                    // against the velocity is replaced by a braking vector opposite it, stopFactor
                    // long.
                    if (!MathematicFunctions.checkVector3CompareValues(rigidBody.velocity, 0, 0, 0))
                    {
                        if (Vector3.Dot(potentialDragVector, rigidBody.velocity) > 0)
                        {
                            potentialDragVector = Quaternion.AngleAxis(Vector3.SignedAngle(potentialDragVector, rigidBody.velocity, getMovingVector(transformDirection)), getMovingVector(transformDirection)) * potentialDragVector;
                        }
                        else
                        {
                            potentialDragVector = -rigidBody.velocity.normalized * stopFactor;
                        }

                    }
                    float magnitude = 0f;
                    potentialDragVector = transformMovingVectorWithNewSpeed(potentialDragVector, out potentialDragMovingSpeed, out magnitude);
                    // Force is applied only while the projected target is farther than
                    // maxDistanceToStop; closer targets leave the body on its current velocity.
                    if (magnitude >  maxDistanceToStop)
                    {
                        rigidBody.AddForce(potentialDragVector * potentialDragMovingSpeed);
                    }
                }
                else if (movingType == MovingType.Normal)
                {
                    // Dragging cancels any snap; the body steps toward the target, or stops inside
                    // the maxDistanceToStop dead zone.
                    callEndSnap();
                    float magnitude = 0f;
                    potentialDragVector = transformMovingVectorWithNewSpeed(potentialDragVector, out potentialDragMovingSpeed, out magnitude);
                    if (magnitude > maxDistanceToStop)
                    {
                        moveObjectToMovingVector(potentialDragVector, potentialDragMovingSpeed);
                    }else
                    {
                        stopObject();
                    }
                }

            }
            else if (!MathematicFunctions.checkVector3CompareValues(rigidBody.velocity, 0, 0, 0) && stopOnEndPoints)
            {
                // Without user control, a moving body that has passed either end is put back on
                // that end point and stopped; side code 1 maps to startPoint and 2 to endPoint.
                Vector3 AB = endPoint.position - startPoint.position;
                Vector3 projectedPoint = MathematicFunctions.ProjectPointOnLine(startPoint.position, AB.normalized,rigidBody.position);
                int pointOnSideLine = MathematicFunctions.PointOnWhichSideOfLineSegment(startPoint.position, endPoint.position, projectedPoint);
                if (pointOnSideLine == 1)
                {
                    rigidBody.position = startPoint.transform.position; 
                    stopObject();

                }
                if (pointOnSideLine == 2)
                {
                    rigidBody.position = endPoint.transform.position;
                    stopObject();
                }
            }
        }
        /// <summary>
        /// Projects the target onto the segment so motion never leaves it, and returns the unit
        /// direction, the distance to the projected point and the speed from speedCurve. For
        /// example, distance 0.5 with maxSQRDistanceMove 2 samples the curve at 0.25. A projection
        /// that lands on the body gives a zero direction.
        /// </summary>
        private Vector3 transformMovingVectorWithNewSpeed(Vector3 movingVector, out float newSpeed, out float magnitude)
        {
            Vector3 posOnLine = MathematicFunctions.ProjectPointOnLineSegment(startPoint.position, endPoint.position, rigidBody.position + movingVector);
            Vector3 posOnLineRelative = posOnLine - rigidBody.position;
            magnitude = posOnLineRelative.magnitude;
            newSpeed = speed * speedCurve.Evaluate(Mathf.Clamp01(posOnLineRelative.magnitude/ maxSQRDistanceMove));
            return posOnLineRelative.normalized ;

        }
        private void moveObjectToMovingVector(Vector3 movingVector, float newSpeed)
        {
            // Inside a trigger, movement is allowed only when the direction opposes the one
            // captured on entry, meaning the dot product is negative.
            float test = Vector3.Dot(lastCollisionMovingVector, movingVector);
            if (!inCollision || (inCollision && test < 0))
            {
                // Free distance is unlimited when no boundary lies ahead. Otherwise it is the
                // boundary distance minus the gap to the first action-object collider found
                // casting back from the boundary; for example, a boundary at 3 and that surface at
                // 2.8 leave 0.2. A boundary with nothing found back gives 0.
                float distance = float.MaxValue;
                int layerActionObject = 1 << LayerMask.NameToLayer(Layers.ACTION_OBJECT_LAYER);
                RaycastHit hitBehind;
                if (Physics.Raycast(rigidBody.position, movingVector, out hitBehind, Mathf.Infinity, 1 << LayerMask.NameToLayer(Layers.MOVE_BOUNDARY_LAYER)))
                {
                    RaycastHit hitForward;
                    distance = 0f;
                    if (Physics.Raycast(hitBehind.point, -movingVector, out hitForward, Mathf.Infinity, layerActionObject))
                    {
                        distance = hitBehind.distance - Vector3.Distance(rigidBody.position, hitForward.point);
                    }
                }
                float distanceSpeed = Vector3.Distance(rigidBody.position, rigidBody.position + movingVector * Time.deltaTime * newSpeed);
                Vector3 newVec;
                // The step (speed times deltaTime, with a unit direction) is clamped to the free
                // distance so the body cannot pass the boundary; for example, speed 5 and
                // deltaTime 0.02 give 0.1, which is under 0.2, so the full step is taken.
                if (distanceSpeed > distance)
                {
                    newVec = rigidBody.position + movingVector * distance;
                }
                else
                {
                    newVec = rigidBody.position + movingVector * Time.deltaTime * newSpeed;
                }
                rigidBody.MovePosition(newVec);

                // The step is recorded only when room remained; a zero gap stops the object and
                // clears it.
                if (distance > 0)
                {
                    lastMovingVector = movingVector;
                    lastSpeed = newSpeed;
                }
                else
                {
                    stopObject();
                }
               
            }
            else
            {
                stopObject();
            }
           
        }

        #region SnapInterface

        /// <summary>
        /// This ISnapZone hook runs per physics step for a zone and pulls the released body
        /// straight to the zone position, zeroing velocity on each call. Any trigger contact stops
        /// the body instead.
        /// </summary>
        public void HandleSnapZoneFixedUpdate(BaseZone zone)
        {
            if (!inCollision)
            {
                if (snapEnabled && !controlByUser)
                {
                    rigidBody.velocity = GeneralMath.VECTOR3_ZERO;
                    Vector3 potentialDragVector = zone.transform.position - rigidBody.position;
                    float sqrMagnitude = potentialDragVector.sqrMagnitude;
                    if (sqrMagnitude <= snapMinimumSQRMagnitude)
                    {
                        callEndSnap();
                        rigidBody.position = zone.transform.position;
                        stopObject();
                    }
                    else
                    {
                        callStartSnap();
                        // Snap speed follows snapSpeedCurve, sampled at squared distance over
                        // snapDistance clamped to 0..1; for example, 0.25 over 1 samples 0.25.
                        float potentialDragMovingSpeed = snapSpeed * snapSpeedCurve.Evaluate(Mathf.Clamp01(sqrMagnitude / snapDistance));
                        moveObjectToMovingVector((zone.transform.position - rigidBody.position).normalized, potentialDragMovingSpeed);
                    }
                }
            }
            else
            {
                stopObject();
            }
        }
        #endregion

    }
}
