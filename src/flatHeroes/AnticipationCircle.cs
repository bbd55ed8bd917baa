/*
 * Pooled warning marker placed at a transform for a set time. Init builds one of two pooling
 * chains, depending on geometry shader support. Without it, the Circle child scales in, fades in,
 * waits and scales out. With it, the circle renderer is disabled and only a timed wait runs. Both
 * chains copy a position, reparent the object and end by returning the instance to the pool.
 * ShowAnticipationAction takes a pooled instance, points its copy and parent actions at the
 * requested targets, and runs its m_anticipationAction, which pairs a wait of anticipationDuration
 * with an ExecuteAction of the pooling chain.
 */
using UnityEngine;
using lemon;
using lemon.graphic;

namespace flatHeroes
{
	public class AnticipationCircle : LemonObject
	{
		public Circle m_anticipationCircle;
		ActionParallelList m_anticipationAction;

		private const float anticipationExtraStayTime = 0.08f;

		private CopyPositionAction m_copyPositionAction;
		private SetParentAction m_setAnticipationCircleParent;

		public static float anticipationDuration = 0.9f;

		private WaitAction m_durationAction;

		private void Awake()
		{
			Init();
		}

		private void Init()
		{
			var addAnticipationCircle2PoolAction = new ActionList();

			if (!GeneratedGeometriesManager.geometryShadersAvailable)
			{
				m_anticipationCircle.name = "anticipation circle";
				m_anticipationCircle.inRadius = 0;
				m_anticipationCircle.outRadius = 0.07f;
				m_anticipationCircle.Init();
				m_anticipationCircle.transform.localScale = Vector3.zero;

				m_anticipationCircle.material.shader = ShaderUtils.diffuse;

				// Source and target both start as this transform; ShowAnticipationAction retargets
				// it before each use.
				m_copyPositionAction = new CopyPositionAction(transform, transform);

				var anticipationAnim = new ActionParallelList();
				anticipationAnim.Add(m_copyPositionAction);
				// Scales from 2.5 down to 1 over 0.63 s, fades alpha in over 0.18 s, and the 0.72
				// s wait keeps the parallel list running.
				anticipationAnim.Add(new ScaleInterpolation(m_anticipationCircle.transform, Vector3.one * 2.5f,
				                                            Vector3.one, anticipationDuration * 0.7f, Ease.OutBack));
				anticipationAnim.Add(new ColorAlphaObjectInterpolation(m_anticipationCircle, 0, 1,
				                                                       anticipationDuration * 0.2f, Ease.InQuad));
				anticipationAnim.Add(new WaitAction(anticipationDuration*0.8f));

				m_setAnticipationCircleParent = new SetParentAction(transform, Game.Get().GetScenarioArea().transform);
				anticipationAnim.Add(m_setAnticipationCircleParent);

				addAnticipationCircle2PoolAction.Add(anticipationAnim);

				// After the parallel part, the circle shrinks to zero over 0.18 s before the
				// instance is pooled.
				addAnticipationCircle2PoolAction.Add(new ScaleInterpolation(m_anticipationCircle.transform, Vector3.one,
					Vector3.zero, anticipationDuration * 0.2f, Ease.InBackLight));

				addAnticipationCircle2PoolAction.Add(new AddInstanceToPoolAction<AnticipationCircle>(
					InstancePoolManager<AnticipationCircle>.Get(), this));
			}
			else
			{
				m_anticipationCircle.GetComponent<Renderer>().enabled = false;
				m_copyPositionAction = new CopyPositionAction(transform, transform);
				m_copyPositionAction.offset = Vector3.forward * 0.01f;
				// 0.9 + 0.08 = 0.98 s with the defaults, so this wait outlasts the 0.9 s
				// anticipation wait.
				m_durationAction = new WaitAction(anticipationDuration + anticipationExtraStayTime);
				var anticipationAnim = new ActionParallelList();
				anticipationAnim.Add(m_copyPositionAction);
				anticipationAnim.Add(m_durationAction);
				m_setAnticipationCircleParent = new SetParentAction(transform, Game.Get().GetScenarioArea().transform);
				anticipationAnim.Add(m_setAnticipationCircleParent);

				addAnticipationCircle2PoolAction.Add(anticipationAnim);

				addAnticipationCircle2PoolAction.Add(new AddInstanceToPoolAction<AnticipationCircle>(
					InstancePoolManager<AnticipationCircle>.Get(), this));
			}

			m_anticipationAction = new ActionParallelList();
			m_anticipationAction.Add(new WaitAction(anticipationDuration));

			m_anticipationAction.Add(new ExecuteAction(addAnticipationCircle2PoolAction));
		}

		/// <summary>
		/// Returns progress from 0 to 1 over anticipationDuration, clamped at 1 during the extra
		/// stay time (accumTime 0.45 gives 0.5). It reads m_durationAction, which Init creates only
		/// in the geometry-shader branch.
		/// </summary>
		public bool GetAnimationValue(out float progress)
		{
			progress = Mathf.Min(m_durationAction.accumTime / anticipationDuration, 1);
			return true;
		}

		private Action GetAnticipationAction()
		{
			return m_anticipationAction;
		}

		private void SetupColor()
		{
			if (!GeneratedGeometriesManager.geometryShadersAvailable)
			{
				// Mixes 65% of the way from the enemy colour toward the background colour. The
				// other branch disables the renderer, so it skips colouring.
				var color = Color.Lerp(StyleManager.Get().GetEnemyColour(), StyleManager.Get().GetBackgroundColour(), 0.65f);
				m_anticipationCircle.color = color;
			}
		}

		public class ShowAnticipationAction : WrapAction
		{
			public Transform m_transformPosition;
			private EnemyManager m_enemyManager;

			public ShowAnticipationAction(Transform transformPosition, EnemyManager enemyManager)
			{
				Set(transformPosition, enemyManager);
			}

			public void Set(Transform transformPosition, EnemyManager enemyManager)
			{
				m_transformPosition = transformPosition;
				m_enemyManager = enemyManager;
			}

			/// <summary>
			/// Replaces only the enemy manager and keeps the current position transform.
			/// </summary>
			public void Set(EnemyManager enemyManager)
			{
				m_enemyManager = enemyManager;
			}

			protected override void OnStart()
			{
				// Each start takes a fresh pooled instance and colours it, then sets its follow
				// target and its new parent (the enemy manager) before running it.
				var anticipationCircle = InstancePoolManager<AnticipationCircle>.Get().GetInstance();
				anticipationCircle.SetupColor();

				anticipationCircle.m_copyPositionAction.Set(m_transformPosition);

				anticipationCircle.m_setAnticipationCircleParent.Set(m_enemyManager.transform);

				// action is assigned before base.OnStart so the wrapper holds this instance's
				// action when it starts.
				action = anticipationCircle.GetAnticipationAction();

				base.OnStart();
			}
		}
	}
}
