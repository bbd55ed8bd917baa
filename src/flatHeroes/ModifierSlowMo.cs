using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Slows the whole game down while in use.
	/// </summary>
	public class ModifierSlowMo : Modifier
	{
		TextObject m_icon;
		public float slowMultiplier = 0.5f;

		public override void Init()
		{
			base.Init();
			probability = AppearProbability.Common;
			totalTime = 10.0f;
			m_icon = TextObject.GenerateObject(FontType.CorbertRegular);
			m_icon.name = "ModifierSlowMo icon";
			m_icon.text = "<<";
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
			if (on)
				TimeManager.Get().MultiplyTime(m_iconNode, slowMultiplier);
			else
				TimeManager.Get().FinishMultiplier(m_iconNode);
		}

		public override void SetColor(Color color)
		{
			m_icon.SetColor(color);
		}
	}
}
