/*
 * Throws a burst of caltrop traps: each call spawns m_amount traps, one per frame, at m_startPos,
 * passing this transform to SpawnTrap, and gives each one an impulse in a random direction.
 */
using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class CaltropSpawner : TrapSpawner
	{
		[SerializeField]
		private int m_amount = 3;

		public override void ThrowTrap(bool homing = false, Transform target = null)
		{
			StartCoroutine(spawnCaltrops());
		}

		private IEnumerator spawnCaltrops()
		{
			for (int i = 0; i < m_amount; i++)
			{
				ISpawnable trap = SpawnTrap(m_startPos, transform);

				if (trap != null)
				{
					// insideUnitSphere returns a vector of length up to 1, so the impulse ranges
					// from zero up to m_startForce.
					Vector3 direction = Random.insideUnitSphere;
					if (((BaseObject)trap).GetComponent<Rigidbody>() != null)
					{
						((BaseObject)trap).GetComponent<Rigidbody>().AddForce(direction * m_startForce, ForceMode.Impulse);
					}
				}

				yield return new WaitForEndOfFrame();
			}
		}
	}
}
