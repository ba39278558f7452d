/*
 * Registers point lights with LightManager on Start and unregisters them on destroy while a
 * manager instance exists.
 */
namespace Sellaren {
	public class PointLight : CxLight {

		protected override void RegisterToLightManager () {
			Singleton<LightManager>.Instance.RegisterPointLight (this);
		}

		protected override void UnregisterFromLightManager () {
			if (Singleton<LightManager>.HasInstance) {
				Singleton<LightManager>.Instance.UnregisterPointLight (this);
			}
		}
	}
}
