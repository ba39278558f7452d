/*
 * Scene-wide singleton that owns one point-light switcher and one directional-light switcher and
 * forwards light registration to them. Awake copies the inspector settings into the point-light
 * switcher before creating both switchers' lists, so lights can register only after that Awake.
 * Each DoUpdate passes the player's position to the point-light switcher, which keeps nearby point
 * lights on within the configured cap.
 */
using UnityEngine;

namespace Sellaren {

	public class LightManager : Singleton<LightManager> {

		[SerializeField]
		[Tooltip("Point lights inside this radius are turned on.")]
		private int m_pointLightsActivationRadius = 100;

		[SerializeField]
		[Tooltip("Max number of point lights turned on.")]
		private int m_maxPointLightsOn = 4;

		[SerializeField]
		[Tooltip("Fading in and out time of the point lighsts.")]
		private int m_pointLightsFadeTime = 2;

		[SerializeField]
		[Tooltip ("Update frequency of the lights. A light is updated every Refresh Time seconds.")]
		private int m_refreshTime = 1;

		/// <summary>
		/// Set false by FadeOutDirectionalLight and true by ResetLightDirectionalLights; nothing in
		/// this class reads it.
		/// </summary>
		public bool m_isDirectionalLightIntesIntensityOn = true;

		private PointLightsSwitcher m_pointLightsSwitcher;
		private DirectionalLightsSwitcher m_directionalLightsSwitcher;

		public bool directionalLightsEnabled {
			get { return m_directionalLightsSwitcher.directionalLightsEnabled; }
			set { m_directionalLightsSwitcher.directionalLightsEnabled = value; }
		}

		protected override void Awake () {
			base.Awake ();

			m_pointLightsSwitcher = new PointLightsSwitcher ();

			// Must come before Init, which reads refreshTime to size the point-light batches.
			SetValuesInPointLightsSwitcher ();
			
			m_pointLightsSwitcher.Init ();

			m_directionalLightsSwitcher = new DirectionalLightsSwitcher ();
			m_directionalLightsSwitcher.Init ();
		}
		
		public override void DoUpdate () {
			m_pointLightsSwitcher.Update (GetPlayerPosition ());
		}

		public void RegisterPointLight (PointLight pointLight) {
			m_pointLightsSwitcher.RegisterPointLight (pointLight);
		}

		public void UnregisterPointLight (PointLight pointLight) {
			m_pointLightsSwitcher.UnregisterPointLight (pointLight);
		}

		public void RegisterDirectionalLight (DirectionalLight directionalLight) {
			m_directionalLightsSwitcher.RegisterDirectionalLight (directionalLight);
		}

		public void UnregisterDirectionalLight (DirectionalLight directionalLight) {
			m_directionalLightsSwitcher.UnregisterPointLight (directionalLight);
		}

		public void FadeOutDirectionalLight (float time, float intensity) {
			m_isDirectionalLightIntesIntensityOn = false;
			m_directionalLightsSwitcher.FadeOut (time, intensity);
		}

		public void ResetLightDirectionalLights () {
			m_isDirectionalLightIntesIntensityOn = true;
			m_directionalLightsSwitcher.Reset ();
		}

		/// <summary>
		/// Overridable source of the position that point-light distances are measured from.
		/// </summary>
		protected virtual Vector3 GetPlayerPosition () {
			return GlobalAccessor.Game.GetPlayer ().transform.position;
		}

		/// <summary>
		/// Sends the point-light batch cursor back to the first batch.
		/// </summary>
		protected void RestartPointLightsUpdate () {
			m_pointLightsSwitcher.RestartPointLightsUpdate ();
		}

		private void SetValuesInPointLightsSwitcher () {
			// The integer radius is squared inside the switcher for distance checks: 100 becomes
			// 10000.
			m_pointLightsSwitcher.activationRadius = m_pointLightsActivationRadius;
			m_pointLightsSwitcher.maxPointLightsOn = m_maxPointLightsOn;
			m_pointLightsSwitcher.pointLightsFadeTime = m_pointLightsFadeTime;
			m_pointLightsSwitcher.refreshTime = m_refreshTime;
		}
	}
}
