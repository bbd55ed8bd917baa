/*
 * Lays out a row of rounded squares 1.3 sizes apart, and adds a staggered scale-in, an instant
 * show and a scale-out for each square to the inherited show and hide lists. A square reads as
 * filled when its inner cutout is zero and as hollow when the cutout is 70% of the size; every
 * square below value is filled. The increase and decrease actions move value by one as soon as
 * they are requested. They return an animation that redraws the one square that changed.
 */
using UnityEngine;

namespace lemon.flat.ui
{
	/// <summary>
	/// Row of squares showing a level from 0 to numSquares: the first value squares are filled,
	/// the rest are outlines.
	/// </summary>
	public class ProgressionSquares : LemonObject
	{
		RoundedQuad[] m_squares;
		float m_size;
		public int value { get; private set; }
		public float value01 { get { return (float)value / m_squares.Length; } }

		public static ProgressionSquares GenerateGameObject(float size, int numSquares, int value)
		{
			ProgressionSquares progression = new GameObject("ProgressionSquares").AddComponent<ProgressionSquares>();
			progression.Init(size, numSquares, value);
			return progression;
		}

		void Init(float size, int numSquares, int value)
		{
			m_size = size;
			m_squares = new RoundedQuad[numSquares];
			for (int i = 0; i < numSquares; ++i)
			{
				RoundedQuad square = RoundedQuad.GenerateGameObject();
				square.name = "progression square " + i;
				square.outWidth = square.outHeight = size;
				square.outCornerRadius = size * 0.15f;
				square.Init();
				square.transform.SetParentAndReset(transform);
				square.transform.localPosition = Vector3.right * size * 1.3f * i;
				square.transform.localScale = Vector3.zero;
				m_squares[i] = square;
				m_show.Add(new DelayedAction(new ScaleInterpolation(square.transform, 0f, 1f, 0.3f, Ease.OutBack), i * 0.05f));
				m_showImmediate.Add(new SetScaleAction(square.transform, Vector3.one));
				m_hide.Add(new ScaleInterpolation(square.transform, 0f, 0.2f, Ease.InQuad));
			}
			// A value outside 0..numSquares is clamped, so 7 with 5 squares fills all five.
			this.value = Mathf.Clamp(value, 0, numSquares);
			for (int i = 0; i < numSquares; ++i)
				SetFilled(i);
		}

		void SetFilled(int index)
		{
			RoundedQuad square = m_squares[index];
			float inSize = index < value ? 0f : m_size * 0.7f;
			square.inWidth = square.inHeight = inSize;
			square.MakeInsideRadiusRelativeToOutside();
		}

		/// <summary>
		/// value changes here, when the action is built, while the redraw waits until the returned
		/// action runs. Two builds in a row therefore step twice, even before either one plays.
		/// </summary>
		Action GenerateChange(int delta)
		{
			int previous = value;
			value = Mathf.Clamp(value + delta, 0, m_squares.Length);
			// At either limit, value stays the same and Action.dummy is returned.
			if (value == previous)
				return Action.dummy;
			// The changed square is the higher of the two counts minus one: going from 2 to 3
			// redraws square 2 as filled, and going from 3 to 2 redraws square 2 as hollow.
			int index = Mathf.Max(previous, value) - 1;
			ActionList bump = new ActionList();
			bump.Add(new DelegateAction(delegate { SetFilled(index); }));
			bump.Add(new ScaleInterpolation(m_squares[index].transform, 1.3f, 0.08f, Ease.OutQuad));
			bump.Add(new ScaleInterpolation(m_squares[index].transform, 1f, 0.12f, Ease.InQuad));
			return bump;
		}

		public Action GetIncreaseAction()
		{
			return GenerateChange(1);
		}

		public Action GetDecreaseAction()
		{
			return GenerateChange(-1);
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			for (int i = 0; m_squares != null && i < m_squares.Length; ++i)
				m_squares[i].color = color;
		}
	}
}
