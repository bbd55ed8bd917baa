/*
 * Player animation kinds, with Count equal to 2.
 */
namespace flatHeroes
{
	public enum PlayerAnimationType
	{
		Spawn,
		Die,
		Count
	}
}
