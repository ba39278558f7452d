/*
 * Button layout of a pop-up: a single OK button, or yes and no buttons.
 */
namespace Sellaren
{
	public enum PopUpDialogType
	{
		Ok,
		YesNo
	}
}
