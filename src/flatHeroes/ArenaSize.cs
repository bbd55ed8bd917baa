/*
 * Arena size choices, where Count is 4, the number of members before it.
 */
namespace flatHeroes
{
	public enum ArenaSize
	{
		Small,
		Medium,
		Big,
		Dyanmic,
		Count
	}
}
