using UnityEngine;
using lemon;

namespace flatHeroes
{
    public abstract class CompetitiveGameMode : GameMode
    {
        /// <summary>
        /// The score to reach to win the game
        /// </summary>
        protected float m_scoreGoal;

        /// <summary>
        /// Custom score goal, used for customizable gamemodes or AI
        /// </summary>
        protected float m_customScoreGoalValue;
        protected bool m_overrideScoreGoal;

        /// <summary>
        /// Overrides the scoregoal for AI or customizable gamemodes.
        /// </summary>
        /// <param name="scoreGoal">Score goal.</param>
        public void OverrideScoreGoal(float scoreGoal)
        {
            // The value takes effect only when UpdateScoreGoal runs.
            m_overrideScoreGoal = true;
            m_customScoreGoalValue = scoreGoal;
        }

        /// <summary>
        /// Updates the score goal, depending on the chosen gamemode.
        /// </summary>
        protected void UpdateScoreGoal()
        {
            // Without an override, m_scoreGoal is left as the subclass set it.
            if (m_overrideScoreGoal)
            {
                m_scoreGoal = m_customScoreGoalValue;
            }
        }

        /// <summary>
        /// (MENU CALL) When players pres A (synced in all computers)
        /// </summary>
        protected override void OnAddedReadyPlayer(lemon.Event lemonEvent)
        {
            // Every mode instance receives this event, so only the running mode reacts to it.
            if (GameMode.current != this)
                return;

            base.OnAddedReadyPlayer(lemonEvent);

            var readyPlayers = PlayerManager.main.readyToPlayPlayers;
            // Read before the loop, so every joining player gets the lowest score as it stood
            // before any of them was set; the joiners' own scores are not taken into account.
            var worstPlayerScore = GetWorstPlayerScore(); // We want to set everyone score (back) to this value.

            for (int i = 0; i < readyPlayers.Count; i++)
            {
                var p = readyPlayers[i];

                PlayerManager.main.ActivatePlayer(p.GetPlayerIndex());
                p.c_dieAndRespawn.m_spawnAction.Execute();
                SetPlayerScore(p, worstPlayerScore);
            }
            // Emptied after the loop so the same players are not activated, respawned and rescored
            // again on the next ready event.
            PlayerManager.main.readyToPlayPlayers.Clear();
        }

        #region Public Abstract Methods
        /// <summary>
        /// Gets the worst player score.
        /// </summary>
        /// <returns>The worst player score.</returns>
        public abstract float GetWorstPlayerScore();

        /// <summary>
        /// Sets player's score
        /// </summary>
        public abstract void SetPlayerScore(PlayerStats player, float score);
        #endregion
    }
}
