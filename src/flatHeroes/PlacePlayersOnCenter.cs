/*
 * Places players in a row of slots in front of the camera as icons, then can chain a follow-up
 * animation. OnStart rebuilds the parallel list from the current player list. For each player it
 * switches to icon mode, parents to the camera, scales, moves to a slot, and records that slot in
 * m_playerPositionIndices by player index. A pending PushUpdate or postAnimation makes OnStart
 * also build a follow-up from those recorded slots: either a rearrangement to a new player list or
 * the party score finale. Step runs that follow-up once placement finishes, and OnFinish leaves
 * the listed players sticky and parented to the camera.
 */
using lemon;
using System.Collections.Generic;
using UnityEngine;

namespace flatHeroes
{
    public partial class PlacePlayersOnCenter : ActionParallelList
    {
        public enum Mode
        {
            JustActive,
            All,
        }

        public enum PostAnimation
        {
            None,
            RearrangePlayers,
            UpdateScores,
        }

        /// <summary>
        /// JustActive lays out only the listed players, in consecutive slots. All reserves a slot
        /// for every player by player index and brings in the players who are missing.
        /// </summary>
        public Mode mode;
        public float moveTime = 0.5f;
        /// <summary>
        /// A value of -1 means no override; CalculateSpaceBetweenPlayers and CalculateFarFromCamera
        /// check for it.
        /// </summary>
        public float overrideSpaceBetweenPlayers = -1f;
        public float overrideFarFromCamera = -1f;
        /// <summary>
        /// This is consumed once: OnStart resets it to None after acting on it.
        /// </summary>
        public PostAnimation postAnimation;
        public float downOffset;

        public PlayerManager playerManager;
        /// <summary>
        /// An optional fixed list. When it is null, GetPlayerList reads the manager's activePlayers
        /// on each call.
        /// </summary>
        List<PlayerStats> m_activePlayers;
        List<PlayerStats> m_activePlayersUpdate;

        /// <summary>
        /// Maps player index to slot index from the last OnStart, with -1 for players not placed.
        /// UpdatePlayers and ShowPartyScores compare against it to decide who has to move.
        /// </summary>
        int[] m_playerPositionIndices;
        Action m_postAnimationAction;
        /// <summary>
        /// Guards Step so the follow-up is executed only once per run.
        /// </summary>
        bool m_rearrangeExecuted;

        public PlacePlayersOnCenter(List<PlayerStats> activePlayers)
        {
            name = "place players on center";

            m_activePlayers = activePlayers;
            playerManager = PlayerManager.main;
            m_playerPositionIndices = new int[playerManager.numPlayers2];
        }

        public PlacePlayersOnCenter(PlayerManager playerManager)
        {
            name  = "place players on center";

            this.playerManager = playerManager;
            m_playerPositionIndices = new int[playerManager.numPlayers2];
        }

        public PlacePlayersOnCenter()
        {
            name = "place players on center";

            playerManager = PlayerManager.main;
            m_playerPositionIndices = new int[playerManager.numPlayers2];
        }

        public void OverrideActivePlayers(List<PlayerStats> activePlayers)
        {
            m_activePlayers = activePlayers;
        }

        protected override void OnStart()
        {
            // Resetting here matters because the same instance is started repeatedly. A dummy
            // action is the follow-up whenever nothing else gets built.
            Clear();
            m_rearrangeExecuted = false;
            m_postAnimationAction = Action.dummy;

            var activePlayers = GetPlayerList();
            var totalActive = activePlayers.Count;

            // With no players in JustActive mode the list stays empty, and slots are not reset.
            // Any pending postAnimation is also left in place for a later run.
            if(totalActive <= 0 && mode == Mode.JustActive)
            {
                base.OnStart();
                return;
            }

            // Every slot is cleared before filling, so players placed in an earlier run are not
            // counted as placed now.
            for (int i = 0; i < m_playerPositionIndices.Length; i++)
            {
                m_playerPositionIndices[i] = -1;
            }

            Vector3 initial, gap;
            // Mode.All sizes the row for every player so slots stay tied to player index.
            // JustActive sizes it only for the listed count.
            CalculcateInitialAndEndPlayerPosition(mode == Mode.All ? PlayerManager.main.numPlayers2 : totalActive, out initial, out gap);
            
            for (int i = 0; i < totalActive; i++)
            {
                var target = activePlayers[i];
                m_playerPositionIndices[target.GetPlayerIndex()] = i;

                Add(new SetPlayerModeAction(target, PlayerStats.Mode.Icon));
                Add(new SetParentAction(target.transform, CameraUtils.main.transform));

                var scale = new ScaleInterpolation(target.transform, PlayerStats.defaultScale, moveTime, Ease.InQuad);
                Add(scale);

                bool localSpace = false;
                // Normally this is slot i along the row. In All mode the player index picks the
                // slot instead: with players 0 and 2 listed, player 2 sits at initial + 2 * gap
                // and slot 1 stays free for player 1.
                var end = initial + i * gap;
                if(mode == Mode.All)
                {
                    end = initial + target.GetPlayerIndex() * gap;
                }

                if(localSpace)
                    end -= CameraUtils.main.transform.position;

                // The sticky offset is stored relative to the camera position, which is how the
                // player holds the slot while the camera moves.
                target.c_playerMovement.stickyOffset = end - CameraUtils.main.transform.position;

                var position = new PositionInterpolation(target.transform, end, moveTime, Ease.OutBackLight);
                position.useLocalValues = localSpace;
                position.useCurrentValueAsStart = true;

                if(localSpace) //one farme to give CameraUtils.localPosZero time to update
                    Add(new DelayedFrameAction(position));
                else
                    Add(position);
            }

            if(mode == Mode.All)
            {
                // This is a second pass for All mode. Players who got no slot in the first pass
                // are activated, placed 5 units below their slot, and slid up into it.
                for (int i = 0; i < PlayerManager.numPlayers; i++)
                {
                    if(m_playerPositionIndices[i] != -1)
                        continue;

                    var target = playerManager.allPlayers[i];

                    Add(new SetPlayerModeAction(target, PlayerStats.Mode.Icon));
                    Add(new SetParentAction(target.transform, CameraUtils.main.transform));

                    var scale = new ScaleInterpolation(target.transform, PlayerStats.defaultScale, moveTime, Ease.InQuad);
                    Add(scale);

                    bool localSpace = false;
                    var end = initial + target.GetPlayerIndex() * gap;

                    if(localSpace)
                        end -= CameraUtils.main.transform.position;
                        
                    target.c_playerMovement.stickyOffset = end - CameraUtils.main.transform.position;

                    var start = end + Vector3.down * 5f;
                    target.transform.position = start;
                    playerManager.ActivatePlayer(target.GetPlayerIndex());

                    var position = new PositionInterpolation(target.transform, start, end, moveTime, Ease.OutBackLight);
                    position.useLocalValues = localSpace;

                    if(localSpace) //one farme to give CameraUtils.localPosZero time to update
                        Add(new DelayedFrameAction(position));
                    else
                        Add(position);
                }
            }

            // Follow-ups are built here, after the placement loop, because they read the slots
            // just written to m_playerPositionIndices.
            switch(postAnimation)
            {
                case PostAnimation.RearrangePlayers:
                    // The pending list is cleared once used, so a later run does not apply it
                    // again.
                    UpdatePlayers(m_activePlayersUpdate);
                    m_activePlayersUpdate = null;
                    break;

                case PostAnimation.UpdateScores:
                    ShowPartyScores();
                    break;
            }

            postAnimation = PostAnimation.None;
            
            base.OnStart();
        }

        float CalculateFarFromCamera()
        {
            if(overrideFarFromCamera != -1)
                return overrideFarFromCamera;

            const float something = 8f;
            // The result is capped at 8. A next scenario size of 5 gives min(8, 7) = 7, while a
            // size of 10 gives min(8, 14) = 8.
            var area = Game.Get().GetScenarioArea().nextScenarioSize * 1.4f;

            return Mathf.Min(something, area);
        }

        float CalculateSpaceBetweenPlayers()
        {
            if(overrideSpaceBetweenPlayers != -1)
                return overrideSpaceBetweenPlayers;

            // Competitive modes space players twice as far apart.
            return GameMode.current.isCompetitive ? .18f : .09f;
        }

        List<PlayerStats> GetPlayerList()
        {
            var list = m_activePlayers;

            if(m_activePlayers == null)
                list = playerManager.activePlayers;

            return list;
        }

        /// <summary>
        /// This only records the request. The rearrangement itself is built during the next
        /// OnStart, after placement.
        /// </summary>
        public void PushUpdate(List<PlayerStats> newActivePlayers)
        {
            m_activePlayersUpdate = newActivePlayers;
            postAnimation = PostAnimation.RearrangePlayers;
        }

        /// <summary>
        /// Builds the follow-up that moves from the recorded layout to newActivePlayers. If every
        /// reference matches in the same order, or the mode is All, the follow-up is a dummy.
        /// Otherwise kept players slide to new consecutive slots, newcomers pop in, and players who
        /// had a slot but are absent from the new list shrink to circles and are deactivated.
        /// </summary>
        public void UpdatePlayers(List<PlayerStats> newActivePlayers)
        {
            var list = GetPlayerList();
            
            bool sameOrder = newActivePlayers.Count == list.Count;
            bool sameRefernces = false;
            
            //getting played stats -> just checking references
            if(sameOrder)
            {
                sameRefernces = true;

                for(int i = 0; i < newActivePlayers.Count; i++)
                {
                    sameRefernces &= newActivePlayers[i] == list[i];
                }
            }

            if(sameRefernces || mode == Mode.All)
            {
                m_postAnimationAction = Action.dummy;
                return;
            }


            // Both arrays are indexed by player index. hasBeenProcessed marks who is in the new
            // list; wasProcessed marks who the loop below has handled.
            var hasBeenProcessed = new bool[playerManager.numPlayers2];
            var wasProcessed = new bool[playerManager.numPlayers2];

            for (int i = 0; i < playerManager.numPlayers2; i++)
            {
                hasBeenProcessed[i] = false;
                wasProcessed[i] = false;
            }

            for (int i = 0; i < newActivePlayers.Count; i++)
            {
                hasBeenProcessed[newActivePlayers[i].GetPlayerIndex()] = true;
            }

            ActionParallelList convertToCircle = new ActionParallelList();
            ActionParallelList fromLeftPlaces = new ActionParallelList();
            ActionParallelList toNewPlaces = new ActionParallelList();
            
            float delayFromLeft = 0f;
            float delayBetweenFromLeft = 0.08f;

            float delayToNew = 0f;
            float delayBetweenToNew = 0.08f;

            //calculating
            Vector3 initial, gap;
            CalculcateInitialAndEndPlayerPosition(newActivePlayers.Count, out initial, out gap);
            
            int stillInSamePlaceCounter = 0;
            int playersLeft = 0;

            for (int i = 0; i < newActivePlayers.Count; i++)
            {
                var target = newActivePlayers[i];
                var targetIndex = target.GetPlayerIndex();

                wasProcessed[targetIndex] = true;

                // True when this player held a slot in the last layout.
                bool wasActive_ = m_playerPositionIndices[targetIndex] != -1;

                if(wasActive_ == hasBeenProcessed[targetIndex]) //player didn't change state
                {
                    if(wasActive_) //play was active, still is
                    {
                        //only do something if it is in another position
                        if(m_playerPositionIndices[targetIndex] != stillInSamePlaceCounter || !sameOrder)
                        {
                            // The slot is the next free one. For example, with slots 0, 1 and 2
                            // and the player in slot 1 gone, the former slot-2 player takes slot 1
                            // and slides there, starting 0.08 s after the previous mover. When the
                            // player count changed, every kept player is re-tweened.
                            var end = initial + stillInSamePlaceCounter * gap;
                            
                            target.c_playerMovement.stickyOffset = end - CameraUtils.main.transform.position;

                            var position = new PositionInterpolation(target.transform, end, .4f, Ease.OutQuad);
                            position.useCurrentValueAsStart = true;
                            position.useLocalValues = false;

                            
                            fromLeftPlaces.AddWithDelay(position, delayFromLeft);
                            delayFromLeft += delayBetweenFromLeft;
                        }
                        // Counts the slots handed out so far. Newcomers share this counter, so
                        // kept and new players fill the row in list order.
                        stillInSamePlaceCounter++;
                    }
                }
                else
                {
                    if(wasActive_) //player left
                    {
                        convertToCircle.Add(target.ConvertToCircle(.2f, target.m_color));
                    }
                    else
                    {
                        var end = initial + stillInSamePlaceCounter * gap;
                        
                        target.c_playerMovement.stickyOffset = end - CameraUtils.main.transform.position;
                        
                        // The newcomer starts 0.2 above its slot, because subtracting Vector3.down
                        // adds upward, and drops in while scaling up from 0. Activation and Show
                        // run in parallel with the drop.
                        var toPosition = new PositionInterpolation(target.transform, end - Vector3.down * .2f, end, .2f, Ease.OutBack);
                        toPosition.useLocalValues = false;

                        var scale = new ScaleInterpolation(target.transform, 0f, PlayerStats.defaultScale, .2f, Ease.OutBackLight);
                        
                        var enterAction = new ActionParallelList();
                        enterAction.Add(new ActivatePlayerAction(targetIndex));
                        enterAction.Add(toPosition);
                        enterAction.Add(scale);
                        enterAction.Add(target.Show());

                        toNewPlaces.AddWithDelay(enterAction, delayToNew);
                        delayToNew += delayBetweenToNew;

                        stillInSamePlaceCounter++;
                    }
                }
            }

            // Players who held a slot but were never reached in the new list leave: they shrink to
            // circles and are then deactivated, in that order.
            foreach (var player in playerManager.allPlayers)
            {
                var index = player.GetPlayerIndex();
                bool wasActive = m_playerPositionIndices[index] != -1;

                if(wasActive && !wasProcessed[index]) // was active and isn't there anymore
                {
                    ActionList leaving = new ActionList();

                    leaving.Add(player.ConvertToCircle(.2f, player.m_color));
                    leaving.Add(new DeactivatePlayerAction(index));

                    convertToCircle.Add(leaving);
                    playersLeft++;
                }
            }

            var finalAction = new ActionParallelList();
            finalAction.Add(convertToCircle);

            // Leavers start at 0. Kept players start 0.16 s later if anyone left, and newcomers
            // start after 0.8 of the kept players' stagger. For example, with 3 movers
            // (delayFromLeft ends at 0.24) and one leaver, newcomers start at 0.16 + 0.16 * 0.8 =
            // 0.288 s.
            float delayToNewAction = playersLeft > 0 ? .16f : 0f;

            finalAction.AddWithDelay(fromLeftPlaces, delayToNewAction);
            delayToNewAction += (delayFromLeft - delayBetweenFromLeft) * .8f; //* .8f because its parallel (some overlap)
            finalAction.AddWithDelay(toNewPlaces, delayToNewAction);

            m_postAnimationAction.name = "rearange players";
            m_postAnimationAction = finalAction;
        }

        /// <summary>
        /// Once the placement list reports Stopped, the follow-up is executed a single time and its
        /// status is returned instead. This action therefore finishes only when the follow-up does.
        /// </summary>
        protected override ActionStatus Step()
        {
            var step = base.Step();

            if(step == ActionStatus.Stopped)
            {
                if(!m_rearrangeExecuted)
                {
                    m_postAnimationAction.Execute();
                    m_rearrangeExecuted = true;
                }

                return m_postAnimationAction.status;
            }

            return step;
        }

        /// <summary>
        /// Builds the party finale. It refreshes each listed player's score text, picks the match
        /// winner and awards it a point, and flies each targeted winner square into its player. It
        /// then counts up the winner's score and can slide players into descending party-score
        /// order.
        /// </summary>
        public void ShowPartyScores()
        {
            var list = GetPlayerList();

            //update the score just in case (it should be the same)
            for (int i = 0; i < list.Count; i++)
            {
                var line = Game.partyMetaMode.GetPlayerScore(list[i].GetPlayerIndex()).ToString();
                list[i].c_playerScoreText.UpdateScore(line);
            }


            //preparing first winner stuff
            var partyWinningIcon = GetMatchWinner();

            // GetMatchWinner indexes the first entry of PlayerManager.main.activePlayers, so at
            // least one player must be active.
            var partyWinningIndex = partyWinningIcon.GetPlayerIndex();

            // The text is built from the score before AddPointToPlayerScore, plus one, so it shows
            // the score the point produces.
            string newScoreText = (Game.partyMetaMode.GetPlayerScore(partyWinningIndex) + 1).ToString();
            Game.partyMetaMode.AddPointToPlayerScore(partyWinningIndex);


            //preparing the finale
            var newOrderList = PlayerManager.main.GenerateActivePlayersList();
            // Sorted by descending party score. List.Sort is not stable, so tied players may swap
            // places.
            newOrderList.Sort(ComparePartyScores);

            bool sameOrder = list.Count == list.Count;
            bool sameRefernces = false;
            
            //getting played stats -> just checking references
            if(sameOrder)
            {
                sameRefernces = true;

                for(int i = 0; i < list.Count; i++)
                {
                    sameRefernces &= list[i] == list[i];
                }
            }


            var pointerOverTeamber = new ActionParallelList();
            Vector3 intoSquareOffset = Vector3.zero;
            Vector3 intoMeOffset = Vector3.forward * .15f;

            float winnerBlockDelay = 0f;
            float winnerBlockDelayGapTime = .1f;

            var winnerSquares = Game.Get().GetWinningSquares();
            for(int i = 0; i < winnerSquares.Length; i++)
            {
                var square = winnerSquares[i];
                // positionToRightSide is set on each square, including squares with no target;
                // OnFinish clears it again.
                winnerSquares[i].positionToRightSide = true;

                var winnerTarget = square.m_target;
                if(winnerTarget == null)
                    continue;

                var playerStats = winnerTarget.GetComponent<PlayerStats>();

                // Each square with a target flies to its player's position plus 0.15 forward while
                // turning 180 degrees. updatePosition receives this interpolation, the winner's
                // transform and the same offset.
                var intoTheSquare = new PositionInterpolation(square.transform, intoMeOffset, .5f, Ease.InBackLight);
                intoTheSquare.useCurrentValueAsStart = true;
                intoTheSquare.useLocalValues = false;

                var updatePosition = new SetEndPositionFromTransform(intoTheSquare, winnerTarget.transform);
                updatePosition.useLocal = false;
                updatePosition.offset = intoMeOffset;

                var point = new ActionParallelList();
                point.Add(updatePosition);
                point.Add(intoTheSquare);
                point.Add(new RotationInterpolationEuler(square.transform, new Vector3(0, 0, -180), 1f, Ease.OutCirc));
                
                var dot = new ActionParallelList();
                // The vibration runs in real time mode.
                dot.timeMode = TimeMode.Real;

                dot.Add(new GamePadVibrateAction(0, VibrateRotor.Strong, 1f, .6f, .2f, Ease.OutCirc));
                dot.AddWithDelay(new GamePadVibrateAction(0, VibrateRotor.Weak, 1f, .6f, .13f, Ease.OutCirc), .07f);

                // The rumble starts 0.9 s into the square's animation.
                point.AddWithDelay(new ExecuteAction(dot), .9f);


                var setFollow = new WinnerSquareSetFollowPlayerAction(square, false);
                var loseTarget = new WinnerSquareSetTargetAction(square, null);

                // For each square, in order: stop following, fly in, drop the target, hide the
                // square, then play the gain sound. Successive squares start 0.1 s apart.
                var sequence = new ActionList();
                sequence.Add(setFollow);
                sequence.Add(point);
                sequence.Add(loseTarget);
                sequence.Add(new ActivateGameObject(square.gameObject, false));
                sequence.Add(new SoundLibrary.CallPlaySoundAction(SoundLibrary.EffectList.GainWinnerSquare));

                pointerOverTeamber.AddWithDelay(sequence, winnerBlockDelay);
                winnerBlockDelay += winnerBlockDelayGapTime;
            }

            // The finale runs as a sequence: show scores, wait 0.4 s, run the squares, count up
            // the score, wait 1.2 s, then the optional rearrangement.
            var finale = new ActionList();
            finale.Add(new ShowScoresActivePlayers());
            finale.Add(new WaitAction(.4f));
            finale.Add(pointerOverTeamber);
            finale.Add(partyWinningIcon.c_playerScoreText.TransitionToScore(newScoreText));
            finale.Add(new WaitAction(1.2f));
            
            if(sameRefernces || mode == Mode.All)
            {
                var rearrange = new ActionParallelList();

                float playerMoveDelay = 0f;
                float playerMoveDelayGapTime = .08f;

                Vector3 initial, gap;
                CalculcateInitialAndEndPlayerPosition(newOrderList.Count, out initial, out gap);

                for(int i = 0; i < newOrderList.Count; i++)
                {
                    var target = newOrderList[i];
                    var targetIndex = target.GetPlayerIndex();

                    // Players already in their sorted slot stay put. Others slide there 0.08 s
                    // apart; for example, a player in slot 2 who sorts first moves to initial.
                    if(i == m_playerPositionIndices[targetIndex])
                        continue;

                    var end = initial + i * gap;

                    target.c_playerMovement.stickyOffset = end - CameraUtils.main.transform.position;

                    var position = new PositionInterpolation(target.transform, end, .4f, Ease.OutQuad);
                    position.useCurrentValueAsStart = true;
                    position.useLocalValues = false;

                    rearrange.AddWithDelay(position, playerMoveDelay);
                    playerMoveDelay += playerMoveDelayGapTime;
                }

                finale.Add(rearrange);
            }


            m_postAnimationAction.name = "rearange players";
            m_postAnimationAction = finale;
        }

        /// <summary>
        /// Picks the active player whose initial score minus team score is largest, with ties
        /// keeping the earlier player. For example, initial 5 with team scores 2 and 0 gives 3 and
        /// 5, so the second player wins.
        /// </summary>
        PlayerStats GetMatchWinner()
        {
            var active = PlayerManager.main.activePlayers;

            var winner = active[0];
            
            var res = GameMode.current.GetInitialScore(winner) - GameMode.current.GetTeamOfPlayerScore(winner);

            for (int i = 1; i < PlayerManager.main.numActivePlayers; i++)
            {
                var score = GameMode.current.GetInitialScore(active[i]) - GameMode.current.GetTeamOfPlayerScore(active[i]);
                if(score > res)
                {
                    winner = active[i];
                    res = score;
                }
            }
        
            return winner;
        }

        /// <summary>
        /// Comparer for descending order: scores 3 and 5 return 1, which puts b first.
        /// </summary>
        int ComparePartyScores(PlayerStats a, PlayerStats b)
        {
            var ar = Game.partyMetaMode.GetPlayerScore(a.GetPlayerIndex());
            var br = Game.partyMetaMode.GetPlayerScore(b.GetPlayerIndex());

            if(ar < br)
                return 1;
            else if(ar > br)
                return -1;
            
            return 0;
        }

        protected override void OnFinish()
        {
            base.OnFinish();

            //beware, everybody will be deddd (if they aren't)
            var list = GetPlayerList();

            var count = list.Count;
            // Each listed player gets the die position, Sticky mode and the camera as parent,
            // whether or not it is still alive.
            for (int i = 0; i < count; i++)
            {
                    list[i].SetDiePosition();
                    list[i].SetMode(PlayerStats.Mode.Sticky);
                    list[i].transform.parent = CameraUtils.main.transform;   
            }

            var winnerSquares = Game.Get().GetWinningSquares();
            for (int i = 0; i < winnerSquares.Length; i++)
            {
                // Undoes the positionToRightSide flag that ShowPartyScores set.
                winnerSquares[i].positionToRightSide = false;
            }
        }
    }
}
