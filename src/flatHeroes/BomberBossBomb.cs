/*
 * Runs a pooled boss bomb that is thrown, can be struck back toward its owner, and explodes into a
 * growing damage ring. DoUpdate moves it from Init to Thrown on its first update. A solid
 * collision while Thrown or Returning calls TriggerExplosion, which turns the body into a
 * kinematic trigger so OnTriggerStay can hit players while the ring expands. When that animation
 * ends, Remove puts the bomb back in the pool. Die acts only while Thrown and sends the bomb back.
 * Reset restores the rigidbody, collider and visuals that the explosion changed.
 */
using UnityEngine;
using lemon;
using System.Collections.Generic;

namespace flatHeroes
{
  public class BomberBossBomb : Enemy
  {
    public Circle c_circle;
		BomberBoss

			m_owner;
		/// <summary>
		/// Child ring built in Init; while exploding, its outRadius also sets the SphereCollider
		/// radius, so the damage area follows the drawn ring.
		/// </summary>
		Circle m_explosionCircle;

		float m_size = 0.5f;

		/// <summary>
		/// One action list is reused for every phase: each new phase stops and clears it first, and
		/// DoUpdate reads IsActive to tell when the phase is over.
		/// </summary>
		ActionList m_actionAnimation = new ActionList();
    /// <summary>
    /// Speed scale given to the bomb when Die sends it back.
    /// </summary>
    float m_returnForce = 20.0f;

    /// <summary>
    /// Speed of the knockback pushed onto the player who struck the bomb.
    /// </summary>
    float m_feedbackFroce = 5.0f;

    float m_explosionSize = 3.0f;
    float m_explosionTime = 0.5f;
		enum eState
    {
      Init,
      Thrown,
      Exploding,
      Returning,
      Disappearing
    };
		eState

			m_state;

		public override void Init()
    {
      c_circle.numSegments = 6;
      c_circle.inRadius = 0;
      c_circle.outRadius = m_size;
      c_circle.space = 0;
      c_circle.Init();

			// The ring is loaded from the "circle" resource and parented to the bomb so it moves
			// with it. It shares the bomb's material so palette changes show on both.
			m_explosionCircle = Instantiate(Resources.Load("circle", typeof(Circle)), transform.position, Quaternion.identity) as Circle;
			m_explosionCircle.name = "BomberBossBombExplosion";
			m_explosionCircle.transform.position = transform.position;
			m_explosionCircle.transform.parent = this.transform;
			m_explosionCircle.GetComponent<Renderer>().material = GetComponent<Renderer>().material;
      m_explosionCircle.space = 0;
      m_explosionCircle.numSegments = 42;
      m_explosionCircle.Init();

      base.Init();
    }

		public override void Reset()
    {
      base.Reset();
			// Reset undoes everything TriggerExplosion changed: the hidden renderer, the kinematic
			// rigidbody, the trigger collider and the ring-sized collider radius.
			m_state = eState.Init;

      c_circle.transform.localScale = Vector3.one;
      c_circle.inRadius = 0;
      c_circle.outRadius = m_size;
      c_circle.space = 0;
      c_circle.Init();

			GetComponent<Renderer>().enabled = true;
			GetComponent<Rigidbody>().isKinematic = false;
			m_actionAnimation.Stop();
			GetComponent<Collider>().isTrigger = false;
			if (m_explosionCircle != null)
			{
				// The ring is collapsed to zero radius so it stays invisible until the next
				// TriggerExplosion.
				m_explosionCircle.Expand().Stop();
				m_explosionCircle.inRadius = 0;
				m_explosionCircle.outRadius = 0;
			}

			GetComponent<SphereCollider>().radius = m_size;
      color = StyleManager.currentPalette.enemy;
    }

		protected override Action GetAppearSoundAction ()
		{
			return Action.dummy;
		}

		public void SetOwner(BomberBoss owner)
		{
			m_owner = owner;
		}

    void OnCollisionEnter(Collision collision) 
    {
      if (m_hideAction.IsActive())
        return;
      switch (m_state)
			{
				case eState.Thrown:
          // While Thrown, touching the owner, a Chunk or a player who is mid-attack does not
          // explode the bomb; any other contact does.
          if (collision.gameObject == m_owner.gameObject)
            return;
        
          if (collision.collider.CompareTag("Chunk"))
            return;
          if(collision.collider.CompareTag(PlayerStats.playerTag))
          {
            PlayerStats player = collision.collider.GetComponent<PlayerStats>();
            if(player.c_attackCircle.IsAttacking())
              return;
          }
          TriggerExplosion();
          break;
        // While Returning, hitting the owner reports the hit position through BombHit and then
        // explodes. Other contacts explode too, except Chunk colliders and colliders tagged
        // "Player".
        case eState.Returning:
          if (collision.collider.CompareTag("Chunk"))
            return;
          if (collision.gameObject == m_owner.gameObject)
          {
            m_owner.BombHit(transform.position);

            TriggerExplosion();
          }
          else if(collision.collider.tag != "Player")
          {
            TriggerExplosion();
          }
            
          break;
      }
		}

    void OnTriggerStay(Collider collider) 
    {
      if (m_hideAction.IsActive())
        return;

      // Damage only applies in Exploding, when the collider has become a trigger, and only to
      // players still alive.
      if(m_state == eState.Exploding && collider.CompareTag(PlayerStats.playerTag))
      {
        var player = collider.GetComponent(typeof(PlayerStats)) as PlayerStats;
        if(player.IsAlive())
        {
          player.Hit(PlayerStats.KillCause.Enemy);
        }
      }
    }

		public void DoUpdate()
		{
			BasicUpdate();

      if (m_hideAction.IsActive())
        return;

      // When replaying with no owner assigned, the first active BomberBoss is adopted, because the
      // collision checks and Die read m_owner.
      if(replayableEnemy != null && replayableEnemy.IsReplaying() && m_owner == null)
      {
        List<Enemy> activeEnemies = m_enemyManager.GetActiveEnemies();
        for(int i = 0; i < activeEnemies.Count; i++)
        {
          var boss = activeEnemies[i].GetComponent<BomberBoss>();
          if(boss != null)
          {
            m_owner = boss;
            break;
          }
        }
      }

			switch (m_state) 
			{
			case eState.Init:
				// Init only resets the animation list and then enters Thrown.
				m_actionAnimation.Stop();
				m_actionAnimation.Clear();
				m_actionAnimation.Execute();
				m_state = eState.Thrown;
				break;
			case eState.Exploding:
				if(!m_actionAnimation.IsActive())
					Remove();
				else
					GetComponent<SphereCollider>().radius = m_explosionCircle.outRadius * 0.95f;
				break;
      case eState.Disappearing:
        if(!m_actionAnimation.IsActive())
          Remove();
        break;
			}
		}

    void TriggerExplosion()
    {
      if (m_hideAction.IsActive())
        return;

      m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.TargeterExplode, transform.position);

      // The bomb body is hidden so only the ring shows.
      GetComponent<Renderer>().enabled = false;
      m_actionAnimation.Stop();
		  m_actionAnimation.Clear();
      m_actionAnimation.Add(m_explosionCircle.Expand(m_explosionSize, m_explosionTime, 1.5f, 0.15f, Ease.Explosion));
      m_actionAnimation.Execute();
		  m_state = eState.Exploding;

			GetComponent<Rigidbody>().velocity = Vector3.zero;
			// Freezing the rigidbody and making the collider a trigger stops further
			// OnCollisionEnter calls and hands damage over to OnTriggerStay.
			GetComponent<Rigidbody>().isKinematic = true;
			GetComponent<Collider>().isTrigger = true;
    }

    void FixedUpdate()
    {
			// Each physics step subtracts 0.75 of gravity's per-step velocity change. With gravity
			// -9.81 on y, this adds about +7.36 per second upward.
			if (!GetComponent<Rigidbody>().isKinematic)
      		GetComponent<Rigidbody>().velocity -= Physics.gravity * 0.75f * Time.deltaTime;
    }

    public override void Die(PlayerStats player, int attackID, DieCause dieCause)
    {
      // Only a thrown bomb can be struck back; in any other state Die does nothing.
      if(m_state == eState.Thrown)
      {
        m_state = eState.Returning;
        Vector3 toPlayerDirection = transform.position - player.transform.position;
        Vector3 toBossDirection = m_owner.transform.position + Vector3.up * 3.0f - transform.position;
        // The two unit directions are blended halfway, and the result is not renormalised.
        // Away-from-player (1,0,0) and toward-boss (0,1,0) give (0.5,0.5,0), so the speed is about
        // 14.1 rather than 20.
        GetComponent<Rigidbody>().velocity = Vector3.Lerp(toPlayerDirection.normalized, toBossDirection.normalized, 0.5f) * m_returnForce;

        // A pooled wave effect expands at the midpoint between the bomb and the player.
        Vector3 effectPosition = (transform.position + player.transform.position) * 0.5f;
        var instance = InstancePoolManager<WaveExpansionEffect>.Get().GetInstance();
        instance.expandSize = 3.0f;
        instance.expandTime = 0.5f;
        instance.Expand(effectPosition).Execute();

        player.c_playerMovement.StopDashing();
        // The player's dash is cut, and the player is pushed opposite to the bomb's direction at
        // speed 5.
        player.GetComponent<Rigidbody>().velocity = -toPlayerDirection.normalized * m_feedbackFroce;

        ActionParallelList parallelList = new ActionParallelList();
        // These run together: controller vibration, a camera shake, and time scaled by 0.5, which
        // is restored after 0.2 seconds.
        parallelList.Add(new GamePadVibrateAction(player.GetControllerIndex() - 1, VibrateRotor.Strong, 1f, .2f, .2f, Ease.Linear));
        parallelList.Add(new ShakeCameraAction(0.2f, 20, 0.05f));
        parallelList.Add(new MultiplyTimeAction(this, 0.5f));
        parallelList.AddWithDelay(new FinishTimeMultiplierAction(this), 0.2f);
        parallelList.Execute();

        m_actionAnimation.Stop();
        m_actionAnimation.Clear();
        m_actionAnimation.Add(new WaitAction(0.2f));
        m_actionAnimation.Execute();
      }
    }

    public override void SetColor(Color color)
    {
      base.SetColor(color);
			c_circle.color = color;

			// The ring exists only after Init, hence the null check.
			if(m_explosionCircle != null)
			{
				m_explosionCircle.color = color;
			}
    }

		public override void Remove()
		{
			base.Remove();
			m_actionAnimation.Stop();
			InstancePoolManager<BomberBossBomb>.Get().AddInstanceToPool(this);
		}
  }
}
