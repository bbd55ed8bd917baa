using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace lemon
{
    /// <summary>
    /// An achievement represents a long-term, high-level goal that the user will unlock upon completion. 
    /// Use them to give the player end goals and a sense of progression. 
    /// Achievements should usually aim for a specific visible feature of the game (Complete a level, win a boss fight, ...)
    /// </summary>
	public abstract class Achievement
	{
		public enum Value {Small,Medium,Big};

		public string apiName
		{
			get;
			private set;
		}
		
		public string name
		{
			get;
			private set;
		}
		
		public string details
		{
			get;
			private set;
		}
		
		public Value value
		{
			get;
			private set;
		}
		
		AchievementManager m_manager;

        /// <summary>
        /// True when the achievement has been unlocked
        /// </summary>
		public bool unlocked
		{
			get;
			private set;
		}

        /// <summary>
        /// Represents the value (from 0 to 1) of the achievement progress
        /// </summary>
        public float completion
        {
            get;
            private set;
        }

        /// <summary>
        /// The step of completion required to get the achievement.
        /// 1 for one-step required
        /// 0.5 for completing the achievement after two steps
        /// 0.2 for completing the achievement after 5 steps
        /// </summary>
        public float completionStep = 1f;

        float[] m_completionSteps;

		public Achievement(AchievementManager manager, Value value, string apiName, string name, string details)
		{
            this.apiName = apiName;
		    this.name = name;
			this.details = details;
			this.value = value;
			unlocked = false;
			m_manager = manager;
		}

        /// <summary>
        /// </summary>
        /// <param name="additiveCompletion"> from 0 to 1 </param>
        protected void AddCompletion(float additiveCompletion)
        {
            UpdateCompletion(completion + additiveCompletion);
        }

        /// <summary>
        /// </summary>
        /// <param name="newCompletion"> from 0 to 1 </param>
        protected void UpdateCompletion(float newCompletion)
        {
            // Reaching 1 or more unlocks at once and completion is not updated; any value below 1
            // is only stored when completionStep is below 1.
            if(newCompletion >= 1f)
            {
                Unlock();
            }
            else
            {
                if (completionStep < 1f)
                {
                    if(m_completionSteps == null)
                    {
                        // The checkpoints are built once, so changing completionStep afterwards
                        // has no effect.
                        m_completionSteps = GetCompetionSteps(completionStep);
                    }

                    // Checkpoints run from highest to lowest, so only the highest one reached is
                    // checked and reported at most once per crossing.
                    for(int i=0; i < m_completionSteps.Length; i++)
                    {
                        if(newCompletion >= m_completionSteps[i])
                        {
                            if(completion < m_completionSteps[i])
                            {
                                completion = newCompletion;
                                m_manager.OnCompletionChecpointReached(this);
                            }
                            break;
                        }
                    }

                    completion = newCompletion;
                }
            }
        }

        private float[] GetCompetionSteps(float completionStep)
        {
            // With completionStep 0.25 this gives 4 checkpoints: 0.75, 0.5, 0.25 and 0, so the
            // first progress above zero already counts as a checkpoint.
            int numSteps = (int)(1f / completionStep);
            float[] steps = new float[numSteps];
            float step = 1 - completionStep;

            for(int i=0; i < numSteps; i++)
            {
                steps[i] = step;
                step -= completionStep;
            }

            return steps;
        }

		protected void Unlock(Event caller)
		{
            Unlock();
		}

		protected void Unlock()
		{
			if(!unlocked)
			{
				unlocked = true;
				m_manager.OnUnlock(this);
			}
		}
	}

    /// <summary>
    /// A class that manages one or more achievements.
    /// </summary>
	public abstract class AchievementManager : MonoBehaviour 
    {
        /// <summary>
        /// Static, so it is shared by every manager.
        /// </summary>
        public static Event onAchievemntUnlocked;

		protected abstract void ShowUnlockMessage(Achievement achievement);
        
		/// <summary>
		/// Held unlocks are a stack, so once allowed again they are shown newest first.
		/// </summary>
		Stack<Achievement> m_unlockedAchievements = new Stack<Achievement>();
        List<Achievement> m_completionPointUpdated = new List<Achievement>();
        bool m_allowToUnlock = true;


        /// <summary>
        /// Called when an achievement reaches a completion point, but it's not unlocked yet.
        /// </summary>
        /// <param name="achievement"></param>
        public void OnCompletionChecpointReached(Achievement achievement)
        {
            // Each achievement is listed at most once however many checkpoints it crosses.
            if(!m_completionPointUpdated.Contains(achievement))
                m_completionPointUpdated.Add(achievement);
        }

        private void AllowToUnlock(bool allow)
        {
            m_allowToUnlock = allow;
            if (m_allowToUnlock)
            {
                while (m_unlockedAchievements.Count > 0)
                {
                    ShowUnlockMessage(m_unlockedAchievements.Pop());
                }
            }
        }

		public void OnUnlock(Achievement achievement)
		{
            if (m_allowToUnlock)
            {
                ShowUnlockMessage(achievement);
            }
            else
            {
                m_unlockedAchievements.Push(achievement);
            }
		}

		
		
	}
	
}
