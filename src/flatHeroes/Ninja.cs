/*
 * An enemy that steps through the states Off, Spawning, Resting, Dashing and Dying, driven by
 * DoUpdate once per frame. While resting it turns toward the closest player. When the rest time
 * runs out, ComputePath sphere-casts toward that player and reflects off wall and platform
 * surfaces to collect bounce points. StartDashing then builds one action list from those points: a
 * separate preview object first traces the path with a trail, and then the ninja itself dashes
 * along the same points. Each active frame, a ray from the previous position to the current one
 * finds players: an attacking player kills the ninja, and any other player is hit. During replays,
 * SetPath supplies the points, and the resting timer and collision rays are skipped.
 */
using UnityEngine;
using lemon;
using lemon.graphic;
using System.Collections.Generic;

namespace flatHeroes
{
public class Ninja : Enemy
{
	/// <summary>
	/// Seconds spent resting before each dash. Reset starts the timer at half this value, so the
	/// first rest lasts only half as long.
	/// </summary>
	public float restingTime = 0.5f;
	public float injectionTime = 0.05f;
	/// <summary>
	/// Wait after each bounce's rotation. It is also counted in the totalTime that sets the preview
	/// trail's fade duration.
	/// </summary>
	public float timeBetweenBounces = 0.1f;
	/// <summary>
	/// Units per second. Each segment lasts distance / dashSpeed, so a 2-unit segment at speed 1
	/// takes 2 seconds.
	/// </summary>
	public float dashSpeed = 1f;
	public Material pathPreviewMaterial;
	/// <summary>
	/// Upper bound on sphere casts per path. A cast that hits nothing adds no point, so a path can
	/// have fewer points than this.
	/// </summary>
	public int numBounces = 5;
	public float waitAfterPath = 0.5f;
	/// <summary>
	/// Number of dashes started from rest before the ninja dies. m_attacksPerformed is incremented
	/// before each such dash, and ProcessDashing calls Die when a dash ends with the count at this
	/// value.
	/// </summary>
	public int numAttacks = 3;
	public float pathPreviewWidth = 0.05f;
	/// <summary>
	/// Preview segments last distance / pathPreviewSpeed, independent of dashSpeed.
	/// </summary>
	public float pathPreviewSpeed = 1f;
	
	PlayerStats m_currentTarget;
	
	/// <summary>
	/// Normal of the last surface ComputePath hit. After the final segment, the ninja's up axis
	/// turns to this normal.
	/// </summary>
	Vector3 m_lastSurfaceNormal;

	/// <summary>
	/// Bitmasks (1 &lt;&lt; layer index), so the wall and platform masks can be ORed into one cast
	/// mask.
	/// </summary>
	int m_wallLayer;
	int m_platformLayer;
	int m_playerLayer;

	float m_restingTimer = 0f;
	int m_attacksPerformed = 0;
	/// <summary>
	/// Bounce points in the parent's local space, matching the local position interpolations that
	/// consume them.
	/// </summary>
	List<Vector3> m_bouncingPoints;

	/// <summary>
	/// Uniform scale reached at the end of the spawn animation. localScale.x also scales the
	/// offsets used in ComputePath.
	/// </summary>
	float m_defaultSize = 0.15f;

	/// <summary>
	/// A single reusable list holding both the preview and the real dash. It is cleared and
	/// refilled on each dash, and ProcessDashing treats its inactivity as the end of the dash.
	/// </summary>
	ActionList m_bouncingAction = new ActionList();

	ActionParallelList m_dyingAction;

	public override void Init()
	{
		// Shift each layer index into a mask bit for use with Physics casts.
		m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
		m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
		m_playerLayer = 1 << LayerMask.NameToLayer("Player");

		m_bouncingAction.name = "ninja bounce action";
		m_bouncingPoints = new List<Vector3>();

		m_dyingAction = new ActionParallelList();
		m_dyingAction.name = "ninja die action";


		// path previewer
		m_pathPreviewer = new GameObject("PathPreviewer (Ninja)");
		// The preview trail lives on its own GameObject, which the dash actions move along the
		// path ahead of the ninja.
		m_pathPreviewerTrail = m_pathPreviewer.AddComponent(typeof(TrailTail)) as TrailTail;
		m_pathPreviewerTrail.SetSharedMaterial(ShaderUtilsFlatHeroes.defaultEnemiesFaded);
		// The long lifetime keeps the drawn path visible until GenerateHideTrailTail fades it.
		m_pathPreviewerTrail.lifeTime = 60f;
		m_pathPreviewerTrail.updateRate = TrailTailManager.UpdateRate.High;
		m_pathPreviewerTrail.startOn = false;
		m_pathPreviewerTrail.trailDirection = Vector3.up;
		m_pathPreviewerTrail.trailWidths = new float[1];
		m_pathPreviewerTrail.trailWidths[0] = pathPreviewWidth;
		m_pathPreviewerTrail.ClearTrail();
		m_pathPreviewerTrail.StopEmitting();
		// Sharing the ninja's parent means the local bounce points place the preview in the same
		// space as the ninja.
		m_pathPreviewerTrail.transform.parent = transform.parent;
		m_pathPreviewerTrail.trailAnchorParent = transform.parent;
		
		// With geometry shaders, the mesh renderer is hidden and the head is drawn through
		// AddGeometry instead.
		if (GeneratedGeometriesManager.geometryShadersAvailable)
		{
			m_myTrail.useGeometryShaders = true;
			m_myTrail.geometryObject = GeneratedGeometryObject.Type.TracersTrails;
			
			// hide the object (SHADER)
			GetComponent<Renderer>().enabled = false;
		}
			
		// quad
		UpdateQuadVertices(1f);
		
		///ninja explosion
		InitEnemyExplosion(1);
		
		// Created with zero values; each later use calls Set to give it real start, end and
		// duration values.
		m_quadInterpolation = new UpdateQuadVerticesAction(this, 0f, 0f, 0f, Ease.Linear);


		// The spawn sequence plays the anticipation, then scales from 0.01 up to m_defaultSize
		// over 0.3 seconds.
		m_spawnAction.Add( GetAnticipationAction() );
		m_spawnAction.Add( new ScaleInterpolation( transform, Vector3.one*0.01f, Vector3.one*m_defaultSize, 0.3f, Ease.OutBackLight ) );

		// The two sound actions are built once and added to every segment of every path.
		m_ninjaPreviewSoundAction = new SoundLibrary.CallPlaySoundAction(m_gameManagersSet.soundEffectPlayer,
			SoundLibrary.EffectList.NinjaPreview, this.gameObject);
		m_ninjaDashSoundAction = new SoundLibrary.CallPlaySoundAction(m_gameManagersSet.soundEffectPlayer,
			SoundLibrary.EffectList.NinjaDash, this.gameObject);


		base.Init();
	}

	public override void Reset()
	{
		base.Reset();
		
		m_state = eNinjaState.Off;
		// With restingTime 0.5, the timer starts at 0.25, so the first dash comes 0.25 seconds
		// after resting begins.
		m_restingTimer = restingTime * 0.5f;
		m_attacksPerformed = 0;

		// show the object (SHADER)
		GetComponent<Renderer>().enabled = !GeneratedGeometriesManager.geometryShadersAvailable;

		// Nearly invisible until m_spawnAction scales the ninja up.
		transform.localScale = Vector3.one*0.001f;

		m_bouncingAction.Stop();
		m_spawnAction.Stop();
		if(m_quadInterpolation!=null)
			m_quadInterpolation.Stop();

		if(c_quad)
			UpdateQuadVertices(0f);
			
		if(m_pathPreviewerTrail != null)
		{
			m_pathPreviewerTrail.ClearTrail();
			m_pathPreviewerTrail.StopEmitting();
		}
	}

	/// <summary>
	/// Clears and re-parents both trails for the new spawn. Seeding m_lastPos keeps the first
	/// collision ray from starting at a stale position.
	/// </summary>
	public override bool OnSpawn(float spawnedWithDelay)
	{
		m_myTrail.ClearTrail();
		m_myTrail.StopEmitting();
		m_myTrail.transform.parent = transform.parent;
		m_myTrail.trailAnchorParent = transform.parent;

		m_pathPreviewerTrail.ClearTrail();
		m_pathPreviewerTrail.StopEmitting();
		m_pathPreviewerTrail.transform.parent = transform.parent;
		m_pathPreviewerTrail.trailAnchorParent = transform.parent;

		m_lastPos = transform.position;

		return base.OnSpawn(spawnedWithDelay);
	}

	protected override Action GetAppearSoundAction()
	{
		return new SoundEffectPlayer.PlaySoundAction(m_gameManagersSet.soundEffectPlayer,
			SoundLibrary.EffectList.NinjaAppear, this.gameObject);
	}

	public void DoUpdate()
	{
    	BasicUpdate();
    
		// While hiding or frozen, the state machine does not advance and no collision rays are
		// cast.
		if(m_hideAction.IsActive() || m_fronzen)
			return;
    	
		switch( m_state )
		{
		// Spawning starts only after Init has created m_quadInterpolation.
		case eNinjaState.Off:
			{
				// the hide action is not active, so, let's start spawning proccess
				if(m_quadInterpolation != null)
				{
					// spawn
					m_spawnAction.Execute();
					
					// start closed
					m_quadInterpolation.Set(0f, 0f, 0f, Ease.Linear);
					// Applies value 0 immediately, so the quad appears as the opened fan.
					m_quadInterpolation.ExecuteNow();
					
					m_state = eNinjaState.Spawning;

					m_myTrail.ClearTrail();
				}
			}	
			break;
		case eNinjaState.Spawning:
			// check if resting point (return to resting if just finished spawning)
			if(!m_spawnAction.isActive)
			{
				m_state = eNinjaState.Resting;
				m_myTrail.ShowTrailTail().Execute();
			}
			
			AddGeometry();
			break;
		case eNinjaState.Resting:
			// apply waiting behaviour
			ProcessResting();
				
			AddGeometry();				
			break;
		case eNinjaState.Dashing:
			// refresh where the ninja must move to
			ProcessDashing();
				
			AddGeometry();				
			break;
		
		case eNinjaState.Dying:
			// The ninja stays in Dying until every part of the death animation has finished, then
			// it is removed.
			if(! m_dyingAction.IsActive())
			{
				Remove();
			}
			break;
		}
		
		
		// fire rays to check if player is colliding!
		if(m_state != eNinjaState.Dying && m_state != eNinjaState.Off && m_state != eNinjaState.Spawning)
		{
			Vector3 rayDir = transform.position - m_lastPos;
			float distance = (rayDir).magnitude;
			
			// let's cast a ray from last pos to current to update the quad...
			CastRays(rayDir, distance);
			
			// update last pos
			m_lastPos = transform.position;
		}
	}
	
	void AddGeometry()
	{
		// Pushes position, z rotation in radians and x scale into the TracersHead mesh data for
		// this frame.
		if (GeneratedGeometriesManager.geometryShadersAvailable)
		{
			GeometryMeshData meshData = GeneratedGeometriesManager.Get().GetMeshData(GeneratedGeometryObject.Type.TracersHead);
			meshData.AddPositionXYValueZValueAB(transform.position, transform.eulerAngles.z*Mathf.Deg2Rad, transform.localScale.x, 1f);
		}
	}
	
	/// <summary>
	/// Updates the quad vertices, going to be an opened fan, or closed to a single straight line depending on the alpha
	/// </summary>
	/// <param name='alpha'>
	/// If set to 0: opened fan. If set to 1, closed fan.
	/// </param>
	void UpdateQuadVertices(float alpha)
	{
		// tip offset
		float x1 = 0.4f;
		float y1 = 0.8f;
		Vector3 posOffset = -Vector3.up*0.1f;
		
		// At alpha 0 the points are (0.52,-0.1), (0,0.7), (0,-0.02) and (-0.52,-0.1). At alpha 1
		// they are (0.4,-0.1), (0,0.7), (0,-0.58) and (-0.4,-0.1).
		Vector3[] positions = new Vector3[4];
		positions[0] = Vector3.Lerp(Vector3.right * x1 * 1.3f, Vector3.right * x1, alpha) + posOffset;
		// Both endpoints are equal, so this vertex stays at (0,0.7) for every alpha.
		positions[1] = Vector3.Lerp(Vector3.up * y1, Vector3.up * y1, alpha) + posOffset;
		positions[2] = Vector3.Lerp(Vector3.up * y1 * 0.1f, -Vector3.up * y1 * 0.6f, alpha) + posOffset;
		positions[3] = Vector3.Lerp(-Vector3.right * x1 * 1.3f, -Vector3.right * x1, alpha) + posOffset;
		
		//draw
		c_quad.vertices = positions;
	}
	
	
	void SeekRotationToTarget()
	{
		// let's try to rotate the ninja towards the player
		m_currentTarget = FindClosestPlayer();
		// With no player found, the current rotation is kept.
		if(m_currentTarget == null)
		{
			return;
		}

		Vector3 ninjaDir = m_currentTarget.transform.position - transform.position;


		// Forward stays on +z and the up axis is aimed at the player, which turns the ninja only
		// within the XY plane.
		Quaternion destRot = Quaternion.LookRotation(  Vector3.forward, ninjaDir.normalized  );

		// The lerp factor is deltaTime*30, about 0.5 per frame at 60 fps, so the turn eases in
		// over a few frames.
		transform.rotation = Quaternion.Lerp(transform.rotation, destRot, Time.deltaTime * 30f);
	}
	
	
	void ProcessResting()
	{
		if (replayableEnemy != null && replayableEnemy.IsReplaying())
		{
			//we are driven by the replay
			return;
		}

		m_restingTimer += Time.deltaTime;

		// Each dash started from rest counts as one attack. The timer resets so the next rest
		// lasts the full restingTime.
		if(m_restingTimer >= restingTime)
		{
			// do a dash!
			m_restingTimer = 0f;
			m_attacksPerformed ++;
			StartDashing();
		}
		else
		{
			// rotate the ninja so he always look at the closest player...
			SeekRotationToTarget();
		}
	}

	void OnDisable()
	{
		// The preview object is not a child of the ninja, so its active state is mirrored here and
		// in OnEnable.
		if(m_pathPreviewer != null)
			m_pathPreviewer.SetActive(false);
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		if(m_pathPreviewer != null)
			m_pathPreviewer.SetActive(true);
	}

	/// <summary>
	/// Stops the bounce and death actions first, so neither keeps moving the ninja or trails during
	/// the hide. Then the base hide and both trail fades run in parallel over 0.5 seconds.
	/// </summary>
	protected override lemon.Action SetupHideAction ()
	{
		ActionParallelList hideListParallel = new ActionParallelList();
		hideListParallel.Add( base.SetupHideAction() ); 
		hideListParallel.Add( m_myTrail.GenerateHideTrailTail(0.5f) );
		hideListParallel.Add( m_pathPreviewerTrail.GenerateHideTrailTail(0.5f) );
		
		ActionList actionList = new ActionList();
		actionList.Add( new StopAction( m_bouncingAction ) );
		actionList.Add( new StopAction( m_dyingAction ) );
		actionList.Add( hideListParallel );
		
		return actionList;
	}

	public void SetPath(List<Vector3> path)
	{
		if (replayableEnemy != null && replayableEnemy.IsReplaying())
		{
			m_myTrail.ShowTrailTail().Execute();
		}

		// The list is kept by reference. StartDashing skips ComputePath while replaying, and this
		// dash does not increment m_attacksPerformed.
		m_bouncingPoints = path;
		StartDashing();
	}

	void StartDashing()
	{
		// Enters Dashing before the path exists. If ComputePath finds no player, the points left
		// from the previous dash are reused.
		m_state = eNinjaState.Dashing;

		if(replayableEnemy == null || ! replayableEnemy.IsReplaying())
		{
			ComputePath();
		}

		
		// compute info
		Vector3 nextDir = -transform.localPosition; // to the center of the tile
		if(m_bouncingPoints.Count > 0)
			nextDir = m_bouncingPoints[0] - transform.localPosition;

		Vector3 lastPos = transform.localPosition;
		Quaternion destRot = Quaternion.LookRotation(  Vector3.forward, nextDir  );
		
		// ACTION EXECUTION //
		m_bouncingAction.Stop();

		// give the previously used actions back to the pool
		ActionTaskManager actionTaskManager = ActionTaskManager.Get();
		System.Type positionInterpolationType = typeof(PositionInterpolation);
		for(int i=0; i<m_positionInterpolationsToReuse.Count; i++)
			actionTaskManager.AddInstanceToPool(positionInterpolationType, m_positionInterpolationsToReuse[i]);
		System.Type rotationInterpolationType = typeof(RotationInterpolation);
		for(int i=0; i<m_rotationInterpolationsToReuse.Count; i++)
			actionTaskManager.AddInstanceToPool(rotationInterpolationType, m_rotationInterpolationsToReuse[i]);
		System.Type actionParallelListType = typeof(ActionParallelList);
		for(int i=0; i<m_actionParallelListsToReuse.Count; i++)
			actionTaskManager.AddInstanceToPool(actionParallelListType, m_actionParallelListsToReuse[i]);
		System.Type actionListType = typeof(ActionList);
		for(int i=0; i<m_actionListsToReuse.Count; i++)
			actionTaskManager.AddInstanceToPool(actionListType, m_actionListsToReuse[i]);
		System.Type waitActionType = typeof(WaitAction);
		for(int i=0; i<m_waitActionsToReuse.Count; i++)
			actionTaskManager.AddInstanceToPool(waitActionType, m_waitActionsToReuse[i]);

		m_positionInterpolationsToReuse.Clear();
		m_rotationInterpolationsToReuse.Clear();
		m_actionParallelListsToReuse.Clear();
		m_actionListsToReuse.Clear();
		m_waitActionsToReuse.Clear();

		// predict path first
		m_bouncingAction.Clear();
		m_bouncingAction.Add( new SetPositionAction( m_pathPreviewer.transform, lastPos, true ) );
		m_bouncingAction.Add( GetRotationInterpolationThatWillBeRecycled( m_pathPreviewer.transform,
			transform.rotation, destRot, 0.03f, Ease.InOutSin ) );
		m_bouncingAction.Add( m_pathPreviewerTrail.ShowTrailTail() );

		// A small z offset on the preview target positions.
		Vector3 pathPreviewerOffset = Vector3.forward * 0.01f;

		for(int i=0; i<m_bouncingPoints.Count; i++)
		{
			float distp = Vector3.Distance(lastPos, m_bouncingPoints[i]);
			PositionInterpolation posActionp = GetPositionInterpolationThatWillBeRecycled( m_pathPreviewer.transform,
				lastPos, m_bouncingPoints[i]+pathPreviewerOffset, distp/pathPreviewSpeed, Ease.InOutSin );

			posActionp.SetLocal(true);
			ActionParallelList parallelList = GetActionParallelListThatWillBeRecycled();

			parallelList.Add( posActionp );
			parallelList.Add( m_ninjaPreviewSoundAction );

			m_bouncingAction.Add( parallelList );

			// Between points, the previewer turns toward the next segment, and destRot carries
			// that rotation forward as the next start.
			if(i+1 < m_bouncingPoints.Count)
 			{
				// need to rotate to next dir
				Vector3 nextDirp = m_bouncingPoints[i+1] - m_bouncingPoints[i];
				Quaternion newDestRotp = Quaternion.LookRotation(  Vector3.forward, nextDirp  );
				
				m_bouncingAction.Add( GetRotationInterpolationThatWillBeRecycled( m_pathPreviewer.transform,
					destRot, newDestRotp, 0.03f, Ease.InOutSin ) );
				
				destRot = newDestRotp;
			}


			lastPos = m_bouncingPoints[i];
		}
		// After the last point, the preview stops emitting, and waitAfterPath holds before the
		// real dash begins.
		m_bouncingAction.Add( new StopTrailTail( m_pathPreviewerTrail, false ) );
		m_bouncingAction.Add( GetWaitActionThatWillBeRecycled( waitAfterPath ) );

		// now, real path
		
		float totalTime = 0f;
		ActionList listAction = GetActionListThatWillBeRecycled();
		lastPos = transform.localPosition;
		// destRot is recomputed because the preview loop changed it.
		destRot = Quaternion.LookRotation(  Vector3.forward, nextDir  );
		listAction.Add( GetRotationInterpolationThatWillBeRecycled( transform,
			transform.rotation, destRot, 0.03f, Ease.InOutSin ) );
		
		for(int i=0; i<m_bouncingPoints.Count; i++)
		{
			float dist = Vector3.Distance(lastPos, m_bouncingPoints[i]);
			float time = dist/dashSpeed;

			PositionInterpolation posAction = GetPositionInterpolationThatWillBeRecycled( transform,
				lastPos, m_bouncingPoints[i], time, Ease.InOutSin );

			posAction.SetLocal(true);
			ActionParallelList parallelList = GetActionParallelListThatWillBeRecycled();

			parallelList.Add( posAction );
			parallelList.Add( m_ninjaDashSoundAction );

			listAction.Add( parallelList );
					
			// rotate
			float rotationTime = 0.2f;
			if(i + 1 < m_bouncingPoints.Count)
			{
				// need to rotate to next dir
				Vector3 newNextDir = m_bouncingPoints[i+1] - m_bouncingPoints[i];
				Quaternion newDestRot = Quaternion.LookRotation(  Vector3.forward, newNextDir  );
				
				listAction.Add( GetRotationInterpolationThatWillBeRecycled( transform,
					destRot, newDestRot, rotationTime, Ease.InOutSin ) );

				destRot = newDestRot;
			}
			else
			{
				Quaternion newDestRot = Quaternion.LookRotation(  Vector3.forward, m_lastSurfaceNormal  ); // rotate to back pos
				
				listAction.Add( GetRotationInterpolationThatWillBeRecycled( transform,
					destRot, newDestRot, rotationTime, Ease.InOutSin ) );
			}

			// wait
			listAction.Add( GetWaitActionThatWillBeRecycled( timeBetweenBounces ) );
			
			lastPos = m_bouncingPoints[i];
			// For segments of 1 and 2 units at dashSpeed 1, the total is
			// (1+0.2+0.1)+(2+0.2+0.1)=3.6 seconds. The initial 0.03-second turn is not counted.
			totalTime += time + rotationTime + timeBetweenBounces;
		}
		
		
		ActionParallelList parallelListTraceHide = GetActionParallelListThatWillBeRecycled();
		
		// The shared quad interpolation may still be reopening from ProcessDashing, so it is
		// stopped before Set reconfigures it. It then closes from 0 to 1 over 0.2 seconds while
		// the ninja moves and the preview trail fades.
		m_quadInterpolation.Stop();
		m_quadInterpolation.Set(0f, 1f, 0.2f, Ease.OutSin);
		parallelListTraceHide.Add( m_quadInterpolation );
		parallelListTraceHide.Add( listAction );
		parallelListTraceHide.Add( m_pathPreviewerTrail.GenerateHideTrailTail(totalTime) );
		
		m_bouncingAction.Add( parallelListTraceHide );

		
		// execute!
		m_bouncingAction.Execute();

		
		m_lastPos = transform.position;
	}

	/// <summary>
	/// Each helper below takes an instance from the pool, configures it and records it in a reuse
	/// list. The next StartDashing returns that instance to the pool.
	/// </summary>
	private PositionInterpolation GetPositionInterpolationThatWillBeRecycled(Transform target, Vector3 start, Vector3 end, float time, Ease easing)
	{
		ActionTaskManager actionTaskManager = ActionTaskManager.Get();
		PositionInterpolation posAction = actionTaskManager.GetInstanceFromPool<PositionInterpolation>();

		posAction.Set(target);
		posAction.Set( start, end, time, easing );

		m_positionInterpolationsToReuse.Add(posAction);

		return posAction;
	}

	private RotationInterpolation GetRotationInterpolationThatWillBeRecycled(Transform target, Quaternion start,
		Quaternion end, float time, Ease easing)
	{
		ActionTaskManager actionTaskManager = ActionTaskManager.Get();
		RotationInterpolation rotAction = actionTaskManager.GetInstanceFromPool<RotationInterpolation>();

		rotAction.Set(target);
		rotAction.Set(start, end, time, easing);

		m_rotationInterpolationsToReuse.Add(rotAction);

		return rotAction;
	}

	private ActionParallelList GetActionParallelListThatWillBeRecycled()
	{
		ActionTaskManager actionTaskManager = ActionTaskManager.Get();
		ActionParallelList actionList = actionTaskManager.GetInstanceFromPool<ActionParallelList>();

		// Pooled lists may still hold children from an earlier use, so they are cleared here.
		actionList.Clear();

		m_actionParallelListsToReuse.Add(actionList);

		return actionList;
	}

	private ActionList GetActionListThatWillBeRecycled()
	{
		ActionTaskManager actionTaskManager = ActionTaskManager.Get();
		ActionList actionList = actionTaskManager.GetInstanceFromPool<ActionList>();

		actionList.Clear();

		m_actionListsToReuse.Add(actionList);

		return actionList;
	}

	private WaitAction GetWaitActionThatWillBeRecycled(float time)
	{
		ActionTaskManager actionTaskManager = ActionTaskManager.Get();
		WaitAction waitAction = actionTaskManager.GetInstanceFromPool<WaitAction>();

		waitAction.Set(time);

		m_waitActionsToReuse.Add(waitAction);

		return waitAction;
	}


	/// <summary>
	/// Pooled actions owned by the current dash, kept until the next StartDashing returns them to
	/// ActionTaskManager.
	/// </summary>
	private List<PositionInterpolation> m_positionInterpolationsToReuse = new List<PositionInterpolation>();
	private List<RotationInterpolation> m_rotationInterpolationsToReuse = new List<RotationInterpolation>();
	private List<ActionParallelList> m_actionParallelListsToReuse = new List<ActionParallelList>();
	private List<ActionList> m_actionListsToReuse = new List<ActionList>();
	private List<WaitAction> m_waitActionsToReuse = new List<WaitAction>();
	private ActionList m_spawnAction = new ActionList();

	private void ComputePath()
	{
		// compute how ninja will move
		
		// find closest player
		m_currentTarget = FindClosestPlayer();
		if(m_currentTarget == null)
		{
			return;
		}
		
		
		Vector3 initPos = transform.localPosition;
		Vector3 currentPos = initPos;
		Vector3 currentDir = -transform.localPosition;
		// Only the direction to the target is used; z is dropped and the vector is normalized.
		currentDir = m_currentTarget.transform.localPosition - transform.localPosition;
		currentDir = new Vector3(currentDir.x, currentDir.y, 0);
		currentDir.Normalize();
		
		// Starts the cast half a scale behind the ninja, about 0.075 units at scale 0.15.
		currentPos = currentPos - currentDir * transform.localScale.x * 0.5f;
		
		
		// calc bouncing positions using raycasts until we have all the numBounces number
		m_bouncingPoints.Clear();
		for(int i=0; i<numBounces; i++)
		{
			// ray
			RaycastHit hit;
			// If a cast misses, currentPos and currentDir stay unchanged, so every remaining
			// iteration repeats the same miss and the path ends there.
			if(Physics.SphereCast(currentPos, 0.1f, currentDir, out hit, Mathf.Infinity, m_wallLayer |
				m_platformLayer))
			{
				// check surface normal
				currentPos = hit.point + (hit.normal * transform.localScale.x * 0.7f);
				
				Vector3 bouncingPoint = hit.point + (hit.normal * transform.localScale.x * 0.2f);
				
				// last point, must be exact without anticipation,
				// since from there, the ninja will rotate to be perpendicular to the surface
				if(i == numBounces-1)
				{
					bouncingPoint = currentPos;
				}
				
				m_bouncingPoints.Add(bouncingPoint);
				
				
				// bounce!
				currentDir = Vector3.Reflect(currentDir, hit.normal);
				currentDir = new Vector3(currentDir.x, currentDir.y, 0);
				
				// save surface normal
				m_lastSurfaceNormal = hit.normal;
			}
		}

		// The decided path is recorded so a replay can feed it back through SetPath.
		if(replayableEnemy != null)
		{
			ReplayableNinja rn = replayableEnemy as ReplayableNinja;
			rn.RegisterDecidedPath(m_bouncingPoints);
		}
	}
	
	void ProcessDashing()
	{
		if(! m_bouncingAction.IsActive())
		{
			// Reached only after the whole bounce list, preview and dash, has finished.
			if(m_attacksPerformed >= numAttacks)
			{
				// die
				Die(null, -1, DieCause.Unknown);
			}
			else
			{
				// start resting again
				m_state = eNinjaState.Resting;
	
				// Reopens the fan from 1 to 0 over 40% of restingTime, which is 0.2 seconds at the
				// default value.
				m_quadInterpolation.Set(1f, 0f, restingTime*0.4f, Ease.InOutSin);
				m_quadInterpolation.Execute();
				
			}
		}
	}
	private void CastRays(Vector3 rayDir, float distance)
	{
		if (replayableEnemy != null && replayableEnemy.IsReplaying())
		{
			//we are driven by the replay
			return;
		}

		// RaycastAll returns every player crossed in this frame, not only the first one.
		RaycastHit[] hits = Physics.RaycastAll(m_lastPos, rayDir, distance, m_playerLayer);
		for(int i=0; i<hits.Length; i++)
		{
			ProcessCollision(hits[i].collider, hits[i].point);
		}
	}
	
	void ProcessCollision(Collider collider, Vector3 collisionPoint)
	{
		if(collider.CompareTag(PlayerStats.playerTag))
		{
			// we have hit a player
			m_currentTarget = collider.GetComponent<PlayerStats>();
			
			// Dead players are ignored, so they neither kill the ninja nor get hit again.
			if(! m_currentTarget.IsAlive())
			{
				// ignore
				return;
			}

			// check if the player is attacking
			if(m_currentTarget.c_attackCircle.IsAttacking())
			{
				// dead for the ninja
				Die(m_currentTarget, -1, DieCause.PlayerAttack);
			}
			else
			{
				// deadly for the player
				m_currentTarget.Hit(PlayerStats.KillCause.Enemy);
				
				// add some force to the chunks
				GameObject[] chunks = m_currentTarget.c_dieAndRespawn.chunks;
				
				Vector3 liftUp = transform.up * 0.5f;
				for(int i=0; i<chunks.Length; i++)
				{
					Rigidbody rigid = chunks[i].GetComponent<Rigidbody>();
					
					// calculate a force from the enemy position & rotation
					Vector3 forceDir = (rigid.transform.position - transform.position).normalized;
					
					// Each chunk flies 5 units per second along the ninja's right axis, on the
					// side where the chunk lies, plus 0.5 upward. A chunk to the right gets +5
					// along right.
					rigid.velocity = transform.right * Mathf.Sign(Vector3.Dot(forceDir.normalized, transform.right)) * 5f + liftUp;
				}
			}
		}
	}

	TrailTail m_pathPreviewerTrail;
	bool m_wasMyTrailEmittingWhenStopped = false;
	bool m_wasPathPreviewEmittingWhenStopped = false;

	/// <summary>
	/// Pause this instance. Only used in replays
	/// </summary>
	public void Pause()
	{
		// Remembers which trails were emitting so Resume restarts only those trails.
		m_wasMyTrailEmittingWhenStopped = m_myTrail.IsOn();
		if(m_myTrail.IsOn())
		{
			m_myTrail.StopEmitting();
		}

		m_wasPathPreviewEmittingWhenStopped = m_pathPreviewerTrail.IsOn();
		if(m_pathPreviewerTrail.IsOn())
		{
			m_pathPreviewerTrail.StopEmitting();
		}

		m_bouncingAction.Pause();
	}

	/// <summary>
	/// Resume this instance. Only used in replays
	/// </summary>
	public void Resume()
	{
		// Restarts only trails that were on at pause time and are still off, then continues the
		// bounce list.
		if(m_wasMyTrailEmittingWhenStopped && !m_myTrail.IsOn())
		{
			m_myTrail.StartEmitting();
		}

		if(m_wasPathPreviewEmittingWhenStopped && !m_pathPreviewerTrail.IsOn())
		{
			m_pathPreviewerTrail.StartEmitting();
		}
		m_bouncingAction.Resume();
	}

	GameObject m_pathPreviewer;

	public Quadrilateral c_quad;
	UpdateQuadVerticesAction m_quadInterpolation;
	
	Action m_ninjaPreviewSoundAction;
	Action m_ninjaDashSoundAction;
	
	/// <summary>
	/// Applies the interpolated value to the quad at start, on every step and at finish, so the fan
	/// always matches the interpolation.
	/// </summary>
	class UpdateQuadVerticesAction : FloatInterpolation
	{
		Ninja m_ninja;
		public UpdateQuadVerticesAction(Ninja ninja, float start, float end, float time, Ease style)
			: base(start,end,time,style)
		{
			m_ninja = ninja;
		}
		protected override void OnStart ()
		{
			m_ninja.UpdateQuadVertices(val);
			base.OnStart();
		}
		protected override ActionStatus Step ()
		{
			ActionStatus stat = base.Step();
			m_ninja.UpdateQuadVertices(val);
			return stat;
		}
		protected override void OnFinish ()
		{
			m_ninja.UpdateQuadVertices(val);
			base.OnFinish();
		}
	}

	public TrailTail m_myTrail;

	// physics
	Vector3 m_lastPos;

	override public void Die(PlayerStats player, int attackID, DieCause dieCause)
	{
		// No death while hiding, and the Dying check keeps a second hit from running the death
		// sequence twice.
		if(m_hideAction.IsActive())
			return;
		
		if(m_state == eNinjaState.Dying)
		{
			return;
		}

		base.Die(player, attackID, dieCause);
		
		m_state = eNinjaState.Dying;
		
		// stop bouncing action
		m_bouncingAction.Stop();
		
		Vector3 shockWavePos = transform.position;
		float shockWaveInitScale = 0f;
		
		// When a player caused the death, the shock wave starts at that player with scale 5;
		// otherwise it starts at the ninja with scale 0.
		if(player != null)
		{
			shockWavePos = player.transform.position;
			shockWaveInitScale = 5f;
		}
		
		// animate the ninja
		m_dyingAction.Clear();
		m_dyingAction.Add(m_myTrail.GenerateHideTrailTail(0.1f));
		m_dyingAction.Add(m_pathPreviewerTrail.GenerateHideTrailTail(0.5f));
		m_dyingAction.Add(EnemyExplosionAction(shockWavePos, shockWaveInitScale));
		m_dyingAction.Add(new ActivateRenderer(GetComponent<Renderer>(), false));
		m_dyingAction.Execute();

		m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.NinjaDestroy, this.gameObject);
	}

	public override void SetColor(Color color)
	{
		base.SetColor(color);
		
		// Colors the material and trail directly only in legacy mode; with geometry shaders those
		// materials are left unchanged.
		if(! GeneratedGeometriesManager.geometryShadersAvailable)
		{
			// legacy mode rendering
			// set color
			GetComponent<Renderer>().material.color = color;
			m_myTrail.SetMaterialColor(color);
		}

		if(m_pathPreviewerTrail != null)
		{
			Color lightColor = StyleManager.currentPalette.background;
			// The preview color is the enemy color moved 20% toward the palette background.
			m_pathPreviewerTrail.SetMaterialColor( Color.Lerp(color, lightColor, 0.2f) );
		}
	}

	public override float GetAwesomeScore()
	{
		// accumTime covers the whole bounce list, preview included, so the higher score applies
		// once that list has run for over a second.
		if( m_bouncingAction.isActive && m_bouncingAction.accumTime > 1f)
		{
			return 2.5f;
		}
		return base.GetAwesomeScore();
	}

	#region AuxStuff
	enum eNinjaState
	{
		Off = 0,
		Spawning,
		Resting,
		Dashing,
		Dying
	}
	#endregion

	eNinjaState m_state = eNinjaState.Off;

	public override void Remove()
	{
		base.Remove ();

		// Returns the instance to the Ninja pool after the base removal, ready for Reset and a new
		// spawn.
		InstancePoolManager<Ninja>.Get().AddInstanceToPool(this);
	}
}
}
