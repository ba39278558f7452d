/*
 * Lists the answers a system dialog can give, with Undefined as the zero default.
 */
namespace Sellaren
{
	public enum SystemDialogResult
	{
		Undefined,
		Yes,
		No
	}
}
