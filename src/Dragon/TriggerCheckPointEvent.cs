/*
 * Records a checkpoint the first time it is triggered. It saves the active scene and this object's
 * name to player progress, lights the torch fire, plays the optional save music and starts a
 * rumble. The region and the human and dragon spawn points are exposed through getters.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Event to handle a checkpoint being reached.
	/// </summary>
	public class TriggerCheckPointEvent : TriggerEvent
	{
		/// <summary>
		/// Once set, either by Trigger or by a direct call to EnableActiveCheckpointVisuals, later
		/// triggers return early.
		/// </summary>
		bool m_isActive = false;

		[SerializeField]
		Transform m_HumanSpawnCheckpoint;

		[SerializeField]
		Transform m_DragonSpawnCheckpoint;

		[SerializeField]
		Region m_CheckpointRegion;

        [SerializeField]
        PostFabricEvent m_CheckpointSaveMusic;

        Transform m_FireVFX;

		RumbleProfile m_rumbleProfile;

		protected override void OnEnable()
		{
			base.OnEnable();

			// Looks up a direct child by name; if it is missing, the visual step does nothing.
			m_FireVFX = transform.Find("VFX_G_D_TorchFire");
			m_rumbleProfile = RumbleLibrary.GetProfileFromIdentifier("Checkpoint");
		}

		public override void Trigger(Collider collider, GameObject sender)
		{
			if (m_isActive)
			{
				return;
			}

			SceneLoader.Scene scene = SceneLoader.GetSceneFromSceneName(SceneManager.GetActiveScene().name);

			DragonGlobalAccessor.PlayerProgress.SetCheckpoint(scene, this.name);

			EnableActiveCheckpointVisuals();

            if (m_CheckpointSaveMusic != null)
            {
                m_CheckpointSaveMusic.PlayEvent();
            }

			GlobalAccessor.InputManager.StartRumbleWithProfile(m_rumbleProfile);
		}

		public void EnableActiveCheckpointVisuals()
		{
			m_isActive = true;
			if (m_FireVFX != null)
			{
				m_FireVFX.gameObject.SetActive(true);
			}
		}

		public Region GetRegion()
		{
			return m_CheckpointRegion;
		}

		public Transform GetHumanSpawnPoint()
		{
			return m_HumanSpawnCheckpoint;
		}

		public Transform GetDragonSpawnPoint()
		{
			return m_DragonSpawnCheckpoint;
		}
	}
}
