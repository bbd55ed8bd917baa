using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Slows the whole game down while in use.
	/// </summary>
	public class ModifierSlowMo : ModifierWithIcon
	{
		public float slowMultiplier = 0.5f;

		public override void Init()
		{
			InitWithIcon(AppearProbability.Common, 10.0f, "<<");
		}

		protected override void Apply(bool on)
		{
			if (on)
				TimeManager.Get().MultiplyTime(m_iconNode, slowMultiplier);
			else
				TimeManager.Get().FinishMultiplier(m_iconNode);
		}
	}
}
