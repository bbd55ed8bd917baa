using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Speeds the whole game up while in use.
	/// </summary>
	public class ModifierIncreaseSpeed : ModifierWithIcon
	{
		public float speedMultiplier = 1.4f;

		public override void Init()
		{
			InitWithIcon(AppearProbability.Common, 12.0f, ">>");
		}

		protected override void Apply(bool on)
		{
			if (on)
				TimeManager.Get().MultiplyTime(m_iconNode, speedMultiplier);
			else
				TimeManager.Get().FinishMultiplier(m_iconNode);
		}
	}
}
