namespace flatHeroes
{
	/// <summary>
	/// Makes the walls of the arena bouncy while in use.
	/// </summary>
	public class ModifierExtremeBouncing : ModifierWithIcon
	{

		public override void Init()
		{
			InitWithIcon(AppearProbability.Rare, 12.0f, "~");
		}

		protected override void Apply(bool on)
		{
			ScenarioArea scenarioArea = Game.Get().GetScenarioArea();
			if (scenarioArea != null)
				scenarioArea.ActivateBouncyWalls(on);
		}
	}
}
