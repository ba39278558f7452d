using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Sends its zoom settings to the player cameras when triggered.
	/// </summary>
	public class SetCameraZoomDistance : TriggerEvent
	{
		[SerializeField]
		private CameraZoomSettings m_zoomSettings = new CameraZoomSettings();

		public override void Trigger(Collider collider, GameObject sender)
		{
			DragonCameraEvents.SetCameraZoom(m_zoomSettings);
		}
	}
}
