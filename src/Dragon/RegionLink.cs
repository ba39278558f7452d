using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// A passage between two region anchors. The constraint decides in which directions it can be
	/// travelled; anchors are told about the linker through this link.
	/// </summary>
	public class RegionLink : MonoBehaviour
	{
		public enum LinkConstraint
		{
			Bidirectional,
			AToB,
			BToA,
			Locked
		}

		[SerializeField] private TriggerRegionLinkEvent m_anchorA;
		[SerializeField] private TriggerRegionLinkEvent m_anchorB;
		[SerializeField] private LinkConstraint m_constraint = LinkConstraint.Bidirectional;

		public TriggerRegionLinkEvent AnchorA { get { return m_anchorA; } }
		public TriggerRegionLinkEvent AnchorB { get { return m_anchorB; } }

		public LinkConstraint Constraint
		{
			get { return m_constraint; }
			set { m_constraint = value; }
		}

		public bool Contains(TriggerRegionLinkEvent anchor)
		{
			return anchor != null && (m_anchorA == anchor || m_anchorB == anchor);
		}

		/// <summary>
		/// True when the link may be travelled starting from the given anchor. An anchor that is
		/// not part of this link never validates.
		/// </summary>
		public bool ValidateLink(TriggerRegionLinkEvent anchorFrom)
		{
			if (!Contains(anchorFrom))
			{
				return false;
			}

			switch (m_constraint)
			{
				case LinkConstraint.Bidirectional:
					return true;
				case LinkConstraint.AToB:
					return anchorFrom == m_anchorA;
				case LinkConstraint.BToA:
					return anchorFrom == m_anchorB;
				default:
					return false;
			}
		}

		/// <summary>
		/// The number of this link's anchors that still have no linker, so the number of
		/// registrations RegisterLinker would make.
		/// </summary>
		public int GetPropogationCount()
		{
			int count = 0;
			if (m_anchorA != null && m_anchorA.CanPropogateLinker) { count++; }
			if (m_anchorB != null && m_anchorB.CanPropogateLinker) { count++; }
			return count;
		}

		/// <summary>
		/// Hands the linker to both anchors and returns how many of them took it.
		/// </summary>
		public int RegisterLinker(RegionLinker linker)
		{
			int count = 0;
			if (m_anchorA != null) { count += m_anchorA.RegisterLinker(linker); }
			if (m_anchorB != null) { count += m_anchorB.RegisterLinker(linker); }
			return count;
		}
	}
}
