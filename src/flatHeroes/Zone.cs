/*
 * Cycles a ring through its states: Deactive, Sleep, Showing, Active and Hiding. SetState performs
 * the entry work of each state, such as timers, placement, radius and the show or hide animation.
 * Update moves to the next state when a timer runs out or an animation finishes. While Active it
 * refreshes playersInArea, one flag per player index, and AnyPlayerInArea reports whether any flag
 * is set. Every state other than Active clears the flags, so they are true only while the zone is
 * active.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	/// <summary>
	/// A ring on the arena that counts the players standing in it. It sleeps sleepTime, shows at
	/// nextPosition or a random place with a random radius, stays active for activeTime and hides
	/// again to move. As a mode icon it stays where it was put for its first turn (counting
	/// iconPlayers when given) and then moves like a zone. nextPosition is local to the parent.
	/// </summary>
	public class Zone : LemonObject
	{
		public enum State { Deactive, Sleep, Showing, Active, Hiding }
		public enum Mode { Zone, Icon }

		/// <summary>
		/// An icon switches itself to Zone after its first Hiding completes.
		/// </summary>
		public Mode mode = Mode.Zone;
		public float minRadius = 0.8f;
		public float maxRadius = 1.2f;
		public float thickness = 0.06f;
		public float activeTime = 10.0f;
		public float sleepTime = 1.0f;
		/// <summary>
		/// When set in Icon mode, these players are tested instead of the active players.
		/// </summary>
		public PlayerStats[] iconPlayers;

		protected Circle c_ring;
		private Vector3 m_nextPosition;
		private bool m_hasNextPosition;
		private float m_timer;

		public State state { get; private set; }
		public float radius { get; private set; }
		/// <summary>
		/// Indexed by player index; its length is fixed by Init.
		/// </summary>
		public bool[] playersInArea { get; private set; }

		public static Zone GenerateGameObject()
		{
			return Generate<Zone>("Zone");
		}

		/// <summary>
		/// Generic so subclasses get the same ring child and setup.
		/// </summary>
		protected static T Generate<T>(string name) where T : Zone
		{
			GameObject go = new GameObject(name);
			T zone = go.AddComponent<T>();
			GameObject ring = new GameObject("zone ring");
			ring.AddComponent<MeshFilter>();
			ring.AddComponent<MeshRenderer>();
			// Passing false keeps the ring's local transform at the origin of the zone.
			ring.transform.SetParent(go.transform, false);
			zone.c_ring = ring.AddComponent<Circle>();
			zone.c_ring.numSegments = 48;
			zone.c_ring.Init();
			// Init runs after c_ring exists because SetRadius and SetColor use it.
			zone.Init();
			return zone;
		}

		protected virtual void Init()
		{
			// At least four slots, or one per player when there are more.
			playersInArea = new bool[Mathf.Max(4, PlayerManager.numPlayers)];
			ScaleInterpolation show = new ScaleInterpolation(transform, 1.0f, 0.4f, Ease.OutBack);
			// Starting from the current scale lets show and hide pick up smoothly when one
			// interrupts the other.
			show.useCurrentValueAsStart = true;
			m_show.Add(show);
			ScaleInterpolation hide = new ScaleInterpolation(transform, 0.0f, 0.3f, Ease.InQuad);
			hide.useCurrentValueAsStart = true;
			m_hide.Add(hide);
			SetRadius(maxRadius);
			SetColor(StyleManager.currentPalette.special);
			// A new zone starts hidden and inactive until a caller moves it to Sleep or Showing.
			SetState(State.Deactive);
		}

		public Vector3 nextPosition
		{
			get { return m_nextPosition; }
			// The position is used once: Showing consumes it and clears the flag.
			set { m_nextPosition = value; m_hasNextPosition = true; }
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			c_ring.color = color;
		}

		public void SetState(State newState)
		{
			state = newState;
			switch (newState)
			{
				case State.Deactive:
					ClearPlayersInArea();
					Hide().Execute();
					break;
				case State.Sleep:
					ClearPlayersInArea();
					m_timer = sleepTime;
					// Hides only if still visible, so a zone already at scale 0 is not animated
					// again.
					if (transform.localScale.x > 0)
						Hide().Execute();
					break;
				case State.Showing:
					// A stored nextPosition always wins. Without one, a Zone picks a random spot
					// and an Icon stays where it was.
					if (m_hasNextPosition)
						transform.localPosition = m_nextPosition;
					else if (mode == Mode.Zone)
						transform.position = GetRandomPosition();
					m_hasNextPosition = false;
					// A new random radius between minRadius and maxRadius on every showing.
					SetRadius(Random.Range(minRadius, maxRadius));
					Show().Execute();
					break;
				case State.Active:
					m_timer = activeTime;
					// Showing again covers entering Active while the ring is still scaled down.
					if (transform.localScale.x < 1.0f)
						Show().Execute();
					break;
				case State.Hiding:
					ClearPlayersInArea();
					Hide().Execute();
					break;
			}
		}

		void SetRadius(float newRadius)
		{
			radius = newRadius;
			c_ring.outRadius = radius;
			c_ring.inRadius = Mathf.Max(0.0f, radius - thickness);
		}

		/// <summary>
		/// A point of the arena where the whole ring fits inside its middle part.
		/// </summary>
		Vector3 GetRandomPosition()
		{
			ScenarioArea area = Game.Get().GetScenarioArea();
			// The margin of maxRadius + 0.2 keeps any ring inside: an area 10 wide gives a half
			// width of 5 - 1.2 - 0.2 = 3.6, clamped to 0 for small areas.
			float halfWidth = Mathf.Max(0.0f, area.GetWidth() * 0.5f - maxRadius - 0.2f);
			float halfHeight = Mathf.Max(0.0f, area.GetHeight() * 0.5f - maxRadius - 0.2f);
			// Random.Range with floats can return either end, so the centre may sit exactly on the
			// margin.
			return area.transform.position + new Vector3(Random.Range(-halfWidth, halfWidth), Random.Range(-halfHeight, halfHeight), 0.0f);
		}

		void ClearPlayersInArea()
		{
			for (int i = 0; i < playersInArea.Length; i++)
				playersInArea[i] = false;
		}

		void UpdatePlayersInArea()
		{
			ClearPlayersInArea();
			bool useIconPlayers = mode == Mode.Icon && iconPlayers != null;
			int count = useIconPlayers ? iconPlayers.Length : PlayerManager.main.activePlayers.Count;
			for (int i = 0; i < count; i++)
			{
				PlayerStats player = useIconPlayers ? iconPlayers[i] : PlayerManager.main.activePlayers[i];
				if (player == null || !player.IsAlive())
					continue;
				// Converting to Vector2 drops Z, so the distance test is flat.
				Vector2 offset = player.transform.position - transform.position;
				int index = player.GetPlayerIndex();
				// Players whose index falls outside the array are ignored; the strict comparison
				// excludes a player exactly on the outer radius.
				if (index >= 0 && index < playersInArea.Length && offset.sqrMagnitude < radius * radius)
					playersInArea[index] = true;
			}
		}

		public bool AnyPlayerInArea()
		{
			for (int i = 0; i < playersInArea.Length; i++)
				if (playersInArea[i])
					return true;
			return false;
		}

		protected virtual void Update()
		{
			switch (state)
			{
				case State.Sleep:
					m_timer -= Time.deltaTime;
					if (m_timer <= 0)
						SetState(State.Showing);
					break;
				case State.Showing:
					// Active begins only after the show animation has ended.
					if (!Show().IsActive())
						SetState(State.Active);
					break;
				case State.Active:
					UpdatePlayersInArea();
					m_timer -= Time.deltaTime;
					// After activeTime seconds of activity the zone hides; the flags are cleared
					// on entering Hiding.
					if (m_timer <= 0)
						SetState(State.Hiding);
					break;
				case State.Hiding:
					if (!Hide().IsActive())
					{
						// After its first turn an icon moves around like any zone.
						mode = Mode.Zone;
						SetState(State.Sleep);
					}
					break;
			}
		}
	}
}
