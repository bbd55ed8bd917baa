/*
 * An enemy that runs its own state machine from DoUpdate, one call per frame: it spawns, rests
 * while turning toward the closest player, then dashes along a path that bounces off walls and
 * platforms. Each dash is one action list: a preview trail first draws the path, a pause follows,
 * and then the body travels the same points while its quad reshapes. Each frame while resting or
 * dashing, a ray from the previous position to the current one hits players or kills other enemies
 * it crosses. After numAttacks dashes it dies, and once its dying actions end it returns itself to
 * the instance pool.
 */
using lemon.graphic;
using lemon;
using System.Collections.Generic;
using UnityEngine;

namespace flatHeroes {
public class MegaNinja : Enemy {
		/// <summary>
		/// States move Off, Spawning, Resting, then alternate between Resting and Dashing. Die can
		/// switch to Dying from any state unless the ninja is already hiding or dying.
		/// </summary>
		private enum eNinjaState {
			Off,
			Spawning,
			Resting,
			Dashing,
			Dying
		}
		
		public Material pathPreviewMaterial;
		
		// Use this for initialization
		public override void Init () {
			// Single-bit masks. ComputePath ORs them together so the bounce path only reflects off
			// walls and platforms.
			m_wallLayer = 1 << LayerMask.NameToLayer( "WallLayer" ) ;
			m_platformLayer = 1 << LayerMask.NameToLayer( "PlatformLayer" ) ;
			
			m_bouncingAction.name = "ninja bounce action";
			m_bouncingPoints = new List<Vector3>();
			m_dyingAction = new ActionParallelList();
			m_dyingAction.name = "ninja die action";
			
			// The previewer is its own GameObject, not a child of the ninja. It is parented to the
			// ninja's parent so the local-space path points mean the same thing for both.
			m_pathPreviewer = new GameObject( "PathPreviewer (MegaNinja)" );
			m_pathPreviewerTrail = m_pathPreviewer.AddComponent( typeof( TrailTail ) ) as TrailTail;
			// The previewer gets its own copy of the material, so the tint from SetColor does not
			// change pathPreviewMaterial.
			m_pathPreviewerTrail.SetMaterial( new Material( pathPreviewMaterial ) );
			m_pathPreviewerTrail.lifeTime = 60;
			m_pathPreviewerTrail.updateRate = TrailTailManager.UpdateRate.High;
			m_pathPreviewerTrail.startOn = false;
			m_pathPreviewerTrail.trailDirection = Vector3.up;
			m_pathPreviewerTrail.trailWidths = new float[1] { pathPreviewWidth };					
			m_pathPreviewerTrail.ClearTrail();
			m_pathPreviewerTrail.StopEmitting();
			
			m_pathPreviewerTrail.transform.parent = transform.parent;
			m_pathPreviewerTrail.trailAnchorParent = transform.parent;
			m_myTrail.trailAnchorParent = transform.parent;
			// With geometry shaders, AddGeometry draws the body into a shared generated mesh each
			// frame, so the regular renderer is turned off. Reset applies the same rule again.
			if ( GeneratedGeometriesManager.geometryShadersAvailable ) {
				m_myTrail.useGeometryShaders = true;
				m_myTrail.geometryObject = GeneratedGeometryObject.Type.TracersTrails;
				GetComponent<Renderer>().enabled = false;
			}
			
			// Alpha 1 is the stretched dash shape. Reset sets alpha 0, the resting shape.
			UpdateQuadVertices( 1.0f );
			
			InitEnemyExplosion( 1 );
			
			// Created with zero duration. Each later use calls Set to give it a new range and time
			// before it runs.
			m_quadInterpolation = new UpdateQuadVerticesAction( this, 0, 0, 0, Ease.Linear );
			
			m_spawnAction.Add( GetAnticipationAction() );
			// Spawn grows the ninja from 0.01 to m_defaultSize, which is 0.225, in 0.3 seconds,
			// after the anticipation action.
			m_spawnAction.Add( new ScaleInterpolation( transform, Vector3.one * 0.01f, Vector3.one * m_defaultSize, 0.3f, Ease.InOutBackLight ) );
			
			base.Init();
		}
		
		public override void Reset() {
			base.Reset();
			
			m_state = eNinjaState.Off;
			// The timer starts half full, so the first dash comes after 0.25 seconds of resting
			// instead of 0.5.
			m_restingTimer = restingTime * 0.5f;
			m_attacksPerformed = 0;
			GetComponent<Renderer>().enabled = !GeneratedGeometriesManager.geometryShadersAvailable;
			// The ninja stays nearly invisible until the spawn scale action grows it.
			transform.localScale = Vector3.one * 0.001f;
			
			m_bouncingAction.Stop();
			m_spawnAction.Stop();
			if ( m_quadInterpolation != null ) {
				m_quadInterpolation.Stop();
			}
			if ( c_quad ) {
				UpdateQuadVertices( 0.0f );
			}
			
			if ( m_pathPreviewerTrail != null ) {
				m_pathPreviewerTrail.ClearTrail();
				m_pathPreviewerTrail.StopEmitting();
			}
			
			m_myTrail.StopEmitting();
		}
		
		// CALLED WHEN MEGA NINJA IS SPAWNED
		public override bool OnSpawn( float spawnedWithDelay ) {
			// Both trails are cleared and reparented at every spawn, and m_lastPos is reset.
			// Without this, the first collision ray of this life would run from wherever the ninja
			// was before.
			m_myTrail.ClearTrail();
			m_myTrail.StopEmitting();
			m_myTrail.transform.parent = transform.parent;
			m_myTrail.trailAnchorParent = transform.parent;
			
			m_pathPreviewerTrail.ClearTrail();
			m_pathPreviewerTrail.StopEmitting();
			m_pathPreviewerTrail.transform.parent = transform.parent;
			m_pathPreviewerTrail.trailAnchorParent = transform.parent;
			m_lastPos = transform.position;
			
			return base.OnSpawn( spawnedWithDelay );
		}
		
		protected override Action GetAppearSoundAction() {
			return new SoundEffectPlayer.PlaySoundAction( m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.NinjaAppear, gameObject );
		}
		
		// UPDATE
		public void DoUpdate() {
			BasicUpdate();
			
			// While hiding or frozen, neither the state machine nor the collision rays run.
			if ( m_hideAction.IsActive() || m_fronzen ) {
				return;
			}
			
			switch ( m_state ) {
				case eNinjaState.Off: {
					// Off waits until Init has created m_quadInterpolation. It then starts the
					// spawn action and, with a zero-length interpolation, snaps the quad to alpha
					// 0 at once.
					if ( m_quadInterpolation != null ) {
						m_spawnAction.Execute();
						m_quadInterpolation.Set( 0, 0, 0, Ease.Linear );
						m_quadInterpolation.ExecuteNow();
						m_state = eNinjaState.Spawning;
					}
				}
				break;
				
				case eNinjaState.Spawning: {
					// Leaves Spawning only after the spawn action ends, and shows the body trail
					// at that moment.
					if ( !m_spawnAction.isActive ) {
						m_state = eNinjaState.Resting;
						m_myTrail.ShowTrailTail().Execute();
					}
					AddGeometry();
				}
				break;
				
				case eNinjaState.Resting: {
					ProcessResting();
					AddGeometry();
				}
				break;
				
				case eNinjaState.Dashing: {
					ProcessDashing();
					AddGeometry();
				}
				break;
				
				case eNinjaState.Dying:
					// Remove, which puts the ninja back in the pool, waits until the explosion and
					// trail fades started by Die have finished.
					if ( !m_dyingAction.IsActive() ) {
						Remove();
					}
					break;
			}
			
			// Ray-casting for collisions
			if ( m_state != eNinjaState.Dying && m_state != eNinjaState.Off && m_state != eNinjaState.Spawning ) {
				// Rays go from last frame's position to the current one, so hits along a fast dash
				// are not skipped between frames. m_lastPos is kept in world space everywhere,
				// including OnSpawn and StartDashing.
				Vector3 rayDir = transform.position - m_lastPos;
				float distance = rayDir.magnitude;
				
				CastRays( rayDir, distance );
				
				m_lastPos = transform.position;
			}
		}
		
		private void AddGeometry() {
			if ( GeneratedGeometriesManager.geometryShadersAvailable ) {
				GeometryMeshData meshData = GeneratedGeometriesManager.Get().GetMeshData( GeneratedGeometryObject.Type.MegaTracersHead );
				// Pushes position, z rotation in radians and uniform scale into the shared
				// MegaTracersHead mesh. This is the only drawing of the body when the renderer is
				// off.
				meshData.AddPositionXYValueZValueAB( transform.position, transform.eulerAngles.z * Mathf.Deg2Rad, transform.localScale.x , 1.0f );
			}
		}
		
		/// <summary>
		/// Blends two quad shapes by alpha. At 0, v0 is (0.52, -0.1) and v2 is (0, -0.02). At 1, v0
		/// is (0.4, -0.1) and v2 is (0, -0.58), which pulls the lower point down. v1 stays at (0,
		/// 0.7) because both of its lerp ends are equal, and v3 mirrors v0.
		/// </summary>
		private void UpdateQuadVertices( float alpha ) {
			float middleScale = 0.4f;
			float topScale = 0.8f;
			Vector3 offset = -Vector3.up * 0.1f;
			Vector3[] v = new Vector3[4];
			v[0] = Vector3.Lerp( Vector3.right * middleScale * 1.3f, Vector3.right * middleScale, alpha ) + offset;
			v[1] = Vector3.Lerp( Vector3.up * topScale, Vector3.up * topScale, alpha ) + offset;
			v[2] = Vector3.Lerp( Vector3.up * topScale * 0.1f, -Vector3.up * topScale * 0.6f, alpha ) + offset;
			v[3] = Vector3.Lerp( -Vector3.right * middleScale * 1.3f, -Vector3.right * middleScale, alpha ) + offset;
			c_quad.vertices = v;
		}
		
		private void SeekRotationToTarget() {
			// looking for player
			m_currentTarget = FindClosestPlayer();
			if ( m_currentTarget == null ) {
				return;
			}
						
			// rotate to player
			Vector3 dir = m_currentTarget.transform.position - transform.position;
			// LookRotation with forward as the axis points the transform's up vector at the player
			// in the XY plane.
			Quaternion newRot = Quaternion.LookRotation( Vector3.forward, dir.normalized );
			// At 60 frames per second the blend factor is 0.5 per frame. Quaternion.Lerp clamps it
			// at 1, so at low frame rates the ninja snaps straight to the target.
			transform.rotation = Quaternion.Lerp( transform.rotation, newRot, Time.deltaTime * 30 );
		}

		private void ProcessResting() {
			// During a replay the timer is frozen. Dashes then start only through SetPath, which
			// supplies a recorded path.
			if ( replayableEnemy != null && replayableEnemy.IsReplaying() ) {
				return;
			}		
			
			m_restingTimer += Time.deltaTime;
			if ( m_restingTimer >= restingTime ) {
				m_restingTimer = 0;
				// The count rises when a dash starts. With numAttacks at 3, ProcessDashing kills
				// the ninja once the third dash has finished.
				m_attacksPerformed++;
				StartDashing();
			}
			else {
				SeekRotationToTarget();
			}
		}
		
		private void OnDisable() {
			// The previewer is not a child object, so its active state is kept in step with the
			// ninja by hand.
			if ( m_pathPreviewer != null ) {
				m_pathPreviewer.SetActive( false );
			}
		}
		
		private void OnEnable() {
			if ( m_pathPreviewer != null ) {
				m_pathPreviewer.SetActive( true );
			}
		}

		protected override Action SetupHideAction () {
			ActionParallelList action = new ActionParallelList();
			action.Add( base.SetupHideAction() );
			action.Add( m_myTrail.GenerateHideTrailTail( 0.5f ) );
			action.Add( m_pathPreviewerTrail.GenerateHideTrailTail( 0.5f ) );
			
			// The bounce and dying sequences stop first. After that, the base hide runs together
			// with 0.5-second fades of both trails.
			ActionList action2 = new ActionList();
			action2.Add( new StopAction( m_bouncingAction ) );
			action2.Add( new StopAction( m_dyingAction ) );
			action2.Add( action );
			return action2;
		}
		
		public void SetPath( List<Vector3> path ) {
			// The list is stored by reference and followed as given, because StartDashing skips
			// ComputePath while replaying.
			m_bouncingPoints = path;
			StartDashing();
		}
				
		/// <summary>
		/// Builds one sequence. The previewer is placed and shown, runs along the path, stops, and
		/// a pause follows. Then the body rotates and dashes along the same points while the quad
		/// stretches and the preview trail fades.
		/// </summary>
		private void StartDashing() {
			m_state = eNinjaState.Dashing;
			
			if ( replayableEnemy == null || !replayableEnemy.IsReplaying() ) {
				ComputePath();
			}
			
			// With no bounce points, from a missing target or no hits, the facing falls back to
			// the direction of the parent's origin.
			Vector3 dir = - transform.localPosition;
			if ( m_bouncingPoints.Count > 0 ) {
				dir = m_bouncingPoints[0] - transform.localPosition;
			}
			Vector3 lastPos = transform.localPosition;
			Quaternion lastRot = Quaternion.LookRotation( Vector3.forward, dir );
			
			// Create action for the preview and the ninja
			m_bouncingAction.Clear();
			
			// Add preview actions to the bounce action
			m_bouncingAction.Add( new SetPositionAction( m_pathPreviewer.transform, lastPos, true ) );
			m_bouncingAction.Add( new RotationInterpolation( m_pathPreviewer.transform, transform.rotation, lastRot, 0.03f, Ease.InOutSin ) );
			m_bouncingAction.Add( m_pathPreviewerTrail.ShowTrailTail() );
			
			// Preview points are moved 0.01 along z, so the preview trail sits at a different
			// depth from the ninja's own path.
			Vector3 epsilon = Vector3.forward * 0.01f;
			// Add path preview actions
			for ( int i = 0; i < m_bouncingPoints.Count; i++ ) {
				float distance = Vector3.Distance( lastPos, m_bouncingPoints[i] );
				// Segment time is distance divided by speed. A 10-unit segment takes 0.2 seconds
				// for the preview at speed 50 and 0.1 seconds for the dash at speed 100.
				PositionInterpolation pi = new PositionInterpolation( m_pathPreviewer.transform, lastPos, m_bouncingPoints[i] + epsilon, distance / pathPreviewSpeed, Ease.InOutSin );
				pi.SetLocal( true );
				ActionParallelList action = new ActionParallelList();
				action.Add( pi );
				action.Add( new ExecuteAction( new SoundEffectPlayer.PlaySoundAction( m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.NinjaPreview, gameObject ) ) );
				m_bouncingAction.Add( action );
				
				if ( i + 1 < m_bouncingPoints.Count ) {
					Quaternion nextRot = Quaternion.LookRotation( Vector3.forward, m_bouncingPoints[i+1] - m_bouncingPoints[i] );
					m_bouncingAction.Add( new RotationInterpolation( m_pathPreviewer.transform, lastRot, nextRot, 0.03f, Ease.InOutSin ) );
					lastRot = nextRot;
				}
				
				lastPos = m_bouncingPoints[i];
			}
			m_bouncingAction.Add( new StopTrailTail( m_pathPreviewerTrail, false ) );
			
			m_bouncingAction.Add( new WaitAction( waitAfterPath ) );
			
			// Add ninja actions
			float dashTime = 0;
			ActionList newAction = new ActionList();
			
			// The preview loop moved lastPos and lastRot forward, so both are reset to the ninja's
			// start before the dash loop.
			lastPos = transform.localPosition;
			lastRot = Quaternion.LookRotation( Vector3.forward, dir );
			
			newAction.Add( new RotationInterpolation( transform, transform.rotation, lastRot, 0.03f, Ease.InOutSin ) );
			
			for ( int i = 0; i < m_bouncingPoints.Count; i++ ) {
				float distance = Vector3.Distance( lastPos, m_bouncingPoints[i] );
				float myDashTime = distance / dashSpeed;
				PositionInterpolation pi = new PositionInterpolation( transform, lastPos, m_bouncingPoints[i], myDashTime, Ease.InOutSin );
				pi.SetLocal( true );
				ActionParallelList action = new ActionParallelList();
				action.Add( pi );
				action.Add( new ExecuteAction( new SoundEffectPlayer.PlaySoundAction( m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.NinjaDash, gameObject ) ) );
				newAction.Add( action );
				newAction.Add( new ShakeCameraAction( 0.05f, 3.0f, 0.05f ) );
				float rotTime = 0.2f;
				if ( i + 1 < m_bouncingPoints.Count ) {
					Quaternion nextRot = Quaternion.LookRotation( Vector3.forward, m_bouncingPoints[i+1] - m_bouncingPoints[i] );
					newAction.Add( new RotationInterpolation( transform, lastRot, nextRot, rotTime, Ease.InOutSin ) );
					lastRot = nextRot;
				}
				else {
					// After the last segment, the ninja turns so its up axis matches the normal of
					// the last surface hit and points away from that wall.
					Quaternion nextRot = Quaternion.LookRotation( Vector3.forward, m_lastSurfaceNormal );
					newAction.Add( new RotationInterpolation( transform, lastRot, nextRot, rotTime, Ease.InOutSin ) );
				}
				
				newAction.Add( new WaitAction( timeBetweenBounces ) );
				
				lastPos = m_bouncingPoints[i];
				// Total dash time, used to fade the preview trail. Two 10-unit segments give (0.1
				// + 0.2 + 0.05) × 2, which is 0.7 seconds.
				dashTime += myDashTime + rotTime + timeBetweenBounces;
			}
			
			ActionParallelList dashAction = new ActionParallelList();
			// The quad interpolation may still be running from the resting phase, so it is stopped
			// before being reused as a 0-to-1 stretch over 0.2 seconds.
			m_quadInterpolation.Stop();
			m_quadInterpolation.Set( 0, 1, 0.2f, Ease.OutSin );
			dashAction.Add( m_quadInterpolation );
			dashAction.Add( newAction );
			dashAction.Add( m_pathPreviewerTrail.GenerateHideTrailTail( dashTime ) );
			
			m_bouncingAction.Add( dashAction );
			
			m_bouncingAction.Execute();
			
			// The next collision ray starts from the dash origin.
			m_lastPos = transform.position;
		}
		
		private void ComputePath() {
			m_currentTarget = FindClosestPlayer();
			if ( m_currentTarget == null ) {
				return;
			}
			
			Vector3 dir = - transform.localPosition;
			Vector3 realPos = transform.localPosition;
			dir = m_currentTarget.transform.localPosition - transform.localPosition;
			dir = new Vector3( dir.x, dir.y, 0 );
			dir.Normalize();
			// The cast starts behind the centre by half the scale. At scale 0.225 that is 0.1125
			// units back, opposite the aim.
			realPos -= dir * transform.localScale.x * 0.5f;
			
			m_bouncingPoints.Clear();
			for ( int i = 0; i < numBounces; i++ ) {
				RaycastHit hit;
				// A miss leaves realPos and dir unchanged, so every later cast misses too and the
				// path ends with fewer than numBounces points.
				if ( Physics.SphereCast( realPos, 0.1f, dir, out hit, Mathf.Infinity, m_wallLayer | m_platformLayer ) ) {
					// The next cast starts 0.7 × scale off the surface, 0.1575 at scale 0.225. The
					// body stops at 0.2 × scale, 0.045. Only the final point uses the larger
					// offset, so the ninja comes to rest clear of the wall.
					realPos = hit.point + hit.normal * transform.localScale.x * 0.7f;
					Vector3 bouncingPoint = hit.point + hit.normal * transform.localScale.x * 0.2f;
					if ( i == numBounces - 1 ) {
						bouncingPoint = realPos;
					}
					m_bouncingPoints.Add( bouncingPoint );
					// Reflecting and dropping z keeps each bounce in the play plane.
					dir = Vector3.Reflect( dir, hit.normal );
					dir = new Vector3( dir.x, dir.y, 0 );
					m_lastSurfaceNormal = hit.normal;
				}
			}
			
			// register
			if ( replayableEnemy != null ) {
				// Records the chosen path for replay. This assumes the replayable component is a
				// ReplayableNinja.
				ReplayableNinja aux = replayableEnemy as ReplayableNinja;
				aux.RegisterDecidedPath( m_bouncingPoints );
			}
		}

		private void ProcessDashing() {
			// Runs only after the whole preview-and-dash sequence ends. The ninja either dies, or
			// returns to rest while the quad relaxes from 1 to 0 over 0.2 seconds.
			if ( !m_bouncingAction.IsActive() ) {
				if ( m_attacksPerformed >= numAttacks ) {
					Die( null, -1, DieCause.Unknown );
				}
				else {
					m_state = eNinjaState.Resting;
					m_quadInterpolation.Set( 1, 0, restingTime * 0.4f, Ease.InOutSin );
					m_quadInterpolation.Execute();
				}
			}
		}
		
		private void CastRays( Vector3 rayDir, float distance ) {
			// No collisions are handled during a replay.
			if ( replayableEnemy != null && replayableEnemy.IsReplaying() ) {
				return;
			}
			
			// RaycastAll reports every collider along the segment, the ninja's own included.
			// ProcessCollision skips that one.
			RaycastHit[] rayHits = Physics.RaycastAll( m_lastPos, rayDir, distance );
            for (int i = 0; i < rayHits.Length; i++)
            {
				ProcessCollision( rayHits[i].collider, rayHits[i].point );
            }
		}
		
		private void ProcessCollision( Collider collider, Vector3 collisionPoint ) {
			if ( collider.CompareTag( PlayerStats.playerTag ) ) {
				m_currentTarget = collider.GetComponent<PlayerStats>();
				
				if ( m_currentTarget.IsAlive() ) {
					// An attacking player calls Die with PlayerAttack. Die then repels the player
					// and the ninja survives.
					if ( m_currentTarget.c_attackCircle.IsAttacking() ) {
						Die( m_currentTarget, -1, DieCause.PlayerAttack );
					}
					else {
						m_currentTarget.Hit( PlayerStats.KillCause.Enemy );
						// Overcomplicated thing to throw the chunks
						GameObject[] chunks = m_currentTarget.c_dieAndRespawn.chunks;
						Vector3 up = transform.up * 0.5f;
						for ( int i = 0; i < chunks.Length; i++ ) {
							Rigidbody chunkRigidbody = chunks[i].GetComponent<Rigidbody>();
							Vector3 dir = ( chunkRigidbody.transform.position - transform.position ).normalized;
							// Each chunk gets speed 5 along the ninja's right or left, by which
							// side of the ninja it lies on, plus 0.5 along the ninja's up.
							chunkRigidbody.velocity = transform.right * Mathf.Sign( Vector3.Dot( dir.normalized, transform.right ) ) * 5 + up;
						}
					}
				}
			}
			else if ( collider.CompareTag( Enemy.enemyTag ) ) {
				// Check its not myself hit by my trail
				Enemy collisionEnemy = collider.GetComponent<Enemy>();
				if ( collisionEnemy != null ) {
					MegaNinja otherNinja = collisionEnemy.GetComponent<MegaNinja>();
					// Every MegaNinja is ignored, this one included. Any other enemy is killed
					// with an impact along this ninja's up at power 8.
					if ( otherNinja == null ) {
						collisionEnemy.dieImpact = transform.up;
						collisionEnemy.dieImpactOrigin = transform.position;
						collisionEnemy.dieImpactPower = 8;
						collisionEnemy.Die( null, -1, DieCause.Enemy );
					}
				}
			}
		}
		
		public void Pause() {
			// The emission state is saved so Resume restarts only the trails that were emitting
			// when paused.
			m_wasMyTrailEmittingWhenStopped = m_myTrail.IsOn();
			if ( m_myTrail.IsOn() ) {
				m_myTrail.StopEmitting();
			}
			
			m_wasPathPreviewEmittingWhenStopped = m_pathPreviewerTrail.IsOn();
			if ( m_pathPreviewerTrail.IsOn() ) {
				m_pathPreviewerTrail.StopEmitting();
			}
			
			m_bouncingAction.Pause();
		}
		
		public void Resume() {
			if ( m_wasMyTrailEmittingWhenStopped && !m_myTrail.IsOn() ) {
				m_myTrail.StartEmitting();
			}
			
			if ( m_wasPathPreviewEmittingWhenStopped && !m_pathPreviewerTrail.IsOn() ) {
				m_pathPreviewerTrail.StartEmitting();
			}
		
			m_bouncingAction.Resume();
		}
		
		public override void Die( PlayerStats player, int attackID, DieCause dieCause ) {
			if ( m_hideAction.IsActive() ) {
				return;
			}
			
			if ( m_state == eNinjaState.Dying ) {
				return;
			}
			
			// A player attack never kills the ninja. It only repels a player who is still
			// attacking.
			if ( dieCause == DieCause.PlayerAttack ) {
				if ( player.c_attackCircle.IsAttacking() ) {
					player.c_attackCircle.Repel( transform.position );
				}
			}
			else {
				base.Die( player, attackID, dieCause );
				
				m_state = eNinjaState.Dying;
				m_bouncingAction.Stop();
				
				Vector3 impactPos = transform.position;
				float force = 0;
				// With a killer, the explosion starts from the player's position with force 5.
				// Otherwise it starts from the ninja itself with force 0.
				if ( player != null ) {
					impactPos = player.transform.position;
					force = 5;
				}
				
				m_dyingAction.Clear();
				m_dyingAction.Add( m_myTrail.GenerateHideTrailTail( 0.1f ) );
				m_dyingAction.Add( m_pathPreviewerTrail.GenerateHideTrailTail( 0.5f ) );
				m_dyingAction.Add( EnemyExplosionAction( impactPos, force ) );
				m_dyingAction.Add( new ActivateRenderer( GetComponent<Renderer>(), false ) );
				m_dyingAction.Execute();
				
				m_gameManagersSet.soundEffectPlayer.PlaySound( SoundLibrary.EffectList.NinjaDestroy, gameObject );
			}
		}
		
		public override void SetColor( Color color ) {
			base.SetColor(color);
			// The body and its own trail are tinted only when drawn by the renderer. The preview
			// trail is always tinted, blended 20% toward the palette background.
			if ( !GeneratedGeometriesManager.geometryShadersAvailable ) {
				GetComponent<Renderer>().material.color = color;
				m_myTrail.SetMaterialColor( color );
			}
			if ( m_pathPreviewerTrail != null ) {
				Color dark = StyleManager.currentPalette.background;
				m_pathPreviewerTrail.SetMaterialColor( Color.Lerp( color, dark, 0.2f ) );
			}
		}
		
		public override float GetAwesomeScore() {
			// Returns 2.5 once the current bounce sequence has been active for more than 1 unit of
			// accumTime.
			if ( m_bouncingAction.isActive && m_bouncingAction.accumTime > 1 ) {
				return 2.5f;
			}
			return base.GetAwesomeScore();
		}
		
		public override void Remove() {
			base.Remove();
			// After base removal, the instance is returned to the pool for reuse.
			InstancePoolManager<MegaNinja>.Get().AddInstanceToPool( this );
		}
		
		private PlayerStats m_currentTarget = null;
		
		
		private Vector3 m_lastSurfaceNormal;	// for rotating after last dash
		
		private int m_wallLayer;
		private int m_platformLayer;
		
		private ActionList m_bouncingAction = new ActionList();
		private ActionList m_spawnAction = new ActionList();
		
		/// <summary>
		/// Tuning values, in seconds, units per second and counts.
		/// </summary>
		private float restingTime = 0.5f;
		private float injectionTime = 0.05f;
		private float timeBetweenBounces = 0.05f;
		private float dashSpeed = 100;
		private int numBounces = 8;
		private float waitAfterPath = 0.8f;
		private int numAttacks = 3;
		private float pathPreviewWidth = 0.08f;
		private float pathPreviewSpeed = 50;
		
		private float m_restingTimer = 0;
		private int m_attacksPerformed = 0;
		private List<Vector3> m_bouncingPoints;
		
		private ActionParallelList m_dyingAction;
		
		private float m_defaultSize = 0.225f;
		
		private GameObject m_pathPreviewer;
		private TrailTail m_pathPreviewerTrail;
		
		public Quadrilateral c_quad;
		
		private UpdateQuadVerticesAction m_quadInterpolation;
	
		public TrailTail m_myTrail;
		
		private Vector3 m_lastPos;
		
		eNinjaState m_state = eNinjaState.Off;
		
		private bool m_wasMyTrailEmittingWhenStopped;
		private bool m_wasPathPreviewEmittingWhenStopped;
		
		/// <summary>
		/// A float interpolation that passes its current value to UpdateQuadVertices at start,
		/// after each base step, and at finish, so the quad always matches the final value.
		/// </summary>
		private class UpdateQuadVerticesAction : FloatInterpolation {
			MegaNinja m_ninja;
			
			public UpdateQuadVerticesAction( MegaNinja ninja, float start, float end, float time, Ease style) : base( start, end, time, style ) {
				m_ninja = ninja;
			}
			
			protected override void OnStart() {
				m_ninja.UpdateQuadVertices( val );
				base.OnStart();
			}
			
			protected override ActionStatus Step() {
				ActionStatus ret = base.Step();
				m_ninja.UpdateQuadVertices( val );
				return ret;
			}
			
			protected override void OnFinish() {
				m_ninja.UpdateQuadVertices( val );
				base.OnFinish();
			}
		}
	}
}
