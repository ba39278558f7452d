using System;

namespace Sellaren.Dragon
{
	/// <summary>
	/// When a ProgressGatedActivator runs. Flags, so one activator can use both.
	/// </summary>
	[Flags]
	public enum ActivatorTrigger
	{
		OnRegionActivate = 1 << 0,
		OnEnabled = 1 << 1
	}
}
