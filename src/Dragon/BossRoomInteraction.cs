using System.Collections.Generic;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Base of the things in a boss room that act on the spawned bosses, such as boulders, icicles,
	/// chains and paths. BossRoomInteractions hands each spawned boss over through addBoss and
	/// fires Trigger by index.
	/// </summary>
	public abstract class BossRoomInteraction : BaseObject
	{
		/// <summary>
		/// The exploration character that plays the scribbler in a boss room; the other one is
		/// the patch.
		/// </summary>
		protected static class eScribblerPatchFSM
		{
			public const ExplorationCharacterType PLAYER = ExplorationCharacterType.Human;
		}

		protected List<AIStateMachineBodyEnemy> m_Bossspawnables = new List<AIStateMachineBodyEnemy>();

		public abstract void Trigger();

		/// <summary>
		/// A boss is kept once; bosses destroyed since they were added are dropped here.
		/// </summary>
		public void addBoss(AIStateMachineBodyEnemy boss)
		{
			m_Bossspawnables.RemoveAll(x => x == null);

			if (boss != null && !m_Bossspawnables.Contains(boss))
			{
				m_Bossspawnables.Add(boss);
			}
		}
	}
}
