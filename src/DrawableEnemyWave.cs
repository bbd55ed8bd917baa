/*
 * Lets the editor see and edit an enemy wave's spawn path as scene objects, and draws gizmos for
 * it. ReadPositions copies the wave's Bezier points into DrawableEnemyWaveSplinePoint components:
 * index 0 sits on this object, and the rest sit on child objects made by AddPoint. Refresh works
 * the other way. It reads those components' transforms into a new BezierSpline and stores it in
 * wave.enemySpawner.spawnSpline. Refresh runs from the selected-gizmo pass of this object and of
 * any point, so dragging points while selected rewrites the wave's spline on each pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using lemon;
using BezierPoint = lemon.BezierSpline.BezierPoint;

[ExecuteInEditMode]
public class DrawableEnemyWave : MonoBehaviour 
{
	public flatHeroes.EnemyStage.EnemyWave wave;	
		
	/// <summary>
	/// Order matches the spline's point order, and entry 0 is the component on this GameObject.
	/// Entries turn null when their objects are destroyed, so ReadPositions and Refresh drop nulls
	/// before using indices.
	/// </summary>
	public List<DrawableEnemyWaveSplinePoint> splinePoints = new List<DrawableEnemyWaveSplinePoint>();
		
	void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("EditorItem");
	}
			
	void OnDrawGizmos()
	{
		if(wave != null)
		{			
			Gizmos.color = GetEnemyColor(wave.enemySpawner.enemyType);
			
			switch(wave.enemySpawner.spawnerType)
			{
			case flatHeroes.EnemySpawner.eSpawnerType.SplineSpawner:
				// Samples t = 0, 0.01 … 0.99 and joins each to the previous position, with the
				// first segment starting from this object's position.
				int res = 100;
				Vector3 last = transform.position;
				for(int i = 0 ; i < res ; i++)
				{
					Vector3 pos = wave.enemySpawner.spawnSpline.GetPositionAt(1f*i/res);				
					Gizmos.DrawLine(last, pos);
					last = pos;
				}
				
				// With 5 spawn points the markers fall at t = 0, 0.25, 0.5, 0.75 and 1.
				int num = wave.enemySpawner.pointsAlongSpline;
				for(int i = 0 ; i < num ; i++)
				{
					// Spawn points are spread evenly from t=0 to t=1 inclusive; a single point sits at the start.
					Vector3 pos = wave.enemySpawner.spawnSpline.GetPositionAt(num > 1 ? 1f*i/(num-1) : 0f);
                    Gizmos.DrawWireSphere(pos, 0.06f);
					
					DrawEnemyGizmos(pos, wave.enemySpawner.spawnUp);
				}
				break;
			// Joins the control points themselves with straight lines rather than sampling the
			// curve, and puts an enemy marker on each point.
			case flatHeroes.EnemySpawner.eSpawnerType.MultiplePoints:
				var spawnSplinePoints = wave.enemySpawner.spawnSpline.GetBezierPoints();
				var totalPoints = spawnSplinePoints.Count;
				Vector3 lastPoint = transform.position;
				for(int i = 0 ; i < totalPoints ; i++)
				{
					Vector3 spawnPoint = spawnSplinePoints[i].position;				
					Gizmos.DrawLine(lastPoint, spawnPoint);

					DrawEnemyGizmos(spawnPoint, wave.enemySpawner.spawnUp);
					lastPoint = spawnPoint;
				}
				break;
			// Four nested wire cubes, 0.4 to 0.7 in size, mark this spawner type; no path is drawn
			// for it.
			case flatHeroes.EnemySpawner.eSpawnerType.OneForEachPlayer:
				Gizmos.DrawWireCube(transform.position, Vector3.one * 0.4f);
				Gizmos.DrawWireCube(transform.position, Vector3.one * 0.5f);
				Gizmos.DrawWireCube(transform.position, Vector3.one * 0.6f);
				Gizmos.DrawWireCube(transform.position, Vector3.one * 0.7f);
				break;
			}
			
			
			// A unit-length line shows the spawn up direction, whatever length spawnUp has.
			Gizmos.DrawLine( transform.position, transform.position + wave.enemySpawner.spawnUp.normalized );
			
		}
		
		
		// Enemy type names starting with "Mega" get a solid cube, and all other cases, including
		// no wave, get a sphere.
		if(wave != null && wave.enemySpawner.enemyType.ToString().StartsWith("Mega"))
		{
			Gizmos.DrawCube( transform.position, Vector3.one*0.4f );
		}else{
			Gizmos.DrawSphere( transform.position, 0.2f );
		}
		
	}
	
	/// <summary>
	/// Calling Refresh here makes the spline follow this object while it is selected in the editor.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube( transform.position, Vector3.one*0.5f );
		
		
		Refresh();
	}
	
	public void ReadPositions()
	{
		if(wave != null)
		{
			List<BezierPoint> points = wave.enemySpawner.spawnSpline.GetBezierPoints();
			// Null entries are purged first so that index i below lines up with spline point i.
			splinePoints.RemoveAll(p => p == null);
			
			            
            for(int i = 0 ; i < points.Count ; i++)
            {
				// The first spline point is held on this object, reusing its component if it has
				// one, and the object is moved onto that point.
				if( i == 0 )
				{
					
					DrawableEnemyWaveSplinePoint point1 = gameObject.GetComponent(typeof( DrawableEnemyWaveSplinePoint )) as DrawableEnemyWaveSplinePoint;
						
					if(point1 == null)
					{
						point1 = gameObject.AddComponent(typeof( DrawableEnemyWaveSplinePoint )) as DrawableEnemyWaveSplinePoint;
					}
				
					point1.point = points[i];
					point1.waveOwner = this;
					// Adds to splinePoints only when it is not already held there.
					if(!splinePoints.Contains(point1))
						splinePoints.Add(point1);
					
					transform.position = point1.point.position;
				}else{
					// Reuses the existing component at this index. Otherwise AddPoint appends one,
					// which lands at index i because entries 0..i-1 already exist.
					DrawableEnemyWaveSplinePoint spi = i < splinePoints.Count ? splinePoints[i] : AddPoint();
					
					spi.point = points[i]; 
					spi.transform.position = spi.point.position;
				}  
            }
		}
		
		// Rebuilds the wave's spline from the components just positioned, so the wave gets a new
		// BezierSpline object.
		Refresh();
	}
	
	/// <summary>
	/// Makes a new child point half a unit toward -x from the last listed point, or from this
	/// object when the list is empty. For example, a last point at (2,1,0) puts the new one at
	/// (1.5,1,0).
	/// </summary>
	public DrawableEnemyWaveSplinePoint AddPoint()
	{
		Vector3 pos = transform.position - Vector3.right*0.5f;
					
		if(splinePoints.Count > 0)
		{
			pos = splinePoints[splinePoints.Count-1].point.position - Vector3.right*0.5f;
		}
		
		GameObject go = new GameObject("splinePoint");
		
		DrawableEnemyWaveSplinePoint point1 = go.AddComponent(typeof( DrawableEnemyWaveSplinePoint )) as DrawableEnemyWaveSplinePoint;
		
		point1.point = new BezierPoint( pos );
		point1.waveOwner = this;
		
		go.transform.parent = transform;
		go.transform.position = point1.point.position;
		
		splinePoints.Add(point1);
		
		return point1;
	}
	
	public void Refresh()
	{
		if(wave != null)
		{
			// Only these two spawner types rename the object; other types keep their current name.
			switch(wave.enemySpawner.spawnerType)
			{
				case flatHeroes.EnemySpawner.eSpawnerType.SplineSpawner:
					name = "Wave(" + wave.enemySpawner.enemyType.ToString() + ")";				
					break;
				case flatHeroes.EnemySpawner.eSpawnerType.OneForEachPlayer:
					name = "OneEach(" + wave.enemySpawner.enemyType.ToString() + ")";				
					break;
			}
		
			// An empty list gets a point on this object at its position, so the rebuilt spline
			// always has at least one point.
			if(splinePoints.Count == 0)
			{					
				DrawableEnemyWaveSplinePoint point1 = gameObject.AddComponent(typeof( DrawableEnemyWaveSplinePoint )) as DrawableEnemyWaveSplinePoint;
					
				point1.point = new BezierPoint(transform.position);
				point1.waveOwner = this;
				splinePoints.Add(point1);
			}
						
			// With exactly two points, both are flagged noTangent before being copied into the new
			// spline.
			if(splinePoints.Count == 2)
			{
				splinePoints[0].point.noTangent = true;
				splinePoints[1].point.noTangent = true;
			}
			
            BezierSpline spline = new BezierSpline();
            
            for(int i = 0 ; i < splinePoints.Count ; i++)
            {
                // Removing at i and then decrementing keeps the next entry from being skipped
                // after the shift.
                if( splinePoints[i] == null )
				{
					splinePoints.RemoveAt(i--);
					continue;
				}
                // Each point first copies its transform position into its BezierPoint, so handles
                // moved in the scene are picked up.
                splinePoints[i].Refresh();
                BezierPoint b = spline.AddPoint(splinePoints[i].point.position);
                b.noTangent = splinePoints[i].point.noTangent;
            }
			
			wave.enemySpawner.spawnSpline = spline;
		}
	}
	
	/// <summary>
	/// White is returned when no wave is assigned.
	/// </summary>
	public Color GetColor()
	{
		if(wave != null)
		{
			return GetEnemyColor(wave.enemySpawner.enemyType);
		}else{
			return Color.white;
		}
	}
	
	/// <summary>
	/// Only TriBeamer has its own marker drawing; every other type draws nothing here.
	/// </summary>
	void DrawEnemyGizmos(Vector3 position, Vector3 up)
	{
		switch(wave.enemySpawner.enemyType){
		//StartEditorDrawEnemyGizmos
		case flatHeroes.Enemy.Type.TriBeamer:
			flatHeroes.TriBeamer.DrawEnemyGizmos(position, up);
			break;
		//EndEditorDrawEnemyGizmos
		}
	}
	
	/// <summary>
	/// Colours are combined by adding or scaling components, alpha included, and any type not
	/// listed gets grey.
	/// </summary>
	public static Color GetEnemyColor(flatHeroes.Enemy.Type enemyType)
	{
		switch(enemyType)
		{
			case flatHeroes.Enemy.Type.Missle: 
			case flatHeroes.Enemy.Type.MegaMissile:
				return Color.red;
			case flatHeroes.Enemy.Type.Ghost:
				return (Color.blue+Color.white * 0.5f);
			case flatHeroes.Enemy.Type.Swapper:
				return (Color.yellow + Color.black * 0.5f);
			case flatHeroes.Enemy.Type.SwapperRed:
				return (Color.yellow * 0.4f);
			case flatHeroes.Enemy.Type.Rotor:
				return (Color.cyan + Color.black * 0.5f);
			case flatHeroes.Enemy.Type.BounceJumper:
				return (Color.red + Color.black * 0.1f);
			case flatHeroes.Enemy.Type.PlatformTrap:
				return (Color.yellow + Color.red);
			case flatHeroes.Enemy.Type.Stomper:
				return (Color.magenta + Color.black * 0.5f);
			case flatHeroes.Enemy.Type.ShotgunMine:
				return (Color.red + Color.white * 0.8f);
			case flatHeroes.Enemy.Type.Ninja:
			case flatHeroes.Enemy.Type.MegaNinja:
				return (Color.white * 0.6f);
			case flatHeroes.Enemy.Type.SuperBomb:
				return (Color.black);
			case flatHeroes.Enemy.Type.Javelin:
				return (Color.yellow + Color.red * 0.8f);
			case flatHeroes.Enemy.Type.Shooter:
				return (Color.blue + Color.red * 0.8f);
			case flatHeroes.Enemy.Type.TargetSurround:
				return (Color.red + Color.blue * 0.6f + Color.green * 0.5f);
			case flatHeroes.Enemy.Type.SegmentMine:
				return (Color.red + Color.white * 0.3f);
			case flatHeroes.Enemy.Type.MinigunSquared:
				return (Color.yellow + Color.white * 0.5f);
			case flatHeroes.Enemy.Type.Stretcher:
				return (Color.yellow + Color.cyan * 0.5f);
			case flatHeroes.Enemy.Type.Beamer:
				return (Color.magenta + Color.cyan * 0.5f);
			case flatHeroes.Enemy.Type.Jail:
				return (Color.magenta + Color.green * 0.5f);
			case flatHeroes.Enemy.Type.JailRed:
				return (Color.magenta + Color.green * 0.3f);
			case flatHeroes.Enemy.Type.Targeter:
				return (Color.red + Color.yellow * 0.5f);	
			case flatHeroes.Enemy.Type.SeekingMine:
				return (Color.cyan + Color.yellow * 0.5f);	
			case flatHeroes.Enemy.Type.Flocker:
				return (Color.green + Color.red * 0.8f);	
			case flatHeroes.Enemy.Type.PiercingArrows:
				return (Color.green - Color.yellow * 0.8f + Color.cyan * 0.5f);	
			case flatHeroes.Enemy.Type.Gridder:
				return (Color.red * 0.8f + Color.cyan * 0.2f  + Color.gray * 0.5f);	
			case flatHeroes.Enemy.Type.BubbleCell:
				return (Color.green + Color.red * 0.8f - Color.cyan * 0.5f);	
			case flatHeroes.Enemy.Type.MiniArrow:
				return (Color.red + Color.yellow * 0.8f + Color.cyan * 0.5f);	
			case flatHeroes.Enemy.Type.CeilingBall:
				return (Color.white + Color.blue * 0.5f);	
			case flatHeroes.Enemy.Type.HookingClaw:
				return (Color.red + Color.cyan * 0.5f);	
			case flatHeroes.Enemy.Type.TriBeamer:
				return (Color.magenta + Color.cyan * 0.2f);	
			case flatHeroes.Enemy.Type.Enforcer:
				return (Color.yellow * 0.3f + Color.cyan * 0.5f + Color.red * 0.2f);	
			case flatHeroes.Enemy.Type.TrialTarget:
				return (Color.white * 0.8f);	
			case flatHeroes.Enemy.Type.StandStillTarget:
				return (Color.green * 0.8f);	
			case flatHeroes.Enemy.Type.SwapperBoss:
			case flatHeroes.Enemy.Type.SuddenBombBoss:
			case flatHeroes.Enemy.Type.FollowerTrailBoss:
			case flatHeroes.Enemy.Type.BomberBoss:
			case flatHeroes.Enemy.Type.HangingBoss:
			case flatHeroes.Enemy.Type.DasherBoss:
			case flatHeroes.Enemy.Type.TierBoss:
			case flatHeroes.Enemy.Type.DashKnotBoss:
			case flatHeroes.Enemy.Type.BombermanBoss:
			case flatHeroes.Enemy.Type.BarsBoss:
			case flatHeroes.Enemy.Type.TornadoBoss:
			case flatHeroes.Enemy.Type.ShooterBoss:
				return (Color.magenta * 0.5f);	
			case flatHeroes.Enemy.Type.DasherBossRed:
				return (Color.magenta * 0.35f);	
			default:
				return Color.grey;
		}
	}
	
	/// <summary>
	/// Drops the wave reference when the object is destroyed.
	/// </summary>
	void OnDestroy() 
	{
		wave = null;
	}
}
