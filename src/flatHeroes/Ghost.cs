/*
 * A pooled ghost enemy that grows in, steers toward the nearest living player, latches on by
 * injection when it touches one, and explodes in a chain when it dies. DoUpdate drives a small
 * state machine through SetState, which runs OnStateLeft for the old state, then OnStateBegins for
 * the new one. The Appearing and Dying states each start an animation action and move on once it
 * finishes. Dying kills nearby enemies twice, after a short delay from Die and again when the
 * state is left, and may revive nearby players. Entering Off returns the instance to its pool.
 */
using System.Collections.Generic;
using UnityEngine;
using lemon;
using lemon.graphic;

namespace flatHeroes {
    public class Ghost : Enemy {

        #region variables
        /// <summary>
        /// Serves both as the cap on m_currentFollowFactor and as the speed used to normalise the
        /// tail-length factor in ProcessFollowing.
        /// </summary>
        private float followFactor = 1.9f;
        private float injectionTime = 0.07f;
        private float explosionTime = 0.4f;

        /// <summary>
        /// Starts at 0.1 on Appearing and grows by deltaTime × 6 of itself each frame until it
        /// reaches followFactor; at 60 frames per second that is 0.1 × 1.1 per frame, about 31
        /// frames (half a second) to reach 1.9.
        /// </summary>
        private float m_currentFollowFactor;

        private float m_comboDieDelay = 0.09f;
        /// <summary>
        /// Compared against a squared distance, so flocking toward other ghosts only happens while
        /// the player is farther than about 1.41 units (the square root of 2).
        /// </summary>
        float m_minDistanceToGoToGhost = 2f;
        float m_speedMultiplierWhenFlocking = 1.5f;
        /// <summary>
        /// Ghosts farther than this are skipped by GetClosestInterestingGhost; the check compares
        /// squared distances (4).
        /// </summary>
        float m_visionRange = 2f;
        public float radius = 0.2f;
        public float expandRadius = 0.32f;
        float initialInRadious = 0.08f;
        /// <summary>
        /// Radius for chain kills and player revives; KillNearbyEnemies squares it to 0.36.
        /// </summary>
        float m_maxKillDistance = 0.6f;
        /// <summary>
        /// Positive while the ghost recoils from an attacking player; ProcessFollowing counts it
        /// down and applies no steering until it expires.
        /// </summary>
        float m_stunTimer = -1f;
        /// <summary>
        /// Attack that caused the current death; -1 means no attack, which also stops players from
        /// being revived.
        /// </summary>
        int m_killedByAttackId = -1;

        private State m_state = State.Off;
        private PlayerStats m_target;

        public Circle c_circle;
        public Triangle c_tail;

        Action m_currentAnimation;
        Ghost m_closestInterestingGhost;
        /// <summary>
        /// uniqueID taken when the cached ghost was picked; a mismatch means that pooled instance
        /// now belongs to a different ghost, so the cache is stale.
        /// </summary>
        int m_closestInterestingGhostID;

        public int m_dieAttackId;

        SphereCollider m_myCollider;
        Rigidbody myRigidbody;


        private enum State {
            Appearing, Following, Injection, Dying, Off , Count
        }

        #endregion
        #region overrides
        /// <summary>
        /// The circle's renderer is created only on first use, which is also when the collider and
        /// rigidbody are cached, so later resets reuse them. With geometry shaders the component
        /// renderers stay hidden because AddGeometry draws the body instead.
        /// </summary>
        public override void Reset() {
            c_circle.outRadius = initialInRadious;
            c_circle.inRadius = initialInRadious;
            if (c_circle.renderer == null) {
                c_circle.numSegments = 32;
                c_circle.Init();
                m_myCollider = GetComponent<SphereCollider>();
                myRigidbody = GetComponent<Rigidbody>();
                if (GeneratedGeometriesManager.geometryShadersAvailable) {
                    c_circle.renderer.enabled = false;
                    c_tail.renderer.enabled = false;
                }
            }

            // The collider starts disabled and tiny; entering Appearing re-enables it at full
            // radius.
            m_myCollider.enabled = false;
            m_myCollider.radius = 0.05f;
            myRigidbody.velocity = Vector3.zero;
            myRigidbody.angularVelocity = Vector3.zero;
            c_tail.transform.localScale = new Vector3(1f, 0f, 1f);
            // Writing Off directly skips OnStateBegins(Off), so Remove is not called here. It also
            // makes SetState(Appearing) below a real change, and Off has no leave handling.
            m_state = State.Off;
            // Stops a leftover appear or explosion animation so it cannot keep driving the
            // circle's radii after reuse.
            if (m_currentAnimation != null) {
                m_currentAnimation.Stop();
            }
            SetState(State.Appearing);
            color = StyleManager.currentPalette.enemy;
            m_dieAttackId = -1;
            base.Reset();
        }

        protected override Action GetAppearSoundAction() {
            return new SoundLibrary.PlaySoundAction(SoundLibrary.EffectList.GhostAppear, gameObject);
        }

        /// <summary>
        /// Does nothing until initialized. After BasicUpdate it returns while the hide action runs
        /// or the enemy is frozen, so no geometry is submitted in those frames.
        /// </summary>
        public void DoUpdate() {
            if (!initialized) {
                return;
            }
            BasicUpdate();
            if (m_hideAction.IsActive() || m_fronzen) {
                return;
            }

            switch (m_state) {
                case State.Following:
                ProcessFollowing();
                break;
                case State.Appearing:
                // While the appear animation runs, the collider follows the circle's growing outer
                // radius, never below 0.05.
                m_myCollider.radius = Mathf.Max(c_circle.outRadius, 0.05f);
                if (!m_currentAnimation.IsActive()) {
                    SetState(State.Following);
                }
                break;
                case State.Dying:
                // Entering Off from Dying first runs the final chain kill and revive in
                // OnStateLeft, then Remove.
                if (!m_currentAnimation.IsActive()) {
                    SetState(State.Off);
                }
                break;
            }
            AddGeometry();
        }

        /// <summary>
        /// Adds one body and one tail instance to the shared generated meshes. This happens only
        /// when geometry shaders are available and the ring is thicker than 0.01 units.
        /// </summary>
        private void AddGeometry() {
            if (GeneratedGeometriesManager.geometryShadersAvailable && c_circle.outRadius - c_circle.inRadius > 0.01f) {
                var bodyGeometry = GeneratedGeometriesManager.Get().GetMeshData(GeneratedGeometryObject.Type.GhostBody);
                // The integer part is the z rotation in hundredths of a radian, and the fraction
                // carries the tail length scaled below 1/32. For example, 90° gives 157, and a
                // tail scale of 0.5 adds about 0.0156.
                float rotation = Mathf.Round(100f * (transform.eulerAngles.z * Mathf.Deg2Rad)) + c_tail.transform.localScale.y * 0.999f * 0.03125f;
                float localScale = 1f;
                // lossyScale.x is the world scale, so both radii follow parent scaling; only the x
                // component is used.
                localScale = transform.lossyScale.x;
                bodyGeometry.AddPositionRotationZAndScaleXY(transform.position, rotation, c_circle.outRadius * localScale, c_circle.inRadius * localScale);
                var tailGeometry = GeneratedGeometriesManager.Get().GetMeshData(GeneratedGeometryObject.Type.GhostTail);
                tailGeometry.AddPositionRotationZAndScaleXY(transform.position, rotation, c_circle.outRadius * localScale, c_circle.inRadius * localScale);
            }
        }

        private void ProcessFollowing() {
            // While stunned, no steering force is added, so the recoil velocity set below carries
            // the ghost away.
            if (m_stunTimer > 0f) {
                m_stunTimer -= Time.deltaTime;
                return;
            }
            if (replayableEnemy != null) {
                if (replayableEnemy.IsReplaying()) {
                    return;
                }
            }
            // Retargets when the target is missing or dead, and also on about 30% of frames at
            // random, so the ghost moves to whichever player has become closest.
            if (m_target == null || !m_target.IsAlive() || Random.value < 0.3f) {
                m_target = FindClosestPlayer();
            }
            if (m_target != null) {

                float speedMultiplier = 1f;

                Vector3 playerPosition = m_target.transform.position;
                Vector3 directionToPlayer = playerPosition - transform.position;

                float currentDistanceSqr = -1f;
                if (directionToPlayer.sqrMagnitude > m_minDistanceToGoToGhost) {
                    // The search runs once every 20 frames, staggered by the cached ghost's ID. It
                    // also runs at once when the cache is empty, inactive or recycled.
                    if (((Time.frameCount % 20) == (m_closestInterestingGhostID % 20)) || m_closestInterestingGhost == null || !m_closestInterestingGhost.gameObject.activeInHierarchy || m_closestInterestingGhost.uniqueID != m_closestInterestingGhostID) {
                        m_closestInterestingGhost = GetClosestInterestingGhost();
                        if (m_closestInterestingGhost != null) {
                            m_closestInterestingGhostID = m_closestInterestingGhost.uniqueID;
                        }
                    }
                    // A neighbour is used only while it is more than 0.4 units away (0.16
                    // squared), so a ghost doesn't keep steering at one it has reached; flocking
                    // moves 1.5 times faster.
                    if (m_closestInterestingGhost != null && (m_closestInterestingGhost.transform.position - transform.position).sqrMagnitude > 0.16f) {
                        directionToPlayer = m_closestInterestingGhost.transform.position - transform.position;
                        currentDistanceSqr = directionToPlayer.sqrMagnitude;
                        speedMultiplier = m_speedMultiplierWhenFlocking;
                    }
                } else {
                    // Close to a player who is attacking, the ghost recoils with half the offset
                    // as its velocity and skips steering for 0.01 seconds.
                    if (m_target.c_attackCircle.IsAttacking()) {
                        m_stunTimer = 0.01f;
                        myRigidbody.velocity = -directionToPlayer * 0.5f;
                        return;
                    }
                }

                
                directionToPlayer.Normalize();
                m_currentFollowFactor += Time.deltaTime * 6f * m_currentFollowFactor;
                m_currentFollowFactor = Mathf.Min(m_currentFollowFactor, followFactor);
                // Tail length mixes how near the speed is to followFactor (squared) with how well
                // the velocity points the desired way. For example, speed 0.95 gives (0.95 / 1.9 ×
                // 1.05)² ≈ 0.28, and heading straight at the target adds 1, so the tail scale is
                // about 0.64.
                float velocityFactor = myRigidbody.velocity.magnitude / followFactor * 1.05f;
                velocityFactor *= velocityFactor;
                velocityFactor = Mathf.Clamp01(velocityFactor);
                float directionFactor = Vector3.Dot(myRigidbody.velocity.normalized, directionToPlayer);
                directionFactor = Mathf.Clamp01(directionFactor);

                c_tail.transform.localScale = new Vector3(1f, (velocityFactor + directionFactor) * 0.5f, 1f);
                // The force is the gap between the current velocity and a point deltaTime × 3 of
                // the way toward the desired velocity. As a result the ghost turns and speeds up
                // gradually instead of snapping.
                myRigidbody.AddForce(Vector3.Lerp(myRigidbody.velocity, directionToPlayer * m_currentFollowFactor * speedMultiplier, Time.deltaTime * 3f) - myRigidbody.velocity, ForceMode.Acceleration);
                // Points the ghost's local up axis opposite its velocity.
                transform.rotation = Quaternion.LookRotation(Vector3.forward, -myRigidbody.velocity.normalized);
            }
        }

        /// <summary>
        /// Setting the current state again does nothing. Because m_state is written last, both
        /// handlers still see the previous state in it.
        /// </summary>
        private void SetState(State state) {
            if (m_state == state) {
                return;
            }
            OnStateLeft(m_state);
            OnStateBegins(state);
            m_state = state;
        }

        private void OnStateBegins(State state) {
            switch (state) {
                case State.Appearing:
                // High drag holds the ghost in place while it appears; leaving Appearing sets drag
                // back to 0.
                myRigidbody.drag = 20f;
                // The component renderer shows only when AddGeometry will not draw the body.
                c_circle.GetComponent<Renderer>().enabled = !GeneratedGeometriesManager.geometryShadersAvailable;
                m_currentFollowFactor = 0.1f;
                m_myCollider.enabled = true;
                m_myCollider.radius = radius;
                ActionList sourceAppearSequence = new ActionList();

                sourceAppearSequence.Add(GetAnticipationAction());
                sourceAppearSequence.Add(c_circle.Expand(initialInRadious * 0.5f, initialInRadious * 0.5f, initialInRadious, radius, 0.5f, 0f, 0f, Ease.OutBackLight));
                m_currentAnimation = sourceAppearSequence;
                m_currentAnimation.Execute();
                break;
                case State.Following:
                break;
                case State.Dying:
                // The collider takes the circle's size at death. While Dying, OnCollisionEnter
                // kills any ghost it touches.
                m_myCollider.radius = c_circle.outRadius;
                c_tail.transform.localScale = new Vector3(1f, 0f, 1f);
                m_currentAnimation = c_circle.Expand(initialInRadious, radius, expandRadius, expandRadius, explosionTime, 1.1f, 0.2f, Ease.Explosion);
                m_currentAnimation.Execute();
                m_gameManagersSet.soundEffectPlayer.PlaySound(SoundLibrary.EffectList.GhostExplode, gameObject);
                new ShakeCameraAction(0.05f, 5f, 0.1f).Execute();
                break;
                case State.Off:
                Remove();
                break;
            }
        }

        private void OnStateLeft(State state) {
            switch (state) {
                case State.Appearing:
                myRigidbody.drag = 0f;
                m_currentAnimation = null;
                break;
                case State.Following:
                break;
                case State.Dying:
                // Second chain kill, with no delay, when the explosion ends; Die already started
                // one with a short delay.
                KillNearbyEnemies(m_killedByAttackId, 0f);
                m_currentAnimation = null;
                if (m_killedByAttackId != -1) {
                    m_gameManagersSet.playerManager.RevivePlayersNearby(transform.position, m_maxKillDistance);
                }
                break;
            }
        }

        /// <summary>
        /// Collisions are ignored during replays and while hiding. A following ghost that touches a
        /// player starts injecting and switches to Injection. A dying ghost passes its attack ID to
        /// any ghost it hits, which spreads the chain.
        /// </summary>
        private void OnCollisionEnter(Collision collision) {
            if (replayableEnemy != null) {
                if (replayableEnemy.IsReplaying()) {
                    return;
                }
            }
            if (m_hideAction.IsActive()) {
                return;
            }
            if (m_state == State.Following) {
                if (collision.collider.CompareTag(PlayerStats.playerTag)) {
                    m_target = collision.collider.GetComponent<PlayerStats>();
                    StartInjection(m_target, injectionTime);
                    SetState(State.Injection);
                }
            } else if (m_state == State.Dying) {
                var ghost = collision.collider.GetComponent<Ghost>();
                if (ghost != null) {
                    ghost.Die(null, m_killedByAttackId, Enemy.DieCause.Unknown);
                }
            }
        }
        /// <summary>
        /// Picks the nearest active ghost within vision range that is closer to the target than
        /// this ghost and lies ahead of it (positive dot with the direction to the target); this
        /// ghost never qualifies itself. For example, with the target 3 units right, a ghost at (1,
        /// 0.5) qualifies and one at (-1, 0) does not. Needs m_target set.
        /// </summary>
        Ghost GetClosestInterestingGhost() {
            
            Ghost closerGhost = null;
            float currentGhostDistance = float.PositiveInfinity;
            Vector3 vectorToPlayer = m_target.transform.position - transform.position;
            float maxSqrDist = vectorToPlayer.sqrMagnitude;
            var ghosts = InstancePoolManager<Ghost>.Get().GetActiveInstances();
            float ghostVisionSqr = m_visionRange * m_visionRange;
            for (int i = 0; i < ghosts.Count; i++) {
                Ghost ghost = ghosts[i];
                if ((transform.position - ghost.transform.position).sqrMagnitude > ghostVisionSqr) {
                    continue;
                }
                Vector3 ghostToPlayer = m_target.transform.position - ghost.transform.position;
                if (maxSqrDist > ghostToPlayer.sqrMagnitude) {
                    Vector3 ghostOrigenVector = ghost.transform.position - transform.position;
                    float ghostOrigenDot = Vector3.Dot(ghostOrigenVector, vectorToPlayer);
                    if (ghostOrigenDot > 0f) {
                        float ghostOrigenSqrDist = ghostOrigenVector.sqrMagnitude;
                        if (closerGhost == null || ghostOrigenSqrDist < currentGhostDistance) {
                            closerGhost = ghost;
                            currentGhostDistance = ghostOrigenSqrDist;
                        }
                    }
                }
            }
            return closerGhost;
        }

        /// <summary>
        /// Flings the killed player's chunks outward from the ghost at 6 units per second plus half
        /// the ghost's up vector. The ghost then dies with attack ID -1, so no player is revived.
        /// </summary>
        protected override void OnInjectionEnd(PlayerStats playerKilled) {
            GameObject[] chunks = playerKilled.c_dieAndRespawn.chunks;
            Vector3 upVector = transform.up * 0.5f;
            for (int i = 0; i < chunks.Length; i++) {
                Rigidbody rbtemp = chunks[i].GetComponent<Rigidbody>();
                Vector3 dirTemp = rbtemp.transform.position - transform.position;
                rbtemp.velocity += dirTemp.normalized * 6f + upVector;
            }
            Die(playerKilled, -1, Enemy.DieCause.Unknown);
        }

        protected override Action SetupHideAction() {
            ActionList list = new ActionList();
            list.Add(base.SetupHideAction());
            return list;
        }

        /// <summary>
        /// Calls made while already dying are ignored. The base always receives DieCause.Unknown,
        /// while the knockback below checks the caller's dieCause.
        /// </summary>
        public override void Die(PlayerStats player, int attackID, Enemy.DieCause dieCause) {
            if (m_state == State.Dying) {
                return;
            }
            base.Die(player,attackID, Enemy.DieCause.Unknown);
            // Set before entering Dying so that explosion collisions and the final chain kill pass
            // this attack on.
            m_killedByAttackId = attackID;
            SetState(State.Dying);
            m_target = player;
            // Delay is 0.4 × 0.05 + 0.09 = 0.11 s, randomised to 0.055–0.11 s in
            // KillNearbyEnemies, so chained ghosts pop in a ripple.
            KillNearbyEnemies(attackID, explosionTime * 0.05f + m_comboDieDelay);
            if (attackID != -1) {
                m_gameManagersSet.playerManager.RevivePlayersNearby(transform.position, m_maxKillDistance);
            }
            if (player != null) {

                if (player.IsAlive()) {

                    // Only attack or injection kills by a living player apply knockback. The ghost
                    // is pushed from the player at 8, plus 7 along any dash in progress. The
                    // player bounces back at 2.5, tilted against gravity, and a running dash is
                    // stopped.
                    if (dieCause == DieCause.PlayerAttack || dieCause == DieCause.Injection) {
                        Vector3 playerMoveForce = Vector3.zero;
                        if (player.c_playerMovement.GetDashProgress() > 0f) {
                            playerMoveForce = player.c_playerMovement.GetDashDirection() * 7f;
                        }

                        Vector3 directionFromPlayer = transform.position - player.transform.position;
                        // Clearing z keeps the push in the play plane.
                        directionFromPlayer.Set(directionFromPlayer.x, directionFromPlayer.y, 0f);
                        myRigidbody.AddForce(directionFromPlayer.normalized * 8f + playerMoveForce, ForceMode.Acceleration);
                        Rigidbody playerRigidBody = player.c_rigidBody;
                        Vector3 playerDashDirection = -directionFromPlayer.normalized - Physics.gravity.normalized * 0.5f;
                        float velocity = 2.5f;
                        if (player.c_playerMovement.GetDashProgress() > 0f) {
                            playerDashDirection = -player.c_playerMovement.GetDashDirection() - Physics.gravity.normalized * 0.5f;
                            velocity = 2.5f;
                            player.c_playerMovement.StopDashing();
                        }
                        playerRigidBody.velocity = (playerDashDirection).normalized * (velocity);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the squared kill radius and the delay, scaled by a random 0.5–1 factor, to the
        /// enemy manager; a delay of 0 stays 0.
        /// </summary>
        void KillNearbyEnemies(int attackID, float delay) {
            float maxSqrDist = m_maxKillDistance * m_maxKillDistance;
            float tempDelay = delay * Random.Range(0.5f, 1f);
            m_enemyManager.KillEnemiesNearby(transform.position, attackID, maxSqrDist, tempDelay);
        }

        /// <summary>
        /// Scores 0 during the first two seconds alive; after that a dying ghost scores 2 and any
        /// other state 0.3.
        /// </summary>
        public override float GetAwesomeScore() {
            if (timeAlive > 2f) {
                if (m_state == State.Dying) {
                    return 2f;
                } else {
                    return 0.3f;
                }
            }
            return 0f;
        }

        /// <summary>
        /// Without geometry shaders the colour also goes to the circle and tail renderers.
        /// </summary>
        public override void SetColor(Color color) {
            base.SetColor(color);
            if (!GeneratedGeometriesManager.geometryShadersAvailable) {
                c_circle.color = color;
                c_tail.GetComponent<Renderer>().material.color = color;
            }
        }

        /// <summary>
        /// After base cleanup the instance goes back to the Ghost pool.
        /// </summary>
        public override void Remove() {
            base.Remove();
            InstancePoolManager<Ghost>.Get().AddInstanceToPool(this);
        }

        /// <summary>
        /// Registers the renderers only when they are what draws the ghost.
        /// </summary>
        public override void RegisterToPalleteChange() {
            if (!GeneratedGeometriesManager.geometryShadersAvailable) {
                EnemyManager.enemiesSwapperBunch.Add(c_circle.renderer);
                EnemyManager.enemiesSwapperBunch.Add(c_tail.GetComponent<Renderer>());
            }
        }
        #endregion
    }
}
