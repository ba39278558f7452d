namespace Sellaren
{
	/// <summary>
	/// Camera controller that is set up once, by InitCamera.
	/// </summary>
	public class SimpleCameraController : CameraController
	{
		protected bool m_isInitialised = false;

		public bool IsInitialized()
		{
			return m_isInitialised;
		}

		protected override void Awake()
		{
			base.Awake();
			m_isInitialised = false;
		}

		public virtual void InitCamera()
		{
			m_isInitialised = true;
		}
	}
}
