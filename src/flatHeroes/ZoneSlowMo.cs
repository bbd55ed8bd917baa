using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// A zone that slows the game down while any player stands in it.
	/// </summary>
	public class ZoneSlowMo : Zone
	{
		public float slowMultiplier = 0.4f;
		bool m_slowing;

		public static new ZoneSlowMo GenerateGameObject()
		{
			return Generate<ZoneSlowMo>("ZoneSlowMo");
		}

		protected override void Update()
		{
			base.Update();
			SetSlowing(state == State.Active && AnyPlayerInArea());
		}

		void SetSlowing(bool slowing)
		{
			if (slowing == m_slowing)
				return;
			m_slowing = slowing;
			if (slowing)
				TimeManager.Get().MultiplyTime(this, slowMultiplier);
			else
				TimeManager.Get().FinishMultiplier(this);
		}

		void OnDisable()
		{
			SetSlowing(false);
		}
	}
}
