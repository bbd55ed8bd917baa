/*
 * Builds a rounded-rectangle ring from two QuadRoundedCornersContour objects, the outer and the
 * inner outline, which Init hands to the Shape base. Every property creates the contours lazily,
 * so sizes and radii can be set before Init. After Init each setter calls Changed, which rebuilds
 * the mesh unless updateVerticesOnPreopertyChange is false. Bulk edits clear that flag, set many
 * values, restore it and call Changed once. The nested actions animate radii, sizes and the gap
 * through the same properties.
 */
using UnityEngine;

namespace lemon.flat
{
	/// <summary>
	/// Rounded rectangle ring: an outer and an inner rounded quad contour. With zero inner size it
	/// draws a filled quad. space opens a gap in the ring (0 closed, 2π fully open).
	/// </summary>
	public class RoundedQuad : Shape
	{
		[System.NonSerialized] QuadRoundedCornersContour m_out;
		[System.NonSerialized] QuadRoundedCornersContour m_in;
		bool m_initialized;
		public bool updateVerticesOnPreopertyChange = true;

		public static RoundedQuad GenerateGameObject()
		{
			GameObject go = new GameObject("RoundedQuad");
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			return go.AddComponent<RoundedQuad>();
		}

		protected override void Awake()
		{
			base.Awake();
			// A clone gets contours of its own rather than sharing the original's.
			m_out = null;
			// Cleared as well, so property changes do not rebuild the mesh until Init attaches the
			// new contours.
			m_initialized = false;
			CreateContours();
		}

		void CreateContours()
		{
			// Returns when the contours already exist, so repeated calls keep the current values.
			if (m_out != null)
				return;
			m_out = new QuadRoundedCornersContour();
			m_in = new QuadRoundedCornersContour();
			// The inner contour defaults to 0.8 wide and tall; the outer keeps the contour's own
			// defaults.
			m_in.width = m_in.height = 0.8f;
		}

		/// <summary>
		/// Attaches the contours to the shape and builds the mesh; setters called before keep their values.
		/// </summary>
		public void Init()
		{
			CreateContours();
			SetOutContour(m_out);
			SetInContour(m_in);
			// The flag is set before the build so later setters rebuild through Changed. The mesh
			// itself is built once, here.
			m_initialized = true;
			UpdateVertices();
		}

		void Changed()
		{
			// Before Init no rebuild happens, because the contours are not yet attached to the
			// shape.
			if (m_initialized && updateVerticesOnPreopertyChange)
				UpdateVertices();
		}

		QuadRoundedCornersContour outContour { get { CreateContours(); return m_out; } }
		QuadRoundedCornersContour inContour { get { CreateContours(); return m_in; } }

		public Material material { get { return GetComponent<Renderer>().material; } }

		public float outWidth { get { return outContour.width; } set { outContour.width = value; Changed(); } }
		public float outHeight { get { return outContour.height; } set { outContour.height = value; Changed(); } }
		public float inWidth { get { return inContour.width; } set { inContour.width = value; Changed(); } }
		public float inHeight { get { return inContour.height; } set { inContour.height = value; Changed(); } }
		public float widthThickness { get { return outWidth - inWidth; } }
		public float heightThickness { get { return outHeight - inHeight; } }

		/// <summary>
		/// The getter reads only the top-left corner, but the setter sets all four. With uneven
		/// corners, the value read back is the top-left one.
		/// </summary>
		public float outCornerRadius { get { return outContour.cornerTopLeftRadius; } set { outContour.cornerRadius = value; Changed(); } }
		public float inCornerRadius { get { return inContour.cornerTopLeftRadius; } set { inContour.cornerRadius = value; Changed(); } }
		public float outTopLeftCornerRadius { get { return outContour.cornerTopLeftRadius; } set { outContour.cornerTopLeftRadius = value; Changed(); } }
		public float outTopRightCornerRadius { get { return outContour.cornerTopRightRadius; } set { outContour.cornerTopRightRadius = value; Changed(); } }
		public float outDownLeftCornerRadius { get { return outContour.cornerDownLeftRadius; } set { outContour.cornerDownLeftRadius = value; Changed(); } }
		public float outDownRightCornerRadius { get { return outContour.cornerDownRightRadius; } set { outContour.cornerDownRightRadius = value; Changed(); } }
		public float inTopLeftCornerRadius { get { return inContour.cornerTopLeftRadius; } set { inContour.cornerTopLeftRadius = value; Changed(); } }
		public float inTopRightCornerRadius { get { return inContour.cornerTopRightRadius; } set { inContour.cornerTopRightRadius = value; Changed(); } }
		public float inDownLeftCornerRadius { get { return inContour.cornerDownLeftRadius; } set { inContour.cornerDownLeftRadius = value; Changed(); } }
		public float inDownRightCornerRadius { get { return inContour.cornerDownRightRadius; } set { inContour.cornerDownRightRadius = value; Changed(); } }

		public int numSegmentsPerCorner
		{
			get { return outContour.numSegmentsPerCorner; }
			// Both contours get the same value, and the getter reads the outer one. space below
			// follows the same rule.
			set { outContour.numSegmentsPerCorner = value; inContour.numSegmentsPerCorner = value; Changed(); }
		}

		public float space
		{
			get { return outContour.space; }
			set { outContour.space = value; inContour.space = value; Changed(); }
		}

		public void MakeItCircle()
		{
			outContour.MakeItCircle();
			inContour.MakeItCircle();
			Changed();
		}

		/// <summary>
		/// Inner corners follow the outer ones, inset by half the border thickness.
		/// </summary>
		public void MakeInsideRadiusRelativeToOutside()
		{
			// t is half the thinner border. For example, outer 1 by 1 and inner 0.8 by 0.6 give
			// thicknesses 0.2 and 0.4, so t = 0.1. An outer radius of 0.3 then gives an inner
			// radius of 0.2, and an outer radius of 0.05 clamps to 0.
			float t = Mathf.Min(widthThickness, heightThickness) * 0.5f;
			// m_in and m_out are used directly here; the thickness properties above have already
			// created them.
			m_in.cornerTopLeftRadius = Mathf.Max(0f, m_out.cornerTopLeftRadius - t);
			m_in.cornerTopRightRadius = Mathf.Max(0f, m_out.cornerTopRightRadius - t);
			m_in.cornerDownLeftRadius = Mathf.Max(0f, m_out.cornerDownLeftRadius - t);
			m_in.cornerDownRightRadius = Mathf.Max(0f, m_out.cornerDownRightRadius - t);
			Changed();
		}

		/// <summary>
		/// Outer corners follow the inner ones, grown by half the border thickness.
		/// </summary>
		public void MakeOutsideRadiusRelativeToInside()
		{
			float t = Mathf.Min(widthThickness, heightThickness) * 0.5f;
			// Adds t to each inner radius. For example, inner 0.2 with t = 0.1 gives outer 0.3.
			m_out.cornerTopLeftRadius = m_in.cornerTopLeftRadius + t;
			m_out.cornerTopRightRadius = m_in.cornerTopRightRadius + t;
			m_out.cornerDownLeftRadius = m_in.cornerDownLeftRadius + t;
			m_out.cornerDownRightRadius = m_in.cornerDownRightRadius + t;
			Changed();
		}

		public void CopyShapeProperties(RoundedQuad other)
		{
			// Rebuilds are suspended so the many assignments below cause one mesh update at the
			// end, not one each.
			bool update = updateVerticesOnPreopertyChange;
			updateVerticesOnPreopertyChange = false;
			outWidth = other.outWidth; outHeight = other.outHeight;
			inWidth = other.inWidth; inHeight = other.inHeight;
			outTopLeftCornerRadius = other.outTopLeftCornerRadius; outTopRightCornerRadius = other.outTopRightCornerRadius;
			outDownLeftCornerRadius = other.outDownLeftCornerRadius; outDownRightCornerRadius = other.outDownRightCornerRadius;
			inTopLeftCornerRadius = other.inTopLeftCornerRadius; inTopRightCornerRadius = other.inTopRightCornerRadius;
			inDownLeftCornerRadius = other.inDownLeftCornerRadius; inDownRightCornerRadius = other.inDownRightCornerRadius;
			space = other.space;
			updateVerticesOnPreopertyChange = update;
			// Changed respects the restored flag, so if updates were off before the call, no
			// rebuild happens.
			Changed();
		}

		public SizeInterpolation GenerateResizeInterpolation(float inWidth, float inHeight, float outWidth, float outHeight, float time, float delay, Ease ease)
		{
			return new SizeInterpolation(this, inWidth, inHeight, outWidth, outHeight, time, delay, ease);
		}

		public Action GenerateCornerRadiusInterpolation(float inRadius, float outRadius, float time, float delay, Ease ease)
		{
			return new CornerRadiusInterpolation(this, inRadius, outRadius, time, delay, ease);
		}

		/// <summary>
		/// Eases from the current inner and outer corner radius to the given ones.
		/// </summary>
		public class CornerRadiusInterpolation : FloatInterpolation
		{
			RoundedQuad m_target;
			float m_inStart, m_outStart, m_inEnd, m_outEnd;

			/// <summary>
			/// The base runs from 0 to 1 as an eased ratio; Apply mixes the actual radii from it.
			/// </summary>
			public CornerRadiusInterpolation(RoundedQuad target, float inRadius, float outRadius, float time, float delay, Ease ease) : base(0f, 1f, time, ease)
			{
				m_target = target;
				m_inEnd = inRadius;
				m_outEnd = outRadius;
				SetDelay(delay);
			}

			protected override void OnStart()
			{
				base.OnStart();
				// Starts are captured when the action begins, reading the top-left corners as
				// representative.
				m_inStart = m_target.inCornerRadius;
				m_outStart = m_target.outCornerRadius;
			}

			void Apply(float f)
			{
				// LerpUnclamped lets overshooting eases pass the target, and each setter sets all
				// four corners. For example, inner 0.1 to 0.3 at ratio 0.5 gives 0.2.
				m_target.inCornerRadius = Mathf.LerpUnclamped(m_inStart, m_inEnd, f);
				m_target.outCornerRadius = Mathf.LerpUnclamped(m_outStart, m_outEnd, f);
			}

			protected override ActionStatus Step()
			{
				ActionStatus status = base.Step();
				Apply(val);
				return status;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				// Ratio 1 lands exactly on the end radii.
				Apply(1f);
			}
		}

		/// <summary>
		/// Resizes inner and outer quads together. Each size has its own start and end in its
		/// interpolation; the shared eased ratio drives all four.
		/// </summary>
		public class SizeInterpolation : FloatInterpolation
		{
			public enum RadiusReference { OutRadius, InWidth }

			RoundedQuad m_target;
			public FloatInterpolation outWidthInterpolation;
			public FloatInterpolation outHeightInterpolation;
			public FloatInterpolation inWidthInterpolation;
			public FloatInterpolation inHeightInterpolation;
			public bool useCurrentValueAsStart = true;
			public bool preserveCornerRadius;
			public RadiusReference inCornersReference = RadiusReference.OutRadius;
			float m_outRadiusRatio;
			float m_inRadiusRatio;

			public SizeInterpolation(RoundedQuad target, float inWidth, float inHeight, float outWidth, float outHeight, float time, float delay, Ease ease) : base(0f, 1f, time, ease)
			{
				m_target = target;
				// These starts are the sizes at construction. OnStart replaces them with the sizes
				// at start time unless useCurrentValueAsStart is cleared. Apply reads only each
				// holder's start and end.
				outWidthInterpolation = new FloatInterpolation(target.outWidth, outWidth, time, ease);
				outHeightInterpolation = new FloatInterpolation(target.outHeight, outHeight, time, ease);
				inWidthInterpolation = new FloatInterpolation(target.inWidth, inWidth, time, ease);
				inHeightInterpolation = new FloatInterpolation(target.inHeight, inHeight, time, ease);
				SetDelay(delay);
			}

			protected override void OnStart()
			{
				base.OnStart();
				if (useCurrentValueAsStart)
				{
					outWidthInterpolation.start = m_target.outWidth;
					outHeightInterpolation.start = m_target.outHeight;
					inWidthInterpolation.start = m_target.inWidth;
					inHeightInterpolation.start = m_target.inHeight;
				}
				// Corner-to-width ratios are taken at the start, and a zero width gives ratio 0.
				// For example, outer width 2 with radius 0.5 gives 0.25, so at width 4 Apply sets
				// the radius to 1.
				m_outRadiusRatio = m_target.outWidth > 0f ? m_target.outCornerRadius / m_target.outWidth : 0f;
				m_inRadiusRatio = m_target.inWidth > 0f ? m_target.inCornerRadius / m_target.inWidth : 0f;
			}

			void Apply(float f)
			{
				bool update = m_target.updateVerticesOnPreopertyChange;
				// Updates are suspended so the four sizes and the radii change together, with a
				// single rebuild through Changed at the end. The radius helper's own Changed call
				// is silenced too.
				m_target.updateVerticesOnPreopertyChange = false;
				m_target.outWidth = Mathf.LerpUnclamped(outWidthInterpolation.start, outWidthInterpolation.end, f);
				m_target.outHeight = Mathf.LerpUnclamped(outHeightInterpolation.start, outHeightInterpolation.end, f);
				m_target.inWidth = Mathf.LerpUnclamped(inWidthInterpolation.start, inWidthInterpolation.end, f);
				m_target.inHeight = Mathf.LerpUnclamped(inHeightInterpolation.start, inHeightInterpolation.end, f);
				if (preserveCornerRadius)
				{
					m_target.outCornerRadius = m_outRadiusRatio * m_target.outWidth;
					// InWidth keeps the inner radius proportional to the inner width. OutRadius
					// derives it from the new outer radius minus half the thinner border.
					if (inCornersReference == RadiusReference.InWidth)
						m_target.inCornerRadius = m_inRadiusRatio * m_target.inWidth;
					else
						m_target.MakeInsideRadiusRelativeToOutside();
				}
				m_target.updateVerticesOnPreopertyChange = update;
				m_target.Changed();
			}

			protected override ActionStatus Step()
			{
				ActionStatus status = base.Step();
				Apply(val);
				return status;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				Apply(1f);
			}
		}

		public class SpaceInterpolation : FloatInterpolation
		{
			RoundedQuad m_target;
			public bool useCurrentValueAsStart;

			/// <summary>
			/// Reads the current space now and also sets the flag, so the start is read again when
			/// the action begins. The other constructor leaves the flag off and keeps the given
			/// start.
			/// </summary>
			public SpaceInterpolation(RoundedQuad target, float end, float time, Ease ease) : base(target.space, end, time, ease)
			{
				m_target = target;
				useCurrentValueAsStart = true;
			}

			public SpaceInterpolation(RoundedQuad target, float start, float end, float time, Ease ease) : base(start, end, time, ease)
			{
				m_target = target;
			}

			protected override void OnStart()
			{
				if (useCurrentValueAsStart)
					m_start = m_target.space;
				base.OnStart();
				// Applies the start at once, so the gap jumps to it before the first Step.
				m_target.space = m_start;
			}

			protected override ActionStatus Step()
			{
				ActionStatus status = base.Step();
				m_target.space = val;
				return status;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				// Ends exactly on m_end.
				m_target.space = m_end;
			}
		}

		public class SetSpace : Action
		{
			RoundedQuad m_target;
			float m_space;

			public SetSpace(RoundedQuad target, float space)
			{
				m_target = target;
				m_space = space;
			}

			protected override ActionStatus Step()
			{
				// Sets the space on both contours in one step, then stops.
				m_target.space = m_space;
				return ActionStatus.Stopped;
			}
		}
	}
}
