/*
 * Builds the two triangles and their show and hide actions once, in Init, and then hands out those
 * prebuilt actions. Activation scales each triangle from 0 to 1 with an OutBack ease. Deactivation
 * scales both to 0 in parallel. The triangles start at zero scale, so nothing is visible until the
 * activate action runs. SetColor passes the colour on to both triangles.
 */
using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// Fast-forward symbol: two rounded triangles pointing right. ActivateSymbol pops them in one
	/// after the other, DeactivateSymbol shrinks them away.
	/// </summary>
	public class FastForwardIcon : LemonObject
	{
		public enum AnimationType { ContinuousShape, Static }
		public enum IconVersion { v0, v1 }

		public AnimationType animationType;
		public IconVersion iconVersion;
		RoundedTriangle[] m_triangles;
		ActionParallelList m_activate;
		ActionParallelList m_deactivate;

		public void Init(AnimationType animationType, IconVersion iconVersion)
		{
			this.animationType = animationType;
			this.iconVersion = iconVersion;
			m_triangles = new RoundedTriangle[2];
			m_activate = new ActionParallelList();
			m_deactivate = new ActionParallelList();
			// v1 rounds every corner by 0.08, while v0 keeps sharp corners.
			float roundness = iconVersion == IconVersion.v1 ? 0.08f : 0f;
			for (int i = 0; i < 2; ++i)
			{
				RoundedTriangle triangle = RoundedTriangle.GenerateGameObject();
				// The points left-top, right-middle and left-bottom make a unit triangle that
				// points toward +x.
				triangle.m_outPos = new Vector3[] { new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0, 0), new Vector3(-0.5f, -0.5f, 0) };
				triangle.m_outCornerRadius = new float[] { roundness, roundness, roundness };
				triangle.Init();
				triangle.transform.SetParentAndReset(transform);
				// Places the triangles at x = -0.45 and x = +0.45. They are 0.9 apart and each is
				// one unit wide, so they overlap by 0.1.
				triangle.transform.localPosition = Vector3.right * (i - 0.5f) * 0.9f;
				triangle.transform.localScale = Vector3.zero;
				m_triangles[i] = triangle;
				// A continuous shape shows the second triangle a moment after the first.
				float delay = animationType == AnimationType.ContinuousShape ? i * 0.1f : 0f;
				// Each pop-in takes 0.3. With ContinuousShape the second one starts 0.1 later, so
				// the parallel list spans 0.4 in all.
				m_activate.Add(new DelayedAction(new ScaleInterpolation(triangle.transform, 0f, 1f, 0.3f, Ease.OutBack), delay));
				ScaleInterpolation shrink = new ScaleInterpolation(triangle.transform, 0f, 0.2f, Ease.InQuad);
				shrink.useCurrentValueAsStart = true;
				m_deactivate.Add(shrink);
			}
		}

		public Action ActivateSymbol()
		{
			// Returns the list built in Init, the same object on every call. It is null until Init
			// has run.
			return m_activate;
		}

		public Action DeactivateSymbol()
		{
			return m_deactivate;
		}

		public void SetPosition2D(float x, float y, float z)
		{
			// Treats x and y as screen coordinates and z as the distance from the CameraUtils.main
			// camera, as ScreenToWorldPoint expects.
			transform.position = CameraUtils.main.ScreenToWorldPoint(new Vector3(x, y, z));
		}

		public override void SetColor(Color color)
		{
			base.SetColor(color);
			// The null check lets SetColor run before Init, when there are no triangles yet.
			for (int i = 0; m_triangles != null && i < m_triangles.Length; ++i)
				m_triangles[i].color = color;
		}
	}
}
