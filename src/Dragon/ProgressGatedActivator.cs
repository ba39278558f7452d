/*
 * Shows or hides target objects according to the player's last completed objective. This happens
 * when a given Region activates or when this component is enabled, depending on the m_trigger
 * flags. If progress is not loaded yet, ProcessTargets is subscribed to the game's load-complete
 * event and unsubscribes itself once it runs with progress ready.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class ProgressGatedActivator : MonoBehaviour
	{
		[SerializeField]
		private Region m_region;

		[SerializeField]
		private ProgressGatedActivatorTarget[] m_targets;

		[SerializeField]
		private ActivatorTrigger m_trigger = ActivatorTrigger.OnRegionActivate;

		private void Awake()
		{
			if (ValidTrigger(ActivatorTrigger.OnRegionActivate))
			{
				// With the region-activation trigger set, a missing region or an empty target list
				// means nothing could ever happen, so the object destroys itself.
				if (m_region == null || m_targets.Length == 0)
				{
					Debug.LogError(string.Format("ProgressGatedActivator \"{0}\" was pointless and has been removed.", base.gameObject.name));
					UnityEngine.Object.Destroy(base.gameObject);
				}
				else
				{
					RegionManager.Instance.OnRegionActivated += OnRegionActivated;
				}
			}
		}

		private void CheckForProgressAndProcess()
		{
			if (DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady())
			{
				ProcessTargets();
			}
			else
			{
				DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += ProcessTargets;
			}
		}

		private void OnDestroy()
		{
			if (RegionManager.Instance != null && ValidTrigger(ActivatorTrigger.OnRegionActivate))
			{
				RegionManager.Instance.OnRegionActivated -= OnRegionActivated;
			}
			if (DragonGlobalAccessor.DragonGame != null)
			{
				DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= ProcessTargets;
			}
		}

		private void OnEnable()
		{
			if (ValidTrigger(ActivatorTrigger.OnEnabled))
			{
				CheckForProgressAndProcess();
			}
		}

		private void OnRegionActivated(Region region)
		{
			if (ValidTrigger(ActivatorTrigger.OnRegionActivate) && region == m_region)
			{
				ProcessTargets();
			}
		}

		private void ProcessTargets()
		{
			if (DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady())
			{
				DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= ProcessTargets;
				int objective = (int)DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted();
				for (int i = 0; i < m_targets.Length; i++)
				{
					m_targets[i].Validate(base.gameObject, objective);
				}
			}
		}

		private bool ValidTrigger(ActivatorTrigger trigger)
		{
			// Flag test that is true only if every bit of trigger is set in m_trigger, so one
			// component can react to both triggers.
			return (m_trigger & trigger) == trigger;
		}
	}
}
