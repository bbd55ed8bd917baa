/*
 * Javelin is an enemy fixed against a surface that dashes along its up axis to the opposite
 * surface when a player is directly in line. OnSpawn moves it onto the surface behind it and
 * records the surface in front as the dash end. DoUpdate then steps through its states. It shows a
 * trail preview along the path, waits and watches the line, dashes, and dies when the dash ends.
 * On every frame except while dying, a ray is swept from the previous position to the current one,
 * and any player it crosses is killed.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	public class Javelin : Enemy
	{
		public Material pathPreviewMaterial;
		public Material pathPreviewMaterialActive;
		/// <summary>
		/// Pause between spotting a player and starting to move.
		/// </summary>
		private float m_reactionTime = 0.1f;
		/// <summary>
		/// Dash speed in units per second, so a 10-unit path takes 0.2 s.
		/// </summary>
		private float m_speed = 50f;
		private float pathPreviewWidth = 0.03f;
		/// <summary>
		/// Travel speed of the preview trail head, which is faster than the dash itself.
		/// </summary>
		private float pathPreviewSpeed = 80f;

		private ActionList m_dashingAction = new ActionList();
		private ActionList m_pathPreviewAction = new ActionList();
		private ActionParallelList m_dyingAction;

		private GameObject m_pathPreviewer;
		private TrailTail m_pathPreviewerTrail;

		private PlayerStats m_currentTarget;
		private Vector3 m_lastPos;
		private Vector3 m_endDashPoint;
		/// <summary>
		/// These hold bit masks built with 1 &lt;&lt; layer index, not layer numbers, so they can
		/// be combined with |.
		/// </summary>
		private int m_playerLayer;
		private int m_wallLayer;
		private int m_platformLayer;

		private enum State{ ShowingPath, Waiting, Dashing, Dying }
		private State m_state;

		public Javelin()
		{
		}

		public override void Init()
		{
			m_playerLayer = 1 << LayerMask.NameToLayer("Player");
            m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
            m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");

			m_dyingAction = new ActionParallelList();
			m_dyingAction.name = "javelin die action";
			
			m_pathPreviewer = new GameObject("PathPreviewer (Javelin)");
			m_pathPreviewerTrail = m_pathPreviewer.AddComponent(typeof(TrailTail)) as TrailTail;
			m_pathPreviewerTrail.SetMaterial(pathPreviewMaterial);
			// The long lifetime keeps the preview line visible along the whole path until it is
			// hidden on purpose.
			m_pathPreviewerTrail.lifeTime = 60f;
			m_pathPreviewerTrail.startOn = false;
			m_pathPreviewerTrail.trailDirection = Vector3.up;
			m_pathPreviewerTrail.trailWidths = new float[1];
			m_pathPreviewerTrail.trailWidths[0] = pathPreviewWidth;
			m_pathPreviewerTrail.ClearTrail();
			m_pathPreviewerTrail.StopEmitting();

			InitEnemyExplosion(1);
			base.Init();
		}

		/// <summary>
		/// Returns a pooled javelin to ShowingPath with no target, a visible body, and a cleared
		/// preview trail in the idle material.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			
			m_state = State.ShowingPath;

			GetComponent<Renderer>().enabled = true;

			m_dashingAction.Stop();
			m_pathPreviewAction.Stop();

			m_currentTarget = null;
			if(m_pathPreviewerTrail != null)
			{
				m_pathPreviewerTrail.SetMaterial(pathPreviewMaterial);
				m_pathPreviewerTrail.ClearTrail();
				m_pathPreviewerTrail.StopEmitting();
			}
		}

		public override bool OnSpawn(float spawnedWithDelay)
		{
			ComputeDashPoint();

			// Read after ComputeDashPoint has moved the javelin, so the first sweep ray does not
			// span that jump.
			m_lastPos = transform.position;
			return base.OnSpawn(spawnedWithDelay);
		}

		public void DoUpdate()
		{
			BasicUpdate();
			if(m_hideAction.IsActive()) return;

			switch(m_state)
			{
				case State.ShowingPath:
					ShowPathPreview();
					// ShowingPath lasts one frame: it starts the preview and moves straight on to
					// Waiting.
					m_state = State.Waiting;
				break;
				
				case State.Waiting:
					ProcessWaiting();
				break;

				case State.Dashing:
					ProcessDashing();
				break;

				case State.Dying:
					if(!m_dyingAction.IsActive())
					{
						Remove();
					}
				break;
			}

			if(m_state != State.Dying)
			{
				// The sweep covers the distance moved since the last frame. When the javelin is
				// standing still the distance is zero.
				Vector3 rayDir = transform.position - m_lastPos;
				float rayDistance = rayDir.magnitude;
				CastRays(rayDir, rayDistance);
				m_lastPos = transform.position;
			}
		}
		
		protected override Action GetAppearSoundAction()
		{
			return Action.dummy;
		}
		
		/// <summary>
		/// Only watches the line once the preview has finished and while no target is set. Walls
		/// and platforms are in the mask, so a player behind one is not seen.
		/// </summary>
		void ProcessWaiting()
		{
			RaycastHit raycastHit;
			if(m_currentTarget == null && !m_pathPreviewAction.IsActive() && Physics.Raycast(transform.position, transform.up, out raycastHit, float.PositiveInfinity, m_playerLayer | m_wallLayer | m_platformLayer))
			{
				if(raycastHit.collider.CompareTag(PlayerStats.playerTag))
				{
					m_currentTarget = raycastHit.collider.GetComponent<PlayerStats>();
					StartDashing();
				}
			}
		}

		/// <summary>
		/// The previewer is a separate root object, so it is switched on and off together with the
		/// javelin.
		/// </summary>
		void OnDisable()
		{
			if(m_pathPreviewer != null)
			{
				m_pathPreviewer.SetActive(false);
			}
		}

		void OnEnable()
		{
			if(m_pathPreviewer != null)
			{
				m_pathPreviewer.SetActive(true);
			}
		}

		/// <summary>
		/// Stops all three sequences before hiding the body and the trail together, so none of them
		/// can run during or after the hide.
		/// </summary>
		protected override Action SetupHideAction()
		{
			ActionParallelList apl = new ActionParallelList();
			apl.Add(base.SetupHideAction());
			apl.Add(m_pathPreviewerTrail.GenerateHideTrailTail(0.1f));

			ActionList al = new ActionList();
			al.Add(new StopAction(m_dashingAction));
			al.Add(new StopAction(m_dyingAction));
			al.Add(new StopAction(m_pathPreviewAction));
			al.Add(apl);
			
			return al;
		}
		
		/// <summary>
		/// Both rays start from the spawn position. If either misses, an error is logged and the
		/// position and end point are left unchanged.
		/// </summary>
		bool ComputeDashPoint () 
		{
			// The masks are rebuilt here as well, so they are set even if this runs before Init.
			m_playerLayer = 1 << LayerMask.NameToLayer("Player");
            m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
            m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
			
			Vector3 start = transform.position;
			RaycastHit raycastHit;
			if(Physics.Raycast(transform.position, -transform.up, out raycastHit, float.PositiveInfinity, m_wallLayer | m_platformLayer))
			{
				start = raycastHit.point;
				if(Physics.Raycast(transform.position, transform.up, out raycastHit, float.PositiveInfinity, m_wallLayer | m_platformLayer))
				{
					m_endDashPoint = raycastHit.point;
					transform.position = start;
					return true;
				}
			}
			Debug.LogError("Javelins are meant to be inside the scenario!");
			return false;
		}
		
		void ShowPathPreview()
		{
			// The preview is turned to face along the javelin's up axis in the XY plane.
			Quaternion rot = Quaternion.LookRotation(Vector3.forward, transform.up);

			m_pathPreviewAction.Clear();
			m_pathPreviewAction.Add(new SetPositionAction(m_pathPreviewer.transform, transform.position, false));
			m_pathPreviewAction.Add(new RotationInterpolation(m_pathPreviewer.transform, transform.rotation, rot, 0.03f));
			m_pathPreviewAction.Add(m_pathPreviewerTrail.ShowTrailTail());

			float distance = Vector3.Distance(transform.position, m_endDashPoint);
			// Preview time is distance divided by 80, so an 8-unit path is drawn in 0.1 s.
			PositionInterpolation pi = new PositionInterpolation(m_pathPreviewer.transform, transform.position, m_endDashPoint, distance / pathPreviewSpeed);
			pi.SetLocal(false);
			m_pathPreviewAction.Add(pi);
			m_pathPreviewAction.Add(new StopTrailTail(m_pathPreviewerTrail));
			m_pathPreviewAction.Execute();
		}

		void StartDashing()
		{
			m_state = State.Dashing;
			m_dashingAction.Clear();
			m_dashingAction.Add(new WaitAction(m_reactionTime));

			float distance = Vector3.Distance(transform.position, m_endDashPoint);
			// Dash time is distance divided by m_speed, so a 10-unit dash lasts 0.2 s after the
			// 0.1 s reaction wait.
			float time = distance/m_speed;

			PositionInterpolation pi = new PositionInterpolation(transform, transform.position, m_endDashPoint, time);
			pi.SetLocal(false);
			m_dashingAction.Add(pi);
			m_dashingAction.Add(m_pathPreviewerTrail.GenerateHideTrailTail(0.1f));
			m_dashingAction.Execute();
			// Resets the sweep origin so the first dash frame only checks movement from here.
			m_lastPos = transform.position;

			// Switching the trail material marks the line as live during the dash.
			m_pathPreviewerTrail.SetMaterial(pathPreviewMaterialActive);
		}

		void ProcessDashing()
		{
			if(!m_dashingAction.IsActive())
			{
				Die(null, -1, DieCause.Unknown);
			}
		}

		void CastRays(Vector3 rayDir, float distance)
		{
			// No layer mask is used: every collider along the segment is returned, and
			// ProcessCollision acts only on those tagged as players.
			RaycastHit[] raycastHits = Physics.RaycastAll(m_lastPos, rayDir, distance);
			for(int i=0; i<raycastHits.Length; i++)
			{
				ProcessCollision(raycastHits[i].collider, raycastHits[i].point);
			}
		}

		void ProcessCollision(Collider collider, Vector3 collisionPoint)
		{
			if (collider.CompareTag(PlayerStats.playerTag))
			{
				m_currentTarget = collider.GetComponent(typeof(PlayerStats)) as PlayerStats;
				(m_currentTarget.GetComponent(typeof(DieAndRespawn)) as DieAndRespawn).Die(m_currentTarget, PlayerStats.KillCause.Attack);
			}
		}

		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
			// Ignored while hiding or already dying, so the death sequence starts at most once per
			// life.
			if(m_hideAction.IsActive()) return;
			if(m_state == State.Dying) return;
			
			base.Die(player, attackID, DieCause.Unknown);

			m_state = State.Dying;
			m_dashingAction.Stop();
			m_pathPreviewAction.Stop();

			Vector3 origin = transform.position;
			// Without a killer the chunks burst from the javelin itself with no force. With a
			// killer they burst from the killer's position with force 5.
			float force = 0f;
			if(player != null)
			{
				origin = player.transform.position;
				force = 5f;
			}

			m_dyingAction.Clear();
			m_dyingAction.Add(m_pathPreviewerTrail.GenerateHideTrailTail(0.1f));
			m_dyingAction.Add(EnemyExplosionAction(origin, force));
			m_dyingAction.Add(new ActivateRenderer(GetComponent<Renderer>(), false));
			m_dyingAction.Execute();
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			GetComponent<Renderer>().material.color = color;
			// The idle preview uses the enemy colour at 0.2 alpha, and the active dash line uses
			// it at full strength.
			pathPreviewMaterial.color = new Color(color.r, color.g, color.b, 0.2f);
			pathPreviewMaterialActive.color = color;
			m_pathPreviewerTrail.SetMaterialColor(pathPreviewMaterial.color);
		}

		public override void Remove()
		{
			base.Remove();
			InstancePoolManager<Javelin>.Get().AddInstanceToPool(this);
		}
	}
}
