/*
 * Names whether a change sets something on, off, or flips it.
 */
namespace Sellaren
{
	public enum ChangeState
	{
		Enable,
		Disable,
		Toggle
	}
}
