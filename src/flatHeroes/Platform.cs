/*
 * Platform whose visible body is a two-sided rounded mesh child; flips between color and
 * transparency are actions delegated to that mesh. Init must run before ShapeCorners or any rotate
 * call, because it orients the platform, creates the mesh when none is assigned and sizes the mesh
 * contours from the platform's scale. Pin and UnPin switch a DynamicJoint on the same object that
 * holds the platform at its current position.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using lemon.graphic;

namespace flatHeroes {
    public class Platform : MonoBehaviour {

        public static float defaultLinearLimit = 0.001f;
        public static float defaultSpring = 10000.0f;
        public static float defaultDamper = 500.0f;
        public static float defaultMass = 5.0f;

        public static string platformTag = "Platform";

        /// <summary>
        /// Written on each step by PositionOffsetInterpolation.
        /// </summary>
        public Vector3 positionOffset = Vector3.zero;
        public float extrudeDistance = 0.5f;
        
        Vector3 m_upVector;

        public TwoSidedRoundedQuadrillateral twoSidedMesh;

        
        public class PositionOffsetInterpolation : Vector3Interpolation {
            
            public Platform target;
            
            public PositionOffsetInterpolation( Platform target, Vector3 start, Vector3 end, float time, Ease style ) : base( start, end, time, style ) {
                this.target = target;
            }

            protected override ActionStatus Step() {
                // base.Step runs first, so val holds this step's interpolated value before it is
                // copied into the platform.
                ActionStatus result = base.Step();
                target.positionOffset = val;
                return result;
            }
        }

        public void Init( Vector3 upVector ) {
            m_upVector = upVector;
            // Flips the up vector into the upper half, so (0,-1,0) becomes (0,1,0); a vector whose
            // y is exactly 0 is left as it is.
            if ( m_upVector.y < 0.0f ) {
                m_upVector = -m_upVector;
            }

            // We always use the two sides painted with transparencies
            transform.rotation = Quaternion.LookRotation( Vector3.forward, m_upVector);

            // An assigned mesh is reused, so a second Init does not create another child.
            if ( twoSidedMesh == null ) {
                twoSidedMesh = TwoSidedRoundedQuadrillateral.GenerateGameObject( StyleManager.platformRoundness, 4, false );
                twoSidedMesh.transform.parent = transform;
                twoSidedMesh.transform.ResetLocal();
            }
            if ( GeneratedGeometriesManager.geometryShadersAvailable ) {                
                twoSidedMesh.sideA.gameObject.SetActive(false);
                twoSidedMesh.sideB.gameObject.SetActive(false);
            }

            // The child undoes the parent's scale and the contours take the size instead. For
            // example, scale (4, 0.5, 1) gives a child scale of (0.25, 2, 1) and contours of 4 by
            // 0.5.
            twoSidedMesh.transform.localScale = new Vector3(1.0f / transform.localScale.x, 1.0f / transform.localScale.y, 1.0f / transform.localScale.z );
            twoSidedMesh.roundedQuadrilateralContourA.width = transform.localScale.x;
            twoSidedMesh.roundedQuadrilateralContourA.height = transform.localScale.y;
            twoSidedMesh.roundedQuadrilateralContourB.width = transform.localScale.x;
            twoSidedMesh.roundedQuadrilateralContourB.height = transform.localScale.y;

            twoSidedMesh.SetFrontTransparent();
            // Both faces start transparent, and the front renderer is switched off.
            twoSidedMesh.GetFrontRenderer().enabled = false;
            twoSidedMesh.SetRearTransparent();

            // For change palette purposes we need to add these renders to the style swapper system
            if ( TestSettings.Get().allowChangePaletteOnGame ) {
                // Both renderers are registered under the Player1 color type.
                int i = (int)Palette.ColorType.Player1;
                ChangeColorPaletteAction.Get().m_styleSwaper.AddObject(twoSidedMesh.renderA, (Palette.ColorType)i);
                ChangeColorPaletteAction.Get().m_styleSwaper.AddObject(twoSidedMesh.renderB, (Palette.ColorType)i);
            }        
        }

        /// <summary>
        /// Each corner radius is StyleManager.platformRoundness scaled by Utils.BoolToFloat of its
        /// flag, and both contours receive the same four values.
        /// </summary>
        public void ShapeCorners(bool topLeft, bool topRight, bool downLeft, bool downRight ) { 
            float roundness = StyleManager.platformRoundness;
            twoSidedMesh.roundedQuadrilateralContourA.cornerTopLeftRadius = roundness * Utils.BoolToFloat(topLeft);
            twoSidedMesh.roundedQuadrilateralContourA.cornerTopRightRadius = roundness * Utils.BoolToFloat(topRight);
            twoSidedMesh.roundedQuadrilateralContourA.cornerDownLeftRadius = roundness * Utils.BoolToFloat(downLeft);
            twoSidedMesh.roundedQuadrilateralContourA.cornerDownRightRadius = roundness * Utils.BoolToFloat(downRight);
            twoSidedMesh.roundedQuadrilateralContourB.cornerTopLeftRadius = roundness * Utils.BoolToFloat(topLeft);
            twoSidedMesh.roundedQuadrilateralContourB.cornerTopRightRadius = roundness * Utils.BoolToFloat(topRight);
            twoSidedMesh.roundedQuadrilateralContourB.cornerDownLeftRadius = roundness * Utils.BoolToFloat(downLeft);
            twoSidedMesh.roundedQuadrilateralContourB.cornerDownRightRadius = roundness * Utils.BoolToFloat(downRight);
        }


        public Action RotateToColor( Color color ) {
            return twoSidedMesh.RotateToColor(color);
        }

        public Action RotateToColor( Color color, Axis axis ) {
            return twoSidedMesh.RotateToColor(color);
        }

        public Action RotateToTransparent() {
            return twoSidedMesh.RotateToTransparent();
        }



        // Two sided action

        public Action RotateToTransparentAction() { 
            return twoSidedMesh.RotateToTransparentActio();
        }

        public RotateToColorTwoSidedAction RotateToColorAction( Color color ) {
            return twoSidedMesh.RotateToColorAction(color);
        }

        public RotateToColorTwoSidedAction RotateToColorAction( Color color, float time, Ease style,  TwoSidedMeshControl.RotateDirection rotateDirection ) {
            return twoSidedMesh.RotateToColorAction(color, time, style, rotateDirection );
        }




        /// <summary>
        /// originAnchor gets the current world position, which DynamicJoint reads as world space
        /// only while its connectedBody is null. With force 25000, the pull reaches its cap of 10
        /// at about 0.074 units off, since distance cubed times 25000 equals 10 there.
        /// </summary>
        public void Pin() {
            DynamicJoint joint = GetComponent<DynamicJoint>();
            joint.enabled = true;
            joint.force = 25000.0f;
            joint.originAnchor = transform.position;

            Rigidbody rb = GetComponent<Rigidbody>();
            rb.drag = 10.0f;
            rb.mass = 25.0f;
        }

        /// <summary>
        /// Only disables the joint; drag and mass keep the values Pin set.
        /// </summary>
        public void UnPin() {
            DynamicJoint joint = GetComponent<DynamicJoint>();
            joint.enabled = false;
        }
  	}

}
