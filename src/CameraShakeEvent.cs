/*
 * When triggered, asks the CameraController singleton to shake with the serialized magnitude,
 * speed and duration; the collider and sender are ignored.
 */
using UnityEngine;

namespace Sellaren
{
	public class CameraShakeEvent : TriggerEvent
	{
		[SerializeField]
		private float m_magnitude;

		[SerializeField]
		private float m_speed;

		[SerializeField]
		private float m_duration;


		public override void Trigger(Collider collider, GameObject sender)
		{
			CameraController.Instance.Shake( m_magnitude, m_speed, m_duration );
		}
	}
}
