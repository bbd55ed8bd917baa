/*
 * Draws a boss skull inside an add-on icon and drives the icon's ring from match progress. Init
 * builds a skull node with a head shape, two bone shapes and an aux circle, and wires them into
 * the base class's show and hide action lists. Each time the icon is shown, SetupIcon reads the
 * current boss's data, so one icon can serve any boss. Level and match events update a shared
 * space and color goal, and AnimateCircleSpace tweens the ring toward that goal. Init must run
 * before any event arrives, because the handlers use the actions it creates.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
	public class AddonIconBoss : AddOnIcon
	{
		/// <summary>
		/// Target fill of the ring in radians, from 0 to 2π; OnEnemyAction compares it with the new
		/// value to decide whether to buzz.
		/// </summary>
		float m_currentSpaceGoal;
		Color m_currentColorGoal;
		CircleContour circleContourInA;
		
		/// <summary>
		/// Both fill actions animate the same ring: the 0.1 s one follows enemy progress, and the
		/// 0.6 s one plays after a restart or load.
		/// </summary>
		Circle.FillCircleAction m_animateSpaceGoal;
		Circle.FillCircleAction m_animateSpaceGoalLong;
		LemonObject.ColorObjectInterpolation m_colorInterpolation;
		
		/// <summary>
		/// Puts the skull back at its origin and then shakes it, so repeated hits do not add up
		/// their offsets.
		/// </summary>
		ActionParallelList m_hitBuzzList;
		BuzzAction m_hitBuzz;
		
		PositionInterpolation m_moveBonesDown;

		/// <summary>
		/// Empty slots that SetupIcon fills with the current boss's show and hide actions before
		/// the sequence reaches them.
		/// </summary>
		WrapAction m_bossExtraAnimation;
		WrapAction m_bossExtraHideAnimation;
		GameObject m_skullNodeObject;
		Shape m_head;
		/// <summary>
		/// Indexed by BossIconsInfo.GetCurrentBossIndex(); each array holds one action per boss.
		/// </summary>
		Action[] m_bossesExtraActions;
		Action[] m_bossesHideExtraActions;
		public Circle m_auxCircle;
	
		Shape m_squareBoneA;
		Shape m_squareBoneB;
		QuadRoundedCornersContour roundedSquareContourBoneA;
		QuadRoundedCornersContour roundedSquareContourBoneB;

		public static AddonIconBoss GenerateObject()
		{
			GameObject go = new GameObject("AddonIconBoss");
			AddonIconBoss addOnIcon = go.AddComponent<AddonIconBoss>();
			addOnIcon.Init();
			return addOnIcon;
		}

		public override void Init()
		{
			// base.Init has to come first, because m_circle, m_show and m_hide are used further
			// down.
			base.Init();
			
			m_skullNodeObject = new GameObject();
			m_skullNodeObject.name = "Skull Node Object";
			// Hidden until the show sequence turns it on, so a fresh icon shows no skull.
			m_skullNodeObject.gameObject.SetActive(false);
			m_skullNodeObject.transform.SetParentAndReset(transform);
			
			m_auxCircle = Circle.GenerateGameObject();
			m_auxCircle.numSegments = 32;
			m_auxCircle.name = "Boss Icon Aux Circle";
			m_auxCircle.outRadius = BossIconsInfo.defaultSkullRadius * 0.3333f;
			m_auxCircle.inRadius = 0;
			m_auxCircle.Init();
			m_auxCircle.GetComponent<Renderer>().material = new Material(ShaderUtils.transparentDiffuse);
			m_auxCircle.gameObject.SetActive(false);
			m_auxCircle.transform.SetParentAndReset(m_skullNodeObject.transform);
			m_auxCircle.transform.Rotate(Vector3.forward * -174.99f);

			// GenerateInfo is called before the two per-boss action arrays are generated.
			BossIconsInfo.GenerateInfo();
			m_bossesExtraActions = BossIconsInfo.GenerateExtraShowActions(m_auxCircle);
			m_bossesHideExtraActions = BossIconsInfo.GenerateExtraHideActions(m_auxCircle);

			m_animateSpaceGoal = new Circle.FillCircleAction(m_circle, 0.1f, 0, 0);
			m_animateSpaceGoalLong = new Circle.FillCircleAction(m_circle, 0.6f, 0, 0);
			m_colorInterpolation = new LemonObject.ColorObjectInterpolation(m_circle, Color.black, 0.2f, Ease.OutCirc);
			// The color tween starts from the ring's current color, so a change of goal partway
			// through does not jump.
			m_colorInterpolation.useCurrentValueAsStart = true;

			// These six subscriptions must match the unsubscriptions in OnDestroy.
			CoopFailScreen.s_levelRestartEvent.Subscribe(OnLevelRestart);
			Game.retryEvent.Subscribe(OnLevelRestart);
			CoopClearScreen.s_levelRetryEvent.Subscribe(OnLevelRestart);
			SaveLoadLevel.s_loadLevelEvent.Subscribe(OnLevelLoad);
			GameMode.onGameModeStart.Subscribe(OnLevelRestart);
			GameMode.onMatchCompletionChanged.Subscribe(OnEnemyAction);

			roundedSquareContourBoneA = new QuadRoundedCornersContour();
			roundedSquareContourBoneA.cornerRadius = 0.025f;
			// Both bones start with zero width and are widened during the parallel show step.
			roundedSquareContourBoneA.width = 0;
			roundedSquareContourBoneA.height = 0.065f;

			roundedSquareContourBoneB = new QuadRoundedCornersContour();
			roundedSquareContourBoneB.cornerRadius = 0.025f;
			roundedSquareContourBoneB.width = 0;
			roundedSquareContourBoneB.height = roundedSquareContourBoneA.height;
			
			float radius = 0.15f;

			CircleContour circleContourOutA = new CircleContour ();
			circleContourOutA.radious = radius;
			circleContourOutA.numSegments = BossIconsInfo.defaultNumVertices;
			circleContourOutA.transform.Rotate(Vector3.forward * 60f);

			// Zero-radius inner contour; SetupIcon uses it when a boss has no inner contour of its
			// own.
			circleContourInA = new CircleContour ();
			circleContourInA.radious = 0;
			circleContourInA.numSegments = BossIconsInfo.defaultNumVertices;

			m_head = Shape.GenerateGameObject();
			m_head.name = "head";
			m_head.SetOutContours(circleContourOutA, circleContourOutA);
			m_head.transform.SetParentAndReset(m_skullNodeObject.transform);
			// Zero scale hides the head until the ScaleInterpolation in the show sequence grows
			// it.
			m_head.transform.localScale = Vector3.zero;
			m_head.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
			
			Transform bones = new GameObject().transform;
			bones.SetParentAndReset(m_skullNodeObject.transform);
			
			m_squareBoneA = Shape.GenerateGameObject();
			m_squareBoneA.name = "bone A";
			m_squareBoneA.transform.SetParentAndReset(bones);
			m_squareBoneA.SetOutContour(roundedSquareContourBoneA);
			m_squareBoneA.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
			m_squareBoneA.transform.Rotate(Vector3.forward * 28f);
			
			m_squareBoneB = Shape.GenerateGameObject();
			m_squareBoneB.name = "bone B";
			m_squareBoneB.transform.SetParentAndReset(bones);
			m_squareBoneB.SetOutContour(roundedSquareContourBoneB);
			m_squareBoneB.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
			m_squareBoneB.transform.Rotate(Vector3.back * 28f);
			
			// Shrinks the whole skull, with head, bones and aux circle, to 60% of the icon.
			m_skullNodeObject.transform.localScale = Vector3.one * 0.6f;

			// Runs after the head has popped in: the bones slide to the boss's offset, the head
			// blend goes from 1 to 0 over 0.6 s, and both bone widths grow over 0.4 s.
			ActionParallelList parallelShowSkull = new ActionParallelList();
			m_moveBonesDown = new PositionInterpolation(bones, Vector3.zero, 0.2f, Ease.OutQuad);
			m_moveBonesDown.useCurrentValueAsStart = true;
			parallelShowSkull.Add(m_moveBonesDown);
			parallelShowSkull.Add(new Shape.InterpolateBlend(m_head, 1, 0, 0.6f, Ease.OutQuadCubic));
			parallelShowSkull.Add(new QuadRoundedCornersContour.WidthInterpolation(roundedSquareContourBoneA, 0.68f, 0.4f, Ease.InCubic));
			parallelShowSkull.Add(new QuadRoundedCornersContour.WidthInterpolation(roundedSquareContourBoneB, 0.68f, 0.4f, Ease.InCubic));

			// In order: reset the position, activate the node, load the boss data, play the boss
			// extra, scale the head 0→1 over 0.3 s, then the parallel step.
			ActionList fullSkullShow = new ActionList();
			fullSkullShow.Add(new SetPositionAction(m_skullNodeObject.transform, Vector3.zero, true));
			fullSkullShow.Add(new ActivateGameObject(m_skullNodeObject, true));
			fullSkullShow.Add(new DelegateAction(SetupIcon));
			m_bossExtraAnimation = new WrapAction();
			fullSkullShow.Add(m_bossExtraAnimation);
			fullSkullShow.Add(new ScaleInterpolation(m_head.transform, 0, 1, 0.3f, Ease.OutBack));
			fullSkullShow.Add(parallelShowSkull);

			m_bossExtraHideAnimation = new WrapAction();

			m_show.Add(fullSkullShow);
			// The skull node is turned off first, then the boss-specific hide action runs.
			m_hide.Add(new ActivateGameObject(m_skullNodeObject, false));
			m_hide.Add(m_bossExtraHideAnimation);

			m_hitBuzz = new BuzzAction(m_skullNodeObject.transform, 0.4f, 2, Vector3.right, 0.08f, Ease.OutQuintic);
			// timeMode is set to Real, so the shake uses real time rather than the game's time
			// mode.
			m_hitBuzz.timeMode = TimeMode.Real;

			m_hitBuzzList = new ActionParallelList();
			m_hitBuzzList.Add(new SetPositionAction(m_skullNodeObject.transform, Vector3.zero, true));
			m_hitBuzzList.Add(m_hitBuzz);
		}

		void OnDestroy()
		{
			CoopFailScreen.s_levelRestartEvent.Unsubscribe(OnLevelRestart);
			Game.retryEvent.Unsubscribe(OnLevelRestart);
			CoopClearScreen.s_levelRetryEvent.Unsubscribe(OnLevelRestart);
			SaveLoadLevel.s_loadLevelEvent.Unsubscribe(OnLevelLoad);
			GameMode.onGameModeStart.Unsubscribe(OnLevelRestart);
			GameMode.onMatchCompletionChanged.Unsubscribe(OnEnemyAction);
		}
		/// <summary>
		/// Runs inside the show sequence, so the data is read when the icon appears, not at Init.
		/// It resets the scales changed by the last show and retargets m_moveBonesDown to this
		/// boss's offset.
		/// </summary>
		void SetupIcon()
		{
			BossIconsInfo.IconInfo info = BossIconsInfo.GetCurrentBossInfo ();
			int idBoss = BossIconsInfo.GetCurrentBossIndex();
		
			m_head.transform.localScale = Vector3.zero;
			m_head.transform.localPosition = info.headOffset;
			m_squareBoneA.transform.localScale = Vector3.one;
			m_squareBoneB.transform.localScale = Vector3.one;
			m_moveBonesDown.end = info.bonesOffset;
			m_auxCircle.transform.localPosition = new Vector3(0,0.2f,0);
			m_bossExtraAnimation.action = m_bossesExtraActions[idBoss];
			m_bossExtraHideAnimation.action = m_bossesHideExtraActions[idBoss];
			
			m_head.SetOutContour(info.outContour);

			m_head.blend = 1;
			// A boss without an inner contour falls back to the zero-radius circle on both inner
			// slots.
			if (info.inContour != null)
			{
				m_head.SetInContours (info.inContour, circleContourInA);
			}
			else
			{
				m_head.SetInContours(circleContourInA, circleContourInA);
			}

			m_head.color = StyleManager.currentPalette.special;
			m_squareBoneA.color = StyleManager.currentPalette.special;
			m_squareBoneB.color = StyleManager.currentPalette.special;
			m_auxCircle.color = StyleManager.currentPalette.special;
			m_squareBoneA.gameObject.SetActive(true);
			m_squareBoneB.gameObject.SetActive(true);
		}

		void OnEnemyAction(lemon.Event data)
		{
			float matchCompleted = GameMode.current.currentMatchCompleted;
			// Progress maps onto the full circle: 0.25 completion gives π/2 ≈ 1.571 rad.
			float space = matchCompleted * 2 * Mathf.PI;

			// The shake only plays when the skull is visible and progress has jumped by more than
			// 0.2 rad. For example, going from 0.25 to 0.3 raises space by about 0.314, so it
			// buzzes.
			if (m_skullNodeObject.activeSelf && (space - m_currentSpaceGoal) > 0.2f )
			{
				m_hitBuzzList.Execute();
				// The direction flips after each buzz, so hits shake the skull left and right in
				// turn.
				m_hitBuzz.direction = -m_hitBuzz.direction;
			}

			m_currentSpaceGoal = space;
			m_currentColorGoal = StyleManager.Get().GetSpecialColor();

			// From 60% completion onward the ring turns to the attack color.
			if (matchCompleted >= 0.6f)
			{
				m_currentColorGoal = StyleManager.Get().GetAttackColor();
			}

			// Once the match has failed or the coop fail screen is up, the goal is still stored,
			// but the ring is not animated.
			if (!GameMode.current.failed && !CoopFailScreen.Get().isActive)
			{
				AnimateCircleSpace(false);
			}
		}
		
		void OnLevelRestart(lemon.Event data)
		{
			m_currentSpaceGoal = 0;
			m_currentColorGoal = StyleManager.Get().GetSpecialColor();
			AnimateCircleSpace(true);
		}
		
		void OnLevelLoad(lemon.Event data)
		{
			m_currentSpaceGoal = 0;
			// The fill is snapped to 0 before the restart logic runs, so the long tween starts
			// from empty.
			m_circle.space = 0;
			OnLevelRestart(data);
			
			// The running color tween is stopped and the color is set at once, so a loaded level
			// does not fade from the old color.
			m_colorInterpolation.Stop();
			m_circle.color = StyleManager.Get().GetSpecialColor();
		}
		
		void AnimateCircleSpace(bool longAnimation)
		{
			if (longAnimation)
			{
				// Set is called even while the long fill runs, but Execute is only called when it
				// is not active.
				m_animateSpaceGoalLong.Set(m_circle.space, m_currentSpaceGoal);

				if (!m_animateSpaceGoalLong.IsActive())
				{
					m_animateSpaceGoalLong.Execute();
				}
			}
			else if (!m_animateSpaceGoalLong.IsActive())
			{
				m_animateSpaceGoal.Set(m_circle.space, m_currentSpaceGoal);
				m_animateSpaceGoal.ExecuteMolon();
			}

			// The color tween is only restarted when the goal actually changes.
			if (m_colorInterpolation.end != m_currentColorGoal)
			{
				m_colorInterpolation.Set(m_currentColorGoal);

				if (!m_colorInterpolation.IsActive())
				{
					m_colorInterpolation.Execute();
				}
			}
		}
	}
}
