/*
 * Drives a rigidbody node by node over a Dijkstra graph toward the node nearest the pointer's
 * raycast hit. After release, a snap phase finishes the current segment. While the user controls
 * it, each physics tick steps it toward the next node. On arrival it records that node and
 * recomputes a path from there, so only the first segment of each path is travelled. The
 * move-state queries read lastSpeed during control or snap, and rigidbody velocity otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using FENTATRA.General.Helpers;


namespace FENTATRA.House.Core.InputControl
{
	public class SnapLinearPathMovementActionObject : BaseTriggerSnapActionObject
	{
		Vector3 initPotenzialDragVector;
		/// <summary>
		/// Step length set in the last controlled or snap tick; zero means stopped for the
		/// move-state queries.
		/// </summary>
		float lastSpeed;

		[Header("NUTNE VYPLNIT")]

		[SerializeField]
		Dijkstra.Graph ReferencedGraph;


		/// <summary>
		/// Last node reached; set in Awake to the node nearest the starting position and updated on
		/// each arrival.
		/// </summary>
		Dijkstra.Node ObjectIsOnThisNode;

		Dijkstra.Path m_path;

		Dijkstra.Node m_nodeWeAreMovingTowards;

		public Dijkstra.Node WhatNodeAmIOn()
        {
			return ObjectIsOnThisNode;
        }


		bool checkVelocityEndMoving()
		{
			bool result = false;

			if (MathematicFunctions.checkVector3CompareValues(rigidBody.velocity, 0, 0, 0))
			{
				result = true;
			}

			return result;
		}

		bool checkVelocityMoving()
		{
			bool result = false;

			if (MathematicFunctions.checkABSVector3HigherValues(rigidBody.velocity, 0.0001f, 0.0001f, 0.0001f))
			{
				result = true;
			}

			return result;
		}

		bool checkVelocityStartMoving()
		{
			bool result = false;

			// A start is reported only after an end of movement was sent, so it is not repeated
			// while already moving.
			if (MathematicFunctions.checkABSVector3HigherValues(rigidBody.velocity, 0.0001f, 0.0001f, 0.0001f) && wasEndMoveSend)
			{
				result = true;
			}

			return result;
		}

		// Generic triggers for movement, everything is foccused around if user is contolling the object and if object is placed inside collision or snap areas

		protected override bool isAOEndMoving()
		{
			bool result = false;

			if (controlByUser || inSnap)
			{
				if (lastSpeed == 0)
				{
					result = true;
				}
			}
			else
			{
				result = checkVelocityEndMoving();
			}
			
			return result;
		}

		protected override bool isAOMoving()
		{
			bool result = false;

			if (controlByUser || inSnap)
			{
				if (lastSpeed > 0)
				{
					result = true;
				}
			}
			else
			{
				result = checkVelocityMoving();
			}

			return result;
		}

		protected override bool isAOStartMoving()
		{
			bool result = false;

			if (controlByUser || inSnap)
			{
				if (lastSpeed > 0 && wasEndMoveSend)
				{
					result = true;
				}
			}
			else
			{
				result = checkVelocityStartMoving();
			}

			return result;
		}

		public override void Awake()
		{
			base.Awake();

			ObjectIsOnThisNode = ReferencedGraph.GetClosestGameobjectNode(transform.position, null);
		}

		public void StartFolloPath(Dijkstra.Path path)
        {
			// Needs a path of at least two nodes: it places the body on nodes[0] and targets
			// nodes[1].
			StopFollowPath();

            m_path = path;

			rigidBody.MovePosition(m_path.nodes[0].transform.position);

            m_nodeWeAreMovingTowards = m_path.nodes[1];
		}

		public void StopFollowPath()
        {
            m_nodeWeAreMovingTowards = null;
			m_path = null;
        }

		void TryFindNewPath()
        {
            Dijkstra.Node currentNode = ObjectIsOnThisNode;
            Dijkstra.Node nodeUnderCursor = ReferencedGraph.GetClosestGameobjectNode(rayCastResultOnInputArea.worldPosition, null);

            if (currentNode == nodeUnderCursor)
                return;

            Dijkstra.Path _path = ReferencedGraph.GetShortestPath(currentNode, nodeUnderCursor, currentNode);

            // A one-node path means nothing to travel, so the object stays where it is.
            if (_path.nodes.Count > 1)
            {
				StartFolloPath(_path);
			}
        }

		protected override void PhysicFixedUpdateZAO()
		{
			if (controlByUser)
			{
				if(m_path == null)
					TryFindNewPath();
				else
				{
					Vector3 axis = rayCastResultOnInputArea.worldPosition - transform.position;

					// The step grows with pointer distance: with sqrMagnitude 2 and
					// maxSQRDistanceMove 4, the curve is evaluated at 0.5, and beyond the maximum
					// the ratio clamps to 1. The step is applied per physics tick and is not
					// scaled by time.
					float speedToSet = speed * speedCurve.Evaluate(Mathf.Clamp01(axis.sqrMagnitude / maxSQRDistanceMove));

					lastSpeed = speedToSet;

					//Ide k dalsiemu nodu
					rigidBody.MovePosition(Vector3.MoveTowards(transform.position, m_nodeWeAreMovingTowards.transform.position, speedToSet));

					//Dosiahol node
					if (transform.position == m_nodeWeAreMovingTowards.transform.position)
					{
						// Arrival relies on MoveTowards landing on the target, which Unity's
						// approximate Vector3 equality then accepts.
						ObjectIsOnThisNode = m_nodeWeAreMovingTowards;
						TryFindNewPath();
					}
						
				}
			}
			else if (inSnap)
			{
				if (m_path != null)
				{
					Vector3 axis = m_nodeWeAreMovingTowards.transform.position - transform.position;

					// Same step rule as under control, but the ratio is taken against
					// snapDistance.
					float speedToSet = snapSpeed * snapSpeedCurve.Evaluate(Mathf.Clamp01(axis.sqrMagnitude / snapDistance));

					lastSpeed = speedToSet;

					//Ide k dalsiemu nodu
					rigidBody.MovePosition(Vector3.MoveTowards(transform.position, m_nodeWeAreMovingTowards.transform.position, speedToSet));

					//Dosiahol node
					if (transform.position == m_nodeWeAreMovingTowards.transform.position)
					{
						ObjectIsOnThisNode = m_nodeWeAreMovingTowards;
						callEndSnap();
					}
				}
			}
			else
			{
				// Neither controlled nor snapping, so the body is held still every tick.
				stopObject(false);
			}
			
			
			

		}


		// Začiatok: Prime riadenia objektu od Playera ( podedene z InputActioObject triedy )

		protected override void InitializePotentialDrag(PointerEventData eventData)
		{
			base.InitializePotentialDrag(eventData);

			// Any running snap is ended and motion cleared before a drag begins.
			callEndSnap();
			stopObject();


			initPotenzialDragVector = rayCastResultOnInputArea.worldPosition - rigidBody.position;
		}

		protected override void PointerUp(PointerEventData eventData)
		{
			base.PointerUp(eventData);

			initPotenzialDragVector = GeneralMath.VECTOR3_ZERO;

			// With a segment under way, snap mode carries the object on to its target node.
			if (m_path != null)
				callStartSnap();
		}


		public override void stopObject(bool sleepRigidBody = false)
		{
			rigidBody.velocity = GeneralMath.VECTOR3_ZERO;
			rigidBody.angularVelocity = GeneralMath.VECTOR3_ZERO;
			// Zeroing lastSpeed makes isAOEndMoving report the end while controlled or snapping.
			lastSpeed = 0;

			base.stopObject(sleepRigidBody);
		}

	}
}
