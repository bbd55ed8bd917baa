/*
 * A pooled ring hazard that a TornadoBoss drives. SetOwner sizes two circles, a faint preview and
 * the damaging ring, and starts one of three prebuilt sequences that sweep the ring through a
 * full, half or quarter turn. Init builds the circles and the per-type sequences, and Reset
 * fetches the collider that SetOwner resizes, so both must run before SetOwner. Each frame
 * DoUpdate narrows the ring's gap near either end of the sweep and removes the sweeper once its
 * sequence ends. OnTriggerStay kills players and enemies whose angle from the ring's up axis falls
 * inside an arc set by the ring's space.
 */
using UnityEngine;

namespace flatHeroes
{
	public class TornadoBossSweeper : Enemy
	{
		public enum Type
		{
			Full = 0,
			Half,
			Quarter,
			Count
		}
		private Type m_type;
		private TornadoBoss m_owner;
		private lemon.Circle m_circle;
		private lemon.Circle m_circlePreview;
		private SphereCollider m_sphereCollider;
		private lemon.ActionParallelList[] m_attackActionByType;

		/// <summary>
		/// These two radius tables line up and are read by the same sizeIndex in SetOwner, so
		/// sizeIndex must be 0 to 3.
		/// </summary>
		private float[] m_inSizeList = new float[] { 0.8f, 3f, 4.9f, 6.65f };
		private float[] m_outSizeList = new float[] { 2.7f, 4.5f, 6.3f, 14f };
		private float m_previewTime = 0.8f;
		private float m_waitAfterPreview = 1f;
		private float m_appearTime = 0.35f;
		private float m_disappearTime = 0.35f;
		private float m_travelTime = 0.9f;
		private float m_initDangerSpace = 30f / 360f * 2 * Mathf.PI;
		/// <summary>
		/// These values are in radians: 50° is about 0.873. This is the widest gap DoUpdate gives
		/// the ring while it travels.
		/// </summary>
		private float m_finalDangerSpace = 50f / 360f * 2 * Mathf.PI;
		/// <summary>
		/// About 0.0087 rad, which OnTriggerStay trims from the kill arc's far edge.
		/// </summary>
		private float m_minAngleToKill = 0.5f / 360f * 2 * Mathf.PI;
		private lemon.WrapAction m_attackAction = new lemon.WrapAction();
		/// <summary>
		/// Scales the angle and every timing per Type. Full turns 360° with 0.9 s of travel, Half
		/// turns 180° in 0.45 s and Quarter turns 90° in 0.225 s. It has three entries, one per
		/// Type below Count.
		/// </summary>
		private float[] m_turnMultiplier = new float[] { 1f, 1f/2f, 1f/4f};
		public TornadoBossSweeper()
		{
		}
		public override void Init()
		{
			m_circle = lemon.Circle.GenerateGameObject();
			m_circle.name = "circle damager";
			m_circle.numSegments = 64;
			m_circle.inRadius = 0f;
			m_circle.outRadius = 0f;
			m_circle.space = 2f * Mathf.PI;
			m_circle.THISISFUCKINGJOSE2 = true;
			m_circle.Init();
			m_circle.transform.SetParentAndReset(this.transform);
			
			m_circlePreview = lemon.Circle.GenerateGameObject();
			m_circlePreview.name = "circle preview";
			m_circlePreview.numSegments = 64;
			m_circlePreview.inRadius = 0f;
			m_circlePreview.outRadius = 0f;
			m_circlePreview.space = 2f * Mathf.PI;
			m_circlePreview.THISISFUCKINGJOSE2 = true;
			m_circlePreview.Init();
			m_circlePreview.transform.SetParentAndReset(this.transform);
			m_circlePreview.transform.localPosition = Vector3.forward * 0.05f;

			float finalDangerAngle = m_finalDangerSpace * Mathf.Rad2Deg;
			m_attackActionByType = new lemon.ActionParallelList[(int)Type.Count];
			for(int attackTypeIndex = 0; attackTypeIndex < (int)Type.Count; attackTypeIndex++)
			{
				float turnAngle = 360f * m_turnMultiplier[attackTypeIndex];
				float travelTime = m_travelTime * m_turnMultiplier[attackTypeIndex];
				float appearTime = m_appearTime * m_turnMultiplier[attackTypeIndex];
				float disappearTime = m_disappearTime * m_turnMultiplier[attackTypeIndex];
				float previewTime = m_previewTime * m_turnMultiplier[attackTypeIndex];

				lemon.ActionParallelList travelAction = new lemon.ActionParallelList();
				// The ring turns to 50° short of the end with ease-in, then the delayed step
				// covers the last 50° with ease-out in half the disappear time. For Full this is
				// 0.01° to 310° over 1.25 s, then 310° to 360° over 0.175 s.
				travelAction.Add(new lemon.RotationInterpolationEuler(m_circle.transform, Vector3.forward * 0.01f, Vector3.forward * (turnAngle - finalDangerAngle), appearTime + travelTime, lemon.Ease.InSin));
				travelAction.AddWithDelay(new lemon.RotationInterpolationEuler(m_circle.transform, Vector3.forward * (turnAngle - finalDangerAngle), Vector3.forward * (turnAngle), disappearTime * 0.5f, lemon.Ease.OutSin), appearTime + travelTime);

				m_attackActionByType[attackTypeIndex] = new lemon.ActionParallelList();

				// Timeline for Full: at 0 s the sound plays, the ring snaps to 0.01° and the
				// preview fills over 0.8 s. At 1.3 s the damaging ring fills over 0.5 s. At 1.8 s
				// the launch sound plays, the ring travels, and the preview unfills and rotates
				// along with it.
				m_attackActionByType[attackTypeIndex].Add(new lemon.ExecuteAction(new SoundEffectPlayer.PlaySoundAction(m_gameManagersSet.soundEffectPlayer,SoundLibrary.EffectList.StrecherRay, gameObject)));

				m_attackActionByType[attackTypeIndex].Add(new lemon.SetRotationAction(m_circle.transform, Vector3.forward * 0.01f, true));
				m_attackActionByType[attackTypeIndex].Add(new lemon.Circle.FillCircleAction(m_circlePreview, previewTime, Mathf.PI * 2f, Mathf.PI * 2f - Mathf.Deg2Rad * turnAngle));
				m_attackActionByType[attackTypeIndex].AddWithDelay(new lemon.Circle.FillCircleAction(m_circle, m_waitAfterPreview * 0.5f, Mathf.PI * 2f, Mathf.PI * 2f - 2f * Mathf.Deg2Rad), previewTime + m_waitAfterPreview * 0.5f);
				m_attackActionByType[attackTypeIndex].AddWithDelay(new lemon.ExecuteAction(new SoundEffectPlayer.PlaySoundAction(m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.BeamerLaunch, gameObject)), previewTime + m_waitAfterPreview);
				m_attackActionByType[attackTypeIndex].AddWithDelay(travelAction, previewTime + m_waitAfterPreview);
				m_attackActionByType[attackTypeIndex].AddWithDelay(new lemon.Circle.FillCircleAction(m_circlePreview, appearTime + travelTime, Mathf.PI * 2f - Mathf.Deg2Rad * turnAngle, Mathf.PI * 2f, lemon.Ease.InSin), previewTime + m_waitAfterPreview );
				m_attackActionByType[attackTypeIndex].AddWithDelay(new lemon.RotationInterpolationEuler(m_circlePreview.transform, Vector3.zero, Vector3.forward * turnAngle, appearTime + travelTime, lemon.Ease.InSin), previewTime + m_waitAfterPreview );
			}
			base.Init();
		}

		/// <summary>
		/// The running attack is stopped first, so a pooled instance that is reused starts its new
		/// sequence from the beginning.
		/// </summary>
		public void SetOwner(TornadoBoss boss, int sizeIndex, Type type)
		{
			m_attackAction.Stop();

			m_owner = boss;

			this.color = StyleManager.currentPalette.attack;

			m_circlePreview.space = Mathf.PI * 2f;
			m_circlePreview.inRadius = m_inSizeList[sizeIndex];
			m_circlePreview.outRadius = m_outSizeList[sizeIndex];
			m_circlePreview.UpdateVertices();

			m_circle.AutoFill(0f, 2f * Mathf.PI, 2f * Mathf.PI);
			m_circle.space = 2f * Mathf.PI;
			m_circle.inRadius = m_inSizeList[sizeIndex];
			m_circle.outRadius = m_outSizeList[sizeIndex];
			m_circle.UpdateVertices();
			m_circle.transform.localRotation = Quaternion.identity;

			// The trigger covers the whole outer disc, and OnTriggerStay filters out the inner
			// hole. This needs m_sphereCollider from Reset.
			m_sphereCollider.radius = m_circle.outRadius;

			m_type = type;
			m_attackAction.action = m_attackActionByType[(int)type];
			m_attackAction.Execute();
		}

		public override void Reset()
		{
			base.Reset();
			m_circle.transform.localScale = Vector3.one;
			m_circle.space = 2f * Mathf.PI;
			m_circle.Init();

			m_circlePreview.transform.localScale = Vector3.one;
			m_circlePreview.transform.localRotation = Quaternion.identity;
			m_circlePreview.space = 2f * Mathf.PI;
			m_circlePreview.Init();

			// The collider is fetched here, not in Init, so Reset must run before SetOwner.
			m_sphereCollider = GetComponent<SphereCollider>();
			m_attackAction.Stop();
		}

		protected override lemon.Action GetAppearSoundAction()
		{
			return lemon.Action.dummy;
		}

		public void DoUpdate()
		{
			BasicUpdate();
			if (m_hideAction.IsActive()) return;
			
			// eulerAngles.z is read in the range 0 to 360. For Full at z = 340°, distLeftToEnd is
			// 20° (0.349 rad), which is below 0.873, so space becomes 2π − 0.349. At z = 180° both
			// distances are π, so space stays 2π − 0.873.
			float turnAngle = 360f * m_turnMultiplier[(int)m_type];	//const
			float initialAngle = m_circle.transform.localRotation.eulerAngles.z;

			float distLeftToEnd = Mathf.Abs(turnAngle - initialAngle) * Mathf.Deg2Rad;
			float distLeftToDie = Mathf.Abs (0-initialAngle) * Mathf.Deg2Rad;
			float distLeft = Mathf.Min(distLeftToEnd, distLeftToDie);
			if(distLeft < m_finalDangerSpace)
			{
				m_circle.space = 2f * Mathf.PI - distLeft;
			}
			else
			{
				m_circle.space = 2f * Mathf.PI - m_finalDangerSpace;
			}
			// The sweeper removes itself once the sequence finishes. While hiding, the earlier
			// return skips this.
			if(!m_attackAction.isActive)
			{
				Remove();
			}
		}

		private void OnTriggerStay(Collider collider)
		{
			bool isInAttackRange = false;

			Vector3 distToCollider = collider.transform.position - m_circle.transform.position;
			float distMagnitude = distToCollider.magnitude;

			// Only a distance floor is checked, with a 0.15 tolerance inside the inner radius. The
			// trigger's radius limits the outside.
			if(distMagnitude > m_circle.inRadius - 0.15f)
			{
				float angle = lemon.MathUtils.AngleSigned(distToCollider.normalized, m_circle.transform.up, Vector3.forward) * Mathf.Deg2Rad;

				// With a negative space, the angle is wrapped into 0 to 2π, and a hit needs 0 <
				// angle < 2π + space − margin.
				if(m_circle.space < 0f)
				{
					if(angle < 0f)
					{
						angle = 2 * Mathf.PI + angle;
					}
					float negCirclespace = -2f * Mathf.PI - m_circle.space;
					
					if(angle > 0f && angle < -negCirclespace - m_minAngleToKill)
					{
						isInAttackRange = true;
					}
				}
				else
				{
					// Otherwise the angle is wrapped into −2π to 0, and a hit needs −(2π − space)
					// + margin < angle < 0. For space = 2π − 0.873 that is an arc from about
					// −0.864 to 0 rad.
					if(angle > 0f)
					{
						angle = -2 * Mathf.PI + angle;
					}
					float positiveCirclespace = 2f * Mathf.PI - m_circle.space;

					if(angle < 0f && angle > -positiveCirclespace + m_minAngleToKill)
					{
						isInAttackRange = true;
					}
				}
			}

			if(isInAttackRange)
			{
				if(collider.CompareTag(PlayerStats.playerTag))
				{
					PlayerStats player = collider.GetComponent(typeof (PlayerStats)) as PlayerStats;
					// Only a living player is hit. The chunk explosion pushes out from the
					// sweeper's position.
					if(player.IsAlive())
					{
						player.Hit (PlayerStats.KillCause.Enemy);
						new flatHeroes.PlayerChunkExplosionReaction(player, transform.position, 50f, 10f).Execute();
					}
				}
				else if(collider.CompareTag(Enemy.enemyTag))
				{
					Enemy enemy = collider.GetComponent(typeof (Enemy)) as Enemy;
					// SuperBomb enemies are spared. Others die with zero impact power and no
					// killing player.
					if(enemy != null && !(enemy is SuperBomb))
					{
						enemy.dieImpact = collider.transform.position;
						enemy.dieImpactOrigin = transform.position;
						enemy.dieImpactPower = 0f;
						enemy.Die(null, -1, DieCause.Unknown);
					}
				}
			}
		}

		/// <summary>
		/// Left empty, so the sweeper cannot be killed through Die. It leaves only through Remove.
		/// </summary>
		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{

		}

		protected override lemon.Action SetupHideAction()
		{
			// Hiding stops the attack sequence first, then collapses both circles in parallel over
			// m_disappearTime.
			lemon.ActionParallelList collapse = new lemon.ActionParallelList();
			collapse.Add(new lemon.Circle.FillCircleAction(m_circle, m_disappearTime, Mathf.PI * 2f));
			collapse.Add(new lemon.Circle.FillCircleAction(m_circlePreview, m_disappearTime, Mathf.PI * 2f));

			lemon.ActionList actions = new lemon.ActionList();
			actions.Add(new lemon.StopAction(m_attackAction));
			actions.Add(collapse);

			return actions;
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);

			m_circle.color = color;
			// The preview is drawn 40% of the way from the background colour toward the given
			// colour, so it reads as a faint warning.
			m_circlePreview.color = Color.Lerp(StyleManager.currentPalette.background, color, 0.4f);
		}
		
		public override void Remove ()
		{
			// After the base removal the attack is stopped, and the instance goes back to the pool
			// for reuse by a later SetOwner.
			base.Remove ();
			m_attackAction.Stop();
			InstancePoolManager<TornadoBossSweeper>.Get().AddInstanceToPool(this);

		}
	}
}
