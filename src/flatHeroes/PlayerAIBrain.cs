/*
 * Drives a computer-controlled player each frame. Update picks a routine by game mode. Each
 * routine first drifts the clumsiness value m_noobLevel from the score gap, then may start a melee
 * attack, a bullet repel or a shot, and finally sets a target position and walks toward it.
 * FindPathTo plans the walk: it steps greedily through AIHelper's platform graph and expands each
 * hop into PlayerPathNode waypoints through the AddNodes helpers. GoToTargetPosition turns those
 * waypoints into one queued action list. The three action groups are shared state: a running
 * attack suspends path following, and starting an attack stops the movement group.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
    public class PlayerAIBrain : MonoBehaviour
    {
        /// <summary>
        /// Waypoint of a planned route. Platform is the default kind, and Static marks spots beside
        /// dangerous edges. Wall and Air nodes also keep a normalized direction, either the wall
        /// normal or the steering direction for a jump, which GenerateGoToNode reads to choose its
        /// actions.
        /// </summary>
        private class PlayerPathNode
        {
            public enum NodeType
            {
                Platform,
                Static,
                Wall,
                Air,
                Count,
            }

            public Vector3 position;
            public NodeType nodeType;
            /// <summary>
            /// Set only by SetIsWall and SetIsAir, so it stays zero for nodes made with the
            /// constructor alone.
            /// </summary>
            public Vector3 direction;

            public PlayerPathNode(Vector3 position)
            {
                this.position = position;
                this.nodeType = NodeType.Platform;
            }

            /// <summary>
            /// Stored normalized, so a very short vector becomes zero under Unity's normalized
            /// rule.
            /// </summary>
            public void SetIsWall(Vector3 wallNormal)
            {
                nodeType = NodeType.Wall;
                direction = wallNormal.normalized;
            }

            public void SetIsAir(Vector3 airDirection)
            {
                nodeType = NodeType.Air;
                direction = airDirection.normalized;
            }

            public void SetIsStatic()
            {
                nodeType = NodeType.Static;
            }
        }
        

        /// <summary>
        /// Target the running route was planned for; GoToTargetPosition compares the new target
        /// with it to decide whether to drop the route.
        /// </summary>
        private Vector3 m_previousTargetPosition;
        /// <summary>
        /// Written by each mode routine before GoToTargetPosition runs, and drawn by OnDrawGizmos.
        /// </summary>
        private Vector3 m_currentTargetPosition;
        private PlayerStats m_player;
        private PlayerAIInterface m_playerAiInterface;
        /// <summary>
        /// Last chosen opponent, set by TryToAttackEnemy and by PlayRunner's search for the closest
        /// living runner; it may be null.
        /// </summary>
        private PlayerStats m_enemyPlayer;

        public PlayerStats player { get { return m_player; } }

        /// <summary>
        /// Three independent groups: path following, melee or repel attacks, and shots. A running
        /// attack group makes GoToTargetPosition return early, and committing to an attack stops
        /// the path group.
        /// </summary>
        private ActionParallelList m_currentActions = new ActionParallelList();
        private ActionParallelList m_attackActions = new ActionParallelList();
        private ActionParallelList m_shootActions = new ActionParallelList();
        /// <summary>
        /// World-unit ranges: within m_minAttackDistance the bot swings at once, within
        /// m_minDashAttackDistance it may dash toward the target first.
        /// </summary>
        private float m_minDashAttackDistance = 2.0f;
        private float m_minAttackDistance = 0.5f;
        /// <summary>
        /// Holds a bit mask, not a layer index, because Start shifts 1 by the layer number; this
        /// form is what Physics.SphereCast takes as its mask.
        /// </summary>
        private int m_platformLayer;
        private float m_jumpedFromWall = -1;
        /// <summary>
        /// Clumsiness factor. Higher values add aim jitter, skip repels, make dashes less likely
        /// and lengthen reaction delays. It starts in [0.2, 0.8], and every mode routine clamps it
        /// to [0, 0.6] each frame.
        /// </summary>
        private float m_noobLevel;
        /// <summary>
        /// Per-second drift of m_noobLevel, scaled by 0.05 when the mode routines apply it.
        /// UpdateNoobAccelerationBasedOnScore sets it and keeps it within [-0.5, 0.3].
        /// </summary>
        private float m_noobLevelAcceleration;

        /// <summary>
        /// Reused buffer that FindPathTo clears and refills each time a route is planned;
        /// OnDrawGizmos draws it.
        /// </summary>
        private List<PlayerPathNode> m_lastPath = new List<PlayerPathNode>();
        /// <summary>
        /// Counts up while a route runs and wraps to zero after 8 seconds. It is also reset when
        /// the target moves far enough to drop the route.
        /// </summary>
        private float m_cancelActionsTimer = 0;

        /// <summary>
        /// Caches the sibling components. Unity calls Start before the first Update, so the
        /// per-frame routines can rely on these references being set.
        /// </summary>
        void Start()
        {
            // Each bot gets its own starting skill. The first mode routine call pulls it into [0,
            // 0.6].
            m_noobLevel = Random.Range(0.2f, 0.8f);

            m_player = gameObject.GetComponent<PlayerStats>();
            m_playerAiInterface = gameObject.GetComponent<PlayerAIInterface>();
            m_platformLayer = 1 << LayerMask.NameToLayer("PlatformLayer");
        }

        /// <summary>
        /// Bumping into another player drops the route 60% of the time. GoToTargetPosition plans
        /// only while the movement group is inactive, so the next plan starts from the new
        /// position.
        /// </summary>
        void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.CompareTag(PlayerStats.playerTag)
                && Random.value < 0.6f)
            {
                CancelCurrentActions();
            }
        }

        /// <summary>
        /// Acts only while the controller type is AIBrain, so a player steered another way is left
        /// alone. Dead or frozen players issue nothing.
        /// </summary>
        void Update()
        {
            if (m_player.c_playerController.type != MenuInput.ControllerType.AIBrain)
                return;

            if (m_player.IsAlive() && !m_player.IsFrozen())
            {
                // For half a second after a repel the bot issues no commands at all, neither a new
                // route nor an attack.
                float timeSinceLastRepel = Time.time - m_player.c_attackCircle.timeStampOfLastRepel;
                if (timeSinceLastRepel < 0.5f)
                    return;

                Game.Mode mode = Game.Get().GetMode();
                // Modes without a case leave the bot idle.
                switch(mode)
                {
                    case Game.Mode.DeathMatch:
                        PlayDeathMatch();
                    break;
                    case Game.Mode.Catch:
                        PlayCatch();
                    break;
                    case Game.Mode.Runner:
                        PlayRunner();
                    break;
                    case Game.Mode.Zones:
                        PlayZones();
                    break;
                }
            }
        }

        /// <summary>
        /// Zones mode: fight whatever is in reach, then head for the zone centre unless the bot is
        /// already holding the zone.
        /// </summary>
        void PlayZones()
        {
            UpdateNoobAccelerationBasedOnScore();
            m_noobLevel = Mathf.Clamp(m_noobLevel + (m_noobLevelAcceleration * 0.05f) * Time.deltaTime, 0.0f, 0.6f);

            // Short-circuit chain: the first routine that starts something stops the later ones
            // from being tried this frame. The body is empty because only the calls' side effects
            // matter.
            if (TryToRepelBullets()
                || TryToAttackEnemy()
                || TryToAttackPickUp())
            {
            }

            // Recomputed every frame, so a moving zone drags the target along and can trigger a
            // re-plan.
            m_currentTargetPosition = FindPositionInZone();

            bool alreadyPlayingHere = false;
            ZonesVersus zones = Game.zonesVersusMode;
            // playersInArea is indexed by player index, so each index used here must be within its
            // bounds.
            if (zones.zone.playersInArea[m_player.GetPlayerIndex()] // player in zone
                && m_player.c_playerMovement.OnFloor()) // player on floor
            {
                // When the bot's team is already winning the zone, the bot stops its route and
                // stays where it is.
                if (zones.winningTeam.Contains(m_player))
                {
                    CancelCurrentActions();
                    alreadyPlayingHere = true;
                }
                else
                {
                    bool playerInSameTeamInZone = false;
                    List<PlayerStats> allActivePlayers = PlayerManager.main.activePlayers;
                    // The loop looks for any active player whose team differs from the bot's and
                    // who is inside the zone; the flag is set as soon as one is found.
                    for (int i = 0; i < allActivePlayers.Count; ++i)
                    {
                        PlayerStats otherPlayer = allActivePlayers[i];
                        if (otherPlayer.GetTeam() != m_player.GetTeam()
                            && zones.zone.playersInArea[otherPlayer.GetPlayerIndex()])
                        {
                            playerInSameTeamInZone = true;
                            break;
                        }
                    }

                    // If no such player is in the zone, the bot stops and holds its spot.
                    // Otherwise it keeps following its route to the zone centre.
                    if (playerInSameTeamInZone == false)
                    {
                        CancelCurrentActions();
                        alreadyPlayingHere = true;
                    }
                }
            }

            if (!alreadyPlayingHere)
                GoToTargetPosition();
        }

        /// <summary>
        /// Runner mode: the closest living member of the runner team decides the role. A bot that
        /// is itself a living runner measures a squared distance of 0 to itself, so it always picks
        /// itself and flees. Any other bot chases the nearest runner.
        /// </summary>
        void PlayRunner()
        {
            UpdateNoobAccelerationBasedOnScore();
            m_noobLevel = Mathf.Clamp(m_noobLevel + (m_noobLevelAcceleration * 0.05f) * Time.deltaTime, 0.0f, 0.6f);

            // Cleared every frame so a stale choice from another mode cannot survive the search.
            m_enemyPlayer = null;
            RunnerMode runnerMode = Game.runnerMode;
            GameMode.Team team = runnerMode.runnerTeam;
            float sqrClosestDistance = Mathf.Infinity;
            // A null runnerTeam leaves m_enemyPlayer null, which falls back to PlayCatch.
            if (team != null)
            {
                for (int i = 0; i < team.Count; ++i)
                {
                    PlayerStats other = team[i];
                    if (other.IsAlive())
                    {
                        float sqrDistance = (transform.position - other.transform.position).sqrMagnitude;
                        if (sqrDistance < sqrClosestDistance)
                        {
                            m_enemyPlayer = other;
                            sqrClosestDistance = sqrDistance;
                        }
                    }
                }
            }

            if (m_enemyPlayer == null)
            { // No runner left alive
                PlayCatch();
                return;
            }

            if (m_enemyPlayer == m_player)
            {
                // Fleeing bots head for a corner far from opponents and only try to repel bullets;
                // they never start a melee attack.
                m_currentTargetPosition = FindPositionFarFromPlayers();
                TryToRepelBullets();
                GoToTargetPosition();
            }
            else
            {
                // Chasing bots aim their shot at the chosen runner. TryToAttackEnemy picks its own
                // closest opponent and overwrites m_enemyPlayer, but the search at the top of this
                // method recomputes it every frame.
                m_currentTargetPosition = m_enemyPlayer.transform.position;
                TryToShootEnemy(m_enemyPlayer);
                TryToAttackEnemy();
                GoToTargetPosition();
            }
        }

        /// <summary>
        /// Deathmatch: attack whatever is in reach, then chase m_enemyPlayer. That field changes
        /// only when TryToAttackEnemy gets past its own checks. Otherwise, and while it is null,
        /// the previous target position is kept.
        /// </summary>
        void PlayDeathMatch()
        {
            UpdateNoobAccelerationBasedOnScore();
            m_noobLevel = Mathf.Clamp(m_noobLevel + (m_noobLevelAcceleration * 0.05f) * Time.deltaTime, 0.0f, 0.6f);

            if (TryToRepelBullets()
                || TryToAttackEnemy()
                || TryToAttackPickUp())
            {
            }

            if(m_enemyPlayer != null)
                m_currentTargetPosition = m_enemyPlayer.transform.position;

            GoToTargetPosition();
        }

        /// <summary>
        /// Catch: go for the pickup while it is Active. If it is missing or inactive, the last
        /// target position is kept.
        /// </summary>
        void PlayCatch()
        {
            UpdateNoobAccelerationBasedOnScore();
            m_noobLevel = Mathf.Clamp(m_noobLevel + (m_noobLevelAcceleration * 0.05f) * Time.deltaTime, 0.0f, 0.6f);

            // After a pickup attack is committed, the movement group is stopped so that a fresh
            // route is planned once the attack group ends.
            if (TryToAttackPickUp())
            {
                CancelCurrentActions();
            }

            PickUp pickUp = Game.Get().GetPickUp();
            if (pickUp != null && pickUp.status == PickUp.Status.Active)
            {
                m_currentTargetPosition = pickUp.currentPosition;
            }

            GoToTargetPosition();
        }

        /// <summary>
        /// Shifts m_noobLevelAcceleration according to how this bot's score compares with the
        /// others. Each score is GetInitialScore minus GetPlayerIndividualScore. The others' value
        /// weights the average for human players by 0.7 and the average for AI players by 0.3.
        /// </summary>
        private void UpdateNoobAccelerationBasedOnScore()
        {
            List<PlayerStats> activePlayers = PlayerManager.main.activePlayers;

            if (activePlayers.Count == 0)
                return;

            float myScore = GameMode.current.GetInitialScore(m_player) - GameMode.current.GetPlayerIndividualScore(m_player);
            float humanScore = 0;
            float humans = 0;
            float botScore = 0;
            float bots = 0;
            // The loop does not skip m_player, so this bot's own score counts toward its group's
            // average whenever it is in the list.
            for (int i = 0; i < activePlayers.Count; ++i)
            {
                PlayerStats player = activePlayers[i];
                if (player.c_playerController.IsAI())
                {
                    bots++;
                    botScore += GameMode.current.GetInitialScore(player) - GameMode.current.GetPlayerIndividualScore(player); 
                }
                else
                {
                    humans++;
                    humanScore += GameMode.current.GetInitialScore(player) - GameMode.current.GetPlayerIndividualScore(player);
                }
            }

            if (humans > 0)
                humanScore /= humans;
            if (bots > 0)
                botScore /= bots;

            float otherScore = humanScore * 0.7f + botScore * 0.3f;
            // The random factor lies in [-0.05, 0.3] and is mostly positive, so when the others'
            // value exceeds this bot's, the acceleration tends to fall. Example: a gap of 10, a
            // factor of 0.1 and a 0.02 s frame subtract 0.02.
            m_noobLevelAcceleration -= ((otherScore - myScore) * Random.Range(-0.05f, 0.3f)) * Time.deltaTime;
            // After the 0.05 scale used by the mode routines, this clamp limits m_noobLevel to a
            // drift of at most 0.025 per second downward or 0.015 per second upward.
            m_noobLevelAcceleration = Mathf.Clamp(m_noobLevelAcceleration, -0.5f, 0.3f);
        }

        /// <summary>
        /// Public; stops only the movement group and leaves attacks and shots running.
        /// </summary>
        public void CancelCurrentActions()
        {
            m_currentActions.Stop();
        }

        /// <summary>
        /// Keeps the bot moving toward m_currentTargetPosition. While an attack runs it does
        /// nothing. While a route runs it only decides whether to drop it. Otherwise it plans with
        /// FindPathTo and queues one go-to action per waypoint, with occasional random pauses.
        /// </summary>
        void GoToTargetPosition()
        {
            if (m_attackActions.isActive)
                return;

            if (m_currentActions.isActive)
            {
                // The timer only counts and wraps here; whether the route is dropped depends on
                // the target check below.
                if (m_cancelActionsTimer > 8.0f)
                {
                    m_cancelActionsTimer = 0.0f;
                }
                else
                {
                    m_cancelActionsTimer += Time.deltaTime;
                }
                // If target position changed and is far away, update path
                if ((m_previousTargetPosition - m_currentTargetPosition).sqrMagnitude > 2.5f)
                {
                    // The check compares a squared distance with 2.5, so the target must move more
                    // than about 1.58 units from the planned one. The route is then dropped and
                    // re-planned on a later frame.
                    m_cancelActionsTimer = 0.0f;
                    CancelCurrentActions();
                }
            }
            else
            {
                // Saved before planning so that later frames compare against the target this route
                // was built for.
                m_previousTargetPosition = m_currentTargetPosition;
                FindPathTo(transform.position, m_currentTargetPosition, m_lastPath);
                // FindPathTo returns an empty list only while AIHelper has no node map. In that
                // case nothing is queued and planning is retried next frame.
                if (m_lastPath.Count > 0)
                {
                    m_currentActions.Clear();

                    ActionList actionList = new ActionList();
                    // The first leg starts from the current position and each later leg from the
                    // previous waypoint, so every action knows the direction it is entered from.
                    actionList.Add(GenerateGoToNode(transform.position, m_lastPath[0]));
                    for (int i = 1; i < m_lastPath.Count; i++)
                    {
                        actionList.Add(GenerateGoToNode(m_lastPath[i - 1].position, m_lastPath[i]));
                        // Ends on the last waypoint, which FindPathTo always places at the
                        // requested target, so the stored target is the same after the loop.
                        m_currentTargetPosition = m_lastPath[i].position;

                        // A pause can follow a platform waypoint only when noob*0.5 - 0.25 beats a
                        // random value. With m_noobLevel capped at 0.6 the chance is at most 5%,
                        // and at 0.5 or below it is zero. Each pause lasts up to noob*0.1 seconds.
                        if (m_lastPath[i - 1].nodeType == PlayerPathNode.NodeType.Platform 
                            && (float)m_noobLevel * 0.5f - 0.25f > Random.value)
                        {
                            actionList.Add(new WaitAction(Random.Range(0, m_noobLevel * 0.1f)));
                        }
                    }

                    m_currentActions.Add(actionList);
                    m_currentActions.Execute();
                }
            }
        }

        /// <summary>
        /// Melee attack on the closest opponent. Returns true when an attack sequence was started,
        /// which also stops the movement group.
        /// </summary>
        bool TryToAttackEnemy()
        {
            if (m_attackActions.isActive)
                return false;
            if (m_player.c_attackCircle.remainingCooldown > 0.01f)
                return false;

            m_enemyPlayer = FindClosestPlayer();
            if (m_enemyPlayer == null)
                return false;

            Vector3 targetPosition = m_enemyPlayer.transform.position;
            // Aim jitter of up to ±noob*0.5 on x and on y. At a noob level of 0.6 the aim point
            // can be 0.3 units off on each axis.
            targetPosition += new Vector3(Random.Range(-m_noobLevel, m_noobLevel), Random.Range(-m_noobLevel, m_noobLevel), 0) * 0.5f;
            Vector3 direction = targetPosition - transform.position;
            float distance = direction.magnitude;
            direction.Normalize();
            float dot = Vector3.Dot(direction, m_enemyPlayer.GetComponent<Rigidbody>().velocity);
            // Leads the target: the enemy's speed along the line to it stretches or shrinks the
            // distance by a tenth of that speed. Example: 0.6 units away with the enemy closing at
            // 2 units/s gives 0.6 - 0.2 = 0.4, which is inside the 0.5 attack range.
            float ajustedDistance = distance + dot * 0.1f;
            if (ajustedDistance <= m_minAttackDistance)
            {
                m_currentActions.Stop();

                m_attackActions.Clear();
                m_attackActions.Add(new AIAttackAction(m_playerAiInterface));
                m_attackActions.Execute();
                return true;
            }

            // The dash range uses the raw distance, not the adjusted one, and requires the dash to
            // be still unused.
            if (m_player.c_playerMovement.alreadyDashed == false 
                && distance <= m_minDashAttackDistance)
            {
                m_currentActions.Stop();

                m_attackActions.Clear();

                // The dash is left out with probability noob*0.5; the attack then fires from where
                // the bot already is.
                if (Random.value > m_noobLevel * 0.5f)
                {
                    m_attackActions.Add(new AIDashToTargetAction(m_playerAiInterface, targetPosition, true));
                }

                // Reaction delay, uniform in [-0.05, 0.1] plus up to noob*0.8. With a noob level
                // of 0, one draw in three is non-positive and attacks at once. At 0.6 the delay
                // can reach 0.58 s.
                float randomDelay = Random.Range(-0.05f, 0.1f);
                randomDelay += Random.Range(0.0f, m_noobLevel * 0.8f);
                if (randomDelay <= 0)
                {
                    m_attackActions.Add(new AIAttackAction(m_playerAiInterface));
                }
                else
                {
                    m_attackActions.Add(new DelayedAction(new AIAttackAction(m_playerAiInterface), randomDelay));
                }
                m_attackActions.Execute();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Attack on the Catch pickup. At close range it swings at once. Within dash range it needs
        /// a clear line, then either jumps and dashes or dashes straight, depending on movement
        /// state.
        /// </summary>
        bool TryToAttackPickUp()
        {
            if (m_attackActions.isActive)
                return false;
            if (m_player.c_attackCircle.remainingCooldown > 0.01f)
                return false;

            PickUp pickUp = Game.Get().GetPickUp();
            if (pickUp == null || pickUp.status != PickUp.Status.Active)
                return false;
            
            Vector3 targetPosition = pickUp.currentPosition;
            targetPosition += new Vector3(Random.Range(-m_noobLevel, m_noobLevel), Random.Range(-m_noobLevel, m_noobLevel), 0) * 0.5f;

            Vector3 direction = targetPosition - transform.position;
            float distance = direction.magnitude;
            direction.Normalize();

            if (distance <= m_minAttackDistance)
            {
                m_currentActions.Stop();

                m_attackActions.Clear();
                m_attackActions.Add(new AIAttackAction(m_playerAiInterface));
                m_attackActions.Execute();
                return true;
            }
            else if (distance <= m_minDashAttackDistance)
            {
                RaycastHit hit;
                // A platform within 80% of the way blocks the attempt, and the bot keeps following
                // its route instead.
                if (Physics.SphereCast(transform.position, 0.1f, direction, out hit, distance * 0.8f, m_platformLayer))
                {
                    return false;
                }

                Vector3 gravityUp = Physics.gravity.normalized;
                // Height is measured against gravity's direction, so this value grows as the
                // pickup gets higher. It is passed to the jump as is.
                float pickUpHeight = Vector3.Dot(targetPosition, -gravityUp);
                // While IsColliding is true, the sequence jumps toward the pickup height, moves
                // toward it, adds a dash delayed by 0.2 s, and swings only if close to the point.
                if (player.c_playerMovement.IsColliding())
                {
                    m_currentActions.Stop();

                    m_attackActions.Clear();
                    m_attackActions.Add(new AIJumpAction(m_playerAiInterface, pickUpHeight, true));
                    m_attackActions.Add(new AIMoveToTargetAction(m_playerAiInterface, targetPosition));
                    AIDashToTargetAction actionDash = new AIDashToTargetAction(m_playerAiInterface, targetPosition, false);
                    actionDash.SetDashEvenIfGoingToDirection(true);
                    m_attackActions.AddWithDelay(actionDash, 0.2f);
                    AIAttackAction actionAtk = new AIAttackAction(m_playerAiInterface);
                    actionAtk.AttackOnlyIfCloseTo(targetPosition);
                    m_attackActions.Add(actionAtk);
                    m_attackActions.Execute();
                    return true;
                }
                else if (player.c_playerMovement.alreadyDashed == false)
                {
                    // When not colliding and the dash is still unused, the bot dashes straight at
                    // the point and swings only if it ends up close.
                    m_currentActions.Stop();

                    m_attackActions.Clear();
                    m_attackActions.Add(new AIDashToTargetAction(m_playerAiInterface, targetPosition, true));
                    AIAttackAction actionAtk = new AIAttackAction(m_playerAiInterface);
                    actionAtk.AttackOnlyIfCloseTo(targetPosition);
                    m_attackActions.Add(actionAtk);
                    m_attackActions.Execute();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Chooses a shooting target: a random opponent in clear view, or else the closest hittable
        /// opponent even if platforms are in the way. A team of -1 counts as no team, so such
        /// players are never filtered out as teammates.
        /// </summary>
        void TryToShootAnyEnemy()
        {
            if (!m_player.c_rangeAttack.isActive
                || !m_player.c_rangeAttack.canShootNow)
                return;

            List<PlayerStats> possiblePlayers = new List<PlayerStats>();
            List<PlayerStats> allActivePlayers = PlayerManager.main.activePlayers;
            foreach (var player in allActivePlayers)
            {
                if (!player.IsAlive()
                    || player == m_player
                    || player.c_shield.IsActive()
                    || (player.GetTeam() != -1 && player.GetTeam() == m_player.GetTeam()))
                {
                    continue;
                }

                Vector3 direction = player.transform.position - transform.position;
                float distance = direction.magnitude;
                direction.Normalize();
                RaycastHit hit;
                // Line-of-sight test against the platform layer over the full distance to the
                // player.
                if (Physics.SphereCast(transform.position, 0.1f, direction, out hit, distance, m_platformLayer))
                {
                    continue;
                }

                possiblePlayers.Add(player);
            }

            if (possiblePlayers.Count > 0)
            {
                TryToShootEnemy(possiblePlayers[Random.Range(0, possiblePlayers.Count)]);
            }
            else
            {
                PlayerStats closestPLayer = FindClosestPlayer();
                if (closestPLayer != null)
                {
                    TryToShootEnemy(closestPLayer);
                }
            }
        }

        /// <summary>
        /// Starts one shot at a time. Nothing happens while the ranged attack is inactive, cannot
        /// shoot now, or a previous shot group is still running.
        /// </summary>
        void TryToShootEnemy(PlayerStats enemy)
        {
            if (!m_player.c_rangeAttack.isActive
                || !m_player.c_rangeAttack.canShootNow)
                return;

            if (!m_shootActions.isActive)
            {
                m_shootActions.Clear();
                // The aim point is the enemy's position minus 0.2 s of its velocity. The same
                // velocity is handed to the shot action, which also adds randomness.
                AIShootAction shootIA = new AIShootAction(m_playerAiInterface, enemy.transform.position - enemy.GetComponent<Rigidbody>().velocity * 0.2f);
                shootIA.SetAddSomeRandom(true);
                shootIA.SetSpeed(enemy.GetComponent<Rigidbody>().velocity);
                m_shootActions.Add(shootIA);
                m_shootActions.Execute();
            }
        }

        /// <summary>
        /// Swings at the first active bullet that is heading toward the bot and close enough.
        /// Returns true when it did.
        /// </summary>
        bool TryToRepelBullets()
        {
            if (m_attackActions.isActive)
                return false;
            if (m_player.c_attackCircle.remainingCooldown > 0.01f)
                return false;

            // The check is skipped with probability noob*1.5: at a noob level of 0.6 that is 90%
            // of frames, at 0.2 it is 30%.
            if (Random.value < m_noobLevel * 1.5f)
                return false;

            // Every active bullet in the pool is checked, in pool order.
            List<Bullet> enemyBullets = InstancePoolManager<Bullet>.Get().GetActiveInstances();
            for (int i = 0; i < enemyBullets.Count; ++i)
            {
                Bullet bullet = enemyBullets[i];
                Vector3 direction = transform.position - bullet.transform.position;
                float dot = Vector3.Dot(direction.normalized, bullet.GetComponent<Rigidbody>().velocity.normalized);
                float distanceSqr = direction.sqrMagnitude; // if its not close, dont

                // dot is the cosine between the bullet's heading and the line to the bot, so only
                // approaching bullets can pass. Head-on, the test triggers within sqrt(10) ≈ 3.16
                // units; at 3 units, 10 > 9 passes. At 45° the cosine is 0.707, which limits the
                // range to about 2.66 units.
                if (dot * 10.0f > distanceSqr)
                {
                    AIAttackAction action = new AIAttackAction(m_playerAiInterface);
                    m_attackActions.Add(action);
                    m_attackActions.Execute();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The zone's own transform position is the goal.
        /// </summary>
        Vector3 FindPositionInZone()
        {
            return Game.zonesVersusMode.zone.transform.position;
        }

        /// <summary>
        /// Picks one of four corner points to flee to, placed at ±0.45 of the scenario width around
        /// the world origin. Opponents are first grouped into clusters. Then a corner far from the
        /// clusters and not too close to the bot is chosen.
        /// </summary>
        Vector3 FindPositionFarFromPlayers()
        {
            float scenarioWidth = Game.Get().GetScenarioArea().GetWidth();
            float radius = scenarioWidth * 0.25f;
            List<Vector3> worthWinning = new List<Vector3>();
            List<PlayerStats> allActivePlayers = PlayerManager.main.activePlayers;
            foreach (var player in allActivePlayers)
            {
                if (!player.IsAlive()
                    || player == m_player
                    || (player.GetTeam() != -1 && player.GetTeam() == m_player.GetTeam()))
                {
                    continue;
                }
                
                bool alreadyFoundCloseSimilarPosition = false;
                for (int i = 0; i < worthWinning.Count; ++i)
                {
                    // A player within a quarter of the width of a cluster pulls that cluster 30%
                    // of the way toward itself. A player can pull several clusters, and it starts
                    // a new one only if none is close. Example: a width of 20 gives a radius of 5.
                    if ((player.transform.position - worthWinning[i]).sqrMagnitude < radius * radius)
                    { // Point is important
                        worthWinning[i] = Vector3.Lerp(worthWinning[i], player.transform.position, 0.3f);
                        alreadyFoundCloseSimilarPosition = true;
                    }
                }

                if (!alreadyFoundCloseSimilarPosition)
                    worthWinning.Add(player.transform.position);
            }

            float fractESideSize = scenarioWidth * 0.45f;
            Vector3[] targetPoints = new Vector3[] { new Vector3(fractESideSize, fractESideSize, 0), new Vector3(-fractESideSize, fractESideSize, 0), 
                                                     new Vector3(-fractESideSize, -fractESideSize, 0), new Vector3(fractESideSize, -fractESideSize, 0) };

            int closerPoint = 0;
            float maxClosestDistance = 0;
            // For each corner, closestDistance is the squared distance to its nearest cluster. A
            // corner wins when that value minus its squared distance to the bot beats the stored
            // best, while the stored best keeps the cluster distance alone. With no clusters the
            // value is infinite, so the first qualifying corner wins and none after it can. If no
            // corner qualifies, corner 0 is returned.
            for (int i = 0; i < targetPoints.Length; ++i)
            {
                float closestDistance = Mathf.Infinity;
                for (int e = 0; e < worthWinning.Count; ++e)
                {
                    float sqrDistance = (targetPoints[i] - worthWinning[e]).sqrMagnitude;
                    if (sqrDistance < closestDistance)
                    {
                        closestDistance = sqrDistance;
                    }
                }

                float sqrDistanceToMe = (targetPoints[i] - transform.position).sqrMagnitude;
                // A corner qualifies only if it is farther from the bot than half of 0.45*width.
                // Example: a width of 20 puts the corners at ±9 and the minimum at 4.5 units, or
                // 20.25 squared.
                float sqrMin = Mathf.Pow(fractESideSize * 0.5f, 2);
                if (sqrDistanceToMe > sqrMin
                    && closestDistance - sqrDistanceToMe > maxClosestDistance)
                {
                    closerPoint = i;
                    maxClosestDistance = closestDistance;
                }
            }

            return targetPoints[closerPoint];
        }

        /// <summary>
        /// Closest opponent that can be hit: alive, not frozen, not the bot itself, unshielded, and
        /// not on the bot's team (team -1 counts as no team). Returns null outside the InGame state
        /// or when no one qualifies.
        /// </summary>
        protected PlayerStats FindClosestPlayer()
        {
            if (Game.Get().GetState() != Game.State.InGame)
                return null;

            float closestDistance = Mathf.Infinity;
            PlayerStats closestPlayer = null;
            List<PlayerStats> allActivePlayers = PlayerManager.main.activePlayers;
            foreach (var player in allActivePlayers)
            {
                if (!player.IsAlive() || player.IsFrozen() // not playing
                    || player == m_player // it is itself
                    || player.c_shield.IsActive() // It will be repelled
                    || (player.GetTeam() != -1 && player.GetTeam() == m_player.GetTeam())) // Same team
                {
                    continue;
                }
                                
                float sqrDistance = (transform.position - player.transform.position).sqrMagnitude;
                if (sqrDistance < closestDistance)
                {
                    closestPlayer = player;
                    closestDistance = sqrDistance;
                }
            }

            return closestPlayer;
        }

        /// <summary>
        /// Turns one waypoint into a parallel group of actions chosen by node type. previousPositon
        /// is where the leg starts, and it fixes the travel direction.
        /// </summary>
        private Action GenerateGoToNode(Vector3 previousPositon, PlayerPathNode targetNode)
        {
            ActionParallelList parallel = new ActionParallelList();

            Vector3 gotoPosition = targetNode.position - previousPositon;
            Vector3 dirGotoPos = gotoPosition.normalized;

            // gravityUp is the normalized gravity vector, so -gravityUp points up; the dot
            // products with -gravityUp below measure height.
            Vector3 gravityUp = Physics.gravity.normalized;
            
            switch(targetNode.nodeType)
            {
            case PlayerPathNode.NodeType.Platform:
                {
                    AIMoveToTargetAction moveAction = new AIMoveToTargetAction(m_playerAiInterface, targetNode.position);
                    // Uses whether the bot is colliding at the moment the plan is built, not when
                    // the action later runs.
                    moveAction.SetStopAtDifferentHeight(m_playerAiInterface.player.c_playerMovement.IsColliding());
                    // The end direction keeps only the horizontal part of the travel direction, so
                    // the bot carries that heading into the next leg.
                    moveAction.SetEndDirection(MathUtils.RemoveAxisFromVector(dirGotoPos, gravityUp), true);
                    parallel.Add(moveAction);
                }
                break;
            case PlayerPathNode.NodeType.Static:
                {
                    AIMoveToTargetAction moveAction = new AIMoveToTargetAction(m_playerAiInterface, targetNode.position);
                    moveAction.SetStopAtDifferentHeight(m_playerAiInterface.player.c_playerMovement.IsColliding());
                    parallel.Add(moveAction);
                }
                break;
            case PlayerPathNode.NodeType.Air:
                {
                    ActionList actions = new ActionList();

                    Vector3 targetPosition = targetNode.position;
                    // When the target is less than 0.6 units above the leg's start, the move aims
                    // 0.8 units past it along the node direction.
                    if (Vector3.Dot(-gravityUp, targetNode.position - previousPositon) < 0.6f)
                    {
                        targetPosition = targetNode.position + targetNode.direction * 0.8f;
                    }
                    AIMoveToTargetAction moveAction = new AIMoveToTargetAction(m_playerAiInterface, targetPosition);
                    // Blocks input against the steering direction during the jump.
                    moveAction.SetForbiddenDirection(-targetNode.direction);                    
                    parallel.Add(moveAction);

                    
                    // If is going directly up, move a little bit to the targetNode.direction
                    if (Vector3.Dot(dirGotoPos, -gravityUp) > 0.95f)
                    {
                        // Used when the leg is within about 18 degrees of straight up (cosine
                        // above 0.95): a sideways push of 0.3 s along the node direction, started
                        // after 0.3 s.
                        AIMoveAction moveAction2 = new AIMoveAction(m_playerAiInterface, targetNode.direction, 0.3f);
                        parallel.AddWithDelay(moveAction2, 0.3f);
                    }

                    float targetPositionHeight = Vector3.Dot(targetNode.position, -gravityUp);
                    // The jump is aimed at the target's height along the up axis, and its
                    // preferred horizontal direction keeps only the x part of the leg.
                    AIJumpAction jumpAction = new AIJumpAction(m_playerAiInterface, targetPositionHeight, false);
                    jumpAction.SetPreferredJumpDirection(new Vector3(dirGotoPos.x, 0, 0), false);
                    Vector3 diffSameHeight = MathUtils.RemoveAxisFromVector(gotoPosition, gravityUp);
                    float maxDistanceToSetJump = 0.6f;
                    // On legs shorter than 0.6 units the jump may be skipped when the bot is
                    // already above the target.
                    if (gotoPosition.sqrMagnitude < maxDistanceToSetJump * maxDistanceToSetJump)
                    {
                        jumpAction.SkipJumpIfAlreadyAbove(true);
                    }
                    actions.Add(jumpAction);

                    
                    // Perpendicular to the node direction in the x-y plane, flipped so it points
                    // along gravity. It tells the stay-on-side action, which is tied to the jump,
                    // which side of the target to keep to.
                    Vector3 wallToSideNormal = Vector3.Cross(targetNode.direction, Vector3.forward);
                    if (Vector3.Dot(wallToSideNormal, gravityUp) < 0)
                        wallToSideNormal = -wallToSideNormal;

                    Vector3 sideToStay = targetNode.position;
                    AIMoveStayOnSideAction moveToSideAction = new AIMoveStayOnSideAction(m_playerAiInterface, sideToStay, wallToSideNormal, jumpAction);
                    parallel.Add(moveToSideAction);
                    
                    // Dash along the node direction with the node position as its preferred end
                    // point, used only when the bot is not already heading there.
                    AIDashToDirectionAction dashIfNeeded = new AIDashToDirectionAction(m_playerAiInterface, targetNode.direction);
                    dashIfNeeded.SetPreferredDashPosition(targetNode.position, true);
                    dashIfNeeded.SetDashOnlyIfNotAlreadyOnTheWay(true);
                    actions.Add(dashIfNeeded);
                    
                    parallel.Add(actions);
                }
                break;
            case PlayerPathNode.NodeType.Wall:
                {
                    // A wall node stores the wall normal, so moving along its negative presses
                    // into the wall. The move is kept while touching the wall and cancelled once
                    // the bot passes the node position.
                    AIMoveAction moveAction = new AIMoveAction(m_playerAiInterface, -targetNode.direction, 0.2f);
                    moveAction.SetKeepWhileColliding(targetNode.direction, 0.3f);
                    moveAction.SetCancelIfPassedThisPoint(targetNode.position, targetNode.direction);
                    moveAction.SetPriority(PlayerAIInterface.Priority.Low);
                    parallel.Add(moveAction);
                }
                break;
            }
            return parallel;                

        }
        
        /// <summary>
        /// Builds the waypoint list from 'from' to 'to' in three stages: pick an entry platform
        /// below the start, walk the platform graph greedily toward the target, then add the hop
        /// off the last platform and a final Air node at 'to'. Whenever the node map exists, the
        /// result ends with that final node.
        /// </summary>
        void FindPathTo(Vector3 from, Vector3 to, List<PlayerPathNode> pathNodes)
        {
            pathNodes.Clear();
            AIHelper.PathNode[] nodeMap = AIHelper.Get().nodeMap;
            // Until AIHelper has built its node map, the list stays empty, and GoToTargetPosition
            // treats that as nothing to do.
            if (nodeMap == null)
            {  // not yet calculated
                return;
            }

            // Point-sized PathNode at 'from'. It stays the current node when the graph walk below
            // is skipped.
            AIHelper.PathNode initialNode = new AIHelper.PathNode(new AIHelper.PlatformNode(from, false, Vector2.one * 0.01f));
            
            Vector3 gravityUp = Physics.gravity.normalized;

            AIHelper.PathNode closestNode = null;
            float closestNodeDistance = float.PositiveInfinity;
            // Used to favour entry platforms that lie in the direction of the target.
            Vector3 arrivalDirection = (to - from).normalized;
            for (int i = 0; i < nodeMap.Length; i++)
            {
                Vector3 wayTo = (nodeMap[i].platform.position - from).normalized;
                // Closer platforms 
                
                float distance = GetClosestDistance(nodeMap[i].platform, from);
                
                // Only platforms whose centre lies below the start along the up axis are
                // candidates. A candidate's score is the distance from the start to its segment
                // minus the cosine between the target direction and the way to it, so a platform
                // toward the target gains up to one unit.
                float sameHeightDistance = Vector3.Dot(nodeMap[i].platform.position - from, -gravityUp);
                if (sameHeightDistance < 0)
                {
                    distance -= Vector3.Dot(arrivalDirection, wayTo);
                    if (distance < closestNodeDistance)
                    {
                        closestNode = nodeMap[i];
                        closestNodeDistance = distance;
                    }
                }
            }

            float finalDistance = Vector3.Distance(from, to);
            // The graph is used only when the straight distance to the target exceeds the best
            // entry score. With no candidate that score stays infinite, and the route skips
            // straight to the closing nodes.
            if (finalDistance > closestNodeDistance)
            { // Has to go through the net
                

                AddPathNodeToList(null, closestNode, pathNodes);
                bool pathSolved = false;
                initialNode = closestNode;

                // Visited nodes are never picked again, so the greedy walk takes at most one step
                // per map node and always ends.
                List<AIHelper.PathNode> usedNodes = new List<AIHelper.PathNode>();
                usedNodes.Add(closestNode);
                while (!pathSolved)
                {
                    AIHelper.PathNode nodeToGo = null;
                    // myClosestDistance is how far the current platform's segment is from the
                    // target; sameHeight is how far the target lies above the current platform's
                    // centre.
                    float myClosestDistance = GetClosestDistance(initialNode.platform, to);
                    float sameHeight = Vector3.Dot(to - initialNode.platform.position, -gravityUp);

                    float bestHeuristic = Mathf.Infinity;
                    for (int i = 0; i < initialNode.reachableNodes.Count; ++i)
                    {
                        AIHelper.PathNode nodeToCheck = initialNode.reachableNodes[i];
                        float otherClosestDistance = GetClosestDistance(nodeToCheck.platform, to);
                        float distanceOtherNode = Vector3.Distance(initialNode.platform.position, nodeToCheck.platform.position);

                        // Skips a flat candidate that is at most 0.2 below the current platform,
                        // or higher, when the target lies horizontally between its ends (each
                        // widened by 0.3) and 0 to 2.5 units below its centre; the target then
                        // sits beneath that platform.
                        if (!nodeToCheck.platform.isVertical)
                        {
                            float softDifHeight = Vector3.Dot(initialNode.platform.position - nodeToCheck.platform.position, -gravityUp);
                            if (softDifHeight < 0.2f)
                            { // Same Height
                                float offset = 0.3f;
                                Vector3 extraEnd1 = nodeToCheck.platform.end1 + (nodeToCheck.platform.end1 - nodeToCheck.platform.position).normalized * offset;
                                Vector3 extraEnd2 = nodeToCheck.platform.end2 + (nodeToCheck.platform.end2 - nodeToCheck.platform.position).normalized * offset;
                                
                                Vector3 end1Dif = to - extraEnd1;
                                Vector3 end2Dif = to - extraEnd2;
                                Vector3 end1Left = MathUtils.RemoveAxisFromVector(end1Dif, gravityUp);
                                Vector3 end2Left = MathUtils.RemoveAxisFromVector(end2Dif, gravityUp);

                                if (Vector3.Dot(end1Left, end2Left) < 0)
                                { // End is in the same height of the target
                                    float sameHeightDestination = Vector3.Dot(to - nodeToCheck.platform.position, -gravityUp);
                                    if (sameHeightDestination < 0 && sameHeightDestination > -2.5f)
                                    { // we are in the side of an @ platform
                                        continue;
                                    }
                                }
                            }
                        }

                        // Base cost: the distance between platform centres plus 5% of the
                        // candidate's distance to the target. Example: centres 4 apart and a
                        // candidate 10 from the target give 4.5.
                        float valueTo = distanceOtherNode + otherClosestDistance * 0.05f;

                        Vector3 dif1 = nodeToCheck.platform.end1 - initialNode.platform.position;
                        Vector3 dif2 = nodeToCheck.platform.end2 - initialNode.platform.position;
                        Vector3 dif1Left = MathUtils.RemoveAxisFromVector(dif1, gravityUp);
                        Vector3 dif2Left = MathUtils.RemoveAxisFromVector(dif2, gravityUp);

                        // Leaving a wall for a platform whose ends lie on both sides of it
                        // horizontally adds the smaller height of those ends above the wall
                        // centre.
                        if (initialNode.platform.isVertical && Vector3.Dot(dif1Left, dif2Left) < 0)
                        { // different direction has to add end point in that axis
                            float heightDif1 = Vector3.Dot(dif1, -gravityUp);
                            float heightDif2 = Vector3.Dot(dif2, -gravityUp);
                            valueTo += Mathf.Min(heightDif1, heightDif2);
                        }
                        
                        // Walls whose end1 is more than one unit away horizontally (a squared
                        // check) get a 0.3 discount. Flat platforms that span the current centre
                        // get 10% of the smaller squared horizontal end offset added.
                        if (nodeToCheck.platform.isVertical)
                        {
                            if (dif1Left.sqrMagnitude > 1.0f)
                                valueTo -= 0.3f;
                        }
                        else
                        {
                            if (Vector3.Dot(dif1Left, dif2Left) < 0)
                            {
                                valueTo += Mathf.Min(dif1Left.sqrMagnitude, dif2Left.sqrMagnitude) * 0.1f;
                            }
                        }

                        float sameHeightNodeDifference = Vector3.Dot(to - nodeToCheck.platform.position, -gravityUp);
                        // A candidate is taken only if it is cheaper than the best so far,
                        // unvisited, and either nearer to the target or a climbing step: the
                        // target is more than 1.5 above the candidate and the candidate sits
                        // higher than the current platform.
                        if (valueTo < bestHeuristic
                            && !usedNodes.Contains(nodeToCheck)
                            && 
                            (
                                (sameHeightNodeDifference > 1.5f && sameHeight > sameHeightNodeDifference)
                                || otherClosestDistance < myClosestDistance
                            ))
                        { // Close to the target
                            nodeToGo = nodeToCheck;
                            bestHeuristic = valueTo;
                        }
                    }

                    if (nodeToGo != null)
                    {
                        AddPathNodeToList(initialNode, nodeToGo, pathNodes);
                        initialNode = nodeToGo;
                        usedNodes.Add(initialNode);
                    }
                    else
                    {
                        pathSolved = true;
                    }
                }
            }

            // The last waypoint before the closing nodes; it sets the direction of the final Air
            // node.
            Vector3 lastPosition = transform.position;
            if (pathNodes.Count > 0)
            {
                lastPosition = pathNodes[pathNodes.Count - 1].position;
            }

            PlayerPathNode lastPathNode = null;
            if (pathNodes.Count > 0)
            {
                lastPathNode = pathNodes[pathNodes.Count - 1];
            }
            else
            {
                lastPathNode = new PlayerPathNode(transform.position);
            }
            AIHelper.PathNode goalNode = new AIHelper.PathNode(new AIHelper.PlatformNode(to, false, Vector2.one * 0.01f));
            // The goal is wrapped as a point-sized PathNode so the same transition helper can add
            // the hop from the last platform toward it.
            AddNodesToSolveWayFromPreviousPlatform(lastPathNode, initialNode, goalNode, pathNodes);

            PlayerPathNode finalTarget = new PlayerPathNode(to);            
            // The direction from the last waypoint to the target steers the closing jump.
            finalTarget.SetIsAir(to - lastPosition);            
            pathNodes.Add(finalTarget);
        }

        /// <summary>
        /// Distance from the point to the platform's end1-end2 segment, not to its centre.
        /// </summary>
        float GetClosestDistance(AIHelper.PlatformNode platform, Vector3 point)
        {
            return MathUtils.DistanceSegmentPoint(platform.end1, platform.end2, point);
        }

        /// <summary>
        /// Adds a wall node and an air node against the scenario's side wall when the start is
        /// within 3 units of that wall, the target is higher, and both lie on the same side of x =
        /// 0. Returns whether it added them.
        /// </summary>
        bool TryToAddWallNode(Vector3 targetPoint, Vector3 previousPosition, List<PlayerPathNode> pathNodes)
        {
            float scenarioWidth = Game.Get().GetScenarioArea().GetWidth() * 0.5f;
            // With the walls at ±scenarioWidth around x = 0, oppositeSide is the signed x distance
            // from the start to the wall on its own side. Example: a half-width of 10 and x = 8
            // give 2, inside the 3-unit limit.
            float oppositeSide = scenarioWidth - previousPosition.x;
            if (previousPosition.x < 0)
            {
                oppositeSide = -scenarioWidth - previousPosition.x;
            }

            Vector3 gravityUp = Physics.gravity.normalized;
            if (Mathf.Abs(oppositeSide) < 3f 
                && Vector3.Dot(targetPoint - previousPosition, gravityUp) < 0
                && Mathf.Sign(previousPosition.x) == Mathf.Sign(targetPoint.x))
            {
                // The wall node sits 0.1 short of the wall and 1.2 units higher. The air node then
                // goes 0.5 back from the wall and 0.5 higher, steering straight up.
                Vector3 wallPosAjusted = previousPosition + Vector3.right * (oppositeSide - 0.1f * Mathf.Sign(oppositeSide)) - gravityUp * 1.2f;
                PlayerPathNode wallNode = new PlayerPathNode(wallPosAjusted);
                wallNode.SetIsWall(Vector3.right);
                pathNodes.Add(wallNode);
                

                Vector3 airAfterWall = wallPosAjusted + Vector3.right * (-Mathf.Sign(oppositeSide) * 0.5f) - gravityUp * 0.5f;
                PlayerPathNode airOnTop = new PlayerPathNode(airAfterWall);
                airOnTop.SetIsAir(-gravityUp);
                pathNodes.Add(airOnTop);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends the waypoints that take the bot from the end of the list onto pathNode's
        /// platform. It first adds the hop off previousPathNode's platform, then either jumps to a
        /// wall for a vertical platform or jumps to a reachable end of a flat one.
        /// </summary>
        private void AddPathNodeToList(AIHelper.PathNode previousPathNode, AIHelper.PathNode pathNode, List<PlayerPathNode> pathNodes)
        {
            // With an empty list the bot's current position is the starting point; this temporary
            // node is only a reference and is never added.
            PlayerPathNode lastPathNode = null;
            if (pathNodes.Count > 0)
            {
                lastPathNode = pathNodes[pathNodes.Count - 1];
            }
            else
            {
                lastPathNode = new PlayerPathNode(transform.position);
            }

            Vector3 gravityUp = Physics.gravity.normalized;

            AIHelper.PlatformNode initialPlatformNode = pathNode.platform;

            AddNodesToSolveWayFromPreviousPlatform(lastPathNode, previousPathNode, pathNode, pathNodes);

            // Read again because the transition helper may have appended nodes.
            if (pathNodes.Count > 0)
            {
                lastPathNode = pathNodes[pathNodes.Count - 1];
            }

            if (initialPlatformNode.isVertical)
            {
                Vector3 diff1Initial = initialPlatformNode.end1 - lastPathNode.position;
                Vector3 diff2Initial = initialPlatformNode.end2 - lastPathNode.position;

                Vector3 initialPositionRemainder = MathUtils.RemoveAxisFromVector(diff1Initial, gravityUp);


                // same place
                float dist1 = Vector3.Dot(diff1Initial, -gravityUp);
                float dist2 = Vector3.Dot(diff2Initial, -gravityUp);
                // Wall almost directly above or below: within 0.5 units horizontally, measured at
                // end1, with both ends on the same side vertically.
                if (initialPositionRemainder.magnitude < 0.5f && dist1 > 0 == dist2 > 0)
                {
                    // With both ends above, the bot backs off 0.3 units horizontally, to the right
                    // when exactly aligned, unless it is already on a wall, and then jumps to the
                    // wall. With both ends below, nothing is added.
                    if (dist1 > 0 && dist2 > 0)
                    {
                        // move to the platform using air to jump enough to reach it

                        // Is not already at the wall
                        if (lastPathNode.nodeType != PlayerPathNode.NodeType.Wall)
                        {
                            Vector3 backOff = -initialPositionRemainder;
                            if (backOff.sqrMagnitude < 0.01f)
                                backOff = Vector3.right;
                            Vector3 backoffPosition = lastPathNode.position + backOff.normalized * 0.3f;

                            PlayerPathNode backWallNode = new PlayerPathNode(backoffPosition);
                            pathNodes.Add(backWallNode);
                            lastPathNode = backWallNode;
                        }

                        AddNodesToJumpToWall(initialPlatformNode, lastPathNode, pathNodes);
                    }
                    else
                    { // Cant go there, it is in the same x position but different height
                    }
                }
                else
                {
                    // Any other wall is reached by jumping to it directly.
                    AddNodesToJumpToWall(initialPlatformNode, lastPathNode, pathNodes);
                }
            }
            else
            {
                Vector3 relativeEnd1 = initialPlatformNode.end1 - lastPathNode.position;
                Vector3 relativeEnd2 = initialPlatformNode.end2 - lastPathNode.position;

                Vector3 relativeEnd1NoHeight = MathUtils.RemoveAxisFromVector(relativeEnd1, gravityUp);
                Vector3 relativeEnd2NoHeight = MathUtils.RemoveAxisFromVector(relativeEnd2, gravityUp);
                // Flat platform whose ends lie on opposite sides of the last waypoint
                // horizontally, so the bot is under it or over it.
                if (Vector3.Dot(relativeEnd1NoHeight, relativeEnd2NoHeight) < 0)
                { // Diferent Direction
                    // end1 above the last waypoint means the platform is overhead and must be
                    // reached by jumping to one of its ends.
                    if (Vector3.Dot(relativeEnd1, gravityUp) < 0)
                    { // Should Jump to the platform
                        if (lastPathNode.nodeType == PlayerPathNode.NodeType.Wall)
                        { // Last position was on wall
                            bool isDangerous;
                            Vector3 closerEnd = GetCloserPlatformEnd(initialPlatformNode, lastPathNode.position, out isDangerous);
                            AddNodesToJumpToPlatformEnd(closerEnd, isDangerous, lastPathNode, initialPlatformNode, pathNodes);
                        }
                        else
                        {
                            bool isDangerous;
                            Vector3 closerEnd = GetCloserPlatformEnd(initialPlatformNode, lastPathNode.position, out isDangerous);
                            Vector3 relativeEnd = closerEnd - lastPathNode.position;
                            float sameHeightDif = Vector3.Dot(relativeEnd, -gravityUp);
                            // 'height' here is the horizontal distance to the chosen end, and
                            // sameHeightDif is the rise to it.
                            float height = (relativeEnd - sameHeightDif * -gravityUp).magnitude;
                            float maxDangerSlopeSide = 0.35f;
                            // Steep-rise test: a horizontal-to-rise ratio below 0.35 together with
                            // a rise over 1.5 jumps to the end directly. Example: 0.5 across and 2
                            // up give 0.25, so the jump is direct.
                            if (height / sameHeightDif < maxDangerSlopeSide && sameHeightDif > 1.5f)
                            { // If its highly upwards
                                AddNodesToJumpToPlatformEnd(closerEnd, isDangerous, lastPathNode, initialPlatformNode, pathNodes);
                            }
                            else
                            {
                                bool zisDangerous;
                                Vector3 closerNextEnd = closerEnd;
                                // With a previous platform, its end nearest the chosen end becomes
                                // the launch point. If that end is farther from the chosen end
                                // than from the new platform's centre (horizontally), the choice
                                // is redone with blocked ends excluded.
                                if (previousPathNode != null)
                                {
                                    closerNextEnd = GetCloserPlatformEnd(previousPathNode.platform, closerEnd, out zisDangerous, true);
                                    float closerEndHipotenusa = MathUtils.RemoveAxisFromVector(closerNextEnd - closerEnd, gravityUp).magnitude;
                                    float myPositionHipotenusa = MathUtils.RemoveAxisFromVector(closerNextEnd - initialPlatformNode.position, gravityUp).magnitude;

                                    if (closerEndHipotenusa > myPositionHipotenusa)
                                    {
                                        closerNextEnd = GetCloserPlatformEnd(previousPathNode.platform, closerEnd, out zisDangerous, false);
                                    }
                                }
                                
                                Vector3 deltaPreviousToCloser = closerNextEnd - lastPathNode.position;
                                float closerEndHeight = deltaPreviousToCloser.magnitude;
                                // Example: 3 across and 2 up give 3 - 0.7 + 0.6 = 2.9. A launch
                                // point closer than that gets a three-node ladder: a node 0.3 back
                                // from the launch end, an air node pushed outward and raised by
                                // 70% of the rise, and a node just above the chosen end.
                                float minDangerousHeight = height - (maxDangerSlopeSide * sameHeightDif) + 0.6f;
                                if (closerEndHeight < minDangerousHeight)
                                {
                                    Vector3 dirWall = MathUtils.RemoveAxisFromVector(relativeEnd, gravityUp).normalized;
                                    PlayerPathNode ladderNode = new PlayerPathNode(closerNextEnd - dirWall * 0.3f - gravityUp * 0.1f);
                                    pathNodes.Add(ladderNode);
                                    
                                    Vector3 deltaToHeightNoSideWalls = closerNextEnd + (minDangerousHeight - closerEndHeight + 0.6f) * dirWall.normalized;
                                    deltaToHeightNoSideWalls -= gravityUp * sameHeightDif * 0.7f;
                                    Vector3 airDirectionToNextEnd = -gravityUp + dirWall * 0.2f;
                                    PlayerPathNode airNodeNoWalls = new PlayerPathNode(deltaToHeightNoSideWalls);
                                    airNodeNoWalls.SetIsAir(airDirectionToNextEnd);
                                    pathNodes.Add(airNodeNoWalls);

                                    PlayerPathNode edgeNode = new PlayerPathNode(closerEnd - gravityUp * 0.1f);
                                    pathNodes.Add(edgeNode);
                                }
                                else
                                {//Somehow jump to that position
                                    // Otherwise a node is placed minDangerousHeight units
                                    // horizontally toward the end, at the current height, and the
                                    // end jump starts from there.
                                    Vector3 dirWall = MathUtils.RemoveAxisFromVector(relativeEnd, gravityUp).normalized;
                                    Vector3 deltaWithSameHeight = lastPathNode.position + dirWall * minDangerousHeight;
                                    PlayerPathNode airNodeLongWall = new PlayerPathNode(deltaWithSameHeight);
                                    pathNodes.Add(airNodeLongWall);
                                    AddNodesToJumpToPlatformEnd(closerEnd, isDangerous, airNodeLongWall, initialPlatformNode, pathNodes);
                                }
                            }
                        }
                    }
                    else
                    { // is on the ground
                    }
                }
                else
                { // Is not on top
                    // Platform entirely to one side: end1 is chosen unless it is blocked, or
                    // unless end2 is unblocked and nearer. This is the same rule
                    // GetCloserPlatformEnd applies without includeBlocked.
                    bool isDangerous;
                    Vector3 closerEnd = initialPlatformNode.end1;
                    isDangerous = initialPlatformNode.IsEnd1Dangerous();
                    if (initialPlatformNode.IsEnd1Blocked() 
                        || (!initialPlatformNode.IsEnd2Blocked()
                            && relativeEnd1.sqrMagnitude > relativeEnd2.sqrMagnitude))
                    {
                        closerEnd = initialPlatformNode.end2;
                        isDangerous = initialPlatformNode.IsEnd2Dangerous();
                    }

                    AddNodesToJumpToPlatformEnd(closerEnd, isDangerous, lastPathNode, initialPlatformNode, pathNodes);
                }
            }
        }

        /// <summary>
        /// Adds the nodes needed to leave previousPathNode's platform toward pathNode's platform,
        /// starting from previousNode. Nothing is added when there is no previous platform.
        /// </summary>
        void AddNodesToSolveWayFromPreviousPlatform(PlayerPathNode previousNode, AIHelper.PathNode previousPathNode, AIHelper.PathNode pathNode, List<PlayerPathNode> pathNodes)
        {
            Vector3 gravityUp = Physics.gravity.normalized;
            AIHelper.PlatformNode initialPlatformNode = pathNode.platform;

            if (previousPathNode != null)
            {
                if (previousPathNode.platform.isVertical)
                {
                    float end1Height = Vector3.Dot(initialPlatformNode.end1 - previousNode.position, -gravityUp);
                    float end2Height = Vector3.Dot(initialPlatformNode.end2 - previousNode.position, -gravityUp);

                    bool isClosestDanger;
                    Vector3 closestEdge = GetCloserPlatformEnd(initialPlatformNode, previousNode.position, out isClosestDanger);

                    
                    // A negative dot means the new platform's closest edge lies against
                    // previousNode's stored direction.
                    bool wasJumpingInTheWrongDirection = Vector3.Dot(previousNode.direction, closestEdge - previousNode.position) < 0;
                    // Climbs the wall with a zigzag of air and wall nodes, up to 0.4 below its
                    // higher end, in steps of about 0.7 units.
                    if ((end1Height > 0 && end2Height > 0) || wasJumpingInTheWrongDirection)
                    { // Should go to another place, the step is under us
                        Vector3 initialPos1 = previousPathNode.platform.end1;
                        Vector3 initialPos2 = previousPathNode.platform.end2;

                        float height1 = Vector3.Dot(initialPos1, -gravityUp);
                        float height2 = Vector3.Dot(initialPos2, -gravityUp);
                        Vector3 jumpInitialPos;
                        if (height2 > height1)
                        {
                            jumpInitialPos = initialPos2;
                        }
                        else
                        {
                            jumpInitialPos = initialPos1;
                        }

                        Vector3 wallDirection = previousNode.direction;
                        float minSafeWall = 0.7f;
                        Vector3 firstNode = jumpInitialPos + gravityUp * 0.4f + wallDirection * 0.1f;
                        Vector3 wall = firstNode - previousNode.position;
                        float totalHipotenusa = wall.magnitude;
                        // Example: a 2.1-unit climb gives floor(2.1/0.7) = 3, placing steps at 50%
                        // and 100% of the way. A count below 2 is raised to 2 when both target
                        // ends are more than 0.7 above; a count of 0 or 1 adds nothing.
                        int wallCount = Mathf.FloorToInt(totalHipotenusa / minSafeWall);
                        if (wallCount < 2 && end1Height > minSafeWall && end2Height > minSafeWall)
                            wallCount = 2;


                        for (int i = 1; i < wallCount; i++)
                        {
                            float wallPercentual = (float)i / (float)(wallCount - 1);
                            Vector3 wallPosition = previousNode.position + wall * wallPercentual;
                            
                            // Each air node sits 0.2 out from the wall and 0.28 lower along
                            // gravity, and steers by the horizontal offset back toward the wall
                            // node.
                            Vector3 airPosition = wallPosition + wallDirection * 0.2f + gravityUp * minSafeWall * 0.4f;
                            Vector3 airDifferenceGrav = MathUtils.RemoveAxisFromVector(wallPosition - airPosition, gravityUp);

                            // On climbs of more than 4 steps, the first half moves two steps at a
                            // time with air nodes 0.6 out, and the loop index skips the step in
                            // between.
                            if (wallCount > 4 && i < wallCount / 2)
                            {
                                wallPosition = previousNode.position + wall * (wallPercentual + 1.0f / (wallCount - 1));
                                airPosition = wallPosition + wallDirection * 0.6f + gravityUp * minSafeWall * 0.4f;
                                airDifferenceGrav = wallPosition - airPosition;

                                i++;
                            }

                            PlayerPathNode airNode = new PlayerPathNode(airPosition);
                            airNode.SetIsAir(airDifferenceGrav);
                            pathNodes.Add(airNode);

                            PlayerPathNode wallPathNode = new PlayerPathNode(wallPosition);
                            wallPathNode.SetIsWall(wallDirection);
                            pathNodes.Add(wallPathNode);
                        }

                    }
                    else if (end1Height < 0 && end2Height < 0)
                    {
                        // can go to that direction
                    }
                }
                else
                { // Should check if I am jumping from above
                    // From a flat platform: when the new platform's centre is more than 1 unit
                    // below, the bot first walks off the nearest allowed end of the current
                    // platform.
                    float myHeight = Vector3.Dot(initialPlatformNode.position - previousNode.position, -gravityUp);
                    if (myHeight < -1)
                    {
                        bool isClosestDanger;
                        Vector3 closestEdge = GetCloserPlatformEnd(previousPathNode.platform, initialPlatformNode.position, out isClosestDanger);
                        AddNodesToGoDownPlatform(closestEdge, isClosestDanger, previousNode, previousPathNode.platform, pathNodes);
                    }
                }
            }
        }

        /// <summary>
        /// Adds nodes to step off a platform over closerEnd: an optional approach node 0.5 inside
        /// the end, then a node just beyond it.
        /// </summary>
        void AddNodesToGoDownPlatform(Vector3 closerEnd, bool isDangerous, PlayerPathNode previousNode, AIHelper.PlatformNode platform, List<PlayerPathNode> pathNodes)
        {
            Vector3 gravityUp = Physics.gravity.normalized;
            Vector3 difClose = (closerEnd - previousNode.position);
            Vector3 posDifClose = MathUtils.RemoveAxisFromVector(difClose, gravityUp);
            float sqrMinStep = 1;
            // sqrMinStep is 1, so the squared horizontal distance is compared with 1, and the
            // approach node is added when the end is more than 1 unit away.
            if (posDifClose.sqrMagnitude > sqrMinStep * sqrMinStep)
            {
                float offset = 0.5f; // Min of safe distance
                Vector3 stepPosition = closerEnd + (platform.position - closerEnd).normalized * offset;
                PlayerPathNode stepNode = new PlayerPathNode(stepPosition);
                pathNodes.Add(stepNode);
            }

            // A dangerous end gets a Static node 0.3 beyond it; a safe end gets a Platform node
            // 0.5 beyond it.
            if (isDangerous)
            {
                float margin = 0.3f; // Min of safe distance
                Vector3 safePosition = closerEnd + (closerEnd - platform.position).normalized * margin;
                PlayerPathNode safeNode = new PlayerPathNode(safePosition);
                safeNode.SetIsStatic();
                pathNodes.Add(safeNode);
            }
            else
            {
                float offset = 0.5f; // Min of safe distance
                Vector3 finalPosition = closerEnd + (closerEnd - platform.position).normalized * offset;

                PlayerPathNode finalNode = new PlayerPathNode(finalPosition);
                pathNodes.Add(finalNode);
            }
        }

        /// <summary>
        /// Adds an air node and then a wall node so the bot jumps from previousNode onto a vertical
        /// platform.
        /// </summary>
        void AddNodesToJumpToWall(AIHelper.PlatformNode wallToGo, PlayerPathNode previousNode, List<PlayerPathNode> pathNodes)
        {
            Vector3 gravityUp = Physics.gravity.normalized;
            Vector3 firstNode = wallToGo.end1;
            Vector3 lastNode = wallToGo.end2;
            // After the swap, firstNode is the higher end and lastNode the lower.
            if (Vector3.Dot(firstNode, -gravityUp) < Vector3.Dot(lastNode, -gravityUp))
            {
                firstNode = wallToGo.end2;
                lastNode = wallToGo.end1;
            }

            Vector3 nodeDifference = MathUtils.RemoveAxisFromVector(wallToGo.position - previousNode.position, gravityUp);

            float nodeDifferenceMagnitude = nodeDifference.magnitude;
            // When the wall is almost straight above or below, a fixed horizontal offset of 0.1 is
            // used (along the right axis under default gravity) so the normal below stays defined.
            if (nodeDifferenceMagnitude < 0.05f)
            {
                nodeDifference = MathUtils.RemoveAxisFromVector(Vector3.right + Vector3.up, gravityUp);
                nodeDifferenceMagnitude = 0.1f;
                nodeDifference = nodeDifference.normalized * nodeDifferenceMagnitude;
            }

            Vector3 wallToGoNormal = -nodeDifference.normalized;
            // Contact point: at the wall's horizontal position and 0.6 above previousNode. It is
            // clamped to 0.4 below the top end, or to 0.6 above the bottom end when that end is
            // not at least 0.5 below it, and then moved 0.06 off the wall.
            Vector3 safeWallPos = previousNode.position + nodeDifference - gravityUp * 0.6f;
            if (Vector3.Dot(firstNode, -gravityUp) < Vector3.Dot(safeWallPos, -gravityUp))
            {
                safeWallPos = firstNode + gravityUp * 0.4f;
            }
            else if (Vector3.Dot(lastNode, -gravityUp) > Vector3.Dot(safeWallPos, -gravityUp) - 0.5f)
            {
                safeWallPos = lastNode - gravityUp * 0.6f;
            }

            safeWallPos += wallToGoNormal * 0.06f;
            
            Vector3 sameHeightPosition = safeWallPos - previousNode.position;
            float spaceDifference = Vector3.Dot(sameHeightPosition, -gravityUp);
            float minSafeTowardsSide = 0.6f;
            // The air node stands back from the wall by 30% of the horizontal gap, at least 0.6,
            // and is shifted along gravity by 20% of the rise to the contact point. Example: a
            // 4-unit gap gives 1.2.
            float safetyMargin = Mathf.Max(nodeDifferenceMagnitude * 0.3f, minSafeTowardsSide);
            Vector3 wallAirPos = safeWallPos + wallToGoNormal * safetyMargin + gravityUp * spaceDifference * 0.2f;
            PlayerPathNode wallAirNode = new PlayerPathNode(wallAirPos);

            Vector3 direction = safeWallPos - wallAirPos - gravityUp * 0.4f;
            direction.Normalize();

            Vector3 fastestToPlatform = firstNode - wallAirPos;
            float heightDif = Vector3.Dot(fastestToPlatform, -gravityUp);
            // Steering leans down by 0.3 when the top of the wall is less than 0.65 above the air
            // node, and up by 0.2 when its upward part is otherwise below 0.5.
            if (heightDif < 0.65f)
            {
                direction += gravityUp * 0.3f;
            }
            else if (Vector3.Dot(direction, -gravityUp) < 0.5f)
            {
                direction -= gravityUp * 0.2f;
            }
            wallAirNode.SetIsAir(direction);
            pathNodes.Add(wallAirNode);


            PlayerPathNode safeWallNode = new PlayerPathNode(safeWallPos);
            safeWallNode.SetIsWall(wallToGoNormal);
            pathNodes.Add(safeWallNode);
        }

        /// <summary>
        /// Adds nodes to jump onto closerEnd of myPlatform, ending with a node 0.1 above a landing
        /// point stepped inward from that end.
        /// </summary>
        void AddNodesToJumpToPlatformEnd(Vector3 closerEnd, bool isDangerous, PlayerPathNode previousNode, AIHelper.PlatformNode myPlatform, List<PlayerPathNode> pathNodes)
        {
            Vector3 gravityUp = Physics.gravity.normalized;
                        
            if (isDangerous)
            {
                // A Platform waypoint becomes Static, so GenerateGoToNode gives its move no end
                // direction.
                if (previousNode.nodeType == PlayerPathNode.NodeType.Platform)
                    previousNode.SetIsStatic();

                Vector3 dirAwayFromDanger = (myPlatform.position - closerEnd).normalized;
                // The air node is 0.4 beyond the dangerous end and 0.2 higher, steering mostly up
                // with a slight pull back over the platform.
                Vector3 airNodePosition = closerEnd - dirAwayFromDanger * 0.4f - gravityUp * 0.2f;
                float heightAirNode = Vector3.Dot(closerEnd - airNodePosition, -gravityUp);
                Vector3 dirHipotenusa = MathUtils.RemoveAxisFromVector(closerEnd - airNodePosition, gravityUp);
                float hipotenusaAirNode = dirHipotenusa.magnitude;

                PlayerPathNode airNode = new PlayerPathNode(airNodePosition);
                Vector3 dirToEdge = dirAwayFromDanger * 0.2f - gravityUp;
                dirToEdge.Normalize();
                if (Vector3.Dot(dirToEdge, -gravityUp) < 0.2f)
                {
                    dirToEdge -= gravityUp * 0.3f;
                }
                if (heightAirNode < 1.0f && hipotenusaAirNode < 0.5f)
                { // If edge is just aside
                    dirToEdge += gravityUp * (1.0f - heightAirNode) * 0.4f;
                }
                airNode.SetIsAir(dirToEdge);
                pathNodes.Add(airNode);
                
                // Jump into a safestep if is dangerous, it goes to final by natural gravity
                float stepOffset = Mathf.Min(0.7f, (myPlatform.end1 - myPlatform.end2).magnitude * 0.4f);// Step Safe to wait
                // stepOffset is 40% of the platform length, at most 0.7: a 1-unit platform gives
                // 0.4 and a 3-unit one gives 0.7. The landing point moves that far in from the
                // end.
                closerEnd += (myPlatform.position - closerEnd).normalized * stepOffset;
            }
            else
            { // Not Dangerous
                // Go down until end, than just keep going
                

                float stepOffset = Mathf.Min(0.7f, (myPlatform.end1 - myPlatform.end2).magnitude * 0.4f);// Step Safe to wait
                closerEnd += (myPlatform.position - closerEnd).normalized * stepOffset;
                
                // The air node starts 70% of the way from the last waypoint to the landing point
                // and is then raised to 0.6 above it.
                Vector3 airNodePosition = previousNode.position * 0.3f + closerEnd * 0.7f;

                float heightAirNode = Vector3.Dot(closerEnd - airNodePosition, -gravityUp);
                airNodePosition += -gravityUp * (heightAirNode + 0.6f);


                float minSafewSide = 1.5f;
                Vector3 dirHipotenusa = MathUtils.RemoveAxisFromVector(closerEnd - airNodePosition, gravityUp);
                float hipotenusaAirNode = dirHipotenusa.magnitude;

                // It is pushed outward from the platform centre by the shortfall from 1.5 units of
                // horizontal distance to the landing point.
                if (hipotenusaAirNode < minSafewSide)
                {
                    Vector3 sideDirection = (myPlatform.position - closerEnd).normalized;

                    airNodePosition += -sideDirection * (minSafewSide - hipotenusaAirNode);
                }

                Vector3 dirToClosestEdge = closerEnd - previousNode.position - gravityUp * 0.8f ;
                dirToClosestEdge.Normalize();
                if (Vector3.Dot(dirToClosestEdge, -gravityUp) < 0.2f)
                {
                    dirToClosestEdge -= gravityUp * 0.3f;
                }
                // heightAirNode was measured before the air node was raised, so this case is
                // chosen from the 70% blend point.
                if (heightAirNode < 1.0f && hipotenusaAirNode < 0.5f)
                { // If edge is just aside
                    dirToClosestEdge = closerEnd - previousNode.position + gravityUp * (1.0f - heightAirNode);
                }

                PlayerPathNode airNode = new PlayerPathNode(airNodePosition);
                airNode.SetIsAir(dirToClosestEdge);
                pathNodes.Add(airNode);
            }

            // Landing node just above the adjusted end.
            PlayerPathNode edgeNode = new PlayerPathNode(closerEnd - gravityUp * 0.1f);
            pathNodes.Add(edgeNode);
        }

        Vector3 GetCloserPlatformEnd(AIHelper.PlatformNode myPlatform, Vector3 position, out bool isCloserEndDangerous)
        {
            return GetCloserPlatformEnd(myPlatform, position, out isCloserEndDangerous, false);
        }

        /// <summary>
        /// Without includeBlocked, end2 is taken if end1 is blocked, or if end2 is unblocked and
        /// nearer, so end2 comes back when both are blocked. With includeBlocked only distance
        /// counts, and a tie keeps end1. The out value reports whether the returned end is
        /// dangerous.
        /// </summary>
        Vector3 GetCloserPlatformEnd(AIHelper.PlatformNode myPlatform, Vector3 position, out bool isCloserEndDangerous, bool includeBlocked)
        {
            Vector3 distanceToEnd1 = myPlatform.end1 - position;
            Vector3 distanceToEnd2 = myPlatform.end2 - position;

            isCloserEndDangerous = myPlatform.IsEnd1Dangerous();
            Vector3 closerEnd = myPlatform.end1;
            if (includeBlocked)
            {
                if (distanceToEnd1.sqrMagnitude > distanceToEnd2.sqrMagnitude)
                {
                    closerEnd = myPlatform.end2;
                    isCloserEndDangerous = myPlatform.IsEnd2Dangerous();
                }
            }
            else
            {
                if (myPlatform.IsEnd1Blocked()
                    || (!myPlatform.IsEnd2Blocked()
                        && distanceToEnd1.sqrMagnitude > distanceToEnd2.sqrMagnitude))
                {
                    closerEnd = myPlatform.end2;
                    isCloserEndDangerous = myPlatform.IsEnd2Dangerous();
                }
            }

            return closerEnd;
        }


        /// <summary>
        /// Editor view of the last route: a blue line through every waypoint to the target, spheres
        /// colored by node type with short lines for stored directions, and a red sphere on the
        /// current target.
        /// </summary>
        void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            Vector3 previousPosition = transform.position;
            for (int i = 0; i < m_lastPath.Count; ++i)
            {
                Gizmos.DrawLine(previousPosition, m_lastPath[i].position);
                previousPosition = m_lastPath[i].position;
            }

            Gizmos.DrawLine(previousPosition, m_currentTargetPosition);
            for (int i = 0; i < m_lastPath.Count; ++i)
            {
                switch(m_lastPath[i].nodeType)
                {
                    case PlayerPathNode.NodeType.Platform:
                        Gizmos.color = Color.green;
                        Gizmos.DrawWireSphere(m_lastPath[i].position, 0.2f);
                    break;
                    case PlayerPathNode.NodeType.Static:
                        Gizmos.color = Color.grey;
                        Gizmos.DrawWireSphere(m_lastPath[i].position, 0.2f);
                    break;
                    case PlayerPathNode.NodeType.Wall:
                        Gizmos.color = Color.yellow;
                        Gizmos.DrawWireSphere(m_lastPath[i].position, 0.1f);
                        Gizmos.DrawLine(m_lastPath[i].position, m_lastPath[i].position + m_lastPath[i].direction);
                    break;
                    case PlayerPathNode.NodeType.Air:
                        Gizmos.color = Color.blue + Color.white * 0.5f;
                        Gizmos.DrawWireSphere(m_lastPath[i].position, 0.1f);
                        Gizmos.DrawLine(m_lastPath[i].position, m_lastPath[i].position + m_lastPath[i].direction);
                    break;
                }
            }

            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(m_currentTargetPosition, 0.2f);
        }
    }
}
