using System;

namespace Sellaren
{
	/// <summary>
	/// Start-up options read from the command line.
	/// </summary>
	public static class Options
	{
		public static bool runprofiler;

		public static void Initialize()
		{
			runprofiler = false;
			string[] args = Environment.GetCommandLineArgs();
			for (int i = 0; i < args.Length; i++)
			{
				if (string.Equals(args[i], "-runprofiler", StringComparison.OrdinalIgnoreCase))
				{
					runprofiler = true;
				}
			}
		}
	}
}
