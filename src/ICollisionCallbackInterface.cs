/*
 * Declares handlers for a physics collision starting and a collision ending.
 */
using UnityEngine;

namespace Sellaren
{
	public interface ICollisionCallbackInterface
	{
		void OnCollisionEnter(Collision collision);

		void OnCollisionExit(Collision collision);
	}
}
