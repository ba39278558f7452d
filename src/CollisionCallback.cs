/*
 * Forwards the collision enter and exit events Unity sends to this object to each serialized
 * receiver, cast to ICollisionCallbackInterface, in array order.
 */
using UnityEngine;


namespace  Sellaren
{
	public class CollisionCallback : MonoBehaviour
	{
		[SerializeField]
		private MonoBehaviour[] m_receivers;

		void OnCollisionEnter(Collision collider) {
			for (int i = 0; i < m_receivers.Length; i++) {
				(m_receivers[i] as ICollisionCallbackInterface).OnCollisionEnter(collider);
			}
		}

		void OnCollisionExit(Collision collider) {
			for (int i = 0; i < m_receivers.Length; i++) {
				(m_receivers[i] as ICollisionCallbackInterface).OnCollisionExit(collider);
			}
		}
	}
}
