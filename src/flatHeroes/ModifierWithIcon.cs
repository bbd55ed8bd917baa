using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// Base of the modifiers shown by a text icon: the icon shows while in use, and Apply(true) / Apply(false)
	/// puts the effect on when triggered and takes it off when it ends or is stopped.
	/// </summary>
	public abstract class ModifierWithIcon : Modifier
	{
		TextObject m_icon;

		protected void InitWithIcon(AppearProbability appearProbability, float time, string iconText)
		{
			base.Init();
			probability = appearProbability;
			totalTime = time;
			m_icon = TextObject.GenerateObject(FontType.CorbertRegular);
			m_icon.name = GetType().Name + " icon";
			m_icon.text = iconText;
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

		protected abstract void Apply(bool on);

		public override void SetColor(Color color)
		{
			m_icon.SetColor(color);
		}
	}
}
