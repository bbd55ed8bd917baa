/*
 * Builds a ring of arc-shaped Circle pieces, with one child transform per concentric ring, and
 * drives them as a unit. Init creates the rings. AddCut and UpdateCircles turn each ring's sorted
 * cut angles into arcs, lay out one piece per arc and record each piece's laid-out position.
 * Reconstruct, the interpolated reconstruction and ReconstructByAttraction bring pieces back to
 * those recorded positions after rigidbodies and explosion forces scatter them. Colour, renderer,
 * collider and rigidbody settings are pushed to every piece, and stored flags make pieces created
 * later match.
 */
using UnityEngine;
using System.Collections.Generic;

namespace lemon
{
	/// <summary>
	/// A ring split into concentric rings and, by angular cuts, into arc pieces; each piece is its
	/// own Circle that can get colliders and a rigidbody, be blown apart and put back. The round
	/// counterpart of SquarePieces.
	/// </summary>
	public class CirclePieced : LemonObject
	{
		public int numSegments = 32;
		public float inRadius = 0f;
		public float outRadius = 1f;
		public float space = 0f;

		/// <summary>
		/// m_pieces, m_cuts and m_originalPositions hold one list per ring. Within a ring, the
		/// piece list and the position list always have the same length.
		/// </summary>
		List<List<Circle>> m_pieces;
		List<List<float>> m_cuts;
		List<List<Vector3>> m_originalPositions;
		List<Transform> m_rings;
		bool m_collidersActive;
		/// <summary>
		/// Set once AddRigidBodies runs, so pieces that UpdateCircles creates afterwards also get a
		/// rigidbody.
		/// </summary>
		bool m_hasRigidBodies;
		ActionParallelList m_splitTriangles;

		public int numRings { get { return m_rings.Count; } }
		public ActionParallelList splitTriangles { get { return m_splitTriangles; } }

		public static CirclePieced GenerateGameObject(int numRings)
		{
			CirclePieced pieced = new GameObject("CirclePieced").AddComponent<CirclePieced>();
			pieced.Init(numRings);
			return pieced;
		}

		public void Init(int numRings)
		{
			m_pieces = new List<List<Circle>>(numRings);
			m_cuts = new List<List<float>>(numRings);
			m_originalPositions = new List<List<Vector3>>(numRings);
			m_rings = new List<Transform>(numRings);
			// Each ring gets its own child transform and empty lists and is laid out straight
			// away. With no cuts, that gives one full-turn piece.
			for (int i = 0; i < numRings; ++i)
			{
				Transform ring = new GameObject("ring " + i).transform;
				ring.SetParentAndReset(transform);
				m_rings.Add(ring);
				m_pieces.Add(new List<Circle>());
				m_cuts.Add(new List<float>());
				m_originalPositions.Add(new List<Vector3>());
				UpdateCircles(i);
			}
		}

		public int GetNumPieces(int ring) { return m_pieces[ring].Count; }
		public Circle GetPiece(int ring, int index) { return m_pieces[ring][index]; }
		public Vector3 GetOriginalPosition(int ring, int index) { return m_originalPositions[ring][index]; }

		public void AddCut(int ring, float angle)
		{
			AddCut(ring, angle, true);
		}

		/// <summary>
		/// Adds a cut at angle (radians); the pieces are rebuilt now or at the next UpdateCircles.
		/// </summary>
		public void AddCut(int ring, float angle, bool updateCircles)
		{
			// Angles are wrapped into 0..2π, so −π/2 becomes 3π/2, and kept sorted because
			// UpdateCircles walks them in order. Equal cuts are both kept.
			m_cuts[ring].Add(Mathf.Repeat(angle, Mathf.PI * 2f));
			m_cuts[ring].Sort();
			if (updateCircles)
				UpdateCircles(ring);
		}

		/// <summary>
		/// Lays out the pieces of a ring: its radii are its share of inRadius..outRadius, and its
		/// arcs run between consecutive cuts over the visible part of the ring (all of it when
		/// space is 0).
		/// </summary>
		public void UpdateCircles(int ring)
		{
			List<Vector2> arcs = new List<Vector2>();
			List<float> cuts = m_cuts[ring];
			float fullTurn = Mathf.PI * 2f;
			// With no gap, consecutive cuts bound each arc and the last arc wraps round. Cuts at 0
			// and π give arcs 0..π and π..2π.
			if (space == 0f && cuts.Count > 0)
			{
				for (int i = 0; i < cuts.Count; ++i)
					arcs.Add(new Vector2(cuts[i], i + 1 < cuts.Count ? cuts[i + 1] : cuts[0] + fullTurn));
			}
			else
			{
				// With a gap, the visible span runs from start to end and is cut in order without
				// wrapping. For space 0.2 and cuts at 1 and 3 the arcs are 0.2..1, 1..3 and 3..2π,
				// leaving 0..0.2 empty; a negative space leaves the gap at the end of the turn
				// instead. Cuts outside the span are clamped, and zero-length arcs from equal or
				// clamped cuts are dropped.
				float start = space > 0f ? space : 0f;
				float end = start + fullTurn - Mathf.Abs(space);
				for (int i = 0; i <= cuts.Count; ++i)
				{
					float arcEnd = i < cuts.Count ? Mathf.Clamp(cuts[i], start, end) : end;
					if (arcEnd > start)
						arcs.Add(new Vector2(start, arcEnd));
					start = Mathf.Max(start, arcEnd);
				}
			}

			List<Circle> pieces = m_pieces[ring];
			// Pieces are created or destroyed at the tail so that there is exactly one per arc.
			// New pieces copy this object's layer, colour and renderer state.
			while (pieces.Count < arcs.Count)
			{
				Circle circle = Circle.GenerateGameObject();
				circle.name = "piece " + ring + " " + pieces.Count;
				circle.transform.SetParentAndReset(m_rings[ring]);
				circle.gameObject.layer = gameObject.layer;
				circle.Init();
				circle.color = color;
				circle.ActivateRenderer(activateRenderers);
				if (m_hasRigidBodies)
					circle.AddRigidBody();
				pieces.Add(circle);
				m_originalPositions[ring].Add(Vector3.zero);
			}
			while (pieces.Count > arcs.Count)
			{
				Destroy(pieces[pieces.Count - 1].gameObject);
				pieces.RemoveAt(pieces.Count - 1);
				m_originalPositions[ring].RemoveAt(m_originalPositions[ring].Count - 1);
			}

			// The radii split inRadius..outRadius evenly by the current ring count. With 0..1 and
			// two rings, ring 1 spans 0.5..1.
			float ringWidth = (outRadius - inRadius) / m_rings.Count;
			for (int i = 0; i < arcs.Count; ++i)
			{
				Circle circle = pieces[i];
				float length = arcs[i].y - arcs[i].x;
				circle.inRadius = inRadius + ringWidth * ring;
				circle.outRadius = inRadius + ringWidth * (ring + 1);
				// Segments scale with the arc's share of the turn, with a minimum of 1, so 32
				// segments and a half-turn arc give 16. space is the angle the piece leaves out,
				// and angleOffset is derived from the arc start and that space.
				circle.numSegments = Mathf.Max(1, Mathf.RoundToInt(numSegments * length / fullTurn));
				circle.space = fullTurn - length;
				circle.angleOffset = arcs[i].x - circle.space;
				// RecentreMesh moves the piece from its last laid-out place to the new arc centre.
				circle.transform.localPosition = m_originalPositions[ring][i];
				circle.transform.localRotation = Quaternion.identity;
				circle.RecentreMesh();
				// This recorded position is the target that every reconstruction returns the piece
				// to.
				m_originalPositions[ring][i] = circle.transform.localPosition;
			}
		}

		/// <summary>
		/// Builds every piece's segment colliders, a few per frame, all pieces at once.
		/// </summary>
		public Action CreateCollidersParallel()
		{
			ActionParallelList list = new ActionParallelList();
			// Each piece generates its colliders in its own coroutine, and these run side by side.
			// The extra entry applies m_collidersActive as it stood when this list was built.
			ForEachPiece(delegate (Circle circle) { list.Add(new CoroutineAction(circle.GenerateColliders())); });
			list.Add(new DelegateActionBool(ActivateColliders, m_collidersActive));
			return list;
		}

		public void AddRigidBodies()
		{
			m_hasRigidBodies = true;
			ForEachPiece(delegate (Circle circle) { circle.AddRigidBody(); });
		}

		public void ActivateColliders(bool active)
		{
			m_collidersActive = active;
			ForEachPiece(delegate (Circle circle) { circle.ActivateColliders(active); });
		}

		public override void ActivateRenderer(bool active)
		{
			base.ActivateRenderer(active);
			ForEachPiece(delegate (Circle circle) { circle.ActivateRenderer(active); });
		}

		public void SetLayerName(string name)
		{
			SetLayer(transform, LayerMask.NameToLayer(name));
		}

		static void SetLayer(Transform target, int layer)
		{
			target.gameObject.layer = layer;
			for (int i = 0; i < target.childCount; ++i)
				SetLayer(target.GetChild(i), layer);
		}

		/// <summary>
		/// Puts every piece back where it was laid out and stops it.
		/// </summary>
		public void Reconstruct()
		{
			// Snaps every piece back at once: position, rotation and scale are reset and any
			// rigidbody motion is zeroed.
			for (int r = 0; r < m_pieces.Count; ++r)
			{
				for (int i = 0; i < m_pieces[r].Count; ++i)
				{
					Circle circle = m_pieces[r][i];
					circle.transform.localPosition = m_originalPositions[r][i];
					circle.transform.localRotation = Quaternion.identity;
					circle.transform.localScale = Vector3.one;
					if (circle.myRigidbody != null)
					{
						circle.myRigidbody.velocity = Vector3.zero;
						circle.myRigidbody.angularVelocity = Vector3.zero;
					}
				}
			}
		}

		public void AddExplosionForce(Vector3 origin, float radius, float force)
		{
			ForEachPiece(delegate (Circle circle)
			{
				if (circle.myRigidbody != null)
					circle.myRigidbody.AddExplosionForce(force, origin, radius);
			});
		}

		public Action GenerateReconstructInterpolation(float time, float minDelay, float maxDelay, Ease ease)
		{
			ActionParallelList list = new ActionParallelList();
			list.Add(new DelegateAction(StopPieces));
			for (int r = 0; r < m_pieces.Count; ++r)
			{
				for (int i = 0; i < m_pieces[r].Count; ++i)
				{
					Transform piece = m_pieces[r][i].transform;
					// Each move starts from wherever the piece is when the move begins, after a
					// random delay in minDelay..maxDelay. The rotation snap gets its own random
					// delay plus time.
					PositionInterpolation move = new PositionInterpolation(piece, m_originalPositions[r][i], time, ease);
					move.useCurrentValueAsStart = true;
					list.Add(new DelayedAction(move, Random.Range(minDelay, maxDelay)));
					list.Add(new DelayedAction(new SetRotationAction(piece, Quaternion.identity), Random.Range(minDelay, maxDelay) + time));
				}
			}
			return list;
		}

		public ReconstructByAttraction GenerateReconstructByAttraction(float attraction)
		{
			return new ReconstructByAttraction(this, attraction);
		}

		void StopPieces()
		{
			ForEachPiece(delegate (Circle circle)
			{
				if (circle.myRigidbody != null)
				{
					circle.myRigidbody.velocity = Vector3.zero;
					circle.myRigidbody.angularVelocity = Vector3.zero;
				}
			});
		}

		/// <summary>
		/// Prepares splitTriangles: ring by ring, outermost first and ring 0 last after
		/// waitBeforeLast, each piece shatters into triangle chunks that fly off and shrink.
		/// </summary>
		public void GeneratePiecesTriangleSpliters(int tesselationLevel, float totalTime, float waitBeforeLast, Action explodeAddAction)
		{
			m_splitTriangles = new ActionParallelList();
			int rings = m_pieces.Count;
			for (int r = 0; r < rings; ++r)
			{
				// Ring windows follow OutQuad over totalTime, outermost ring first. With three
				// rings, ring 2 breaks in 0..0.5 of totalTime, ring 1 in about 0.56..0.86, and
				// ring 0 in about 0.89..0.99 plus waitBeforeLast. Trimming 10% off the end of each
				// window keeps it clear of the next.
				float from = 1f - (float)(r + 1) / rings;
				float min = Easings.OutQuad(from) * totalTime;
				float max = Easings.OutQuad(from + 1f / rings) * totalTime;
				max -= (max - min) * 0.1f;
				if (r == 0)
				{
					min += waitBeforeLast;
					max += waitBeforeLast;
				}
				for (int i = 0; i < m_pieces[r].Count; ++i)
				{
					GameObject target = m_pieces[r][i].gameObject;
					TriangleSplitter splitter = target.AddComponent<TriangleSplitter>();
					// The chunks' parent is moved under the piece and hidden until its delayed
					// action turns it on.
					splitter.Init(target, tesselationLevel, 2);
					splitter.parent.transform.parent = target.transform;
					splitter.parent.SetActive(false);

					ActionParallelList inner = new ActionParallelList();
					inner.Add(new ActivateGameObject(splitter.parent, true));
					inner.Add(splitter.GenerateScaleInterpolation(new Vector3(0.1f, 0.1f, 1f), 0f, 0f, 1.2f, 1.2f, Ease.InCubic));
					inner.Add(new ChunksExplodeFromReferenceAction(splitter, transform, r == 0 ? 0.01f : 0.1f, 3f));
					ActionList sequence = new ActionList();
					sequence.Add(inner);
					sequence.Add(new ActivateGameObject(splitter.parent, false));

					ActionParallelList complete = new ActionParallelList();
					complete.Add(sequence);
					complete.Add(new ActivateComponents(target, false, 1, false));
					if (explodeAddAction != null)
						complete.Add(explodeAddAction.Clone());
					m_splitTriangles.Add(new DelayedAction(complete, Random.Range(min, max)));
				}
			}
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			ForEachPiece(delegate (Circle circle) { circle.color = color; });
		}

		void ForEachPiece(System.Action<Circle> action)
		{
			// Does nothing until Init has built the lists, so colour or renderer calls made before
			// Init reach no pieces.
			if (m_pieces == null)
				return;
			for (int r = 0; r < m_pieces.Count; ++r)
				for (int i = 0; i < m_pieces[r].Count; ++i)
					action(m_pieces[r][i]);
		}
	}
}
