/*
 * Three finish-condition choices: all, first or one finishing.
 */
namespace lemon
{
	public enum FinishCondition
	{
		OnAllFinish,
		OnFirstFinish,
		OnOneFinish
	}
}
