/*
 * Steers a player toward targetPoint one step at a time: each Update clears the button and stick
 * outputs, picks one waypoint from AIHelper's platform graph, and sets jump and movement from the
 * player's contact state, velocity and the offset to that waypoint. The waypoint is the platform,
 * reachable from the platform nearest the player, that lies closest to the target. Results are
 * exposed through read-only properties, and OnDrawGizmos draws the latest waypoint list in the
 * editor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace flatHeroes
{
    public class PlayerAIBrain_OLD : MonoBehaviour
    {
        public Vector3 targetPoint;

        private PlayerStats m_player;

        private bool m_jumpButton;
        private bool m_attackButton;
        private bool m_chargeButton;

        private Vector2 m_movement;
        private Vector2 m_aiming;

        private class PlayerPathNode
        {
            public Vector3 position;
            public bool isWall;

            public PlayerPathNode(Vector3 position, bool isWall)
            {
                this.position = position;
                this.isWall = isWall;
            }
        }

        /// <summary>
        /// Reused across frames; FindPathTo clears and refills it with at most one node.
        /// </summary>
        private List<PlayerPathNode> lastPath = new List<PlayerPathNode>();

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

        private void Start()
        {
            m_player = gameObject.GetComponent<PlayerStats>();
        }

        private void Update()
        {
            m_jumpButton = false;
            m_attackButton = false;
            m_chargeButton = false;

            m_movement = Vector2.zero;
            m_aiming = Vector2.zero;

            // Refreshed every frame, so the waypoint follows both the player's nearest platform
            // and the target as they change.
            FindPathTo(transform.position, targetPoint, lastPath);

            if (lastPath.Count > 0)
            {
                // This local shadows the targetPoint field for the rest of the block.
                Vector3 targetPoint = lastPath[0].position;
                Vector3 vecToTarget = targetPoint - transform.position;

                float distance = vecToTarget.magnitude;

                // Touching anything presses jump.
                if (m_player.c_playerMovement.IsColliding())
                {
                    m_jumpButton = true;
                }
                else
                {
                    Vector3 gravityDirection = Physics.gravity.normalized;

                    float gravityDirectionSpeed = Vector3.Dot(GetComponent<Rigidbody>().velocity, gravityDirection);

                    // Only while moving against gravity faster than 1 unit per second does the
                    // brain keep jump held in the air.
                    if (gravityDirectionSpeed < -1.0f)
                    {
                        float distanceInGravityDir = Vector3.Dot(vecToTarget, gravityDirection);

                        // Hold jump if the target lies against gravity from the player, or if it
                        // is far more sideways than below: with gravity down and an offset of (3,
                        // -1, 0), the downward distance is 1 and the length about 3.16, which
                        // exceeds 1.5, so jump stays held.
                        if (distanceInGravityDir < 0.0f || distance > distanceInGravityDir * 1.5)
                        {
                            m_jumpButton = true;
                        }
                    }
                }

                // Projection of the offset onto the velocity direction; negative when the waypoint
                // lies behind the current motion, and zero when the body is at rest, since the
                // normalized zero vector is zero.
                float horizontalDistance = Vector3.Dot(vecToTarget, GetComponent<Rigidbody>().velocity.normalized);

                m_movement = new Vector2(vecToTarget.x, vecToTarget.y);
                m_movement.Normalize();
                // Stick strength falls off inside 1.5 units, e.g. distance 0.75 gives 0.5; a
                // negative horizontalDistance adds its size, so with -1 the same case reaches 1.5
                // and is capped at 1, pushing harder when the waypoint is behind.
                m_movement *= Mathf.Min(1.0f, distance / 1.5f - Mathf.Min(0.0f, horizontalDistance));
            }
        }

        private void FindPathTo(Vector3 from, Vector3 to, List<PlayerAIBrain_OLD.PlayerPathNode> pathNodes)
        {
            pathNodes.Clear();

            AIHelper.PathNode[] nodeMap = AIHelper.Get().nodeMap;

            if (nodeMap != null)
            {
                AIHelper.PathNode startNode = null;
                // Linear scan for the platform nearest the start point.
                float nearestPoint = Mathf.Infinity;

                for (int i = 0; i < nodeMap.Length; i++)
                {
                    float distance = Vector3.Distance(from, nodeMap[i].platform.position);

                    if (distance < nearestPoint)
                    {
                        startNode = nodeMap[i];
                        nearestPoint = distance;
                    }
                }

                AIHelper.PathNode lastReachableNode = null;

                // Reset so the second scan picks, among platforms reachable from the start node,
                // the one nearest the target.
                nearestPoint = Mathf.Infinity;

                for (int i = 0; i < startNode.reachableNodes.Count; i++)
                {
                    float distance = Vector3.Distance(to, startNode.reachableNodes[i].platform.position);

                    if (distance < nearestPoint)
                    {
                        lastReachableNode = startNode.reachableNodes[i];
                        nearestPoint = distance;
                    }
                }

                // The platform's isVertical flag is stored as the node's isWall.
                pathNodes.Add(new PlayerPathNode(lastReachableNode.platform.position, lastReachableNode.platform.isVertical));
            }
        }

        /// <summary>
        /// Draws blue lines from the player through each waypoint to the target, then green spheres
        /// on the waypoints and a red one on the target.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            Vector3 previousPoint = transform.position;

            for (int i = 0; i < lastPath.Count; i++)
            {
                Gizmos.DrawLine(previousPoint, lastPath[i].position);
                previousPoint = lastPath[i].position;
            }

            Gizmos.DrawLine(previousPoint, targetPoint);

            Gizmos.color = Color.green;

            for (int i = 0; i < lastPath.Count; i++)
            {
                Gizmos.DrawWireSphere(lastPath[i].position, 0.2f);
            }

            Gizmos.color = Color.red;

            Gizmos.DrawWireSphere(targetPoint, 0.2f);
        }
    }
}
