namespace Sellaren
{
	/// <summary>
	/// Position of an option in its menu's option list; negative values mean no option.
	/// </summary>
	public struct MenuOptionIndex
	{
		public static readonly MenuOptionIndex Invalid = new MenuOptionIndex(-1);

		private int m_index;

		public MenuOptionIndex(int index)
		{
			m_index = index;
		}

		public bool IsValid()
		{
			return m_index >= 0;
		}

		public static implicit operator int(MenuOptionIndex optionIndex)
		{
			return optionIndex.m_index;
		}

		public override string ToString()
		{
			return m_index.ToString();
		}
	}
}
