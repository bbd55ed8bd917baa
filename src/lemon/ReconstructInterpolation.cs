using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Brings the pieces of a MeshSplitter or SquarePieces back to their places: each piece,
	/// after its own random delay in minDelay..maxDelay, is stopped and moved from where it is to
	/// its original local position and an identity rotation over time.
	/// </summary>
	public class ReconstructInterpolation : ActionParallelList
	{
		private MeshSplitter m_meshSplitter;
		private SquarePieces m_squarePieces;
		private float m_minDelay;
		private float m_maxDelay;
		private float m_time;
		private Ease m_ease;

		public ReconstructInterpolation(MeshSplitter meshSplitter, float minDelay, float maxDelay, float time, Ease ease)
		{
			m_meshSplitter = meshSplitter;
			Set(minDelay, maxDelay, time, ease);
		}

		public ReconstructInterpolation(SquarePieces squarePieces, float minDelay, float maxDelay, float time, Ease ease)
		{
			m_squarePieces = squarePieces;
			Set(minDelay, maxDelay, time, ease);
		}

		private void Set(float minDelay, float maxDelay, float time, Ease ease)
		{
			m_minDelay = minDelay;
			m_maxDelay = maxDelay;
			m_time = time;
			m_ease = ease;
		}

		protected override void OnStart()
		{
			// Built on each start, from the pieces as they are then.
			Clear();
			if (m_meshSplitter != null)
			{
				for (int i = 0; i < m_meshSplitter.numPieces; ++i)
					AddPiece(m_meshSplitter.pieces[i].transform, m_meshSplitter.originalLocalPositions[i]);
			}
			else
			{
				for (int r = 0; r < m_squarePieces.numRows; ++r)
				{
					for (int i = 0; i < m_squarePieces.GetNumPieces(r); ++i)
						AddPiece(m_squarePieces.GetPiece(r, i).transform, m_squarePieces.GetOriginalPosition(r, i));
				}
			}
			base.OnStart();
		}

		private void AddPiece(Transform piece, Vector3 originalPosition)
		{
			Rigidbody body = piece.GetComponent<Rigidbody>();
			if (body != null)
			{
				body.velocity = Vector3.zero;
				body.angularVelocity = Vector3.zero;
			}
			PositionInterpolation move = new PositionInterpolation(piece, originalPosition, m_time, m_ease);
			move.useCurrentValueAsStart = true;
			RotationInterpolation turn = new RotationInterpolation(piece, Quaternion.identity, m_time, m_ease);
			turn.useCurrentValueAsStart = true;
			ActionParallelList both = new ActionParallelList();
			both.Add(move);
			both.Add(turn);
			AddWithDelay(both, Random.Range(m_minDelay, m_maxDelay));
		}
	}
}
