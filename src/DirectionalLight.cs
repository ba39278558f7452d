/*
 * Plugs directional lights into LightManager by registering on Start and unregistering on destroy,
 * skipping the latter when no manager instance exists.
 */
namespace Sellaren {

	public class DirectionalLight : CxLight {

		protected override void RegisterToLightManager () {
			Singleton<LightManager>.Instance.RegisterDirectionalLight (this);
		}

		protected override void UnregisterFromLightManager () {
			if (Singleton<LightManager>.HasInstance) {
				Singleton<LightManager>.Instance.UnregisterDirectionalLight (this);
			}
		}
	}
}
