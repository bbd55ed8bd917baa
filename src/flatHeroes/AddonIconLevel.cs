/*
 * A letter icon that also fills its ring with match progress. It adds the same space and color
 * goal logic as the boss icon to AddOnIconLetter: progress events set a goal, restart and load
 * events reset it, and AnimateCircleSpace tweens the ring. Here the attack color starts at 80%
 * completion.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class AddOnIconLevel : AddOnIconLetter
	{
		/// <summary>
		/// Target fill of the ring in radians, between 0 and 2π.
		/// </summary>
		float m_currentSpaceGoal;
		Color m_currentColorGoal;

		Circle.FillCircleAction m_animateSpaceGoal;
		Circle.FillCircleAction m_animateSpaceGoalLong;
		LemonObject.ColorObjectInterpolation m_colorInterpolation;

		public static AddOnIconLevel GenerateObject(string letter)
		{
			GameObject go = new GameObject("AddOnIconLetter");
			AddOnIconLevel addOnIcon = go.AddComponent<AddOnIconLevel>();
			addOnIcon.Init(letter);
			return addOnIcon;
		}

		public override void Init(string letter)
		{
			// base.Init(letter) creates m_circle, which the actions below animate.
			base.Init(letter);

			m_animateSpaceGoal = new Circle.FillCircleAction(m_circle, 0.1f, 0, 0);
			m_animateSpaceGoalLong = new Circle.FillCircleAction(m_circle, 0.6f, 0, 0);
			m_colorInterpolation = new LemonObject.ColorObjectInterpolation(m_circle, Color.black, 0.2f, Ease.OutCirc);
			m_colorInterpolation.useCurrentValueAsStart = true;
			
			// These subscriptions must match the ones removed in OnDestroy.
			CoopFailScreen.s_levelRestartEvent.Subscribe(OnLevelRestart);
			Game.retryEvent.Subscribe(OnLevelRestart);
			CoopClearScreen.s_levelRetryEvent.Subscribe(OnLevelRestart);
			SaveLoadLevel.s_loadLevelEvent.Subscribe(OnLevelLoad);
			GameMode.onGameModeStart.Subscribe(OnLevelRestart);
			GameMode.onMatchCompletionChanged.Subscribe(OnEnemyAction);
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

		void OnEnemyAction(lemon.Event data)
		{
			float matchCompleted = GameMode.current.currentMatchCompleted;
			// For example, 0.8 completion gives 1.6π ≈ 5.03 rad.
			m_currentSpaceGoal = matchCompleted * 2 * Mathf.PI;
			m_currentColorGoal = StyleManager.Get().GetSpecialColor();
			
			// At 80% completion or more the ring turns to the attack color.
			if (matchCompleted >= 0.8f)
			{
				m_currentColorGoal = StyleManager.Get().GetAttackColor();
			}

			// After a fail, or while the coop fail screen is open, only the goal is stored.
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
			// The fill is snapped to 0 first, so the long restart tween starts from empty.
			m_circle.space = 0;
			OnLevelRestart(data);
			
			// The color tween is stopped and the color is set directly, so loading shows no fade.
			m_colorInterpolation.Stop();
			m_circle.color = StyleManager.Get().GetSpecialColor();
		}

		void AnimateCircleSpace(bool longAnimation)
		{
			if (longAnimation)
			{
				// The long fill always starts from the current fill; Execute is only called when
				// it is not already running.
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

			// The color tween is only restarted when the goal color changes.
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
