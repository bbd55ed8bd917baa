/*
 * Runs an enemy that appears, aims a dashed preview line along its local up axis at the nearest
 * player, then dashes to the first wall or platform on that line and explodes. Inside a short
 * damage window the explosion hits players and kills enemies. DoUpdate steps a state machine from
 * Appearing through Seeking, AboutToTravel, Travelling and Exploding to Off, and most states wait
 * for m_actionAnimation to finish before moving on. The preview is drawn either with pooled
 * Quadrilateral objects or, when geometry shaders are available, with one generated mesh fed by
 * UpdateGeometryQuads. GetNumPrevQuadsNeeded raycasts and stores m_lastRaycastHit, which later
 * sets the dash target, its duration and the explosion particle normal. Remove returns the
 * instance to a pool, and Reset prepares it for reuse.
 */
using UnityEngine;
using lemon;
using lemon.graphic;

namespace flatHeroes
{

	public class Targeter: Enemy
	{

		private float m_seekTime = 1.0f; // in seconds
		/// <summary>
		/// Used as the Lerp fraction per second in SeekPlayer: at 60 fps, 3/60 = 0.05 of the
		/// remaining angle is turned each frame.
		/// </summary>
		private float m_seekFactor = 3;
		/// <summary>
		/// The dash lasts hit distance / speed, so a wall 20 units away takes 0.5 s, or about 0.59
		/// s for a quick targeter, which uses 0.85 of this speed (34).
		/// </summary>
		private float m_travelSpeed = 40.0f;
		private float m_previewWidth = 0.012f;
		/// <summary>
		/// One bar period along the line is (spacing + sub length) * 2 = 0.26 units. A spaced bar
		/// is 0.08 long and a solid bar is 0.13.
		/// </summary>
		private float m_previewSubLength = 0.08f;
		private float m_previewSubSpacing = 0.05f;

		private float m_defaultRadius = 0.1f;
		private float m_explosionRadius = 1.0f;
		/// <summary>
		/// The damage window stays open for 70% of this, which is 0.21 s.
		/// </summary>
		private float m_explosionTime = 0.3f;
		private float m_pushForce = 2.0f;

		/// <summary>
		/// With a 0.26 period, the pooled quads cover lines up to about 33 units long, and loops
		/// stop at this cap.
		/// </summary>
		private int m_maxPrevQuads = 128;

		/// <summary>
		/// Cleared in OnSpawn, so BeQuickTargeter only has an effect when called after spawning.
		/// </summary>
		private bool m_quickTargeter;
		/// <summary>
		/// Stored as bit masks (1 &lt;&lt; layer) so the two can be OR'd into the raycast mask.
		/// </summary>
		private int m_wallLayer;
		private int m_platformLayer;

		private ActionList m_actionAnimation = new ActionList();
		/// <summary>
		/// OnTriggerStay deals damage only while this wait is active.
		/// </summary>
		private WaitAction m_damageWindow = new WaitAction(0);

		private Circle m_circle;
		private SphereCollider m_sphereCollider;
		/// <summary>
		/// Overwritten by every GetNumPrevQuadsNeeded call, so it holds the hit from the latest
		/// preview update when the dash and explosion read it.
		/// </summary>
		private RaycastHit m_lastRaycastHit;
		/// <summary>
		/// Position from the previous frame, used to measure the actual speed for the stretch
		/// effect while travelling.
		/// </summary>
		private Vector3 m_lastPosition;

		private Quadrilateral[] m_previewQuads;
		/// <summary>
		/// Number of quads activated last time (ceil of the bar count). It can exceed
		/// m_maxPrevQuads, which is why every loop also checks the cap.
		/// </summary>
		private int m_usedPrevQuads;

		private GeometryMeshData m_seekLinesDrawData;
		private GameObject m_seekLinesObject;
		private Renderer m_seekLinesRenderer;

		private PlayerStats m_currentTarget;
		private float m_timer;

		private VolumeInterpolation m_duckVolume;
		private PlayerChunkExplosionReaction m_playerExplosionReaction;
		private PlayerChunkExplosionReaction m_diePlayersChunkExplosionReaction;

		private ScaleInterpolation m_scaleCircleToOne;
		private ActionParallelList m_genericParallelList;

		private ActionParallelList m_showPreview;
		private ActionParallelList m_explosionList;
		private ShakeCameraAction m_shakeCameraAction;

		private LemonObject.ColorObjectInterpolation m_colorToDanger;
		private LemonObject.ColorObjectInterpolation m_colorToEnemy;
		private DelayedAction m_delayedColorToEnemyAction;
		private ScalePreviewQuadsAction m_scalePreviewQuadsAction;

		private Vector3 m_targetOffset = new Vector3(0,0,0);

		private State m_currentState;
		private enum State
		{
			Appearing,
			Seeking,
			AboutToTravel,
			Travelling,
			Exploding,
			Off
		}

		public Targeter()
		{}

		/// <summary>
		/// Builds the child circle, then either the quad pool or the generated seek-line mesh (only
		/// one of the two exists, chosen by the same geometryShadersAvailable flag), then the
		/// reusable actions, and finally calls base.Init.
		/// </summary>
		public override void Init()
		{
			m_wallLayer = (1 << LayerMask.NameToLayer("WallLayer"));
			m_platformLayer = (1 << LayerMask.NameToLayer("PlatformLayer"));
			Shader transparentShader = Shader.Find("Transparent/Diffuse");

			m_circle = Circle.GenerateGameObject();
			m_circle.name = "targeter centre";
			m_circle.transform.parent = transform;
			m_circle.transform.localPosition = Vector3.zero;
			m_circle.transform.localRotation = Quaternion.identity;
			m_circle.numSegments = 64;
			m_circle.outRadius = m_defaultRadius;
			m_circle.inRadius = 0;
			m_circle.space = 0;
			m_circle.Init();

			if(!GeneratedGeometriesManager.geometryShadersAvailable)
			{
				m_previewQuads = new Quadrilateral[m_maxPrevQuads];

				for(int i = 0; i < m_maxPrevQuads; i ++)
				{
					Quadrilateral newPrevQuad = Quadrilateral.GenerateGameObject();
					newPrevQuad.name = "targeter previewQuad";
					newPrevQuad.transform.parent = transform;
					newPrevQuad.transform.localPosition = Vector3.forward * 0.001f;
					newPrevQuad.transform.localRotation = Quaternion.identity;
					newPrevQuad.GetComponent<Renderer>().material.shader = transparentShader;

					m_previewQuads[i] = newPrevQuad;
				}
			}

			m_usedPrevQuads = 0;

			// Its target is later set to the seek sound, and it runs as part of the hide action,
			// so hiding the targeter also fades that sound.
			m_duckVolume = new VolumeInterpolation(
				null,
				0.0f,
				0.01f*12,
				Ease.Linear
				);

			m_playerExplosionReaction = new PlayerChunkExplosionReaction(null, Vector3.zero, 10, m_explosionRadius);
			m_diePlayersChunkExplosionReaction = new PlayerChunkExplosionReaction(Vector3.zero, 4, m_explosionRadius*5);
			m_diePlayersChunkExplosionReaction.explosionFallOff = PlayerChunkExplosionReaction.ExplosionFallOff.Linear;

			if(GeneratedGeometriesManager.geometryShadersAvailable)
			{
				m_seekLinesDrawData = new GeometryMeshData(GeneratedGeometryObject.Type.TargeterSeekLines, 200);
				m_seekLinesObject = new GameObject("Generated Geometry: targeter preview Object");
				MeshFilter seekLinesMeshFilter = m_seekLinesObject.AddComponent<MeshFilter>();
				m_seekLinesRenderer = m_seekLinesObject.AddComponent<MeshRenderer>();
				m_seekLinesRenderer.material = new Material(ShaderUtilsFlatHeroes.targeterSeekLines);
				seekLinesMeshFilter.mesh = m_seekLinesDrawData.mesh;
				m_seekLinesObject.transform.SetParentAndReset(transform);
			}

			// Starting from the current value lets it grow from the 0.01 scale that ResetCircle
			// leaves behind.
			m_scaleCircleToOne = new ScaleInterpolation(m_circle.transform, Vector3.one, 0.15f, Ease.OutBack);
			m_scaleCircleToOne.useCurrentValueAsStart = true;

			m_genericParallelList = new ActionParallelList(2);

			m_showPreview = new ActionParallelList();
			m_scalePreviewQuadsAction = new ScalePreviewQuadsAction(this, 0.0f, 0.5f, 0.0f, Ease.OutBack);

			m_explosionList = new ActionParallelList();
			m_shakeCameraAction = new ShakeCameraAction(0.2f, 15, 0.1f);

			// Both colour interpolations start as black. TriggerExplosion sets their end colours
			// from the palette in use at that moment.
			m_colorToDanger = new LemonObject.ColorObjectInterpolation (m_circle, Color.black, 0.03f, Ease.Explosion);
			m_colorToDanger.useCurrentValueAsStart = true;
			m_colorToEnemy = new LemonObject.ColorObjectInterpolation (m_circle, Color.black, 0.03f, Ease.Explosion);
			m_colorToEnemy.useCurrentValueAsStart = true;
			m_delayedColorToEnemyAction = new DelayedAction(m_colorToEnemy, 0.1f);

			base.Init ();
		}

		/// <summary>
		/// Restores the circle geometry that the explosion's Expand changed, and shrinks the circle
		/// to 0.01 so the appear animation can grow it back to one.
		/// </summary>
		private void ResetCircle()
		{
			m_circle.outRadius = m_defaultRadius;
			m_circle.inRadius = 0;
			m_circle.space = 0;
			m_circle.Init();
			m_circle.transform.localScale = Vector3.one*0.01f;
		}

		protected override Action GetAppearSoundAction ()
		{
			return new SoundLibrary.PlaySoundAction (SoundLibrary.EffectList.TargeterAppear, gameObject);
		}
		
		public override void Reset()
		{
			// m_circle and the preview objects exist only after Init, hence the null checks below.
			base.Reset();

			if(m_circle != null)
				ResetCircle();

			m_currentState = State.Appearing;

			if(!GeneratedGeometriesManager.geometryShadersAvailable)
			{
				if(m_previewQuads != null)
				{
					for(int i = 0; i < m_maxPrevQuads; i ++)
					{
						// Each quad is reset to a shifted unit square with the bar width and
						// near-zero length, then hidden.
						m_previewQuads[i].SetShapeSquare(1.0f);
						m_previewQuads[i].AddOffset(Vector3.up*1.0f);
						m_previewQuads[i].transform.localScale = new Vector3(m_previewWidth, 0.001f, 0.001f);
						m_previewQuads[i].gameObject.SetActive(false);
					}
					m_usedPrevQuads = 0;
				}
			}
			else
			{
				m_seekLinesDrawData.UploadMeshData();
			}

			m_sphereCollider = GetComponent<SphereCollider>();
			// A zero radius keeps the trigger from overlapping anything until launch, when it is
			// set to 95% of the circle radius.
			m_sphereCollider.radius = 0;

			if(m_circle != null)
				SetColor(m_enemyManager.palette.enemy);

			m_actionAnimation.Stop();
		}

		public override bool OnSpawn(float spawnedWithDelay)
		{
			m_quickTargeter = false;
			return base.OnSpawn(spawnedWithDelay);
		}

		public void BeQuickTargeter()
		{
			m_quickTargeter = true;
		}

		public override void Freeze()
		{
			m_actionAnimation.Stop();
			base.Freeze();
		}

		/// <summary>
		/// Called from outside once per frame. It does nothing while the hide action runs or while
		/// frozen.
		/// </summary>
		public void DoUpdate()
		{
			BasicUpdate();
			if(m_hideAction.IsActive() || m_fronzen)
				return;
			
			switch(m_currentState)
			{
			case State.Appearing:

				m_currentTarget = FindClosestPlayer();
				// During a replay the targeter leaves Appearing even when no player is found.
				bool dieReplayIsPlaying =  replayableEnemy != null ? replayableEnemy.IsReplayingForTargeterHack() : false;

				if(m_currentTarget != null || dieReplayIsPlaying)
				{
					if(m_circle != null)
					{
						if(m_currentTarget != null && !m_quickTargeter)
						{
							// LookRotation with Vector3.forward and this direction as up turns the
							// local up axis toward the target in the XY plane. A quick targeter
							// keeps the rotation it spawned with.
							transform.rotation = Quaternion.LookRotation(Vector3.forward, (m_currentTarget.transform.position+m_targetOffset - transform.position).normalized);
						}
						
						m_actionAnimation.Stop();
						m_actionAnimation.Clear();

						// A normal targeter plays anticipation, scale-in and the spaced preview
						// one after another, with the preview spread over 0.15 s. A quick one
						// scales in and shows the preview together over 0.05 s.
						if(!m_quickTargeter)
						{
							m_scaleCircleToOne.time = 0.15f;
							m_actionAnimation.Add(GetAnticipationAction());
							m_actionAnimation.Add(m_scaleCircleToOne);
							m_actionAnimation.Add(GenerateShowPreview(true, 7.0f*0.001f, 0.15f));
						}
						else
						{
							m_genericParallelList.Clear();
							m_scaleCircleToOne.time = 0.05f;
							m_genericParallelList.Add(m_scaleCircleToOne);
							m_genericParallelList.Add(GenerateShowPreview(true, 7.0f*0.001f, 0.05f));
							m_actionAnimation.Add(m_genericParallelList);
						}

						m_actionAnimation.Execute();
						m_currentState = State.Seeking;
						m_duckVolume.target = m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.TargeterSeek, gameObject);
						m_timer = 0;
					}
				}
				break;
			case State.Seeking:
				// Seeking only starts once the appear animation has finished.
				if(!m_actionAnimation.isActive)
				{
					// While replaying, the rotation comes from the replay, so only the preview is
					// refreshed.
					if(replayableEnemy != null && replayableEnemy.IsReplayingForTargeterHack())
					{
						UpdatePrevQuads (true);
					}
					else
					{
						if(!m_quickTargeter)
							SeekPlayer();

						m_timer += Time.deltaTime;
						// A quick targeter skips aiming and gets ready on the first frame after
						// the appear animation.
						if(m_timer >= m_seekTime || m_quickTargeter)
						{
							GetReadyToTravel();
						}
					}
				}
				break;
			case State.AboutToTravel:
				if(!m_actionAnimation.isActive)
				{
					// The start position is captured so the first travelling frame measures a real
					// displacement.
					m_lastPosition = transform.position; 
					m_actionAnimation.Stop();
					m_actionAnimation.Clear();
					m_actionAnimation.Add(GenerateTravelAction());
					m_actionAnimation.Execute();

					m_currentState = State.Travelling;
					m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.TargeterLaunch, gameObject);
					m_sphereCollider.radius = m_circle.outRadius*0.95f;
				}
				break;
			case State.Travelling:
				if(m_actionAnimation.isActive || (replayableEnemy != null && replayableEnemy.IsReplayingForTargeterHack()))
				{
					float dt = Time.deltaTime;
					// Skips the speed estimate on near-zero frame times. As an example, 40 units/s
					// gives p = 0.12 and scale (0.904, 1.12, 1), which stretches the circle along
					// its direction of travel.
					if(dt > 0.001f)
					{
						float speed = (transform.position - m_lastPosition).magnitude/Time.deltaTime;
						float p = speed*0.003f;
						m_circle.transform.localScale = new Vector3(1.0f - p*0.8f, 1.0f + p, 1.0f);
					}
					m_lastPosition = transform.position;
					// The raycast starts from the current position, so the preview shortens as the
					// targeter closes in.
					UpdatePrevQuads (false);
				}
				else
				{
					TriggerExplosion();
				}
				break;
			case State.Exploding:
				// The trigger radius follows the expanding circle every frame.
				m_sphereCollider.radius = m_circle.outRadius*0.95f;
				if(!m_actionAnimation.isActive)
				{
					// Calls base.Die directly because this class overrides Die with an empty body.
					// Remove then pools the instance, and Off stops further updates.
					base.Die(null, -1, Enemy.DieCause.Unknown);
					Remove();
					m_currentState = State.Off;
				}
				break;
			}
		}

		/// <summary>
		/// While exploding with the damage window open, living players are hit and pushed by a
		/// chunk reaction (not during a replay), and enemies are killed with an impact from the
		/// centre. While travelling, slow players touching it are shoved aside.
		/// </summary>
		private void OnTriggerStay(Collider other)
		{
			if(m_hideAction.IsActive())
				return;

			bool dieReplayIsPlaying =  replayableEnemy != null ? replayableEnemy.IsReplaying() : false;

			if (m_currentState == State.Exploding && m_damageWindow.isActive) {
				if (other.CompareTag (PlayerStats.playerTag)) {
					if(!dieReplayIsPlaying)
					{
						PlayerStats p = (PlayerStats)other.GetComponent (typeof(PlayerStats));
						if (p.IsAlive ()) {
							p.Hit(PlayerStats.KillCause.Enemy);
							m_playerExplosionReaction.targetPlayer = p;
							m_playerExplosionReaction.origin = transform.position;
							m_playerExplosionReaction.Execute();
						}
					}
				} else if(other.CompareTag(Enemy.enemyTag)) {
					Enemy enemy = other.GetComponent(typeof(Enemy)) as Enemy;
					if(enemy != null)
					{
						enemy.dieImpact = Vector3.zero;
						enemy.dieImpactOrigin = transform.position;
						enemy.dieImpactPower = 20.0f;
						enemy.Die(null, -1, Enemy.DieCause.Unknown);
					}
					
				}
			} else if (m_currentState == State.Travelling && other.CompareTag (PlayerStats.playerTag)) {
				Rigidbody playerRigidbody = other.gameObject.GetComponent<Rigidbody>();

				// Only players slower than about 0.71 units/s (squared speed 0.5) are pushed, with
				// an instant velocity change of 2 along the targeter's up axis.
				if(playerRigidbody.velocity.sqrMagnitude < 0.5f)
				{
					playerRigidbody.AddForce(transform.up*m_pushForce, ForceMode.VelocityChange);
				}
			}
		}

		private void SeekPlayer()
		{
			if(replayableEnemy != null && replayableEnemy.IsReplayingForTargeterHack())
				return;

			// Picks a new target when the current one is missing or dead. If no player is found,
			// only the preview is updated.
			if(m_currentTarget == null || !m_currentTarget.IsAlive())
			{
				m_currentTarget = FindClosestPlayer();
			}
			if(m_currentTarget != null)
			{
				Quaternion targeterRotation = Quaternion.LookRotation(Vector3.forward, ((m_currentTarget.transform.position+m_targetOffset) - transform.position).normalized);
				transform.rotation = Quaternion.Lerp(transform.rotation, targeterRotation, Time.deltaTime*m_seekFactor);
			}

			UpdatePrevQuads(true);
		}

		private Vector3 GetExplodeImpact(Vector3 point)
		{
			return (point - transform.position).normalized*10;
		}

		/// <summary>
		/// Records the moment for replay, redraws the preview as solid, wider bars over 0.1 s, and
		/// for a quick targeter adds a 0.25 s wait before AboutToTravel can launch.
		/// </summary>
		public void GetReadyToTravel()
		{
			if(replayableEnemy != null)
			{
				ReplayableTargeter replayableTargeter = replayableEnemy as ReplayableTargeter;
				replayableTargeter.RegisterGetReadyToTravel();
			}

			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			m_actionAnimation.Add(GenerateShowPreview(false, 5.0f*0.001f, 0.1f));

			if(m_quickTargeter)
			{
				m_actionAnimation.Add(new WaitAction(0.25f));
			}

			m_actionAnimation.Execute();
			m_currentState = State.AboutToTravel;
			m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.TargeterTargeted, gameObject);
		}

		/// <summary>
		/// Records the explosion for replay, clears the preview, and starts the damage window, the
		/// expand and colour animation, particles, the platform nudge and the camera shake.
		/// </summary>
		public void TriggerExplosion()
		{
			if(replayableEnemy != null)
			{
				ReplayableTargeter replayableTargeter = replayableEnemy as ReplayableTargeter;
				replayableTargeter.RegisterExplosion();
			}


			// Undoes the travel stretch before the expand animation scales the circle.
			m_circle.transform.localScale = Vector3.one;

			if(!GeneratedGeometriesManager.geometryShadersAvailable)
			{
				for(int i = 0; i < m_maxPrevQuads; i ++)
				{
					m_previewQuads[i].gameObject.SetActive(false);
				}
				m_usedPrevQuads = 0;
			}
			else
			{
				m_seekLinesDrawData.UploadMeshData();
			}
			
			m_currentState = State.Exploding;
			m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.TargeterExplode, gameObject);
			m_diePlayersChunkExplosionReaction.origin = transform.position;
			m_diePlayersChunkExplosionReaction.Execute();
			m_damageWindow.Stop();
			m_damageWindow.Set(m_explosionTime*0.7f);
			m_damageWindow.Execute();

			m_colorToEnemy.end = StyleManager.currentPalette.enemy;
			m_colorToDanger.end = StyleManager.currentPalette.attack;

			m_explosionList.Clear();
			m_explosionList.Add(m_circle.Expand(m_explosionRadius, m_explosionTime, 1.5f, 0.15f, Ease.Explosion));
			m_explosionList.Add(m_colorToEnemy);
			m_explosionList.Add(m_delayedColorToEnemyAction);

			m_actionAnimation.Stop();
			m_actionAnimation.Clear();
			m_actionAnimation.Add(m_explosionList);
			m_actionAnimation.Execute();
			
			ExplosionParticles exPart = InstancePoolManager<ExplosionParticles>.Get().GetInstance();
			exPart.Setup(transform.position, 1.0f, m_lastRaycastHit.normal, 20.0f, StyleManager.currentPalette.enemy);


			// A struck platform gets 1 unit/s added to its velocity along the targeter's up axis.
			if(m_lastRaycastHit.collider != null && m_lastRaycastHit.collider.CompareTag(Platform.platformTag))
			{
				m_lastRaycastHit.collider.GetComponent<Rigidbody>().velocity += transform.up*1.0f;
			}

			m_shakeCameraAction.Execute();
		}

		private Action GenerateTravelAction()
		{
			// During a replay, position comes from the replay, so an empty action lets the state
			// advance.
			if(replayableEnemy != null && replayableEnemy.IsReplayingForTargeterHack())
				return Action.dummy;

			ActionParallelList actionList = new ActionParallelList();
			float speed = m_travelSpeed;
			if(m_quickTargeter)
			{
				speed = m_travelSpeed*0.85f;
			}
			actionList.Add(new PositionInterpolation(transform, m_lastRaycastHit.point, m_lastRaycastHit.distance/speed, Ease.InSin));
			return actionList;
		}

		/// <summary>
		/// Returns the shared m_showPreview list, cleared and refilled on each call. Example: a 1.0
		/// hit distance gives 1/0.26 + 0.05 = 3.896 bars, so quads 0 to 3 are used; quad 3
		/// (ceil(2.896)) gets length factor 0.896, and quad i starts at (i/3.896) * totalTime.
		/// </summary>
		private Action GenerateShowPreview(bool withSapaces, float delayBetweenBars, float totalTime)
		{
			m_showPreview.Clear();

			float totalNumBars = GetNumPrevQuadsNeeded();
			
			float totalBarLength = (m_previewSubSpacing+m_previewSubLength)*2.0f;
			float barLength = m_previewSubLength;
			float barWidth = m_previewWidth;
			if(!withSapaces)
			{
				// Without spaces each bar fills its sub length plus spacing (0.13) and is 1.6
				// times wider (0.0192).
				barLength = m_previewSubLength+m_previewSubSpacing;
				barWidth = m_previewWidth*1.6f;
			}

			if(!GeneratedGeometriesManager.geometryShadersAvailable)
			{
				m_usedPrevQuads = Mathf.CeilToInt(totalNumBars);

				for(int i = 0; i < totalNumBars && i < m_maxPrevQuads; i ++)
				{
					m_previewQuads[i].gameObject.SetActive(true);
					m_previewQuads[i].transform.position = transform.position + transform.up*totalBarLength*i;

					float scaleFactor = 1.0f;
					if(i == Mathf.Ceil(totalNumBars-1))
					{
						scaleFactor = totalNumBars%1.0f;
					}

					float startTime = (i/totalNumBars)*totalTime;

					m_showPreview.AddWithDelay(new ScaleInterpolation(m_previewQuads[i].transform, new Vector3(barWidth, barLength*scaleFactor, 0.01f), 0.2f, Ease.OutBack), startTime);
				}
			}
			else
			{
				// Geometry path: animates the shared progress from 0 to 0.5 (spaced) or from 0.5
				// to 1 (solid), redrawing the mesh on every step.
				if(withSapaces)
				{
					m_showPreview.Add(new ScalePreviewQuadsAction(this, 0.0f, 0.5f, totalTime, Ease.OutBack));
				}
				else
				{
					m_showPreview.Add(new ScalePreviewQuadsAction(this, 0.5f, 1.0f, totalTime, Ease.OutBack));
				}
			}

			return m_showPreview;
		}

		/// <summary>
		/// Per-frame preview refresh. In quad mode it hides the quads left over when the line gets
		/// shorter, then resizes the rest without animation.
		/// </summary>
		private void UpdatePrevQuads(bool withSapaces)
		{
			if(!GeneratedGeometriesManager.geometryShadersAvailable)
			{
				float totalNumBars = GetNumPrevQuadsNeeded();

				float totalBarLength = (m_previewSubSpacing+m_previewSubLength)*2.0f;

				if(m_usedPrevQuads > Mathf.CeilToInt(totalNumBars))
				{
					for(int i = Mathf.CeilToInt(totalNumBars); i < m_usedPrevQuads && i < m_maxPrevQuads; i ++)
					{
						m_previewQuads[i].gameObject.SetActive(false);
					}
				}
				m_usedPrevQuads = Mathf.CeilToInt(totalNumBars);

				float barLength = m_previewSubLength;
				float barWidth = m_previewWidth;
				if(!withSapaces)
				{
					barLength = m_previewSubLength+m_previewSubSpacing;
					barWidth = m_previewWidth*1.6f;
				}
				for(int i = 0; i < totalNumBars && i < m_maxPrevQuads; i ++)
				{
					m_previewQuads[i].gameObject.SetActive(true);
					m_previewQuads[i].transform.position = transform.position + transform.up*totalBarLength*i;

					float scaleFactor = 1.0f;
					if(i == Mathf.Ceil(totalNumBars-1))
					{
						scaleFactor = totalNumBars%1.0f;
					}

					m_previewQuads[i].transform.localScale = new Vector3(barWidth, barLength*scaleFactor, 0.01f);
				}
			}
			else
			{
				float showProgress;
				// Matches the end values of the show animations: 0.5 for spaced bars while
				// seeking, 1 for solid bars while travelling.
				if(m_currentState == State.Travelling)
				{
					showProgress = 1.0f;
				}
				else
				{
					showProgress = 0.5f;
				}

				UpdateGeometryQuads(showProgress);
			}
		}

		/// <summary>
		/// Adds one point per bar: x is its distance along the line, y its progress, and z its
		/// length fraction (1 for full bars). The last point carries the fractional remainder.
		/// </summary>
		private void UpdateGeometryQuads(float showProgress)
		{
			float totalNumBars = GetNumPrevQuadsNeeded();
			
			float totalBarLength = (m_previewSubSpacing+m_previewSubLength)*2.0f;


			for(int i = 0; i < totalNumBars-1 && i < m_maxPrevQuads; i ++)
			{
				// Staggers the bars. At progress 0.25 the first bar gets 0.25 (0.3 clamped) and a
				// bar halfway along gets 0.2. Once progress reaches 0.5, bars up to the halfway
				// point are capped at 0.5.
				float progressIndividual = Mathf.Clamp((showProgress*1.2f-0.2f*(i/totalNumBars) ), 0.0f, showProgress);

				m_seekLinesDrawData.AddPositionValue(
					new Vector3(totalBarLength*i, progressIndividual, 1.0f)
					);
			}

			// For 3.896 bars the last point sits at bar index 3 with length fraction 3.896 + 0.1 -
			// 3 = 0.996.
			float last = Mathf.Floor (totalNumBars);
			m_seekLinesDrawData.AddPositionValue(
				new Vector3(totalBarLength*last, showProgress, totalNumBars+0.1f-last)
				);


			m_seekLinesDrawData.UploadMeshData();
		}

		/// <summary>
		/// Runs the base hide and the seek-sound fade in parallel.
		/// </summary>
		protected override Action SetupHideAction ()
		{
			ActionParallelList actionList = new ActionParallelList();

			actionList.Add (base.SetupHideAction());
			actionList.Add (m_duckVolume);

			return actionList;
		}

		/// <summary>
		/// A float interpolation that redraws the geometry preview with its current value on every
		/// step.
		/// </summary>
		private class ScalePreviewQuadsAction : FloatInterpolation
		{
			private Targeter m_target;

			public ScalePreviewQuadsAction(Targeter target, float start, float end, float time, Ease style) : base(start, end, time, style)
			{
				m_target = target;
			}

			protected override ActionStatus Step()
			{
				ActionStatus s = base.Step ();

				m_target.UpdateGeometryQuads(val);

				return s;
			}
		}

		/// <summary>
		/// Raycasts along the up axis against walls and platforms for up to 100000 units. It
		/// returns hit distance / 0.26 plus m_previewSubSpacing (0.05), or 0 on a miss, and always
		/// refreshes m_lastRaycastHit.
		/// </summary>
		private float GetNumPrevQuadsNeeded()
		{
			if(Physics.Raycast(transform.position, transform.up, out m_lastRaycastHit, 100000.0f, m_wallLayer|m_platformLayer))
			{
				float totalBarLength = (m_previewSubSpacing+m_previewSubLength)*2.0f;
				
				float totalNumBars = m_lastRaycastHit.distance/totalBarLength;
				return totalNumBars + m_previewSubSpacing;
			}

			return 0;
		}

		/// <summary>
		/// Scores 20 while the explosion can still deal damage.
		/// </summary>
		public override float GetAwesomeScore()
		{
			if(m_damageWindow.isActive)
				return 20.0f;

			return base.GetAwesomeScore();
		}

		/// <summary>
		/// Left empty so outside kills are ignored. The targeter only dies through its own
		/// explosion in DoUpdate.
		/// </summary>
		public override void Die(PlayerStats player, int attackID, DieCause dieCause)
		{
		}

		/// <summary>
		/// Pauses only the targeter's own animation list.
		/// </summary>
		public void Pause()
		{
			m_actionAnimation.Pause();
		}

		public void Resume()
		{
			m_actionAnimation.Resume();
		}

		/// <summary>
		/// Applies the colour to the circle, and to the preview quads at alpha 0.4.
		/// </summary>
		public override void SetColor(Color color)
		{
			if(m_circle == null)
				return;

			base.SetColor(color);
			m_circle.color = color;

			if(!GeneratedGeometriesManager.geometryShadersAvailable)
			{
				Color quadColor = new Color(color.r, color.g, color.b, 0.4f);
				for(int i = 0; i < m_maxPrevQuads; i ++)
				{
					m_previewQuads[i].color = quadColor;
				}
			}
		}

		/// <summary>
		/// After base removal, the instance goes back to the Targeter pool for reuse.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
			InstancePoolManager<Targeter>.Get().AddInstanceToPool(this);
		}
	}
}
