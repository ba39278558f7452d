using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// A grid of nodes that movable blocks slide along. The grid starts at this object's origin
	/// and runs along its local x and z axes, one node every m_nodeSize units. Blocks find the
	/// track through its trigger collider.
	/// </summary>
	public class MoveTrack : MonoBehaviour
	{
		[SerializeField] private int m_width = 1;
		[SerializeField] private int m_length = 1;
		[SerializeField] private float m_nodeSize = 2f;
		[SerializeField] private float m_moveSpeed = 1f;

		private MoveTrackNode[,] m_nodes;

		private void Awake()
		{
			BuildNodes();
		}

		private void BuildNodes()
		{
			m_nodes = new MoveTrackNode[Mathf.Max(0, m_width), Mathf.Max(0, m_length)];
			for (int x = 0; x < m_nodes.GetLength(0); x++)
			{
				for (int z = 0; z < m_nodes.GetLength(1); z++)
				{
					m_nodes[x, z] = new MoveTrackNode(this, x, z);
				}
			}

			// Each tile sits on the node nearest to it.
			MoveTrackTile[] tiles = GetComponentsInChildren<MoveTrackTile>(true);
			for (int i = 0; i < tiles.Length; i++)
			{
				MoveTrackNode node = GetNodeAtPosition(GetTrackPositionFromWorldPosition(tiles[i].transform.position));
				if (node != null)
				{
					node.Tile = tiles[i];
					tiles[i].Node = node;
				}
			}
		}

		public float GetMoveSpeed()
		{
			return m_moveSpeed;
		}

		/// <summary>
		/// Grid coordinates of the node nearest to a world position, with y always 0.
		/// </summary>
		public Vector3 GetTrackPositionFromWorldPosition(Vector3 worldPosition)
		{
			Vector3 local = transform.InverseTransformPoint(worldPosition) / m_nodeSize;
			return new Vector3(Mathf.Round(local.x), 0f, Mathf.Round(local.z));
		}

		public Vector3 GetWorldPositionFromTrackPosition(Vector3 trackPosition)
		{
			return transform.TransformPoint(new Vector3(trackPosition.x, 0f, trackPosition.z) * m_nodeSize);
		}

		/// <summary>
		/// Null when the position lies outside the grid.
		/// </summary>
		public MoveTrackNode GetNodeAtPosition(Vector3 trackPosition)
		{
			if (m_nodes == null)
			{
				BuildNodes();
			}

			int x = Mathf.RoundToInt(trackPosition.x);
			int z = Mathf.RoundToInt(trackPosition.z);
			if (x < 0 || z < 0 || x >= m_nodes.GetLength(0) || z >= m_nodes.GetLength(1))
			{
				return null;
			}
			return m_nodes[x, z];
		}

		/// <summary>
		/// The neighbour of a node one step along a world direction. Returns null at the edge of
		/// the grid, when another block holds the neighbour, or when its element is not one the
		/// block may traverse. Nodes without an element are always traversable.
		/// </summary>
		public MoveTrackNode GetNode(MoveTrackNode from, Vector3 direction, NodeElementalType traversableNodes)
		{
			if (from == null)
			{
				return null;
			}

			Vector3 step = transform.InverseTransformDirection(direction);
			Vector3 target = from.TrackPosition + new Vector3(Mathf.Round(step.x), 0f, Mathf.Round(step.z));
			MoveTrackNode node = GetNodeAtPosition(target);

			if (node == null || node == from || (node.IsOccupied && node.Occupant != from.Occupant))
			{
				return null;
			}

			NodeElementalType element = node.CurrentElement;
			if (element != NodeElementalType.None && (traversableNodes & element) != element)
			{
				return null;
			}

			return node;
		}

		/// <summary>
		/// Sets every node of the track to the same elemental state, for example to thaw or
		/// refreeze a whole ice track.
		/// </summary>
		public void SetTrackState(ElementalState state)
		{
			if (m_nodes == null)
			{
				BuildNodes();
			}

			foreach (MoveTrackNode node in m_nodes)
			{
				node.CurrentState = state;
			}
		}
	}
}
