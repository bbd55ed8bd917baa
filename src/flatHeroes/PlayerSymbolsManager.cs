using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Team mark drawn on a player: a small shape whose number of sides tells the team apart,
	/// in the team colour, drawn on the player's face (in the player's own scale). No team, no
	/// mark. Hidden while the player is dead or in menus.
	/// </summary>
	public class PlayerSymbolsManager : MonoBehaviour
	{
		private Circle m_teamSymbol;
		private int m_team = -1;
		private bool m_shown = true;

		public void Init(PlayerStats player)
		{
			if (m_teamSymbol != null)
				return;
			m_teamSymbol = Circle.GenerateGameObject();
			m_teamSymbol.name = "team symbol";
			m_teamSymbol.inRadius = 0;
			m_teamSymbol.outRadius = 0.25f;
			m_teamSymbol.space = 0;
			m_teamSymbol.transform.parent = player.transform;
			m_teamSymbol.transform.localPosition = Vector3.back * 0.02f;
			m_teamSymbol.transform.localRotation = Quaternion.identity;
			Refresh();
		}

		/// <summary>
		/// Team 0 gets a triangle, team 1 a square, team 2 a pentagon, and so on.
		/// </summary>
		public void SetTeamSymbol(int team, Color color)
		{
			m_team = team;
			if (team >= 0)
			{
				m_teamSymbol.numSegments = team + 3;
				m_teamSymbol.Init();
				m_teamSymbol.color = color;
			}
			Refresh();
		}

		public void Show()
		{
			m_shown = true;
			Refresh();
		}

		public void Hide()
		{
			m_shown = false;
			Refresh();
		}

		private void Refresh()
		{
			m_teamSymbol.gameObject.SetActive(m_shown && m_team >= 0);
		}
	}
}
