/*
 * Defines steppable AI actions that make a player move, jump or dash through PlayerAIInterface,
 * one frame request per Step. They read the player's transform, Rigidbody velocity and collision
 * state on each step and turn them into a request for that frame. Each Step returns Started to
 * keep going or Stopped to end. AIAction is the shared base: it holds the interface and the
 * PlayerAIBrain from the same GameObject. Subclasses call CancelCurrentActions on that brain when
 * the brain's current actions should end as well as this one. Heights are measured along the
 * negative of Physics.gravity, so vertical logic follows gravity rather than a fixed axis.
 */
using UnityEngine;

using lemon;

namespace flatHeroes
{
    class AIAction : Action
    {
        protected PlayerAIInterface m_aiInterface;
        protected PlayerAIBrain m_aiBrain;

        /// <summary>
        /// Precondition: the interface's GameObject carries a PlayerAIBrain, because subclasses
        /// call m_aiBrain.CancelCurrentActions without a null check.
        /// </summary>
        protected AIAction(PlayerAIInterface aiInterface)
        {
            m_aiInterface = aiInterface;
            m_aiBrain = m_aiInterface.GetComponent<PlayerAIBrain>();
        }
    }

    /// <summary>
    /// Pushes a fixed 2D input direction for a set duration. It can run longer while pressed
    /// against a matching wall, and it can cancel the brain's actions once a given point is
    /// crossed.
    /// </summary>
    class AIMoveAction : AIAction
    {
        private Vector2 m_direction;

        private float m_totalTime;

        private PlayerAIInterface.Priority m_priority;

        /// <summary>
        /// Kept negative unless SetKeepWhileColliding is called, so accumTime &lt; limit is false
        /// for any non-negative accumTime and the wall extension stays off.
        /// </summary>
        private float m_keepWhileCollidingTimeLimit = -1;
        /// <summary>
        /// Expected wall normal; Step compares it with the current colliding normal.
        /// </summary>
        private Vector3 m_collidingDirection;

        private bool m_hasCancelIfPassedThisPoint = false;
        private Vector3 m_pointLimitToCancel;
        private Vector3 m_dirToCancel;

        public AIMoveAction(PlayerAIInterface aiInterface, Vector2 direction, float duration) : base(aiInterface)
        {
            name = "AIMoveAction";
            m_direction = direction;
            m_totalTime = duration;
            m_priority = PlayerAIInterface.Priority.Normal;
            m_keepWhileCollidingTimeLimit = -1;
        }

        public void SetPriority(PlayerAIInterface.Priority priority)
        {
            m_priority = priority;
        }

        /// <summary>
        /// keepTimeLimit is compared with the action's accumTime, so it caps total running time
        /// rather than adding time after duration. Example: duration 0.5 and limit 1.2 let the move
        /// last up to 1.2 while the matching contact holds.
        /// </summary>
        public void SetKeepWhileColliding(Vector3 collidingDir, float keepTimeLimit)
        {
            this.m_keepWhileCollidingTimeLimit = keepTimeLimit;
            m_collidingDirection = collidingDir;
        }

        public void SetCancelIfPassedThisPoint(Vector3 point, Vector3 passDirection)
        {
            this.m_hasCancelIfPassedThisPoint = true;
            this.m_pointLimitToCancel = point;
            this.m_dirToCancel = passDirection;
        }

        protected override ActionStatus Step()
        {
            // Cancels as soon as the vector from the player to the point has a positive component
            // along passDirection. Example: point x=5 and passDirection (1,0,0): a player at x=4
            // gives dot 1 and the brain's actions are cancelled, while a player at x=6 keeps
            // moving.
            if (m_hasCancelIfPassedThisPoint)
            {
                Vector3 dir = m_pointLimitToCancel - m_aiInterface.transform.position;
                if (Vector3.Dot(dir, m_dirToCancel) > 0)
                {
                    m_aiBrain.CancelCurrentActions();
                    return ActionStatus.Stopped;
                }
            }

            // Input is requested before the stop checks, so the step that ends the action still
            // applies the move.
            m_aiInterface.MoveThisFrame(m_direction, m_priority);

            bool isStillKeepingColliding = false;
            // A wall only counts inside the keep-time limit. With unit vectors, dot > 0.5 means
            // the colliding normal is within about 60 degrees of the configured direction.
            if (accumTime < m_keepWhileCollidingTimeLimit)
            {
                if (m_aiInterface.player.c_playerMovement.IsColliding())
                {
                    float dot = Vector3.Dot(m_collidingDirection, m_aiInterface.player.c_playerMovement.collidingNormal);
                    isStillKeepingColliding = dot > 0.5f;
                }
            }

            // After the duration the action ends unless the wall extension is still in effect.
            // Example: duration 0.5, limit 1.2, still touching the wall at 0.8 gives Started; at
            // 1.3 it gives Stopped.
            if (m_acccumTime >= m_totalTime)
            {
                if (!(accumTime < m_keepWhileCollidingTimeLimit && isStillKeepingColliding))
                {
                    return ActionStatus.Stopped;
                }
            }

            return ActionStatus.Started;
        }
    }

    /// <summary>
    /// Steers toward a world point until it is horizontally close and slow, or heading along an
    /// optional end direction. Horizontal here means with the gravity axis removed. Several
    /// timeouts and wall checks end the attempt early.
    /// </summary>
    class AIMoveToTargetAction : AIAction
    {
        private Vector3 m_target;

        /// <summary>
        /// Both limits are compared squared against sqrMagnitude, which avoids square roots: 0.15
        /// becomes 0.0225 and 0.3 becomes 0.09.
        /// </summary>
        static private float s_closeEnoughDistance = 0.15f;
        static private float s_slowEnoughVelocity = 0.3f;

        /// <summary>
        /// Height of the target above the player along -gravity, taken at start. Because the target
        /// is fixed, a later increase means the player has moved down.
        /// </summary>
        private float m_initHeightToTarget;

        /// <summary>
        /// Unit direction toward the target at start; velocity against it marks the player as going
        /// away.
        /// </summary>
        private Vector3 m_initDirection;

        private bool m_hasForbiddenDirection;
        private Vector3 m_forbiddenDirection;

        private bool m_hasEndDirection;
        private Vector3 m_endDirection;
        private bool m_endDirectionMustBeColliding;

        private bool m_stopAtDifferentHeight;

        public AIMoveToTargetAction(PlayerAIInterface aiInterface, Vector3 target) : base(aiInterface)
        {
            name = "AIMoveToTargetAction";
            m_target = target;
            m_hasForbiddenDirection = false;
            m_stopAtDifferentHeight = false;
        }

        /// <summary>
        /// These are captured when the action begins running, not at construction, so they reflect
        /// where the player is at that time.
        /// </summary>
        protected override void OnStart()
        {
            Vector3 gravityDir = Physics.gravity.normalized;
            this.m_initHeightToTarget = Vector3.Dot(m_target - m_aiInterface.transform.position, -gravityDir);

            this.m_initDirection = this.m_target - m_aiInterface.transform.position;
            // If the player already stands on the target, the vector is left near zero, and
            // isGoingAway can never become true.
            this.m_initDirection.Normalize();

            base.OnStart();
        }

        public void SetForbiddenDirection(Vector3 direction)
        {
            this.m_forbiddenDirection = direction.normalized;
            this.m_hasForbiddenDirection = true;
        }

        public void SetStopAtDifferentHeight(bool newValue)
        {
            this.m_stopAtDifferentHeight = newValue;
        }

        /// <summary>
        /// With onlyIfColliding set, the end-direction check only applies while the player is
        /// touching something.
        /// </summary>
        public void SetEndDirection(Vector3 direction, bool onlyIfColliding)
        {
            this.m_endDirection = direction.normalized;
            this.m_hasEndDirection = true;
            this.m_endDirectionMustBeColliding = onlyIfColliding;
        }

        protected override ActionStatus Step()
        {
            Vector3 gravityDir = Physics.gravity.normalized;

            Vector3 dirToTarget = this.m_target - m_aiInterface.transform.position;
            Vector3 playerVelocity = m_aiInterface.GetComponent<Rigidbody>().velocity;

            float currentHeightToTarget = Vector3.Dot(dirToTarget, -gravityDir);

            // The height change must exceed the starting value by 0.3 and also be above 0.2.
            // Example: start 0.1 and now 0.5 counts; start -1 and now 0.1 does not.
            bool isGoingAway = Vector3.Dot(m_initDirection, playerVelocity) < 0;
            bool hasChangedHeight = currentHeightToTarget > this.m_initHeightToTarget + 0.3f &&
                                    currentHeightToTarget > 0.2f;

            // These cases cancel the brain's actions, not just this one: target more than 2 above
            // after 0.3, any run past 2, or the optional height-change rule.
            if ((currentHeightToTarget > 2f && this.accumTime > 0.3f) ||
                this.accumTime > 2f ||
                (this.m_stopAtDifferentHeight && hasChangedHeight))
            {
                m_aiBrain.CancelCurrentActions();
                return ActionStatus.Stopped;
            }

            // Moving away from the start direction after 0.2 ends only this action and leaves the
            // brain's other actions alone.
            if (isGoingAway && this.accumTime > 0.2f)
            {
                return ActionStatus.Stopped;
            }

            Vector3 horizontalDirection = MathUtils.RemoveAxisFromVector(dirToTarget, gravityDir);
            Vector3 horizontalVelocity = MathUtils.RemoveAxisFromVector(playerVelocity, gravityDir);

            bool closeEnoughToTarget = horizontalDirection.sqrMagnitude < s_closeEnoughDistance * s_closeEnoughDistance;
            bool slowEnough = horizontalVelocity.sqrMagnitude < s_slowEnoughVelocity * s_slowEnoughVelocity;

            // A velocity within about 37 degrees of the end direction (dot > 0.8) lets the action
            // finish near the target without slowing down. Zero velocity normalises to zero and
            // never qualifies.
            bool closeToEndDirection = false;
            if (m_hasEndDirection)
            {
                if (!m_endDirectionMustBeColliding || m_aiInterface.player.c_playerMovement.IsColliding())
                {
                    float dot = Vector3.Dot(m_endDirection, playerVelocity.normalized);
                    closeToEndDirection = dot > 0.8f;
                }
            }

            // After 0.2, a wall whose normal faces back against the horizontal way to the target
            // (dot < -0.5) ends the action.
            if (this.accumTime > 0.2f)
            {
                if (m_aiInterface.player.c_playerMovement.IsColliding())
                {
                    float dot = Vector3.Dot(horizontalDirection.normalized,
                                            m_aiInterface.player.c_playerMovement.collidingNormal);
                    if (dot < -0.5f)
                    {
                        return ActionStatus.Stopped;
                    }
                }
            }

            // Movement continues unless the player is close and also either slow or heading along
            // the end direction.
            if (!closeEnoughToTarget || (!slowEnough && !closeToEndDirection))
            {
                // Multiplying by 50 and clamping to length 1 gives full input beyond 0.02 units
                // and proportional input inside that. Example: 0.01 away gives 0.5.
                Vector3 moveDirection = dirToTarget * 50f;
                moveDirection = Vector3.ClampMagnitude(moveDirection, 1f);

                // A move with any component along the forbidden direction is not sent. The action
                // waits up to 0.5 for the situation to change, then stops.
                if (this.m_hasForbiddenDirection)
                {
                    float dot = Vector3.Dot(this.m_forbiddenDirection, moveDirection.normalized);
                    if (dot > 0)
                    {
                        if (this.accumTime < 0.5f)
                        {
                            return ActionStatus.Started;
                        }
                        return ActionStatus.Stopped;
                    }
                }

                // Only x and y go to the interface; the z part of the move is dropped.
                m_aiInterface.MoveThisFrame(new Vector2(moveDirection.x, moveDirection.y));

                return ActionStatus.Started;
            }
            else
            {
                return ActionStatus.Stopped;
            }
        }
    }

    /// <summary>
    /// Guards the player while a companion action is active. When the player has crossed to the
    /// forbidden side of a position and keeps moving that way, it pushes back with Priority.High.
    /// </summary>
    class AIMoveStayOnSideAction : AIAction
    {
        private Vector3 m_position;
        private Vector3 m_forbiddenDirection;
        private Action m_finishWithAction;

        public AIMoveStayOnSideAction(PlayerAIInterface aiInterface, Vector3 position, Vector3 forbiddenDirection,
                                      Action finishWithAction) : base(aiInterface)
        {
            name = "AIMoveStayOnSideAction";
            m_position = position;
            m_forbiddenDirection = forbiddenDirection.normalized;
            m_finishWithAction = finishWithAction;
        }

        protected override ActionStatus Step()
        {
            // The companion ending is the only way this action stops, so finishWithAction must not
            // be null.
            if (!m_finishWithAction.isActive)
            {
                return ActionStatus.Stopped;
            }

            Vector3 dirToPosition = m_position - m_aiInterface.transform.position;
            dirToPosition.Normalize();

            // A negative dot means the player is past the position along the forbidden direction.
            // Example: position x=0 and forbidden (1,0,0) with the player at x=0.5 gives dot -1.
            // Velocity above 0.5 along the forbidden direction then triggers the push.
            if (Vector3.Dot(dirToPosition, m_forbiddenDirection) < 0)
            {
                Vector3 currentVelocity = m_aiInterface.GetComponent<Rigidbody>().velocity;
                float dot = Vector3.Dot(currentVelocity, m_forbiddenDirection);

                if (dot > 0.5f)
                {
                    m_aiInterface.MoveThisFrame(new Vector2(-m_forbiddenDirection.x, -m_forbiddenDirection.y),
                                                PlayerAIInterface.Priority.High);
                }
            }

            return ActionStatus.Started;
        }
    }

    /// <summary>
    /// Presses jump and holds it until an absolute target height is nearly reached or upward motion
    /// ends. The jump can be skipped when the player is already high enough. It can also be delayed
    /// while the player first moves to a wall in a preferred direction.
    /// </summary>
    class AIJumpAction : AIAction
    {
        /// <summary>
        /// When false, the action gives up after 0.3 without a successful jump; otherwise it keeps
        /// trying until 1.
        /// </summary>
        private bool m_tryUntilPossible;

        private bool m_isJumping;
        /// <summary>
        /// Absolute height along -gravity of a world position, compared with the player's own
        /// projected position rather than a relative rise.
        /// </summary>
        private float m_targetHeight;

        private float m_timeHoldingJump;

        private bool m_hasPreferredJumpDirection;
        private Vector3 m_preferredJumpDirection;

        private bool m_allowedToForceMovement;

        private bool m_skipJumpIfAlreadyAbove;

        /// <summary>
        /// Decided once in OnStart and reset there, so a reused action checks again.
        /// </summary>
        private bool m_skipJump;

        public AIJumpAction(PlayerAIInterface aiInterface, float targetHeight, bool tryUntilPossible) :
            base(aiInterface)
        {
            name = "AIJumpAction";
            m_tryUntilPossible = tryUntilPossible;
            m_targetHeight = targetHeight;
            m_timeHoldingJump = 0;
            m_hasPreferredJumpDirection = false;
            m_skipJumpIfAlreadyAbove = false;
            m_skipJump = false;
        }

        public void SetPreferredJumpDirection(Vector3 preferredJumpDirection, bool allowedToForceMovement)
        {
            this.m_preferredJumpDirection = preferredJumpDirection.normalized;
            this.m_hasPreferredJumpDirection = true;
            this.m_allowedToForceMovement = allowedToForceMovement;
        }

        public void SkipJumpIfAlreadyAbove(bool newValue)
        {
            this.m_skipJumpIfAlreadyAbove = newValue;
        }

        /// <summary>
        /// The margin is 0.1 normally and 0 on a wall (|normal.x| &gt; 0.3). Example: target 3 and
        /// height 2.92 is skipped on the ground (3.02 ≥ 3) but jumped on a wall.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            m_skipJump = false;
            if (m_skipJumpIfAlreadyAbove)
            {
                Vector3 gravityDir = Physics.gravity.normalized;
                float currentHeight = Vector3.Dot(m_aiInterface.transform.position, -gravityDir);

                float threshold = 0.1f;
                if (m_aiInterface.player.c_playerMovement.IsColliding())
                {
                    if (Mathf.Abs(m_aiInterface.player.c_playerMovement.collidingNormal.x) > 0.3f)
                    {
                        threshold = 0;
                    }
                }

                m_skipJump = currentHeight + threshold >= m_targetHeight;
            }
        }

        protected override ActionStatus Step()
        {
            if (m_skipJump)
            {
                return ActionStatus.Stopped;
            }

            Vector3 gravityDir = Physics.gravity.normalized;
            if (!m_isJumping)
            {
                // With a preferred direction, the action can nudge input at a tenth strength
                // toward it. If no side wall is touched yet and the direction is mostly
                // horizontal, it waits up to 1 while colliding and moving against that direction.
                if (m_hasPreferredJumpDirection)
                {
                    if (m_allowedToForceMovement)
                    {
                        this.m_aiInterface.MoveThisFrame(new Vector2(m_preferredJumpDirection.x,
                                                                     m_preferredJumpDirection.y) * 0.1f);
                    }

                    bool alreadyHasPreferredWallForJmp = false;
                    if (m_aiInterface.player.c_playerMovement.IsColliding())
                    {
                        alreadyHasPreferredWallForJmp = Mathf.Abs(
                            m_aiInterface.player.c_playerMovement.collidingNormal.x) >= 0.3f;
                    }

                    if (!alreadyHasPreferredWallForJmp)
                    {
                        if (Mathf.Abs(Vector3.Dot(m_preferredJumpDirection, gravityDir)) < 0.5f)
                        {
                            float speedsDot = Vector3.Dot(this.m_aiInterface.GetComponent<Rigidbody>().velocity,
                                                          m_preferredJumpDirection);
                            if (m_aiInterface.player.c_playerMovement.IsColliding() &&
                                this.accumTime < 1f &&
                                speedsDot < 0)
                            {
                                return ActionStatus.Started;
                            }
                        }
                    }
                }

                // JumpThisFrame can refuse; m_isJumping then stays false and the press is tried
                // again next step.
                m_isJumping = m_aiInterface.JumpThisFrame();
            }
            else
            {
                // Once airborne, each step holds jump and counts hold time. A refused hold ends
                // the action.
                m_timeHoldingJump += m_deltaTime;
                if (!m_aiInterface.HoldJumpThisFrame())
                {
                    return ActionStatus.Stopped;
                }
            }

            // Velocity along gravity is positive when falling. A value above -0.1 with more than
            // 0.1 of holding means the rise has stalled.
            float playerVerticalVelocity = Vector3.Dot(m_aiInterface.GetComponent<Rigidbody>().velocity, gravityDir);
            float currentVerticalHeight = Vector3.Dot(m_aiInterface.transform.position, -gravityDir);

            // Stop cases in order: within 0.2 of the target height while jumping; no jump after
            // 0.3 without retry; no jump after 1 at all; or the stalled rise.
            if ((m_isJumping && currentVerticalHeight + 0.2f >= m_targetHeight) ||
                (this.accumTime > 0.3f && !m_isJumping && !m_tryUntilPossible) ||
                (!m_isJumping && this.accumTime > 1f) ||
                (playerVerticalVelocity > -0.1f && m_timeHoldingJump > 0.1f))
            {
                return ActionStatus.Stopped;
            }

            return ActionStatus.Started;
        }
    }

    /// <summary>
    /// Performs one dash toward a target point and keeps running until that dash's progress ends.
    /// Optional rules decide when not to dash or which direction is acceptable.
    /// </summary>
    class AIDashToTargetAction : AIAction
    {
        /// <summary>
        /// closeEnoughToTarget is true when the distance exceeds s_dashDistance (1.7). Within 0.1
        /// (s_skipDashDistance) the action stops. Within 0.5 (s_tooCloseToDashDistance) it also
        /// stops when SetDontDashIfTooClose is on.
        /// </summary>
        static private float s_dashDistance = 1.7f;
        static private float s_tooCloseToDashDistance = 0.5f;
        static private float s_skipDashDistance = 0.1f;

        private Vector3 m_target;
        private bool m_dashEvenFromFar;
        private bool m_dontDashIfTooClose;
        private bool m_hasPreferredDashDirection;
        private bool m_forceDashDirection;
        private Vector3 m_preferredDashDirection;
        private bool m_dashEvenIfGoingToDirection;
        private bool m_hasDashed;

        public AIDashToTargetAction(PlayerAIInterface aiInterface, Vector3 target, bool dashEvenFromFar) :
            base(aiInterface)
        {
            name = "AIDashToTargetAction";
            m_target = target;
            m_dashEvenFromFar = dashEvenFromFar;
            m_hasPreferredDashDirection = false;
            m_dontDashIfTooClose = false;
            m_forceDashDirection = false;
            m_dashEvenIfGoingToDirection = false;
            m_hasDashed = false;
        }

        public void SetPreferredDashDirection(Vector3 preferredDashDirection)
        {
            this.m_preferredDashDirection = preferredDashDirection.normalized;
            this.m_hasPreferredDashDirection = true;
        }

        public void SetDashEvenIfGoingToDirection(bool newValue)
        {
            m_dashEvenIfGoingToDirection = newValue;
        }

        public void ForceDashDirection(Vector3 forcedDashDirection)
        {
            this.m_preferredDashDirection = forcedDashDirection.normalized;
            this.m_hasPreferredDashDirection = true;
            this.m_forceDashDirection = true;
        }

        public void SetDontDashIfTooClose(bool newValue)
        {
            this.m_dontDashIfTooClose = newValue;
        }

        protected override ActionStatus Step()
        {
            // Any contact ends the action before anything else is checked.
            if (m_aiInterface.player.c_playerMovement.IsColliding())
            {
                return ActionStatus.Stopped;
            }

            // Progress above 0.001 marks a dash under way. The action stops on the first step
            // after progress drops back.
            if (m_aiInterface.player.c_playerMovement.GetDashProgress() > 0.001f)
            {
                this.m_hasDashed = true;

                return ActionStatus.Started;
            }
            if (m_hasDashed)
            {
                return ActionStatus.Stopped;
            }

            Vector3 dirToTarget = this.m_target - m_aiInterface.transform.position;

            bool closeEnoughToTarget = dirToTarget.sqrMagnitude >
                                       s_dashDistance * s_dashDistance;
            if ((this.m_dontDashIfTooClose &&
                 dirToTarget.sqrMagnitude < s_tooCloseToDashDistance * s_tooCloseToDashDistance) ||
                dirToTarget.sqrMagnitude < s_skipDashDistance * s_skipDashDistance)
            {
                return ActionStatus.Stopped;
            }

            // A distance under about 0.316 (squared 0.1) is too short to aim. The preferred
            // direction is used instead, or the action stops. Example: 0.2 away gives 0.04, past
            // the 0.01 skip, so the preferred direction applies.
            if (dirToTarget.sqrMagnitude < 0.1f)
            {
                if (m_hasPreferredDashDirection)
                {
                    dirToTarget = m_preferredDashDirection;
                }
                else
                {
                    return ActionStatus.Stopped;
                }
            }

            dirToTarget.Normalize();

            // More than 0.5 of velocity toward the target means the player is already heading
            // there. Above a speed of about 1.73 (squared 3) it waits unless
            // SetDashEvenIfGoingToDirection is on. When not heading there, targets beyond 1.7 stop
            // the action unless dashEvenFromFar.
            bool stopIsGoingToDirection = Vector3.Dot(dirToTarget,
                                                      m_aiInterface.GetComponent<Rigidbody>().velocity) > 0.5f;
            if (stopIsGoingToDirection)
            {
                if (!m_dashEvenIfGoingToDirection)
                {
                    if (m_aiInterface.GetComponent<Rigidbody>().velocity.sqrMagnitude > 3f)
                    {
                        return ActionStatus.Started;
                    }
                }
            }
            else
            {
                if (closeEnoughToTarget && !m_dashEvenFromFar)
                {
                    return ActionStatus.Stopped;
                }
            }

            // A target more than 90 degrees off the preferred direction stops the action. A forced
            // direction tightens this to 60 degrees (dot 0.5).
            if (m_hasPreferredDashDirection)
            {
                if (Vector3.Dot(dirToTarget, m_preferredDashDirection) < 0f)
                {
                    return ActionStatus.Stopped;
                }

                if (m_forceDashDirection && Vector3.Dot(dirToTarget, m_preferredDashDirection) < 0.5f)
                {
                    return ActionStatus.Stopped;
                }
            }

            // A refused dash leaves m_hasDashed false, so the request repeats next step.
            if (m_aiInterface.DashThisFrame(new Vector2(dirToTarget.x, dirToTarget.y)))
            {
                this.m_hasDashed = true;
            }

            return ActionStatus.Started;
        }
    }

    /// <summary>
    /// Dashes once along a fixed direction and runs until the dash finishes. With a preferred
    /// position, it can instead aim between that direction and the position, or give up.
    /// </summary>
    class AIDashToDirectionAction : AIAction
    {
        /// <summary>
        /// With a preferred position, the action cancels the brain once the player is more than 2
        /// units away and moving away.
        /// </summary>
        static private float s_dashDistance = 2f;
        static private float s_tooCloseToDashDistance = 0.5f;
        static private float s_skipDashDistance = 0.1f;

        private Vector3 m_targetDirection;
        private bool m_hasPreferredDashPosition;
        private Vector3 m_preferredDashPosition;
        private bool m_ignoreIfPastPreferredPosition;
        private bool m_dashOnlyIfNotAlreadyOnTheWay;
        private bool m_hasDashed;

        public AIDashToDirectionAction(PlayerAIInterface aiInterface, Vector3 targetDirection) : base(aiInterface)
        {
            name = "AIDashToDirectionAction";
            m_targetDirection = targetDirection.normalized;
            m_hasPreferredDashPosition = false;
            m_dashOnlyIfNotAlreadyOnTheWay = false;
            m_hasDashed = false;
        }

        public void SetPreferredDashPosition(Vector3 preferredDashPosition, bool ignoreIfAlreadyPast)
        {
            this.m_preferredDashPosition = preferredDashPosition;
            this.m_hasPreferredDashPosition = true;
            this.m_ignoreIfPastPreferredPosition = ignoreIfAlreadyPast;
        }

        public void SetDashOnlyIfNotAlreadyOnTheWay(bool newValue)
        {
            m_dashOnlyIfNotAlreadyOnTheWay = newValue;
        }

        protected override ActionStatus Step()
        {
            if (m_aiInterface.player.c_playerMovement.IsColliding())
            {
                return ActionStatus.Stopped;
            }

            if (m_aiInterface.player.c_playerMovement.GetDashProgress() > 0.001f)
            {
                this.m_hasDashed = true;

                return ActionStatus.Started;
            }
            if (m_hasDashed)
            {
                return ActionStatus.Stopped;
            }

            Vector3 velocity = m_aiInterface.GetComponent<Rigidbody>().velocity;
            // A zero velocity normalises to zero, which gives dot 0. In that case neither the
            // cancel nor the already-heading-there wait applies.
            if (m_hasPreferredDashPosition)
            {
                Vector3 dirToPreferredPosition = m_preferredDashPosition - m_aiInterface.transform.position;
                float dot = Vector3.Dot(velocity.normalized, dirToPreferredPosition.normalized);

                float dashDis = s_dashDistance;
                if (dot < -0.3f && dirToPreferredPosition.sqrMagnitude > dashDis * dashDis)
                {
                    m_aiBrain.CancelCurrentActions();

                    return ActionStatus.Stopped;
                }

                // With ignoreIfAlreadyPast, a preferred position lying behind the player along the
                // target direction ends the action.
                if (m_ignoreIfPastPreferredPosition)
                {
                    if (Vector3.Dot(dirToPreferredPosition.normalized, m_targetDirection) < 0)
                    {
                        return ActionStatus.Stopped;
                    }
                }

                if (dot > 0.5f)
                {
                    return ActionStatus.Started;
                }

                // dirToPreferredPosition is not normalised, so distant positions dominate the
                // blend. Example: target (1,0,0) and a position 4 units up give (0.5,2,0).
                Vector3 dir = Vector3.Lerp(this.m_targetDirection, dirToPreferredPosition, 0.5f);

                if (m_aiInterface.DashThisFrame(new Vector2(dir.x, dir.y)))
                {
                    this.m_hasDashed = true;
                }

                return ActionStatus.Started;
            }

            // Above 3 units of speed along the direction, the action waits instead of dashing.
            if (m_dashOnlyIfNotAlreadyOnTheWay)
            {
                float dot = Vector3.Dot(velocity, m_targetDirection);
                if (dot > 3f)
                {
                    return ActionStatus.Started;
                }
            }

            if (m_aiInterface.DashThisFrame(new Vector2(m_targetDirection.x, m_targetDirection.y)))
            {
                this.m_hasDashed = true;
            }

            return ActionStatus.Started;
        }
    }
}
