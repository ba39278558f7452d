/*
 * Keeps this object on a character found by name. Awake hides the object and starts a polling
 * coroutine on the DragonGame. The coroutine checks the names in order every half second, stores
 * the first match in characterTransform and shows the object. LateUpdate then copies that
 * transform's position and rotation every frame.
 */
using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class FootprintsCharacterAttacher : MonoBehaviour
	{
		[SerializeField]
		private string[] characterToFollow;

		private Transform characterTransform;
		
		private void Awake()
		{
			base.gameObject.SetActive(false);
			// The coroutine runs on DragonGame because a coroutine on this now-inactive object
			// would not run.
			DragonGlobalAccessor.DragonGame.StartCoroutine(GetTransform());
		}

		private void LateUpdate()
		{
			if (characterTransform != null)
			{
				base.transform.position = characterTransform.position;
				base.transform.rotation = characterTransform.rotation;
			}
		}

		private IEnumerator GetTransform()
		{
			yield return null;
			while (characterTransform == null)
			{
				for (int i = 0; i < characterToFollow.Length; i++)
				{
					GameObject gameObject = GameObject.Find(characterToFollow[i]);
					if (gameObject != null)
					{
						characterTransform = gameObject.transform;
						base.transform.position = characterTransform.position;
						base.transform.rotation = characterTransform.rotation;
						base.gameObject.SetActive(true);
						break;
					}
				}
				yield return new WaitForSeconds(0.5f);
			}
		}
	}
}
