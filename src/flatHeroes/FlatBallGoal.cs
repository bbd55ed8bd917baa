/*
 * Goal volume that counts volleyball hits. When a collider tagged VolleyBall enters, the goal
 * flashes its material to the attack color and back, increments the score and tells the ball to
 * explode and reset. Restart zeroes the count and restores the special color.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public class FlatBallGoal : LemonObject 
	{
		private int m_pointScored;
		public int pointsScored
		{
			get { return m_pointScored;}
		}
		private ActionList m_slowMoAction;
		private ActionList m_goalFeedback;
		private ColorMaterialInterpolation m_blendToRed;
		private ColorMaterialInterpolation m_blendToWhite;

		// Use this for initialization
		void Start () 
		{
			m_slowMoAction = new ActionList();
			m_slowMoAction.Add(new MultiplyTimeAction(this, 0.1f));
			m_slowMoAction.Add(new WaitAction( 0.1f));
			m_slowMoAction.Add(new FinishTimeMultiplierAction(this));

			m_blendToRed = new lemon.ColorMaterialInterpolation(GetComponent<Renderer>().material, Color.red, 0.0f, Ease.Linear);
			// Both blends start from whatever color the material has when they run. GoalFeedback
			// replaces their zero durations with 0.1 s each.
			m_blendToRed.useCurrentValueAsStart = true;
			m_blendToWhite = new lemon.ColorMaterialInterpolation(GetComponent<Renderer>().material, Color.white, 0.0f, Ease.Linear);
			m_blendToWhite.useCurrentValueAsStart = true;
			m_goalFeedback = new lemon.ActionList();
			m_goalFeedback.Add(m_blendToRed);
			m_goalFeedback.Add(m_blendToWhite);
		}

		public void Restart()
		{
			m_pointScored = 0;
			GetComponent<Renderer>().material.color = StyleManager.Get().GetSpecialColor();	//White
		}

		void OnTriggerEnter(Collider other)
		{
			if(other.CompareTag("VolleyBall")) // hit player's flatball
			{
				GoalFeedback();
				m_pointScored ++;
				VolleyBall volleyBall = other.GetComponent<VolleyBall>();
				// Points from ball to goal: a goal at (0,5,0) and a ball at (0,2,0) give (0,3,0),
				// normalized to (0,1,0).
				Vector3 hitDirection = transform.position - other.transform.position;

				volleyBall.ExplodeAndReset(hitDirection.normalized);
			}
		}
		void GoalFeedback()
		{
			m_blendToRed.Set(StyleManager.Get().GetAttackColor(-1), 0.1f, Ease.Explosion);
			m_blendToWhite.Set(StyleManager.Get().GetSpecialColor(), 0.1f, Ease.InSin);
			m_goalFeedback.Execute();
		}
	}
}
