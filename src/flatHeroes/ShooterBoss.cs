/*
 * Runs a pooled boss enemy as a per-frame state machine in DoUpdate, with one shared action
 * sequence, m_actionAnimation, whose isActive flag decides when most states move on. At full
 * health the boss sits pulsing until a player attack knocks off an outer hit point; from 3 hit
 * points down it aims, empties four-bullet magazines, dashes, and at 2 or fewer also fires bursts
 * of Targeter enemies. Player bullets explode the six core pieces one by one; losing all of them
 * (three while dashing in 1D) costs an outer hit point and rebuilds the core through
 * GetReadyForNextHitPoint. Collisions, movement, aiming and shots all push the shared liquidLine
 * outline so the main ring wobbles. Reaching zero hit points plays a chained explosion, then Die,
 * onBeaten and a return to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon.flat;
using lemon;

namespace flatHeroes {
	public class ShooterBoss : EnemyBoss {
		/// <summary>
		/// Outer hit points, counted down from m_maxHitPoints (5). The boss only shoots at 3 or
		/// less, dashes in 2D at 2 or less, and fires targeters at 2 or less.
		/// </summary>
		private int m_currentHitPoints;

		/// <summary>
		/// Bullets fired from the current magazine. It is reset to 0 when a dash ends or when the
		/// boss recovers from a hit.
		/// </summary>
		private int m_shotsFired = 0;
		/// <summary>
		/// Seconds until the next bullet. It counts down only in Shooting while no animation runs;
		/// Reset sets it to -1 so the first bullet fires at once.
		/// </summary>
		private float m_bulletCdTimer;
		
		/// <summary>
		/// Shared counter. It first counts emptied magazines up to m_shootingsToTargeter (3), then
		/// counts targeters fired in a row up to m_consecutiveTargeters (5), and is zeroed at each
		/// switch.
		/// </summary>
		private int m_timesFired;
		private bool m_firingTargeters;

		/// <summary>
		/// Shooter count indexed by hit points lost (max minus current): 5 or 4 HP gives 0, 3 or 2
		/// gives 1, and 1 gives 3. The last entry also sizes the quad pool.
		/// </summary>
		private int[] m_numShooters = {0, 0, 1, 1, 3};
		
		private SphereCollider m_collider;
		private Rigidbody m_rigidbody;
		
		private float m_coreRadiusResting = 0.2f;
		/// <summary>
		/// Rings stack outward from this core radius: the magazine spans 0.44 to 0.49 and the
		/// shooter ring 0.52 to 0.56. The collider later grows to that 0.56.
		/// </summary>
		private float m_coreRadius = 0.4f;
		private float m_magazineInSpacing = 0.04f;
		private float m_magazineWidth = 0.05f;
		private float m_shooterQuadsInSpacing = 0.03f;
		private float m_outCircleWidth = 0.04f;
		
		private Quadrilateral[] m_shootingQuads;
		/// <summary>
		/// Degrees between neighbouring shooters. With n shooters the fan spans 10·(n-1) degrees
		/// centred on the aim direction.
		/// </summary>
		private float m_shooterQuadsAngle = 10f;
		private int m_magazineCapacity = 4;
		private float m_bulletsCooldown = 0.05f;
		private float m_shootCoolDown;
		/// <summary>
		/// Replaces the normal 0.05 s bullet delay once three magazines have been emptied and
		/// targeter mode is switched on.
		/// </summary>
		private float m_preTargetersCooldown = 0.2f;
		private int m_shootingsToTargeter = 3;
		private int m_consecutiveTargeters = 5;
		/// <summary>
		/// Targeter bursts only happen at this many outer hit points or fewer. At 3 HP the flag can
		/// be set, but plain shooting continues.
		/// </summary>
		private int m_targetersDuringLastAmountOfHits = 2;
		/// <summary>
		/// Scale of m_coreParent while resting. Reset also uses it as the collider factor: 0.4 ×
		/// 0.4 = 0.16 radius.
		/// </summary>
		private float m_sizeWhenSmall = 0.4f;
		
		private float m_aimRotationSpeed = 200f;
		private float m_dashDistance = 3f;
		private float m_dashTime = 0.1f;
		private float m_waitAfterDash1D = 0.8f;
		private float m_waitAfterDash2D = 0.8f;
		private float m_waitAfterHit = 0.3f;
		private float m_waitAfterHitPreRecover = 0.5f;
		private float m_waitAfterShooting = 0.3f;
		private float m_waitAfterTargeter = 0.1f;
		private float m_waitAfterLastTargeter = 0.5f;
		/// <summary>
		/// For 1 s after a core hit, IsRepellingBullets(true) is true and further core hits are
		/// ignored.
		/// </summary>
		private float m_invicincibleAfterHit = 1f;
		/// <summary>
		/// During the first 0.1 s of that window IsRepellingBullets(false) returns false, so the
		/// boss keeps its regular layer instead of the deflecting one.
		/// </summary>
		private float m_invicincibleButNotRepellingAfterHit = 0.1f;

		private float m_shootingQuadsLength = 0.3f;
		private float m_shootingQuadsWidth = 0.15f;
		public static lemon.Event onBeaten = new lemon.Event();

		/// <summary>
		/// Built once in Init as a single 0.3 s wait and re-queued after every hit, so the same
		/// instance is replayed.
		/// </summary>
		private ActionParallelList m_recoveringFromHit = new ActionParallelList();
		private WaitAction m_invincibleAfterHitAction;
		private WaitAction m_invincibleButNotRepellingAfterHitAction;

		private int m_coreMaxHitPoints = 6;
		private int m_wallLayer;
		private int m_platformLayer;
		public lemon.flat.CircleWobbly mainCircle;
		public LiquidLine liquidLinePrefab;
		private LiquidLine liquidLine;

		/// <summary>
		/// The one sequence most states poll. Every method that starts a new phase calls Stop and
		/// Clear on it before adding steps and calling Execute.
		/// </summary>
		private ActionList m_actionAnimation = new ActionList();
		/// <summary>
		/// Created once in Init and played as the first step of the death animation.
		/// </summary>
		private Action m_dampeningInterpolation;
		/// <summary>
		/// Core pieces left. Max minus current indexes the next piece to explode, so pieces go in
		/// order 0, 1, 2 and so on.
		/// </summary>
		private int m_coreCurrentHitPoints;
		private Transform m_coreParent;
		private Circle m_coreSpecialCircle;
		private Circle[] m_coreHitPoints;
		private TriangleSplitter[] m_coreSplitter;
		private TriangleSplitter m_mainSplitter;
		private TriangleSplitter m_outerCircleSplitter;
		private TriangleSplitter m_magazineCircleSplitter;
		/// <summary>
		/// 3.5 s timer started on death. The Dying state waits on it instead of on
		/// m_actionAnimation.
		/// </summary>
		private WaitAction m_waitBeforeTick;
		private Circle m_magazineCircle;
		private Circle m_outCircle;
		private PlayerStats m_currentTarget;
		private float m_scenarioMargin = 1f;
		private int m_bulletDeflectorLayer;
		private int m_regularLayer;
		/// <summary>
		/// Last frame's position, used to derive velocity. Reset zeroes it, so the first frame
		/// after Reset measures motion from the origin.
		/// </summary>
		private Vector3 m_lastPosition;
		private bool showedHints;
		private eState m_state;
		/// <summary>
		/// Set only in the Resting branch of GetReadyForNextHitPoint. Dashes use it (minus
		/// m_scenarioMargin) as the x and y bound, and the squeeze uses it as the target height.
		/// </summary>
		private float m_scenarioHalfWidth;
		/// <summary>
		/// Seconds spent in Shooting while HP is still above 3. At 10 s the shoot hint is shown.
		/// </summary>
		private float m_timeInTopState = 0f;
		private Vector3 lastDashInit;
		/// <summary>
		/// When true, Init hides the shooter ring's renderer and the shooter quads are never
		/// activated. Their transforms still set bullet and targeter directions.
		/// </summary>
		public bool deactivateOldArt = true;

		// movment simulation
		private float factorMovement = -0.44f;
		/// <summary>
		/// Strength and hit-area pairs passed to liquidLine.Hit. Motion uses the movement pair on
		/// the front and the tail pair on the back, collisions use the player and bullet pairs,
		/// aiming uses factorAim, and shots alternate between factorShoot and factorShootNegative.
		/// </summary>
		private float moventColliderSize = 0.4f;
		private float factorTailMovement = -0.28f;
		private float moventTailColliderSize = 0.4f;
		private float factorPlayer = -30f;
		private float playerColliderSize = 0.4f;
		private float factorBullet = -50f;
		private float bulletColliderSize = 0.1f;
		private float factorShoot = 1000f;
		private float shotColliderSize = 0.01f;
		private float factorShootNegative = -1000f;
		private float factorAim = 140f;
		private float aimColliderSize = 0.001f;
		private float squeezeFactor = 1.5f;
		public float shotCoolDownValue = 0.1f;
		public float factorLastFormBulletHit = 500f;
		public float factorFinalHitBullet = 1000f;
		/// <summary>
		/// Flipped before every bullet, so consecutive bullets hit the outline with +1000 then
		/// -1000. With 3 shooters it flips three times per volley.
		/// </summary>
		public float shotSign = 1f;

		public override void Init() {
			// The deflector and regular values are layer indices assigned to gameObject.layer. The
			// wall and platform values are shifted into bitmasks for the SphereCast in
			// FindValidDashDirectionSimilarTo.
			m_bulletDeflectorLayer = LayerMask.NameToLayer("DeflectBulletsRandomly");
			m_regularLayer = gameObject.layer;
			m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
			m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");

			// Added only here, so the recovery always lasts m_waitAfterHit however often
			// m_recoveringFromHit is reused.
			m_recoveringFromHit.Add(new WaitAction(m_waitAfterHit));
			
			// Groups the six core pieces and the special circle so one scale animates them
			// together. Reset sets it to 0, and the appear animation grows it to 0.4.
			m_coreParent = new GameObject("coreParent").transform;
			m_coreParent.transform.SetParentAndReset(transform);

			// The circle for the shooter
			m_coreHitPoints = new Circle[m_coreMaxHitPoints];
			m_coreSplitter = new TriangleSplitter[m_coreMaxHitPoints];
			// Each piece leaves 5/6 of the circle as space and is rotated 90 + 60·i degrees, so
			// six 60° slices tile the core. numSegments is 50/6 = 8 by integer division. Each gets
			// a hidden TriangleSplitter used when it is shot off.
			for (int i = 0; i < m_coreMaxHitPoints; i++) {
				Circle circle = Circle.GenerateGameObject();
				circle.numSegments = 50 / m_coreMaxHitPoints;
				circle.name = "shooterCircleHitPoint" + Mathf.Floor(i);
				circle.space = Mathf.PI * 2 * (1-1f/m_coreMaxHitPoints);
				circle.outRadius = m_coreRadius;
				circle.inRadius = 0;
				circle.Init();
				circle.transform.SetParentAndReset(m_coreParent);
				circle.transform.Rotate(Vector3.forward * (90 + i * 360f/m_coreMaxHitPoints));
				m_coreHitPoints[i] = circle;
				
				m_coreSplitter[i] = circle.gameObject.AddComponent<TriangleSplitter>();
				m_coreSplitter[i].Init(circle.gameObject, 0, 2);
				m_coreSplitter[i].parent.transform.parent = circle.transform;
				m_coreSplitter[i].parent.SetActive(false);
			}
			
			// not in the splitter thingie
			m_coreSpecialCircle = Circle.GenerateGameObject();
			m_coreSpecialCircle.numSegments = 50;
			m_coreSpecialCircle.name = "coreSpecialCircle";
			m_coreSpecialCircle.space = 0;
			// Larger than the pieces (0.56 vs 0.4). It sits just behind them along z and is shrunk
			// away during the first-hit cinematic.
			m_coreSpecialCircle.outRadius = m_coreRadius * 1.4f;
			m_coreSpecialCircle.inRadius = 0;
			m_coreSpecialCircle.Init();
			m_coreSpecialCircle.transform.SetParentAndReset(m_coreParent);
			m_coreSpecialCircle.transform.localPosition = -Vector3.forward * 0.01f;

			// The circle for the magazine
			m_magazineCircle = Circle.GenerateGameObject();
			m_magazineCircle.numSegments = 50;
			m_magazineCircle.name = "magazineCircle";
			m_magazineCircle.space = 0;
			// The magazine ring's space later shows how much of the magazine is spent. Shoot
			// widens it, and the end of a dash sets it back to 0.
			m_magazineCircle.outRadius = m_coreRadius + m_magazineInSpacing + m_magazineWidth;
			m_magazineCircle.inRadius = m_coreRadius + m_magazineInSpacing;
			m_magazineCircle.Init();
			
			m_magazineCircleSplitter = m_magazineCircle.gameObject.AddComponent<TriangleSplitter>();
			m_magazineCircleSplitter.Init(m_magazineCircle.gameObject, 0, 2);
			m_magazineCircleSplitter.parent.transform.parent = m_magazineCircle.transform;
			m_magazineCircleSplitter.parent.SetActive(false);
			m_magazineCircleSplitter.colorType = Palette.ColorType.Special;
			
			m_magazineCircle.transform.SetParentAndReset(transform);
			m_magazineCircle.transform.Rotate(Vector3.forward * -90);

			// The circle where the shooters are
			float distanceBetweenShooter = m_coreRadius + m_magazineInSpacing + m_magazineWidth + m_shooterQuadsInSpacing;
			
			// The shooter ring starts at 0.52, just past the magazine's outer edge plus spacing.
			// AimToTarget rotates this transform, and the shooter quads are its children.
			m_outCircle = Circle.GenerateGameObject();
			m_outCircle.numSegments = 50;
			m_outCircle.name = "outCircle";
			m_outCircle.space = 0;
			m_outCircle.outRadius = distanceBetweenShooter + m_outCircleWidth;
			m_outCircle.inRadius = distanceBetweenShooter;
			m_outCircle.Init();
			
			m_outerCircleSplitter = m_outCircle.gameObject.AddComponent<TriangleSplitter>();
			m_outerCircleSplitter.Init(m_outCircle.gameObject, 0, 2);
			m_outerCircleSplitter.parent.transform.parent = m_outCircle.transform;
			m_outerCircleSplitter.parent.SetActive(false);
			m_outerCircleSplitter.colorType = Palette.ColorType.Special;
			
			m_outCircle.transform.SetParentAndReset(transform);

			// The shooters
			m_shootingQuads = new Quadrilateral[m_numShooters[m_numShooters.Length-1]];
			for (int i = 0; i < m_shootingQuads.Length; i++) {
				Quadrilateral quad = Quadrilateral.GenerateGameObject();
				quad.name = "shooterQuad";
				// The offset is in multiples of the quad length, which the scale below sets to
				// 0.3. Half a length plus 0.52/0.3 ≈ 1.73 lengths puts the quad's base at the
				// ring's 0.52 radius. The transform itself stays at the ring centre after
				// SetParentAndReset.
				quad.AddOffset(Vector3.up * (0.5f + distanceBetweenShooter / m_shootingQuadsLength));
				
				quad.transform.SetParentAndReset(m_outCircle.transform);
				quad.transform.localScale = new Vector3(m_shootingQuadsWidth, m_shootingQuadsLength, 1);
				
				m_shootingQuads[i] = quad;
				m_shootingQuads[i].gameObject.SetActive(false);
			}
			if (deactivateOldArt) {
				m_outCircle.GetComponent<MeshRenderer>().enabled = false;
			}

			m_invincibleAfterHitAction = new WaitAction(m_invicincibleAfterHit);
			m_invincibleButNotRepellingAfterHitAction = new WaitAction(m_invicincibleButNotRepellingAfterHit);
			
			// Death-to-Die delay, started by DoDieAnimation.
			m_waitBeforeTick = new WaitAction(3.5f);
			
			// One instance serves as both outlines of mainCircle, so every Hit call deforms the
			// same line. Reset copies the prefab back over it.
			liquidLine = Instantiate(liquidLinePrefab);
			mainCircle.lineShapeIn = liquidLine;
			mainCircle.lineShapeOut = liquidLine;
			mainCircle.Init();
			m_dampeningInterpolation = liquidLine.GenerateDampeningInterpolation(1f, 0.2f, Ease.InSin);
			
			// Called last, after every part exists.
			base.Init();
		}

		/// <summary>
		/// Returns Action.dummy, so appearing plays no sound from this hook.
		/// </summary>
		protected override Action GetAppearSoundAction() {
			return Action.dummy;
		}

		public override void Reset() {
			base.Reset();
			m_collider = GetComponent<SphereCollider>();
			// Starts small (0.16). Only the first-hit cinematic widens it to the shooter ring's
			// outer radius.
			m_collider.radius = m_sizeWhenSmall * m_coreRadius;
			m_rigidbody = GetComponent<Rigidbody>();
			m_rigidbody.isKinematic = true;

			m_currentHitPoints = m_maxHitPoints;
			m_coreCurrentHitPoints = m_coreMaxHitPoints;
			m_shotsFired = 0;
			m_timesFired = 0;
			m_bulletCdTimer = -1;
			m_firingTargeters = false;
			m_coreSpecialCircle.transform.localScale = Vector3.one;
			m_coreSpecialCircle.color = StyleManager.currentPalette.enemy;
			// The core stays invisible until the Init state's intro or appear animation scales
			// m_coreParent up.
			m_coreParent.transform.localScale = Vector3.zero;
			
			if (mainCircle != null) {
				// The first Reset builds the splitter from a 1/0.55 ring; later Resets only
				// Reconstruct its chunks. Either way the ring is then set to 0.6/0.3 for play.
				if (m_mainSplitter == null) {
					mainCircle.outRadius = 1;
					mainCircle.inRadius = 0.55f;
					mainCircle.Init();

					m_mainSplitter = mainCircle.gameObject.AddComponent<TriangleSplitter>();
					m_mainSplitter.Init(mainCircle.gameObject, 0, 2);
					m_mainSplitter.parent.transform.parent = mainCircle.transform;
					m_mainSplitter.parent.SetActive(false);
					m_mainSplitter.colorType = Palette.ColorType.Attack;
				} else {
					m_mainSplitter.Reconstruct();
					m_mainSplitter.parent.SetActive(false);
					mainCircle.GetComponent<Renderer>().enabled = true;
				}
				
				mainCircle.outRadius = 0.6f;
				mainCircle.inRadius = 0.3f;
				mainCircle.UpdateVertices();

				// Restores the outline from the prefab so wobble left over from the last fight
				// does not carry over.
				liquidLine.CopyFrom(liquidLinePrefab);
			}

			if (!deactivateOldArt) {
				foreach (var quad in m_shootingQuads) {
					quad.gameObject.SetActive(false);
				}
			}
			// A full space on the shooter ring. The cinematic's FillCircleAction later animates
			// it.
			m_outCircle.space = Mathf.PI * 2;

			// Rebuilds every exploded chunk set and re-shows the real renderers the explosions had
			// turned off.
			if (m_coreSplitter != null) {
				foreach (var coreSplitter in m_coreSplitter) {
					coreSplitter.Reconstruct();
					coreSplitter.parent.SetActive(false);
				}

				foreach (var coreHitPoint in m_coreHitPoints) {
					coreHitPoint.GetComponent<Renderer>().enabled = true;
				}
				
				m_outerCircleSplitter.Reconstruct();
				m_outerCircleSplitter.parent.SetActive(false);
				m_outCircle.GetComponent<Renderer>().enabled = true;
				
				m_magazineCircleSplitter.Reconstruct();
				m_magazineCircleSplitter.parent.SetActive(false);
				m_magazineCircle.GetComponent<Renderer>().enabled = true;
			}
			m_magazineCircle.space = Mathf.PI * 2;
			m_magazineCircle.color = StyleManager.currentPalette.special;
			
			// The next DoUpdate plays the intro or appear animation from here.
			m_state = eState.Init;
			
			lastHitForm = false;
			finalHitForm = false;
			
			showedHints = false;
			m_timeInTopState = 0;
			m_lastPosition = Vector3.zero;
			
			color = StyleManager.currentPalette.enemy;
		}
		
		public override bool OnSpawn(float spawnedWithDelay) {
			return base.OnSpawn(spawnedWithDelay);
		}

		/// <summary>
		/// Rebuilds the core after an outer hit point is lost. All six pieces are restored; from
		/// Resting (the hit that ends full health) a long cinematic plays, otherwise only a short
		/// shake. Both paths end by popping the pieces to full scale and spawning a pulse, and the
		/// method leaves the state at GettingHit. playerKiller is read only in the Resting branch,
		/// so the null passed from JustLostAllCorePoints never reaches it.
		/// </summary>
		private void GetReadyForNextHitPoint(PlayerStats playerKiller) {
			m_timesFired = 0;
			m_coreCurrentHitPoints = m_coreMaxHitPoints;
			
			for (int i = 0; i < m_coreSplitter.Length; i++) {
				m_coreSplitter[i].Reconstruct();
				m_coreSplitter[i].parent.SetActive(false);
				m_coreHitPoints[i].GetComponent<Renderer>().enabled = true;
				// Outside Resting the pieces drop to zero so scaleOutLittleCirclesAction animates
				// them 0 to 1. From Resting they keep their scale inside the growing m_coreParent.
				if (m_state != eState.Resting) {
					m_coreHitPoints[i].transform.localScale = Vector3.zero;
				}
			}
			m_actionAnimation.Stop();
			m_actionAnimation.Clear();

			if (m_state == eState.Resting) {
				// Lose an extra hit point!
				if (redMode) {
					// Combined with the hit in TriggerLoseHitPoint, red mode takes the boss from 5
					// to 3, straight into the shooting phase.
					m_currentHitPoints --;
				}
				
				// The first point where the width is known. The dash bounds and the squeeze target
				// below depend on it.
				m_scenarioHalfWidth = Game.Get().GetScenarioArea().GetWidth() * 0.5f;
				
				Vector3 awayFromPlayer = transform.position - playerKiller.transform.position;
				// Physics is enabled so the boss is flung at 30 units/s away from the attacker.
				// SetKinematicAction after the 0.5 s wait freezes it again.
				m_rigidbody.isKinematic = false;
				m_rigidbody.velocity += awayFromPlayer.normalized * 30f;

				ActionParallelList resistGetToMidAndResetShootingAction = new ActionParallelList();
				resistGetToMidAndResetShootingAction.Add(new PushAwayPlayers(m_gameManagersSet.playerManager, 
				                                                          transform.position, 
				                                                          5, 
				                                                          5));
				resistGetToMidAndResetShootingAction.Add(new SetMinTimeAction(this, 0.05f));
				resistGetToMidAndResetShootingAction.AddWithDelay(new FinishMinTimeAction(this), 0.1f);
				resistGetToMidAndResetShootingAction.Add(new ShakeCameraAction(0.2f, 20f, 0.1f));

				// Players are frozen for this plus 0.5 s (2.3 s). Each player's line lands and
				// turns them awesome at this time after their own start.
				float timePlayersWatch = 1.8f;

				ActionParallelList showGloryAction = new ActionParallelList();
				showGloryAction.Add(Game.playerManager.FreezeAllPlayers(timePlayersWatch + 0.5f));
				int playerWinCounter = 0;

				List<PlayerStats> activePlayers = m_gameManagersSet.playerManager.activePlayers;
				// i counts every active player, dead ones included, so the 0.3·i stagger keeps
				// gaps where dead players were skipped.
				for (int i = 0; i < activePlayers.Count; i++) {
					PlayerStats player = activePlayers[i];
					if (!player.IsAlive()) {
						continue;
					}
					playerWinCounter ++;
					
					player.c_playerMovement.StopDashing();
					player.c_playerMovement.ResetDash();
					
					ActionParallelList lineSquareList = new ActionParallelList();

					// Example: a player 5 units away gives distance 2.0, finishSquaresTime 0.8 and
					// a perimeter of 3 + min(3, round(0.8)) = 4.
					float distance = (transform.position - player.transform.position).magnitude * 0.4f;
					float finishSquaresTime = 0.4f + distance * 0.2f;

					float finishSquaresPerimeter = 3 + Mathf.Min(3, Mathf.RoundToInt(distance * 0.4f));

					lineSquareList.Add(player.c_getAwesomeLineEffect.GenerateMoveAction(transform, player.transform, 
					                                                                 (int) finishSquaresPerimeter, 
					                                                                 0.4f, finishSquaresTime, 
					                                                                 timePlayersWatch, Ease.InCirc, 0.4f));
					lineSquareList.AddWithDelay(new SetAwesomePlayerAction(player), timePlayersWatch + 0.05f);
					
					lineSquareList.AddWithDelay(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.GainWinnerSquare, gameObject),
					                            timePlayersWatch);
					ActionParallelList finishActionAndFreeze = new ActionParallelList();
					finishActionAndFreeze.Add(new SetMinTimeAction(this, 0.01f));
					finishActionAndFreeze.AddWithDelay(new FinishMinTimeAction(this), 0.05f);
					// Fires 0.03 s before the line finishes, bracketing the landing with a short
					// SetMinTimeAction/FinishMinTimeAction pair.
					lineSquareList.AddWithDelay(finishActionAndFreeze, timePlayersWatch - 0.03f);

					showGloryAction.AddWithDelay(lineSquareList, i*0.3f);
				}
				
				showGloryAction.Add(new ScaleInterpolation(m_coreSpecialCircle.transform, 0, 0.7f, Ease.InSin));

				// Starts from wherever the push left the boss and moves it to x = 0, y = half the
				// scenario width in 0.2 s.
				PositionInterpolation squeezeAction = new PositionInterpolation(transform, new Vector3(0,m_scenarioHalfWidth, transform.position.z), 0.2f, Ease.InCirc);
				squeezeAction.useCurrentValueAsStart = true;
				
				ActionParallelList squeeze2Action = new ActionParallelList();
				squeeze2Action.Add(squeezeAction);
				squeeze2Action.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.DasherDash, gameObject));
				squeeze2Action.Add(new lemon.flat.NewCircle.OutRadiusInterpolation((lemon.flat.NewCircle)mainCircle, 1.0f, 0.2f, Ease.Explosion));
				squeeze2Action.AddWithDelay(new lemon.flat.NewCircle.InRadiusInterpolation((lemon.flat.NewCircle)mainCircle, 0.6f, 0.16f, Ease.OutQuad), 0.04f);
				squeeze2Action.AddWithDelay(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.GhostAppear, gameObject), 0.2f);
				
				// Runs in order: push and shake, settle, freeze physics, glory lines, squeeze,
				// face upright, grow the core to full size, fill the shooter ring, then enlarge
				// the collider to 0.56 in 0.01 s.
				m_actionAnimation.Add(resistGetToMidAndResetShootingAction);
				m_actionAnimation.Add(new WaitAction(0.5f));
				m_actionAnimation.Add(new SetKinematicAction(m_rigidbody, true));
				m_actionAnimation.Add(showGloryAction);
				m_actionAnimation.Add(new WaitAction(0.5f));
				m_actionAnimation.Add(squeeze2Action);
				m_actionAnimation.Add(new SetRotationAction(transform, Quaternion.identity, true));
				m_actionAnimation.Add(new ExecuteAction(new ShakeCameraAction(0.05f, 20f, 0.1f)));
				m_actionAnimation.Add(new WaitAction(0.3f));
				m_actionAnimation.Add(new ScaleInterpolation(m_coreParent, 1f, 0.2f, Ease.OutBackLight));
				m_actionAnimation.Add(new WaitAction(0.1f));
				m_actionAnimation.Add(new Circle.FillCircleAction(m_outCircle, 0.6f, 0f));
				m_actionAnimation.Add(new SphereColliderRadiusInterpolation(m_collider, m_outCircle.outRadius, 0.01f, Ease.Linear));

			} else {
				// Executed directly rather than queued, so the shake starts at once while the
				// sound and 0.3 s wait begin the sequence.
				ActionParallelList timeAndShakeAction = new ActionParallelList();
				timeAndShakeAction.Add(new SetMinTimeAction(this, 0.15f));
				timeAndShakeAction.Add(new DelayedAction(new FinishMinTimeAction(this), 0.2f));
				timeAndShakeAction.Add(new ShakeCameraAction(0.2f, 20f, 0.1f));
				timeAndShakeAction.Execute();

				m_actionAnimation.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.GhostExplode, gameObject));
				m_actionAnimation.Add(new WaitAction(0.3f));
			}

			// Every path ends here: all pieces scale to 1 together and SpawnPulse runs alongside
			// them.
			ActionParallelList scaleOutLittleCirclesAction = new ActionParallelList();
			for (int i = 0; i < m_coreSplitter.Length; i++) {
				scaleOutLittleCirclesAction.Add(new ScaleInterpolation(m_coreHitPoints[i].transform, 1, 0.3f, Ease.OutBack));
			}
			scaleOutLittleCirclesAction.Add(new DelegateAction(SpawnPulse));

			ActionParallelList timeAndShakeAction2 = new ActionParallelList();
			timeAndShakeAction2.Add(new SetMinTimeAction(this, 0.1f));
			timeAndShakeAction2.Add(new DelayedAction(new FinishMinTimeAction(this), 0.1f));
			timeAndShakeAction2.Add(new ShakeCameraAction(0.2f, 40f, 0.05f));


			m_actionAnimation.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.Repel, gameObject));
			m_actionAnimation.Add(new ExecuteAction(timeAndShakeAction2));
			m_actionAnimation.Add(scaleOutLittleCirclesAction);
			
			// DoUpdate's GettingHit case waits for this sequence, then sets up the shooters and
			// runs the recovery wait.
			m_state = eState.GettingHit;
			m_actionAnimation.Execute();
		}

		private void DoDieAnimation() {
			// Each active player's shield is set to Mantain and shown for the finale.
			List<PlayerStats> aliveAndActivePlayers = m_gameManagersSet.playerManager.activePlayers;
			for (int i = 0; i < aliveAndActivePlayers.Count; i++) {
				PlayerStats playerStats = aliveAndActivePlayers[i];
				playerStats.c_shield.mode = Shield.Mode.Mantain;
				playerStats.c_shield.Show().Execute();
			}
			
			m_state = eState.Dying;
			m_actionAnimation.Clear();
			// Cleared without Stop. The dampening runs first, then a 0.5 s wait, then all the pops
			// in parallel.
			m_actionAnimation.Add(m_dampeningInterpolation);
			
			// POP POP POP!!!!
			m_actionAnimation.Add(new WaitAction(0.5f));
			// Pop timeline relative to its start: main ring at 0, shooter ring at 0.8 s, magazine
			// ring at 1.3 s, shakes at 0, 1.5 and 2.0 s. Each group shows its chunks, hides the
			// real ring, scales and explodes them after 0.8 s, then hides the chunks.
			ActionParallelList pops = new ActionParallelList();
			
			pops.Add(new Circle.FillCircleAction(m_magazineCircle, 0.2f, RotationDirection.ClockWise));

			ChunksExplodeOriginAction explodeChunks = new ChunksExplodeOriginAction(m_mainSplitter, transform.position, 8f);
			
			ActionParallelList m_chunksExplodeAnimation = new ActionParallelList();
			m_chunksExplodeAnimation.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.SuddenBombExplode, gameObject));
			m_chunksExplodeAnimation.AddWithDelay(m_mainSplitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1), 0.5f, 0.7f, 0.7f, 0.9f, Ease.InCubic), 0.8f);
			m_chunksExplodeAnimation.AddWithDelay(explodeChunks, 0.8f);

			ActionList chunksExplodeAnimation = new ActionList();
			
			chunksExplodeAnimation.Add(new ActivateGameObject(m_mainSplitter.parent, true));
			chunksExplodeAnimation.Add(new ActivateRenderer(mainCircle.GetComponent<Renderer>(), false));
			chunksExplodeAnimation.Add(m_chunksExplodeAnimation);
			chunksExplodeAnimation.Add(new ActivateGameObject(m_mainSplitter.parent, false));
			pops.Add(chunksExplodeAnimation);
			
			pops.Add(new ShakeCameraAction(1f, 40f, 1.2f));
			
			ChunksExplodeOriginAction explodeChunksOutCircle = new ChunksExplodeOriginAction(m_outerCircleSplitter, transform.position, 8f);
			
			ActionParallelList m_chunksExplodeAnimation2 = new ActionParallelList();
			m_chunksExplodeAnimation2.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.SuddenBombExplode, gameObject));
			m_chunksExplodeAnimation2.AddWithDelay(m_outerCircleSplitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1), 0.5f, 0.7f, 0.2f, 0.5f, Ease.InCubic), 0.8f);
			m_chunksExplodeAnimation2.AddWithDelay(explodeChunksOutCircle, 0.8f);

			ActionList chunksExplodeAnimation2 = new ActionList();
			chunksExplodeAnimation2.Add(new ActivateGameObject(m_outerCircleSplitter.parent, true));
			chunksExplodeAnimation2.Add(new ActivateRenderer(m_outCircle.GetComponent<Renderer>(), false));
			chunksExplodeAnimation2.Add(m_chunksExplodeAnimation2);
			chunksExplodeAnimation2.Add(new ActivateGameObject(m_outerCircleSplitter.parent, false));
			pops.AddWithDelay(chunksExplodeAnimation2, 0.8f);
			
			
			pops.AddWithDelay(new ShakeCameraAction(0.5f, 40f, 0.3f), 1.5f);
			
			ChunksExplodeOriginAction explodeChunksMagazineCircle = new ChunksExplodeOriginAction(m_magazineCircleSplitter, transform.position, 8f);
			
			ActionParallelList m_chunksExplodeAnimation3 = new ActionParallelList();
			m_chunksExplodeAnimation3.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.SuddenBombExplode, gameObject));
			m_chunksExplodeAnimation3.AddWithDelay(m_magazineCircleSplitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1), 0.5f, 0.7f, 0.2f, 0.5f, Ease.InCubic), 0.8f);
			m_chunksExplodeAnimation3.AddWithDelay(explodeChunksMagazineCircle, 0.8f);
			
			ActionList chunksExplodeAnimation3 = new ActionList();
			chunksExplodeAnimation3.Add(new ActivateGameObject(m_magazineCircleSplitter.parent, true));
			chunksExplodeAnimation3.Add(new ActivateRenderer(m_magazineCircle.GetComponent<Renderer>(), false));
			chunksExplodeAnimation3.Add(m_chunksExplodeAnimation3);
			chunksExplodeAnimation3.Add(new ActivateGameObject(m_magazineCircleSplitter.parent, false));
			pops.AddWithDelay(chunksExplodeAnimation3, 1.3f);
			
			pops.AddWithDelay(new ShakeCameraAction(0.5f, 40f, 0.3f), 2f);
			
			m_actionAnimation.Add(pops);
			m_actionAnimation.Execute();

			// Runs beside the animation. When it ends, the Dying state calls base Die and
			// dispatches onBeaten.
			m_waitBeforeTick.Execute();
			ActionParallelList timeAndShakeAction = new ActionParallelList();
			timeAndShakeAction.Add(new SetMinTimeAction(this, 0.2f));
			timeAndShakeAction.AddWithDelay(new FinishMinTimeAction(this), 0.4f);
			timeAndShakeAction.Execute();
		}

		/// <summary>
		/// Triggered by a DelayedAction in the Resting pulse so the outline hit lines up with the
		/// end of the core's shrink.
		/// </summary>
		void Squeeze() {
			liquidLine.Hit(0, squeezeFactor, 1f);
		}
		
		/// <summary>
		/// Not Unity's Update, so the owner must call it each frame. BasicUpdate always runs, and
		/// everything after it is skipped while enemies are hidden.
		/// </summary>
		public void DoUpdate() {
			BasicUpdate();
			
			if (EnemyManager.HideAllAction.s_areEnemiesHiding) {
				return;
			}
			
			// Invincible means attack colour. The deflecting layer is used only once the 0.1 s
			// non-repelling window has passed.
			if (IsRepellingBullets(true)) {
				if (IsRepellingBullets(false)) {
					gameObject.layer = m_bulletDeflectorLayer;
				} else {
					gameObject.layer = m_regularLayer;
				}
				color = StyleManager.currentPalette.attack;
			} else {
				gameObject.layer = m_regularLayer;
				color = StyleManager.currentPalette.enemy;
			}
			
			UpdateWoblinessMovement();
			
			switch (m_state) {
				case eState.Init:
					
					// Either animation scales the core from 0 to 0.4; only its length and easing
					// differ. Appearing waits for it.
					if (m_enemyManager.IsFirstTimeWePlayThisStage()) {
						DoIntroductionAnimation();
					} else {
						DoAppearAnimation();
					}
					m_state = eState.Appearing;
					
					break;
				case eState.Appearing:
					if (!m_actionAnimation.isActive) {
						m_state = eState.Resting;
					}
					
					break;
				// Resting rebuilds its pulse each time the previous one finishes, so it loops
				// until a player attack at full health calls GetReadyForNextHitPoint.
				case eState.Resting:
					if (!m_actionAnimation.isActive) {
						m_actionAnimation.Stop();
						m_actionAnimation.Clear();
						
						// Find closest player and error the timing the next wake up
						float minDistance = 1f;
						List<PlayerStats> activePlayers = m_gameManagersSet.playerManager.activePlayers;
						for (int i = 0; i < activePlayers.Count; i++) {
							PlayerStats player = activePlayers[i];
							float dist = Vector3.SqrMagnitude(transform.position - player.transform.position) * 0.1f;
							minDistance = Mathf.Min(minDistance, dist);
						}
						minDistance = Mathf.Max(minDistance, 0.3f);
						
						float stayBigTime = 1f * minDistance;
						float timeShrinking = 0.4f * minDistance;
						float timeAtSmallest = 0.4f * minDistance;
						
						minDistance = Mathf.Max(minDistance, 0.25f);
						
						// Executed on its own, outside m_actionAnimation, so the Stop and Clear at
						// the next pulse do not cancel it.
						Action actionSqueeze = new DelayedAction(new DelegateAction(Squeeze), stayBigTime + timeShrinking + 0.06f * minDistance);
						
						ActionParallelList shrinkingAction = new ActionParallelList();
						shrinkingAction.Add(new ScaleInterpolation(m_coreParent, 
						                                           m_sizeWhenSmall, 
						                                           m_sizeWhenSmall * 0.8f, 
						                                           timeShrinking, 
						                                           Ease.InBackLight));
						// The colour starts at 60% of the small phase, reaching the special colour
						// as shrinking ends (for equal phase times). growingAction then fades it
						// back.
						shrinkingAction.AddWithDelay(new LemonObject.ColorObjectInterpolation(m_coreSpecialCircle, 
						                                                                      StyleManager.currentPalette.enemy, 
						                                                                      StyleManager.currentPalette.special, 
						                                                                      timeAtSmallest * 0.4f, 
						                                                                      Ease.InQuintic)
						                             , timeAtSmallest*0.6f);
						ActionParallelList growingAction = new ActionParallelList();
						growingAction.Add(new ScaleInterpolation(m_coreParent, 
						                                         m_sizeWhenSmall * 0.8f, 
						                                         m_sizeWhenSmall, 
						                                         timeAtSmallest, 
						                                         Ease.OutBackStrong));
						growingAction.Add(new LemonObject.ColorObjectInterpolation(m_coreSpecialCircle, 
						                                                           StyleManager.currentPalette.special, 
						                                                           StyleManager.currentPalette.enemy, 
						                                                           timeAtSmallest, 
						                                                           Ease.OutQuad));
				
						m_actionAnimation.Add(new WaitAction(stayBigTime));
						m_actionAnimation.Add(shrinkingAction);
						m_actionAnimation.Add(growingAction);
						
						
						actionSqueeze.Execute();
						m_actionAnimation.Execute();
					}
					break;
				case eState.Shooting:
					// At 5 or 4 HP the boss only counts time and may show the hint, so it never
					// aims or shoots there. The hint is hidden once HP drops.
					if (m_currentHitPoints > m_maxHitPoints - 2) {
						m_timeInTopState += Time.deltaTime;
						if (!showedHints && m_timeInTopState >= 10f) {
							ShowShootHint();
						}
						return;
					} else if (showedHints) {
						HideShootHint();
					}
					
					m_shootCoolDown -= Time.deltaTime;
					AimToTarget();
					
					if (!m_actionAnimation.isActive) {
						// At 1 HP this spawns three targeters per call. The fifth consecutive call
						// clears the flag, so StartFireTargeter queues the longer 0.5 s wait and a
						// dash follows.
						if (m_firingTargeters && m_currentHitPoints <= m_targetersDuringLastAmountOfHits) { // HardMode
							m_timesFired ++;
							if (m_timesFired >= m_consecutiveTargeters) {
								m_firingTargeters = false;
								m_timesFired = 0;
							}
							StartFireTargeter();
							break;
						}
						
						// Example cycle: four bullets 0.05 s apart, a dash after the fourth, and
						// after three such magazines targeter mode with a 0.2 s delay before the
						// next bullet.
						m_bulletCdTimer -= Time.deltaTime;
						if (m_shotsFired < m_magazineCapacity && m_bulletCdTimer <= 0) {
							Shoot();
							m_shotsFired++;
							if (m_shotsFired >= m_magazineCapacity) {
								StartDashing();
								m_timesFired++;
								if (m_timesFired >= m_shootingsToTargeter) {
									m_firingTargeters = true;
									m_timesFired = 0;
									m_bulletCdTimer = m_preTargetersCooldown;
								}
							} else {
								m_bulletCdTimer = m_bulletsCooldown;
							}
						}
					}
					break;
				// While more targeters remain, the boss keeps aiming and returns to Shooting,
				// which fires the next one. After the last one it dashes.
				case eState.FiringTargeter:
					if (m_firingTargeters) {	// another one comes before a Dash
						AimToTarget();
					}
					if (!m_actionAnimation.isActive) {
						if (m_firingTargeters) {
							m_state = eState.Shooting;
						} else {
							StartDashing();
						}
					}
					break;
				case eState.Dashing:
					// Above 3 HP the state is left as it is.
					if (m_currentHitPoints > m_maxHitPoints - 2) {
						return;
					}
					// When the wait-and-dash finishes, a settle wait is queued and Shooting
					// resumes with a full magazine (space 0). If Dash2D found no direction, the
					// sequence is empty and this runs on the next frame.
					if (!m_actionAnimation.isActive) {
						m_shotsFired = 0;
						m_actionAnimation.Stop();
						m_actionAnimation.Clear();
						if (!MoveIn2D()) {
							m_actionAnimation.Add(new WaitAction(m_waitAfterDash1D));
						} else {
							m_actionAnimation.Add(new WaitAction(m_waitAfterDash2D));
						}
						
						m_actionAnimation.Execute();
						m_state = eState.Shooting;
						m_magazineCircle.space = 0;
					}
					break;
				case eState.GettingHit:
					// After a core or outer hit, the shooters are re-fanned for the current HP and
					// the shared 0.3 s recovery wait runs before shooting.
					if (!m_actionAnimation.isActive) {
						SetUpShootingQuads();
						m_shotsFired = 0;
						m_actionAnimation.Stop();
						m_actionAnimation.Clear();
						m_actionAnimation.Add(m_recoveringFromHit);
						m_actionAnimation.Execute();
						m_state = eState.Shooting;
					}
					break;
				case eState.JustLostAllCorePoints:
					// Waits out the 0.5 s pre-recover wait queued by TriggerLoseCoreHitPoint, then
					// converts the lost core into an outer hit point.
					if (!m_actionAnimation.isActive) {
						TriggerLoseHitPoint(null);
					}
					break;
				case eState.Dying:
					// Dying waits on the 3.5 s timer, then DyingAndTick waits for the rest of the
					// explosion sequence before pooling.
					if (!m_waitBeforeTick.isActive) {
						base.Die(null, -1, DieCause.Unknown);
						m_state = eState.DyingAndTick;
						onBeaten.Dispatch();
					}
					break;
				case eState.DyingAndTick:
					if (!m_actionAnimation.isActive) {
						Remove();
					}
					break;
			}
		}

		/// <summary>
		/// showedHints stops the Shooting state from re-showing the hint every frame until
		/// HideShootHint clears it.
		/// </summary>
		private void ShowShootHint() {
			showedHints = true;
			
			List<PlayerStats> aliveAndActivePlayers = m_gameManagersSet.playerManager.activePlayers;
			for (int i = 0; i < aliveAndActivePlayers.Count; i++) {
				PlayerStats playerStats = aliveAndActivePlayers[i];;
				playerStats.c_playerButtonHint.ShowHintAction(PlayerButtonHints.Hint.Shoot).ExecuteNow();
				playerStats.c_playerButtonHint.color = StyleManager.currentPalette.special;
			}
		}

		private void HideShootHint() {
			showedHints = false;
			
			foreach (var player in m_gameManagersSet.playerManager.activePlayers) {
				player.c_playerButtonHint.HideHintIfAny();
			}
		}

		/// <summary>
		/// Phases driven by DoUpdate. IsRepellingBullets treats FiringTargeter, GettingHit and
		/// JustLostAllCorePoints as invincible.
		/// </summary>
		private enum eState {
			Init, 
			Appearing, 
			Resting,
			Shooting,
			FiringTargeter,
			Dashing,
			Reloading,
			GettingHit,
			JustLostAllCorePoints,
			Dying,
			DyingAndTick
		}
		
		/// <summary>
		/// Valid for 1 to 5 HP. At 0 the boss is already dying through DoDieAnimation.
		/// </summary>
		private int GetNumShooters() {
			return m_numShooters[m_maxHitPoints-m_currentHitPoints];
		}

		/// <summary>
		/// Example with 3 shooters: angle 20, so the quads turn -10°, 0° and +10°. A single shooter
		/// keeps identity rotation and points along the ring's up. Unused quads are disabled.
		/// </summary>
		private void SetUpShootingQuads() {
			int numShooters = m_numShooters[m_maxHitPoints-m_currentHitPoints];
			
			float angle = m_shooterQuadsAngle * (numShooters-1);
			for (int i = 0; i < numShooters; i++) {
				m_shootingQuads[i].transform.localScale = new Vector3(m_shootingQuadsWidth, m_shootingQuadsLength, 1);
				m_shootingQuads[i].transform.localRotation = Quaternion.identity;
				if (numShooters > 1) {
					m_shootingQuads[i].transform.Rotate(Vector3.forward * ((float)i/(numShooters-1) - 0.5f) * angle);
				}
				if (!deactivateOldArt) {
					m_shootingQuads[i].gameObject.SetActive(true);
				}
			}

			for (int i = numShooters; i < m_shootingQuads.Length; i++) {
				m_shootingQuads[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Each targeter is pooled, marked as an extra enemy and placed at the boss centre facing
		/// its shooter quad's current world rotation.
		/// </summary>
		private void StartFireTargeter() {
			for (int i = 0; i < GetNumShooters(); i++) {
				Targeter targeter = Enemy.GetInstanceFromPool(Enemy.Type.Targeter) as Targeter;;
				targeter.OnSpawn(0);
				targeter.BeQuickTargeter();
				targeter.extraEnemy = true;
				targeter.HasSpawnedForEnemyManager(m_gameManagersSet);
				
				targeter.transform.position = transform.position;
				targeter.transform.rotation = m_shootingQuads[i].transform.rotation;
			}
			
			m_state = eState.FiringTargeter;
			m_actionAnimation.Stop();
			m_actionAnimation.Clear();

			// m_firingTargeters is already updated by the caller, so false here means this was the
			// last of the burst.
			if (!m_firingTargeters) {
				m_actionAnimation.Add(new WaitAction(m_waitAfterLastTargeter));
			} else {
				m_actionAnimation.Add(new WaitAction(m_waitAfterTargeter));
			}
			m_actionAnimation.Execute();
		}

		/// <summary>
		/// Runs every physics step a trigger overlaps. Only bullets with an owner wobble the
		/// outline, which excludes the boss's own bullets initialised with a null owner in Shoot.
		/// </summary>
		void OnTriggerStay(Collider col) {
			if (col.tag == "Player") {
				AddWobblyForce(col.transform.position, factorPlayer, PlayerStats.defaultScale, playerColliderSize);
			}else if (col.tag == "Bullet") {
				Bullet bullet = col.GetComponent<Bullet>();
				if (bullet.owner != null) {
					// Hit by player bullet
					if (lastHitForm) {
						// After the hit that empties the core, player bullets push hard outward
						// (500, or 1000 at 1 HP) instead of the normal -50.
						if (finalHitForm) {
							AddWobblyForce(col.transform.position, factorFinalHitBullet, 0, bulletColliderSize);
						} else {
							AddWobblyForce(col.transform.position, factorLastFormBulletHit, 0, bulletColliderSize);
						}
					} else {
						AddWobblyForce (col.transform.position, factorBullet, 0, bulletColliderSize);
					}
				}
			}else if (col.tag == "Platform") {
				AddWobblyForce (col.transform.position, 1f, PlayerStats.defaultScale, 0.2f);
			}else if (col.tag == "Platform") {
			}
		}

		/// <summary>
		/// Hits only when the contact lies within the main ring's outer radius plus extraRadius. V
		/// is divided by its length to unit form, and the outline is hit in the direction from the
		/// centre toward the contact.
		/// </summary>
		void AddWobblyForce (Vector3 position, float speed, float extraRadius, float hitArea){
			Vector3 V = transform.position - position;	//Trick for force component
			float magnitude = V.magnitude;
			float distanceToCircleBullet = mainCircle.outRadius + extraRadius;	// one for the circle and other for the bullet
			if( magnitude < distanceToCircleBullet ){
				V /= magnitude;	//We complete normalize in an optimized way
				liquidLine.Hit (-V, Vector3.up, speed, hitArea);
			}
		}
		
		/// <summary>
		/// Velocity from the last frame drives two hits: one along the motion with -0.44·speed and
		/// one behind with +0.28·speed. The 1e-7 squared threshold skips standing still.
		/// </summary>
		public void UpdateWoblinessMovement () {
			Vector3 speed = (transform.position - m_lastPosition) / Time.deltaTime;
			if (speed.sqrMagnitude > 0.0000001f) {
				liquidLine.Hit (speed,	Vector3.up, speed.magnitude*factorMovement, moventColliderSize);
				liquidLine.Hit (-speed, Vector3.up, -speed.magnitude*factorTailMovement, moventTailColliderSize);
			}
			m_lastPosition = transform.position;
		}
		
		/// <summary>
		/// Example: just after a core hit, state GettingHit makes both calls true, but during the
		/// first 0.1 s the false call is overridden by the non-repelling timer.
		/// </summary>
		public bool IsRepellingBullets(bool orInvincibleToThem) {
			if (!orInvincibleToThem && m_invincibleButNotRepellingAfterHitAction.isActive) {
				return false;
			}
			
			if (m_state == eState.FiringTargeter || m_state == eState.GettingHit || m_state == eState.JustLostAllCorePoints || m_invincibleAfterHitAction.isActive) {
				return true;
			}
			return false;
		}

		private void AimToTarget() {
			// Also re-picks at random on about one frame in ten, so the target can change between
			// players of similar distance.
			if (m_currentTarget == null || !m_currentTarget.IsAlive() || UnityEngine.Random.value < 0.1f) {
				m_currentTarget = FindClosestPlayer();
			}
			if (m_currentTarget == null) {
				return;
			}
			Vector3 targetPosition = m_currentTarget.transform.position;
			// Leads the target by 0.2 s of its rigidbody velocity.
			targetPosition += m_currentTarget.GetComponent<Rigidbody>().velocity * 0.2f;
			
			Vector3 normalAim = targetPosition - transform.position;
			// LookRotation with forward fixed makes the ring's up axis point at the target in the
			// XY plane. RotateTowards caps the turn at 200°/s, about 3.3° per frame at 60 fps.
			Quaternion targetRotation = Quaternion.LookRotation(Vector3.forward, normalAim.normalized);
			
			m_outCircle.transform.rotation = Quaternion.RotateTowards(m_outCircle.transform.rotation, 
			                                                  targetRotation, 
			                                                  m_aimRotationSpeed * Time.deltaTime);
			
			liquidLine.Hit(m_outCircle.transform.up, Vector3.up, factorAim, aimColliderSize);
		}

		/// <summary>
		/// True at 2 HP or fewer. It also switches the magazine display to a full turn and doubles
		/// the core pieces needed per hit point.
		/// </summary>
		private bool MoveIn2D() {
			return m_currentHitPoints <= m_maxHitPoints - 3;
		}

		private void StartDashing() {
			m_state = eState.Dashing;
			if (!MoveIn2D()) {
				Dash1D();
			} else {
				Dash2D();
			}
		}
		
		/// <summary>
		/// Picks left or right at random and moves 3 units in 0.1 s after the post-shot wait. If
		/// that would pass the bound, it goes the other way instead, without checking that side.
		/// </summary>
		private void Dash1D() {
			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			
			Vector3 dir = Vector3.right;
			if (UnityEngine.Random.value < 0.5f) {
				dir = -dir;
			}
			Vector3 dashPosition = transform.position + dir * m_dashDistance;
			if (Mathf.Abs(dashPosition.x) > m_scenarioHalfWidth - m_scenarioMargin) {
				dashPosition = transform.position - dir * m_dashDistance;
			}
			
			PositionInterpolation dashAction = new PositionInterpolation(transform, dashPosition, m_dashTime, Ease.InOutSin);
			
			m_actionAnimation.Add(new WaitAction(m_waitAfterShooting));
			m_actionAnimation.Add(dashAction);
			
			m_actionAnimation.Execute();
		}
		
		private void Dash2D() {
			m_actionAnimation.Stop();
			m_actionAnimation.Clear();

			Vector3 dashDirection;
			
			// A random unit direction, flipped if the end point leaves the square bound, and
			// pointed at the origin if both ends leave it.
			Vector3 targetDashDirection = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0);
			targetDashDirection.Normalize();
			Vector3 dashPosition = transform.position + targetDashDirection * m_dashDistance;
			if (Mathf.Abs(dashPosition.x) > m_scenarioHalfWidth - m_scenarioMargin || 
			    Mathf.Abs(dashPosition.y) > m_scenarioHalfWidth - m_scenarioMargin) {
				targetDashDirection = -targetDashDirection;
				dashPosition = transform.position + targetDashDirection * m_dashDistance;
				if (Mathf.Abs(dashPosition.x) > m_scenarioHalfWidth - m_scenarioMargin || 
				    Mathf.Abs(dashPosition.y) > m_scenarioHalfWidth - m_scenarioMargin) {

					targetDashDirection = -transform.position;
					targetDashDirection.Normalize();
				}
			}

			// Up to ten tries. If none returns true, nothing is queued and the Dashing state moves
			// on with no dash.
			for (int i = 0; i < 10; i++) {
				if (FindValidDashDirectionSimilarTo(targetDashDirection, out dashDirection)) {
					lastDashInit = transform.position;
					dashPosition = transform.position + dashDirection * m_dashDistance;
		
		
					PositionInterpolation dashAction = new PositionInterpolation(transform, dashPosition, m_dashTime, Ease.InOutSin);
					m_actionAnimation.Add(new WaitAction(m_waitAfterShooting));
					m_actionAnimation.Add(dashAction);
					
					m_actionAnimation.Execute();
					
					break;
				}
			}
		}

		/// <summary>
		/// Casts a sphere of radius 0.36 along the full 3-unit dash, starting 0.1 ahead, against
		/// walls and platforms. After a blocked cast i, the next try is the desired direction
		/// turned by 90·(i/14 - 0.5)°: the desired direction, then -45°, -38.6° and so on up to
		/// +6.4°.
		/// </summary>
		private bool FindValidDashDirectionSimilarTo(Vector3 desiredDashDirection, out Vector3 dashDirection) {
			Vector3 aimDirection = desiredDashDirection;
			RaycastHit hitInfo;
			int maxAttempts = 15;
			float stepSpreadAngle = 90f;
			
			for (int i = 0; i < 10; i ++) {
				if (Physics.SphereCast(transform.position + aimDirection * 0.1f, m_coreRadius * 0.9f, aimDirection, out hitInfo, m_dashDistance, m_wallLayer | m_platformLayer)) {
					float factor = ((float)i) / (maxAttempts-1);
					float angleSpread = stepSpreadAngle * (factor-0.5f);
					aimDirection = Quaternion.Euler(0, 0, angleSpread) * desiredDashDirection;
				} else {
					dashDirection = aimDirection.normalized;
					return true;
				}
			}
			dashDirection = desiredDashDirection;
			return false;
		}
		
		private void Shoot() {
			for (int i = 0; i < GetNumShooters(); i++) {
				// Each bullet leaves along its quad's up axis with up to ±0.05 jitter per axis. It
				// starts 0.2 units out from the quad transform, which sits at the boss centre, and
				// 0.01 along z.
				Vector3 rndSpreadDirection = m_shootingQuads[i].transform.up + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * 0.05f;
				rndSpreadDirection.Normalize();
				Bullet bullet = InstancePoolManager<Bullet>.Get().GetInstance();
				bullet.transform.position = m_shootingQuads[i].transform.position + rndSpreadDirection.normalized * (m_shootingQuadsWidth + 0.05f) + Vector3.forward*0.01f;

				bullet.GetComponent<Renderer>().material.color = StyleManager.Get().GetSpecialColor();
				bullet.Init(null, rndSpreadDirection, m_shootingQuads[i].transform.position);

				m_shootCoolDown = shotCoolDownValue;
				shotSign *= -1;
				if (shotSign > 0) {
					liquidLine.Hit(m_outCircle.transform.up, Vector3.up, factorShoot, shotColliderSize);
				} else {
					liquidLine.Hit(m_outCircle.transform.up, Vector3.up, factorShootNegative, shotColliderSize);
				}

				m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.ShootBullet, bullet.transform.position);
			}
			// m_shotsFired is not yet incremented for this volley, so with capacity 4 it runs 0 to
			// 3. The magazine space becomes 0, 1/3, 2/3 and all of π in 1D mode, or of 2π in 2D
			// mode.
			float halfPortion = (Mathf.PI * 2);
			if (!MoveIn2D()) {
				halfPortion /= 2;
			}
			m_magazineCircle.space = halfPortion * ((float) m_shotsFired / (m_magazineCapacity-1));
		}
		
		/// <summary>
		/// The pooled pulse is given a zero force multiplier and does not throw at platforms.
		/// Controllers vibrate at the same moment.
		/// </summary>
		private void SpawnPulse() {
			new VibrateAllActivePlayersController(VibrateRotor.Strong, 1, 0.2f, 0.2f, Ease.Linear).Execute();
			
			BomberBossWavePulse pulse = InstancePoolManager<BomberBossWavePulse>.Get().GetInstance();
			pulse.HasSpawnedForEnemyManager(m_gameManagersSet);
			
			pulse.transform.position = transform.position + Vector3.forward * 0.01f;
			pulse.transform.rotation = Quaternion.identity;
			pulse.SetForceMultiplier(0f);
			pulse.throwAtPlatforms = false;
			pulse.radiusOffset = -18;
			pulse.expandTimeMultiplier = 5;
			
			pulse.SetOwner(this);
		}

		/// <summary>
		/// Same shape as DoAppearAnimation but longer (0.8 s vs 0.5 s) with a stronger overshoot.
		/// </summary>
		private void DoIntroductionAnimation() {
			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			
			m_actionAnimation.Add(new ScaleInterpolation(m_coreParent, 0f, m_sizeWhenSmall, 0.8f, Ease.OutBackStrong));
			m_actionAnimation.Execute();
		}
		
		private void DoAppearAnimation() {
			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			
			m_actionAnimation.Add(new ScaleInterpolation(m_coreParent, 0f, m_sizeWhenSmall, 0.5f, Ease.OutBackLight));
			m_actionAnimation.Execute();
		}

		/// <summary>
		/// Also the length of m_numShooters, whose index is max minus current.
		/// </summary>
		private int m_maxHitPoints = 5;
		public bool lastHitForm;
		public bool finalHitForm;

		/// <summary>
		/// Explodes the next core piece for a player bullet, unless the boss is already recovering
		/// or invincible. Pieces needed per outer hit point are 3 in 1D mode and 6 in 2D mode;
		/// reaching that count sets JustLostAllCorePoints instead of GettingHit.
		/// </summary>
		private void TriggerLoseCoreHitPoint(PlayerStats playerKiller) {
			if (m_state == eState.GettingHit || m_state == eState.JustLostAllCorePoints) {
				return;
			}
			
			if (IsRepellingBullets(true)) {
				return;
			}
			playerKiller.ResetDash();
			
			m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.SwapperDie, gameObject);
			
			int limitToSwitchMode = m_coreMaxHitPoints;
			if (!MoveIn2D()) {
				limitToSwitchMode = m_coreMaxHitPoints/2;
			}

			

			// Example: with 6 of 6 left, piece 0 explodes; with 4 left, piece 2.
			MeshSplitter splitter = m_coreSplitter[m_coreMaxHitPoints - m_coreCurrentHitPoints];
			Circle hitPoint = m_coreHitPoints[m_coreMaxHitPoints - m_coreCurrentHitPoints];

			ChunksExplodeOriginAction explodeChunks = new ChunksExplodeOriginAction(splitter, transform.position, 8f);

			ActionParallelList m_chunksExplodeAnimation = new ActionParallelList();
			m_chunksExplodeAnimation.Add(splitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1), 0.5f, 0.7f, 0.2f, 0.5f, Ease.InCubic));
			m_chunksExplodeAnimation.Add(explodeChunks);

			ActionList chunksExplodeAnimation = new ActionList();
			chunksExplodeAnimation.Add(new ActivateGameObject(splitter.parent, true));
			chunksExplodeAnimation.Add(new ActivateRenderer(hitPoint.GetComponent<Renderer>(), false));
			chunksExplodeAnimation.Add(m_chunksExplodeAnimation);
			chunksExplodeAnimation.Add(new ActivateGameObject(splitter.parent, false));

			chunksExplodeAnimation.Execute();

			ActionParallelList timeAndShakeAction = new ActionParallelList();
			timeAndShakeAction.AddWithDelay(new SetMinTimeAction(this, 0.8f), 0.1f);
			timeAndShakeAction.AddWithDelay(new FinishMinTimeAction(this), 0.2f);
			timeAndShakeAction.Add(new ShakeCameraAction(0.2f, 20f, 0.1f));
			timeAndShakeAction.Execute();
			
			
			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			// The two invincibility timers run on their own flags, and IsRepellingBullets checks
			// them directly.
			m_actionAnimation.Add(new ExecuteAction(m_invincibleAfterHitAction));
			m_actionAnimation.Add(new ExecuteAction(m_invincibleButNotRepellingAfterHitAction));
			m_actionAnimation.Add(new WaitAction(m_waitAfterHitPreRecover));
			
			m_actionAnimation.Execute();
			
			m_state = eState.GettingHit;
			
			// Computed before the decrement. In 1D mode (limit 3) hits with 0, 1 and 2 pieces
			// already lost give false, false, true, so only the emptying hit sets it. finalHitForm
			// also needs 1 outer HP.
			lastHitForm = limitToSwitchMode - (this.m_coreMaxHitPoints - this.m_coreCurrentHitPoints) == 1;
			finalHitForm = lastHitForm && this.m_currentHitPoints == 1;
			
			m_coreCurrentHitPoints -= 1;
			if (m_coreMaxHitPoints - m_coreCurrentHitPoints >= limitToSwitchMode) {
				m_state = eState.JustLostAllCorePoints;
			}
		}

		/// <summary>
		/// Also called with null from JustLostAllCorePoints. Reaching 3 HP, where shooting starts,
		/// resumes the music, and each surviving hit reports 1/5 of the health to the base Hit.
		/// </summary>
		public void TriggerLoseHitPoint(PlayerStats playerKiller) {
			m_currentHitPoints -= 1;
			
			if (m_currentHitPoints == m_maxHitPoints - 2) {
				new MusicManager.ResumeMusicAction().Execute();
			}
			
			if (m_currentHitPoints <= 0) {
				DoDieAnimation();
			} else {
				m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.SnakeExplodeHead, gameObject);
				base.Hit(1f/m_maxHitPoints, playerKiller, DieCause.Unknown);
				GetReadyForNextHitPoint(playerKiller);
			}
		}

		/// <summary>
		/// Hiding the boss also runs RetrieveShootingFromPlayers alongside the base hide action.
		/// </summary>
		protected override Action SetupHideAction() {
			ActionParallelList actionList = new ActionParallelList();
			actionList.Add(base.SetupHideAction());
			actionList.Add(new RetrieveShootingFromPlayers(m_gameManagersSet.playerManager));
			return actionList;
		}
		
		/// <summary>
		/// One-step action that calls YouSucker on every active player, then returns the base Step
		/// result.
		/// </summary>
		private class RetrieveShootingFromPlayers : Action {
			private PlayerManager m_playerManager;

			public RetrieveShootingFromPlayers(PlayerManager playerManager) {
				m_playerManager = playerManager;
			}
			
			protected override ActionStatus Step() {
				List<PlayerStats> activePlayers = m_playerManager.activePlayers;
				for (int i = 0; i < activePlayers.Count; i++) {
					activePlayers[i].YouSucker();
				}
				return base.Step();
			}
		}

		/// <summary>
		/// While appearing, all hits are ignored. A player attack takes an outer hit point only at
		/// full health and otherwise repels the attacker. Bullets go through
		/// TriggerLoseCoreHitPoint unless the boss is recovering or dying.
		/// </summary>
		public override void Die (PlayerStats player, int attackID, DieCause dieCause) {
			if (m_state == eState.Appearing) {
				return;
			}
			if (dieCause == DieCause.PlayerAttack) {
				if (m_currentHitPoints < m_maxHitPoints) {
					player.c_attackCircle.Repel(transform.position, 1f, 0.4f);
				} else {
					TriggerLoseHitPoint(player);
				}
			} else if (dieCause == DieCause.PlayerBullet) {
				if (m_state == eState.GettingHit || m_state == eState.Dying || m_state == eState.DyingAndTick) {
					return;
				}
				TriggerLoseCoreHitPoint(player);
			}
			
		}

		/// <summary>
		/// The magazine ring ignores the given colour and always takes the palette's special
		/// colour. The quads are coloured only when the old art is shown.
		/// </summary>
		public override void SetColor(Color color) {
			base.SetColor(color);
			mainCircle.color = color;
			if (!deactivateOldArt) {
				for(int i = 0; i < m_shootingQuads.Length; i++) {
					m_shootingQuads[i].color = color;
				}
			}
			m_outCircle.color = color;
			for(int i = 0; i < m_coreHitPoints.Length; i++) {
				m_coreHitPoints[i].color = color;
			}
			m_magazineCircle.color = StyleManager.currentPalette.special;
		}

		/// <summary>
		/// Hides any shoot hint still on screen before returning this instance to the ShooterBoss
		/// pool.
		/// </summary>
		public override void Remove() {
			base.Remove();
			
			HideShootHint();
			
			InstancePoolManager<ShooterBoss>.Get().AddInstanceToPool(this);
		}
	}
}
