namespace Sellaren
{
	public enum ActiveState
	{
		Active,
		Inactive
	}
}
