/*
 * Builds the outline of a rectangle centred on the local origin. Each of its four sides can be
 * straight or a circular arc, and the points are emitted in world space through the owning
 * transform. Every setter reports to the base contour whether its value changed, and changes to a
 * radius or to the segment count also recount numShapeVertices. GenerateVertices walks the top,
 * right, bottom and left sides from the top-left corner, and hands each side with a non-zero
 * radius to GenerateCurveLine. The nested interpolation actions animate the height, the width, all
 * radii at once, or one side's radius by writing into these properties on each step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace lemon.flat {
    [System.Serializable]
    public class QuadCircledContour : Contour {
        /// <summary>
        /// Values match the indexes into m_sideRadius: Top 0, Right 1, Down 2, Left 3; Count equals
        /// the number of sides.
        /// </summary>
        public enum Side{ Top, Right, Down, Left, Count }
        private float m_width = 1;
        private float m_height = 1;
        private int m_numSegments = 12;
        /// <summary>
        /// Radius per side, in Side order. Zero keeps a side straight, a positive value bows it
        /// outward and a negative value bows it inward, so the default curves only the right side,
        /// inward, with radius 4.
        /// </summary>
        private float[] m_sideRadius = new float[] { 0,-4,0,0 };

        /// <summary>
        /// Sets numShapeVertices from the default radii, since the field initializers alone never
        /// compute it.
        /// </summary>
        public QuadCircledContour() {
            UpdateNumVertices();
        }

        public float width {
            get {
                return m_width;
            }
            set {
                // Compares against the old value before assigning, so only a real change is
                // reported.
                SetNeedToUpdate(m_width != value);
                m_width = value;
            }
        }
        public float height {
            get {
                return m_height;
            }
            set {
                SetNeedToUpdate(m_height != value);
                m_height = value;
            }
        }
        public int numSegmentsPerSide {
            get {
                return m_numSegments;
            }
            set {
                SetNeedToUpdate(m_numSegments != value);
                m_numSegments = value;
                // Recounts vertices because each curved side contributes numSegmentsPerSide of
                // them.
                UpdateNumVertices();
            }
        }
        public float topSideRadius {
            get {
                return m_sideRadius[0];
            }
            set {
                SetNeedToUpdate(topSideRadius != value);
                m_sideRadius[0] = value;
                // Recounts because moving a side between a zero and a non-zero radius changes the
                // vertex count.
                UpdateNumVertices();
            }
        }
        public float downSideRadius {
            get {
                return m_sideRadius[2];
            }
            set {
                SetNeedToUpdate(downSideRadius != value);
                m_sideRadius[2] = value;
                UpdateNumVertices();
            }
        }
        public float leftSideRadius {
            get {
                return m_sideRadius[3];
            }
            set {
                SetNeedToUpdate(leftSideRadius != value);
                m_sideRadius[3] = value;
                UpdateNumVertices();
            }
        }
        public float rightSideRadius {
            get {
                return m_sideRadius[1];
            }
            set {
                SetNeedToUpdate(rightSideRadius != value);
                m_sideRadius[1] = value;
                UpdateNumVertices();
            }
        }
        /// <summary>
        /// Write-only shortcut that gives all four sides one radius, reporting each side's change
        /// separately and recounting once at the end.
        /// </summary>
        public float sideRadius {
            set {
                for(int i = 0; i < 4; i++) {
                    SetNeedToUpdate(m_sideRadius[i] != value);
                    m_sideRadius[i] = value;
                }
                UpdateNumVertices();
            }
        }


        /// <summary>
        /// Returns without work when the requested count is unchanged, no update is flagged and the
        /// transform has not changed. A different count reallocates m_vertices before the base
        /// call.
        /// </summary>
        public override void GenerateVertices( int numVertices ) {
            if( numRequestedVertices == numVertices ) {
                if( !m_needToUpdate && !transform.hasChanged )
                    return;
            } else {
                numRequestedVertices = numVertices;
                m_vertices = new Vector3[numRequestedVertices];
            }

            base.GenerateVertices( numVertices );

            float halfWidth = width * 0.5f;
            float halfHeight = height * 0.5f;
            Vector3 leftUp = new Vector3( -halfWidth, halfHeight ); // Top Left
            Vector3 rightUp = new Vector3( halfWidth, halfHeight ); // Top Right
            Vector3 leftDown = new Vector3( -halfWidth, -halfHeight ); // Bottom Left
            Vector3 rightDown = new Vector3( halfWidth, -halfHeight ); // Bottom Right

            // The outline starts at the top-left corner in world space and runs clockwise with y
            // up: top, right, bottom, then left back to the start.
            SetFirstVertex( transform.TransformPoint(leftUp) );

            if(topSideRadius != 0) {
                GenerateCurveLine(topSideRadius, leftUp, rightUp, false);
            } else {
                AddUniformSegment(transform.TransformPoint(leftUp), transform.TransformPoint(rightUp));
            }
            if(rightSideRadius != 0) {
                GenerateCurveLine(rightSideRadius, rightUp, rightDown, false);
            } else {
                AddUniformSegment(transform.TransformPoint(rightUp), transform.TransformPoint(rightDown));
            }
            if(downSideRadius != 0) {
                GenerateCurveLine(downSideRadius, rightDown, leftDown, false);
            } else {
                AddUniformSegment(transform.TransformPoint(rightDown), transform.TransformPoint(leftDown));
            }
            if(leftSideRadius != 0) {
                GenerateCurveLine(leftSideRadius, leftDown, leftUp, true);
            } else {
                // A straight left side closes the outline by joining back to the first vertex
                // instead of adding an ordinary segment.
                AddLastUniformSegment(transform.TransformPoint(leftUp));
            }
        }

        private void GenerateCurveLine(float radius, Vector3 previousVertex, Vector3 lastVertex, bool last) {
            float direction = Mathf.Sign( radius );
            Vector3 normal = lastVertex - previousVertex;
            float straightLength = normal.magnitude;
            // A radius below half the chord cannot span it, so it is raised to half the chord,
            // which gives a semicircle. For example, a 1-wide top side with radius 0.2 uses radius
            // 0.5, centerOffset 0 and an arc of pi.
            radius = Mathf.Max(straightLength * 0.5f, Mathf.Abs(radius));
            // Distance from the chord midpoint to the circle centre, by Pythagoras on the radius
            // and the half chord.
            float centerOffset = Mathf.Sqrt( radius * radius - straightLength * 0.5f * (straightLength * 0.5f));
            Vector3 normalized = normal / straightLength;
            // Crossing with forward turns the chord direction a quarter turn clockwise, which on
            // this clockwise outline points into the rectangle. A positive radius therefore puts
            // the centre inside and the arc bulges outward. Example, right side of a unit square
            // with radius -4: offset sqrt(16-0.25)≈3.969, centre ≈(4.469,0), outside on the right.
            Vector3 center = previousVertex + normal * 0.5f + (Vector3.Cross(normalized, Vector3.forward) * centerOffset * direction);
            Vector3 previousDirection = (previousVertex - center).normalized;
            Vector3 lastDirection = (lastVertex - center).normalized;
            // Angle of the shorter arc between the endpoints, in 0..pi. In the example it is
            // acos(15.5/16)≈0.251 rad, so 12 segments give steps of ≈0.021 rad, negative because
            // the radius is negative.
            float angle = Mathf.Acos( Vector3.Dot(previousDirection, lastDirection ));
            float segmentAngle = angle * direction / numSegmentsPerSide;

            // Angles run clockwise from +y, matching the (sin, cos) point formula below. Acos only
            // covers 0..pi, so a negative x mirrors the angle into pi..2pi. A positive radius
            // starts at previousDirection and steps clockwise; a negative one starts at
            // lastDirection's angle plus the arc, which is previousDirection's angle, and steps
            // back counter-clockwise.
            float startAngle;
            if(direction == 1) {
                startAngle = Mathf.Acos(Vector3.Dot(previousDirection, Vector3.up));
                if(previousDirection.x < 0) {
                    startAngle = (2 * Mathf.PI) - startAngle;
                }
            } else {
                startAngle = Mathf.Acos(Vector3.Dot(lastDirection, Vector3.up));
                if(lastDirection.x < 0) {
                    startAngle = (2 * Mathf.PI) - startAngle;
                }
                startAngle = startAngle + angle;
            }
            // The centre and angles are computed in local space first; only now are the endpoints
            // moved to world space for the emitted segments.
            previousVertex = transform.TransformPoint(previousVertex);
            lastVertex = transform.TransformPoint(lastVertex);

            // Emits numSegmentsPerSide - 1 intermediate arc points, each transformed to world
            // space. The final piece to the side's end point follows the loop, so the side is made
            // of numSegmentsPerSide segments.
            for( int i = 1; i < numSegmentsPerSide; i++ ) {
                startAngle += segmentAngle;
                float sin = Mathf.Sin( startAngle );
                float cos = Mathf.Cos( startAngle );
                Vector3 vertex = new Vector3( radius * sin, radius * cos, 0 ) + center;
                vertex = transform.TransformPoint( vertex );
                AddUniformSegment(previousVertex, vertex);
                previousVertex = vertex;
            }
            // The left side passes last as true, so its arc closes onto the outline's first
            // vertex.
            if( last ) {
                AddLastUniformSegment(lastVertex);
            } else {
                AddUniformSegment(previousVertex, lastVertex);
            }
        }

        /// <summary>
        /// Counts the four corners plus numSegmentsPerSide for each side with a non-zero radius;
        /// for example, the default radii with 12 segments give 16.
        /// </summary>
        void UpdateNumVertices() {
            numShapeVertices = 4;
            for( int i = 0; i < 4; i++ ) {
                numShapeVertices += m_sideRadius[i] != 0 ? numSegmentsPerSide : 0;
            }
        }

        public float GetSideRadius(Side side) {
            return m_sideRadius[(int)side];
        }

        /// <summary>
        /// Indexed counterpart of the per-side properties, with the same change report and recount.
        /// </summary>
        public void SetSideRadius(Side side, float radius) {
            SetNeedToUpdate(m_sideRadius[(int)side] != radius);
            m_sideRadius[(int)side] = radius;
            UpdateNumVertices();
        }

        /// <summary>
        /// Action that animates the target's height towards an end value with an easing style. The
        /// constructor without a start reads the current height and sets useCurrentValueAsStart, so
        /// OnStart reads it again when the action actually begins.
        /// </summary>
        public class HeightInterpolation : FloatInterpolation {
            public QuadCircledContour target;
            public bool useCurrentValueAsStart;

            public HeightInterpolation(QuadCircledContour target, float end, float time, Ease style) : base(target.height, end, time, style) {
                this.target = target;
                useCurrentValueAsStart = true;
            }

            public HeightInterpolation(QuadCircledContour target, float start, float end, float time, Ease style) : base(start, end, time, style) {
                this.target = target;
                useCurrentValueAsStart = false;
            }

            /// <summary>
            /// Puts the target at the start value so the animation begins exactly from it.
            /// </summary>
            protected override void OnStart() {
                if(useCurrentValueAsStart) {
                    m_start = target.height;
                }
                target.height = m_start;
            }
            /// <summary>
            /// Writes the exact end value, so the height finishes on m_end whatever the last step
            /// produced.
            /// </summary>
            protected override void OnFinish() {
                base.OnFinish();

                target.height = m_end;
            }

            /// <summary>
            /// After the base step, copies the interpolated value into the target and returns the
            /// base status unchanged.
            /// </summary>
            protected override ActionStatus Step() {
                ActionStatus result = base.Step();

                target.height = val;

                return result;
            }

            /// <summary>
            /// Builds the reverse action with start and end swapped, the opposite easing, the same
            /// duration and the same useCurrentValueAsStart flag. An inverse of a from-current
            /// action therefore also starts from the height at the time it runs, not from m_end.
            /// </summary>
            public override Action GenerateInverse() {
                Ease oppositeStyle = Easings.GetOpposite(m_ease);
                HeightInterpolation step = new HeightInterpolation(target, m_end, m_start, GetTime(), oppositeStyle);
                step.useCurrentValueAsStart = useCurrentValueAsStart;
                step.CopyAttributes(this);
                return step;
            }
        }

        /// <summary>
        /// Same scheme as HeightInterpolation, driving the width instead.
        /// </summary>
        public class WidthInterpolation : FloatInterpolation {
            public QuadCircledContour target;
            public bool useCurrentValueAsStart;

            public WidthInterpolation(QuadCircledContour target, float end, float time, Ease style) : base(target.width, end, time, style) {
                this.target = target;
                useCurrentValueAsStart = true;
            }

            public WidthInterpolation(QuadCircledContour target, float start, float end, float time, Ease style) : base(start, end, time, style) {
                this.target = target;
                useCurrentValueAsStart = false;
            }
            protected override void OnStart() {
                if(useCurrentValueAsStart) {
                    m_start = target.width;
                }
                target.width = m_start;
            }
            protected override void OnFinish() {
                base.OnFinish();

                target.width = m_end;
            }

            protected override ActionStatus Step() {
                ActionStatus result = base.Step();

                target.width = val;

                return result;
            }

            public override Action GenerateInverse() {
                Ease oppositeStyle = Easings.GetOpposite(m_ease);
                WidthInterpolation step = new WidthInterpolation(target, m_end, m_start, GetTime(), oppositeStyle);
                step.useCurrentValueAsStart = useCurrentValueAsStart;
                step.CopyAttributes(this);
                return step;
            }
        }

        /// <summary>
        /// Animates all four radii together. The start value comes from the top side only, and
        /// every write goes through sideRadius, so on start any side with a different radius jumps
        /// to that value.
        /// </summary>
        public class GeneralSideRadiusInterpolation : FloatInterpolation {
            public QuadCircledContour target;
            public bool useCurrentValueAsStart;

            public GeneralSideRadiusInterpolation(QuadCircledContour target, float end, float time, Ease style) : base(target.topSideRadius, end, time, style) {
                this.target = target;
                useCurrentValueAsStart = true;
            }

            public GeneralSideRadiusInterpolation(QuadCircledContour target, float start, float end, float time, Ease style) : base(start, end, time, style) {
                this.target = target;
                useCurrentValueAsStart = false;
            }
            protected override void OnStart() {
                if(useCurrentValueAsStart) {
                    m_start = target.topSideRadius;
                }
                target.sideRadius = m_start;
            }
            protected override void OnFinish() {
                base.OnFinish();

                target.sideRadius = m_end;
            }

            protected override ActionStatus Step() {
                ActionStatus result = base.Step();

                target.sideRadius = val;

                return result;
            }

            public override Action GenerateInverse() {
                Ease oppositeStyle = Easings.GetOpposite(m_ease);
                GeneralSideRadiusInterpolation step = new GeneralSideRadiusInterpolation(target, m_end, m_start, GetTime(), oppositeStyle);
                step.useCurrentValueAsStart = useCurrentValueAsStart;
                step.CopyAttributes(this);
                return step;
            }
        }

        /// <summary>
        /// Animates the radius of one chosen side through GetSideRadius and SetSideRadius and
        /// leaves the other sides untouched.
        /// </summary>
        public class SideRadiusInterpolation : FloatInterpolation {
            public QuadCircledContour target;
            public bool useCurrentValueAsStart;
            public Side side;

            public SideRadiusInterpolation(QuadCircledContour target, Side side, float end, float time, Ease style) : base(target.GetSideRadius(side), end, time, style) {
                this.side = side;
                this.target = target;
                useCurrentValueAsStart = true;
            }

            public SideRadiusInterpolation(QuadCircledContour target, Side side, float start, float end, float time, Ease style) : base(start, end, time, style) {
                this.side = side;
                this.target = target;
                useCurrentValueAsStart = false;
            }
            protected override void OnStart() {
                if(useCurrentValueAsStart) {
                    m_start = target.GetSideRadius(side);
                }
                target.SetSideRadius(side, m_start);
            }
            protected override void OnFinish() {
                base.OnFinish();

                target.SetSideRadius(side, m_end);
            }

            protected override ActionStatus Step() {
                ActionStatus result = base.Step();

                target.SetSideRadius(side, val);

                return result;
            }

            /// <summary>
            /// The inverse keeps the same side and swaps only the values and the easing.
            /// </summary>
            public override Action GenerateInverse() {
                Ease oppositeStyle = Easings.GetOpposite(m_ease);
                SideRadiusInterpolation step = new SideRadiusInterpolation(target, side, m_end, m_start, GetTime(), oppositeStyle);
                step.useCurrentValueAsStart = useCurrentValueAsStart;
                step.CopyAttributes(this);
                return step;
            }
        }
    }

}
