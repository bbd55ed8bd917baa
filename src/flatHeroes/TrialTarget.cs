/*
 * A target enemy made of three concentric circles that grow in when it appears and burst outward
 * when it is destroyed. Init instantiates the circles from the "circle" resource with 24, 48 and
 * 72 segments, and Reset collapses them and sets the Init state. DoUpdate plays the appear
 * animation once, then idles. After Die has started the dying animation, DoUpdate waits for it to
 * finish and then calls Remove, which returns the target to its pool.
 */
using UnityEngine;
using lemon;
using System.Collections.Generic;

namespace flatHeroes
{
	public class TrialTarget : Enemy 
	{
		enum eState
		{
			Init = 0,
			Idle,
			Exploding
		}

		int m_numCircles = 3;
		float m_maxRadius = 0.3f;
		float m_circleThickness = 0.05f;
		eState m_state;
		Circle[] m_circles;
		public Material circleMaterial;

		ActionParallelList m_appearAnimation = new ActionParallelList();
		ActionParallelList m_dyingAnimation = new ActionParallelList();

		public override void Init ()
		{
			m_circles = new Circle[m_numCircles];

			Circle circlePrefab = Resources.Load("circle", typeof(Circle)) as Circle;

			for(int i = 0; i < m_numCircles; i++)
			{
				m_circles[i] = (Circle)GameObject.Instantiate(circlePrefab, transform.position, Quaternion.identity);
				m_circles[i].transform.parent = transform;
				m_circles[i].GetComponent<Renderer>().material = circleMaterial;
				// Segment counts grow with the ring index: 24, 48 and 72.
				m_circles[i].numSegments = 24 * (i + 1);
				m_circles[i].Init();
			}
			
			base.Init();
		}

		public override void Reset ()
		{
			m_state = eState.Init;
			
			if(m_circles != null)
			{
				for(int i = 0; i < m_numCircles; i++)
				{
					// All three radii and space are zeroed so the appear animation in DoUpdate
					// starts each ring from nothing.
					m_circles[i].inRadius = 0;
					m_circles[i].outRadius = 0;
					m_circles[i].space = 0;
					m_circles[i].Init();
					m_circles[i].GetComponent<Renderer>().enabled = true;
				}
			}

			color = StyleManager.currentPalette.enemy;
		}

		protected override Action GetAppearSoundAction()
		{
			return Action.dummy;
		}

		public void DoUpdate()
		{	
			BasicUpdate();
			
			if(m_hideAction.IsActive())
				return;
			
			switch(m_state)
			{
				// Init lasts a single frame: it starts the appear animation and moves straight to
				// Idle.
				case eState.Init:
				{
					m_appearAnimation.Clear();
					for(int i = 0; i < m_numCircles; i++)
					{
						// For i = 0, 1, 2 this gives outRadius 0, 0.1 and 0.2 and inRadius 0.05,
						// 0.15 and 0.25. The fifth Expand argument rises as 0.233, 0.467 and 0.7.
						float outRadius = m_maxRadius * ((float)i / (float)m_numCircles);
						float inRadius = outRadius + m_circleThickness;
						m_appearAnimation.Add(m_circles[i].Expand(0, 0, outRadius, inRadius, 0.7f * ((float)(i + 1) / (float)m_numCircles) , 1.2f, 0.05f, Ease.OutBack));
					}
					m_appearAnimation.Execute();	
					m_state = eState.Idle;
				}
				break;
				
				case eState.Idle:
				{
				}
				break;
				
				case eState.Exploding:
				{
					// Remove is called on the first frame after the dying animation ends.
					if(!m_dyingAnimation.IsActive())
					{
						Remove();
					}
				}
				break;
			}
		}

		void TriggerExplosion(PlayerStats player)
		{
			m_state = eState.Exploding;
			// A player-caused kill resets that player's dash and attack, then expands every circle
			// from its current radii to 1.3 × 0.3 = 0.39.
			player.c_playerMovement.ResetDash();
			player.c_attackCircle.ResetAttack();
			
			m_dyingAnimation.Clear();
			for(int i = 0; i < m_numCircles; i++)
			{
	            m_dyingAnimation.Add(m_circles[i].Expand(m_circles[i].inRadius, m_circles[i].outRadius, m_maxRadius * 1.3f, m_maxRadius * 1.3f, 0.4f, 1.2f, 0.1f, Ease.Explosion));
			}
			m_dyingAnimation.Execute();
		}

		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			// Hidden targets and targets already exploding ignore further kills, so the dying
			// animation starts only once.
			if(m_hideAction.IsActive())
				return;
			if(m_state == eState.Exploding)
				return;

			 // The base call always passes -1 and DieCause.Unknown, whatever was given.
			 base.Die(player, -1, DieCause.Unknown);

			 if(player != null)
			 {
			 	TriggerExplosion(player);
			 }
			 else
			 {
			 	// Without a player the circles expand to 2.5 rather than 0.39.
			 	m_state = eState.Exploding;
				m_dyingAnimation.Clear();
				for(int i = 0; i < m_numCircles; i++)
				{
				    m_dyingAnimation.Add(m_circles[i].Expand(0, 0.5f, 2.5f, 2.5f, 0.7f, 0.5f, 0.2f, Ease.InSin));
				}
				m_dyingAnimation.Execute();
			 }
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);

			if(m_circles != null)
			{
				for(int i = 0; i < m_numCircles; i++)
				{
					m_circles[i].color = color;
				}
			}
		}

		/// <summary>
		/// Returns the target to its pool; DoUpdate calls this once the dying animation has
		/// finished.
		/// </summary>
		public override void Remove()
		{
		    base.Remove();	
			InstancePoolManager<TrialTarget>.Get().AddInstanceToPool(this);
		}

	}
}
