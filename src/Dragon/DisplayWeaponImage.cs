/*
 * Waits until player progress is loaded, then looks up the inventory weapon whose stats match the
 * serialized weapon type. If progress is already ready on enable it initialises at once; otherwise
 * it subscribes to the load-complete event and unsubscribes when that event fires or the object is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Sellaren.Dragon
{
	public class DisplayWeaponImage : MonoBehaviour
	{
		[SerializeField] private PlayerWeaponType m_weaponType;
		[SerializeField] private PlayerInventoryAsset m_playerInventory = null;

		[SerializeField] private Animator m_animator = null;
		[SerializeField] private Image m_image = null;

		private void OnEnable()
		{
			if (DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady())
			{
				Initialise();
			}
			else
			{
				DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += OnProgressLoadComplete;
			}
		}

		private void OnProgressLoadComplete()
		{
			DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= OnProgressLoadComplete;
			Initialise();
		}

		private void Initialise()
		{
			GetWeapon();
		}

		private void OnDestroy()
		{
			if (DragonGlobalAccessor.DragonGame != null)
			{
				DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= OnProgressLoadComplete;
			}
		}

		/// <summary>
		/// Returns the first entry in currentWeapons whose weaponType matches, or null when none
		/// match or the array is empty.
		/// </summary>
		private Weapon GetWeapon()
		{
			for (int index = 0; index < m_playerInventory.currentWeapons.Length; index++)
			{
				if (m_playerInventory.currentWeapons[index].Stats.weaponType == m_weaponType)
				{
					return m_playerInventory.currentWeapons[index];
				}
			}

			return null;
		}
	}
}
