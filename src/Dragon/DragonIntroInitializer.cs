using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// The intro's boot object: creates the camera first, then the game's managers one a frame,
	/// and reports each stage through the static flags the intro waits on.
	/// </summary>
	public class DragonIntroInitializer : MonoBehaviour
	{
		public static bool isCameraInitialized;

		public static bool isInitialized;

		[SerializeField]
		private GameObject m_cameraPrefab;

		[SerializeField]
		private GameObject[] m_managerPrefabs;

		private void Awake()
		{
			isCameraInitialized = false;
			isInitialized = false;
			DontDestroyOnLoad(gameObject);
		}

		private IEnumerator Start()
		{
			if (m_cameraPrefab != null && DragonGlobalAccessor.DragonCameraController == null)
			{
				DontDestroyOnLoad(Instantiate(m_cameraPrefab));
			}
			isCameraInitialized = true;
			yield return null;

			if (m_managerPrefabs != null)
			{
				for (int i = 0; i < m_managerPrefabs.Length; i++)
				{
					if (m_managerPrefabs[i] != null)
					{
						DontDestroyOnLoad(Instantiate(m_managerPrefabs[i]));
						yield return null;
					}
				}
			}

			isInitialized = true;
		}
	}
}
