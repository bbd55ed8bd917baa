/*
 * Pooled enemy that pulls players toward its centre. Init creates a centre circle and m_numCircles
 * concentric range rings as children. Reset sizes them through InitCircles, matches the sphere
 * collider to the outermost ring and colours them. While a player stays in the trigger, its
 * velocity gains a pull toward the centre that grows as the distance shrinks. A living player that
 * reaches the centre is stopped and hit. Die is empty, and Remove stops the animation and returns
 * the instance to the pool.
 */
using UnityEngine;
using lemon;
using System.Collections.Generic;

namespace flatHeroes
{
	public class Attractor : Enemy
	{
		enum State{
			Appearing,
			Attracting,
			Dying,
			Off
		}
		private float m_appearTime = 0.8f;
		private float m_attractionForce = 15;
		private float m_centerRadius = 0.2f;
		private float m_rangeRadius = 2;
		private int m_numCircles = 4;

		private Circle m_centerCircle;
		private Circle[] m_rangeCircles;
		private State m_currentState;

		private ActionList m_actionAnimation = new ActionList();
		
		public Attractor(){
		}

		public override void Init(){

			Shader outlineShader = Shader.Find("Transparent/Diffuse");

			m_centerCircle = Circle.GenerateGameObject();
			m_centerCircle.name = "attractor centre";
			m_centerCircle.transform.parent = transform;
			m_centerCircle.transform.localPosition = Vector3.zero;
			m_centerCircle.transform.localRotation = Quaternion.identity;

			m_rangeCircles = new Circle[m_numCircles];

			for(int i = 0; i < m_numCircles; ++i){
				Circle circle = Circle.GenerateGameObject();
				circle.name = "attractor range" + i;
				circle.transform.parent = transform;
				circle.transform.localPosition = Vector3.zero;
				circle.transform.localRotation = Quaternion.identity;
				circle.material.shader = outlineShader;
				m_rangeCircles[i] = circle;	
			}

			base.Init();
		}

		private void InitCircles(){

			m_centerCircle.numSegments = 64;
			m_centerCircle.outRadius = m_centerRadius;
			m_centerCircle.inRadius = 0;
			m_centerCircle.space = 0;
			m_centerCircle.Init();

			// The gap from centre to range radius is split into equal bands: (2 - 0.2) / 4 = 0.45,
			// so ring i spans 0.2 + 0.45i to 0.2 + 0.45(i+1), and the last ring ends at 2.
			float rangeRadiusDiff= (m_rangeRadius - m_centerRadius) / (float)m_numCircles;

			for(int i = 0; i < m_numCircles; ++i){
				// Segment counts grow with ring size: 64, 96, 128, 160 for four rings.
				m_rangeCircles[i].numSegments = 64 + i * 32;
				m_rangeCircles[i].outRadius = m_centerRadius + rangeRadiusDiff * (i+1);
				m_rangeCircles[i].inRadius = m_centerRadius + rangeRadiusDiff * i;
				m_rangeCircles[i].space = 0;
				m_rangeCircles[i].Init();
			}
		}

		public override void Reset(){
			base.Reset();
			// The circles are null until Init has run, so an earlier Reset skips sizing and
			// colouring.
			if(m_centerCircle != null){
				InitCircles();
				
				// The trigger reach equals the outermost ring's radius, 2 with the defaults.
				GetComponent<SphereCollider>().radius = m_rangeCircles[m_numCircles-1].outRadius;
			}

			m_currentState = State.Appearing;

			if(m_centerCircle != null){
				SetColor(StyleManager.Get().GetEnemyColour());
			}

			m_actionAnimation.Stop();			
		}

		public override void Freeze(){
			m_actionAnimation.Stop();
			base.Freeze();
		}

		protected override Action GetAppearSoundAction (){
			return Action.dummy;
		}

		public void DoUpdate(){
			if(!initialized){
				return;
			}

			BasicUpdate();
			
			if (m_hideAction.IsActive() || m_fronzen){
				return;
			}

		}

		private void DoDieAnimation(){

		}

		void OnTriggerStay(Collider other){
			if(other.CompareTag(PlayerStats.playerTag)){
				Vector3 distanceVector = this.transform.position - other.transform.position;
				float distance = distanceVector.magnitude;
				// Velocity gains m_attractionForce / distance per second toward the centre. At
				// distance 1 that is 15 units/s each second; at 0.5 it is 30.
				if(distance > 0.01f){
					other.GetComponent<Rigidbody>().velocity += distanceVector.normalized * m_attractionForce / distance * Time.deltaTime;
				}
				else{
					other.GetComponent<Rigidbody>().velocity = Vector3.zero;					
					PlayerStats player = other.GetComponent(typeof(PlayerStats)) as PlayerStats;
					if ( player.IsAlive() )
					{
						player.Hit(PlayerStats.KillCause.Attack);
					}
				}
			}
		}

		public override void Die(PlayerStats player, int attackId, DieCause dieCause){		
		}

		public override void SetColor (Color color)
		{
			base.SetColor (color);
			m_centerCircle.color = color;
			float ini = 0.8f;
			float end = 0.2f;
			float diff = ini - end;
			for(int i = 0; i < m_numCircles; ++i){
				// Alpha falls linearly from 0.8 on the inner ring to 0.2 on the outer one: 0.8,
				// 0.6, 0.4, 0.2 for four rings. This divides by m_numCircles - 1, so it needs at
				// least two rings.
				m_rangeCircles[i].color = new Color(color.r, color.g, color.b, ini - diff * ((float)i / (float)(m_numCircles-1)) );				
			}			
		}

		public override void Remove(){

			base.Remove();
			m_actionAnimation.Stop();

			InstancePoolManager<Attractor>.Get().AddInstanceToPool(this);
		}
	}
}
