/*
 * Limits how many point lights are on near the player. Lights are spread across at most
 * refreshTime / Time.fixedDeltaTime batches. Each Update checks only one batch, switching its
 * lights by distance, then moves the cursor on and wraps it to zero. m_numPointLightsOn is
 * adjusted at every switch; when it exceeds maxPointLightsOn, the farthest lights are turned off
 * at once before the batch check. Init must run after the public settings are set and before any
 * registration.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Sellaren {

	public class PointLightsSwitcher {
		
		public int maxPointLightsOn = 4;
		public int pointLightsFadeTime = 2;
		public int refreshTime = 1;
		
		private List<List<PointLight>> m_pointLightBatches;
		private int m_numAvailableBatches;
		private float m_activationRadius = 100;
		private float m_sqrActivationRadius;
		private int m_batchToUpdate;
		private int m_numPointLightsOn;

		private Vector3 m_playerPosition;

		//We use this GC from preventing from having to allocating a new list every update call.
		private static List<PointLight> s_pointLightsToTurnOn;

		public PointLightsSwitcher () {
			// Only the first instance creates the shared list.
			if (s_pointLightsToTurnOn == null) {
				s_pointLightsToTurnOn = new List<PointLight> ();
			}

			m_sqrActivationRadius = m_activationRadius * m_activationRadius;
		}

		public float activationRadius {
			get { return m_activationRadius; }
			set {
				m_activationRadius = value;
				m_sqrActivationRadius = value * value;
			}
		}

		public void Init () {
			m_pointLightBatches = new List<List<PointLight>> ();
			// With refreshTime 1 and a fixed step of 0.25 s this gives 4 batches; a result of 0
			// makes every registration be dropped.
			m_numAvailableBatches = (int)(refreshTime / Time.fixedDeltaTime);
			m_batchToUpdate = 0;
			m_numPointLightsOn = 0;
		}
		
		public void RegisterPointLight (PointLight pointLight) {
			var availableBatch = FindFirstAvailableBatch ();
			if (availableBatch == null) {
				return;
			}
			availableBatch.Add (pointLight);
			pointLight.fadeTime = pointLightsFadeTime;
			// Counts lights that were already on when they registered.
			m_numPointLightsOn += pointLight.isOn ? 1 : 0;
		}

		public void UnregisterPointLight (PointLight pointLight) {
			var numBatches = m_pointLightBatches.Count;
			for (int i = 0; i < numBatches; i++) {
				var batchCount = m_pointLightBatches[i].Count;
				for (int j = 0; j < batchCount; j++) {
					if (m_pointLightBatches[i][j] == pointLight) {
						m_pointLightBatches[i].RemoveAt (j);
						// Only the first match is removed, and the count is corrected if that
						// light was on.
						m_numPointLightsOn -= pointLight.isOn ? 1 : 0;
						return;
					}
				}
			}
		}

		public void RestartPointLightsUpdate () {
			m_batchToUpdate = 0;
		}

		public void Update (Vector3 playerPosition) {
			m_playerPosition = playerPosition;
			if (m_numPointLightsOn > maxPointLightsOn) {
				TurnOffMoreDistantPointLights ();
			}
			// The cursor can run past the number of existing batches; those calls update no
			// lights.
			if (m_batchToUpdate < m_pointLightBatches.Count) {
				UpdateCurrentBatch ();
			}
			// With 4 batches the cursor goes 0, 1, 2, 3, 0.
			m_batchToUpdate = m_batchToUpdate == m_numAvailableBatches - 1 ? 0 : m_batchToUpdate + 1;
		}

		private List<PointLight> FindFirstAvailableBatch () {
			if (m_numAvailableBatches == 0) {
				return null;
			}
			if (m_pointLightBatches.Count == 0) {
				var pointLightBatch = new List<PointLight> ();
				m_pointLightBatches.Add (pointLightBatch);
				return pointLightBatch;
			}
			// Picks the earliest batch with the fewest lights, but opens a new batch while the
			// smallest is non-empty and the cap allows: with a cap of 4, the first four lights
			// each get their own batch and the fifth joins batch 0.
			var minBatch = m_pointLightBatches[0];
			var minCount = minBatch.Count;
			var numBatches = m_pointLightBatches.Count;
			for (int i = 0; i < numBatches; i++) {
				if (m_pointLightBatches[i].Count < minCount) {
					minBatch = m_pointLightBatches[i];
					minCount = minBatch.Count;
				}
			}
			if (minBatch.Count > 0 && m_pointLightBatches.Count < m_numAvailableBatches) {
				var pointLightBatch = new List<PointLight> ();
				m_pointLightBatches.Add (pointLightBatch);
				return pointLightBatch;
			}

			return minBatch;
		}

		private void TurnOffMoreDistantPointLights () {
			var pointLightsOn = new List<PointLight> ();
			var numBatches = m_pointLightBatches.Count;
			for (int i = 0; i < numBatches; i++) {
				var batchCount = m_pointLightBatches[i].Count;
				for (int j = 0; j < batchCount; j++) {
					if (m_pointLightBatches[i][j].isOn) {
						pointLightsOn.Add (m_pointLightBatches[i][j]);
					}
				}
			}

			// Sorts farthest first so the loop below turns off the most distant lights: with 6 on
			// and a cap of 4, the two farthest go off.
			pointLightsOn.Sort (
				(a, b) =>
				{
					var distA = (a.transform.position - m_playerPosition).sqrMagnitude;
					var distB = (b.transform.position - m_playerPosition).sqrMagnitude;
					if (distA > distB) {
						return -1;
					} else if (distA < distB) {
						return 1;
					} else {
						return 0;
					}
				}
			);

			var numLightsToTurnOff = m_numPointLightsOn - maxPointLightsOn;
			// Bounded by how many lights are actually found on.
			numLightsToTurnOff = System.Math.Min (numLightsToTurnOff, pointLightsOn.Count);
			for (int i = 0; i < numLightsToTurnOff; i++) {
				pointLightsOn[i].TurnOffImmediately ();
				m_numPointLightsOn--;
			}
		}

		private void UpdateCurrentBatch () {
			var batchCount = m_pointLightBatches[m_batchToUpdate].Count;
			for (int i = 0; i < batchCount; i++) {
				var pointLight = m_pointLightBatches[m_batchToUpdate][i];
				var sqrDistance = (pointLight.transform.position - m_playerPosition).sqrMagnitude;
				// Squared distances avoid a square root; the radius was squared when it was set.
				var shouldBeOn = sqrDistance <= m_sqrActivationRadius;
				if (!shouldBeOn && pointLight.isOn) {
					pointLight.TurnOffWithFading ();
					m_numPointLightsOn--;
				}
			
				if (shouldBeOn && !pointLight.isOn) {
					// Lights to turn on are collected first, so lights turned off in this batch
					// free room under the cap.
					s_pointLightsToTurnOn.Add (pointLight);
				}
			}
		
			var numLightToTurnOn = s_pointLightsToTurnOn.Count;
			// Stops once the cap is reached; the remaining lights wait for this batch's next turn.
			for (int i = 0; i < numLightToTurnOn && m_numPointLightsOn < maxPointLightsOn; i++) {
				s_pointLightsToTurnOn[i].TurnOnWithFading ();
				m_numPointLightsOn++;
			}
			s_pointLightsToTurnOn.Clear ();
		}
	}
}
