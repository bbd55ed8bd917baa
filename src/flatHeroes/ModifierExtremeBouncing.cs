using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Makes the walls of the arena bouncy while in use.
	/// </summary>
	public class ModifierExtremeBouncing : Modifier
	{
		TextObject m_icon;

		public override void Init()
		{
			base.Init();
			probability = AppearProbability.Rare;
			totalTime = 12.0f;
			m_icon = TextObject.GenerateObject(FontType.CorbertRegular);
			m_icon.name = "ModifierExtremeBouncing icon";
			m_icon.text = "~";
			m_icon.transform.SetParent(m_iconNode.transform, false);
			m_icon.transform.localScale *= 10.0f;
			m_icon.gameObject.SetActive(false);
		}

		public override void Trigger(PlayerStats player, bool pin)
		{
			base.Trigger(player, pin);
			ModifierManager.Get().Run(this);
			m_icon.gameObject.SetActive(true);
			Apply(true);
		}

		public override void UnTrigger()
		{
			Apply(false);
			m_icon.gameObject.SetActive(false);
			base.UnTrigger();
		}

		public override void Stop()
		{
			Apply(false);
			m_icon.gameObject.SetActive(false);
			base.Stop();
		}

		void Apply(bool on)
		{
			ScenarioArea scenarioArea = Game.Get().GetScenarioArea();
			if (scenarioArea != null)
				scenarioArea.ActivateBouncyWalls(on);
		}

		public override void SetColor(Color color)
		{
			m_icon.SetColor(color);
		}
	}
}
