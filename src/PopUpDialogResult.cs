/*
 * Answer a pop-up reports; None is the default value, zero.
 */
namespace Sellaren
{
	public enum PopUpDialogResult
	{
		None,
		Confirm,
		Cancel,
		Yes,
		No
	}
}
