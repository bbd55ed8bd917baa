/*
 * Runs a per-player ghost state machine that lets a dead player be revived by a teammate. Update
 * moves through Alive, Dead, ReadyToRevive and Reviving. When revive becomes possible, the body
 * chunks gather into a steerable circle. A teammate's attack circle entering that circle's trigger
 * calls DoRevive, and a short wait then respawns the player. Every path that ends or disables the
 * ghost goes through Restart, which puts the state back to Alive and hides the circle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class PlayerGhost : MonoBehaviour
	{
		private float m_cooldown = 1f;
		private float m_circleMinRadius = 0.15f;
		private float m_circleMaxRadius = 0.4f;
		private float m_movementSpeed = 8f;
		/// <summary>
		/// The ghost moves for 0.8 s, then pauses for 0.05 s, then the cycle repeats.
		/// </summary>
		private float m_stopMovementEvery = 0.8f;
		private float m_stopMovementDuration = 0.05f;
		private	PlayerStats m_owner;
		/// <summary>
		/// Counts down from m_cooldown once the owner dies. No revive setup happens until it
		/// reaches zero.
		/// </summary>
		private	float m_deadTimer = -1.0f;
		private	GameObject[] m_playerChunks;
		private	Circle m_circleCenter;
		private	Renderer m_circleCenterRenderer;
		private	SphereCollider m_circleCollider;
		private	float m_stopMovementTimer = 0f;
		private	bool m_frozen = false;

		private GamePadVibrateAction m_reviveVibrate;
		private GamePadVibrateAction m_reviveVibrateOther;

		private	float timeBetweenEffects = 0.4f;
		private	float m_lastPulseEffectTime = -1f;

		private ActionParallelList m_readyToReviveAction = new ActionParallelList();
		private ActionParallelList m_reviveAction = new ActionParallelList();
		private lemon.Action m_pulseAction;

		public enum State
		{
			Disabled,
			Alive,
			Dead,
			ReadyToRevive,
			Reviving,
			Count
		}

		private State m_currentState;

		public State currentState{
			get {return m_currentState;}
		}

		public bool forceGhost = false;

		public void Init(PlayerStats player)
		{
			m_owner = player;
			
			m_playerChunks = m_owner.c_dieAndRespawn.chunks;

			// Registers this component as an input user, so the later GetJumpDown(this) and
			// GetMovement(this) calls read input through this registration.
			m_owner.c_playerController.RegisterInput(this);

			m_circleCenter = Circle.GenerateGameObject();
			m_circleCenter.name = "PlayerGhost-Circle";
			m_circleCenter.numSegments = 64;
			// The unit radius is scaled through localScale, so the visible and collider size
			// equals the scale set by the revive animation, from 0.15 to below 0.4.
			m_circleCenter.outRadius = 1f;
			m_circleCenter.inRadius = 0f;
			m_circleCenter.space = 0f;
			m_circleCenter.Init();
			m_circleCenter.AddRigidBody();
			// High drag and mass make the circle slow down quickly once movement force stops.
			m_circleCenter.myRigidbody.drag = 10f;
			m_circleCenter.myRigidbody.mass = 20f;
			m_circleCenter.transform.SetParentAndReset(transform);
			m_circleCenterRenderer = m_circleCenter.GetComponent<Renderer>();
			m_circleCollider = m_circleCenter.gameObject.AddComponent<SphereCollider>();
			m_circleCollider.gameObject.layer = LayerMask.NameToLayer("PlayerGhost");

			// Both vibrations subtract one from the controller index. DoRevive resets their
			// indices before each use.
			m_reviveVibrate = new GamePadVibrateAction(m_owner.GetControllerIndex() -1, VibrateRotor.Weak, 1f, 0.4f, 0.3f, Ease.OutCirc);
			m_reviveVibrateOther = new GamePadVibrateAction(m_owner.GetControllerIndex() -1, VibrateRotor.Weak, 1f, 0.4f, 0.3f, Ease.OutCirc);

			// Revive is only a 0.15 s wait. Update spawns the player once it finishes.
			m_reviveAction.Add(new WaitAction(0.15f));
			forceGhost = TestSettings.Get().forcePlayerGhosts;
			Restart();
		}

		/// <summary>
		/// Stops any running ghost sequences. Zero scale makes the next scale-up, which starts from
		/// the current value, grow from nothing.
		/// </summary>
		public void Restart()
		{
			m_currentState = State.Alive;
			m_readyToReviveAction.Stop();
			m_reviveAction.Stop();
			m_circleCenter.transform.transform.localScale = Vector3.zero;
			m_circleCenterRenderer.enabled = false;
			m_circleCollider.enabled = false;
		}

		public void Freeze()
		{
			m_frozen = true;
		}

		public void UnFreeze()
		{
			m_frozen = false;
		}

		public bool IsReadyToRevive()
		{
			return m_currentState == State.ReadyToRevive;
		}

		/// <summary>
		/// With a null otherPlayer, only the owner's gamepad vibrates and the chunks are left in
		/// place. Otherwise each chunk's collider is re-enabled and it gets a velocity change of 5
		/// away from the reviver plus up to 5 of random sideways spread.
		/// </summary>
		public void DoRevive(PlayerStats otherPlayer)
		{
			m_circleCollider.enabled = false;
			m_circleCenterRenderer.enabled = false;
			m_reviveVibrate.SetGamePadIndex(m_owner.GetControllerIndex()-1);
			m_reviveVibrate.Execute();
			if(otherPlayer != null)
			{
				otherPlayer.c_playerMovement.ResetDash();
				m_reviveVibrateOther.SetGamePadIndex(otherPlayer.GetControllerIndex()-1);
				m_reviveVibrateOther.Execute();

				int chunkCount = m_playerChunks.Length;
				for(int i = 0; i < chunkCount; ++i)
				{
					GameObject chunk = m_playerChunks[i];
					chunk.GetComponent<Collider>().enabled = true;

					Vector3 dir = chunk.transform.position - otherPlayer.transform.position;
					chunk.GetComponent<Rigidbody>().AddForce(dir.normalized * 5f + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0f) * 5f, ForceMode.VelocityChange);
				}
			}
			m_reviveAction.Execute();
			m_currentState = State.Reviving;
		}

		public void OnTriggerEnter(Collider other)
		{
			// Ignored until the gathering animation has finished. The collider's parent must
			// exist, and its PlayerStats may be null, which DoRevive handles.
			if(m_currentState == State.ReadyToRevive && m_readyToReviveAction.isActive == false)
			{
				if(other.CompareTag("AttackCircle"))
				{
					PlayerStats otherPlayer = other.transform.parent.GetComponent<PlayerStats>();
					DoRevive(otherPlayer);
				}
			}
		}

		void Update()
		{
			// Ghosts are allowed by the game mode, or by the test setting in any build other than
			// Final.
			bool allowGhosts = GameMode.current.allowsGhosts || (Publishing.Get().build != Publishing.Build.Final && forceGhost);
			if(allowGhosts == false || m_frozen || m_owner.GetMode() != PlayerStats.Mode.Player)
			{
				if(m_currentState != State.Disabled)
				{
					Restart();
					// Restart sets Alive first. Disabled is written afterwards so this block runs
					// only once until ghosts are allowed again.
					m_currentState = State.Disabled;
				}

				return;
			}
			else
			{
				// Covers the owner being alive in any other state, including after the Reviving
				// spawn. It resets the ghost and skips the rest of this frame.
				if(m_currentState != State.Alive && m_owner.IsAlive())
				{
					Restart();// we are alive let's make sure everything is set up for the ghost to work properly
					return;
				}
			}


			// Created once, on the first frame that reaches this point.
			if(m_pulseAction == null)
			{
				m_pulseAction = new DelegateAction(PulseEffect);
			}
			switch(m_currentState)
			{
				case(State.Alive):
				{
					if(m_owner.IsAlive() == false)
					{
						m_currentState = State.Dead;
						m_deadTimer = m_cooldown;
					}
					break;
				}

				case(State.Dead):
				{
					m_deadTimer -= Time.deltaTime;
					// check if we could actually respawn
					bool isAnyPlayerAlive = false;
					List<PlayerStats> activePlayers = PlayerManager.main.activePlayers;
					for(int i = 0; i < activePlayers.Count; ++i)
					{
						if(activePlayers[i].IsAlive())
						{
							isAnyPlayerAlive = true;
							break;
						}
					}
					if(Publishing.Get().build != Publishing.Build.Final && forceGhost)
					{
						isAnyPlayerAlive = true;
					}
					if(isAnyPlayerAlive && m_deadTimer <= 0f)
					{
						// make sure the chunks are not outside the fields
						float maxPos = (ScenarioArea.main.GetWidth() * 0.5f);
						// Keeps 0.6 units of margin: with an area width of 10, x and y are clamped
						// to ±4.4.
						float finalMaxPos = maxPos - 0.6f; // let's keep some space
						transform.position = new Vector3(Mathf.Clamp(transform.position.x, -finalMaxPos, finalMaxPos), Mathf.Clamp(transform.position.y, -finalMaxPos, finalMaxPos), transform.position.z);

						// set up revive state
						m_circleCenterRenderer.enabled = true;
						m_circleCenter.transform.localPosition = Vector3.zero;
						m_circleCenter.color = m_owner.GetOriginalColor();

						m_readyToReviveAction.Clear();
						float moveTime = 0.2f;
						float delayBetweenSpawning = 0.03f;
						float timeToExpandCollider = 0.02f;
						// The 0.01 z offset places the gathered chunks slightly behind the ghost's
						// position.
						Vector3 destination = transform.position + Vector3.forward * 0.01f;
						int chunkCount = m_playerChunks.Length;
						for(int i = 0; i < chunkCount; ++i)
						{
							GameObject chunk = m_playerChunks[i];
							// Each chunk grows the circle a step further: with 4 chunks the scales
							// are 0.15, 0.2125, 0.275 and 0.3375. The last chunk uses
							// (count-1)/count, so the scale stays below 0.4.
							float distance = (float)i / (float)chunkCount;
							// Chunk i starts at i × 0.03 s and reaches the ghost 0.2 s later, when
							// that chunk's scale step runs.
							float delay = i * delayBetweenSpawning;

							// disable chunk collider
							m_readyToReviveAction.AddWithDelay(new ActivateCollider(chunk, false, false), delay);
							m_readyToReviveAction.AddWithDelay(new SetVelocityAction(chunk.GetComponent<Rigidbody>(), Vector3.zero), delay);

							// move chunk to destination
							PositionInterpolation posInterpolation = new PositionInterpolation(chunk.transform, destination, moveTime, Ease.InSin);
							posInterpolation.useLocalValues = false;
							posInterpolation.useCurrentValueAsStart = true;
							m_readyToReviveAction.AddWithDelay(posInterpolation, delay);

							// increase collider
							ScaleInterpolation scaleUp = new ScaleInterpolation(m_circleCenter.transform, m_circleMinRadius + (m_circleMaxRadius - m_circleMinRadius) * (float)distance, timeToExpandCollider, Ease.OutBackStrong);
							scaleUp.useCurrentValueAsStart = true;
							m_readyToReviveAction.AddWithDelay(scaleUp, delay + moveTime);
						}

						if(m_pulseAction != null)
						{
							// Fires after all chunks have started and moved: with 4 chunks that is
							// 0.03 × 4 + 0.2 = 0.32 s.
							m_readyToReviveAction.AddWithDelay(m_pulseAction, delayBetweenSpawning * chunkCount + moveTime);
						}

						m_readyToReviveAction.Execute();
						m_currentState = State.ReadyToRevive;
						m_circleCollider.enabled = true;
					}
					break;
				}

				case(State.ReadyToRevive):
				{
					// Steering and jump pulses are skipped only when the test setting is on and
					// the build is not Final.
					if(Publishing.Get().build == Publishing.Build.Final || !forceGhost)
					{
						// Jump triggers a pulse at most once every 0.4 s, timed by
						// m_lastPulseEffectTime.
						if(m_owner.c_playerController.GetJumpDown(this) && Time.timeSinceLevelLoad - m_lastPulseEffectTime > timeBetweenEffects)
						{
							PulseEffect();
						}

						m_stopMovementTimer += Time.deltaTime;
						if(m_stopMovementTimer < m_stopMovementEvery)
						{
							Vector2 movementInput = m_owner.c_playerController.GetMovement(this);
							// The rigidbody child moves under physics. The parent then follows it
							// and the child is re-centred, so the whole ghost travels.
							m_circleCenter.myRigidbody.AddForce(movementInput * m_movementSpeed * Time.deltaTime, ForceMode.VelocityChange);
							transform.position = m_circleCenter.transform.position;
							m_circleCenter.transform.localPosition = Vector3.zero;
						}
						else if(m_stopMovementTimer > m_stopMovementEvery + m_stopMovementDuration)
						{
							m_stopMovementTimer = 0f;
						}
					}
					// Chunks are pinned to the ghost only after the gathering animation is done,
					// so they do not fight its position interpolations.
					if(m_readyToReviveAction.isActive == false)
					{
						for(int i = 0; i < m_playerChunks.Length; ++i)
						{
							GameObject chunk = m_playerChunks[i];
							// keep chunks on the ghost position
							chunk.transform.position = transform.position;
						}
					}
					break;
				}

				case(State.Reviving):
				{
					if(m_reviveAction.isActive == false)
					{
						m_owner.c_dieAndRespawn.Spawn().Execute();
						Restart();
					}
					break;
				}
			}
		}

		public void PulseEffect()
		{
			// Takes a pulse from the instance pool, so pulses can be reused rather than created
			// each time.
			RescuePlayerPulse rescuePlayerPulse = InstancePoolManager<RescuePlayerPulse>.Get().GetInstance();
			rescuePlayerPulse.transform.position = transform.position + Vector3.forward * 0.01f;
			rescuePlayerPulse.Init();
			// The pulse colour is 30% of the way from the palette's special colour toward the
			// player's colour.
			Color color = Color.Lerp(StyleManager.currentPalette.special, m_owner.GetColor(), 0.3f);
			rescuePlayerPulse.SetColor(color, m_owner.GetColor());
			rescuePlayerPulse.explodeAnimation.ExecuteNow();
			m_lastPulseEffectTime = Time.timeSinceLevelLoad;
		}
	}
}
