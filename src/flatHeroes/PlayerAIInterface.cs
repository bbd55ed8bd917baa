/*
 * Collects the inputs an AI issues for its player during one frame and exposes them through
 * read-only properties. RestoreValues ends a frame: it remembers this frame's jump and attack
 * presses and clears every output, so it must run before the next frame's commands. Each ThisFrame
 * method then requests an action and returns whether it was accepted, checking the player's
 * contact state, last frame's presses and, for movement, a priority.
 */
using UnityEngine;

namespace flatHeroes
{
    public class PlayerAIInterface : MonoBehaviour
    {
        private bool m_jumpButton;
        private bool m_attackButton;
        private bool m_chargeButton;

        private Vector2 m_movement;
        /// <summary>
        /// Highest priority accepted for movement this frame; RestoreValues lowers it to Low so the
        /// first request of a frame can always win on priority.
        /// </summary>
        private Priority m_movementPriority;

        public enum Priority
        {
            Low = 0,
            Normal = 1,
            High = 2
        }

        private Vector2 m_aiming;
        /// <summary>
        /// Presses from the frame before, captured by RestoreValues; fresh jump and attack presses
        /// are accepted only after a frame without one, so calling them every frame yields a press
        /// every other frame.
        /// </summary>
        private bool m_jumpButtonPreviousFrame;
        private bool m_attackButtonPreviousFrame;

        private PlayerStats m_player;

        public bool jumpButton
        {
            get
            {
                return m_jumpButton;
            }
        }

        public bool attackButton
        {
            get
            {
                return m_attackButton;
            }
        }

        public bool chargeButton
        {
            get
            {
                return m_chargeButton;
            }
        }

        public Vector2 movement
        {
            get
            {
                return m_movement;
            }
        }

        public Vector2 aiming
        {
            get
            {
                return m_aiming;
            }
        }

        public PlayerStats player
        {
            get
            {
                return m_player;
            }
        }

        private void Start()
        {
            m_player = gameObject.GetComponent<PlayerStats>();
        }

        private void Update()
        {
            
        }

        public void RestoreValues()
        {
            m_jumpButtonPreviousFrame = m_jumpButton;
            m_attackButtonPreviousFrame = m_attackButton;

            m_chargeButton = false;
            m_aiming = Vector2.zero;

            m_jumpButton = false;

            m_movement = Vector2.zero;
            m_movementPriority = Priority.Low;

            m_attackButton = false;
        }

        public bool MoveThisFrame(Vector2 direction)
        {
            return MoveThisFrame(direction, Priority.Normal);
        }

        public bool MoveThisFrame(Vector2 direction, Priority priority)
        {
            // A fresh jump press while airborne, as DashThisFrame makes, locks movement so later
            // requests this frame cannot replace the dash direction.
            if (m_jumpButton && !m_player.c_playerMovement.IsColliding() && !m_jumpButtonPreviousFrame)
            {
                return false;
            }
            else if (priority >= m_movementPriority)
            {
                // Ties go to the later call, since an equal priority passes.
                m_movement = direction;
                m_movementPriority = priority;

                return true;
            }

            return false;
        }

        public bool JumpThisFrame()
        {
            Vector3 gravityDir = Physics.gravity.normalized;

            // Needs a fresh press while touching a surface whose normal is not mostly along
            // gravity: with gravity down a floor gives -1 and a wall 0, both accepted, while a
            // ceiling gives 1 and is refused.
            if (!m_jumpButtonPreviousFrame && m_player.c_playerMovement.IsColliding() && Vector3.Dot(m_player.c_playerMovement.collidingNormal, gravityDir) < 0.5f)
            {
                m_jumpButton = true;

                return true;
            }

            return false;
        }

        public bool HoldJumpThisFrame()
        {
            // Keeps jump held while airborne, but only if it was already held last frame.
            if (m_jumpButtonPreviousFrame && !m_player.c_playerMovement.IsColliding())
            {
                m_jumpButton = true;

                return true;
            }

            return false;
        }

        public bool DashThisFrame(Vector2 direction)
        {
            // Reports success on a fresh press even on the ground, where nothing is set; in the
            // air it presses jump and takes the direction, bypassing the movement priority.
            if (!m_jumpButtonPreviousFrame)
            {
                if (!m_player.c_playerMovement.IsColliding())
                {
                    m_jumpButton = true;
                    m_movement = direction;
                }

                return true;
            }

            // With jump held last frame the dash is refused and jump is released, dropping any
            // press made earlier this frame.
            m_jumpButton = false;

            return false;
        }

        public bool AttackThisFrame()
        {
            if (!m_attackButtonPreviousFrame)
            {
                m_attackButton = true;

                return true;
            }

            return false;
        }

        public bool ChargeThisFrame()
        {
            m_chargeButton = true;

            return true;
        }

        public bool ShootThisFrame(Vector2 direction)
        {
            // Shooting needs the range attack to be active and ready; otherwise aiming is left
            // unchanged.
            if (!m_player.c_rangeAttack.isActive || !m_player.c_rangeAttack.canShootNow)
            {
                return false;
            }

            m_aiming = direction;

            return true;
        }
    }
}
