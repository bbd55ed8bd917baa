/*
 * Runs chat voting rounds. OnLevelStart reads the channel from the options, reopens the chat
 * reader if the channel changed, builds the vote text and starts a round. Each frame, Update turns
 * numeric chat lines into votes and counts the round down; at zero it spawns the winning enemy
 * type and starts the next round. m_voters maps each viewer to their current option, so m_votes
 * holds one vote per viewer.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Lets the stream's chat pick enemies: each round offers three enemy types, chat writes 1, 2
	/// or 3 (one vote per viewer), and when the round ends the winner's enemies are spawned. Chat
	/// lines come read-only from the Twitch channel set in the options.
	/// </summary>
	public class CrowdSpawning : MonoBehaviour
	{
		/// <summary>
		/// Casts a vote as a one-shot action, without chat.
		/// </summary>
		public class AddFakeVoteToOptionAction : Action
		{
			CrowdSpawning m_target;
			string m_user;
			int m_option;

			public AddFakeVoteToOptionAction(CrowdSpawning target, string user, int option)
			{
				m_target = target;
				m_user = user;
				m_option = option;
			}

			protected override ActionStatus Step()
			{
				m_target.AddVote(m_user, m_option);
				return ActionStatus.Stopped;
			}
		}

		static readonly Enemy.Type[] s_candidates = new Enemy.Type[] {
			Enemy.Type.Missle, Enemy.Type.Ghost, Enemy.Type.Swapper, Enemy.Type.Ninja, Enemy.Type.Javelin,
			Enemy.Type.Shooter, Enemy.Type.Targeter, Enemy.Type.SeekingMine, Enemy.Type.Flocker, Enemy.Type.Stomper };

		public string channelName = "";
		public float roundTime = 12.0f;
		public int enemiesPerRound = 3;

		Enemy.Type[] m_options = new Enemy.Type[3];
		int[] m_votes = new int[3];
		Dictionary<string, int> m_voters = new Dictionary<string, int>();
		float m_timer;
		TextMesh m_text;

		TwitchChatReader m_chat;

		public void OnLevelStart()
		{
			if (OptionsMenu.Get() != null)
			{
				channelName = OptionsMenu.Get().GetTwitchChannel();
			}
			// Channels are compared lower-cased, so a change only in letter case keeps the reader
			// open.
			if (m_chat != null && m_chat.channel != channelName.ToLower())
			{
				m_chat.Close();
				m_chat = null;
			}
			// Names shorter than four characters open no reader, but rounds still run without
			// chat.
			if (m_chat == null && channelName.Length >= 4)
			{
				m_chat = new TwitchChatReader(channelName.ToLower());
			}
			if (m_text == null)
			{
				GameObject textObject = new GameObject("crowd votes");
				textObject.transform.parent = transform;
				m_text = textObject.AddComponent<TextMesh>();
				textObject.transform.localScale = Vector3.one * 0.1f;
				m_text.anchor = TextAnchor.UpperCenter;
			}
			StartRound();
		}

		void StartRound()
		{
			// Each round clears the voters and draws three options from s_candidates.
			m_timer = roundTime;
			m_voters.Clear();
			RandomIndexArray indices = new RandomIndexArray(s_candidates.Length);
			for (int i = 0; i < m_options.Length; i++)
			{
				m_options[i] = s_candidates[indices.GetNext()];
				m_votes[i] = 0;
			}
			UpdateText();
		}

		/// <summary>
		/// Options count from 0 here; chat writes them from 1. A viewer who votes again moves
		/// their vote.
		/// </summary>
		public void AddVote(string user, int option)
		{
			if (option < 0 || option >= m_options.Length)
				return;
			int previous;
			if (m_voters.TryGetValue(user, out previous))
			{
				// The earlier vote is taken back first, so voting for the same option twice leaves
				// the counts unchanged.
				m_votes[previous]--;
			}
			m_voters[user] = option;
			m_votes[option]++;
			UpdateText();
		}

		void Update()
		{
			if (m_chat != null)
			{
				string user, message;
				while (m_chat.TryGetMessage(out user, out message))
				{
					int option;
					if (int.TryParse(message.Trim(), out option))
					{
						// Chat writes 1 to 3, and the shift makes these 0 to 2; AddVote drops any
						// other number.
						AddVote(user, option - 1);
					}
				}
			}

			m_timer -= Time.deltaTime;
			if (m_timer > 0)
			{
				if (m_text != null && GameManagersSet.main != null)
				{
					ScenarioArea area = GameManagersSet.main.scenarioArea;
					// While the round runs, the text is kept at the top of the arena.
					m_text.transform.position = new Vector3(0, area.m_height * 0.5f - 0.2f, -0.1f);
				}
				return;
			}

			int winner = 0;
			for (int i = 1; i < m_votes.Length; i++)
			{
				// Ties are settled by coin flips as the loop goes: with votes 2, 2, 0, option 1
				// replaces option 0 half of the time and option 2 never wins.
				if (m_votes[i] > m_votes[winner] || (m_votes[i] == m_votes[winner] && Random.value < 0.5f))
				{
					winner = i;
				}
			}
			// Enemies spawn only in game and when at least one viewer voted; otherwise the round
			// just restarts.
			if (Game.Get().GetState() == Game.State.InGame && m_voters.Count > 0)
			{
				for (int i = 0; i < enemiesPerRound; i++)
				{
					Spawn(m_options[winner]);
				}
			}
			StartRound();
		}

		void Spawn(Enemy.Type type)
		{
			GameManagersSet set = GameManagersSet.main;
			Enemy enemy = Enemy.GetInstanceFromPool(type);
			if (enemy == null)
				return;
			enemy.enemyType = type;
			Vector3 position = set.scenarioArea.GetRandomPositionInside(1.0f);
			float angle = Random.Range(0.0f, Mathf.PI * 2.0f);
			Vector3 up = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0);
			enemy.transform.position = position + Vector3.forward * 0.05f;
			enemy.transform.rotation = Quaternion.LookRotation(Vector3.forward, up);
			enemy.HasSpawnedForEnemyManager(set);
			// An enemy that refuses to spawn is removed. One that spawns is also recorded for
			// replay when the enemy manager has a ReplayableEnemyManager.
			if (enemy.OnSpawn(0))
			{
				ReplayableEnemyManager replayable = set.enemyManager.GetComponent<ReplayableEnemyManager>();
				if (replayable != null)
				{
					replayable.RegisterEnemySpawned(enemy, type, position, up);
				}
			}
			else
			{
				enemy.Remove();
			}
		}

		void UpdateText()
		{
			if (m_text == null)
				return;
			string text = "";
			for (int i = 0; i < m_options.Length; i++)
			{
				text += (i + 1) + ": " + m_options[i] + " (" + m_votes[i] + ")   ";
			}
			m_text.text = text;
		}

		void OnDestroy()
		{
			if (m_chat != null)
			{
				m_chat.Close();
			}
		}
	}
}
