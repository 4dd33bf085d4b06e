/*
 * Stores a graph node's one-way neighbour links, which the shortest-path search and the path
 * length bake both read.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Dijkstra{
	public class Node : MonoBehaviour {
		[SerializeField] protected List<Node> m_Connections = new List<Node>();
		public virtual List<Node> connections{ get{ return m_Connections; }}
		public Node this[int index]{ get{ return m_Connections[index]; }}

		/// <summary>
		/// Drops duplicate links whenever the Inspector edits the list.
		/// </summary>
		private void OnValidate(){ m_Connections = m_Connections.Distinct().ToList(); }
	}
}
