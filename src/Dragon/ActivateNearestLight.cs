/*
 * Keeps track of the nearest light among colliders passed to CheckForCurrentLight and edits light
 * culling masks. A light that becomes the nearest so far gains the Player layer bit, and a new
 * light that is farther than the stored one loses it. Distances are squared and measured from this
 * object's position.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	//Activate/Deactivate the player layer in the culling mask of lights depending on which one is the nearest light
	public class ActivateNearestLight : MonoBehaviour
	{
		Light m_currentNearestLight;
		float m_currentDistance;

		int m_notPlayerLayer;
		int m_playerLayer;
		void Awake()
		{
			m_currentNearestLight = null;
			m_currentDistance = float.MaxValue;

			// Single-bit mask for the Player layer; its complement clears only that bit when
			// combined with &=.
			m_playerLayer = 1 << LayerMask.NameToLayer("Player");
			m_notPlayerLayer = ~m_playerLayer;
		}

		void CheckForCurrentLight(Collider other)
		{
			Light light = other.GetComponent<Light>();
			if (light != null && light != m_currentNearestLight)
			{
				float lightDistance = Vector3.SqrMagnitude(transform.position - other.transform.position);

				if (m_currentNearestLight != null)
				{
					if (lightDistance < m_currentDistance)
					{
						m_currentDistance = lightDistance;
						m_currentNearestLight = light;
						m_currentNearestLight.cullingMask |= m_playerLayer;
					}
					else
					{
						light.cullingMask &= m_notPlayerLayer;
					}
				}
				else
				{
					m_currentDistance = lightDistance;
					m_currentNearestLight = light;
					m_currentNearestLight.cullingMask |= m_playerLayer;
				}
			}
		}

		void OnTriggerEnter(Collider other)
		{
		}

		void OnTriggerStay(Collider other)
		{
		}

		void OnTriggerExit(Collider other)
		{
		}
	}
}
