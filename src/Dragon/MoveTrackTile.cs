using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// The surface of one MoveTrack node. Elemental blocks resting on an ice tile change its state
	/// through the game's projectile and block interaction matrix.
	/// </summary>
	public class MoveTrackTile : MonoBehaviour
	{
		[SerializeField] private NodeElementalType m_element = NodeElementalType.None;

		private MoveTrackNode m_node;
		private ElementInteractionHandler m_interactionHandler;

		public NodeElementalType Element { get { return m_element; } }

		public MoveTrackNode Node
		{
			get { return m_node; }
			set { m_node = value; }
		}

		public void HandleInteraction(ElementalType element)
		{
			if (m_node == null || m_element != NodeElementalType.Ice)
			{
				return;
			}

			if (m_interactionHandler == null)
			{
				m_interactionHandler = new ElementInteractionHandler(DragonGlobalAccessor.DragonGame.ProjectileBlockInteractionMatrix);
				m_interactionHandler.OnInteractionHandled += OnInteractionHandled;
			}

			m_interactionHandler.ProcessInteraction(ElementalType.Ice, element);
		}

		private void OnInteractionHandled(ElementalState newState)
		{
			m_node.CurrentState = newState;
		}
	}
}
