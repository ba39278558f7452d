namespace Sellaren
{
	/// <summary>
	/// A service the platform manager starts once the platform is up and updates every frame.
	/// </summary>
	public interface IPlatformDependent
	{
		void Init();

		void Update();
	}
}
