/*
 * Enemy that explodes right away. Its first active update fills its ring over the reaction time,
 * then expands an explosion circle and grows the sphere trigger from 0 to the explosion size. A
 * short damage window opens at the same time. DoUpdate runs two states. While the scale tween runs
 * it copies the tween's value into the collider radius and submits geometry. Once the whole
 * sequence ends it returns itself to the pool. Die is empty, so it can't be killed.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;
using lemon.graphic;

namespace flatHeroes{
	public class SuddenBomb : Enemy{
		enum eState{Init, Exploding}
	
		public Circle c_circle;

		private SphereCollider c_sphereCollider;


		private float explosionTime = 0.5f;
		private float damageTime = 0.25f;
		
		private float m_reactionTime = 0.3f;

		private float m_explosionSize = 2.5f;
		private float m_circleThickness = 0.1f;

		private eState m_state;
		/// <summary>
		/// Runs for 0.25 s alongside the explosion. OnTriggerStay only hits players while it is
		/// running.
		/// </summary>
		private WaitAction m_damageWindow;

		/// <summary>
		/// Reused for each explosion. TriggerExplosion sets it to go from 0 to 2.5.
		/// </summary>
		private FloatInterpolation m_explosionScaleInterpolation = new FloatInterpolation(0, 0, 0, Ease.Linear);

		private Circle m_explosionCircle;

		private ActionList m_actionAnimation = new ActionList();
		private ActionParallelList m_explosionAnimation = new ActionParallelList();

		public static lemon.Event onBeaten = new lemon.Event();

		public override void Init(){
			// Create body
			c_circle.numSegments = 42;
			c_circle.transform.Rotate(Vector3.forward * 30);
			c_circle.inRadius = m_explosionSize;
			c_circle.outRadius = m_explosionSize + m_circleThickness;
			c_circle.space = Mathf.PI * 2;
			c_circle.Init();

			c_circle.color = color;

			// Create collider
			c_sphereCollider = GetComponent(typeof(SphereCollider)) as SphereCollider;

			// Create explosion circle
			m_explosionCircle = Object.Instantiate(Resources.Load("circle", typeof(lemon.Circle)), transform.position, Quaternion.identity) as lemon.Circle;
			m_explosionCircle.name = "SuddenBombExplosionCircle";
			m_explosionCircle.transform.position = transform.position;
			m_explosionCircle.transform.parent = transform;

			// With geometry shaders it is drawn by AddGeometry, otherwise it shares the bomb's
			// material.
			if(GeneratedGeometriesManager.geometryShadersAvailable){
				m_explosionCircle.GetComponent<Renderer>().enabled = false;
			}
			else{
				m_explosionCircle.GetComponent<Renderer>().material = GetComponent<Renderer>().material;
			}

			m_explosionCircle.space = 0;
			m_explosionCircle.numSegments = 42;
			m_explosionCircle.Init();
			m_explosionCircle.color = color;

			// Created once here and reused after every Reset.
			m_damageWindow = new WaitAction(damageTime);
			
			base.Init();
		}

		public override void Reset(){
			m_state = eState.Init;

			if(c_sphereCollider != null){
				// Full size until the explosion. Hits don't count before then because the damage
				// window isn't running.
				c_sphereCollider.radius = m_explosionSize;
			}

			m_explosionScaleInterpolation.Stop();
			m_actionAnimation.Stop();

			if(m_explosionCircle != null){
				m_explosionCircle.transform.localScale = Vector3.one * 5;
				m_explosionCircle.Expand().Stop();
				m_explosionCircle.inRadius = 0;
				m_explosionCircle.outRadius = 0;
			}

			c_circle.inRadius = m_explosionSize;
			c_circle.outRadius = m_explosionSize + m_circleThickness;
			c_circle.space = Mathf.PI * 2;
			c_circle.Init();

			// Shown again because the explosion hides the renderer halfway through.
			GetComponent<Renderer>().enabled = true;
		}

		protected override Action GetAppearSoundAction (){
			return Action.dummy;
		}
		
		public void DoUpdate(){
			BasicUpdate();

			if(m_hideAction.IsActive()){
				return;
			}

			switch(m_state){
				case eState.Init:
					// Runs on the first active update after spawn.
					TriggerExplosion();

					m_state = eState.Exploding;
					break;
				case eState.Exploding:
					if(m_explosionScaleInterpolation.IsActive()){
						// The radius follows the tween only while it runs, and keeps its last
						// value afterwards.
						c_sphereCollider.radius = m_explosionScaleInterpolation.val;

						AddGeometry();
					}
					else if(!m_actionAnimation.IsActive()){
						Remove();
					}
				
					break;
			}
		}

		private void AddGeometry(){
			if(GeneratedGeometriesManager.geometryShadersAvailable && c_circle.outRadius - c_circle.inRadius > 0.01f){
				float scale = m_explosionCircle.transform.lossyScale.x;

				GeometryMeshData meshData = GeneratedGeometriesManager.Get().GetMeshData(GeneratedGeometryObject.Type.SudenBossBombBody);
				// Rotation in radians times 100, rounded. For example, 30 degrees gives 0.5236
				// rad, which becomes 52.
				float rot = Mathf.Round (100f * (transform.eulerAngles.z * Mathf.Deg2Rad));
				meshData.AddPositionRotationZAndScaleXY(m_explosionCircle.transform.position, rot, m_explosionCircle.outRadius * scale, m_explosionCircle.inRadius * scale);
			}
		}

		private void OnTriggerStay(Collider collider){
			if(m_damageWindow.isActive){
				if(collider.CompareTag(PlayerStats.playerTag)){
					PlayerStats player = collider.GetComponent(typeof(PlayerStats)) as PlayerStats;
					if(player.IsAlive()){
						player.Hit(PlayerStats.KillCause.Attack);

						// Also pushes the player's chunks outward with strength 6 within the
						// explosion size.
						new PlayerChunkExplosionReaction(player, transform.position, 6f, m_explosionSize).Execute();
					}
				}
			}
			
		}

		/// <summary>
		/// Plays the sound at once, then fills the ring over 0.3 s. After that, in parallel, it
		/// hides the renderer after 0.25 s, expands the circle over 0.5 s, tweens the collider over
		/// 0.35 s and opens the 0.25 s damage window.
		/// </summary>
		private void TriggerExplosion(){
			color = color;

			// 0.5 * 0.7 = 0.35 s.
			m_explosionScaleInterpolation.Set(0, m_explosionSize, explosionTime * 0.7f, Ease.Explosion);

			m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.SuddenBombMiniBombExploplode, gameObject);

			m_explosionAnimation.Clear();
			m_explosionAnimation.Add(new DelayedAction(new ActivateRenderer(GetComponent<Renderer>(), false), explosionTime * 0.5f));
			m_explosionAnimation.Add(m_explosionCircle.Expand(m_explosionSize * transform.localScale.x, explosionTime, 1.5f, 0.15f, Ease.Explosion));
			m_explosionAnimation.Add(m_explosionScaleInterpolation);
			m_explosionAnimation.Add(m_damageWindow);
			// The radius is 2.5 / 5 = 0.5 with the scale set by Reset.
			m_explosionAnimation.Add(new PlayerChunkExplosionReaction(transform.position, 6f, m_explosionSize / m_explosionCircle.transform.localScale.x));

			m_actionAnimation.Clear();
			m_actionAnimation.Add(c_circle.AutoFill(m_reactionTime));
			m_actionAnimation.Add(m_explosionAnimation);
			m_actionAnimation.Execute();
		}
	
		public override void Die (PlayerStats player, int attackID, DieCause dieCause){
			
		}

		public override void SetColor(Color color) {
			base.SetColor (color);
			c_circle.color = color;
			if(m_explosionCircle != null){
				m_explosionCircle.color = color;
			}
			// Also tints the bomb's own renderer material.
			GetComponent<Renderer>().material.color = color;
		}

		public override void Remove(){
			base.Remove();
			// Hands the instance back to the pool, where Reset prepares it again.
			InstancePoolManager<SuddenBomb>.Get().AddInstanceToPool(this);
		}
	}
}
