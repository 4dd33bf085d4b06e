/*
 * Holds an ordered route of nodes and its baked length; the node list is filled first, then Bake
 * sums the link distances between them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Dijkstra{

	public class Path{
		protected float m_Length;
		protected List<Node> m_Nodes = new List<Node>();
		public virtual List<Node> nodes{ get{ return m_Nodes; }}
		public virtual float length{ get{ return m_Length; }}

		public virtual void Bake(){
			List<Node> addedNodes = new List<Node>();
			m_Length = 0;
			for(int i = 0; i < m_Nodes.Count; i++){
				Node node = m_Nodes[i];
				for(int n = 0; n < node.connections.Count; n++){
					Node next = node.connections[n];
					// A link is counted only when its target is on the path and not yet processed,
					// so a two-way pair is summed once; links between non-adjacent path nodes also
					// add.
					if(m_Nodes.Contains(next) == true && addedNodes.Contains(next) == false){
						m_Length += Vector3.Distance(node.transform.position, next.transform.position);
					}
				}
				addedNodes.Add(node);
			}
		}

		public override string ToString(){
			return string.Format("Nodes: {0}\nLength: {1}"
				, string.Join(", ", nodes.Select(node => node.name).ToArray())
				, length);
		}

		/// <summary>
		/// Compares node by node in order, so the same nodes in another order count as different.
		/// </summary>
		public bool IsTheSameAs(Path otherPath){
			if ( this.m_Nodes.Count != otherPath.m_Nodes.Count) {
				return false;
			}
			for ( int i = 0 ; i < m_Nodes.Count ; i++){
				if ( this.m_Nodes[i] != otherPath.m_Nodes[i]) {
					return false;
				}
			}
			return true;
		}
	}
}
