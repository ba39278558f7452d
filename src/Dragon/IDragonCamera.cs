using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// A camera rig that DragonCameraController can make current and drive from LateUpdate.
	/// </summary>
	public interface IDragonCamera
	{
		void CameraUpdate(float deltaTime);
		Vector3 GetCameraPosition();
		Vector3 GetLookAtPoint();
		Quaternion GetAudioListenerOrientation();
	}
}
