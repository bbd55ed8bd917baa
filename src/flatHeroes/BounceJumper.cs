/*
 * Implements a round, special-colored enemy that a player attack does not destroy. Die instead
 * knocks back the attacker's attack circle and plays a squash-and-pulse animation. Init builds the
 * filled body circle, a pulse circle tinted 95 % toward the background and two reusable
 * animations. OnSpawn plays the appear animation, and Remove returns the instance to its pool.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class BounceJumper : Enemy
	{
		public Circle c_circle;

		SphereCollider c_sphereCollider;

		Circle m_pulseCircle;

		ActionParallelList m_pulseAction;
		ActionParallelList m_appearAnimation;

		float jumpForce = 80;

		float m_defaultScale = 0.3f;

		public override void Init()
		{
			m_overrideDefaultColor = Enemy.DefaultColor.Special;
			m_defaultColor = Enemy.DefaultColor.Special;
			c_circle.numSegments=32;
			// An inner radius of 0 makes the body a filled disc.
			c_circle.inRadius=0;
			c_circle.outRadius=1;
			c_circle.space = 0;

			c_circle.Init();
			 
			m_pulseCircle = Circle.GenerateGameObject();
			m_pulseCircle.name = "Bouncer pulse";
			m_pulseCircle.transform.SetParentAndReset(transform);
			m_pulseCircle.GetComponent<Renderer>().material.shader = ShaderUtils.diffuse;
			m_pulseCircle.space = 0;
			m_pulseCircle.numSegments=c_circle.numSegments;
			m_pulseCircle.Init();


			float initTime = 2.5f;
			float expandTime = 0.8f;

			ActionList InitJump = new ActionList();

			// Squash: the body's scale drops from 0.3 to 0.21 in 0.05 s, then recovers to 0.24 in
			// 0.1 s; FollowJump restores 0.3 in 0.1 s.
			InitJump.Add(new ScaleInterpolation(c_circle.transform,Vector3.one * m_defaultScale,Vector3.one * m_defaultScale * 0.7f,0.05f,Ease.OutBack));
			InitJump.Add(new ScaleInterpolation(c_circle.transform,Vector3.one * m_defaultScale * 0.7f,Vector3.one * m_defaultScale * 0.8f,0.1f,Ease.OutBack));
			
			ActionList FollowJump = new ActionList();
			FollowJump.Add(new ScaleInterpolation(c_circle.transform,Vector3.one * m_defaultScale * 0.8f,Vector3.one * m_defaultScale ,0.1f,Ease.OutQuad));


			m_pulseAction = new ActionParallelList();
			m_pulseAction.Add(new SetScaleAction(m_pulseCircle.transform,Vector3.one));

			m_pulseAction.Add(InitJump);
			m_pulseAction.Add(new Circle.ExpandCircleAction(m_pulseCircle,0,0,initTime,initTime,expandTime*0.7f,1.3f,0.05f,Ease.OutSin));	

			// Delays count from the start of the parallel list: the pulse circle shrinks away from
			// 0.48 s, and FollowJump starts at 0.16 s.
			m_pulseAction.AddWithDelay(new ScaleInterpolation(m_pulseCircle.transform,Vector3.one,Vector3.one * 0.001f,0.2f,Ease.InQuad),expandTime * 0.6f);
			m_pulseAction.AddWithDelay(FollowJump,expandTime * 0.2f);


			m_appearAnimation = new ActionParallelList();
			m_appearAnimation.Add(new SetScaleAction(m_pulseCircle.transform,Vector3.one));
			m_appearAnimation.Add(new ScaleInterpolation(c_circle.transform,Vector3.zero,Vector3.one * m_defaultScale,0.2f,Ease.OutBack));
			m_appearAnimation.Add(new Circle.ExpandCircleAction(m_pulseCircle,0,0,initTime*0.7f,initTime*0.7f,expandTime*0.7f,1.3f,0.15f,Ease.OutSin));	


			base.Init();
		}

		public override void Reset()
		{	
			c_circle.inRadius=0;
			c_circle.outRadius=1;
			c_circle.space = 0;
			c_circle.Init();
			transform.localScale = Vector3.one * m_defaultScale;
			c_sphereCollider = GetComponent<SphereCollider>();

			// The pulse circle exists only after Init; its radii are zeroed so it stays collapsed
			// until the next pulse.
			if (m_pulseCircle != null) 
			{
				m_pulseAction.Stop();
				m_pulseCircle.GetComponent<Renderer>().enabled = true;
				m_pulseCircle.inRadius = 0;
				m_pulseCircle.outRadius = 0;
			}

			color = StyleManager.currentPalette.special;
		}

		protected override Action GetAppearSoundAction()
		{
			return Action.dummy;
		}

		public override bool OnSpawn(float spawnedWithDelay)
		{
			bool hasSpawned = base.OnSpawn(spawnedWithDelay);

			m_appearAnimation.ExecuteNow();

			return hasSpawned;
		}

		public void DoUpdate()
		{
			BasicUpdate();

			if (m_hideAction.IsActive()) return;
		}

		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			// Only a player attack with a known player bounces; the repel origin is the midpoint
			// between player and jumper, moved half a unit against transform.up.
			if (player != null && dieCause == DieCause.PlayerAttack) 
			{
				Vector3 repelOrigin = Vector3.Lerp(player.transform.position,this.transform.position,0.5f);
				repelOrigin -= transform.up * 0.5f;
				player.c_attackCircle.Repel(repelOrigin,1);
				player.c_attackCircle.ResetAttack();
				m_pulseAction.ExecuteMolon();
			}
		}

		public override void SetColor(Color color) 
		{
			base.SetColor(color);

			c_circle.color = color;

			if (m_pulseCircle != null) 
			{
				Color bgColor = StyleManager.currentPalette.background;
				float fillAmount = 0.95f;
				m_pulseCircle.color = Color.Lerp(color,bgColor,fillAmount);
			}
		}

		public override void Remove()
		{
			base.Remove();
			InstancePoolManager<BounceJumper>.Get().AddInstanceToPool(this);
		}
	}
}
