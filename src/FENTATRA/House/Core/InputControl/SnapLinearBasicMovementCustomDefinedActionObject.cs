/*
 * Moves a rigidbody object along the segment between startPoint and endPoint under pointer drag,
 * with snap stops and named trigger zones defined as phases along that segment. InitValues turns
 * each snap phase into a cached world position. PhysicFixedUpdateZAO then either follows the drag
 * (Normal mode steps with MovePosition, Force mode uses AddForce), pulls a snapping body to the
 * matching cached position, or clamps a free-moving body at the ends and starts a snap when its
 * phase enters a window. checkTriggerZones compares the current phase with each trigger window and
 * fires enter, in and exit events. Motion state from the last step feeds the isAO* queries and the
 * release inertia.
 */
using FENTATRA.General.Helpers;
using FENTATRA.House.Core;
using FENTATRA.House.Helpers;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace FENTATRA.House.Core.InputControl
{
    /// <summary>
    /// Phases here are Lerp parameters between startPoint and endPoint, so 0 is startPoint and 1 is
    /// endPoint, as used by refreshSnapsPositions and setObjectPositionByPhase.
    /// </summary>
    public class SnapLinearBasicMovementCustomDefinedActionObject : BaseCustomTriggerZoneActionObject
    {
        [Header("MovingBetweenPoints")]
        public Transform startPoint;
        public Transform endPoint;
        [HideInInspector]
        [SerializeField]
        private MovingVector transformDirection;
        [HideInInspector]
        [SerializeField]
        public bool stopOnEndPoints;

        [Header("Offset from INPUTAREA")]
        [SerializeField]
        public float offsetInputArea = 0.5f;

        [Header("Distance to STOP")]
        [SerializeField]
        public float maxDistanceToStop = 0.5f;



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
        /// Unit direction and speed of the last Normal-mode step; stopObject clears both in Normal
        /// mode, and the isAO* queries and PointerUp read them.
        /// </summary>
        private float lastSpeed = 0;
        private Vector3 lastMovingVector = GeneralMath.VECTOR3_ZERO;
        private Vector3 initPotenzialDragVector;

        /// <summary>
        /// lastCollisionMovingVector is the travel direction at trigger entry; while inCollision is
        /// set, moveObjectToMovingVector permits only motion opposing it.
        /// </summary>
        private bool inCollision = false;
        private Vector3 lastCollisionMovingVector;

        [Header("Snap Other")]
        [HideInInspector]
        [SerializeField]
        private float snapMinimumSQRMagnitude = 0.01f;


        [Header("Snap Info")]
        [SerializeField]
        private List<SnapInfo> snapsInfo = new List<SnapInfo>();
        private List<Vector3> snapsPositions = new List<Vector3>();


        [Header("Trigger Info")]
        [SerializeField]
        public List<TriggerInfo> triggerInfo = new List<TriggerInfo>();

        #region INCLASS
        [Serializable]
        public class SnapInfo
        {
            public float snapLeft;
            public float snapPoint;
            public float snapRight;
        }
        [Serializable]
        public class TriggerInfo
        {
            public float triggerLeft;
            public float triggerPoint;
            public float triggerRight;
            [HideInInspector]
            public bool inZone = false;
            public string triggerZone = string.Empty;
        }

        public enum MovingType : int
        {
            Force,
            Normal
        }

        private enum MovingVector : int
        {
            Up,
            Right,
            Forward
        }
        #endregion



        public override void Awake()
        {
            base.Awake();
        }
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
        /// Only the first entry records a direction, so overlapping triggers do not overwrite it
        /// with the zero vector left by stopObject.
        /// </summary>
        public override void EnterTriggerOccur(Collider collision)
        {
            base.EnterTriggerOccur(collision);
            if (!inCollision)
            {
                inCollision = true;
                lastCollisionMovingVector = lastMovingVector;
                stopObject();
            }
        }
        public override void ExitTriggerOccur(Collider collision)
        {
            base.ExitTriggerOccur(collision);
            inCollision = false;
        }
        protected override void checkTriggers()
        {
            base.checkTriggers();
            checkTriggerZones();
        }

        /// <summary>
        /// Entering a window fires enter and then in on the same check; staying inside fires in;
        /// leaving fires exit once and clears inZone.
        /// </summary>
        private void checkTriggerZones()
        {
            for (int i = 0; i < triggerInfo.Count; i++)
            {
                float currentPhase = GetPhaseofAOFromStartToEnd();
                if (currentPhase >= (triggerInfo[i].triggerPoint - triggerInfo[i].triggerLeft) && currentPhase <= (triggerInfo[i].triggerPoint + triggerInfo[i].triggerRight))
                {
                    if (!triggerInfo[i].inZone)
                    {
                        triggerInfo[i].inZone = true;
                        enterTriggerZone(triggerInfo[i].triggerZone);
                        inTriggerZone(triggerInfo[i].triggerZone);
                    }
                    else
                    {
                        inTriggerZone(triggerInfo[i].triggerZone);
                    }
                }
                else if(triggerInfo[i].inZone)
                {
                    triggerInfo[i].inZone = false;
                    exitTriggerZone(triggerInfo[i].triggerZone);
                }
            }
        }
        /// <summary>
        /// Snap positions are built after base initialization, from the endpoint positions at that
        /// moment.
        /// </summary>
        protected override void InitValues()
        {
            base.InitValues();
            refreshSnapsPositions();
        }

        /// <summary>
        /// Passing a list replaces the snap definitions. Positions are captured at call time and do
        /// not follow later moves of startPoint or endPoint, so this must be called again after
        /// those move. Example: snapPoint 0.25 gives the point a quarter of the way from start to
        /// end.
        /// </summary>
        public void refreshSnapsPositions(List<SnapInfo> newSnapInfo = null)
        {
            if (newSnapInfo != null)
            {
                snapsInfo = newSnapInfo;
            }
            snapsPositions.Clear();
            for (int i = 0; i < snapsInfo.Count; i++)
            {
                snapsPositions.Add(Vector3.Lerp(startPoint.transform.position, endPoint.transform.position, snapsInfo[i].snapPoint));
            }
        }

        /// <summary>
        /// These velocity checks describe motion driven by physics, not by MovePosition steps.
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
        /// Under MovePosition stepping (Normal drag, or snapping) the state is read from lastSpeed;
        /// otherwise from velocity. Force drag uses AddForce, so in Force mode only snapping reads
        /// lastSpeed.
        /// </summary>
        protected override bool isAOEndMoving()
        {
            bool returnv = false;
            if(movingType == MovingType.Normal)
            {
                if (controlByUser || inSnap)
                {
                    if (lastSpeed == 0f)
                    {
                        returnv = true;
                    }
                } else
                {
                    returnv = checkVelocityEndMoving();

                }
            }else if(movingType == MovingType.Force)
            {
                if (inSnap)
                {
                    if(lastSpeed == 0f)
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
            bool returnv= false;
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
        /// A start needs motion plus the base wasEndMoveSend flag.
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
        /// Records the grab offset from body to pointer hit so the grabbed point follows the
        /// pointer; it also halts motion and cancels any snap.
        /// </summary>
        protected override void InitializePotentialDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.InitializePotentialDrag(eventData);
            initPotenzialDragVector = rayCastResultOnInputArea.worldPosition - rigidBody.position;
            stopObject();
            callEndSnap();
        }
        /// <summary>
        /// On release inside a snap window the body snaps instead of coasting. Otherwise Normal
        /// mode pushes it with the last step; for example, lastSpeed 3 and factor 4 give force 12.
        /// </summary>
        protected override void PointerUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.PointerUp(eventData);
            int snapIndex;
            if(getSnapIndexIfExist(GetPhaseofAOFromStartToEnd(), out snapIndex))
            {
                callStartSnap();
            }else
            if (movingType == MovingType.Normal && innertiaMultipleFactor != 0)
            {
                rigidBody.AddForce(lastMovingVector * lastSpeed * innertiaMultipleFactor);
            }
        }


        /// <summary>
        /// Only Normal mode clears the recorded step; Force mode relies on the zeroed velocity.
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
                // Pointer hit moved offsetInputArea along the surface normal, minus the grab
                // offset, relative to the body.
                Vector3 potentialDragVector = (rayCastResultOnInputArea.worldPosition + rayCastResultOnInputArea.worldNormal * offsetInputArea) - (rigidBody.position + initPotenzialDragVector);
                float potentialDragMovingSpeed = 0f;

                if (movingType == MovingType.Force)
                {

                    // If the body already moves, a drag with the velocity is turned onto the
                    // velocity direction around the chosen axis, and a drag against it becomes a
                    // brake of length stopFactor opposite the velocity.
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
                    // Inside the maxDistanceToStop dead zone no force is added and the body keeps
                    // its velocity.
                    if (magnitude > maxDistanceToStop)
                    {
                        rigidBody.AddForce(potentialDragVector * potentialDragMovingSpeed);
                    }
                }
                else if (movingType == MovingType.Normal)
                {
                    // Normal drag cancels snapping, then steps toward the projected target or
                    // stops in the dead zone.
                    callEndSnap();
                    float magnitude = 0f;
                    potentialDragVector = transformMovingVectorWithNewSpeed(potentialDragVector, out potentialDragMovingSpeed, out magnitude);
                    if (magnitude > maxDistanceToStop)
                    {
                        moveObjectToMovingVector(potentialDragVector, potentialDragMovingSpeed);
                    }
                    else
                    {
                        stopObject();
                    }
                }

            }
            else if (inSnap)
            {
                if (ignoreCollisionInSnap || !inCollision)
                {
                    int snapIndex;
                    if (snapEnabled && getSnapIndexIfExist(GetPhaseofAOFromStartToEnd(), out snapIndex))
                    {
                        rigidBody.velocity = GeneralMath.VECTOR3_ZERO;
                        Vector3 potentialDragVector = snapsPositions[snapIndex] - rigidBody.position;
                        float sqrMagnitude = potentialDragVector.sqrMagnitude;
                        // Within the threshold the body is placed exactly on the cached position
                        // and the snap ends.
                        if (sqrMagnitude <= snapMinimumSQRMagnitude)
                        {
                            callEndSnap();
                            rigidBody.position = snapsPositions[snapIndex];
                            stopObject();
                        }
                        else
                        {
                            // Snap speed comes from snapSpeedCurve at squared distance over
                            // snapDistance clamped to 0..1; for example, sqrMagnitude 0.5 with
                            // snapDistance 2 samples 0.25.
                            float potentialDragMovingSpeed = snapSpeed * snapSpeedCurve.Evaluate(Mathf.Clamp01(sqrMagnitude / snapDistance));
                            moveObjectToMovingVector((snapsPositions[snapIndex] - rigidBody.position).normalized, potentialDragMovingSpeed);
                        }
                    }
                }else
                {
                    stopObject();
                    callEndSnap();
                }
            }
            else if (!MathematicFunctions.checkVector3CompareValues(rigidBody.velocity, 0, 0, 0))
            {
                if (stopOnEndPoints)
                {
                    Vector3 AB = endPoint.position - startPoint.position;
                    Vector3 projectedPoint = MathematicFunctions.ProjectPointOnLine(startPoint.position, AB.normalized, rigidBody.position);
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
                int snapIndex;
                if (getSnapIndexIfExist(GetPhaseofAOFromStartToEnd(), out snapIndex))
                {
                    callStartSnap();
                }
            }
        }
        /// <summary>
        /// Wakes the body and re-enables the component so the fixed update runs again, then starts
        /// a snap if the current phase is inside a window.
        /// </summary>
        public override void refreshSnap()
        {
            base.refreshSnap();
            rigidBody.WakeUp();
            base.enabled = true;
            int snapIndex;
            if (getSnapIndexIfExist(GetPhaseofAOFromStartToEnd(), out snapIndex))
            {
                callStartSnap();
            }
        }
        /// <summary>
        /// Returns the first window containing the phase, in list order, so earlier entries win on
        /// overlap. index is -1 when no window matches, or -9999 when snapping is disabled; callers
        /// must check the return value before indexing.
        /// </summary>
        private bool getSnapIndexIfExist(float phase, out int index)
        {
            bool returnv = false;
            if (snapEnabled)
            {
                index = -1;
                for (int i = 0; i < snapsInfo.Count; i++)
                {
                    if (phase >= (snapsInfo[i].snapPoint - snapsInfo[i].snapLeft) && phase <= (snapsInfo[i].snapPoint + snapsInfo[i].snapRight))
                    {
                        index = i;
                        returnv = true;
                        break;
                    }
                }
            }
            else
            {
                index = -9999;
            }
            return returnv;
        }

        /// <summary>
        /// Vector3.Lerp clamps the phase to 0..1, so values outside place the body on an end point.
        /// </summary>
        public override void setObjectPositionByPhase(float phase)
        {
            base.setObjectPositionByPhase(phase);
            rigidBody.MovePosition(Vector3.Lerp(startPoint.transform.position, endPoint.transform.position, phase));
        }
        public float GetPhaseofAOFromStartToEnd()
        {
            return MathematicFunctions.PahseBetweenPoints(startPoint.transform.position, endPoint.transform.position, rigidBody.position);
        }
        /// <summary>
        /// Projects the target onto the segment, returns the unit direction toward that point,
        /// outputs its distance, and derives speed from speedCurve at distance over
        /// maxSQRDistanceMove clamped to 0..1; for example, 1 over 4 samples 0.25.
        /// </summary>
        private Vector3 transformMovingVectorWithNewSpeed(Vector3 movingVector, out float newSpeed, out float magnitude)
        {
            Vector3 posOnLine = MathematicFunctions.ProjectPointOnLineSegment(startPoint.position, endPoint.position, rigidBody.position + movingVector);
            Vector3 posOnLineRelative = posOnLine - rigidBody.position;
            magnitude = posOnLineRelative.magnitude;
            newSpeed = speed * speedCurve.Evaluate(Mathf.Clamp01(posOnLineRelative.magnitude / maxSQRDistanceMove));
            return posOnLineRelative.normalized;

        }
        private void moveObjectToMovingVector(Vector3 movingVector, float newSpeed)
        {
            float test = Vector3.Dot(lastCollisionMovingVector, movingVector);
            if (!inCollision || (inCollision && test < 0))
            {
                // Free distance starts unlimited. A hit on the move boundary replaces it with the
                // boundary distance minus the gap to the first action-object collider found
                // casting back. For example, 3 minus 2.9 leaves 0.1. A boundary with no collider
                // found back leaves 0 and stops the body.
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
                // The step is capped at the free distance; for example, speed 10 and deltaTime
                // 0.02 give 0.2, which exceeds 0.1, so the body moves only 0.1.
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



    }
}
