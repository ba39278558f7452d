/*
 * Exposes a list of events and whether they may fire now.
 */
using System.Collections.Generic;

namespace Sellaren
{
	public interface IEventWrapper<T>
	{
		bool CanFire { get; }

		List<T> Events { get; }
	}
}
