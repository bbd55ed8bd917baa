using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Matches won by each player slot across a session of versus matches, and which controller
	/// played the slot (controller index as PlayerStats keeps it: pad + 1, 0 keyboard, -2 and
	/// below AI; -1 none). A score of -1 means the slot has no entry. On the score screen each
	/// entry is a line of text at the left of the screen, sorted by score.
	/// </summary>
	public class Leaderboard
	{
		private int[] m_scores;
		private int[] m_gamepads;
		private int[] m_rows;
		private TextObject[] m_texts;
		private ActionParallelList m_appear;
		private ActionParallelList m_disappear;

		public Leaderboard()
		{
			int numPlayers = PlayerManager.numPlayers;
			m_scores = new int[numPlayers];
			m_gamepads = new int[numPlayers];
			m_rows = new int[numPlayers];
			Restart();
		}

		/// <summary>
		/// Forgets every entry.
		/// </summary>
		public void Restart()
		{
			for (int i = 0; i < m_scores.Length; ++i)
			{
				m_scores[i] = -1;
				m_gamepads[i] = -1;
				m_rows[i] = i;
			}
		}

		public int GetPlayerScore(int playerIndex)
		{
			return m_scores[playerIndex];
		}

		public int GetPlayerGamepad(int playerIndex)
		{
			return m_gamepads[playerIndex];
		}

		/// <summary>
		/// Gives an entry to every active player; a slot now played with another controller starts
		/// again from 0.
		/// </summary>
		public void Setup()
		{
			List<PlayerStats> players = PlayerManager.main.activePlayers;
			for (int i = 0; i < players.Count; ++i)
			{
				int index = players[i].GetPlayerIndex();
				int gamepad = players[i].GetControllerIndex();
				if (m_scores[index] == -1 || m_gamepads[index] != gamepad)
					m_scores[index] = 0;
				m_gamepads[index] = gamepad;
			}
			if (m_texts == null)
				CreateTexts();
			for (int i = 0; i < m_texts.Length; ++i)
			{
				m_texts[i].transform.position = GetRowPosition(m_rows[i]);
				m_texts[i].SetColor(StyleManager.Get().GetPlayerColour(i));
				UpdateText(i);
			}
		}

		void CreateTexts()
		{
			m_texts = new TextObject[m_scores.Length];
			m_appear = new ActionParallelList();
			m_disappear = new ActionParallelList();
			for (int i = 0; i < m_texts.Length; ++i)
			{
				TextObject text = TextObject.GenerateObject(FontType.CorbertRegular);
				text.name = "leaderboard entry " + i;
				text.textMesh.anchor = TextAnchor.MiddleLeft;
				text.transform.localScale = Vector3.one * 0.004f;
				text.GenerateFadeShow(0.3f, 0.3f, Ease.OutQuad, Ease.InQuad);
				text.gameObject.SetActive(false);
				m_texts[i] = text;
				m_appear.Add(new DelegateActionInt(ShowEntry, i));
				m_disappear.Add(text.Hide());
			}
		}

		void ShowEntry(int playerIndex)
		{
			if (m_scores[playerIndex] == -1)
				return;
			m_texts[playerIndex].gameObject.SetActive(true);
			m_texts[playerIndex].Show().Execute();
		}

		void UpdateText(int playerIndex)
		{
			m_texts[playerIndex].text = m_scores[playerIndex] < 0 ? string.Empty : "P" + (playerIndex + 1) + "  " + m_scores[playerIndex];
		}

		/// <summary>
		/// Rows go down the left side of the screen, 2 units in front of the camera.
		/// </summary>
		Vector3 GetRowPosition(int row)
		{
			return Camera.main.ScreenToWorldPoint(new Vector3(0.08f * Screen.width, (0.8f - 0.07f * row) * Screen.height, 2f));
		}

		/// <summary>
		/// Where a winner square lands for this player: just left of the player's line.
		/// </summary>
		public Vector3 GetPlayerSquarePosition(int playerIndex)
		{
			return GetRowPosition(m_rows[playerIndex]) + Vector3.left * 0.04f;
		}

		public Action GetAppearAction()
		{
			return m_appear;
		}

		public Action GetDisappearAction()
		{
			return m_disappear;
		}

		public Action GetAddPointToPlayerAction(int playerIndex)
		{
			return new DelegateActionInt(AddPoint, playerIndex);
		}

		void AddPoint(int playerIndex)
		{
			m_scores[playerIndex] = Mathf.Max(m_scores[playerIndex], 0) + 1;
			UpdateText(playerIndex);
		}

		/// <summary>
		/// Orders the lines by score, highest first (ties keep player order), and slides each line
		/// to its new row.
		/// </summary>
		public Action GetSortAction()
		{
			return new SortAction(this);
		}

		class SortAction : ActionParallelList
		{
			Leaderboard m_owner;

			public SortAction(Leaderboard owner)
			{
				m_owner = owner;
			}

			protected override void OnStart()
			{
				Clear();
				List<int> order = new List<int>();
				for (int i = 0; i < m_owner.m_scores.Length; ++i)
					order.Add(i);
				int[] scores = m_owner.m_scores;
				order.Sort((a, b) => scores[a] != scores[b] ? scores[b].CompareTo(scores[a]) : a.CompareTo(b));
				for (int row = 0; row < order.Count; ++row)
				{
					int player = order[row];
					m_owner.m_rows[player] = row;
					Add(new PositionInterpolation(m_owner.m_texts[player].transform, m_owner.GetRowPosition(row), 0.3f, Ease.InOutQuad));
				}
				base.OnStart();
			}
		}
	}
}
