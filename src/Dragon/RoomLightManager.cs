using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Holds a room's lights and interactives and whether they are active
	/// </summary>
	public class RoomLightManager : BaseObject
	{
		[SerializeField]
		private List<Light> m_lights;
		[SerializeField]
		private List<Light> m_bakedLights;
		[SerializeField]
		private GameObject m_interactives;
		/// <summary>
		/// These are public fields that other code toggles directly.
		/// </summary>
		public bool m_lightsActive = true;
		public bool m_interactivesActive = true;

		/// <summary>
		/// This adds nothing yet to the base Awake.
		/// </summary>
		protected override void Awake()
		{

			base.Awake();
		}
	}
}
