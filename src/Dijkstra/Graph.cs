using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using FENTATRA.House.Core.InputControl;

namespace Dijkstra{
	public class Graph : MonoBehaviour{
		[HideInInspector] public Node dynamicNodeRef;		// ref to temporary node which gets saved for surface where i am gettting off, and destroyed after i start go one new way
		[SerializeField] public bool createDynamicNodeRef = false;
		[SerializeField] protected List<SnapLinearPathMovementActionObject> OccupiedNodes = new List<SnapLinearPathMovementActionObject>();	// seznam pozic, na nichz se nachazi agenti
		private List<Node> OccupiedNodesN = new List<Node>();												// seznam pozic Nodes, na nichz se nachazi agenti
		private List<Node> unvisited = new List<Node>();
		private Dictionary<Node, Node> previous = new Dictionary<Node, Node>();
		private Dictionary<Node, float> distances = new Dictionary<Node, float>(); 
		[SerializeField] protected List<Node> m_Nodes = new List<Node>();

		public virtual List<Node> nodes { get { return m_Nodes; } }

		/// <summary>
		/// The temporary child node is created only when the flag is set, otherwise dynamicNodeRef
		/// stays null.
		/// </summary>
		private void Awake(){
			if(createDynamicNodeRef){	// vypnout pro privilegovaneho agenta, GHOST
				GameObject HERE = new GameObject ("TMP_DynamicNode");
				HERE.transform.SetParent (transform);		// rodic nodeTemporary je grafMain
				dynamicNodeRef = HERE.AddComponent<Node> ();
			}
		}

		/// <summary>
		/// Dijkstra over m_Nodes where nodes occupied by agents are impassable. Null start or end
		/// throws, and start equal to end gives a one-node path. If end cannot be reached, the
		/// result leads to the reachable node nearest to end instead.
		/// </summary>
		public virtual Path GetShortestPath(Node start, Node end, Node nodeIAmOn){
			if(start == null || end == null){
				throw new System.ArgumentNullException();
			}
			Path path = new Path(); 
			if(start == end){
				path.nodes.Add(start);
				return path;
			}
			// These collections are fields shared by every call, so each search starts by clearing
			// them.
			unvisited.Clear();
			previous.Clear();
			distances.Clear();
			OccupiedNodesN.Clear ();

			foreach(SnapLinearPathMovementActionObject occupation in OccupiedNodes){		// seznam nodu, na ktery agenti stoji, omezeni pohybu
				Node occNode = occupation.WhatNodeAmIOn ();
				// The node the caller stands on is never counted as occupied, even when an agent
				// reports it.
				if (occNode != nodeIAmOn) {							// pokud se nachazim prave na agentovi, node nenahazuj do obsazych, mohl bych se podivat skrz sebe
					OccupiedNodesN.Add (occNode);
				}
			}

			for (int i = 0; i < m_Nodes.Count; i++){
				Node node = m_Nodes [i]; 
				if (OccupiedNodesN.Contains (node)) {
					continue;
				}
				unvisited.Add(node);
				distances.Add(node, float.MaxValue); 
			}
			distances[start] = 0; 
			while(unvisited.Count != 0){  
				// I can't use the SortedList, because two nodes can have the same distance (a key in the sorted list) 
				unvisited = unvisited.OrderBy(node => distances[node]).ToList(); 
				Node nearestNode = unvisited[0]; 
				unvisited.Remove(nearestNode);
				// Once end is taken from the list its distance is final, so the search stops here.
				if(nearestNode == end){ 
					ConstructShortestPath(nearestNode, path);
					break; 
				}
				for (int i = 0; i < nearestNode.connections.Count; i++) {
					var neighbor = nearestNode.connections [i]; 
					// Occupied nodes get no distance entry, so skipping them here also keeps the
					// lookup below from failing. Every other neighbor must be in m_Nodes.
					if (OccupiedNodesN.Contains (neighbor)) {
						continue;
					}
					float length = Vector3.Distance (nearestNode.transform.position, neighbor.transform.position);
					var alt = distances [nearestNode] + length;
					if (alt < distances [neighbor]) {
						distances [neighbor] = alt;
						previous [neighbor] = nearestNode;
					}
				}
			}
			// Fewer than two nodes means end was not reached. The fallback picks the node with a
			// finite distance that lies closest to end in a straight line, which may be start
			// itself.
			if (path.nodes.Count < 2) {				// if I don't have any connections I make sure that I can connect to the closest one
				Node availableClosestNode = m_Nodes.Where(node => distances.ContainsKey(node) && distances[node] != float.MaxValue)				// node possible to go
					.OrderBy(node => Vector3.Distance (node.transform.position, end.transform.position)).FirstOrDefault();						// closest one	
				if (availableClosestNode != null) {
					path.nodes.Clear ();
					ConstructShortestPath(availableClosestNode, path);
				}
			}
			path.Bake();
			return path;
		}

		/// <summary>
		/// Walks back through previous until a node with no predecessor, which is start. Inserting
		/// at index zero leaves the path ordered from start to end.
		/// </summary>
		private void ConstructShortestPath(Node end, Path path){ 
			var current = end;
			while(previous.ContainsKey(current)){
				path.nodes.Insert(0, current);
				current = previous[current];
			}
			path.nodes.Insert(0, current);
		}
				
		/// <summary>
		/// Squared distances are compared to avoid square roots. Returns null when there is no node
		/// other than excludeNode.
		/// </summary>
		public Node GetClosestGameobjectNode(Vector3 position, Node excludeNode = null) {
			Node closestNode = null;
			float closestDistanceSqr = Mathf.Infinity;
			Vector3 currentPosition = position;
			foreach(Node whatNode in m_Nodes) {
				if (whatNode != excludeNode) {
					Vector3 directionToTarget = whatNode.transform.position - currentPosition;
					float dSqrToTarget = directionToTarget.sqrMagnitude;
					if(dSqrToTarget < closestDistanceSqr) {
						closestDistanceSqr = dSqrToTarget;
						closestNode = whatNode;
					}
				}
			}
			return closestNode;
		}
	}
}
