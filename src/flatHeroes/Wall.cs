/*
 * Makes one wall of a ScenarioArea: a kinematic rigidbody with a box collider, bouncy and danger
 * components, a tag and a layer, plus a child "Model" Shape drawn from a rounded-quad contour
 * registered with the StyleManager. The wall's index and the area's color offset choose its
 * palette color. SetSize keeps the model child at unit world scale by inverse-scaling it, and puts
 * the real size into the contour instead. When geometry shaders are available, the model renderer
 * stays off and the render flag is only stored. SizeInterplation animates the size through
 * SetSize.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using lemon.graphic;

namespace flatHeroes {
    public class Wall : LemonObject {
        /// <summary>
        /// Tag assigned in Init to every wall.
        /// </summary>
        public static string wallTag = "Wall";

        private ScenarioArea m_owner;
        public QuadRoundedCornersContour quadrillateral { get; private set; }

        public BouncyWall c_bouncyWall;
        public DangerObject c_dangerObject;
        public GameObject c_model;
        public Renderer modelRenderer;
        public Palette.ColorType colorType { get; private set; }

        BoxCollider m_collider;

        bool m_render;

        int m_index;

        #region initialization methods
        /// <summary>
        /// Components are added before Init, because Init fetches the BoxCollider and calls Init on
        /// the danger component.
        /// </summary>
        public static Wall GenerateObject( int index, ScenarioArea scenearioArea ) {

            GameObject go = new GameObject();
            go.name = "wall";
            Wall tmp = go.AddComponent<Wall>();

            go.AddComponent<BoxCollider>();
            tmp.c_bouncyWall = go.AddComponent<BouncyWall>();
            tmp.c_dangerObject = go.AddComponent<DangerWall>();

            go.layer = LayerMask.NameToLayer( "WallLayer" );

            Rigidbody rgbd = go.AddComponent<Rigidbody>();
            // Kinematic, so physics never moves the wall; the other rigidbody values have no
            // effect while it is kinematic.
            rgbd.isKinematic = true;
            rgbd.mass = 1;
            rgbd.drag = 0;
            rgbd.angularDrag = 0.05f;

            tmp.Init( index, scenearioArea );


            return tmp;
        }

        public void Init( int index, ScenarioArea scenearioArea ) {
            m_collider = GetComponent<BoxCollider>();
            // Local box spans y from -0.5 to 15.5 (center 7.5, half-height 8) and unit width and
            // depth.
            m_collider.size = new Vector3( 1, 16, 1 );
            m_collider.center = new Vector3( 0, 7.5f, 0 );

            quadrillateral = new QuadRoundedCornersContour();
            quadrillateral.width = 1f;
            quadrillateral.height = 1f;
            quadrillateral.cornerRadius = 0;
            quadrillateral.cornerTopLeftRadius = StyleManager.scenarioRoundness;
            quadrillateral.numSegmentsPerCorner = 6;
            // Registered with the StyleManager's shared list of scenario quadrilaterals.
            StyleManager.Get().scenarioQuadrilaterals.Add( quadrillateral );            
        
            lemon.flat.Shape shape = Shape.GenerateGameObject();
            shape.SetOutContour( quadrillateral );
            shape.transform.parent = this.transform;
            shape.transform.ResetLocal();

            modelRenderer = shape.GetComponent<Renderer>();

            modelRenderer.material.shader = ShaderUtils.diffuse;

            if ( GeneratedGeometriesManager.geometryShadersAvailable ) {
                modelRenderer.enabled = false;
            }

            c_model = shape.gameObject;
            c_model.name = "Model";

            tag = wallTag;

            m_owner = scenearioArea;
            m_index = index;
            c_dangerObject.Init( m_index );

            if ( TestSettings.Get().allowChangePaletteOnGame ) {
                // Palette slot is the player for this side plus the area's color offset, wrapped
                // to 0..3; for example, player 2 with offset 3 gives 5 % 4 = 1.
                int playerIndex = PlayerManager.GetPlayerBySide( m_index );
                playerIndex += m_owner.colorOffset;
                playerIndex %= 4;
                ChangeColorPaletteAction.Get().m_styleSwaper.AddObject( c_model.GetComponent<Renderer>(), ( Palette.ColorType )playerIndex );
            }
        }

        public void ActivateRender() {
            render = true;
        }

        public void DeactivateRender() {
            render = false;
        }

        /// <summary>
        /// With geometry shaders, only the stored flag changes, because the model renderer was
        /// disabled in Init; otherwise the model renderer itself is toggled.
        /// </summary>
        public bool render {
            get {
                if ( GeneratedGeometriesManager.geometryShadersAvailable ) {
                    return m_render;
                }

                return modelRenderer.enabled;
            }
            set {
                if ( GeneratedGeometriesManager.geometryShadersAvailable ) {
                    m_render = value;
                } else {
                    modelRenderer.enabled = value;
                }
            }
        }
        #endregion

        #region setters
        public void SetSize( Vector3 size ) {
            transform.localScale = size;

            // Inverse scale keeps the model child at unit world size, with each axis clamped at
            // 0.01 to avoid dividing by zero; for example, a size x of 0 gives 100. The contour
            // then carries the real size.
            Vector3 iSize = new Vector3( 1f / Mathf.Max( 0.01f, size.x ), 1f / Mathf.Max( 0.01f, size.y ), 1f / Mathf.Max( 0.01f, size.z ) );
            c_model.transform.localScale = iSize;

            quadrillateral.width = size.x;
            quadrillateral.height = size.y;
            quadrillateral.cornerRadius = 0;
            quadrillateral.cornerTopLeftRadius = StyleManager.scenarioRoundness;
            
            
        }

        public Vector3 GetSize() {
            return transform.localScale;
        }



        public void SetColor() {
            SetColor( StyleManager.currentPalette );
        }

        public void SetColor( Palette palette ) {
            int playerIndex = PlayerManager.GetPlayerBySide( m_index );
            playerIndex += m_owner.colorOffset;
            playerIndex %= 4;
            
            // colorType is stored so other code can read which palette slot this wall uses.
            colorType = ( Palette.ColorType )playerIndex;

            SetColor( palette.players[playerIndex] );
        }

        public override void SetColor( Color color ) {
            base.SetColor( color );

            // With geometry shaders, the model material is left alone and the color lives only in
            // the base object.
            if ( !GeneratedGeometriesManager.geometryShadersAvailable ) {
                c_model.GetComponent<Renderer>().material.color = color;
            }
        }

        public override void ActivateRenderer( bool active ) {
            base.ActivateRenderer( active );
            c_model.GetComponent<Renderer>().enabled = active;
        }

        #endregion

        #region handlers
        public class SizeInterplation : Vector3Interpolation {
            public Wall target;

            public bool useCurrentValueAsStart;

            /// <summary>
            /// With no start given, the size is re-read from the wall when the action starts, not
            /// when it is built.
            /// </summary>
            public SizeInterplation( Wall target, Vector3 end, float time, Ease style ) :
                base( target.GetSize(), end, time, style ) {
                this.target = target;
                this.useCurrentValueAsStart = true;
            }

            public SizeInterplation( Wall target, Vector3 start, Vector3 end, float time, Ease style ) :
                base( start, end, time, style ) {
                this.target = target;
            }

            public void Set( Transform target, Vector3 end, float time, Ease style ) {
                base.Set( target.localScale, end, time, style );
            }

            /// <summary>
            /// Reads the size at start time, so a queued animation begins from whatever size the
            /// wall has then.
            /// </summary>
            protected override void OnStart() {
                if ( useCurrentValueAsStart ) {
                    m_start = target.GetSize();
                }
            }

            protected override void OnFinish() {
                base.OnFinish();
                target.SetSize( val );
            }

            /// <summary>
            /// Applies the interpolated size each step through SetSize, which also updates the
            /// model scale and the contour.
            /// </summary>
            protected override ActionStatus Step() {
                ActionStatus res = base.Step();
                target.SetSize( val );
                return res;
            }

            /// <summary>
            /// The inverse swaps start and end, uses the opposite ease, and keeps the live-start
            /// setting.
            /// </summary>
            public override Action GenerateInverse() {
                Ease ease = Easings.GetOpposite( m_ease );

                SizeInterplation newA = new SizeInterplation( target, m_end, m_start, GetTime(), ease );
                newA.useCurrentValueAsStart = this.useCurrentValueAsStart;

                newA.CopyAttributes( this );
                return newA;
            }
        }
        #endregion

        #region other methods
        public void OnColorOffsetChanged() {
            if ( TestSettings.Get().allowChangePaletteOnGame ) {
                int playerIndex = PlayerManager.GetPlayerBySide( m_index );
                playerIndex += m_owner.colorOffset;
                playerIndex %= 4;

                // Same slot arithmetic as Init, so the style swapper retargets the model renderer
                // when the color offset changes.
                ChangeColorPaletteAction.Get().m_styleSwaper.ChangeColorToSwap( c_model.GetComponent<Renderer>(), (Palette.ColorType)playerIndex );
            }
        }

        public void OnPaletteChange() {
            ApplyPalette(StyleManager.currentPalette);
        }
                
        /// <summary>
        /// Recomputes the wall color from the palette, then lets the danger component update
        /// itself.
        /// </summary>
        public void ApplyPalette( Palette palette ) {
            SetColor( palette );
            c_dangerObject.OnPaletteChange();
        }
        #endregion
    }

}
