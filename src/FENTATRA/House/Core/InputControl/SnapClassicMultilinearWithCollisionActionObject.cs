/*
 * Drags a rigidbody along a graph of connected line segments. Awake picks the segment nearest the
 * object. While the user controls the object, each physics step moves the body toward the
 * pointer's hit on the input area, projected onto the current segment, at a speed shaped by
 * speedCurve. Near a segment end the body switches to the connected, non-ignored segment closest
 * to the pointer. The move checks use lastSpeed during user control or snapping and rigidbody
 * velocity otherwise. A trigger hit, the start of a drag and pointer release each stop the body.
 */
using FENTATRA.General.Helpers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FENTATRA.House.Core.InputControl
{
    public class SnapClassicMultilinearWithCollisionActionObject : BaseTriggerSnapActionObject
    {
        private Vector3 initPotentialDragVector;
        /// <summary>
        /// Speed of the last step while dragging; 0 means stopped for the move checks.
        /// </summary>
        private float lastSpeed = 0;
        [Header("NUTNE VYPLNIT")]
        [SerializeField]
        private MultilinearGraph MultiLinearGraph;
        /// <summary>
        /// Null when allGraphLines is empty; PhysicFixedUpdateZAO reads it without a null check, so
        /// the graph needs at least one line.
        /// </summary>
        private MultilinearLine CurrentLine;

        private bool inCollision;

        ///DEBUG
        Vector3 test;

        [SerializeField]
        private float minDistanceToMove = 0.001f;

        public override void EnterTriggerOccur(Collider collision)
        {
            base.EnterTriggerOccur(collision);
            // A trigger hit halts the body and clears lastSpeed before the hit event is raised.
            inCollision = true;
            stopObject();
            CallHitCollisionEvent();
        }

        #region "ISinglePointInputHandler"
        private bool checkVelocityEndMoving()
        {
            bool value = false;
            if (rigidBody.velocity.checkVector3CompareValues(0, 0, 0))
            {
                value = true;
            }
            return value;
        }

        private bool checkVelocityMoving()
        {
            bool value = false;
            if (rigidBody.velocity.checkABSVector3HigherValues(0.0001f, 0.0001f, 0.0001f))
            {
                value = true;
            }
            return value;
        }

        private bool checkVelocityStartMoving()
        {
            bool value = false;
            if (rigidBody.velocity.checkABSVector3HigherValues(0.0001f, 0.0001f, 0.0001f) && wasEndMoveSend)
            {
                value = true;
            }
            return value;
        }
        #endregion

        #region "Abstract Funtions"
        protected override bool isAOEndMoving()
        {
            bool value = false;
            // During a drag or snap, lastSpeed set by PhysicFixedUpdateZAO decides instead of
            // rigidbody velocity.
            if (controlByUser || inSnap)
            {
                if (lastSpeed == 0)
                {
                    value = true;
                }
            }
            else
            {
                value = checkVelocityEndMoving();
            }
            return value;
        }

        protected override bool isAOMoving()
        {
            bool value = false;
            if (controlByUser || inSnap)
            {
                if (lastSpeed > 0)
                {
                    value = true;
                }
            }
            else
            {
                value = checkVelocityMoving();
            }
            return value;
        }

        protected override bool isAOStartMoving()
        {
            bool value = false;
            if (controlByUser || inSnap)
            {
                // The inherited wasEndMoveSend must be set, so a start is reported only after the
                // previous move was reported as ended.
                if (lastSpeed > 0 && wasEndMoveSend)
                {
                    value = true;
                }
            }
            else
            {
                value = checkVelocityStartMoving();
            }
            return value;
        }
        #endregion

        public override void Awake()
        {
            base.Awake();
            // MultiLinearGraph must be set in the inspector, since RefreshCurrentLine iterates it
            // straight away.
            RefreshCurrentLine();
        }
        public void RefreshCurrentLine()
        {
            float distance = float.MaxValue;
            MultilinearLine tmpLine = null;
            foreach (MultilinearLine item in MultiLinearGraph.allGraphLines)
            {
                Vector3 projection = item.APos.ProjectPointOnLineSegment(item.BPos, transform.position);
                // Squared distances rank the same as real ones and skip a square root; distances 1
                // and 2 compare as 1 and 4.
                float dist = (projection - transform.position).sqrMagnitude;
                // Strict less-than, so on a tie the line that comes first in allGraphLines is
                // kept.
                if (dist < distance)
                {
                    distance = dist;
                    tmpLine = item;
                }
            }
            CurrentLine = tmpLine;
        }

        protected override void InitializePotentialDrag(PointerEventData eventData)
        {
            base.InitializePotentialDrag(eventData);
            // Starting a drag ends any snap in progress, and its control lock, before the body is
            // stopped.
            callEndSnap();
            stopObject();
            initPotentialDragVector = rayCastResultOnInputArea.worldPosition - rigidBody.position;
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(test, 0.01f);
        }

        protected override void PhysicFixedUpdateZAO()
        {
            if (controlByUser)
            {
                Vector3 released_position;
                Vector3 rayCastVector = CurrentLine.BPos - CurrentLine.APos;
                // The target is the pointer projected onto the infinite line through the segment;
                // projPoint below clamps to the segment, so with the pointer beyond B the target
                // lies past B but projPoint equals B.
                released_position = CurrentLine.APos.ProjectPointOnLine(rayCastVector.normalized, rayCastResultOnInputArea.worldPosition);
                Vector3 direcion_position_to_move = released_position - rigidBody.position;
                float distanceToMove = direcion_position_to_move.magnitude;
                // The distance divided by maxSQRDistanceMove, clamped to 0..1, picks the point on
                // speedCurve; a distance of 0.2 with maxSQRDistanceMove 0.4 evaluates at 0.5.
                float currentSpeed = speed * speedCurve.Evaluate(Mathf.Clamp01(distanceToMove / maxSQRDistanceMove));
                Vector3 projPoint = CurrentLine.APos.ProjectPointOnLineSegment(CurrentLine.BPos, rayCastResultOnInputArea.worldPosition);
                float dis = (projPoint - rigidBody.position).magnitude;
                // Within minDistanceToMove of the clamped point the body counts as arrived and
                // lastSpeed drops to 0.
                if (dis > minDistanceToMove)
                {
                    lastSpeed = currentSpeed;
                    Vector3 dirVector = direcion_position_to_move.normalized;
                    float currentMove = Time.deltaTime * currentSpeed;
                    // A step of deltaTime times speed that would reach or pass the clamped point
                    // lands exactly on it; with speed 2 and deltaTime 0.02 the step is 0.04, so a
                    // remaining 0.03 moves straight to projPoint.
                    if (currentMove < dis)
                    {
                        Vector3 newPosition = rigidBody.position + dirVector * currentMove;
                        rigidBody.MovePosition(newPosition);
                    }
                    else
                    {
                        rigidBody.MovePosition(projPoint);
                    }
                }
                else
                {
                    lastSpeed = 0;
                }

                float distA = (rigidBody.position - CurrentLine.APos).magnitude;
                float distB = (rigidBody.position - CurrentLine.BPos).magnitude;
                List<MultilinearLine> connectNextLine = null;
                // Strict comparisons: if the body is equally close to both ends, no connection is
                // followed.
                if (distA < distB && distA < minDistanceToMove)
                {
                    connectNextLine = CurrentLine.ConnectionFromPointA;
                }
                if (distB < distA && distB < minDistanceToMove)
                {
                    connectNextLine = CurrentLine.ConnectionFromPointB;
                }

                if (connectNextLine != null)
                {

                    MultilinearLine chosenLine = null;
                    float maxDistFromLineLenIn = float.MaxValue;
                    foreach (MultilinearLine item in connectNextLine)
                    {
                        // Ignored lines are never chosen; if every connection is ignored, or the
                        // list is empty, CurrentLine stays the same.
                        if (item.lineIgnored)
                        {
                            continue;
                        }
                        Vector3 projVect = item.APos.ProjectPointOnLineSegment(item.BPos, rayCastResultOnInputArea.worldPosition);
                        // Picks the connected segment whose clamped projection is nearest to the
                        // pointer, so the drag direction decides which branch is taken.
                        float dist = (rayCastResultOnInputArea.worldPosition - projVect).magnitude;
                        if (dist < maxDistFromLineLenIn)
                        {
                            maxDistFromLineLenIn = dist;
                            chosenLine = item;
                        }
                    }

                    if (chosenLine != null) { CurrentLine = chosenLine; }
                }
            }
        }

        protected override void PointerUp(PointerEventData eventData)
        {
            base.PointerUp(eventData);
            initPotentialDragVector = GeneralMath.VECTOR3_ZERO;
            stopObject();
        }
        public override void stopObject(bool sleepRigidBody = false)
        {
            // Clears linear and angular velocity and lastSpeed before the base stop;
            // sleepRigidBody is passed on unchanged.
            rigidBody.velocity = GeneralMath.VECTOR3_ZERO;
            rigidBody.angularVelocity = GeneralMath.VECTOR3_ZERO;
            lastSpeed = 0;
            base.stopObject(sleepRigidBody);
        }
    }
}
