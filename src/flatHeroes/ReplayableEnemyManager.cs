using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace flatHeroes
{
	/// <summary>
	/// Sits on the EnemyManager. While recording it gives every spawned enemy a replayable and keeps
	/// a spawn frame holding that enemy's recording; while replaying it spawns the recorded enemies
	/// on the ReplayManager's clock and drives them.
	/// </summary>
	public class ReplayableEnemyManager : MonoBehaviour, ReplayableObject<ReplayableEnemyManagerData>
	{
		private EnemyManager m_enemyManager;
		private ReplayManager m_replayManager;
		private ReplayableEnemyManagerData m_data = new ReplayableEnemyManagerData();
		private List<ReplayableEnemy> m_replayableEnemies = new List<ReplayableEnemy>();
		private bool m_recording;
		private bool m_replaying;
		private bool m_usedToReplay;

		void Awake()
		{
			m_enemyManager = GetComponent<EnemyManager>();
		}

		/// <summary>
		/// The ReplayManager's start and stop flags last one frame at most, so both updates look.
		/// </summary>
		void Update()
		{
			CheckRecordingFlags();
		}

		/// <summary>
		/// While recording outside a replay the ReplayManager does not drive this, so it samples
		/// itself once a frame.
		/// </summary>
		void LateUpdate()
		{
			CheckRecordingFlags();
			if (m_recording && m_replayManager.state == ReplayManager.State.Off)
			{
				DoUpdate();
			}
		}

		/// <summary>
		/// Only the game's own enemy manager records; the ones of replay scenarios only play back.
		/// </summary>
		private void CheckRecordingFlags()
		{
			ReplayManager replayManager = ReplayManager.main;
			if (replayManager == null || m_enemyManager != EnemyManager.main)
			{
				return;
			}
			if (replayManager.startRecording && !m_recording)
			{
				// The main clock runs on through the session, but ReplayFromSave plays from 0: each recording keeps the times of a
				// clock of its own, a ReplayManager that stays Off and counts from now.
				ReplayManager clock = ReplayManager.GenerateGameObject();
				StartRecording(clock);
				// The players too: they may not be spawned (active) yet, and then miss the one-frame flag.
				PlayerManager playerManager = GameManagersSet.main.playerManager;
				for (int i = 0; i < playerManager.numPlayers2; i++)
				{
					playerManager.allPlayers[i].c_replayablePlayer.StartRecording(clock);
				}
			}
			else if (replayManager.stopRecording && m_recording)
			{
				StopRecording();
				SaveRecording(replayManager);
				Destroy(m_replayManager.gameObject);
			}
		}

		/// <summary>
		/// Ends the players' recordings, hands them and the enemies' to the ReplayManager and writes
		/// it to its replays folder.
		/// </summary>
		private void SaveRecording(ReplayManager replayManager)
		{
			ReplayDataSet dataSet = new ReplayDataSet();
			PlayerManager playerManager = GameManagersSet.main.playerManager;
			for (int i = 0; i < playerManager.numPlayers2; i++)
			{
				playerManager.allPlayers[i].c_replayablePlayer.StopRecording();
				dataSet.AddPlayerData(playerManager.allPlayers[i].c_replayablePlayer.GetRecordedData());
			}
			dataSet.SetEnemyManagerData(m_data);
			dataSet.replayDuration = m_replayManager.currentTime;
			replayManager.replayDataSet = dataSet;

			Directory.CreateDirectory("Assets/Resources/NotGameStuff/Replays");
			replayManager.SaveLastData();
		}

		public void DoUpdate()
		{
			// A copy: a replayed death removes its enemy from the list.
			ReplayableEnemy[] replayableEnemies = m_replayableEnemies.ToArray();
			if (m_replaying)
			{
				float time = m_replayManager.currentTime;
				ReplayableEnemyManagerData.SpawnEnemyKeyFrame keyFrame;
				while ((keyFrame = m_data.m_spawnEnemyFrames.GetNextFrameOneShot(time)) != null)
				{
					ReplayableEnemyManagerData.SpawnEnemyKeyFrame.Apply(m_enemyManager, keyFrame, time - keyFrame.m_time);
				}
				for (int i = 0; i < replayableEnemies.Length; i++)
				{
					replayableEnemies[i].DoUpdateReplaying();
				}
			}
			else if (m_recording)
			{
				for (int i = 0; i < replayableEnemies.Length; i++)
				{
					replayableEnemies[i].DoUpdateRecording();
				}
			}
		}

		/// <summary>
		/// Outside a recording the enemy loses any replayable left from an earlier one.
		/// </summary>
		public void RegisterEnemySpawned(Enemy enemy, Enemy.Type enemyType, Vector3 position, Vector3 spawnUp)
		{
			if (!m_recording)
			{
				enemy.replayableEnemy = null;
				return;
			}

			ReplayableEnemy replayableEnemy = GenerateReplayableEnemy(enemy);
			replayableEnemy.StartRecording(m_replayManager);
			m_replayableEnemies.Add(replayableEnemy);
			m_data.m_spawnEnemyFrames.AddFrame(ReplayableEnemyManagerData.SpawnEnemyKeyFrame.Generate(m_replayManager.currentTime, enemyType, position, spawnUp, replayableEnemy));
		}

		/// <summary>
		/// Spawns a recorded enemy the way its spawner did, under this manager so the recorded local
		/// positions land in this manager's scenario. The replayable is set before OnSpawn so the
		/// enemy knows from the start that the replay drives it.
		/// </summary>
		public void SpawnReplayEnemy(Enemy.Type enemyType, Vector3 position, Vector3 spawnUp, ReplayableEnemyData enemyData, float spawnedWithDelay)
		{
			Enemy enemy = Enemy.GetInstanceFromPool(enemyType);
			enemy.enemyType = enemyType;
			enemy.transform.parent = transform;
			enemy.transform.localPosition = position + Vector3.forward * 0.05f;
			enemy.transform.localRotation = Quaternion.LookRotation(Vector3.forward, spawnUp);

			ReplayableEnemy replayableEnemy = GenerateReplayableEnemy(enemy);
			replayableEnemy.StartReplaying(m_replayManager, enemyData);
			m_replayableEnemies.Add(replayableEnemy);

			enemy.HasSpawnedForEnemyManager(m_enemyManager, m_enemyManager.gameManagersSet ?? GameManagersSet.main);
			if (!enemy.OnSpawn(spawnedWithDelay))
			{
				m_replayableEnemies.Remove(replayableEnemy);
				enemy.Remove();
			}
		}

		private ReplayableEnemy GenerateReplayableEnemy(Enemy enemy)
		{
			if (enemy is Targeter) return new ReplayableTargeter(enemy, this);
			if (enemy is Beamer) return new ReplayableBeamer(enemy, this);
			if (enemy is BomberBoss) return new ReplayableBomberBoss(enemy, this);
			if (enemy is Ninja || enemy is MegaNinja) return new ReplayableNinja(enemy, this);
			if (enemy is SeekingMine) return new ReplayableSeekingMine(enemy, this);
			if (enemy is SuperBomb) return new ReplayableSuperBomb(enemy, this);
			if (enemy is SuddenBombBoss) return new ReplayableSuddenBombBoss(enemy, this);
			return new ReplayableEnemy(enemy, this);
		}

		public void RemoveReplayableEnemy(ReplayableEnemy replayableEnemy)
		{
			m_replayableEnemies.Remove(replayableEnemy);
		}

		public bool IsRecording()
		{
			return m_recording;
		}

		public bool IsReplaying()
		{
			return m_replaying;
		}

		public bool HasBeenUsedToReplay()
		{
			return m_usedToReplay;
		}

		/// <summary>
		/// Starts a new recording object, so a replay loaded earlier is never overwritten.
		/// </summary>
		public void StartRecording(ReplayManager replayManager)
		{
			StopReplaying();
			m_replayManager = replayManager;
			m_data = new ReplayableEnemyManagerData();
			m_replayableEnemies.Clear();
			m_recording = true;
		}

		public ReplayableEnemyManagerData GetRecordedData()
		{
			return m_data;
		}

		/// <summary>
		/// A set without enemy data replays no enemies.
		/// </summary>
		public void StartReplaying(ReplayManager replayManager, ReplayableEnemyManagerData replayData)
		{
			StopRecording();
			m_replayManager = replayManager;
			m_data = replayData ?? new ReplayableEnemyManagerData();
			m_data.StartFromBeginning();
			m_replayableEnemies.Clear();
			m_replaying = true;
			m_usedToReplay = true;
		}

		public void StopRecording()
		{
			m_recording = false;
		}

		/// <summary>
		/// Enemies spawned by the replay stay and go on by themselves.
		/// </summary>
		public void StopReplaying()
		{
			m_replaying = false;
			m_replayableEnemies.Clear();
		}
	}
}
