/*
 * A pooled mine drawn as a thin line with a circle at each end. When a player enters its trigger,
 * the circles slide to the center and the line shrinks, then a circle expands there, carrying a
 * trigger collider with KillPlayerOnTrigger set to kill enemies too. Init builds the line, end
 * circles, explosion circle and collider once, and Reset lays them out again. DoUpdate moves Init
 * to Idle to Triggered to Exploding, with each later step waiting on the shared m_actionAnimation.
 * Die is empty, so the mine ends only when DoUpdate sees its explosion animation finish.
 */
using System.Collections.Generic;
using UnityEngine;
using lemon;

namespace flatHeroes
{
  public class SegmentMine : Enemy
  {
    private enum eState
    {
    	Init,
    	Idle,
    	Triggered,
    	Exploding
    }

    public Material enemyMaterial;
    public Material lineMaterial;

    public BoxCollider c_boxCollider;

    private float m_mineInitRadius = 0.15f;
    private float m_width = 2.0f;
    private float m_lineThickness = 0.05f;

    /// <summary>
    /// Timeline: a 0.03 s wait and a 0.15 s collapse after contact, then a 0.05 s wait, then a 0.3
    /// s expansion to radius 0.8 with the 0.25 s damage window running alongside.
    /// </summary>
    private float m_reactionTime = 0.03f;
    private float m_triggerTime = 0.15f;
    private float m_explosionSize = 0.8f;
    private float m_explosionWaitTime = 0.05f;
    private float m_explosionTime = 0.3f;
    private float m_damageTime = 0.25f;

    /// <summary>
    /// One wait action reused by every explosion; while it is active, DoUpdate keeps the explosion
    /// collider at 95% of the circle's radius.
    /// </summary>
    private lemon.Action m_damageWindow;

    private Quadrilateral m_quadrilateral;
    
    private Circle[] m_sideMines = null;
    private Circle m_explosionCircle = null;

    private SphereCollider m_explosionCollider = null;

    private ActionList m_actionAnimation = new ActionList();

    private eState m_state;

    public override void Init()
    {      
      m_quadrilateral = Quadrilateral.GenerateGameObject();
      m_quadrilateral.transform.parent = transform;

      m_quadrilateral.SetShapeRhomboid(m_lineThickness, m_width, 0.0f);

      m_quadrilateral.Init();
      m_quadrilateral.GetComponent<Renderer>().material = lineMaterial;

      Circle minePrefab = Resources.Load("circle", typeof(Circle)) as Circle;

      // Two end circles, which Reset places at each end of the line.
      m_sideMines = new Circle[2];
      for(int i=0; i < m_sideMines.Length; ++i)
      {
        m_sideMines[i] = Instantiate(minePrefab) as Circle;
        m_sideMines[i].name = "Side Mine " + i;
        m_sideMines[i].transform.parent = transform;

        m_sideMines[i].inRadius = 0.0f;
        m_sideMines[i].outRadius = m_mineInitRadius;
        m_sideMines[i].space = Mathf.PI;
        m_sideMines[i].THISISFUCKINGJOSE2 = true;

        m_sideMines[i].Init();
        m_sideMines[i].GetComponent<Renderer>().material = enemyMaterial;
      }

      m_explosionCircle = Instantiate(minePrefab) as Circle;
      m_explosionCircle.name = "Explosion SegmentMine";
      m_explosionCircle.transform.parent = transform;
      m_explosionCircle.numSegments = 64;

      m_explosionCircle.inRadius = 0.0f;
      m_explosionCircle.outRadius = m_explosionSize;
      m_explosionCircle.space = 0.0f;
      m_explosionCircle.THISISFUCKINGJOSE2 = true;
      
      m_explosionCircle.Init();
      
      // The collider sits on the explosion circle's own object, so it stays centered on it.
      m_explosionCollider = m_explosionCircle.gameObject.AddComponent<SphereCollider>();
        m_explosionCollider.isTrigger = true;
      KillPlayerOnTrigger damager = m_explosionCollider.gameObject.AddComponent<KillPlayerOnTrigger>();
      damager.killEnemiesToo = true;


      m_damageWindow = new WaitAction(m_damageTime);
      base.Init();
    }

    override public void Reset()
    { 
      m_actionAnimation.Stop();
      m_state = eState.Init;


      // The trigger box matches the drawn line: 2 wide, 0.05 thick, no depth.
      c_boxCollider.size = new Vector3(m_width, m_lineThickness, 0);

      if (m_quadrilateral != null)
      {
        m_quadrilateral.transform.localPosition = Vector3.zero;
        m_quadrilateral.transform.localRotation = Quaternion.identity;
        m_quadrilateral.transform.localScale = Vector3.one;
      }

      if (m_sideMines != null)
      {
        // The multipliers -1 and 1 place the circles at x = -1 and x = 1 for a width of 2, and
        // rotate them opposite ways.
        int[] mids = new int[] { -1, 1 };
        for(int i=0; i < m_sideMines.Length; ++i)
        {
          m_sideMines[i].transform.localPosition = Vector3.right * mids[i] * m_width * 0.5f;
          
          m_sideMines[i].transform.localRotation = Quaternion.LookRotation(Vector3.forward, -Vector3.up * mids[i]);

          // Init rebuilds each circle's geometry, and its renderer is re-enabled after the last
          // explosion hid it.
          m_sideMines[i].Init();
          m_sideMines[i].GetComponent<Renderer>().enabled = true;
        }
      }

      if (m_explosionCircle != null)
      {
        m_explosionCircle.transform.localPosition = Vector3.zero;
        // The explosion circle is collapsed and its collider disabled until TriggerExplosion.
        m_explosionCircle.outRadius = 0f;

        m_explosionCollider.enabled = false;
      }

      color = StyleManager.currentPalette.enemy;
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

    	switch(m_state)
    	{
    	  case eState.Init:
        	// The mine becomes Idle on its first update, so a trigger before that is ignored.
        	m_state = eState.Idle;
        break;
    	  case eState.Idle:

    	  break;
    	  case eState.Triggered:
        	// Triggered lasts until the collapse animation ends.
        	if (!m_actionAnimation.IsActive())
        	{
          	TriggerExplosion();
        	}
    	  break;
    	  case eState.Exploding:
        	if (m_damageWindow.isActive)
        	{
          	m_explosionCollider.radius = m_explosionCircle.outRadius * 0.95f;
        	}
        	else
        	{
          	// After the damage window the collider shrinks to zero, so the fading circle harms
          	// nothing.
          	m_explosionCollider.radius = 0.0f;
        	}

        	if (!m_actionAnimation.IsActive())
        	{
          	// Uses the base Die because this class's override does nothing.
          	base.Die(null, -1, DieCause.Unknown);
          	Remove();
        	}
        break;
    	}
    }

    void OnTriggerEnter(Collider collider)
    {
      // Only Idle reacts, so later entries do not restart the sequence.
      if (m_state == eState.Idle)
      {
    	if (collider.CompareTag (PlayerStats.playerTag))
    	{
        	m_state = eState.Triggered;

        	Ease ease = Ease.InQuintic;

        	ActionParallelList pa = new ActionParallelList();
        	
        	// The line shrinks to 0.01 wide while both end circles move to the local origin, all
        	// over 0.15 s with InQuintic easing.
        	pa.Add(new ScaleInterpolation(m_quadrilateral.transform, new Vector3(0.01f, m_lineThickness, 1.0f),
          	  m_triggerTime, ease));

        	for(int i=0; i < m_sideMines.Length; ++i)
        	{
          	PositionInterpolation pi = new PositionInterpolation(m_sideMines[i].transform,
            	Vector3.zero, m_triggerTime, ease);

          	// Each end circle moves from wherever it currently is, in local space, toward the
          	// center.
          	pi.useCurrentValueAsStart = true;
          	pi.useLocalValues = true;

          	pa.Add(pi);
        	}

        	m_actionAnimation.Stop();
        	m_actionAnimation.Clear();

        	m_actionAnimation.Add(new WaitAction(m_reactionTime));
        	m_actionAnimation.Add(pa);

        	m_actionAnimation.Execute();
    		}
    	}
	}

    /// <summary>
    /// Hides the end circles and starts the explosion at the end-circle radius of 0.15. The
    /// collider begins at zero and is sized by DoUpdate from the circle.
    /// </summary>
    void TriggerExplosion()
    {
      	m_state = eState.Exploding;

      	for(int i=0; i < m_sideMines.Length; ++i)
      	{
        	m_sideMines[i].GetComponent<Renderer>().enabled = false;
      	}

      	m_explosionCircle.outRadius = m_mineInitRadius;

      	m_explosionCollider.enabled = true;
      	m_explosionCollider.radius = 0.0f;

      	m_actionAnimation.Stop();
      	m_actionAnimation.Clear();

      	ActionParallelList pa = new ActionParallelList();
      	pa.Add(m_damageWindow);
      	pa.Add(m_explosionCircle.Expand(
        	0.0f, m_mineInitRadius, m_explosionSize, m_explosionSize,
        	m_explosionTime, 1.5f, 0.15f, Ease.Explosion));
        
        m_actionAnimation.Add(new WaitAction(m_explosionWaitTime));
      	m_actionAnimation.Add(pa);
        

      	m_actionAnimation.Execute();
    }

    /// <summary>
    /// Empty, so attacks and explosions never end this mine.
    /// </summary>
    override public void Die(PlayerStats player, int attackID, DieCause dieCause)
    {
	}

    override public void SetColor(Color color)
    {	
        base.SetColor(color);

        // Null checks let this run before Init; the line uses 0.2 alpha and the circles full
        // color.
        if (m_quadrilateral != null)
        {
          Color c = new Color(color.r, color.g, color.b, 0.2f);
          m_quadrilateral.color = c;
        }
        if (m_sideMines != null)
        {
          for(int i=0; i < m_sideMines.Length; ++i)
          {
            m_sideMines[i].GetComponent<Renderer>().material.color = color;
          }
        }
        if (m_explosionCircle != null)
        {
          m_explosionCircle.color = color;
        }
    }

    override public void Remove()
    {
      base.Remove();
      // After the base removal, the instance returns to the SegmentMine pool for reuse.
      InstancePoolManager<SegmentMine>.Get().AddInstanceToPool(this);
    }
  }
}
