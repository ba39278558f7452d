/*
 * Links waypoints into a chain: next is set on each object, and Awake writes the back-link into
 * previous on the following waypoint.
 */
using UnityEngine;

namespace Sellaren
{
	public class Waypoint : MonoBehaviour
	{
		//---------------------------------------------------------------------
		//-- Data members
		//---------------------------------------------------------------------
		public Waypoint next;
		internal Waypoint previous;


		//---------------------------------------------------------------------
		//-- Methods (private)
		//---------------------------------------------------------------------
		private void Awake()
		{
			// previous is filled only once the pointing waypoint has awoken; if two waypoints
			// share the same next, the one that awakes last wins.
			if (next != null)
			{
				next.previous = this;
			}
		}
	}
}
