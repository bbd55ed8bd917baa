/*
 * Drives the snake boss. The head turns toward the closest player and moves forward at a speed
 * that rises with each phase. Its positions are recorded in m_path, and pooled Snake segments are
 * placed at fixed steps back along that path. Weak points are pooled enemies that report back
 * through WeakPointDied; when a whole set is gone, the boss loses a hit point, grows by another
 * set of segments and spawns new weak points. Reset, death and Remove all return segments to their
 * pool.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Shadow snake: a head that steers after the closest player, dragging a deadly trail of
	/// segments along the path it took. Its body cannot be hurt; it scatters weak points in the
	/// arena instead, and each set of them broken costs it a hit point and makes it longer and
	/// faster.
	/// </summary>
	public class FollowerTrailBoss : ShapeEnemy
	{
		private int m_maxHitPoints = 3;
		private int m_weakPointsPerPhase = 3;
		private float m_speed = 1.6f;
		private float m_speedPerPhase = 0.5f;
		private float m_turnSpeed = 2.5f;
		private int m_segmentsPerPhase = 8;
		private float m_segmentSpacing = 0.22f;

		private int m_hitPoints;
		private float m_pathStep = 0.05f;
		private List<Vector3> m_path = new List<Vector3>();
		private List<Snake> m_segments = new List<Snake>();
		private List<FollowerTrailWeakPoint> m_weakPoints = new List<FollowerTrailWeakPoint>();

		public override void Init()
		{
			BuildBody(0.22f, 12);
			m_dieSound = SoundLibrary.EffectList.SnakeExplodeHead;
			m_overrideDefaultColor = DefaultColor.Attack;
			m_defaultColor = DefaultColor.Attack;
			base.Init();
		}

		protected override Action GetAppearSoundAction()
		{
			return Action.dummy;
		}

		public override void Reset()
		{
			base.Reset();
			m_hitPoints = m_maxHitPoints;
			m_path.Clear();
			ReleaseSegments();
			m_weakPoints.Clear();
		}

		public override bool OnSpawn(float spawnedWithDelay)
		{
			// Seeds the path with the spawn point so segments have somewhere to sit before the
			// head moves.
			m_path.Add(transform.position);
			AddSegments(m_segmentsPerPhase);
			SpawnWeakPoints();
			return base.OnSpawn(spawnedWithDelay);
		}

		private void AddSegments(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Snake segment = InstancePoolManager<Snake>.Get().GetInstance();
				// Segments are siblings of the head, not children, so they do not follow its
				// rotation; each one starts tiny at the head.
				segment.transform.parent = transform.parent;
				segment.transform.position = transform.position;
				segment.SetColor(color);
				segment.SetScale(0.01f, false);
				m_segments.Add(segment);
			}
		}

		private void ReleaseSegments()
		{
			for (int i = 0; i < m_segments.Count; i++)
			{
				InstancePoolManager<Snake>.Get().AddInstanceToPool(m_segments[i]);
			}
			m_segments.Clear();
		}

		private void SpawnWeakPoints()
		{
			for (int i = 0; i < m_weakPointsPerPhase; i++)
			{
				FollowerTrailWeakPoint weakPoint = InstancePoolManager<FollowerTrailWeakPoint>.Get().GetInstance();
				weakPoint.enemyType = enemyType;
				weakPoint.HasSpawnedForEnemyManager(m_gameManagersSet);
				weakPoint.extraEnemy = true;
				Vector3 position = m_gameManagersSet.scenarioArea.GetRandomPositionInside(1.0f);
				position.z = transform.position.z;
				weakPoint.transform.position = position;
				weakPoint.transform.rotation = Quaternion.identity;
				weakPoint.SetOwner(this);
				m_weakPoints.Add(weakPoint);
			}
		}

		public void WeakPointDied(FollowerTrailWeakPoint weakPoint, PlayerStats player)
		{
			m_weakPoints.Remove(weakPoint);
			// Only the last weak point of a set counts, and not once the boss is dying or off.
			if (m_weakPoints.Count > 0 || m_dying || m_off)
				return;

			m_hitPoints--;
			if (m_hitPoints <= 0)
			{
				// base.Die is called directly, since this class's own Die only repels attacks.
				base.Die(player, -1, DieCause.PlayerAttack);
				ReleaseSegments();
				return;
			}
			// Each lost hit point passes 1/m_maxHitPoints, a third with the default three.
			Hit(1.0f / m_maxHitPoints, player, DieCause.PlayerAttack);
			m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.SnakeHide, gameObject);
			new ShakeCameraAction(0.3f, 50, 0.15f).Execute();
			AddSegments(m_segmentsPerPhase);
			SpawnWeakPoints();
		}

		public void DoUpdate()
		{
			if (!StepShapeEnemy())
				return;

			// Phase counts lost hit points from 0, so with the defaults the speed goes 1.6, 2.1,
			// 2.6.
			int phase = m_maxHitPoints - m_hitPoints;
			PlayerStats target = FindClosestPlayer();
			if (target != null)
			{
				Quaternion aim = Quaternion.LookRotation(Vector3.forward, (target.transform.position - transform.position).normalized);
				// RotateTowards takes a maximum step in degrees, so the turn speed is scaled by
				// 57.3 and by the frame time.
				transform.rotation = Quaternion.RotateTowards(transform.rotation, aim, m_turnSpeed * 57.3f * Time.deltaTime);
			}
			transform.position += transform.up * (m_speed + m_speedPerPhase * phase) * Time.deltaTime;
			KeepInsideArena();

			// The path keeps one point every m_pathStep, newest first, as long as the trail needs.
			if (m_path.Count == 0 || (transform.position - m_path[0]).magnitude >= m_pathStep)
			{
				m_path.Insert(0, transform.position);
			}
			// With 8 segments, 9 × 0.22 / 0.05 = 39.6 rounds up to 40, plus one, so at most 41
			// points are kept.
			int needed = Mathf.CeilToInt((m_segments.Count + 1) * m_segmentSpacing / m_pathStep) + 1;
			if (m_path.Count > needed)
			{
				m_path.RemoveRange(needed, m_path.Count - needed);
			}
			PlaceSegments();
		}

		private void KeepInsideArena()
		{
			ScenarioArea area = m_gameManagersSet.scenarioArea;
			float halfWidth = area.m_width * 0.5f - m_radius;
			float halfHeight = area.m_height * 0.5f - m_radius;
			Vector3 p = transform.position;
			if (Mathf.Abs(p.x) > halfWidth || Mathf.Abs(p.y) > halfHeight)
			{
				p.x = Mathf.Clamp(p.x, -halfWidth, halfWidth);
				p.y = Mathf.Clamp(p.y, -halfHeight, halfHeight);
				transform.position = p;
				// When clamped, the head is turned to face the origin.
				transform.rotation = Quaternion.LookRotation(Vector3.forward, -p.normalized);
			}
		}

		private void PlaceSegments()
		{
			// 0.22 / 0.05 rounds to 4, so segment i sits on path point 4·(i+1): 4, 8, … up to 32
			// for eight segments.
			int spacing = Mathf.RoundToInt(m_segmentSpacing / m_pathStep);
			for (int i = 0; i < m_segments.Count; i++)
			{
				int index = (i + 1) * spacing;
				bool onPath = index < m_path.Count;
				// Segments past the end of the path sit on its last point; sizes on the path taper
				// from 1 for the first segment to 0.65 for the eighth of eight.
				m_segments[i].transform.position = m_path[Mathf.Min(index, m_path.Count - 1)];
				// Segments still waiting for path behind the head stay tiny and harmless.
				float scale = onPath ? 1.0f - 0.4f * i / m_segments.Count : 0.01f;
				m_segments[i].SetScale(scale, onPath);
			}
		}

		/// <summary>
		/// The snake itself cannot be hurt: attacks bounce off it. It only dies through its weak
		/// points, or when the game removes it.
		/// </summary>
		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			if (player != null && player.c_attackCircle.IsAttacking())
			{
				player.c_attackCircle.Repel(transform.position);
			}
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			for (int i = 0; i < m_segments.Count; i++)
			{
				m_segments[i].SetColor(color);
			}
		}

		public override void Remove()
		{
			// Cleanup runs only when ReturnToPool reports true, and weak points still in play are
			// removed along with the boss.
			if (ReturnToPool())
			{
				ReleaseSegments();
				for (int i = 0; i < m_weakPoints.Count; i++)
				{
					m_weakPoints[i].Remove();
				}
				m_weakPoints.Clear();
				InstancePoolManager<FollowerTrailBoss>.Get().AddInstanceToPool(this);
			}
		}
	}
}
