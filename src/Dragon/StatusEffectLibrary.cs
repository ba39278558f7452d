/*
 * Maps each StatusEffect to an asset by its numeric value, so the list order must follow the enum;
 * a value past the end of the list throws.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class StatusEffectLibrary : MonoBehaviour
	{
		[SerializeField]
		private List<StatusEffectData> m_dataLibrary;

		public StatusEffectData GetData(StatusEffect effect)
		{
			return m_dataLibrary[(int)effect];
		}
	}
}
