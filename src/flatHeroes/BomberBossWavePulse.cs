/*
 * Runs a pooled expanding ring whose edges grow from radius 20 to 45 over 2.5 seconds.
 * radiusOffset shifts both radii and expandTimeMultiplier scales the time. While it expands,
 * DoUpdate keeps the sphere trigger at the inner radius, so OnTriggerEnter fires as that edge
 * grows past things: players are flung, and enemies other than the owner are killed. When the
 * expansion ends, Remove returns the ring to the pool. Die is empty, so the ring cannot be killed.
 */
using UnityEngine;
using lemon;
using System.Collections.Generic;

namespace flatHeroes
{
  public class BomberBossWavePulse : Enemy
  {
    public Circle c_circle;
    Action m_damageWindow;
    public float radiusOffset;

		ActionList m_actionAnimation = new ActionList();

		enum eState
    {
      Init,
      Expanding
    };
		eState

    m_state;

    float m_initRadius = 20.0f;
    float m_maxInsideRadius = 45.0f;
    float m_maxOutsideRadius = 45.0f;
    float m_expandTime = 2.5f;

    Enemy m_owner;

    float m_waveForce = 2.0f;

    /// <summary>
    /// Scales the fling speed; at 0.1 or below, players are not pushed at all.
    /// </summary>
    float m_forceMultiplier = 1.0f;

    public bool throwAtPlatforms = true;
    public float expandTimeMultiplier = 1.0f;

		public override void Init()
    {
      c_circle.numSegments = 128;
      c_circle.inRadius = 0;
      c_circle.outRadius = m_maxOutsideRadius;
      c_circle.space = 0;
      c_circle.Init();

      base.Init();
    }

		public override void Reset()
    {
      base.Reset();
			m_state = eState.Init;

      c_circle.transform.localScale = Vector3.one;
      c_circle.inRadius = m_initRadius;
      c_circle.outRadius = m_initRadius;
      c_circle.space = 0;
      c_circle.Init();

      // Zero radius so nothing is touched before the first update starts the expansion.
      GetComponent<SphereCollider>().radius = 0.0f;

      // Tinted 70% toward the background colour.
      color = Color.Lerp(StyleManager.currentPalette.enemy, StyleManager.currentPalette.background, 0.7f);
    }

		public void SetOwner(Enemy owner)
		{
      m_owner = owner;
		}

    public void SetForceMultiplier(float multiplier)
		{
			m_forceMultiplier = multiplier;
		}

    void OnTriggerEnter(Collider other) 
    {
      if (m_state == eState.Expanding)
      {
        if(other.CompareTag(PlayerStats.playerTag))
        {
          if(m_forceMultiplier > 0.1f)
          {
            var player = other.GetComponent(typeof(PlayerStats)) as PlayerStats;
            player.c_playerMovement.StopDashing();
            float hw = Game.Get().GetScenarioArea().GetWidth() * 0.5f;
            // With a scenario width of 40, hw is 20, so the default target is (-20, 8); with
            // throwAtPlatforms it becomes (-16, 8).
            Vector3 targetPosition = new Vector3(-hw, hw * 0.4f);

            if (throwAtPlatforms)
            {
                targetPosition = new Vector3(-hw * 0.8f, hw * 0.4f ); //Tricky magic numbers
            }

            Vector3 toTarget = targetPosition - player.transform.position;
            Vector3 toBomb = player.transform.position - transform.position;
            // parabolaTime is the player's x distance to the target. A player at x=4 aiming at -16
            // gives 20, so the speed is 20 * 2 * multiplier away from the pulse centre. A player
            // already left of the target gets a negative value and is pushed toward the centre.
            float parabolaTime = -toTarget.x;
                        player.GetComponent<Rigidbody>().velocity = toBomb.normalized * parabolaTime * m_waveForce * m_forceMultiplier;
          }
        }
        else if(other.CompareTag(Enemy.enemyTag) && other.gameObject != m_owner.gameObject)
        {
          Enemy enemy = other.gameObject.GetComponent<Enemy>();
          enemy.Die(null, -1, DieCause.Unknown);
        }
      }
    }

		protected override Action GetAppearSoundAction ()
		{
			return Action.dummy;
		}

		public void DoUpdate()
		{
			BasicUpdate();

      if (m_hideAction.IsActive())
        return;

			switch (m_state) 
			{
			case eState.Init:
				m_actionAnimation.Stop();
				m_actionAnimation.Clear();
        // Both edges start at 20 + offset and end at 45 + offset; with offset 5, the ring grows
        // from 25 to 50.
        m_actionAnimation.Add(c_circle.Expand(m_initRadius+radiusOffset, m_initRadius+radiusOffset, m_maxInsideRadius+radiusOffset, m_maxOutsideRadius+radiusOffset, m_expandTime * expandTimeMultiplier, 0.99f, 0.01f, Ease.Explosion));
        m_actionAnimation.Execute();
				m_state = eState.Expanding;
				break;
			case eState.Expanding:
        if(!m_actionAnimation.IsActive())
          Remove();
        else
          GetComponent<SphereCollider>().radius = c_circle.inRadius;
				break;
			}
		}

    /// <summary>
    /// Empty override, so attacks never remove the pulse.
    /// </summary>
    public override void Die(PlayerStats player, int attackID, DieCause dieCause)
    {
    }

    public override void SetColor(Color color)
    {
      base.SetColor(color);
			c_circle.color = color;
    }

		public override void Remove()
		{
			base.Remove();
			m_actionAnimation.Stop();
			InstancePoolManager<BomberBossWavePulse>.Get().AddInstanceToPool(this);
		}
  }
}
