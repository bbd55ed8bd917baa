/*
 * Runs a competitive catch mode in which each team's kill total races toward a score goal chosen
 * by arena size. The constructor sets the rules, the level scheduler and the icon, and hooks
 * OnPickUpCatched to every pickup use. OnStart hides and disables the shared pickup, sets the
 * danger walls and the goal, and OnCountDownFinish enables the pickup again. Each catch refreshes
 * the square marks, schedules SpawnDownAction unless a player already sits at the goal, and
 * recomputes progress. Scores count down, since a score is the goal minus kills, and
 * CheckWinCondition stores the team that OnFinish celebrates.
 */
using UnityEngine;
using System.Collections.Generic;

using lemon;

namespace flatHeroes
{
    public class CatchVersus : CompetitiveGameMode
    {
        /// <summary>
        /// Copied into the pickup's appear-time range at each OnStart, together with
        /// pickUpAppearTimeMax.
        /// </summary>
        public float pickUpAppearTimeMin;
        public float pickUpAppearTimeMax;

        /// <summary>
        /// Copied into the pickup's activeTime at each OnStart; defaults to 20.
        /// </summary>
        public float pickUpActiveTime = 20f;

        /// <summary>
        /// Built once in the constructor as a SpawnDownAction delayed by 0.1, and executed by
        /// OnPickUpCatched.
        /// </summary>
        Action m_onPickUpCatch;

        public CatchVersus()
        {
            // Progressive arena scheduler keyed "catch"; OnRestart asks the current mode's
            // scheduler for the next level.
            LevelSchedulerProgessiveArenas levelSchedulerProgessiveArenas = new LevelSchedulerProgessiveArenas(this, "catch");
            levelSchedulerProgessiveArenas.minPlatfomDensitity = 0.6f;
            levelSchedulerProgessiveArenas.minPlatfomDensitity = 0.8f;
            
            levelScheduler = levelSchedulerProgessiveArenas;

            automaticRespawn = true;

            isCompetitive = true;
            playersKillPlayers = false;

            allowsCharge  = false;
            allowsGhosts = false;

            randomScenario = true;

            shieldMode = Shield.Mode.NoShield;

            allowsTeams = true;
            allowsAI    = true;

            numRankLevels = 0;
            quickRestart = false;

            HUDMode = GameHUD.Mode.Points;

            m_onPickUpCatch = new DelayedAction(new CatchVersus.SpawnDownAction(), 0.1f);


            //  ICON //////////////////////////////////////////////////////////
            PickUp pickUpIcon = Game.Get().GetPickUp();
            // The shared pickup doubles as this mode's icon, drawn at the offset below and left
            // active when the icon is unshown.
            m_icon = pickUpIcon;
            m_iconOffset = new Vector3(1.51f, 0.4f, 4.5f);
            m_deactivateIconOnUnshow = false;
            
            /////////////////////////////////////////////////////////////////
            // EVENTS ///////////////////////////////////////////////////////
            ScenarioArea.onSetScenarioSize.Subscribe(OnScenarioAreaChange);

            // Every pickup use reaches OnPickUpCatched, which returns early while this mode is not
            // active.
            PickUp.onUse.Subscribe(OnPickUpCatched);
        }

        /// <summary>
        /// Set by CheckWinCondition when a team reaches the goal; OnFinish plays the end-of-match
        /// wave for its members.
        /// </summary>
        public GameMode.Team winningTeam
        {
            get;
            private set;
        }

		public override int GetMinNumPlayers()
		{
			return 2;
		}

        protected override void OnStart()
        {
            base.OnStart();

            Game.Get().GetScenarioArea().c_scenarioPlatforms.SetPlayersSpawnPositions(null);
     
            PickUp pickUp = Game.Get().GetPickUp();
            // The pickup starts disabled and hidden; OnCountDownFinish enables the component again
            // and OnGameFinished disables it.
            pickUp.enabled = false;
            pickUp.gameObject.SetActive(false);

            // It first appears as an icon, then switches to ball mode, within the appear-time
            // window configured on this mode.
            pickUp.mode = PickUp.Mode.Icon;
            pickUp.modeAfterIcon = PickUp.Mode.Ball;
            pickUp.appearTimeMin = pickUpAppearTimeMin;
            pickUp.appearTimeMax = pickUpAppearTimeMax;
            pickUp.activeTime = pickUpActiveTime;
            pickUp.SetStatus(PickUp.Status.Deactive);

            //Set walls danger 
            switch (Game.Get().GetScenarioArea().scenarioSize)
            {
                case ScenarioArea.ScenarioSize.Medium:
                    m_dangerWalls[0] = false;
                    m_dangerWalls[1] = false;
                    m_dangerWalls[2] = false;
                    m_dangerWalls[3] = false;
                    m_scoreGoal = 5;
                    break;

                case ScenarioArea.ScenarioSize.Big:
                    m_dangerWalls[0] = false;
                    m_dangerWalls[1] = true;
                    m_dangerWalls[2] = false;
                    m_dangerWalls[3] = true;
                    m_scoreGoal = 5;
                    break;

                case ScenarioArea.ScenarioSize.Huge:
                    m_dangerWalls[0] = false;
                    m_dangerWalls[1] = true;
                    m_dangerWalls[2] = true;
                    m_dangerWalls[3] = true;
                    m_scoreGoal = 5;
                    break;
            }

            // Runs after the switch so it sees the goal chosen for the arena size.
            UpdateScoreGoal();

            //Active squares
            for (int i = 0; i < m_squareMarks.Length; ++i)
            {
                m_squareMarks[i].gameObject.SetActive(true);
                m_squareMarks[i].enabled = true;
            }

			// Test setups that start straight in a battle replace the goal with their own kill
			// goal.
			if (TestSettings.Get().initialState == TestSettings.InitialState.GameBattle)
			{
				m_scoreGoal = TestSettings.Get().killGoal;
			}

            MusicManager.Get().SetGameExperience(0f, 0.4f, Ease.InQuad);
        }


        public override void OnRestart()
        {
            base.OnRestart();
            // Each restart moves on to the next level from the scheduler.
            GameMode.current.levelScheduler.LoadNextLevel(GameManagersSet.main);
        }

        public override void OnCountDownFinish()
        {
            //Active pickUp
            PickUp pickUp = Game.Get().GetPickUp();
            // Enabled before the base call, so the pickup is live once the base countdown handling
            // runs.
            pickUp.enabled = true;

            base.OnCountDownFinish();
        }

        protected override void OnGameFinished()
        {
            base.OnGameFinished();
            Game.Get().GetPickUp().enabled = false;
        }


        public override void UpdateSquareMark(PlayerStats killer)
        {
            // Only acts while the first square mark is enabled; OnStart enables all of them.
            if (m_squareMarks[0].enabled)
            {
                //Get winning player
                List<PlayerStats> players = PlayerManager.main.activePlayers;

                // Starts from the marked player, so on a tie the current holder keeps the squares;
                // only a strictly lower remaining score replaces it. Example with goal 5: team A
                // with 3 kills scores 2 and team B with 1 kill scores 4, so a team A player wins.
                // With nothing marked yet, at least one active player is required.
                PlayerStats winningPlayer = (m_markedPlayer == null) ? (players[0]) : m_markedPlayer;

                for (int i = 0; i < players.Count; ++i)
                {
                    if (GetTeamOfPlayerScore(players[i]) < GetTeamOfPlayerScore(winningPlayer))
                    {
                        winningPlayer = players[i];
                    }
                }

                if (winningPlayer != null)
                {
                    int currentTeam = -1;
                    if (m_markedPlayer != null)
                        currentTeam = m_markedPlayer.GetTeam();

                    // currentTeam is -1 when nobody is marked, so the first leader always gets the
                    // squares; a new leading team takes them with a sound, while the same team
                    // leading again adds a kill to every square.
                    if (currentTeam != winningPlayer.GetTeam())
                    {
                        SoundLibrary.Get().PlaySound(SoundLibrary.EffectList.GainWinnerSquare, winningPlayer.gameObject);

                        //Give squares to new team, and remove the old ones
                        FindWinningSquaresAndGiveToTeam(winningPlayer.GetTeam());
                    }

                    else
                    {
                        //Increase kill square
                        for (int i = 0; i < m_squareMarks.Length; ++i)
                        {
                            m_squareMarks[i].AddKill().Execute();
                        }

                    }

                    m_markedPlayer = winningPlayer;
                    UpdateSquareMarkOffset();
                }
                else
                {
                    for (int i = 0; i < m_squareMarks.Length; ++i)
                    {
                        m_squareMarks[i].SetTarget(null);
                    }
                }
            }
        }

        protected override void OnFinish()
        {


			// The finish sequence is built only for a won match; base.OnFinish runs afterwards in
			// every case.
			if (finishMode == FinishMode.Won)
			{
				ActionList finish = new ActionList();

                finish.Add(new BlockActivePlayersAtackAction());
				finish.Add(new Game.SetStateAction(Game.State.Results));
                // Slows time to 0.1 through m_slowMoDummy until a FinishTimeMultiplierAction
                // restores it.
                finish.Add(new MultiplyTimeAction(m_slowMoDummy, 0.1f));
                for (int i = 0; i < winningTeam.Count; ++i)
                {
                    // Only winning members whose pulse effects are initialized get the end wave.
                    if (winningTeam[i].c_playerPulseEffects.initialized)
                    {
                        finish.Add(winningTeam[i].c_playerPulseEffects.WaveMatchEndExecuteAction());
                    }
                }

                // Logo path: wait 0.1, restore time, deactivate the game, then show the logo clear
                // screen; otherwise wait 0.3, restore time and go to the quick transition or the
                // score screen.
                if (TestSettings.Get().finishCatchWithLogo)
                {
                    CoopClearScreen clearScreen = CoopClearScreen.Create(CoopClearScreen.Mode.ShowLogo, GameManagersSet.main);

                    finish.Add(new WaitAction(0.1f));
                    finish.Add(new FinishTimeMultiplierAction(m_slowMoDummy));
                    // Game.Get().Deactivate() is invoked now, while the list is assembled;
                    // ExecuteAction wraps what it returns.
                    finish.Add(new ExecuteAction(Game.Get().Deactivate()));

                    finish.Add(clearScreen);
                }
                else
                {
                    finish.Add(new WaitAction(0.3f));
                    finish.Add(new FinishTimeMultiplierAction(m_slowMoDummy));

                    if (GameMetaMode.current.quickTransitionBetweenMatches)
                    {
                        finish.Add(MatchToMatchTransition.Get());
                    }
                    else
                    {
                        finish.Add(ScoreScreen.Get());
                    }
                }

				finish.Execute();
			}

            base.OnFinish();
        }

        protected override void SetScenarioParams(ScenarioArea scenarioArea)
        {
            // Picks the lowest of four colour slots not taken by an active player's index as the
            // colour offset. Example: players with indices 0 and 2 leave slot 1 free first, so the
            // offset is 1; with 0 and 1 taken it is 2. If all four are taken it stays at 1. Player
            // indices must lie in 0 to 3.
            int  m_comboColors = 1;
            bool[] empyColor = { true, true, true, true };

            //Mark colors used by active players
            for(int i = 0; i < PlayerManager.main.numActivePlayers; ++i)
            {
                empyColor[PlayerManager.main.activePlayers[i].GetPlayerIndex()] = false;
            }

            //Find first empty color
            for(int i = 0; i < empyColor.Length; ++i)
            {
                if(empyColor[i])
                {
                    m_comboColors = i; //Choose the first color with no player
                    break;
                }
            }

            scenarioArea.colorOffset = m_comboColors;
            scenarioArea.mainSide = 0;
        }

       

        public void OnScenarioAreaChange(lemon.Event caller)
        {
        }

        public void OnPickUpCatched(lemon.Event caller)
        {
            if (!isActive)
                return;

            // alreadyFinish is true when any active player's own kills equal the goal; in that
            // case the delayed spawn-down is skipped.
            bool alreadyFinish = false;
            List<PlayerStats> players = PlayerManager.main.activePlayers;
            for (int i = 0; i < players.Count; ++i)
                alreadyFinish |= GetKillGoal() - players[i].GetTotalKills() == 0;

            UpdateSquareMark(null);

            if (!alreadyFinish)
                m_onPickUpCatch.Execute();

            // The returned value is dropped; the call is made so the stored completion gets
            // refreshed.
            CalculateMatchPercentage();
        }

        public float GetKillGoal()
        {
            return m_scoreGoal;
        }

        /// <summary>
        /// Remaining kills to the goal for the player's team: goal 5 with 2 team kills gives 3, so
        /// lower is better.
        /// </summary>
        public override float GetTeamOfPlayerScore(PlayerStats player)
        {
            return m_scoreGoal - teams[player.GetTeam()].GetTotalKills();
        }

        public override float GetPlayerIndividualScore(PlayerStats player)
        {
            // Same countdown for one player alone: goal 5 with 4 kills gives 1.
            return m_scoreGoal - player.GetTotalKills();
        }

        public override float GetInitialScore(PlayerStats player)
        {
            return m_scoreGoal;
        }

        /// <summary>
        /// Match point when any active player is exactly one kill short, e.g. 4 kills with goal 5.
        /// </summary>
        public override bool IsMatchPoint()
        {
            bool matchPoint = false;
            List<PlayerStats> players = PlayerManager.main.activePlayers;
            for (int i = 0; i < players.Count; i++)
                matchPoint |= GetKillGoal() - players[i].GetTotalKills() == 1;

            return matchPoint;
        }

        public override float CalculateMatchPercentage()
        {
            List<PlayerStats> players = PlayerManager.main.activePlayers;

            // Uses the best individual kill count, not team totals. Example: best 3 kills with
            // goal 5 gives 3 / 5 = 0.6; the float goal keeps the division from truncating to 0.
            int maxScore = 0;
            for (int i = 0; i < players.Count; i++)
                maxScore = Mathf.Max(maxScore, players[i].GetTotalKills());

            UpdateCompletePercenage(maxScore / GetKillGoal());
            return m_currentMatchCompleted;
        }

        public override bool CheckWinCondition()
        {
            // Teams are checked in array order, so the first one at or past the goal wins and is
            // stored in winningTeam.
            for(int i = 0; i < teams.Length; ++i)
            {
                if(teams[i].GetTotalKills() >= GetKillGoal())
                {
                    winningTeam = teams[i];
                    return true;
                }
            }

            return false;
        }

        public override bool CheckFailCondition()
        {
            // This mode has no fail condition.
            return false;
        }

        public override float GetWorstPlayerScore()
        {
            List<PlayerStats> players = PlayerManager.main.activePlayers;

            // Starts from the goal and drops to the smallest kill count among active players; with
            // no players it returns the goal.
            float worseResult = GetInitialScore(null);
            for (int i = 0; i < players.Count; i++)
                worseResult = Mathf.Min(worseResult, players[i].GetTotalKills());

            return worseResult;
        }


        public override void SetPlayerScore(PlayerStats player, float score)
        {
            // Fractional scores are truncated toward zero when stored as kills.
            player.SetTotalKills((int)score);
        }


        /// <summary>
        /// Moves every active player to the arena's bottom edge at y = -height / 2, keeping x and
        /// z: with height 10 they land at y = -5. Step returns Stopped after a single pass.
        /// </summary>
        public class SpawnDownAction : Action
        {
            public SpawnDownAction() { }
            protected override ActionStatus Step()
            {
                float scenarioBot = -Game.Get().GetScenarioArea().GetHeight() * 0.5f;

                for (int i = 0; i < PlayerManager.main.activePlayers.Count; ++i)
                {
                    var playerCharacter = PlayerManager.main.activePlayers[i];
                    Vector3 position = playerCharacter.transform.position;
                    position = new Vector3(position.x, scenarioBot, position.z);
                    playerCharacter.transform.position = position; 
                }

                return ActionStatus.Stopped;
            }
        }
    } 
} 
