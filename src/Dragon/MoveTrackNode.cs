using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// One cell of a MoveTrack. A node holds at most one movable block; its element comes from the
	/// tile placed on it, and its state can be changed by the track or by the tile.
	/// </summary>
	public class MoveTrackNode
	{
		private readonly MoveTrack m_track;
		private readonly int m_x;
		private readonly int m_z;
		private MoveTrackTile m_tile;
		private MovableBlock m_occupant;
		private ElementalState m_state = ElementalState.Standard;

		public MoveTrackNode(MoveTrack track, int x, int z)
		{
			m_track = track;
			m_x = x;
			m_z = z;
		}

		public Vector3 TrackPosition { get { return new Vector3(m_x, 0f, m_z); } }
		public Vector3 WorldPosition { get { return m_track.GetWorldPositionFromTrackPosition(TrackPosition); } }

		public MoveTrackTile Tile
		{
			get { return m_tile; }
			set { m_tile = value; }
		}

		public NodeElementalType CurrentElement
		{
			get { return m_tile != null ? m_tile.Element : NodeElementalType.None; }
		}

		public ElementalState CurrentState
		{
			get { return m_state; }
			set { m_state = value; }
		}

		public MovableBlock Occupant { get { return m_occupant; } }
		public bool IsOccupied { get { return m_occupant != null; } }

		public void Occupy(MovableBlock block)
		{
			m_occupant = block;
		}

		/// <summary>
		/// Only the block that holds the node can release it.
		/// </summary>
		public void Vacate(MovableBlock block)
		{
			if (m_occupant == block)
			{
				m_occupant = null;
			}
		}
	}
}
