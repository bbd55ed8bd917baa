/*
 * Drives a homing missile enemy through a small state machine that an owner steps by calling
 * DoUpdate each frame: Anticipation, then Appearing, Seeking, Injection or Dying, then Off. Init
 * builds the triangle body, layer masks and reusable shake and sound actions, and Reset restores a
 * pooled instance to Anticipation. While seeking, ProcessSeeking steers only by changing the
 * rigidbody's angular velocity, turning toward the closest player and away from walls and
 * platforms, and it thrusts along transform.up. The collision callbacks turn contacts into
 * injection, bounces or Die. Die starts a parallel dying sequence, and Remove returns the missile
 * to the pool once that sequence ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using lemon;
using lemon.graphic;

namespace flatHeroes{	
	public class MegaMissile : Enemy{
		public lemon.TrailTail m_trailTail;		
		/// <summary>
		/// Steering tuning: thrust and speed cap, turn rates toward the target and away from
		/// obstacles, angular speed cap, angular damping rate, the push used on early contacts, and
		/// the duration passed to StartInjection.
		/// </summary>
		private float acceleration = 40.0f;
		private float maxSpeed = 5.0f;
		private float angularAcceleration = 100.0f;
		private float angularAccelerationAvoidance = 500.0f;
		private float angularMaxSpeed = 10.0f;
		private float friction = 2.5f;
		private float repellingForce = 50.0f;
		private float injectionTime = 0.05f;
		private enum eMissileState{Anticipation,Appearing,Seeking,Injection,Dying,Off};
		public lemon.Triangle c_triangle;

		/// <summary>
		/// ProcessSeeking picks the target again every 0.5 s, or sooner when it is null or dead.
		/// GetAwesomeScore reads the last squared distance to it.
		/// </summary>
		private PlayerStats m_currentTarget;
		private float m_lastDistanceToTargetSqr;
		private float m_dynamicTargettingTimer;

		/// <summary>
		/// These hold bit masks (1 &lt;&lt; layer index), not layer numbers, so they can be OR-ed
		/// together as raycast masks.
		/// </summary>
		private int m_wallLayer;
		private int m_platformLayer;
		private int m_playerLayer;
		private int m_enemyLayer;

		public static PlayerStats trailerBWFPlayer = null;

		/// <summary>
		/// Runs the crash sound, the trail hide and the explosion in parallel. The Dying state
		/// waits for it to end before calling Remove.
		/// </summary>
		private lemon.ActionParallelList m_dyingAction = new lemon.ActionParallelList();
		private	lemon.Action m_screenShackeAction;
		private SoundLibrary.CallPlaySoundAction m_missileCrashSoundAction;
		private	AudioSource m_chaseLoopSource;
		private lemon.ActionParallelList m_appearAction = new lemon.ActionParallelList();
		private lemon.FloatInterpolation m_geometryAppearAction;
		/// <summary>
		/// 0 until the appear sequence finishes, then 1. AddGeometry packs it into the rotation
		/// value it sends.
		/// </summary>
		private float currentApearState;

		/// <summary>
		/// Counted from Reset, but only on frames when the missile is neither hidden nor frozen.
		/// m_prepareTime is the grace period used by sighting, avoidance and the collision
		/// handlers.
		/// </summary>
		private float m_lifeTime;
		private float m_prepareTime = 0.2f;

		private Rigidbody m_myRigidbody;

		private eMissileState m_state;

		public override void Init(){
			c_triangle.topPos = 4.0f;
			c_triangle.downPos = 0.0f;
			c_triangle.overture = Mathf.PI * 0.25f;
			c_triangle.Init();
			// With geometry shaders, AddGeometry draws the head through shared mesh data, so the
			// triangle's own renderer is turned off.
			if (GeneratedGeometriesManager.geometryShadersAvailable) {
				c_triangle.GetComponent<Renderer> ().enabled = false;
			}

			m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
			m_platformLayer = 1 << LayerMask.NameToLayer ("PlatformLayer");
			m_playerLayer = 1 << LayerMask.NameToLayer ("Player");
			m_enemyLayer = (1 << LayerMask.NameToLayer("Enemy")) | (1 << LayerMask.NameToLayer("EnemyCollidesWithEnemies"));
			
			InitEnemyExplosion (1);

			// The triangle is collapsed after setup so it starts invisible. The appear sequence in
			// DoUpdate raises its top to 1.5.
			c_triangle.topPos = 0.0f;
			c_triangle.UpdateVertices();

			m_screenShackeAction = new lemon.ShakeCameraAction (0.05f, 5.0f, 0.15f);
			m_missileCrashSoundAction = new SoundLibrary.CallPlaySoundAction (
				m_gameManagersSet.soundEffectPlayer,
				SoundLibrary.EffectList.MissileCrash,
				gameObject
			);

			m_trailTail.geometryObject = GeneratedGeometryObject.Type.MegaMissileTrails;
			m_trailTail.useGeometryShaders = true;
			// Goes from 0 to 1 over 0.2 s. AddGeometry reads its value while it is running.
			m_geometryAppearAction = new lemon.FloatInterpolation(0.0f, 1.0f, 0.2f, Ease.OutQuad);
			
			base.Init();
		}

		/// <summary>
		/// Returns a pooled missile to Anticipation with motion zeroed, the trail cleared, the
		/// triangle collapsed, pending actions and the chase loop stopped, and the collider set to
		/// trigger.
		/// </summary>
		public override void Reset(){
			base.Reset();

			m_myRigidbody = GetComponent<Rigidbody>();
			
			transform.localScale = Vector3.one * 0.1689f;//as it is bigger, it needs a smaller default scale

			GetComponent<Renderer>().enabled=!GeneratedGeometriesManager.geometryShadersAvailable;
			
			m_state = eMissileState.Anticipation;
			m_lifeTime = 0.0f;
			m_myRigidbody.velocity = Vector3.zero;
			m_myRigidbody.angularVelocity = Vector3.zero;
			
			m_dynamicTargettingTimer = 0.0f;

			m_trailTail.ClearTrail();
			m_trailTail.StopEmitting();

			currentApearState = 0.0f;

			// The move action is stopped as soon as it is created, and topPos is then forced to 0
			// so the triangle ends up collapsed.
			c_triangle.MoveTop(1.5f, 0.2f, Ease.InOutSin)
				.Stop();
			c_triangle.topPos = 0.0f;
			c_triangle.UpdateVertices ();
			
			m_dyingAction.Stop();
			m_appearAction.Stop();
			StopChaseSoundLoop();

			GetComponent<Collider>().enabled = true;
			// The collider stays a trigger until Appearing ends, so no OnCollision callbacks fire
			// before Seeking.
			GetComponent<Collider>().isTrigger=true;
		}

		/// <summary>
		/// Gives the trail the missile's parent as its anchor parent and stops emission before the
		/// base spawn logic runs.
		/// </summary>
		public override bool OnSpawn(float spawnedWithDelay){
			m_trailTail.trailAnchorParent = transform.parent;
			m_trailTail.ClearTrail ();
			m_trailTail.StopEmitting();

			return base.OnSpawn(spawnedWithDelay);
		}	

		protected override lemon.Action GetAppearSoundAction(){
			return (new SoundLibrary.PlaySoundAction(
				SoundLibrary.EffectList.MissileAppear,
				this.gameObject
			)); 
		}

		/// <summary>
		/// This is not Unity's Update, so something must call it each frame. It does nothing before
		/// Init, and after BasicUpdate it stops while hidden or frozen, so m_lifeTime does not
		/// advance then.
		/// </summary>
		public void DoUpdate(){
			if (!initialized) {
				return;
			}

			BasicUpdate();

			if (m_hideAction.IsActive() || m_fronzen) {
				return;
			}

			m_lifeTime += Time.deltaTime;

			switch (m_state) {
			case eMissileState.Anticipation:
				// Blocked spawners end the missile at once. base.Die skips this class's explosion
				// sequence, and Remove pools it and sets Off.
				if (m_enemyManager.areSpawnersBlocked) {
					base.Die (null, -1, DieCause.Unknown);
					Remove();
				} else {
					// Builds the appear sequence once. The anticipation action runs now, while the
					// triangle growth and the geometry fade both wait
					// AnticipationCircle.anticipationDuration.
					m_appearAction.Stop ();
					m_appearAction.Clear ();
					m_appearAction.Add (GetAnticipationAction ());
					m_appearAction.AddWithDelay (
						c_triangle.MoveTop (1.5f, 0.2f, Ease.OutSin),
						AnticipationCircle.anticipationDuration
					);
					m_appearAction.AddWithDelay (m_geometryAppearAction, AnticipationCircle.anticipationDuration);

					m_appearAction.Execute ();
					m_state = eMissileState.Appearing;
				}
			break;
			case eMissileState.Appearing:
				// When the appear sequence finishes, the missile starts the looping chase sound,
				// makes its collider solid, shows the trail and starts seeking.
				if (!m_appearAction.isActive) {
					currentApearState = 1.0f;
					m_chaseLoopSource = m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.MissileChase, gameObject, true);
					m_chaseLoopSource.loop=true;
					GetComponent<Collider>().isTrigger=false;
					m_state = eMissileState.Seeking;
					m_trailTail.ShowTrailTail().Execute();
				}
				AddGeometry();
				break;
			case eMissileState.Seeking:
				ProcessSeeking();
				AddGeometry();
				break;
			// Injection only draws. OnInjectionEnd leaves this state through Die.
			case eMissileState.Injection:
				AddGeometry();
				break;
			case eMissileState.Dying: 
				if (!m_dyingAction.IsActive ()) {
					Remove();
				}
				break;
			}
		}

		/// <summary>
		/// Each frame, appends this missile's position and a packed Z value to the shared
		/// MegaArrowsHead mesh data. The integer part is round(100 × angle in radians), and the
		/// fraction is appear × 0.999 / 32, which stays below 1/32. At 90° and full appear this
		/// gives round(157.08) = 157, plus 0.0312, so 157.0312.
		/// </summary>
		private void AddGeometry(){
			if(GeneratedGeometriesManager.geometryShadersAvailable){	
				lemon.graphic.GeometryMeshData meshData = GeneratedGeometriesManager.Get().GetMeshData(GeneratedGeometryObject.Type.MegaArrowsHead);
				float currentApearState = this.currentApearState;
				if(m_geometryAppearAction.isActive)
					currentApearState = m_geometryAppearAction.val;

				//geometry appear animation
				m_trailTail.geometryObject =(currentApearState>0.0f?GeneratedGeometryObject.Type.MegaMissileTrails:GeneratedGeometryObject.Type.MegaMissileTrails);
				float rotZ = Mathf.Round(100.0f*(transform.eulerAngles.z * Mathf.Deg2Rad))+currentApearState*0.999f*1.0f/32.0f;
				meshData.AddPositionAndRotationZ (transform.position, rotZ);
			}
		}

		private void ProcessSeeking(){
			if (replayableEnemy != null) {
				if (replayableEnemy.IsReplaying()) {
					return;
				}
			}

			// Retargets when the target is missing or dead, or once the timer passes 0.5 s.
			if (m_currentTarget == null || !m_currentTarget.IsAlive() || m_dynamicTargettingTimer > 0.5f ) {
				m_dynamicTargettingTimer = 0.0f;
				m_currentTarget = FindClosestPlayer();
			}
			m_dynamicTargettingTimer += Time.deltaTime;

			// Damping: each frame removes friction × dt of the angular velocity, about 4.2% at 60
			// fps.
			m_myRigidbody.angularVelocity -= m_myRigidbody.angularVelocity * friction * Time.deltaTime;

			m_lastCanISeePlayer =false;
			if (m_lifeTime > m_prepareTime) {
				if (m_currentTarget != null) {
					RaycastHit seeTargetHit;
					Vector3 dirToTarget = m_currentTarget.transform.position - transform.position;
					m_lastDistanceToTargetSqr = dirToTarget.sqrMagnitude;
					dirToTarget.Normalize ();
					float dirToTargetY= Vector3.Dot(transform.up,dirToTarget);
					// A dot above 0.5 means the target lies within 60° of the heading. The sphere
					// cast starts 0.1 ahead and counts the player as seen only if the first hit
					// among player, wall and platform layers is player-tagged.
					if (dirToTargetY > 0.5f) {//we only ckeck player visibility when approximately in the correct direction
						if( Physics.SphereCast(transform.position+dirToTarget*0.1f,0.1f,dirToTarget,out seeTargetHit, Mathf.Infinity,m_playerLayer|m_wallLayer|m_platformLayer)){ 
							m_lastCanISeePlayer |= seeTargetHit.collider.CompareTag (PlayerStats.playerTag);
						}			
					}
				}
			}

			//trigger avoidance startegies
			#region AvoidCollision
			RaycastHit wallsAfray; 
			// Avoidance runs only while the player is not seen. Strength is the inverse squared
			// distance to the obstacle straight ahead, with a floor of 0.001 so contact gives 1000
			// instead of dividing by zero. An obstacle 2 units away gives 0.25.
			if (!m_lastCanISeePlayer && Physics.SphereCast (transform.position, 0.3f, transform.up, out wallsAfray, Mathf.Infinity, m_wallLayer|m_platformLayer)) {
				float ourDistanceSqr = (wallsAfray.point - transform.position).sqrMagnitude;
				float avoidancePower =1.0f/Mathf.Max(0.001f, ourDistanceSqr);
				float rotDir= 1.0f;
				if (wallsAfray.collider.CompareTag (Platform.platformTag)) { //avoid the platform if i am looking directly at its center and not at its borders
					Vector3 impactVector = wallsAfray.point - wallsAfray.collider.transform.position;
					Transform platformTrans = wallsAfray.collider.transform;
					float halfScenarioWidth = Game.Get().GetScenarioArea().GetWidth() * 0.5f;
					Vector3 rightCorner = platformTrans.position + platformTrans.right*platformTrans.localScale.x*0.5f;
					Vector3 leftCorner = platformTrans.position - platformTrans.right*platformTrans.localScale.x*0.5f;
					// The half scenario width bounds both x and y. When one platform corner is
					// within 0.2 of that edge, the turn is taken toward the direction from the
					// platform centre to the other corner, scaled by distance² plus alignment
					// clamped to 0.1..10.
					if(rightCorner.x+0.2f>halfScenarioWidth || rightCorner.y+0.2f > halfScenarioWidth
						|| rightCorner.x-0.2f<-halfScenarioWidth || rightCorner.y-0.2f< -halfScenarioWidth){
						impactVector = leftCorner - wallsAfray.collider.transform.position;
						Vector3 dirToCollider = impactVector.normalized;
						rotDir = GetRotDir (transform.up, dirToCollider)*Mathf.Clamp(ourDistanceSqr+Vector3.Dot(transform.up,dirToCollider),0.1f,10.0f);
					}else if(leftCorner.x+0.2f>halfScenarioWidth || leftCorner.y+0.2f > halfScenarioWidth
						|| leftCorner.x-0.2f<-halfScenarioWidth || leftCorner.y-0.2f< -halfScenarioWidth){
						impactVector = rightCorner - wallsAfray.collider.transform.position;
						Vector3 dirToCollider = impactVector.normalized;
						rotDir = GetRotDir (transform.up, dirToCollider)*Mathf.Clamp(ourDistanceSqr+Vector3.Dot(transform.up,dirToCollider),0.1f,10.0f);
					}else{
						rotDir = GetRotDir (transform.up, impactVector.normalized);
					}
				} else if (wallsAfray.collider.CompareTag (Wall.wallTag) && ourDistanceSqr<2.0f) {
					//if closer to the wall, choose route to avoid
					Vector3 right = transform.right;
					Vector3 left = -transform.right;
					float leftRayWallDist = Mathf.Infinity;
					float rightRayWallDist = Mathf.Infinity;

					RaycastHit wallInfo;
					if( Physics.Raycast(transform.position, left, out wallInfo,Mathf.Infinity,m_wallLayer))
						leftRayWallDist = (transform.position-wallInfo.point).sqrMagnitude;

					if( Physics.Raycast(transform.position, right, out wallInfo,Mathf.Infinity,m_wallLayer))
						rightRayWallDist = (transform.position-wallInfo.point).sqrMagnitude;
					// rotDir ±100 turns toward the side whose wall is farther. If neither ray
					// hits, both distances are infinite and the result is -100.
					if(leftRayWallDist>rightRayWallDist)
						rotDir = 100.0f;
					else
						rotDir =-100.0f;
				}
				// Squaring gives -100 → 10000 and 0.5 → 0.25.
				if (m_lifeTime < m_prepareTime) {
					rotDir*=rotDir;
				}

				m_myRigidbody.angularVelocity += Vector3.forward * Time.deltaTime * avoidancePower * angularAccelerationAvoidance * rotDir;
			}
			#endregion

			//rotate to target
			if (m_currentTarget != null) {
				Vector3 dirToTarget = m_currentTarget.transform.position-transform.position;
				// This uses the unnormalised direction, so turn strength grows with the target's
				// distance along the heading and is 0 when the target is behind.
				float dtY = Mathf.Max(0.0f,Vector3.Dot(transform.up,dirToTarget));
				if(!m_lastCanISeePlayer)
					dtY*=0.4f;//Fly like a crazy missile when we can't see our target, to make it more dangerous
				m_myRigidbody.angularVelocity += Vector3.forward * GetRotDir(transform.up,dirToTarget.normalized) * Time.deltaTime * angularAcceleration *dtY;
			}

			//accelerate
			m_myRigidbody.velocity += transform.up * Time.deltaTime * acceleration;
			// The speed cap ramps with lifetime: at 0.25 s it is 5 × 0.5 = 2.5, and from 0.5 s on
			// it is 5.
			m_myRigidbody.angularVelocity = Vector3.ClampMagnitude(m_myRigidbody.angularVelocity, angularMaxSpeed);
			m_myRigidbody.velocity = Vector3.ClampMagnitude(m_myRigidbody.velocity, maxSpeed*Mathf.Min(m_lifeTime/0.5f,1.0f));
		}

		/// <summary>
		/// Set by OnCollisionStay. Die uses it as the explosion origin when it has neither a player
		/// nor a die impact.
		/// </summary>
		Vector3 dyingOrigin;
		private bool m_lastCanISeePlayer;

		void OnCollisionStay(Collision collision) {
			if (replayableEnemy != null) {
				if (replayableEnemy.IsReplaying()) {
					return;
				}
			}
			
			if (m_hideAction.isActive) {
				return;
			}
			
			if (m_state == eMissileState.Seeking) {
				// During the first 0.3 s of lifetime, contacts push the missile away from the
				// collider's centre instead of killing it.
				if (m_lifeTime < m_prepareTime * 1.5f) {
					Vector3 normalCollision = transform.position - collision.collider.transform.position;
					m_myRigidbody.velocity += normalCollision.normalized * Time.fixedDeltaTime * repellingForce;
				} else {
					if (collision.contacts.Length > 0) {
						dyingOrigin = transform.position - collision.contacts [0].normal * 0.2f;
					} else {
						dyingOrigin = transform.position + transform.up * 0.2f;
					}
					bool isWall = collision.collider.CompareTag (Wall.wallTag);
					bool isPlatform = collision.collider.CompareTag (Platform.platformTag);
					if (isWall || isPlatform) {
						if (collision.contacts.Length > 0) {
							//Setup explosive particles
							Color colorContact = Game.Get ().GetScenarioArea ().GetScenarioElementColor (collision.collider);

							Vector3 worldCollisionPoint = collision.contacts [0].point;
							Vector3 contactNormal = collision.contacts [0].normal;

							CollisionParticles collisionParticles = InstancePoolManager<CollisionParticles>.Get().GetInstance();
							collisionParticles.Setup (worldCollisionPoint + contactNormal * 0.05f, contactNormal, colorContact);
						
							//setup next death
							dieImpact = Vector3.Reflect (m_myRigidbody.velocity, contactNormal) * 0.5f;
							dieImpactOrigin = worldCollisionPoint - contactNormal * 0.2f;
							dieImpactPower = 3.0f;

							if (isPlatform) {//apply a little force
								Vector3 platformToU = collision.collider.transform.position - transform.position;
								collision.collider.GetComponent<Rigidbody> ().velocity += platformToU.normalized * 4.0f;
							}
							float platformOrWallDot = Vector3.Dot (-contactNormal, transform.up);
							// -normal·up above 0.1 means the heading points into the surface,
							// within about 84°. Glancing contacts instead add one unit of velocity
							// along the normal, whatever the mass.
							if (platformOrWallDot > 0.1f) {
								Die (null, -1, DieCause.Unknown);
							} else {
								m_myRigidbody.AddForce (contactNormal, ForceMode.VelocityChange);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Ignores contacts outside Seeking and during m_prepareTime. A player contact moves to
		/// Injection, and an enemy contact kills any enemy that is not a MegaMissile.
		/// </summary>
		void OnCollisionEnter (Collision collision) {
			if (m_state!=eMissileState.Seeking) {
				return;
			}
			if (m_lifeTime<m_prepareTime) {
				return;
			}

			if (collision.contacts.Length > 0) {
				if (collision.collider.CompareTag (PlayerStats.playerTag)) {
					m_currentTarget = collision.collider.GetComponent (typeof(PlayerStats)) as PlayerStats;
					m_state = eMissileState.Injection;

					StopChaseSoundLoop();
					// The trailer setting skips the timed injection and resolves the hit at once.
					if (TestSettings.Get().initialState == TestSettings.InitialState.TrailerBigger) {
						if (m_currentTarget.IsAlive ()) {
							m_currentTarget.Hit (PlayerStats.KillCause.Enemy);
							OnInjectionEnd (m_currentTarget);
						}
					} else {
						StartInjection (m_currentTarget, injectionTime);
					}
				} else if (collision.collider.CompareTag (Enemy.enemyTag)) {
					Enemy hitEnemy = collision.collider.GetComponent<Enemy> ();
					if (hitEnemy != null) {
						MegaMissile hitMissile = hitEnemy.GetComponent<MegaMissile>();
						if(hitMissile == null){//avoid killing when two missiles hit
							hitEnemy.dieImpact = transform.up;
							hitEnemy.dieImpactOrigin = transform.position;
							hitEnemy.dieImpactPower = 8.0f;
							hitEnemy.Die (null, -1, DieCause.Enemy);
						}
					}
				}
			}
		}

		/// <summary>
		/// Pushes each chunk of the killed player 3 units/s away from the missile plus 5 along its
		/// heading. Die then explodes at the player with power 15.
		/// </summary>
		protected override void OnInjectionEnd(PlayerStats playerKilled){

			GameObject[] chunks = playerKilled.c_dieAndRespawn.chunks;
			Vector3 addVelocity = transform.up*5.0f;
			for (int i = 0; i < chunks.Length; i++) {
				Rigidbody chunkRigidbody = chunks[i].GetComponent<Rigidbody>();
				Vector3 toRGB = chunkRigidbody.transform.position - transform.position;
				chunkRigidbody.velocity+=toRGB.normalized*3.0f + addVelocity;
			}

			Die (playerKilled, -1, DieCause.Unknown);
		}

		protected override lemon.Action SetupHideAction(){
			lemon.ActionParallelList pList = new lemon.ActionParallelList();
			pList.Add(base.SetupHideAction());
			pList.Add(m_trailTail.GenerateHideTrailTail(0.3f));

			// The choice between the dummy action and the hide list is left to
			// IsActionActiveConditional, tied to whether m_dyingAction is active.
			lemon.IsActionActiveConditional conditional=new lemon.IsActionActiveConditional(m_dyingAction, lemon.Action.dummy, pList);
			return conditional;
		}

		/// <summary>
		/// For unit vectors in the XY plane, the cross product's z equals the sine of the turn from
		/// currentDir to targetDir, and a positive value means counterclockwise. Up (0,1,0) toward
		/// (1,0,0) gives -1, a clockwise turn. Near-parallel cases give 1 when the target is
		/// behind, so the missile still turns, and 0 when it is ahead.
		/// </summary>
		private float GetRotDir(Vector3 currentDir, Vector3 targetDir){
			Vector3 cross = Vector3.Cross(currentDir, targetDir);
			float rotDir = Vector3.Dot(cross, Vector3.forward);
			if (Mathf.Abs(rotDir) > 0.1f) {
				return rotDir;
			}
			if (Vector3.Dot(currentDir, targetDir) < 0.0f) {
				return 1.0f;
			}
			return 0.0f;
		}
		
		/// <summary>
		/// Ignored while hiding, dying or off. Outside replays it is also ignored before Seeking,
		/// unless spawners are blocked. Base always receives DieCause.Unknown.
		/// </summary>
		public override void Die(PlayerStats player,int attackID, DieCause dieCause){			
			if (m_hideAction.IsActive()) {
				return;
			}else if(m_state == eMissileState.Dying || m_state == eMissileState.Off){
				return;
			}else{
				if (replayableEnemy == null || !replayableEnemy.IsReplaying()) {
					if (m_state == eMissileState.Appearing || m_state ==eMissileState.Anticipation)
					{
						if(!m_enemyManager.areSpawnersBlocked){
							return;
						}
					}
				}
			}
			
			base.Die(player, attackID, DieCause.Unknown);
			m_myRigidbody.velocity = Vector3.zero;
			m_myRigidbody.angularVelocity = Vector3.zero;
			
			Vector3 impactDir = dyingOrigin;
			Vector3 playerVel = -transform.up;
			float explosionPow=2.0f;
			if (player != null) {
				playerVel = player.GetComponent<Rigidbody> ().velocity;
				impactDir = player.transform.position;
				explosionPow = 15.0f;
			}else if(dieImpact.sqrMagnitude>0.000001f || dieImpactOrigin.sqrMagnitude>0.000001f){
				playerVel = dieImpact;
				impactDir = dieImpactOrigin;
				explosionPow = dieImpactPower;
			}

			if (replayableEnemy != null) {
				if(replayableEnemy.IsReplaying()){
					// During replays the shake plays only within about 2.24 units of the world
					// origin (squared distance 5).
					if(transform.position.sqrMagnitude<5.0f){
						m_screenShackeAction.Execute();
					}
				}else{
					m_screenShackeAction.Execute();
				}
			}else{
				m_screenShackeAction.Execute();
			}
			
			m_dyingAction.Stop();
			m_dyingAction.Clear();
			
			m_dyingAction.Add(m_missileCrashSoundAction);
			
			m_dyingAction.Add(m_trailTail.GenerateInverseHideTrailTail(0.5f));
			m_dyingAction.Add(EnemyExplosionAction(impactDir, explosionPow, playerVel));
			
			m_dyingAction.Execute();
			m_state = eMissileState.Dying;
			
			GetComponent<Renderer>().enabled=false;
			GetComponent<Collider>().enabled=false;
			
			StopChaseSoundLoop ();
		}


		/// <summary>
		/// Scores 0 for the first 2 s. After that it is 10 minus the last squared distance, with a
		/// floor of 0.5, times 2.5 when the target was seen. At distance 2 that is 6, or 15 if
		/// seen.
		/// </summary>
		public override float GetAwesomeScore(){
			if (m_lifeTime < 2.0f) {
				return 0.0f;
			} else {
				float score = Mathf.Max(0.5f,10.0f - m_lastDistanceToTargetSqr);
				if(m_lastCanISeePlayer)
					score*=2.5f;
				return score;
			}
		}

		/// <summary>
		/// Clearing the reference turns repeated calls from Reset, Die, Remove and OnCollisionEnter
		/// into no-ops.
		/// </summary>
		private void StopChaseSoundLoop () {
			if(m_chaseLoopSource != null){
				m_chaseLoopSource.Stop();
				m_chaseLoopSource.loop=false;
			}
			m_chaseLoopSource=null;
		}
		
		public override void SetColor(Color color){
			base.SetColor(color);
			c_triangle.color = color;
			
			m_trailTail.SetMaterialColor (color);
		}

		public override void Remove(){
			// The Off check makes pooling happen once per life. The trailer setting never returns
			// instances to the pool.
			if (m_state != eMissileState.Off) {
				base.Remove ();
				if (TestSettings.Get ().initialState != TestSettings.InitialState.TrailerBigger) {
					InstancePoolManager<MegaMissile>.Get ().AddInstanceToPool (this);
				}
				m_state = eMissileState.Off;

				StopChaseSoundLoop();
			}
		}

		public override void RegisterToPalleteChange(){
			// Registers both the body renderer and the trail renderer in the shared palette-swap
			// list.
			EnemyManager.enemiesSwapperBunch.Add(GetComponent<Renderer>()); //body
			EnemyManager.enemiesSwapperBunch.Add(m_trailTail.trailObj.GetComponent<Renderer>());
			base.RegisterToPalleteChange();
		}
	}
}
