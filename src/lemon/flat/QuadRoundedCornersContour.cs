using UnityEngine;


namespace lemon.flat
{
	/// <summary>
	/// Defines a polygonal contour which can be rounded.
	/// </summary>
	[System.Serializable]
	public class QuadRoundedCornersContour : Contour
	{
		/// <summary>
		/// Enum to name the corners
		/// </summary>
		enum Corner
		{
			TopLeft = 0,
			TopRight,
			DownLeft,
			DownRight,
			Count
		}

		enum Line
		{
			Top = 0,
			Right,
			Down,
			Left,
			Count
		}

		/// <summary>
		/// class to store the angle's limits of angle that could be needed to be hide
		/// </summary>
		class ElementAngleLimits
		{
			public float min;
			public float max;
		}

		enum HiddenStatus
		{
			Complete = 0,
			Partially,
			None
		}

		[SerializeField]
		float m_width = 1;

		[SerializeField]
		float m_height = 1;

		[SerializeField]
		int m_numSegments = 8;

		[SerializeField]
		float[] m_cornersRadius = new float[] { 0.2f, 0.2f, 0.2f, 0.2f };

		[SerializeField]
		float m_space;

		[SerializeField]
		float m_spaceOffset = 0;

		HiddenStatus[] m_cornersHiddenStatus = new HiddenStatus[] 
		{ 
			HiddenStatus.None, 
			HiddenStatus.None, 
			HiddenStatus.None, 
			HiddenStatus.None
		};

		HiddenStatus[] m_linesHiddenStatus = new HiddenStatus[]
		{ 
			HiddenStatus.None, 
			HiddenStatus.None, 
			HiddenStatus.None, 
			HiddenStatus.None	
		};

		ElementAngleLimits[] m_cornerLimits;
		ElementAngleLimits[] m_lineLimits;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public QuadRoundedCornersContour()
			: base()
		{
			// Starts from the count with all four corners rounded (8 * 4 + 4 = 36 by default); the
			// setters recount it through UpdateNumVertices once radii or space change.
			numShapeVertices = numSegmentsPerCorner * 4 + 4;

			m_cornerLimits = new ElementAngleLimits[4];
			for (int i = 0; i < 4; i++)
			{
				m_cornerLimits[i] = new ElementAngleLimits();
			}
			m_lineLimits = new ElementAngleLimits[4];

			for (int i = 0; i < 4; i++)
			{
				m_lineLimits[i] = new ElementAngleLimits();
			}
		}

		/// <summary>
		/// Get/Set the width of the quad.
		/// </summary>
		public float width
		{
			get
			{
				return m_width;
			}
			set
			{
				// The dirty flag is raised before the store so the comparison still sees the old
				// width; the same pattern holds for every setter below.
				SetNeedToUpdate(m_width != value);
				m_width = value;
			}
		}

		/// <summary>
		/// Get/Set the height of the quad.
		/// </summary>
		public float height
		{
			get
			{
				return m_height;
			}
			set
			{
				SetNeedToUpdate(m_height != value);
				m_height = value;
			}
		}

		/// <summary>
		/// Get/Set the number of vertices that the contour have.
		/// </summary>
		public int numSegmentsPerCorner
		{
			get
			{
				return m_numSegments;
			}
			set
			{
				SetNeedToUpdate(m_numSegments != value);
				m_numSegments = value;
				// Each rounded corner contributes numSegmentsPerCorner vertices, so the total must
				// be recounted whenever this changes.
				UpdateNumVertices();
			}
		}

		/// <summary>
		/// Get/Set the corner's top-left inside radius.
		/// </summary>
		public float cornerTopLeftRadius
		{
			get
			{
				return m_cornersRadius[(int)Corner.TopLeft];
			}
			set
			{
				SetNeedToUpdate(cornerTopLeftRadius != value);
				m_cornersRadius[(int)Corner.TopLeft] = value;
				// Corner limits are recomputed from the new radius before the vertex count, which
				// reads the radius sign.
				UpdateConerLimits(Corner.TopLeft);
				UpdateNumVertices();
			}
		}
		/// <summary>
		/// Get/Set the corner's top-right inside radius.
		/// </summary>
		public float cornerTopRightRadius
		{
			get
			{
				return m_cornersRadius[(int)Corner.TopRight];
			}
			set
			{
				SetNeedToUpdate(cornerTopRightRadius != value);
				m_cornersRadius[(int)Corner.TopRight] = value;
				UpdateConerLimits(Corner.TopRight);
				UpdateNumVertices();
			}
		}
		/// <summary>
		/// Get/Set the corner's down-left inside radius.
		/// </summary>
		public float cornerDownLeftRadius
		{
			get
			{
				return m_cornersRadius[(int)Corner.DownLeft];
			}
			set
			{
				SetNeedToUpdate(cornerDownLeftRadius != value);
				m_cornersRadius[(int)Corner.DownLeft] = value;
				UpdateConerLimits(Corner.DownLeft);
				UpdateNumVertices();
			}
		}
		/// <summary>
		/// Get/Set the corner's down-right inside radius.
		/// </summary>
		public float cornerDownRightRadius
		{
			get
			{
				return m_cornersRadius[(int)Corner.DownRight];
			}
			set
			{
				SetNeedToUpdate(cornerDownRightRadius != value);
				m_cornersRadius[(int)Corner.DownRight] = value;
				UpdateConerLimits(Corner.DownRight);
				UpdateNumVertices();
			}
		}

		/// <summary>
		/// Set a the same inside radius at once.
		/// </summary>
		public float cornerRadius
		{
			set
			{
				// Each per-corner setter recomputes its limits and the vertex count, so this runs
				// that work four times.
				cornerTopLeftRadius = value;
				cornerTopRightRadius = value;
				cornerDownLeftRadius = value;
				cornerDownRightRadius = value;
			}
		}

		/// <summary>
		/// Get/Set the space.
		/// </summary>
		public float space
		{
			get
			{
				return m_space;
			}
			set
			{
				SetNeedToUpdate(m_space != value);
				m_space = value;
				UpdateSpace();
				UpdateNumVertices();
			}
		}

		/// <summary>
		/// Get/Set the space offset.
		/// </summary>
		public float spaceOffset
		{
			get
			{
				return m_spaceOffset;
			}
			set
			{
				// This compares against m_space rather than m_spaceOffset, so the dirty flag
				// depends on the gap size, not on the offset change.
				SetNeedToUpdate(m_space != value);
				m_spaceOffset = value;
				UpdateSpace();
				UpdateNumVertices();
			}
		}

		/// <summary>
		/// Change the corner radius to make a circle.
		/// </summary>
		public void MakeItCircle()
		{
			// Uses width only; on a non-square quad the radius is clamped per corner in
			// GenerateVertices, so the result is a circle only when width equals height.
			cornerRadius = width * 0.5f;
		}

		/// <summary>
		/// Generates the contour vertices:
		/// </summary>
		/// <param name="numVertices">Number of vertices.</param>
		public override void GenerateVertices(int numVertices)
		{
			// A different vertex count reallocates the buffer and always regenerates; with the
			// same count, generation is skipped unless a property or the transform changed.
			if (numRequestedVertices != numVertices)
			{
				numRequestedVertices = numVertices;
				m_vertices = new Vector3[numRequestedVertices];
			}
			else
			{
				if (!m_needToUpdate && !transform.hasChanged)
				{//in case that was not modify
					return;
				}
			}

			base.GenerateVertices(numVertices);

			//Radius for:
			//Corners:
			float rTopLeft = m_cornersRadius[(int)Corner.TopLeft];
			float rDownRight = m_cornersRadius[(int)Corner.DownRight];

			float topWidthTopRight = rTopLeft + cornerTopRightRadius;
			float downWidthTopRight = rTopLeft + cornerDownLeftRadius;
			float topWidthDownLeft = rDownRight + cornerDownLeftRadius;
			float downWidthDownLeft = rDownRight + cornerTopRightRadius;

			// Shares of each side given to the top-left corner: for radii 0.2 and 0.2, limitX =
			// 0.2 / 0.4 = 0.5, so the corner may take at most half the width.
			float limitX = topWidthTopRight == 0 ? 0 : rTopLeft / topWidthTopRight;
			// A zero denominator means both radii are zero, and a zero share keeps the corner
			// square instead of dividing by zero.
			float limitY = downWidthTopRight == 0 ? 0 : rTopLeft / downWidthTopRight;

			// Clamps the radius so adjacent corners cannot overlap: width 1, height 0.3, radii 0.2
			// gives min(0.2, 0.5, 0.15) = 0.15.
			rTopLeft = Mathf.Min(rTopLeft, Mathf.Min(width * limitX, height * limitY));

			float limitXDownRight = topWidthDownLeft == 0 ? 0 : rDownRight / topWidthDownLeft;
			float limitYDownRight = downWidthDownLeft == 0 ? 0 : rDownRight / downWidthDownLeft;

			rDownRight = Mathf.Min(rDownRight, Mathf.Min(width * limitXDownRight, height * limitYDownRight));

			// The remaining corners take what their neighbours leave: the down-left corner gets 1
			// minus the down-right horizontal share and 1 minus the top-left vertical share.
			float horizontalRatioDownLeft = 1 - limitXDownRight;
			float verticalRatioDownLeft = 1 - limitY;

			float rDownLeft = Mathf.Min(m_cornersRadius[(int)Corner.DownLeft], Mathf.Min(width * horizontalRatioDownLeft, height * verticalRatioDownLeft));

			float horizontalRatioTopRight = 1 - limitX;
			float verticalRatioTopRight = 1 - limitYDownRight;

			float rTopRight = Mathf.Min(m_cornersRadius[(int)Corner.TopRight], Mathf.Min(width * horizontalRatioTopRight, height * verticalRatioTopRight));

			//Get the corners vertices:
			float halfWidth = width * 0.5f;
			float halfHeight = height * 0.5f;
			// The pairs are named side-first: topLeft is the point on the left edge, leftTop the
			// point on the top edge, each inset by the clamped radius.
			Vector3 topLeft = transform.TransformPoint(new Vector3(-halfWidth, halfHeight - rTopLeft));
			Vector3 leftTop = transform.TransformPoint(new Vector3(-halfWidth + rTopLeft, halfHeight));
			Vector3 rightTop = transform.TransformPoint(new Vector3(halfWidth - rTopRight, halfHeight));
			Vector3 topRight = transform.TransformPoint(new Vector3(halfWidth, halfHeight - rTopRight));
			Vector3 downRight = transform.TransformPoint(new Vector3(halfWidth, -halfHeight + rDownRight));
			Vector3 rightDown = transform.TransformPoint(new Vector3(halfWidth - rDownRight, -halfHeight));
			Vector3 leftDown = transform.TransformPoint(new Vector3(-halfWidth + rDownLeft, -halfHeight));
			Vector3 downLeft = transform.TransformPoint(new Vector3(-halfWidth, -halfHeight + rDownLeft));

			//Get corner's center
			Vector3 cornerCenterTopLeft = new Vector3(-halfWidth + rTopLeft, halfHeight - rTopLeft);
			Vector3 cornerCenterTopRight = new Vector3(halfWidth - rTopRight, halfHeight - rTopRight);
			Vector3 cornerCenterDownLeft = new Vector3(-halfWidth + rDownLeft, -halfHeight + rDownLeft);
			Vector3 cornerCenterDownRight = new Vector3(halfWidth - rDownRight, -halfHeight + rDownRight);

			// Order is clockwise from the left edge of the top-left corner; each corner's arc must
			// join the endpoint of the previous segment.
			SetFirstVertex(topLeft);

			// The test reads the unclamped radius, which matches UpdateNumVertices so the
			// generated vertex count agrees with numShapeVertices.
			if (cornerTopLeftRadius > 0)
				GenerateCorner(rTopLeft, 3 * Mathf.PI / 2, cornerCenterTopLeft, topLeft, leftTop);

			AddUniformSegment(leftTop, rightTop);

			if (cornerTopRightRadius > 0)
				GenerateCorner(rTopRight, 0, cornerCenterTopRight, rightTop, topRight);

			AddUniformSegment(topRight, downRight);

			if (cornerDownRightRadius > 0)
				GenerateCorner(rDownRight, Mathf.PI / 2, cornerCenterDownRight, downRight, rightDown);

			AddUniformSegment(rightDown, leftDown);

			if (cornerDownLeftRadius > 0)
				GenerateCorner(rDownLeft, Mathf.PI, cornerCenterDownLeft, leftDown, downLeft);

			// Closes the contour back to the first vertex set by SetFirstVertex.
			AddLastUniformSegment(downLeft);
		}

		/// <summary>
		/// Generate the corner's vertices.
		/// </summary>
		/// <param name="radius">Radius of the corner.</param>
		/// <param name="angleOffset">Offset of the angle to get the corner alongside the circumference.</param>
		/// <param name="cornerPos">Corner center.</param>
		/// <param name="previousVertex">Last vertex placed already.</param>
		/// <param name="lastVertex">End of the corner's circumference</param>
		void GenerateCorner(float radius, float angleOffset, Vector3 cornerPos, Vector3 previousVertex, Vector3 lastVertex)
		{
			//Segments angle is quarter left status one corner divided the number of segments
			float angleStep = 0.5f * Mathf.PI / numSegmentsPerCorner;

			//Init angle
			float angle = angleOffset;

			//Already known that it has numSegments = firstVertex + (numSegments - 2)(steps) + lastVertex
			//So loop only for the steps.
			for (int i = 1; i < numSegmentsPerCorner; i++)
			{
				//Increment angle:
				angle += angleStep;

				//Convert angle to cartesian values:
				float x = Mathf.Sin(angle);
				// Sin for x and cos for y measure the angle clockwise from up, matching the
				// clockwise walk of the contour.
				float y = Mathf.Cos(angle);

				//Add offset to place the corner in the right place
				Vector3 position = new Vector3(radius * x, radius * y, 0) + cornerPos;

				//Transform the position to local.
				position = transform.TransformPoint(position);

				//Add segment
				AddUniformSegment(previousVertex, position);

				//Store the last vertex
				previousVertex = position;
			}

			//Close the segment and finish.
			AddUniformSegment(previousVertex, lastVertex);
		}

		/// <summary>
		/// Updates the number of vertices in which the contour will require to be build.
		/// </summary>
		void UpdateNumVertices()
		{
			numShapeVertices = 4;
			numShapeVertices += cornerTopLeftRadius > 0 ? numSegmentsPerCorner : 0;
			numShapeVertices += cornerTopRightRadius > 0 ? numSegmentsPerCorner : 0;
			numShapeVertices += cornerDownLeftRadius > 0 ? numSegmentsPerCorner : 0;
			numShapeVertices += cornerDownRightRadius > 0 ? numSegmentsPerCorner : 0;

			if (space != 0)
				numShapeVertices += 2;
		}

		/// <summary>
		/// Update the angles needed for the corners to sort out the renderization of the quad.
		/// </summary>
		/// <param name="corner">The corner.</param>
		void UpdateConerLimits(Corner corner)
		{
			//Corner index
			int c = (int)corner;

			//its radius
			float r = m_cornersRadius[c];

			// Both are normalized before the dot product so Acos receives a cosine; a point at the
			// origin would normalize to zero and yield π/2.
			Vector3 corner1, corner2;

			//Corner's up vector
			Vector3 cornerUp = Vector3.up;

			//Corner's position relative, with the values normalized.
			//the side tangents are placed half a radius before the corner's ends
			float halfWidth = m_width * 0.5f;
			float halfHeight = m_height * 0.5f;
			switch (corner)
			{
				case Corner.TopLeft:
					{
						corner1 = new Vector3(-halfWidth + r, halfHeight, 0);
						corner2 = new Vector3(-halfWidth, halfHeight - r, 0);

						//Update side restrictions
						UpdateLineLimits(Line.Top);
						// Moving a corner's radius also moves the ends of its two adjacent sides,
						// so those are refreshed too.
						UpdateLineLimits(Line.Left);
					}
					break;
				case Corner.TopRight:
					{
						corner1 = new Vector3(halfWidth - r, halfHeight, 0);
						corner2 = new Vector3(halfWidth, halfHeight - r, 0);

						//Update side restrictions
						UpdateLineLimits(Line.Top);
						UpdateLineLimits(Line.Right);
					}
					break;
				case Corner.DownLeft:
					{
						corner1 = new Vector3(-halfWidth + r, -halfHeight, 0);
						corner2 = new Vector3(-halfWidth, -halfHeight + r, 0);

						//Update side restrictions
						UpdateLineLimits(Line.Down);
						UpdateLineLimits(Line.Left);
					}
					break;
				case Corner.DownRight:
				default:
					{
						corner1 = new Vector3(halfWidth - r, -halfHeight, 0);
						corner2 = new Vector3(halfWidth, -halfHeight + r, 0);

						//Update side restrictions
						UpdateLineLimits(Line.Down);
						UpdateLineLimits(Line.Right);
					}
					break;
			}

			corner1.Normalize();
			corner2.Normalize();

			//Get the corner's limits:
			ElementAngleLimits limits = m_cornerLimits[c];

			//Get the angle's restrictions
			limits.min = Mathf.Acos(Vector3.Dot(cornerUp, corner1));
			limits.max = Mathf.Acos(Vector3.Dot(cornerUp, corner2));

			//Update the corner's hidden status:
			m_cornersHiddenStatus[c] = CheckHiddenElement(limits);
		}

		/// <summary>
		/// Check if the element must be complete hidden, partially hidden, or non hidden
		/// </summary>
		/// <param name="elementAngleLimit">Element limits.</param>
		HiddenStatus CheckHiddenElement(ElementAngleLimits elementAngleLimit)
		{
			//Get limits for space
			float spaceStart = m_spaceOffset;
			float spaceEnd = m_spaceOffset + space;

			if (elementAngleLimit.min >= spaceStart)
			{
				if (elementAngleLimit.min >= spaceEnd)
				{
					return HiddenStatus.None;
				}
				else
				{
					if (elementAngleLimit.max >= spaceEnd)
					{
						return HiddenStatus.Partially;
					}
					else
					{
						return HiddenStatus.Complete;
					}
				}
			}
			else
			{
				// When min lies before the gap start, an element spanning the whole gap is
				// reported Partially.
				if (elementAngleLimit.max <= spaceStart)
				{
					return HiddenStatus.None;
				}
				else
				{
					if (elementAngleLimit.max <= spaceEnd)
					{
						return HiddenStatus.Complete;
					}
					else
					{
						return HiddenStatus.Partially;
					}
				}
			}
		}

		/// <summary>
		/// Updates the space.
		/// </summary>
		void UpdateSpace()
		{
			UpdateConerLimits(Corner.TopLeft);
			UpdateConerLimits(Corner.TopRight);
			UpdateConerLimits(Corner.DownLeft);
			UpdateConerLimits(Corner.DownRight);
		}

		/// <summary>
		/// Updates the line's limits.
		/// </summary>
		/// <param name="line">Line.</param>
		void UpdateLineLimits(Line line)
		{
			Vector3 corner1, corner2;
			Vector3 cornerUp = Vector3.up;
			float halfWidth = m_width * 0.5f;
			float halfHeight = m_height * 0.5f;

			switch (line)
			{
				case Line.Top:
					{
						float r1 = m_cornersRadius[(int)Corner.TopLeft];
						float r2 = m_cornersRadius[(int)Corner.TopRight];

						corner1 = new Vector3(-halfWidth + r1, halfHeight, 0);
						corner2 = new Vector3(halfWidth - r2, halfHeight, 0);
					}
					break;
				case Line.Right:
					{
						float r1 = m_cornersRadius[(int)Corner.TopRight];
						float r2 = m_cornersRadius[(int)Corner.DownRight];

						corner1 = new Vector3(halfWidth, halfHeight - r1, 0);
						corner2 = new Vector3(halfWidth, -halfHeight + r2, 0);
					}
					break;
				case Line.Down:
					{
						float r1 = m_cornersRadius[(int)Corner.DownRight];
						float r2 = m_cornersRadius[(int)Corner.DownLeft];

						corner1 = new Vector3(halfWidth - r1, -halfHeight, 0);
						corner2 = new Vector3(-halfWidth + r2, -halfHeight, 0);
					}
					break;
				case Line.Left:
				default:
					{
						float r1 = m_cornersRadius[(int)Corner.DownLeft];
						float r2 = m_cornersRadius[(int)Corner.TopLeft];

						corner1 = new Vector3(-halfWidth, -halfHeight + r1, 0);
						corner2 = new Vector3(-halfWidth, halfHeight - r2, 0);
					}
					break;
			}

			corner1.Normalize();
			corner2.Normalize();

			//Check each side the limits for the restrictions
			ElementAngleLimits limits = m_lineLimits[(int)line];

			limits.min = Mathf.Acos(Vector3.Dot(cornerUp, corner1));
			limits.max = Mathf.Acos(Vector3.Dot(cornerUp, corner2));

			m_linesHiddenStatus[(int)line] = CheckHiddenElement(limits);
		}

		/// <summary>
		/// Interpolation of the height of the quad.
		/// </summary>
		public class HeightInterpolation : FloatInterpolation
		{
			public QuadRoundedCornersContour target;
			public bool useCurrentValueAsStart;

			public HeightInterpolation(QuadRoundedCornersContour target, float end, float time, Ease style = Ease.Linear)
				: base(target.height, end, time, style)
			{
				this.target = target;
				this.useCurrentValueAsStart = true;
			}

			public HeightInterpolation(QuadRoundedCornersContour target, float start, float end, float time, Ease style)
				: base(start, end, time, style)
			{
				this.target = target;
				this.useCurrentValueAsStart = false;
			}

			/// <summary>
			/// With the current-value form the start is re-read here, so changes made after
			/// construction are honoured.
			/// </summary>
			protected override void OnStart()
			{
				if (useCurrentValueAsStart)
				{
					m_start = target.height;
				}
				target.height = m_start;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				target.height = m_end;
			}

			protected override ActionStatus Step()
			{
				ActionStatus status = base.Step();

				target.height = val;

				return status;
			}

			public override Action GenerateInverse()
			{
				// The inverse runs end to start with the opposite ease and keeps the same duration
				// and attributes.
				Ease style = Easings.GetOpposite(m_ease);

				HeightInterpolation result = new HeightInterpolation(target, m_end, m_start, GetTime(), style);
				result.useCurrentValueAsStart = this.useCurrentValueAsStart;
				result.CopyAttributes(this);
				return result;
			}
		}

		/// <summary>
		/// Interpolation of the width of the quad.
		/// </summary>
		public class WidthInterpolation : FloatInterpolation
		{
			public QuadRoundedCornersContour target;
			public bool useCurrentValueAsStart;

			public WidthInterpolation(QuadRoundedCornersContour target, float end, float time, Ease style)
				: base(target.width, end, time, style)
			{
				this.target = target;
				this.useCurrentValueAsStart = true;
			}

			public WidthInterpolation(QuadRoundedCornersContour target, float start, float end, float time, Ease style)
				: base(start, end, time, style)
			{
				this.target = target;
				this.useCurrentValueAsStart = false;
			}

			protected override void OnStart()
			{
				if (useCurrentValueAsStart)
				{
					m_start = target.width;
				}
				target.width = m_start;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				target.width = m_end;
			}

			protected override ActionStatus Step()
			{
				ActionStatus status = base.Step();

				target.width = val;

				return status;
			}

			public override Action GenerateInverse()
			{
				Ease style = Easings.GetOpposite(m_ease);

				WidthInterpolation result = new WidthInterpolation(target, m_end, m_start, GetTime(), style);
				result.useCurrentValueAsStart = this.useCurrentValueAsStart;
				result.CopyAttributes(this);
				return result;
			}
		}

		/// <summary>
		/// Interpolation of the corner's radius of the quad.
		/// All the corners at once.
		/// </summary>
		public class CornerRadiusInterpolation : FloatInterpolation
		{
			public QuadRoundedCornersContour target;
			public bool useCurrentValueAsStart;

			public CornerRadiusInterpolation(QuadRoundedCornersContour target, float end, float time, Ease style)
				: base(target.m_cornersRadius[0], end, time, style)
			{
				this.target = target;
				this.useCurrentValueAsStart = true;
			}

			public CornerRadiusInterpolation(QuadRoundedCornersContour target, float start, float end, float time, Ease style)
				: base(start, end, time, style)
			{
				this.target = target;
				this.useCurrentValueAsStart = false;
			}

			protected override void OnStart()
			{
				if (useCurrentValueAsStart)
				{
					m_start = target.m_cornersRadius[0];
				}
				target.cornerRadius = m_start;
			}

			protected override void OnFinish()
			{
				base.OnFinish();
				target.cornerRadius = m_end;
			}

			protected override ActionStatus Step()
			{
				ActionStatus status = base.Step();

				target.cornerRadius = val;

				return status;
			}

			public override Action GenerateInverse()
			{
				Ease style = Easings.GetOpposite(m_ease);

				CornerRadiusInterpolation result = new CornerRadiusInterpolation(target, m_end, m_start, GetTime(), style);
				result.useCurrentValueAsStart = this.useCurrentValueAsStart;
				result.CopyAttributes(this);
				return result;
			}
		}

		/// <summary>
		/// Action to set the corner radius.
		/// </summary>
		public class SetCornerRadiusAction : Action
		{
			public QuadRoundedCornersContour target;
			public float radius;

			public SetCornerRadiusAction(QuadRoundedCornersContour target, float radius)
				: base()
			{
				this.target = target;
				this.radius = radius;
			}

			protected override ActionStatus Step()
			{
				target.cornerRadius = radius;

				return ActionStatus.Stopped;
			}
		}

		/// <summary>
		/// Class to interpolate the value of the space of the quadrilateral.
		/// </summary>
		public class SpaceInterpolation : FloatInterpolation
		{
			bool useCurrentValueAsStart;
			QuadRoundedCornersContour m_target;

			/// <summary>
			/// Initializes a new instance of the <see cref="lemon.flat.QuadRoundedCornersContour+SpaceInterpolation"/> class.
			/// </summary>
			/// <param name="target">Target.</param>
			/// <param name="end">End.</param>
			/// <param name="time">Time.</param>
			/// <param name="ease">Ease.</param>
			public SpaceInterpolation(QuadRoundedCornersContour target, float end, float time, Ease ease)
				: base(target.space, end, time, ease)
			{
				m_target = target;
				useCurrentValueAsStart = true;
			}

			/// <summary>
			/// The explicit-start form leaves useCurrentValueAsStart false, so the given start is
			/// kept.
			/// </summary>
			public SpaceInterpolation(QuadRoundedCornersContour target, float start, float end, float time, Ease ease)
				: base(start, end, time, ease)
			{
				m_target = target;
			}

			/// <summary>
			/// Unlike the size interpolations, the start is not applied to the target here; the
			/// first Step sets it.
			/// </summary>
			protected override void OnStart()
			{
				if (useCurrentValueAsStart)
					m_start = m_target.space;
			}

			protected override void OnFinish()
			{
				base.OnFinish();

				m_target.space = val;
			}

			protected override ActionStatus Step()
			{
				ActionStatus status = base.Step();

				m_target.space = val;

				return status;
			}
		}

		/// <summary>
		/// Class to interpolate the value of the space offset of the quadrilateral.
		/// </summary>
		public class SpaceOffsetInterpolation : FloatInterpolation
		{
			bool useCurrentValueAsStart;
			QuadRoundedCornersContour m_target;

			/// <summary>
			/// Initializes a new instance of the <see cref="lemon.flat.QuadRoundedCornersContour+SpaceOffsetInterpolation"/> class.
			/// </summary>
			/// <param name="target">Target.</param>
			/// <param name="end">End.</param>
			/// <param name="time">Time.</param>
			/// <param name="ease">Ease.</param>
			public SpaceOffsetInterpolation(QuadRoundedCornersContour target, float end, float time, Ease ease)
				: base(target.spaceOffset, end, time, ease)
			{
				m_target = target;
				useCurrentValueAsStart = true;
			}

			public SpaceOffsetInterpolation(QuadRoundedCornersContour target, float start, float end, float time, Ease ease)
				: base(start, end, time, ease)
			{
				m_target = target;
			}

			protected override void OnStart()
			{
				if (useCurrentValueAsStart)
					m_start = m_target.spaceOffset;
			}

			protected override void OnFinish()
			{
				base.OnFinish();

				m_target.spaceOffset = val;
			}

			protected override ActionStatus Step()
			{
				ActionStatus status = base.Step();

				m_target.spaceOffset = val;

				return status;
			}
		}

		/// <summary>
		/// Action to set the number of segments per corner.
		/// </summary>
		public class SetNumSegmentsPerCornerAction : Action
		{
			public QuadRoundedCornersContour target;
			public int numSegments;

			public SetNumSegmentsPerCornerAction(QuadRoundedCornersContour target, int numSegments)
				: base()
			{
				this.target = target;
				this.numSegments = numSegments;
			}

			protected override ActionStatus Step()
			{
				target.numSegmentsPerCorner = numSegments;

				return ActionStatus.Stopped;
			}
		}
	}
}
