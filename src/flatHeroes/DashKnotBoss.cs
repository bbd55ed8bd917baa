/*
 * Drives a grid-bound boss head that steps one grid cell at a time toward the closest player,
 * leaving a trail whose capsule colliders form a barrier behind it. DoUpdate runs a state machine:
 * after the appear animation the boss chases, choosing a new jump in JumpToPosition only once the
 * previous move animation has finished, while UpdateColliders stretches or adds tail capsules
 * every frame. Touching a tail capsule that is not one of its newest, found by OnTriggerEnter or
 * by a ray swept along the frame's movement, makes that tail's owner lose a hit point in
 * TriggerLoseHitPoint. That leads either to a damage animation and a return to chasing, or to a
 * death animation before the boss goes back to its pool. Every animation shares m_actionAnimation,
 * whose isActive flag is what most state changes wait on.
 */
using UnityEngine;
using System.Collections.Generic;

using lemon;
using lemon.flat;


namespace flatHeroes
{
	/// <summary>
	/// Implements KillPlayerCapsuleInterface so its tail capsules can report their removal and lead
	/// back to this boss's GameObject.
	/// </summary>
	public class DashKnotBoss : EnemyBoss, KillPlayerCapsuleInterface
	{
		/// <summary>
		/// States advance in DoUpdate; GettingDamage, Dying and DyingAndTick wait on
		/// m_actionAnimation or m_waitBeforeTick, and ProcessCollision reacts only while Chasing.
		/// </summary>
		private enum eState
		{
			Init,
			Appearing,
			Chasing,
			GettingDamage,
			Dying,
			DyingAndTick,
		};


		/// <summary>
		/// Full-health hit points; Reset copies this into m_currentHintPoints and
		/// TriggerLoseHitPoint subtracts one per tail hit, so three hits kill the boss.
		/// </summary>
		private int m_maxHintPoints = 3;
		private int m_currentHintPoints = 0;

		/// <summary>
		/// GetRadius adds m_radiusExtraPerLevel per remaining hit point, so the head shrinks from
		/// 0.21 at 3 points to 0.17 at 1.
		/// </summary>
		private float m_radiusFlat = 0.15f;
		private float m_radiusExtraPerLevel = 0.02f;

		/// <summary>
		/// Trail lifeTime grows by m_tailLengthExtraPerLevel per lost hit point: 6.5, then 8.5,
		/// then 10.5.
		/// </summary>
		private float m_tailLengthFlat = 6.5f;
		private float m_tailLengthExtraPerLevel = 2f;

		/// <summary>
		/// Size of one step; GenerateGridPosition snaps targets to multiples of it, and the
		/// look-ahead distances in the jump checks are expressed in it.
		/// </summary>
		private float m_gridSize = 0.3f;

		/// <summary>
		/// GetSpeed adds m_speedMultiplier to m_speedFlat per lost hit point.
		/// </summary>
		private float m_speedFlat = 2f;
		private float m_speedMultiplier = 0.5f;

	    /// <summary>
	    /// Bit masks built in Init; m_enemyPlatformLayerMask alone keeps the raw layer index, which
	    /// SetOwner receives, while m_enemyPlatformLayer holds its mask.
	    /// </summary>
	    private int m_ownHeadLayer;
		private int m_wallLayer;
        private int m_platformLayer;
        private int m_enemyPlatformLayerMask;
        private int m_playerLayer;
        private int m_enemyPlatformLayer;

		/// <summary>
		/// Running total of the doubled triangle areas swept since the newest tail capsule started;
		/// UpdateColliders begins a new capsule once it exceeds m_minimumAccumArea.
		/// </summary>
		private float m_acumulatedTriganleAreas;
		private float m_minimumAccumArea = 0.01f;

		private QuadCircledContour m_headCircledContour;

		private Shape m_headObject;
		public TrailTail c_trailTail;
		/// <summary>
		/// Tail capsules from oldest to newest; entries leave the list through
		/// ColliderHasBeenRemoved.
		/// </summary>
		private List<KillPlayerCapsuleTrigger> m_tailColliders = new List<KillPlayerCapsuleTrigger>();

		private SphereCollider m_myCollider;

		private TriangleSplitter m_trailTriangleSplitter;
		private VoronoiSplitter m_headSplitter;

	    /// <summary>
	    /// Contour side facing the direction of travel, held at m_activeSideRadius.
	    /// </summary>
	    private QuadCircledContour.Side m_lastQuadSide;

		/// <summary>
		/// Unit axis of the last jump and its opposite; the normal sets the bounce direction after
		/// a hit and the direction of the hit particles.
		/// </summary>
		private Vector3 m_lastDirection;
		private Vector3 m_lastNormal;

		/// <summary>
		/// Set by a hit and cleared after the next jump; while it is set,
		/// ShouldNextJumpBeOnDirection refuses to continue straight ahead.
		/// </summary>
		private bool m_justHitSomething;

		private int m_numJumps;
		/// <summary>
		/// Divides the jump duration in JumpToPosition; it ranges from 1 to 5 and grows during
		/// straight runs.
		/// </summary>
		private float m_currentSpeedMultiplier;

		/// <summary>
		/// Contour side radii: 1.5 for sides not facing travel, 0.6 for the side that does.
		/// </summary>
		private float m_defaultSideRadius = 1.5f;
		private float m_activeSideRadius = 0.6f;

		private eState m_state = eState.Init;

		private ActionList m_actionAnimation = new ActionList();
		/// <summary>
		/// Kept as a field so the Dying state can see when this part of the death animation ends
		/// while the rest keeps running.
		/// </summary>
		private WaitAction m_waitBeforeTick;

		/// <summary>
		/// Head position at the previous check; CastRays sweeps from it to the current position.
		/// </summary>
		private Vector3 m_lastPos;


		public DashKnotBoss()
		{
		}


		/// <summary>
		/// Builds the head shape and its Voronoi pieces once; Reset later puts them back without
		/// rebuilding.
		/// </summary>
		public override void Init()
		{
			// NameToLayer returns an index; shifting 1 by it gives the bit that the sphere casts
			// combine into layer masks.
			m_enemyPlatformLayerMask = LayerMask.NameToLayer("EnemyPlatformLayer");
			m_enemyPlatformLayer = 1 << m_enemyPlatformLayerMask;
            m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
            m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
            m_playerLayer = 1 << LayerMask.NameToLayer("Player");
            m_ownHeadLayer = 1 << this.gameObject.layer;

		    // Head is a separate contour shape parented to the boss, scaled by m_radiusFlat and
		    // pushed 0.05 toward the camera side along -z.
		    m_headObject = Shape.GenerateGameObject();
			m_headCircledContour = new QuadCircledContour();
			m_headCircledContour.sideRadius = 0f;
			m_headCircledContour.rightSideRadius = -10f;
			m_headCircledContour.numSegmentsPerSide = 24;
			m_headObject.SetOutContour(m_headCircledContour);
		    m_headObject.UpdateVertices();

		    m_headObject.name = "DashKnotHead";
		    m_headObject.transform.parent = this.transform;
		    m_headObject.transform.ResetLocal();
		    m_headObject.transform.localScale = Vector3.one * m_radiusFlat;
		    m_headObject.transform.localPosition -= Vector3.forward * 0.05f;

		    m_myCollider = this.GetComponent<SphereCollider>();

			// Pieces for the death explosion are prepared now and kept hidden until DoDieAnimation
			// shows them.
			m_headSplitter = m_headObject.gameObject.AddComponent<VoronoiSplitter>();
			m_headSplitter.Init(m_headObject.gameObject, 10, 1, VoronoiSplitter.PointsComposition.linear, 2);
			m_headSplitter.parent.transform.parent = m_headObject.transform;
			m_headSplitter.parent.SetActive(false);
			// Head starts at zero scale; the appear and introduction animations grow it from 0.
			m_headObject.transform.localScale = Vector3.zero * 0.001f;

			m_waitBeforeTick = new WaitAction(0.5f);

			base.Init();
		}


		public override bool OnSpawn(float spawnedWithDelay)
		{
			// Seeds the sweep origin for CastRays at the spawn point.
			m_lastPos = transform.position;
			return base.OnSpawn(spawnedWithDelay);
		}


		protected override Action GetAppearSoundAction()
		{
			return Action.dummy;
		}

		/// <summary>
		/// Puts a pooled instance back to full hit points, heading down with its normal up, top
		/// contour side active and an empty tail.
		/// </summary>
		override public void Reset()
		{
			base.Reset();

			m_state = eState.Init;

			m_currentHintPoints = m_maxHintPoints;

			m_lastDirection = Vector3.down;
			m_lastNormal = -m_lastDirection;
			m_lastQuadSide = QuadCircledContour.Side.Top;

			m_numJumps = 0;
			m_currentSpeedMultiplier = 1f;

			m_justHitSomething = false;

			// The head parts exist only after Init has built them, hence the null checks.
			if (m_headObject != null)
			{
			    m_myCollider.enabled = true;
			    m_headObject.transform.localScale = Vector3.zero * 0.001f;
				m_headObject.GetComponent<Renderer>().enabled = true;
				m_headCircledContour.sideRadius = m_defaultSideRadius;
			}

			if (m_headSplitter != null)
			{
				m_headSplitter.Reconstruct();
				m_headSplitter.parent.SetActive(false);
			}

			// The trail splitter exists only after a death animation created it.
			if (m_trailTriangleSplitter != null)
			{
				m_trailTriangleSplitter.Reconstruct();
				m_trailTriangleSplitter.parent.SetActive(false);
			}


			c_trailTail.ClearTrail();
			c_trailTail.StopEmitting();
			c_trailTail.trailAnchorParent = this.transform.parent;
		    c_trailTail.trailObj.GetComponent<Renderer>().enabled = true;

			// Hit points were just reset to max, so numHitsLost is 0 and lifeTime equals
			// m_tailLengthFlat.
			int numHitsLost = m_maxHintPoints - m_currentHintPoints;
			c_trailTail.lifeTime = m_tailLengthFlat + numHitsLost * m_tailLengthExtraPerLevel;

		    // Clears every tail capsule left from the previous life.
		    DestroyAllColliders();

			color = StyleManager.currentPalette.enemy;
		}


		/// <summary>
		/// Damage animation after a non-fatal hit; DoUpdate returns to Chasing once
		/// m_actionAnimation finishes, which is no sooner than the 2 WaitAction inside it.
		/// </summary>
		private void GetReadyForNextHitPoint(Vector3 splitPoint, bool autoHit)
		{
			m_state = eState.GettingDamage;

			m_numJumps = 0;

			// Stops the jump in progress so the damage animation alone drives the transform.
			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			// Split point takes the head's z so the trail is split in its plane.
			splitPoint = new Vector3(splitPoint.x, splitPoint.y, this.transform.position.z);

			ActionParallelList splitTailAction = new ActionParallelList();
			splitTailAction.Add(new SetMinTimeAction(this, 0.1f));
			splitTailAction.AddWithDelay(new SplitAndHideTailAction(c_trailTail, splitPoint, 0.1f, 0.7f), 0.05f);
			splitTailAction.Add(new QuadCircledContour.GeneralSideRadiusInterpolation(m_headCircledContour, m_defaultSideRadius, 0.05f, Ease.Explosion));
			// Head pops from 1.2 times its previous size down to the new one: at 2 hit points,
			// from 0.21 * 1.2 = 0.252 to 0.19.
			splitTailAction.AddWithDelay(new ScaleInterpolation(m_headObject.transform, GetRadius(m_currentHintPoints+1) * 1.2f, GetRadius(m_currentHintPoints), 0.3f, Ease.OutBackStrong), 0.02f);
			// On a self hit the head bounces one grid step along m_lastNormal, back away from the
			// tail it ran into, snapped to the grid.
			if (autoHit) splitTailAction.AddWithDelay(new PositionInterpolation(this.transform, GenerateGridPosition(this.transform.position + m_lastNormal * m_gridSize), 0.3f, Ease.OutBack), 0.02f);
			splitTailAction.AddWithDelay(new FinishMinTimeAction(this), 0.4f);
			splitTailAction.Add(new ShakeCameraAction(0.2f, 20f, 0.1f));
			splitTailAction.Add(new WaitAction(2f));
			splitTailAction.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.SnakeHide));
			splitTailAction.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.SeekingMineExplode));

			m_actionAnimation.Add(splitTailAction);
			m_actionAnimation.Execute();

			// m_currentHintPoints was already decremented, so after the first hit the trail lives
			// 6.5 + 1 * 2 = 8.5.
			int numHitsLost = m_maxHintPoints - m_currentHintPoints;
			c_trailTail.lifeTime = m_tailLengthFlat + numHitsLost * m_tailLengthExtraPerLevel;
		}


		/// <summary>
		/// Fatal-hit animation: breaks the trail into pieces, shakes the camera and explodes the
		/// head; DoUpdate then calls base.Die and later Remove.
		/// </summary>
		private void DoDieAnimation(Vector3 splitPoint, bool autoHit)
		{
			m_state = eState.Dying;

			m_actionAnimation.Clear();

			c_trailTail.StopEmitting();
		    // A fresh TriangleSplitter is built on the trail at each death, replacing one from an
		    // earlier life, so the pieces match the trail's current shape.
		    if (m_trailTriangleSplitter != null)
		    {
		        Destroy(m_trailTriangleSplitter.parent);
				Destroy(m_trailTriangleSplitter);
		    }
		    m_trailTriangleSplitter = c_trailTail.gameObject.AddComponent<TriangleSplitter>();
		    m_trailTriangleSplitter.Init(c_trailTail.trailObj, 0, 2);
		    m_trailTriangleSplitter.parent.transform.parent = c_trailTail.trailObj.transform;
		    m_trailTriangleSplitter.parent.SetActive(false);

		    m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.SuddenBombHit, gameObject);
		    m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.SeekingMineExplode, gameObject);

		    ActionParallelList bigExplodeAction = new ActionParallelList();
		    bigExplodeAction.Add(new SetMinTimeAction(this, 0.05f));
		    bigExplodeAction.Add(new DestroyTrailInPieces(m_trailTriangleSplitter, c_trailTail, splitPoint, 3f, 1f));
		    bigExplodeAction.Add(new ShakeCameraAction(0.15f, 20f, 0.1f));
		    // On a self hit the head moves one grid step along -m_lastNormal, which is
		    // m_lastDirection.
		    if (autoHit) bigExplodeAction.AddWithDelay(new PositionInterpolation(this.transform, GenerateGridPosition(this.transform.position - m_lastNormal * m_gridSize), 0.3f, Ease.OutBack), 0.02f);
		    bigExplodeAction.AddWithDelay(new FinishMinTimeAction(this), 0.4f);
		    bigExplodeAction.AddWithDelay(new ShakeCameraAction(0.9f, 80f, 0.05f), 0.15f);
			
			// Head explosion sequence: show the pieces, hide the solid head renderer, scale and
			// scatter the pieces, then hide them again; it starts 1.4 after the list begins.
			ChunksExplodeOriginAction explodeShape = new ChunksExplodeOriginAction(m_headSplitter, m_headObject.transform.position, 8f);
            
			ActionParallelList bigExplosionAction = new ActionParallelList();
			bigExplosionAction.Add(m_headSplitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1f), 0.5f, 0.7f, 1f, 1.5f, Ease.InCubic));
			bigExplosionAction.Add(explodeShape);
			bigExplosionAction.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.TargeterExplode, this.gameObject));

			ActionList bigExplosionListWithParents = new ActionList();
			bigExplosionListWithParents.Add(new ActivateGameObject(m_headSplitter.parent, true));
			bigExplosionListWithParents.Add(new ActivateRenderer(m_headObject.GetComponent<Renderer>(), false));
			bigExplosionListWithParents.Add(bigExplosionAction);
			bigExplosionListWithParents.Add(new ActivateGameObject(m_headSplitter.parent, false));

			bigExplodeAction.AddWithDelay(bigExplosionListWithParents, 1.4f);
			bigExplodeAction.AddWithDelay(new ShakeCameraAction(0.2f, 20f, 0.25f), 1.4f);
			// The Dying state polls this wait to call base.Die, and DyingAndTick then waits for
			// the whole list before Remove.
			bigExplodeAction.Add(m_waitBeforeTick);

		    m_actionAnimation.Add(bigExplodeAction);
		    m_actionAnimation.Execute();
		}


		/// <summary>
		/// Per-frame state machine; only BasicUpdate runs while enemies are hidden.
		/// </summary>
		public void DoUpdate()
		{
			BasicUpdate();

			if (EnemyManager.HideAllAction.s_areEnemiesHiding) return;

			switch (m_state)
			{
			case eState.Init:
				// Waits until Init has built the head.
				if (m_headObject != null)
				{
					// The first play of a stage uses the longer introduction, which also resumes
					// the music.
					if (m_enemyManager.IsFirstTimeWePlayThisStage()) DoIntroductionAnimation();
					else DoAppearAnimation();
					m_state = eState.Appearing;
				}
				break;
			case eState.Appearing:
				// Trail is shown only after the head has finished growing.
				if (!m_actionAnimation.isActive)
				{
					c_trailTail.ShowTrailTail().Execute();
					m_state = eState.Chasing;
				}
				break;

			case eState.GettingDamage:
				if (!m_actionAnimation.isActive)
				{
					m_state = eState.Chasing;
					c_trailTail.StartEmitting();

					// Resets the sweep origin so the first ray after recovery does not span the
					// knockback move.
					m_lastPos = this.transform.position;
				}
				break;
			case eState.Chasing:
					// The head moves by interpolation between frames, so on top of OnTriggerEnter
					// a ray from last frame's position to the current one also reports capsules
					// passed through during the frame.
					UpdateChasing();
					Vector3 rayDir = this.transform.position - m_lastPos;
					float distance = rayDir.magnitude;

					CastRays(rayDir, distance);
					m_lastPos = this.transform.position;
				break;
			case eState.Dying:
				// base.Die is called once the tick wait ends, then the boss waits for the rest of
				// the death animation.
				if (!m_waitBeforeTick.isActive)
				{
					base.Die(null, -1, DieCause.Unknown);
					m_state = eState.DyingAndTick;
				}
				break;
			case eState.DyingAndTick:
				if (!m_actionAnimation.isActive)
				{
					Remove();
				}
				break;
			}
		}

		private void DoAppearAnimation()
		{
			m_actionAnimation.Clear();
			// Grows the head from 0 to the full-health radius 0.21 in 0.5.
			m_actionAnimation.Add(new ScaleInterpolation(m_headObject.transform, 0f, GetRadius(m_maxHintPoints), 0.5f, Ease.OutQuad));
			m_actionAnimation.Execute();
		}

		private void DoIntroductionAnimation()
		{
			m_actionAnimation.Clear();
			m_actionAnimation.Add(new WaitAction(0.5f));
			m_actionAnimation.Add(new ScaleInterpolation(m_headObject.transform, 0f, GetRadius(m_maxHintPoints), 1f, Ease.OutBack));
			m_actionAnimation.Add(new WaitAction(0.4f));
			m_actionAnimation.Add(new MusicManager.ResumeMusicAction());
			m_actionAnimation.Execute();
		}


		/// <summary>
		/// Example: 3 hit points give 0.15 + 3 * 0.02 = 0.21.
		/// </summary>
		private float GetRadius(int hitPoints)
		{
			return m_radiusFlat + hitPoints * m_radiusExtraPerLevel;
		}


		/// <summary>
		/// The result depends on hit points lost, read from m_currentHintPoints rather than the
		/// argument: 2 at full health, 2.5 after one hit, 3 after two.
		/// </summary>
		private float GetSpeed(int hitPoints)
		{
			int numHitsLost = m_maxHintPoints - m_currentHintPoints;
			return m_speedFlat + m_speedMultiplier * numHitsLost;
		}


		private void UpdateChasing()
		{
			// Nothing happens while replaying, not even collider updates.
			if (replayableEnemy != null && replayableEnemy.IsReplaying()) return;

			// A new jump is chosen only after the previous move animation ends, so the head
			// advances one step at a time.
			if (!m_actionAnimation.isActive)
			{
				PlayerStats playerToChase = FindClosestPlayer();
				if (playerToChase == null) return;

				JumpToPosition(playerToChase.transform.position);
			}

			// Tail capsules follow the head every frame, also mid-jump.
			UpdateColliders();
		}


		/// <summary>
		/// Picks one axis-aligned direction toward targetPosition in up to two rounds of checks,
		/// adjusts the speed multiplier, and starts a move of at most one grid step.
		/// </summary>
		private void JumpToPosition(Vector3 targetPosition)
		{
			Vector3 fromTo = targetPosition - this.transform.position;
			// Works in the XY plane only.
			fromTo = MathUtils.RemoveAxisFromVector(fromTo, Vector3.forward);

			bool found=false;

		    Vector3 directionToTake = fromTo;

			// found is still false, so this block always runs and the vertical step is tried
			// first.
			if (!found || Mathf.Abs(fromTo.y) > Mathf.Abs(fromTo.x))
			{
				// Mathf.Sign returns 1 for 0, so a zero offset counts as positive.
				Vector3 directionY = new Vector3(0f, Mathf.Sign(fromTo.y));

				if (ShouldNextJumpBeOnDirection(directionY))
				{
					directionToTake = directionY;
					found = true;
				}
			}

		    // The horizontal step is tried when the vertical one failed, and replaces it when |x|
		    // dominates: fromTo (1, 0.4) tries up, then takes right if that passes.
		    if (!found || Mathf.Abs(fromTo.x) > Mathf.Abs(fromTo.y))
		    {
				Vector3 directionX = new Vector3(Mathf.Sign(fromTo.x), 0f);

				if (ShouldNextJumpBeOnDirection(directionX))
				{
					directionToTake = directionX;
					found = true;
				}
		    }

			// Neither step toward the target passed, so the opposite ones are tried, starting with
			// the axis of the last move.
			if (!found)
			{
				if (Mathf.Abs(m_lastDirection.y) > 0.5f)
				{
					directionToTake = new Vector3(0f, -Mathf.Sign(fromTo.y));
					found = ShouldNextJumpBeOnDirection(directionToTake);
					if (!found)
					{
						directionToTake = new Vector3(-Mathf.Sign(fromTo.x), 0f);
						found = ShouldNextJumpBeOnDirection(directionToTake);
					}
				}
				else
				{
					directionToTake = new Vector3(-Mathf.Sign(fromTo.x), 0f);
					found = ShouldNextJumpBeOnDirection(directionToTake);
					if (!found)
					{
						directionToTake = new Vector3(0f, -Mathf.Sign(fromTo.y));
						found = ShouldNextJumpBeOnDirection(directionToTake);
					}
				}
			}

			// The second round repeats the search with the looser CanNextJumpBeOnDirection, which
			// only checks reversal and nearby walls.
			if (!found)
		    {
				Vector3 directionY = new Vector3(0f, Mathf.Sign(fromTo.y));

				if (CanNextJumpBeOnDirection(directionY))
				{
					directionToTake = directionY;
					found = true;
				}
		    }

		    if (!found)
		    {
				Vector3 directionX = new Vector3(Mathf.Sign(fromTo.x), 0f);

		        if (CanNextJumpBeOnDirection(directionX))
		        {
					directionToTake = directionX;
					found = true;
		        }
		    }

			if (!found)
			{
				if (Mathf.Abs(m_lastDirection.y) > 0.5f)
				{
					directionToTake = new Vector3(0f, -Mathf.Sign(fromTo.y));
					found = CanNextJumpBeOnDirection(directionToTake);
					if (!found)
					{
						directionToTake = new Vector3(-Mathf.Sign(fromTo.x), 0f);
						found = CanNextJumpBeOnDirection(directionToTake);
					}
				}
				else
				{
					directionToTake = new Vector3(-Mathf.Sign(fromTo.x), 0f);
					found = CanNextJumpBeOnDirection(directionToTake);
					if (!found)
					{
						directionToTake = new Vector3(0f, -Mathf.Sign(fromTo.y));
						found = CanNextJumpBeOnDirection(directionToTake);
					}
				}
			}

		    // Nothing passed: the boss stays put and the next frame tries again, since
		    // m_actionAnimation is left idle.
		    if (!found)
		    {
		        Debug.LogError("DashKnotBoss NOOOOOOOOOOOOOOO!");
		        return;
		    }

			Ease easeToUse = Ease.Linear;

			float currentRadius = GetRadius(m_currentHintPoints);
			float defDistance = m_gridSize;
			float distanceToGo = defDistance;

			// Each straight jump adds 15 * deltaTime to the multiplier, capped at 5; at 60 fps
			// that is about 0.25 per step. While it is above 1.01, a turn is refused: the boss
			// keeps its last direction and sheds 12 * deltaTime per step until it can turn.
			if (Vector3.Dot(m_lastDirection, directionToTake) > 0.8f)
			{
				m_currentSpeedMultiplier = Mathf.Min(m_currentSpeedMultiplier + 15f * Time.deltaTime, 5f);
			}
			else
			{
				if (m_currentSpeedMultiplier > 1.01f)
				{
						m_currentSpeedMultiplier = Mathf.Max(1f, m_currentSpeedMultiplier - 12f * Time.deltaTime);
						directionToTake = m_lastDirection;
				}else
				{
					m_currentSpeedMultiplier = 1f;
				}
			}

			RaycastHit hit;
			float distanceToCheck = distanceToGo;
			// Default target is one grid step ahead minus half the radius, snapped later: from x =
			// 0 with radius 0.21 that is 0.195, which GenerateGridPosition rounds to 0.3.
			Vector3 originToPlaceAt = this.transform.position + directionToTake * (distanceToGo - currentRadius*0.5f);
			Vector3 newNormal = -directionToTake;

		    // Cast starts 0.06 behind the head and reaches one step beyond, against walls,
		    // platforms and the head's own layer; on a hit the move shortens to the hit distance
		    // and the target becomes the hit point projected onto the travel axis, pulled back by
		    // one radius.
		    if (Physics.SphereCast(this.transform.position - directionToTake * m_gridSize*0.2f, currentRadius*0.25f, directionToTake, out hit, distanceToCheck + m_gridSize*0.2f, m_wallLayer | m_platformLayer | m_ownHeadLayer))
			{
			    distanceToGo = hit.distance - m_gridSize*0.2f;
				newNormal = -directionToTake;
				originToPlaceAt = this.transform.position + directionToTake * Vector3.Dot(directionToTake, hit.point - this.transform.position) + newNormal * currentRadius;
			}

			ActionParallelList action = new ActionParallelList();
			// Blocked: no move; the current side just relaxes to 1.5 and m_lastQuadSide stays.
			if (distanceToGo < 0.01f)
			{
				QuadCircledContour.SideRadiusInterpolation radiusInterpol = new QuadCircledContour.SideRadiusInterpolation(m_headCircledContour, m_lastQuadSide, 1.5f, 0.1f, Ease.OutQuad);
				radiusInterpol.useCurrentValueAsStart = true;
				action.Add(radiusInterpol);
			}
			else
			{
				// A free step at full health lasts 0.3 / (2 * 1) = 0.15.
				float newDuration = distanceToGo / (GetSpeed(m_currentHintPoints) * m_currentSpeedMultiplier);

				// A downward direction keeps the Down default.
				QuadCircledContour.Side newSide = QuadCircledContour.Side.Down;
				if (directionToTake.x > 0.5f) newSide = QuadCircledContour.Side.Right;
				else if (directionToTake.x < -0.5f) newSide = QuadCircledContour.Side.Left;
				else if (directionToTake.y > 0.5f) newSide = QuadCircledContour.Side.Top;

				// On a turn the old side relaxes to 1.5 over half the move, while the new side
				// tightens to m_activeSideRadius from 20% of the move for 70% of it.
				if (m_lastQuadSide != newSide)
				{
					QuadCircledContour.SideRadiusInterpolation oldRadiusInterpol = new QuadCircledContour.SideRadiusInterpolation(m_headCircledContour, m_lastQuadSide, 
					                                                          																 1.5f, 
					                                                          																 newDuration*0.5f, Ease.OutQuad);
				
				    oldRadiusInterpol.useCurrentValueAsStart = true;

					QuadCircledContour.SideRadiusInterpolation newRadiusInterpol = new QuadCircledContour.SideRadiusInterpolation(m_headCircledContour, newSide, 
					                                         																m_activeSideRadius, 
					                                                     												newDuration*0.7f, Ease.OutBackLight);
					newRadiusInterpol.useCurrentValueAsStart = true;

					action.Add(oldRadiusInterpol);
					action.AddWithDelay(newRadiusInterpol, 0.2f*newDuration);
				}
				action.Add(new PositionInterpolation(this.transform, GenerateGridPosition(originToPlaceAt), newDuration, easeToUse));
				m_lastQuadSide = newSide;
			}

			// Direction is recorded even for a blocked move, so the next reversal check and
			// speed-up use it.
			m_lastDirection = directionToTake;
			m_lastNormal = newNormal;
			m_numJumps++;

			m_actionAnimation.Clear();
			m_actionAnimation.Add(action);
			m_actionAnimation.ExecuteNow();
			// Clearing here limits the straight-ahead ban to the first jump after a hit.
			m_justHitSomething = false;
		}


		/// <summary>
		/// Stricter test for the first search round: on top of CanNextJumpBeOnDirection it avoids
		/// other bosses and tail capsules ahead.
		/// </summary>
		private bool ShouldNextJumpBeOnDirection(Vector3 direction)
		{
			if (!CanNextJumpBeOnDirection(direction))
			{
				return false;
			}

			if (m_justHitSomething && Vector3.Dot(direction, m_lastDirection) > 0.5f)
			{
				return false;
			}

		    // Rejects the direction when another boss lies within 3 grid steps (0.9) and within
		    // about 60 degrees of it (dot above 0.5).
		    List<DashKnotBoss> activeInstancesCopy = InstancePoolManager<DashKnotBoss>.Get().GetActiveInstances();
		    for (int i = 0; i < activeInstancesCopy.Count; ++i)
		    {
		        DashKnotBoss bosss = activeInstancesCopy[i];
		        if (bosss == this) continue;
		        Vector3 toEnemy = bosss.transform.position - this.transform.position;
		        float dot = Vector3.Dot(direction, toEnemy.normalized);
		        if (dot > 0.5f && toEnemy.magnitude < m_gridSize*3f)
		        {
		            return false;
		        }
		    }

		    RaycastHit hit;
		    float radius = GetRadius(m_currentHintPoints);
		    // Looks 3 grid steps ahead from 0.1 in front of the head, against every relevant layer
		    // including players; only tail capsules and other bosses reject the direction here.
		    if (Physics.SphereCast(this.transform.position + direction * 0.1f, radius*0.25f, direction, out hit, m_gridSize * 3f,
		                           m_wallLayer | m_platformLayer | m_enemyPlatformLayer | m_ownHeadLayer | m_playerLayer))
			{
				// The newest own capsule sits at the head and is ignored; any other capsule, of
				// any boss, blocks.
				if (hit.collider.CompareTag("KillPlayerTrigger") && !IsOneOfLatestColliders(hit.collider.gameObject, 1))
				{
					return false;
				}

				DashKnotBoss otherDashBoss = hit.collider.gameObject.GetComponent<DashKnotBoss>();
				if (otherDashBoss != null && otherDashBoss != this)
				{
					return false;
				}
			}

			return true;
		}


		/// <summary>
		/// Looser test: refuses a reversal (dot below -0.5) and any wall or platform closer than
		/// twice the radius, 0.42 at full health, measured by a sphere cast of unlimited reach from
		/// 0.1 behind the head.
		/// </summary>
		private bool CanNextJumpBeOnDirection(Vector3 direction)
		{
			if (Vector3.Dot(direction, m_lastDirection) < -0.5f)
			{
				return false;
			}

			RaycastHit hit;
			float radius = GetRadius(m_currentHintPoints);
			if (Physics.SphereCast(this.transform.position - direction * 0.1f, radius*0.25f, direction, out hit, Mathf.Infinity, m_wallLayer | m_platformLayer))
			{
				if (hit.distance < radius*2f)
				{
					return false;
				}
			}

			return true;
		}


		/// <summary>
		/// Removes the first entry equal to removedCollider; a capsule not in the list leaves it
		/// unchanged.
		/// </summary>
		public void ColliderHasBeenRemoved(KillPlayerCapsuleTrigger removedCollider)
		{
			for (int i=0; i<m_tailColliders.Count; ++i)
			{
				if (m_tailColliders[i] == removedCollider)
				{
					m_tailColliders.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// ProcessCollision reaches this through a capsule's owner to find which boss the tail
		/// belongs to.
		/// </summary>
		public GameObject GetGameObject()
		{
			return this.gameObject;
		}

		/// <summary>
		/// Keeps a chain of capsules along the head's path, either stretching the newest one or
		/// starting a new one from its head end.
		/// </summary>
		private void UpdateColliders()
		{
			if (m_tailColliders.Count == 0)
			{
				KillPlayerCapsuleTrigger newCollider = CreateNewCollider();
				m_tailColliders.Add(newCollider);
				UpdateCollider(newCollider, this.transform.position, this.transform.position);

				m_acumulatedTriganleAreas = 0f;
			}else
			{
				KillPlayerCapsuleTrigger lastCollider = m_tailColliders[m_tailColliders.Count-1];
				// Recovers the newest capsule's end points: since UpdateCollider set height to
				// length + 2 * radius, position ± up * (height/2 - radius) gives back its
				// fromPoint and toPoint.
				Vector3 lastTriangle1 = lastCollider.transform.position + lastCollider.transform.up * (lastCollider.c_capsuleCollider.height*0.5f - lastCollider.c_capsuleCollider.radius);
				Vector3 lastTriangle2 = lastCollider.transform.position - lastCollider.transform.up * (lastCollider.c_capsuleCollider.height*0.5f - lastCollider.c_capsuleCollider.radius);
				Vector3 lastPoint3 = this.transform.position;
				// Shoelace formula for twice the signed area of the triangle (fromPoint, toPoint,
				// head). Example: (0,0), (0,0.3) and head (0.3,0.3) give -0.09, absolute 0.09.
				float area = lastTriangle1.x*lastTriangle2.y + lastTriangle2.x*lastPoint3.y + lastPoint3.x*lastTriangle1.y - lastPoint3.x*lastTriangle2.y - lastTriangle2.x*lastTriangle1.y - lastTriangle1.x*lastPoint3.y;
				m_acumulatedTriganleAreas += Mathf.Abs(area);

				// Straight motion adds almost no area, so the capsule stretches until the head is
				// more than about 0.71 from its start (squared 0.5); a turn soon passes 0.01 and
				// starts a new capsule.
				if (m_acumulatedTriganleAreas > m_minimumAccumArea || (lastTriangle1 - lastPoint3).sqrMagnitude > 0.5f)
				{
					KillPlayerCapsuleTrigger newCollider = CreateNewCollider();
					m_tailColliders.Add(newCollider);
					UpdateCollider(newCollider, lastTriangle2, lastPoint3);

					m_acumulatedTriganleAreas = 0f;
				}else
				{
					UpdateCollider(lastCollider, lastTriangle1, lastPoint3);
				}
			}
		}

		public float GetTrailLifeTime()
		{
		    return c_trailTail.lifeTime;
		}

		/// <summary>
		/// Takes a pooled capsule owned by this boss and parents it to the boss's parent, so it
		/// stays where it was laid instead of following the head.
		/// </summary>
		private KillPlayerCapsuleTrigger CreateNewCollider()
		{
			KillPlayerCapsuleTrigger newCollider = InstancePoolManager<KillPlayerCapsuleTrigger>.Get().GetInstance();
			newCollider.shouldKill = false;
		    newCollider.HasSpawnedForEnemyManager(m_gameManagersSet);
			newCollider.SetOwner(this, m_enemyPlatformLayerMask);
			newCollider.transform.parent = this.transform.parent;

		    CapsuleCollider capsuleCollider = newCollider.c_capsuleCollider;
			capsuleCollider.radius = 0.035f;
			capsuleCollider.isTrigger = false;

			// The capsule shrinks and is removed after the trail's lifetime, so the barrier fades
			// with the visible trail; the shrink lasts 0.5 / speed, 0.25 at full health.
			newCollider.ScaleDownAndRemoveDelayedAction(c_trailTail.lifeTime, 0.5f/GetSpeed(m_currentHintPoints), CapsuleColliderHeightInterpolation.ScalePivot.Bot).Execute();

		    return newCollider;
		}


		/// <summary>
		/// Centers the capsule at the midpoint, points its local up from toPoint to fromPoint in
		/// the XY plane, and sizes its height to cover the segment plus both rounded ends.
		/// </summary>
		private void UpdateCollider(KillPlayerCapsuleTrigger capsuleCollider, Vector3 fromPoint, Vector3 toPoint)
		{
			Vector3 middle = (fromPoint + toPoint) * 0.5f;
			capsuleCollider.transform.position = middle;
			Vector3 dir = (fromPoint - toPoint).normalized;
			capsuleCollider.transform.rotation = Quaternion.LookRotation(Vector3.forward, dir);

			capsuleCollider.c_capsuleCollider.height = (fromPoint - toPoint).magnitude + capsuleCollider.c_capsuleCollider.radius*2f;
			capsuleCollider.c_capsuleCollider.center = Vector3.zero;
		}

		/// <summary>
		/// The loop ends only because removing a capsule shrinks m_tailColliders, which in this
		/// class happens through ColliderHasBeenRemoved.
		/// </summary>
		private void DestroyAllColliders()
		{
			while (m_tailColliders.Count > 0)
			{
				m_tailColliders[0].Remove();
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			ProcessCollision(other);
		}


		/// <summary>
		/// Reports every collider on the segment from m_lastPos to the current position; skipped
		/// while replaying.
		/// </summary>
		private void CastRays(Vector3 rayDir, float distance)
		{
			if (replayableEnemy != null && replayableEnemy.IsReplaying()) return;
		    RaycastHit[] hits = Physics.RaycastAll(m_lastPos, rayDir, distance);
		    for (int i = 0; i < hits.Length; ++i)
		      ProcessCollision(hits[i].collider);
		}

	    /// <summary>
	    /// Hides the trail in 0.15 alongside the base hide.
	    /// </summary>
	    protected override Action SetupHideAction()
	    {
	    	ActionParallelList hideAction = new ActionParallelList();
	    	hideAction.Add(base.SetupHideAction());
	    	hideAction.Add(c_trailTail.GenerateHideTrailTail(0.15f));
	    	return hideAction;
	    }


		/// <summary>
		/// Handles both trigger contacts and swept rays; ignored outside Chasing, so hits during
		/// damage or death animations do not stack.
		/// </summary>
		private void ProcessCollision(Collider other)
		{
			if (m_state != eState.Chasing) return;

			if (other.CompareTag("KillPlayerTrigger"))
			{
				KillPlayerCapsuleTrigger capsuleTrigger = other.GetComponent<KillPlayerCapsuleTrigger>();
				DashKnotBoss ofWhichInstance = capsuleTrigger.GetOwner().GetGameObject().GetComponent<DashKnotBoss>();

			    // The three newest own capsules overlap the head and are ignored.
			    if (!IsOneOfLatestColliders(other.gameObject, 3))
				{
				    // autoHit is true for the boss's own tail; the owner loses the hit point and
				    // plays its own animation.
				    bool autoHit = ofWhichInstance == this;
					ofWhichInstance.TriggerLoseHitPoint(transform.position + m_lastDirection * 0.1f, autoHit);

					// Hitting another boss's tail costs this boss only a bounce: it steps back one
					// grid along m_lastNormal and waits in GettingDamage until the bounce ends.
					if (ofWhichInstance != this)
					{
						Vector3 newPoint = GenerateGridPosition(this.transform.position + m_lastNormal * m_gridSize);
						m_actionAnimation.Stop();
						m_actionAnimation.Clear();
						m_actionAnimation.Add(new PositionInterpolation(this.transform, newPoint, 0.3f, Ease.OutBack));
						m_actionAnimation.Execute();

						m_state = eState.GettingDamage;
						m_justHitSomething = true;
					}
				}
			}else
			if (other.CompareTag(PlayerStats.playerTag))
			{
				PlayerStats playerStats = other.GetComponent<PlayerStats>();
				if (playerStats.IsAlive())
				{
					playerStats.Hit(PlayerStats.KillCause.Enemy);

					// The player's death pieces are flung away from the head at 3 plus 5 along the
					// head's up.
					GameObject[] chunks = playerStats.c_dieAndRespawn.chunks;
					Vector3 upVar = this.transform.up * 5f;
					for (int i = 0; i < chunks.Length; ++i)
					{
						Rigidbody rigid = chunks[i].GetComponent<Rigidbody>();
						Vector3 direction = rigid.transform.position - this.transform.position;
						rigid.velocity += direction.normalized * 3f + upVar;
					}
				}
			}
		}


		/// <summary>
		/// Checks the last numCollidersToCheck entries, newest first: with 5 capsules and 3 to
		/// check, indices 4, 3 and 2.
		/// </summary>
		private bool IsOneOfLatestColliders(GameObject gameObject, int numCollidersToCheck)
		{
			for (int i = m_tailColliders.Count-1; i > m_tailColliders.Count-1-numCollidersToCheck && i >= 0; i--)
			{
				KillPlayerCapsuleTrigger collider = m_tailColliders[i];
				if (gameObject == collider.gameObject)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// ProcessCollision calls this on the tail's owner, which may be a different boss from the
		/// one that ran into it.
		/// </summary>
		public void TriggerLoseHitPoint(Vector3 origin, bool autoHit)
		{
			m_currentHintPoints--;

			// The whole tail barrier is cleared on every hit.
			DestroyAllColliders();
			m_justHitSomething = true;

			// Two bursts at the hit point: one along the normal in the boss color, one opposite it
			// in the special palette color.
			CollisionParticles part = InstancePoolManager<CollisionParticles>.Get().GetInstance();
			part.Setup(origin, m_lastNormal, 1f, color);

			CollisionParticles part2 = InstancePoolManager<CollisionParticles>.Get().GetInstance();
			part2.Setup(origin, -m_lastNormal, 15f, StyleManager.currentPalette.special);

			// At 0 the death animation runs; otherwise base.Hit takes away one third of the
			// health.
			if (m_currentHintPoints <= 0f)
			{
				DoDieAnimation(origin, autoHit);
			}else
			{
				m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.SnakeDestroyHitPoint, this.gameObject);
				base.Hit(1f/m_maxHintPoints, null, DieCause.Unknown);
				GetReadyForNextHitPoint(origin, autoHit);
			}
		}


		/// <summary>
		/// Rounds x and y to the nearest multiple of m_gridSize and keeps z. Mathf.Repeat keeps the
		/// remainder non-negative even for negative input: x = 0.5 gives 0.2, above 0.15, so -0.1
		/// and a result of 0.6; x = -0.1 gives 0.2, so the result is 0.
		/// </summary>
		private Vector3 GenerateGridPosition(Vector3 position)
		{
			float varX = Mathf.Repeat(position.x, m_gridSize);
			float varY = Mathf.Repeat(position.y, m_gridSize);
			if (varX > m_gridSize*0.5f) varX -= m_gridSize;
			if (varY > m_gridSize*0.5f) varY -= m_gridSize;
			return position - new Vector3(varX, varY);
		}


		/// <summary>
		/// The body is empty, so calls to Die do nothing here; death goes through
		/// TriggerLoseHitPoint and the Dying state, which calls base.Die directly.
		/// </summary>
		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
		}


		/// <summary>
		/// The trail always takes the special palette color, whatever color is passed.
		/// </summary>
		public override void SetColor(Color color)
		{
			base.SetColor(color);
			if (m_headObject != null) m_headObject.color = color;
			c_trailTail.SetMaterialColor(StyleManager.currentPalette.special);
		}


		/// <summary>
		/// After base removal the instance is returned to the DashKnotBoss pool.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
			InstancePoolManager<DashKnotBoss>.Get().AddInstanceToPool(this);
		}


		/// <summary>
		/// Returns false for every player.
		/// </summary>
		public bool ShouldForgivePlayer(PlayerStats noobPlayer)
		{
			return false;
		}
	}
}
