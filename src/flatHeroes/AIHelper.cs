using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// Scene-wide map of the active platforms for the bots: one node a platform (and the arena's floor and
	/// sides), linked to the platforms a jump can reach. Rebuilt every second so moving platforms keep it
	/// current.
	/// </summary>
	public class AIHelper : MonoBehaviour
	{
		public class PlatformNode
		{
			public Vector3 position;
			public Vector3 end1;
			public Vector3 end2;
			public bool isVertical;
			public Vector2 size;

			public PlatformNode(Vector3 position, bool isVertical, Vector2 size)
			{
				this.position = position;
				this.isVertical = isVertical;
				this.size = size;
				Vector3 half = isVertical ? Vector3.up * size.y * 0.5f : Vector3.right * size.x * 0.5f;
				end1 = position - half;
				end2 = position + half;
			}

			public bool IsEnd1Blocked() { return CastFromEnd(end1, false); }
			public bool IsEnd2Blocked() { return CastFromEnd(end2, false); }
			public bool IsEnd1Dangerous() { return CastFromEnd(end1, true); }
			public bool IsEnd2Dangerous() { return CastFromEnd(end2, true); }

			/// <summary>
			/// Looks just past an end, along the platform. A wall or platform within a player's half width of where
			/// PlayerAIBrain jumps round that end from blocks it (an air node 1.5 out from its landing step, which is
			/// 0.4 of the length, at most 0.7, in from the end); an active danger surface within 0.6 makes it dangerous.
			/// </summary>
			bool CastFromEnd(Vector3 end, bool danger)
			{
				Vector3 dir = (end - position).normalized;
				if (dir == Vector3.zero)
					return false;
				RaycastHit hit;
				if (!Physics.Raycast(end + dir * 0.01f, dir, out hit, danger ? 0.6f : 1.65f - Mathf.Min(0.7f, (end2 - end1).magnitude * 0.4f), ms_mask))
					return false;
				if (!danger)
					return true;
				DangerObject d = hit.collider.GetComponent<DangerObject>();
				return d != null && d.m_active;
			}
		}

		public class PathNode
		{
			public PlatformNode platform;
			public List<PathNode> reachableNodes = new List<PathNode>();

			public PathNode(PlatformNode platform)
			{
				this.platform = platform;
			}
		}

		public PathNode[] nodeMap;
		public float maxJumpDistance = 3.5f;
		public float maxJumpHeight = 3.0f;

		static AIHelper ms_instance;
		static int ms_mask;
		float m_timer;

		public static AIHelper Get()
		{
			if (ms_instance == null)
			{
				ms_instance = new GameObject("AIHelper").AddComponent<AIHelper>();
			}
			return ms_instance;
		}

		void Awake()
		{
			ms_instance = this;
		}

		void Update()
		{
			m_timer -= Time.deltaTime;
			if (m_timer > 0)
				return;
			m_timer = 1.0f;
			BuildNodeMap();
		}

		public void BuildNodeMap()
		{
			ms_mask = (1 << LayerMask.NameToLayer("PlatformLayer")) | (1 << LayerMask.NameToLayer("WallLayer"));
			List<PathNode> nodes = new List<PathNode>();
			List<Component> platforms = new List<Component>(Object.FindObjectsOfType<Platform>());
			Vector3 up = -Physics.gravity.normalized;
			// The arena's floor and sides, unless deadly, are nodes as well: a bot on the floor, with every
			// platform above it, enters the map there, and climbs a side to what a jump can't reach.
			for (int i = 0; i < 4; i++)
			{
				Wall wall = Game.Get().GetScenarioArea().GetWall(i);
				if (Vector3.Dot(wall.transform.up, Physics.gravity.normalized) > -0.5f && !wall.c_dangerObject.m_active)
					platforms.Add(wall);
			}
			for (int i = 0; i < platforms.Count; i++)
			{
				Transform t = platforms[i].transform;
				if (!platforms[i].gameObject.activeInHierarchy)
					continue;
				Vector3 scale = t.lossyScale;
				Vector3 along = t.right * scale.x * 0.5f;
				bool vertical = Mathf.Abs(along.y) > Mathf.Abs(along.x);
				PlatformNode p = new PlatformNode(t.position, vertical, new Vector2(Mathf.Abs(vertical ? scale.y : scale.x), Mathf.Abs(vertical ? scale.x : scale.y)));
				p.end1 = t.position - along;
				p.end2 = t.position + along;
				// A side's lowest 1.5 is left to the floor: FindPathTo steps up to a node only for a target more than 1.5
				// over it, and a bot only climbs a side, so one routed to a side for a target resting at its bottom
				// climbed past it to the top.
				if (vertical && platforms[i] is Wall)
				{
					if (Vector3.Dot(p.end1 - p.end2, up) < 0) p.end1 += up * 1.5f; else p.end2 += up * 1.5f;
				}
				// A post's top is a place a bot stands on, as a platform's walking surface is: PlayerAIBrain climbs and grabs a
				// vertical node up to 0.4 under its top end, so a post's top end lies 0.4 over it and a bot climbs onto the top
				// (to a target resting there) and jumps from there, not from 0.4 under it.
				else if (vertical)
				{
					if (Vector3.Dot(p.end1 - p.end2, up) > 0) p.end1 += up * 0.4f; else p.end2 += up * 0.4f;
				}
				nodes.Add(new PathNode(p));
			}

			for (int i = 0; i < nodes.Count; i++)
			{
				PlatformNode a = nodes[i].platform;
				for (int j = 0; j < nodes.Count; j++)
				{
					if (i == j)
						continue;
					PlatformNode b = nodes[j].platform;
					float distance = Mathf.Min(
						Mathf.Min(MathUtils.DistanceSegmentPoint(a.end1, a.end2, b.end1), MathUtils.DistanceSegmentPoint(a.end1, a.end2, b.end2)),
						Mathf.Min(MathUtils.DistanceSegmentPoint(b.end1, b.end2, a.end1), MathUtils.DistanceSegmentPoint(b.end1, b.end2, a.end2)));
					// A bot climbs a vertical node (a side, a post) to its top end and jumps from there.
					float lowestA = a.isVertical ? Mathf.Max(Vector3.Dot(a.end1, up), Vector3.Dot(a.end2, up)) : Mathf.Min(Vector3.Dot(a.end1, up), Vector3.Dot(a.end2, up));
					float lowestB = Mathf.Min(Vector3.Dot(b.end1, up), Vector3.Dot(b.end2, up));
					if (distance < maxJumpDistance && lowestB - lowestA < maxJumpHeight)
					{
						nodes[i].reachableNodes.Add(nodes[j]);
					}
				}
			}
			nodeMap = nodes.ToArray();
		}
	}
}
