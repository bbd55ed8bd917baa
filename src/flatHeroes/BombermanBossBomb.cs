/*
 * Runs one vertical beam attack for the bomberman boss. Each frame DoUpdate drives a state
 * machine: Init builds a growing preview, Ready waits for it to finish, Attacking fires the beam
 * and hurts players in the trigger during a damage window, and Disappearing waits and then returns
 * the bomb to its pool. All visual timing lives in m_actionAnimation, which each stage stops,
 * clears and refills, so stages advance by polling whether it is still active. An active SuperBomb
 * lying across the path shortens the central beam to the bomb's distance and lets two side beams
 * run past it. SetOwner supplies the scenario width that every full length is based on.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

using lemon.flat;
using flat = lemon.flat;

namespace flatHeroes
{
	public class BombermanBossBomb : Enemy
	{
		/// <summary>
		/// Stages move forward through DoUpdate, TriggerAttack and Die, while Reset and the hide
		/// sequence put the bomb back to Init.
		/// </summary>
		enum State
		{
			Init,
			Ready,
			Attacking,
			Disappearing
		}

		/// <summary>
		/// One instance, created in Init, is shared by every attack; OnTriggerStay only hurts
		/// players while it runs.
		/// </summary>
		WaitAction m_damageWindow;

		BombermanBossBettle m_owner;

		flat.Shape m_beamHead;
		flat.QuadCircledContour m_beamHeadContour;
		flat.QuadBeam m_quad;
		Quadrilateral m_anticipationQuad;
		BoxCollider m_myCollider;
		ActionList m_actionAnimation = new ActionList();
		ActionList m_attackAnim = new ActionList();
		ActionList m_slowMo = new ActionList();

		float m_initWidth = 0.2f;
		float m_width = 0.9f;
		float m_previewInitWidth = 0.03f;
		float m_previewFinalWidth = 0.2f;
		/// <summary>
		/// Preview height: the Init stage uses half of it as the beam's y scale, and TriggerAttack
		/// uses all of it as the beam's starting y scale.
		/// </summary>
		float m_anticipationLength = 0.2f;
		/// <summary>
		/// Duration in seconds of the second, thickening part of the preview.
		/// </summary>
		float m_anticipation = 1.25f;
		/// <summary>
		/// Set by SetOwner from the scenario area's width and zero until then; every full-length
		/// beam scale is derived from it.
		/// </summary>
		float m_scenarioSize;

		float m_explosionTime = 0.2f;
		float m_explosionStayTime = 0.1f;

		float m_defaultSparkDistance = 5.0f;

		State m_state;
		/// <summary>
		/// Holds the first active SuperBomb found within half the beam width sideways; once set,
		/// only Reset clears it.
		/// </summary>
		SuperBomb m_superBombBlocker;
		float m_superBombBlockingWidth = 0.3f;

		Transform m_quadSidesParent;
		flat.QuadBeam[] m_quadSides;

		Action m_screenShakeAction;

		ActionList m_hideEverything;

		/// <summary>
		/// At 20 per second, a pair of particles is emitted at most once every 0.05 s during the
		/// particle window.
		/// </summary>
		int m_particlesPerSecond = 20;
		WaitAction m_particlesWindow;
		float m_lastParticleEmittedTime;

		/// <summary>
		/// Builds every child visual: a central beam, two side beams under a shared parent, the
		/// beam head and the preview quad. It also builds the reusable hide, screen shake and slow
		/// motion sequences.
		/// </summary>
		public override void Init() 
		{
			m_quad = flat.QuadBeam.GenerateGameObject();
			m_quad.Init(50,2);
			m_quad.name = "bomberman bomb quad";
			m_quad.sparkDensity = 0.95f;
			m_quad.sparksExtension = 0.3f;
			m_quad.sparkSize = 4.0f;
			m_quad.sparkDistance = m_defaultSparkDistance;
			m_quad.AddOffset(Vector3.up);
			m_quad.transform.SetParentAndReset(transform);

			m_quadSides = new flat.QuadBeam[2];

			m_quadSidesParent = new GameObject("bomberman quad side parent").transform;
			m_quadSidesParent.SetParentAndReset(transform);

			for (int i = 0; i < m_quadSides.Length; i++)
			{
				flat.QuadBeam qb = flat.QuadBeam.GenerateGameObject();
				qb.Init(100,2);
				qb.name = "bomberman bomb quad";
				qb.sparkDensity = 0.95f;
				qb.sparksExtension = 0.3f;
				qb.sparkSize = 3.3f;
				qb.sparkDistance = m_defaultSparkDistance;
				qb.AddOffset(Vector3.up);
				qb.transform.SetParentAndReset(m_quadSidesParent);
				m_quadSides[i] = qb;
			}

			// Splits the span left after removing the blocking width into two equal sides: (2 -
			// 0.3) / 2 = 0.85, and each side is placed (0.85 + 0.3) / 2 = 0.575 to the right or
			// left.
			float sideScale = (2 - m_superBombBlockingWidth)/2.0f;
			Vector3 offset = Vector3.right * (sideScale + m_superBombBlockingWidth)/2.0f;
			
			m_quadSides[0].transform.localPosition += offset;
			m_quadSides[1].transform.localPosition -= offset;

			// Each side takes half of that, 0.425, as its x scale.
			Vector3 sidesScale = new Vector3(sideScale * 0.5f , 1, 1);
			m_quadSides[0].transform.localScale = sidesScale;
			m_quadSides[1].transform.localScale = sidesScale;

			m_beamHead = flat.Shape.GenerateGameObject();
			m_beamHeadContour  = new flat.QuadCircledContour();
			m_beamHeadContour.width = 19.0f;
			m_beamHeadContour.height = 2.0f;
			m_beamHeadContour.sideRadius = 0.0f;
			m_beamHeadContour.numSegmentsPerSide = 24;
			m_beamHead.SetOutContour(m_beamHeadContour);
			m_beamHead.UpdateVertices();
			m_beamHead.name = "BeamHead";
			m_beamHead.transform.SetParentAndReset(transform);


			m_anticipationQuad = Quadrilateral.GenerateGameObject();
			m_anticipationQuad.name = "bomberman bomb anticipation quad";
			m_anticipationQuad.SetShapeSquare(1.0f);
			m_anticipationQuad.AddOffset(Vector3.up);
			m_anticipationQuad.transform.SetParentAndReset(transform);
			m_anticipationQuad.transform.localPosition += Vector3.forward * 0.01f;

			m_overrideDefaultColor = Enemy.DefaultColor.Attack;
			m_defaultColor = Enemy.DefaultColor.Attack;

			// Damage lasts 0.2 + 0.1 + 0.2 = 0.5 s; particles are emitted for 0.1 + 0.1 = 0.2 s.
			m_damageWindow = new WaitAction(m_explosionTime + m_explosionStayTime + 0.2f);
			m_particlesWindow = new WaitAction(m_explosionStayTime + 0.1f);

			// The shake starts 0.1 s after execution, which is 0.1 s before the 0.2 s beam
			// expansion ends.
			m_screenShakeAction = new DelayedAction(new ShakeCameraAction(0.05f,10,0.15f),m_explosionTime - 0.1f);

			// Returned by SetupHideAction. It resets the stage to Init and stops the running
			// animation. It then flattens the beam head in 0.1 s and shrinks every beam piece to
			// zero width in 0.3 s, starting from whatever scale each has at that moment.
			m_hideEverything  = new ActionList();
			m_hideEverything.Add(new SetState(this,State.Init));
			m_hideEverything.Add(new StopAction(m_actionAnimation));

			Vector3 currBeamHeadScale = m_beamHead.transform.localScale;
			ScaleInterpolation beamHeadInter = new ScaleInterpolation(m_beamHead.transform,new Vector3(currBeamHeadScale.x,0), 0.1f, Ease.Explosion);
			beamHeadInter.useCurrentValueAsStart = true;
			m_hideEverything.Add(beamHeadInter); 

			ActionParallelList hidePieces = new ActionParallelList();
			ScaleInterpolation quadScaleInter = new ScaleInterpolation(m_quad.transform,new Vector3(0,m_scenarioSize),0.3f,Ease.Explosion);
			quadScaleInter.useCurrentValueAsStart = true;
			hidePieces.Add(quadScaleInter); 
			ScaleInterpolation quadSidesInter = new ScaleInterpolation(m_quadSidesParent.transform,new Vector3(0,m_scenarioSize),0.3f,Ease.Explosion);
			quadSidesInter.useCurrentValueAsStart = true;
			hidePieces.Add(quadSidesInter); 
			ScaleInterpolation anticipationInter = new ScaleInterpolation(m_anticipationQuad.transform,new Vector3(0,m_scenarioSize),0.3f,Ease.Explosion);
			anticipationInter.useCurrentValueAsStart = true;
			hidePieces.Add(anticipationInter); 
			m_hideEverything.Add(hidePieces);

			// Held for 0.2 s between SetMinTimeAction and FinishMinTimeAction; TriggerAttack only
			// runs it when a living player is near the beam.
			m_slowMo.Add(new SetMinTimeAction(this,0.5f));
			m_slowMo.Add(new WaitAction(0.2f));
			m_slowMo.Add(new lemon.FinishMinTimeAction(this));

			base.Init();
		}

		public override void Reset() 
		{
			base.Reset();

			// The collider is reset to unit size because each attack interpolates its size.
			m_myCollider = GetComponent<BoxCollider>();
			m_myCollider.size = Vector3.one;

			// The blocker is cleared here because DoUpdate only ever sets it.
			m_state = State.Init;
			m_superBombBlocker = null;

			// The visual pieces exist only after Init, so before that only the state and collider
			// are reset.
			if (m_quad != null)
			{
				m_quad.SetSineFrame(0,0,0);
				m_quad.transform.localScale = new Vector3(m_initWidth,0,1);
				m_quad.sparkDistance = m_defaultSparkDistance;
				m_anticipationQuad.transform.localScale = new Vector3(m_initWidth,0,1);	

				m_quadSidesParent.localScale = new Vector3(m_initWidth,0,1);
				m_quadSidesParent.gameObject.SetActive(false);

				m_beamHead.transform.localPosition = new Vector3(0,0.1f,-0.01f);
				m_beamHead.transform.localScale = new Vector3(m_initWidth * 0.1f,0,1);
				// The top side radius starts at 100; the preview eases it to 5, and the attack
				// eases it to 0.1, or to 200 when blocked.
				m_beamHeadContour.SetSideRadius(flat.QuadCircledContour.Side.Top,100);
			}
			m_actionAnimation.Stop();
			color = StyleManager.currentPalette.attack;
		}

		protected override Action GetAppearSoundAction()
		{
			return Action.dummy;
		}


		public void SetOwner(BombermanBossBettle owner) 
		{
			m_owner = owner;
			// The scenario width is read here, so SetOwner must come before the Init stage of
			// DoUpdate builds its scales.
			m_scenarioSize = m_gameManagersSet.scenarioArea.m_width;
		}

		public void DoUpdate() 
		{
			BasicUpdate();

			// Does nothing more while hiding, before Init has built the hide sequence, or while
			// that sequence runs.
			if (m_hideAction.IsActive() || m_hideEverything == null || m_hideEverything.isActive) return;

			if (m_state == State.Attacking || m_state == State.Disappearing)
			{
				// Scrolls a noisy sine wave along the beams over time, so they keep moving during
				// and after the attack.
				m_quad.SetSineFrameWithNoise(-Time.time * 10,0.01f,5,-Time.time * 10,10,0.01f);
				if (m_quadSidesParent.gameObject.activeInHierarchy)
				{
					for (int i = 0; i < m_quadSides.Length; i++)
					{
						m_quadSides[i].SetSineFrameWithNoise(-Time.time * 10,0.01f,5,-Time.time * 10,10,0.01f);
					}
				}
			}

			// Only the first active SuperBomb is checked. Its offset is projected on
			// transform.right, so only sideways distance counts: with width 0.9, a bomb within
			// 0.45 to either side blocks the beam, however far along it lies.
			List<SuperBomb> superBombs = InstancePoolManager<SuperBomb>.Get().GetActiveInstances();
			if (superBombs.Count > 0) 
			{
				SuperBomb superBomb = superBombs[0];
				Vector3 superBombDist = superBomb.transform.position - this.transform.position;
				float distFwd = Vector3.Dot(superBombDist,transform.right);
				if (Mathf.Abs(distFwd) < m_width * 0.5f)
				{
					m_superBombBlocker = superBomb;
				}				
			}


			switch (m_state) 
			{
				case State.Init:
				{
					if (m_quad != null) 
					{
						// zero and beamScale are both 0.2 by 0.2; the beam head always uses a
						// tenth of the beam's x scale.
						Vector3 zero = new Vector3(m_initWidth,m_initWidth,1);
						Vector3 anticipationScale = new Vector3(m_width,m_anticipationLength*0.5f,1);
						Vector3 beamScale = new Vector3(m_initWidth,m_initWidth,1);

						Vector3 previewInit = new Vector3(m_previewInitWidth,m_scenarioSize * 0.5f,1);
						Vector3 previewFinal = new Vector3(m_previewFinalWidth,m_scenarioSize * 0.5f,1);

						// In 0.2 s the beam and head grow to 0.9 wide and 0.1 high, while the
						// preview quad, after a 0.2 s delay, stretches to half the scenario width
						// in 0.4 s. The preview then widens from 0.03 to 0.2 over 1.25 s as the
						// head's top radius eases to 5, so the attack fires roughly 1.85 s after
						// this stage.
						ActionParallelList expandAction = new ActionParallelList();
						expandAction.Add(new ScaleInterpolation(m_quad.transform,zero,anticipationScale,0.2f,Ease.OutCirc));
						expandAction.Add(new ScaleInterpolation(m_beamHead.transform,new Vector3(zero.x * 0.1f, zero.y,1),
							new Vector3(anticipationScale.x * 0.1f, anticipationScale.y,1),0.2f,Ease.OutCirc));
						expandAction.AddWithDelay(new ScaleInterpolation(m_anticipationQuad.transform,beamScale,previewInit,m_explosionTime * 2,Ease.Explosion),0.2f);//apply delay to preview so that scale starts smoth


						ActionParallelList thickenAction = new ActionParallelList();
						thickenAction.Add(new ScaleInterpolation(m_anticipationQuad.transform,previewInit,previewFinal,m_anticipation,Ease.OutSin));						
						thickenAction.Add(new flat.QuadCircledContour.SideRadiusInterpolation(m_beamHeadContour,flat.QuadCircledContour.Side.Top,5,m_anticipation,Ease.InCirc));						

						m_actionAnimation.Stop();
						m_actionAnimation.Clear();
						m_actionAnimation.Add(expandAction);
						m_actionAnimation.Add(thickenAction);
						m_actionAnimation.Execute();

						// The state changes in the same frame, so this block builds the preview
						// only once per cycle.
						m_state = State.Ready;
					}

					break;
				}
				case State.Ready:
				{
					// The preview ending is the trigger; TriggerAttack checks the Ready state
					// itself, since it is public.
					if (!m_actionAnimation.IsActive()) 
					{						
						m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.DasherDash, gameObject);
						TriggerAttack();
					}
					break;
				}
				case State.Attacking:
				{
					// The attack animation finishing moves the bomb to Disappearing, which removes
					// it on a later frame because nothing new was queued.
					if (!m_actionAnimation.IsActive())
					{
						m_state = State.Disappearing;
					}
					else if (m_particlesWindow.isActive)
					{					
						if (Time.time - m_lastParticleEmittedTime > 1.0f/m_particlesPerSecond)
						{
							m_lastParticleEmittedTime = Time.time;

							// Particles spawn 0.1 short of the beam's full length, one beam width
							// to each side, aimed back down and outward.
							Vector3 xOffset = transform.right * m_width;
							CollisionParticles cp = InstancePoolManager<CollisionParticles>.Get().GetInstance();
							cp.Setup(transform.position + transform.up * (m_scenarioSize - 0.1f) + xOffset,(-transform.up + xOffset).normalized,color);
							cp = InstancePoolManager<CollisionParticles>.Get().GetInstance();
							cp.Setup(transform.position + transform.up * (m_scenarioSize - 0.1f) - xOffset,(-transform.up - xOffset).normalized,color);
						}

					}
					break;
				}
				case State.Disappearing:
				{
					if (!m_actionAnimation.IsActive()) 
					{
						Remove();
					}
					break;
				}
			}
		}

		public void TriggerAttack() 
		{
			if (m_state == State.Ready) 
			{
				// shakeDistance becomes the head's top side radius: 0.1 normally, 200 when a
				// SuperBomb blocks.
				float shakeDistance = 0.1f;
				float beamDistance = m_scenarioSize;
				if (m_superBombBlocker != null)
				{
					// A blocked beam stops at the SuperBomb; for example, a bomb 3 units away
					// gives a central y scale of 1.5 instead of half the scenario width.
					beamDistance = Vector3.Distance(m_superBombBlocker.transform.position,transform.position);
					shakeDistance = 200.0f;
				}

				// The y scales hold half a length and collider sizes are scales times two, while
				// the head moves up by the full beamDistance. With a scenario width of 10,
				// finalScale is (0.9, 5, 1) and colliderScale is (0.765, 5, 1) * 2 = (1.53, 10,
				// 2).
				Vector3 previewScale = new Vector3(m_width,m_anticipationLength,1);
				Vector3 initialScale = new Vector3(m_width,beamDistance*0.5f,1);
				Vector3 finalScale = new Vector3(m_width,m_scenarioSize*0.5f,1);
				Vector3 colliderScale = new Vector3((m_width * 0.85f),m_scenarioSize*0.5f,1) * 2;

				// Targets for the thinning phase keep the length and drop the width to zero.
				Vector3 finalScaleNoUp = new Vector3(0,beamDistance * 0.5f,1);
				Vector3 finalScaleNoUpSides = new Vector3(0,m_scenarioSize * 0.5f,1);

				m_actionAnimation.Stop();
				m_actionAnimation.Clear();


				// Over 0.2 s the preview collapses and the beam shoots from preview size to
				// beamDistance. The collider follows 0.02 s later from a bottom-middle pivot, and
				// the head travels up by beamDistance.
				ActionParallelList expandAction = new ActionParallelList();
				expandAction.Add(new ScaleInterpolation(m_anticipationQuad.transform,new Vector3(0, m_anticipationQuad.transform.localScale.y,1),0.1f,Ease.InCirc));
				expandAction.Add(new ScaleInterpolation(m_quad.transform,previewScale,initialScale,m_explosionTime,Ease.Explosion));
				expandAction.AddWithDelay(new BoxColliderSizeInterpolation(m_myCollider,previewScale*2,colliderScale,m_explosionTime,Ease.Explosion,BoxColliderSizeInterpolation.ScalePivot.MidBot),0.02f);
				PositionInterpolation beamHeadInter = new PositionInterpolation(m_beamHead.transform,m_beamHead.transform.localPosition,m_beamHead.transform.localPosition + Vector3.up * beamDistance,m_explosionTime,Ease.Explosion);
				beamHeadInter.useLocalValues = true;
				expandAction.Add(beamHeadInter); 
				// When blocked, the head flattens and the side beams appear, reaching the full
				// scenario length past the SuperBomb after a 0.1 s delay.
				if (m_superBombBlocker != null) 
				{
					expandAction.Add(new ScaleInterpolation(m_beamHead.transform,new Vector3(m_beamHead.transform.localScale.x,0,0),m_explosionTime,Ease.Explosion));					
					expandAction.Add(new ActivateGameObject(m_quadSidesParent.gameObject,true)); 
					expandAction.AddWithDelay(new ScaleInterpolation(m_quadSidesParent,previewScale,finalScale,m_explosionTime,Ease.Explosion),0.1f);
				}
				expandAction.Add(new flat.QuadCircledContour.SideRadiusInterpolation(m_beamHeadContour,flat.QuadCircledContour.Side.Top,shakeDistance,m_explosionTime,Ease.Explosion));

				// After a 0.1 s hold, the beam, collider and sides thin to zero width in 0.3 s
				// while the sparks pull in to 40 % of their distance.
				ActionParallelList thinkAction = new ActionParallelList();
				thinkAction.Add(new ScaleInterpolation(m_quad.transform,initialScale,finalScaleNoUp,0.3f,Ease.InCirc));
				thinkAction.Add(new BoxColliderSizeInterpolation(m_myCollider,colliderScale,finalScaleNoUp*2,0.3f,Ease.InCirc,BoxColliderSizeInterpolation.ScalePivot.MidBot));
				thinkAction.Add(new QuadBeam.SparkleDistanceInterpolation(m_quad, m_defaultSparkDistance, m_defaultSparkDistance * 0.4f,0.1f,Ease.InSin));
				if (m_superBombBlocker != null) 
				{
					thinkAction.Add(new ScaleInterpolation(m_quadSidesParent.transform,finalScale,finalScaleNoUpSides,0.3f,Ease.InCirc));
				}
				

				ActionList currentAttackAnim = new ActionList();
				currentAttackAnim.Add(expandAction);
				currentAttackAnim.Add(new WaitAction(m_explosionStayTime));
				currentAttackAnim.Add(thinkAction);

				// The damage window, the particle window (from 0.1 s in) and the visual sequence
				// run side by side. A blocking SuperBomb shakes for 0.1 + 0.2 + 0.3 = 0.6 s,
				// starting 0.1 s in.
				ActionParallelList parallelAction = new ActionParallelList();
				parallelAction.Add(m_damageWindow);
				parallelAction.AddWithDelay(m_particlesWindow,m_explosionTime - 0.1f);
				parallelAction.Add(currentAttackAnim);
				if (m_superBombBlocker != null) 
				{
					parallelAction.AddWithDelay(new ShakeAction(m_superBombBlocker.transform,m_explosionStayTime + m_explosionTime + 0.3f,new Vector2(150.0f,150.0f),new Vector2(0.05f,0.05f)),0.1f);
				}
				m_actionAnimation.Add(parallelAction);				
				m_actionAnimation.Execute();

				m_screenShakeAction.Execute();

				// Only sideways distance is checked: a living player within 0.9 + 0.15 = 1.05 of
				// the beam line triggers slow motion, and the loop stops at the first.
				bool isActive = false; //only slowmo when a player is close by
				List<PlayerStats> activePlayers = m_gameManagersSet.playerManager.activePlayers;
				for (int i = 0; i < activePlayers.Count; i++)
				{
					PlayerStats p = activePlayers[i];
					if (p.IsAlive())
					{
						Vector3 playerDist = p.transform.position - transform.position;
						float distFwd = Mathf.Abs(Vector3.Dot(playerDist,transform.right));
						if (distFwd < m_width + 0.15f)
						{
							isActive = true;
							break;
						}
					}
				}

				if (isActive)
				{
					m_slowMo.Execute();
				}

				m_state = State.Attacking;
			}
		}

		/// <summary>
		/// Runs for each collider inside the trigger; a player is hit only while Attacking and
		/// inside the 0.5 s damage window.
		/// </summary>
		void OnTriggerStay(Collider other)
		{
			if (m_state == State.Attacking && m_damageWindow.isActive && other.CompareTag(PlayerStats.playerTag)) 
			{
				PlayerStats player = other.GetComponent(typeof(PlayerStats)) as PlayerStats;
				if (player.IsAlive()) 
				{	
					player.Hit(PlayerStats.KillCause.Enemy);
					// Pushes each of the player's chunks away from the bomb by adding 5 units per
					// second to its velocity.
					foreach (var chunk in player.c_dieAndRespawn.chunks)
					{
						var chunkBody = chunk.GetComponent<Rigidbody>();
						var dirToPlayer = chunkBody.transform.position - transform.position;
						chunkBody.velocity += dirToPlayer.normalized * 5.0f;
					}
				}
			}
		} 

		/// <summary>
		/// Only a SuperBomb kill acts, and only once, since it sets Disappearing; other causes
		/// leave the bomb as it is. It replaces the running animation with a 0.1 s head collapse
		/// followed by a 0.3 s width collapse, after which DoUpdate removes the bomb.
		/// </summary>
		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			if (dieCause == DieCause.SuperBomb && m_state != State.Disappearing)
			{
					Vector3 sourcePos = transform.position;
					float sparks = 2.0f;
					if (player != null)
					{
						sourcePos = player.transform.position;
						sparks = 10.0f;
					}

					m_actionAnimation.Stop();
					m_actionAnimation.Clear();		

					Vector3 currBeamHeadScale = m_beamHead.transform.localScale;
					m_actionAnimation.Add(new ScaleInterpolation(m_beamHead.transform,currBeamHeadScale,new Vector3(currBeamHeadScale.x,0),0.1f,Ease.Explosion));

					ActionParallelList parallelAction = new ActionParallelList();
					parallelAction.Add(new ScaleInterpolation(m_quad.transform,new Vector3(0,m_quad.transform.localScale.y),0.3f,Ease.Explosion));
					parallelAction.Add(new ScaleInterpolation(m_quadSidesParent.transform,new Vector3(0,m_quadSidesParent.transform.localScale.y),0.3f,Ease.Explosion));
					parallelAction.Add(new ScaleInterpolation(m_anticipationQuad.transform,new Vector3(0,m_anticipationQuad.transform.localScale.y),0.3f,Ease.Explosion));

					m_actionAnimation.Add(parallelAction);


					m_actionAnimation.Execute();

					m_state = State.Disappearing;
			}
		}

		/// <summary>
		/// The hide sequence built in Init serves as the base class's hide action.
		/// </summary>
		protected override Action SetupHideAction()
		{
			return m_hideEverything;
		}

		/// <summary>
		/// Pieces are colored only once Init has created them; the preview is 60 % of the way
		/// toward the background color.
		/// </summary>
		public override void SetColor(Color color) 
		{
			base.SetColor(color);

			if (m_quad != null) 
			{
				m_quad.color = color;
				for (int i = 0; i < m_quadSides.Length; i++)
				{
					m_quadSides[i].color = color;
				}

				m_beamHead.color = color;

				m_quad.sparkBackgroundColor = StyleManager.currentPalette.background;
				m_anticipationQuad.color = Color.Lerp(color,StyleManager.currentPalette.background,0.6f);
			}
		}

		public override void Remove() 
		{
			base.Remove();
			// After base removal, the bomb goes back into its pool for reuse.
			InstancePoolManager<BombermanBossBomb>.Get().AddInstanceToPool(this);
		}

		/// <summary>
		/// Action that writes a stage into its bomb when stepped, so the hide sequence resets the
		/// state in order with its other steps.
		/// </summary>
		class SetState : Action
		{
			BombermanBossBomb m_target;
			State m_state;
			public SetState(BombermanBossBomb target,State state)
			{
				m_state = state;
				m_target = target;
			}

			protected override ActionStatus Step()
			{
				m_target.m_state = m_state;
				return base.Step();
			}
		}
	}
}
