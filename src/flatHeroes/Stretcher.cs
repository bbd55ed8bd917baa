/*
 * Enemy that appears as a small square, measures the free space around it by raycasting against
 * walls and platforms, then stretches its body to fill that space, first horizontally and then
 * vertically. DoUpdate runs a state machine that goes Appearing, ReadyToStretch, Stretching,
 * Dying. Each state fills m_actionAnimation with pooled actions, and the next state only begins
 * once that sequence finishes. Each stretch shows a translucent preview quad first, then moves the
 * body quad, shakes the camera and pushes the platform rigidbodies the raycasts found. During the
 * attack window the trigger collider follows the body and hits players and other enemies inside
 * it, after which the quads fade and the object goes back to its instance pool.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;
using lemon.graphic;

namespace flatHeroes{
	public class Stretcher : Enemy{

		/// <summary>
		/// DoUpdate assigns these in the order Appearing, ReadyToStretch, Stretching, Dying.
		/// </summary>
		enum State{Appearing, ReadyToStretch, Stretching, Dying, Off};

		/// <summary>
		/// Delay of the vertical attack after the horizontal one. It is also part of the attack
		/// window's length, 0.2 + 0.4 + 0.2 = 0.8 s.
		/// </summary>
		private float m_waitTimeBetweenStrecthes = 0.4f;
		private float m_waitTimeAfterStretching = 0.2f;
		private float m_previewWaitTime = 0.8f;
		private float m_stretchTime = 0.2f;
		/// <summary>
		/// The code treats the full side of the square as 2 * m_initSize = 0.2. Collider size, rect
		/// size and stretch scale targets are all derived from that side.
		/// </summary>
		private float m_initSize = 0.1f;
		/// <summary>
		/// Spacing between the parallel rays in FindClosestObstacleDistance. A side of length L
		/// gets floor(L / 0.05) rays, for example about ten for 0.5.
		/// </summary>
		private float m_raycastDistance = 0.05f;

		/// <summary>
		/// Stored as bitmasks, not layer indices, so the two can be ORed together in
		/// Physics.Raycast.
		/// </summary>
		private int m_wallLayer;
		private int m_platformLayer;

		private BoxCollider c_boxCollider;
		private Quadrilateral c_quad;
		private Quadrilateral c_previewQuad;

		/// <summary>
		/// Rectangle in the stretcher's local right/up axes that the body grows to fill. Setting
		/// xMin/xMax/yMin/yMax moves its center as well as its size.
		/// </summary>
		private Rect m_rectLimits;
		private Action m_firstAttack;
		private Action m_finalAttack;

		private Action m_firstStretch;
		private Action m_finalStretch;

		private Transform m_stretcherTransform;
		private Transform m_quadTransform;

		private ActionList m_actionAnimation = new ActionList();
		/// <summary>
		/// Its duration is set on each attack. OnTriggerStay only deals damage while it is running.
		/// </summary>
		private WaitAction m_attackWindow = new WaitAction(0f);

		private float m_forceOnPlatforms = 1f;
		/// <summary>
		/// Rigidbodies found on each side by the last raycast. They are used as sets (the value is
		/// always true) and pushed by MovePlatformsOnX/Y.
		/// </summary>
		private Dictionary<Rigidbody, bool> m_leftRigidbodies = new Dictionary<Rigidbody, bool>(2);
		private Dictionary<Rigidbody, bool> m_rightRigidbodies = new Dictionary<Rigidbody, bool>(2);
		private Dictionary<Rigidbody, bool> m_upRigidbodies = new Dictionary<Rigidbody, bool>(2);
		private Dictionary<Rigidbody, bool> m_bottomRigidbodies = new Dictionary<Rigidbody, bool>(2);

		private DelegateAction m_movePlatformsOnXAction;
		private DelegateAction m_movePlatformsOnYAction;

		/// <summary>
		/// Single reused grow tween from the reset scale of 0.001 up to 1, over 4 * 0.2 = 0.8 s.
		/// </summary>
		private ScaleInterpolation m_scaleQuadToOne;


		//////////////////////////////////  POOLS


		private RoundListActionListPool m_actionListPool;
		private RoundListActionParallelListPool m_parallelListPool;
		private RoundListWaitActionPool m_waitActionPool;
		private RoundListDelayedActionPool m_delayedActionPool;
		private RoundListShakeCameraActionPool m_shakeCameraActionPool;
		private RoundListCallPlaySoundActionPool m_roundListCallPlaySoundActionPool;
		private RoundListPositionInterpolationPool m_positionInterpolationPool;
		private RoundListScaleInterpolationPool m_scaleInterpolationPool;
		private RoundListColorAlphaObjectInterpolationPool m_colorAlphaObjectInterpolationPool;





		State m_currentState;

		/// <summary>
		/// Body fade started by DoDieAnimation. AddGeometry reads its value as the body's alpha
		/// while it runs.
		/// </summary>
		LemonObject.ColorAlphaObjectInterpolation fadeOff;

		/// <summary>
		/// Builds the body and preview quads as children, adds the trigger collider, and creates
		/// the shared actions and pools. Reset and SetColor check the quads for null, so they also
		/// work if called before this.
		/// </summary>
		public override void Init(){
			// create quad -------------------
			m_wallLayer = 1 << LayerMask.NameToLayer("WallLayer");
			m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");

			Shader shader = Shader.Find("Transparent/Diffuse");

			m_stretcherTransform = transform;
			c_quad = Quadrilateral.GenerateGameObject();
			c_quad.name = "stretcher quad";

			m_quadTransform = c_quad.transform;
			m_quadTransform.parent = m_stretcherTransform;
			m_quadTransform.localPosition = Vector3.zero;
			m_quadTransform.localRotation = Quaternion.identity;

			c_quad.GetComponent<Renderer>().material.shader = shader;

			// create preview quad -------------------
			c_previewQuad = Quadrilateral.GenerateGameObject();
			c_previewQuad.name = "stretcher preview quad";
			c_previewQuad.transform.parent = transform;
			c_previewQuad.transform.localPosition = Vector3.zero;
			c_previewQuad.transform.localRotation = Quaternion.identity;
			c_previewQuad.GetComponent<Renderer>().material.shader = shader;


			c_boxCollider = gameObject.AddComponent<BoxCollider>();
			c_boxCollider.isTrigger = true;

			// When geometry shaders are available, the quad renderers stay hidden and AddGeometry
			// submits the shapes to the shared mesh data instead.
			if(GeneratedGeometriesManager.geometryShadersAvailable){
				m_quadTransform.GetComponent<Renderer>().enabled = false;
				c_previewQuad.GetComponent<Renderer>().enabled = false;
			}

			m_movePlatformsOnXAction = new DelegateAction(MovePlatformsOnX);
			m_movePlatformsOnYAction = new DelegateAction(MovePlatformsOnY);

			m_scaleQuadToOne = new ScaleInterpolation(m_quadTransform, Vector3.one, m_stretchTime * 4, Ease.OutBack);

			// Pool sizes match one full cycle. Parallel lists: 2 per GeneratePreviewAndStretchAnim
			// × 2 calls, plus 1 in ReadyToStretch and 1 in DoDieAnimation, gives 6. Delayed
			// actions: 2 × 2 + 2 = 6. Waits, sounds, position and scale tweens: 2 × 2 = 4 each.
			m_parallelListPool = new RoundListActionParallelListPool(4 * 2);
			m_actionListPool = new RoundListActionListPool(2);
			m_waitActionPool = new RoundListWaitActionPool(4);
			m_delayedActionPool = new RoundListDelayedActionPool(6);
			m_shakeCameraActionPool = new RoundListShakeCameraActionPool(2);
			m_roundListCallPlaySoundActionPool = new RoundListCallPlaySoundActionPool(4);
			m_positionInterpolationPool = new RoundListPositionInterpolationPool(4);
			m_scaleInterpolationPool = new RoundListScaleInterpolationPool(4);
			m_colorAlphaObjectInterpolationPool = new RoundListColorAlphaObjectInterpolationPool(2);

			base.Init();
		}



		/// <summary>
		/// Prepares a pooled instance for reuse. It goes back to Appearing, the quads shrink to
		/// 0.001 scale, and the collider and rect return to the 0.2 square.
		/// </summary>
		public override void Reset (){
			base.Reset();

			m_stretcherTransform = transform;
			m_currentState = State.Appearing;

			if(c_quad != null){
				m_quadTransform = c_quad.transform;
				c_quad.SetShapeSquare(m_initSize);

				m_quadTransform.localPosition = Vector3.zero;
				m_quadTransform.localScale = Vector3.one * 0.001f;
			}

			if(c_previewQuad != null){
				c_previewQuad.SetShapeSquare(m_initSize);

				c_previewQuad.transform.localPosition = Vector3.zero;
				c_previewQuad.transform.localScale = Vector3.one * 0.001f;
			}

			if(c_boxCollider != null){
				c_boxCollider.center = m_quadTransform.localPosition;
				// Collider size follows the quad scale times the 0.2 side, for example 0.001 * 0.2
				// at reset.
				c_boxCollider.size = m_quadTransform.localScale * (m_initSize * 2);
			}
			
			m_rectLimits.height = m_initSize * 2;
			m_rectLimits.width = m_initSize * 2;

			if(c_quad != null){
				SetColor(StyleManager.Get().GetEnemyColour());
			}

			// Stops any sequence left over from this instance's previous use.
			m_actionAnimation.Stop();
		}



		public override void Freeze (){
			// Stopped first so the tweens don't keep moving a frozen enemy.
			m_actionAnimation.Stop();
			base.Freeze ();
		}

		public override bool OnSpawn (float spawnedWithDelay){
			// The center is moved by the previous stretch's xMin/xMax/yMin/yMax, so it must return
			// to the origin before measuring again.
			m_rectLimits.center = Vector2.zero;
			m_rectLimits.height = m_initSize * 2;
			m_rectLimits.width = m_initSize * 2;

			return base.OnSpawn (spawnedWithDelay);
		}

		protected override Action GetAppearSoundAction (){
			return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.StrecherAppear, gameObject);
		}

		/// <summary>
		/// BasicUpdate always runs. The state machine and geometry are skipped while hiding or
		/// frozen.
		/// </summary>
		public void DoUpdate(){
			BasicUpdate();

			if(m_hideAction.IsActive() || m_fronzen){
				return;
			}

			switch(m_currentState){
			case State.Appearing:
				// Waits until Init has created the quad.
				if(c_quad == null){
					return;
				}

				m_actionAnimation.Stop();
				m_actionAnimation.Clear();

				m_actionAnimation.Add(GetAnticipationAction());
				m_actionAnimation.Add(m_scaleQuadToOne);

				m_actionAnimation.Execute();

				m_currentState = State.ReadyToStretch;
				break;
			case State.ReadyToStretch:
				// Measures only after the anticipation and grow sequence has finished.
				if(!m_actionAnimation.isActive){
					// World position of the rect center. On the first attack this is the
					// stretcher's own position.
					Vector3 explosionPoint = m_stretcherTransform.position + m_stretcherTransform.right * m_rectLimits.center.x + m_stretcherTransform.up * m_rectLimits.center.y;

					// Left
					m_rectLimits.xMin = -FindClosestObstacleDistance(explosionPoint, -m_stretcherTransform.right, m_rectLimits.height, ref m_leftRigidbodies);

					// Right
					m_rectLimits.xMax = FindClosestObstacleDistance(explosionPoint, m_stretcherTransform.right, m_rectLimits.height, ref m_rightRigidbodies);

					// Built right away so it captures the new width with the unchanged height.
					m_firstAttack = GeneratePreviewAndStretchAnim(0.8f, out m_firstStretch, m_movePlatformsOnXAction);


					// Recomputed because the center moved sideways. The vertical rays start from
					// the middle of the stretched rectangle and span its new width.
					explosionPoint = m_stretcherTransform.position + m_stretcherTransform.right * m_rectLimits.center.x + m_stretcherTransform.up * m_rectLimits.center.y;

					// Bottom
					m_rectLimits.yMin = -FindClosestObstacleDistance(explosionPoint, -m_stretcherTransform.up, m_rectLimits.width, ref m_bottomRigidbodies);

					// Up
					m_rectLimits.yMax = FindClosestObstacleDistance(explosionPoint, m_stretcherTransform.up, m_rectLimits.width, ref m_upRigidbodies);


					// Built after the vertical measurement, so it targets the full rectangle. Its
					// shake strength of 1.5 is larger than the first attack's 0.8.
					m_finalAttack = GeneratePreviewAndStretchAnim(1.5f, out m_finalStretch, m_movePlatformsOnYAction);

					// 0.2 + 0.4 + 0.2 = 0.8 s.
					m_attackWindow.Set(m_stretchTime + m_waitTimeBetweenStrecthes + m_waitTimeAfterStretching);

					ActionParallelList actions = m_parallelListPool.GetInstance();
					actions.Clear();
					actions.Add(m_firstAttack);
					// The vertical sequence starts 0.4 s after the horizontal one.
					actions.Add(m_delayedActionPool.GetInstance(m_finalAttack, m_waitTimeBetweenStrecthes));
					// The window opens after 0.2 + 0.8 = 1.0 s. That is when the horizontal
					// stretch begins if the sound calls take no time. It closes at 1.8 s, when the
					// vertical sequence's final wait ends.
					actions.Add(m_delayedActionPool.GetInstance(m_attackWindow, m_stretchTime + m_previewWaitTime));

					m_actionAnimation.Stop();
					m_actionAnimation.Clear();
					m_actionAnimation.Add(actions);
					m_actionAnimation.Execute();

					m_currentState = State.Stretching;
				}
				break;
			case State.Stretching:
				if(!m_actionAnimation.isActive){
					DoDieAnimation();

					m_currentState = State.Dying;
				}
				// While stretching, the trigger follows the body quad's position and scale every
				// frame.
				c_boxCollider.center = m_quadTransform.localPosition;
				c_boxCollider.size = m_quadTransform.localScale * (m_initSize * 2);

				break;
			case State.Dying:
				if(!m_actionAnimation.isActive){
					// Calls base.Die directly because this class's Die override is empty. This
					// path is the only way the stretcher dies.
					base.Die(null, -1, DieCause.Unknown);
					Remove();
				}
				break;
			}

			AddGeometry();

		}

		/// <summary>
		/// Submits the body and preview shapes to the shared geometry mesh data each frame, using
		/// the quad scale times 0.2 as their extents.
		/// </summary>
		private void AddGeometry(){
			if(GeneratedGeometriesManager.geometryShadersAvailable){
				float limitX = m_quadTransform.localScale.x * 0.2f;
				float limitY = m_quadTransform.localScale.y * 0.2f;

				float limitXprev = c_previewQuad.transform.localScale.x * 0.2f;
				float limitYprev = c_previewQuad.transform.localScale.y * 0.2f;

				float rot = transform.rotation.eulerAngles.z;

				// Swaps the extents unless the rotation is within 5 degrees of 0/360 or
				// approximately 180.
				if(rot > 5 && rot < 355 && !Mathf.Approximately(rot, 180)){
					float aux = limitX;
					limitX = limitY;
					limitY = aux;

					aux = limitXprev;
					limitXprev = limitYprev;
					limitYprev = aux;
				}
				float a = 1;
				// Alpha comes from the fade only while it is running, otherwise it is 1.
				if(fadeOff != null && fadeOff.isActive){
					a = fadeOff.val;
				}

				float min = Mathf.Min(limitX, limitY);

				// Skips the body while it is collapsed below this size. The fourth value scales
				// with the smaller extent.
				if(min > 0.0001f){
					float r = 0.035f * min;
					GeometryMeshData meshData = GeneratedGeometriesManager.Get().GetMeshData(GeneratedGeometryObject.Type.StretchersBody);
					meshData.AddPositionUV0UV1(m_quadTransform.position, limitX, limitY, r, a);
				}

				// The preview is no longer drawn once dying.
				if(m_currentState != State.Dying){
					float minPrev = Mathf.Min(limitXprev, limitYprev);

					float r2 = 0.035f * minPrev;
					GeometryMeshData meshDataPrev = GeneratedGeometriesManager.Get().GetMeshData(GeneratedGeometryObject.Type.StretchersAnticipation);
					meshDataPrev.AddPositionUV0UV1(c_previewQuad.transform.position, limitXprev, limitYprev, r2, 1f);					
				}


			}
		}

		/// <summary>
		/// Casts a row of parallel rays along direction, spread across length and centered on
		/// center, and returns the nearest hit distance. It also fills foundBodies with the
		/// rigidbodies hit at about that nearest distance.
		/// </summary>
		private float FindClosestObstacleDistance(Vector3 center, Vector3 direction, float length, ref Dictionary<Rigidbody, bool> foundBodies){
			foundBodies.Clear();

			float dist = Mathf.Infinity;

			int sections = Mathf.FloorToInt(length / m_raycastDistance);

			Vector3 perpendicular = Vector3.Cross (direction, Vector3.forward);

			// Moves back half the row's span. With 4 rays, the first starts 1.5 * 0.05 = 0.075 to
			// one side.
			Vector3 ray = center - perpendicular * (m_raycastDistance * (sections - 1) * 0.5f);

			for(int i = 0; i < sections; i ++){
				RaycastHit hit;

				// Limited to the current best plus 0.02. After the first hit, later rays only
				// report obstacles that are about as near or nearer.
				if(Physics.Raycast(ray, direction, out hit, dist + 0.02f, m_wallLayer | m_platformLayer)){
					float newDist = hit.distance;
					// A hit within 0.1 of the best counts as the same obstacle line and its body
					// is added. A hit at least 0.1 nearer becomes the new best and empties the
					// set.
					if(Mathf.Abs(newDist - dist) < 0.1f){
						Rigidbody body = hit.collider.GetComponent<Rigidbody>();
						if(body != null && foundBodies.ContainsKey(body) == false){
							foundBodies.Add(body, true);
						}
					}
					else{
						foundBodies.Clear();
					}
					dist = hit.distance;
				}

				ray += perpendicular * m_raycastDistance;
			}

			return dist;
		}

		/// <summary>
		/// Returns a push along whichever axis dominates the scaled offset from the stretcher, with
		/// a random magnitude of 110 to 140. For example, an offset of (2, -0.5) gives (1, 0, 0)
		/// times that length. Ties go to up/down.
		/// </summary>
		private Vector3 GetExplodeImpact(Vector3 point){
			Vector3 pointToCenter = point - transform.position;
			Vector3 scale = transform.lossyScale;

			pointToCenter = new Vector3(pointToCenter.x * scale.x, pointToCenter.y * scale.y, 0);

			float forceLength = Random.Range(110f, 140f);

			float x = Mathf.Sign(pointToCenter.x);
			float y = Mathf.Sign(pointToCenter.y);
			// Left - right
			if(Mathf.Abs (pointToCenter.x) > Mathf.Abs(pointToCenter.y)){
				return new Vector3(x, 0, 0) * forceLength;
			}
			// Up - Down
			else{
				return new Vector3(0, y, 0) * forceLength;
			}
		}


		/// <summary>
		/// Builds one attack sequence: ray sound, then the preview moves and scales to the rect, a
		/// preview wait, the expand sound, the body stretch with camera shake and platform push,
		/// and a final wait. Scale targets are rect size / 0.2, so a 4 × 0.2 rect gives (20, 1, 1).
		/// </summary>
		private Action GeneratePreviewAndStretchAnim(float shakeStrength, out Action attackAction, Action movePlatformsAction){
			ActionList actions = m_actionListPool.GetInstance();
			actions.Clear();

			Ease scaleEase = Ease.Explosion;
			PositionInterpolation scaleEffectPosition = m_positionInterpolationPool.GetInstance(c_previewQuad.transform, new Vector3(m_rectLimits.center.x, m_rectLimits.center.y), m_stretchTime, scaleEase);
			scaleEffectPosition.useLocalValues = true;
			// Starts from the transform's value when the tween starts. That way the vertical
			// attack continues from where the horizontal one left the quads.
			scaleEffectPosition.useCurrentValueAsStart = true;

			// Preview anim -----
			ScaleInterpolation scaleEffectScale = m_scaleInterpolationPool.GetInstance(c_previewQuad.transform, (1f / (m_initSize * 2) * new Vector3(m_rectLimits.width, m_rectLimits.height, 1)), m_stretchTime, scaleEase);
			scaleEffectScale.useCurrentValueAsStart = true;

			ActionParallelList scaleEffectActions = m_parallelListPool.GetInstance();
			scaleEffectActions.Clear();
			scaleEffectActions.Add(scaleEffectScale);
			scaleEffectActions.Add(scaleEffectPosition);

			// Attack anim

			Ease attackEase = Ease.InBackSuperSuperLight;
			PositionInterpolation attackPosition = m_positionInterpolationPool.GetInstance(m_quadTransform, new Vector3(m_rectLimits.center.x, m_rectLimits.center.y), m_stretchTime, attackEase);
			attackPosition.useLocalValues = true;
			attackPosition.useCurrentValueAsStart = true;
			attackAction = attackPosition;

			ScaleInterpolation attackScale = m_scaleInterpolationPool.GetInstance(m_quadTransform, (1f / (m_initSize * 2) * new Vector3(m_rectLimits.width, m_rectLimits.height, 1)), m_stretchTime, attackEase);
			attackScale.useCurrentValueAsStart = true;

			ActionParallelList attackActions = m_parallelListPool.GetInstance();
			attackActions.Clear();
			attackActions.Add(attackScale);
			attackActions.Add(attackPosition);
			// The shake fires 0.05 s before the stretch ends, with strength 0.1 × 0.8 = 0.08
			// horizontally or 0.15 vertically.
			attackActions.Add(m_delayedActionPool.GetInstance(m_shakeCameraActionPool.GetInstance(0.1f * shakeStrength, 10, 0.02f), m_stretchTime - 0.05f));
			// Pushes the platforms just as the stretch finishes, using the body sets filled by the
			// matching raycasts.
			attackActions.Add(m_delayedActionPool.GetInstance(movePlatformsAction, m_stretchTime));

			actions.Add(m_roundListCallPlaySoundActionPool.GetInstance(m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.StrecherRay, gameObject));
			actions.Add(scaleEffectActions);
			actions.Add(m_waitActionPool.GetInstance(m_previewWaitTime));
			actions.Add(m_roundListCallPlaySoundActionPool.GetInstance(m_gameManagersSet.soundEffectPlayer, SoundLibrary.EffectList.StrecherExpand, gameObject));
			actions.Add(attackActions);

			actions.Add(m_waitActionPool.GetInstance(m_waitTimeAfterStretching));

			return actions;
		}

		/// <summary>
		/// The body fades over 0.55 s and the preview almost at once. The Dying state waits for
		/// this before removing the object.
		/// </summary>
		private void DoDieAnimation(){
			m_actionAnimation.Stop();
			m_actionAnimation.Clear();

			ActionParallelList parallelActions = m_parallelListPool.GetInstance();
			parallelActions.Clear();
			fadeOff = m_colorAlphaObjectInterpolationPool.GetInstance(c_quad, 0f, 0.55f, Ease.OutCubic);
			parallelActions.Add(fadeOff);
			parallelActions.Add(m_colorAlphaObjectInterpolationPool.GetInstance(c_previewQuad, 0.0f, 0.01f, Ease.OutCubic));

			m_actionAnimation.Add(parallelActions);
			m_actionAnimation.Execute();
		}

		private void OnTriggerStay(Collider other) {
			// Nothing is hit outside the attack window, even while stretching.
			if(m_currentState == State.Stretching && m_attackWindow.isActive){
				if(other.CompareTag(PlayerStats.playerTag)){
					PlayerStats player = (other.GetComponent(typeof(PlayerStats)) as PlayerStats);
					if(player.IsAlive()){
						player.Hit(PlayerStats.KillCause.Enemy);
						GameObject[] chunks = player.c_dieAndRespawn.chunks;
						for(int i = 0; i < chunks.Length; i ++){
							Rigidbody rigidbody = chunks[i].GetComponent<Rigidbody>();
							Vector3 direction = rigidbody.transform.position - transform.position;
							// Pushes each of the player's chunks directly away from the
							// stretcher's center at 5 units.
							rigidbody.velocity += direction.normalized * 5;
						}
					}
				}
				else if(other.CompareTag(Enemy.enemyTag)){
					Enemy enemy = (other.GetComponent(typeof(Enemy)) as Enemy);
					// SuperBomb enemies are left untouched. Other enemies die with a dominant-axis
					// push and zero impact power.
					if(enemy != null && !(enemy is SuperBomb)){
						enemy.dieImpact = GetExplodeImpact(enemy.transform.position);
						enemy.dieImpactOrigin = transform.position;
						enemy.dieImpactPower = 0f;
						enemy.Die(null, -1, DieCause.Enemy);
					}
				}
			}
		}

		/// <summary>
		/// Empty, so outside kills have no effect. DoUpdate calls base.Die itself.
		/// </summary>
		public override void Die (PlayerStats player, int attackID, DieCause dieCause){
		}

		public override void SetColor(Color color) {
			// Returns before Init has created the quads, and in that case base.SetColor is skipped
			// as well.
			if(c_quad == null){
				return;
			}
			base.SetColor (color);

			c_quad.color = color;
			// The preview uses the same hue at alpha 0.15.
			c_previewQuad.color = new Color(color.r, color.g, color.b, 0.15f);
		}

		public override void Remove(){
			m_actionAnimation.Stop();
			base.Remove();

			// Returns the instance for reuse. Reset prepares it again.
			InstancePoolManager<Stretcher>.Get().AddInstanceToPool(this);
		}

		/// <summary>
		/// Scores higher while the stretcher is about to attack or attacking.
		/// </summary>
		public override float GetAwesomeScore(){
			switch(m_currentState){
			case State.ReadyToStretch:
				return 3f;
			case State.Stretching:
				return 5f;
			default:
				return base.GetAwesomeScore();
			}
		}

		/// <summary>
		/// Adds m_forceOnPlatforms to the velocity of each body found on the left, pointing left,
		/// and to each body on the right, pointing right.
		/// </summary>
		private void MovePlatformsOnX(){
			Vector3 force = -transform.right;

			foreach(KeyValuePair<Rigidbody, bool> entry in m_leftRigidbodies){
				entry.Key.velocity += force * m_forceOnPlatforms;
			}

			force = transform.right;

			foreach(KeyValuePair<Rigidbody, bool> entry in m_rightRigidbodies){
				entry.Key.velocity += force * m_forceOnPlatforms;
			}
		}

		/// <summary>
		/// Same as MovePlatformsOnX, using the bottom and up sets along the stretcher's up axis.
		/// </summary>
		private void MovePlatformsOnY(){
			Vector3 force = -transform.up;

			foreach(KeyValuePair<Rigidbody, bool> entry in m_bottomRigidbodies){
				entry.Key.velocity += force * m_forceOnPlatforms;
			}

			force = transform.up;

			foreach(KeyValuePair<Rigidbody, bool> entry in m_upRigidbodies){
				entry.Key.velocity += force * m_forceOnPlatforms;
			}
		}
	}
}
