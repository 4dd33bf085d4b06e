using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using FENTATRA.General.Helpers;


namespace FENTATRA.House.Core.InputControl
{
	// Rozdiel oproti predosleho je ze ak user pri pohybe narazi na objekt ktory ho blokuje, skus nájsť dalšiu cestu až pokím cesty už nebudú 

	public class SnapLinearPathMovementWithCollisionActionObject : BaseTriggerSnapActionObject
	{
		Vector3 initPotenzialDragVector;
		float lastSpeed;

		[Header("NUTNE VYPLNIT")]

		[SerializeField]
		Dijkstra.Graph ReferencedGraph;


		Dijkstra.Node ObjectIsOnThisNode;
		Dijkstra.Path previousPath;
		Dijkstra.Node m_nodeWeAreMovingTowards;
		Dijkstra.Node currentNodeUnderCursor;

		bool inCollision;

		public Dijkstra.Node WhatNodeAmIOn()
		{
			return ObjectIsOnThisNode;
		}

		public override void EnterTriggerOccur(Collider collision)
		{
			base.EnterTriggerOccur(collision);

			// Stops at once; movement waits until resolveCollision runs on the next change of the
			// node under the pointer.
			inCollision = true;
			this.stopObject(false);
			CallHitCollisionEvent();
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
			// Moves towards the second node; the first is where the path starts.
			previousPath = path;

			m_nodeWeAreMovingTowards = previousPath.nodes[1];
		}

		void TryFindNewPath()
		{



			if (currentNodeUnderCursor != ObjectIsOnThisNode)
			{
				Dijkstra.Path _path;

				//Ak uz mame previousPath znamena to ze su zapojene dynamicke nody preto PREPOCITAME cestu. Tym ze prec dame dynamic node s jeho povodného miesta
				if (previousPath != null)
				{
					// Once a path exists, the dynamic node is moved to the body's current position
					// so the search starts from mid-edge.
					ReferencedGraph.dynamicNodeRef.transform.position = rigidBody.position;

					_path = ReferencedGraph.GetShortestPath(ReferencedGraph.dynamicNodeRef, currentNodeUnderCursor, ReferencedGraph.dynamicNodeRef);
				}
				else
				{
					//najdi path pre posunutie bez spletania dynamic nodu
					_path = ReferencedGraph.GetShortestPath(ObjectIsOnThisNode, currentNodeUnderCursor, ObjectIsOnThisNode);

					//Zaznamenej cestu v ktorej ideme zapojit dynamicky node
					if (_path.nodes.Count > 1 && !ReferencedGraph.nodes.Contains(ReferencedGraph.dynamicNodeRef))
					{
						ReferencedGraph.nodes.Add(ReferencedGraph.dynamicNodeRef);
						ReferencedGraph.dynamicNodeRef.connections.Clear();
						ReferencedGraph.dynamicNodeRef.transform.position = rigidBody.position;
						ReferencedGraph.dynamicNodeRef.connections.Add(_path.nodes[0]);
						ReferencedGraph.dynamicNodeRef.connections.Add(_path.nodes[1]);
					}
				}


				if (_path.nodes.Count > 1)
				{
					StartFolloPath(_path);
				}
			}
			//Nad nami najdena je objekt, hovorime teda ze ostame na mieste kde sme
			else
			{
				// The pointer is over our own node, so we stay put.
				m_nodeWeAreMovingTowards = ObjectIsOnThisNode;
			}


		}

		void finishGraph()
		{
			// Takes the dynamic node out again and clears the path, so the next search starts from
			// a real node.
			ReferencedGraph.nodes.Remove(ReferencedGraph.dynamicNodeRef);
			previousPath = null;
		}

		protected override void PhysicFixedUpdateZAO()
		{
			if (controlByUser)
			{
				// The dynamic node is excluded so the pointer never maps onto it.
				Dijkstra.Node nodeUnderCursor = ReferencedGraph.GetClosestGameobjectNode(rayCastResultOnInputArea.worldPosition, ReferencedGraph.dynamicNodeRef);

				//Pamatame si node, nad ktorym sa prave cursor nachadza
				if (currentNodeUnderCursor != nodeUnderCursor)
				{
					currentNodeUnderCursor = nodeUnderCursor;

					if (inCollision)
					{
						resolveCollision();
					}
					else 
					{
						TryFindNewPath();
					}
						
				}

				if (previousPath != null)
				{
					if (!inCollision)
					{
						Vector3 axis = rayCastResultOnInputArea.worldPosition - transform.position;

						float speedToSet = speed * speedCurve.Evaluate(Mathf.Clamp01(axis.sqrMagnitude / maxSQRDistanceMove));

						lastSpeed = speedToSet;

						//Ide k dalsiemu nodu
						rigidBody.MovePosition(Vector3.MoveTowards(transform.position, m_nodeWeAreMovingTowards.transform.position, speedToSet));

						//Dosiahol node
						if (transform.position == m_nodeWeAreMovingTowards.transform.position)
						{
							ObjectIsOnThisNode = m_nodeWeAreMovingTowards;
							finishGraph();
							TryFindNewPath();
						}
					}
					else
					{
						stopObject(false);
					}
				}
			}
			else if (inSnap && !inCollision)
			{
				if (previousPath != null)
				{
					Vector3 axis = m_nodeWeAreMovingTowards.transform.position - transform.position;

					float speedToSet = snapSpeed * snapSpeedCurve.Evaluate(Mathf.Clamp01(axis.sqrMagnitude / snapDistance));

					lastSpeed = speedToSet;

					//Ide k dalsiemu nodu
					rigidBody.MovePosition(Vector3.MoveTowards(transform.position, m_nodeWeAreMovingTowards.transform.position, speedToSet));

					//Dosiahol node
					if (transform.position == m_nodeWeAreMovingTowards.transform.position)
					{
						ObjectIsOnThisNode = m_nodeWeAreMovingTowards;
						finishGraph();
						callEndSnap();
					}
				}
			}
			else
			{
				// Neither dragging nor snapping, or snapping blocked by a collision: the collision
				// flag is cleared and the target falls back to the current node.
				inCollision = false;
				m_nodeWeAreMovingTowards = ObjectIsOnThisNode;
			}

		}


		// Začiatok: Prime riadenia objektu od Playera ( podedene z InputActioObject triedy )

		protected override void InitializePotentialDrag(PointerEventData eventData)
		{
			base.InitializePotentialDrag(eventData);

			callEndSnap();
			stopObject();


			initPotenzialDragVector = rayCastResultOnInputArea.worldPosition - rigidBody.position;
		}

		void resolveCollision()
		{
			Dijkstra.Node StartNode = null;
			Dijkstra.Node node_nearDynamicNode = null;

			//Ak spletam to na vzdialenejsom node, tak start je ten node
			if (ReferencedGraph.nodes.Contains(ReferencedGraph.dynamicNodeRef))
			{
				StartNode = ReferencedGraph.dynamicNodeRef;
				node_nearDynamicNode = ObjectIsOnThisNode;
			}
			else
			{
				StartNode = ObjectIsOnThisNode;
				node_nearDynamicNode = m_nodeWeAreMovingTowards;
			}

			Dijkstra.Path _path = ReferencedGraph.GetShortestPath(StartNode, currentNodeUnderCursor, StartNode);

			//Ak nasla cestu, je to cesta z v.node -----> callCollisionObj
			if (_path.nodes.Count > 1)
			{
				if (ReferencedGraph.nodes.Contains(ReferencedGraph.dynamicNodeRef))
				{
					// From mid-edge, we may only move on if the route goes back to the node we
					// came from.
					if (_path.nodes[1] == node_nearDynamicNode)
					{
						inCollision = false;
						StartFolloPath(_path);
					}
				}
				else if (_path.nodes[1] != node_nearDynamicNode)
				{
					inCollision = false;
					StartFolloPath(_path);
				}
			}
			//Ak nenašla cestu na vecniek node -------> dynamic node, pohyb sa zastavi podla posl. referencovaneho v.node
			else
			{
				inCollision = false;
				// No route: keeps the empty path and stays on the last node we reached.
				previousPath = _path;
				m_nodeWeAreMovingTowards = ObjectIsOnThisNode;
			}
		}

		protected override void PointerUp(PointerEventData eventData)
		{
			base.PointerUp(eventData);

			initPotenzialDragVector = GeneralMath.VECTOR3_ZERO;

			// Releasing during a collision drops the blocked target so the snap goes back to the
			// current node.
			if (inCollision)
			{
				inCollision = false;
				m_nodeWeAreMovingTowards = ObjectIsOnThisNode;
			}

			if (previousPath != null)
			{
				callStartSnap();
			}
			else
			{
				// Without a path a snap is started and ended at once, so the start and end snap
				// calls still come in pairs.
				callStartSnap();
				callEndSnap();
			}
		}


		public override void stopObject(bool sleepRigidBody = false)
		{
			rigidBody.velocity = GeneralMath.VECTOR3_ZERO;
			rigidBody.angularVelocity = GeneralMath.VECTOR3_ZERO;
			lastSpeed = 0;

			base.stopObject(sleepRigidBody);
		}

	}
}
