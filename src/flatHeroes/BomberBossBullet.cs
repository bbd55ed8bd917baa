/*
 * Runs a pooled homing bullet. After its first update it steers toward a player picked by
 * FindClosestPlayerOnAxis and explodes on touching a player, platform, wall or enemy. The
 * explosion runs a short damage window in parallel with a small ring. While the window is active
 * the trigger radius follows the ring; afterwards the radius is zero. When the animation ends, the
 * bullet goes through Disappearing to Remove and the pool. Die while Thrown skips the damaging
 * ring and plays a trail fade and an enemy explosion effect instead. Reset re-enables the renderer
 * and collider these paths switch off.
 */
using UnityEngine;
using lemon;
using System.Collections.Generic;

namespace flatHeroes
{
  public class BomberBossBullet : Enemy
  {
    public Circle c_circle;

    /// <summary>
    /// Trail shown on the first update and faded on Die or hide.
    /// </summary>
    public TrailTail c_trailTail;
		BomberBoss

			m_owner;
		Circle m_explosionCircle;
    /// <summary>
    /// Damage window of m_damageTime 0.12 seconds, run alongside the 0.2-second ring, so the last
    /// 0.08 seconds of the ring deal no damage.
    /// </summary>
    Action m_damageWindow;
    /// <summary>
    /// Cached in Reset and resized by DoUpdate during the explosion.
    /// </summary>
    SphereCollider m_myCollider;

		float m_size = 0.2f;

		ActionList m_actionAnimation = new ActionList();

		enum eState
    {
      Init,
      Thrown,
      Exploding,
      Disappearing
    };
		eState

    m_state;

    PlayerStats m_targetPlayer;

    float m_explosionSize = 0.4f;
    float m_damageTime = 0.12f;
    float m_explosionTime = 0.2f;

    /// <summary>
    /// Steering adds up to 11 units per second squared toward the target, with speed capped at 10.
    /// </summary>
    float m_accelerationToPlayer = 11.0f;
    float m_maxSpeed = 10.0f;

		public override void Init()
    {
      c_circle.numSegments = 24;
      c_circle.inRadius = 0;
      c_circle.outRadius = m_size;
      c_circle.space = 0;
      c_circle.Init();

			m_explosionCircle = Instantiate(Resources.Load("circle", typeof(Circle)), transform.position, Quaternion.identity) as Circle;
			m_explosionCircle.name = "BomberBossBombExplosion";
			m_explosionCircle.transform.position = transform.position;
			m_explosionCircle.transform.parent = this.transform;
			m_explosionCircle.GetComponent<Renderer>().material = GetComponent<Renderer>().material;
      m_explosionCircle.space = 0;
      m_explosionCircle.numSegments = 24;
      m_explosionCircle.Init();

      InitEnemyExplosion(0);
      m_explosionCircle.numSegments = 42;
      m_explosionCircle.Init();

      // A single action instance is reused; TriggerExplosion adds this same one each time, and
      // DoUpdate reads its isActive flag.
      m_damageWindow = new WaitAction(m_damageTime);

      base.Init();
    }

		public override void Reset()
    {
      base.Reset();
			m_state = eState.Init;

      c_circle.transform.localScale = Vector3.one;
      c_circle.inRadius = 0;
      c_circle.outRadius = m_size;
      c_circle.space = 0;
      c_circle.Init();

			GetComponent<Renderer>().enabled = true;
      // Reactivate collider
      GetComponent<Collider>().enabled = true;

			if (m_explosionCircle != null)
			{
				m_explosionCircle.Expand().Stop();
				m_explosionCircle.inRadius = 0;
				m_explosionCircle.outRadius = 0;
			}

      // The previous trail is cleared and emission stopped; DoUpdate shows the trail again on the
      // first update.
      c_trailTail.ClearTrail();
      c_trailTail.StopEmitting();
      c_trailTail.trailAnchorParent = transform.parent;

      m_myCollider = GetComponent<SphereCollider>();
      m_myCollider.radius = m_size;

      color = StyleManager.currentPalette.enemy;

      // Cleared so the first update picks a fresh target.
      m_targetPlayer = null;
      m_actionAnimation.Stop();
    }

		protected override Action GetAppearSoundAction ()
		{
			return Action.dummy;
		}

    void OnTriggerStay(Collider collider) 
    {
      // In Thrown, any listed tag makes the bullet explode, and a touched living player is hit
      // first. In Exploding, players are hit only while the damage window keeps the radius above
      // zero.
      if(m_state == eState.Thrown || m_state == eState.Exploding)
      {
        if(collider.CompareTag(PlayerStats.playerTag) || collider.CompareTag(Platform.platformTag) || collider.CompareTag(Wall.wallTag) || collider.CompareTag(Enemy.enemyTag)) 
        {
          if(collider.CompareTag(PlayerStats.playerTag))
          {
            var player = collider.GetComponent(typeof(PlayerStats)) as PlayerStats;
            if(player.IsAlive())
            {
              player.Hit(PlayerStats.KillCause.Enemy);
            }
          }

          if(m_state == eState.Thrown)
          {
            TriggerExplosion();
          }
        }
      }
    }

		public void DoUpdate()
		{
			BasicUpdate();

      if (m_hideAction.IsActive())
        return;

      switch(m_state) 
        {
        case eState.Init:
          c_trailTail.ShowTrailTail().Execute();
          m_actionAnimation.Stop();
          m_actionAnimation.Clear();
          m_actionAnimation.Execute();
          m_state = eState.Thrown;
          // The target is chosen at launch; FixedUpdate only picks another if this one is lost or
          // dead.
          m_targetPlayer = FindClosestPlayerOnAxis(Axis.Y);
          break;
        case eState.Exploding:
          // When the explosion ends the state becomes Disappearing. Since the list is already
          // inactive, the next update removes the bullet.
          if(!m_actionAnimation.IsActive())
            m_state = eState.Disappearing;
          else
          {
            // During the window the collider is 95% of the ring, so outRadius 0.4 gives 0.38.
            // After the window it is zero, so the fading ring harms no one.
            if(m_damageWindow.isActive == true)
              m_myCollider.radius = m_explosionCircle.outRadius * 0.95f;
            else
              m_myCollider.radius = 0.0f;
          }
          break;
        case eState.Disappearing:
          if(!m_actionAnimation.IsActive())
						Remove();
          break;
        }
    }

    void FixedUpdate()
    {
      if(m_state == eState.Thrown)
      {
        if(m_targetPlayer == null || !m_targetPlayer.IsAlive())
        {
          m_targetPlayer = FindClosestPlayerOnAxis(Axis.Y);
        }
        if(m_targetPlayer != null)
        {
          Rigidbody rigidbody = GetComponent<Rigidbody>();
          Vector3 toPlayerDirection = m_targetPlayer.transform.position - transform.position;
          // With a 0.02-second step, each step adds 0.22 toward the target before the clamp to 10.
          rigidbody.velocity += toPlayerDirection.normalized * m_accelerationToPlayer * Time.deltaTime;
          rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity, m_maxSpeed);
        }
      }
    }

    void TriggerExplosion()
    {
      // The velocity is zeroed, and FixedUpdate steers only in Thrown, so the exploding bullet
      // stays in place.
      m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.SeekingMineExplode, transform.position);
      GetComponent<Renderer>().enabled = false;

      ActionParallelList actionList = new ActionParallelList();
      actionList.Add(m_damageWindow);
      actionList.Add(m_explosionCircle.Expand(m_explosionSize, m_explosionTime, 1.5f, 0.15f, Ease.Explosion));

      m_actionAnimation.Stop();
      m_actionAnimation.Clear();
      m_actionAnimation.Add(actionList);
      m_actionAnimation.Execute();
      m_state = eState.Exploding;

			GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    public override void Die(PlayerStats player, int attackID, DieCause dieCause)
    {
      if(m_state == eState.Thrown)
      {
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        GetComponent<Renderer>().enabled = false;
        // Disabling the collider stops OnTriggerStay; Reset turns it back on.
        GetComponent<Collider>().enabled = false;

        ActionParallelList actions = new ActionParallelList();
        actions.Add(c_trailTail.GenerateHideTrailTail(0.3f));

        Vector3 explosionPoint = transform.position;
        // The effect is centred on the given player, or on the bullet when no player is passed.
        if(player != null)
        {
          explosionPoint = player.transform.position;
        }
        actions.Add(EnemyExplosionAction(explosionPoint, 5.0f));

        m_actionAnimation.Stop();
        m_actionAnimation.Clear();
        m_actionAnimation.Add(actions);
        m_actionAnimation.Execute();
        // Going straight to Disappearing lets DoUpdate remove the bullet once the trail fade and
        // the effect finish.
        m_state = eState.Disappearing;
      }
    }

    protected override Action SetupHideAction()
    {
      // The bullet's own animation is stopped first; then the base hide and a 0.3-second trail
      // fade run together.
      ActionParallelList actionListPart1 = new ActionParallelList();
      actionListPart1.Add(base.SetupHideAction());
      actionListPart1.Add(c_trailTail.GenerateHideTrailTail(0.3f));

      ActionList actionList = new ActionList();
      actionList.Add(new StopAction(m_actionAnimation));
      actionList.Add(actionListPart1);

      return actionList;
    }

    public override void SetColor(Color color)
    {
      base.SetColor(color);
			c_circle.color = color;
      // The trail material is tinted along with the body and ring.
      c_trailTail.SetMaterialColor(color);
			if(m_explosionCircle != null)
			{
				m_explosionCircle.color = color;
			}
    }

		public override void Remove()
		{
			base.Remove();
			m_actionAnimation.Stop();
			InstancePoolManager<BomberBossBullet>.Get().AddInstanceToPool(this);
		}
  }
}
