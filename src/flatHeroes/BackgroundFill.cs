/*
 * Keeps a Shape with an outer and an inner quadrilateral contour sized to a scenario area's width
 * plus a margin, placed at the area's position offset by zPos along world forward. Awake records
 * the first instance as the shared one bound to ScenarioArea.main, while
 * GenerateSecondaryBackgroundFill attaches extra instances to other areas. Start builds the shape
 * and registers it as a palette background object. LateUpdate rebuilds it only when the fitted
 * width or the margin changes, and outOfScreen freezes it at fixed sizes.
 */
using UnityEngine;
using lemon;
using lemon.flat;


namespace flatHeroes
{
    public class BackgroundFill : LemonObject
    {
        public enum Mode
        {
            Innactive,
            FitSceneario
        }

        private static BackgroundFill ms_instance;
        public Mode mode = Mode.FitSceneario;

        public float outMargin = 100;
        public float zPos = 0.005f;

        public Shape m_scenarioBackgroundShape;
        private QuadrilateralContour m_scenarioOut;
        private QuadrilateralContour m_scenarioIn;

        private ScenarioArea m_scenarioArea;

        private bool m_outOfScreen = false;

        /// <summary>
        /// Compared against each frame's size and margin; starting at -1 forces a rebuild on the
        /// first LateUpdate for any non-negative width and margin.
        /// </summary>
        private float m_lastWidth = -1;
        private float m_lastMargin = -1;

        public bool outOfScreen
        {
            get
            {
                return m_outOfScreen;
            }
            set
            {
                SetOutOfScreen(value);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            if (ms_instance == null)
            {
                ms_instance = this;

                m_scenarioArea = ScenarioArea.main;
            }
        }

        public static BackgroundFill Get()
        {
            return ms_instance;
        }

        public static BackgroundFill GenerateSecondaryBackgroundFill(ScenarioArea scenarioArea)
        {
            // AddComponent runs Awake at once, so the area chosen there is overwritten below;
            // Start runs later and sees the area given here.
            BackgroundFill bf = new GameObject("SecondaryBackgroundFill").AddComponent<BackgroundFill>();

            bf.m_scenarioArea = scenarioArea;

            bf.transform.SetParentAndReset(scenarioArea.transform);

            return bf;
        }

        void Start()
        {
            transform.localPosition = Vector3.right * 100;

            m_scenarioOut = new QuadrilateralContour();
            m_scenarioIn = new QuadrilateralContour();

            m_scenarioBackgroundShape = Shape.GenerateGameObject();
            m_scenarioBackgroundShape.name = "BackgroundFill";
            m_scenarioBackgroundShape.SetOutContour(m_scenarioOut);
            m_scenarioBackgroundShape.SetInContour(m_scenarioIn);
            // Parented to the area, not to this object, so the shape follows the scenario rather
            // than the 100-unit offset set above.
            m_scenarioBackgroundShape.transform.parent = m_scenarioArea.transform;

            ChangeColorPaletteAction.Get().AddBackgroundObject(m_scenarioBackgroundShape.gameObject);
        }

	    void LateUpdate ()
        {
            if (m_outOfScreen)
                return;

            ScenarioArea scenarioWall = m_scenarioArea;

            if (scenarioWall == null)
            {
                return;
            }

            // 50 is the size used while mode is Innactive, during game initialization, or in the
            // super-bomb logo mode.
            float toFit = 50;

            if (mode == Mode.FitSceneario && Game.Get().GetState() != Game.State.Initialization && TestSettings.Get().logoMode != TestSettings.LogoMode.OnSuperBombExplodes)
            {
			    // e.g. width 20 and furtherWalDistance 5 give an inner size of 25 and, with the
			    // default margin of 100, an outer size of 125.
			    toFit = scenarioWall.GetWidth() + scenarioWall.furtherWalDistance;
            }

            // Vertex rebuilding is skipped on frames where neither the size nor the margin
            // changed; the colour is also refreshed only here.
            if (toFit != m_lastWidth || outMargin != m_lastMargin)
            {
                m_scenarioBackgroundShape.GetComponent<Renderer>().material.color = StyleManager.Get().GetBackgroundColour();
                m_scenarioIn.size = toFit;
                m_scenarioOut.size = toFit + outMargin;
                // Both contours are flagged before UpdateVertices so the shape recomputes from the
                // new sizes.
                m_scenarioIn.SetNeedToUpdate(true);
                m_scenarioOut.SetNeedToUpdate(true);
                m_scenarioBackgroundShape.UpdateVertices();

                m_scenarioBackgroundShape.transform.position = scenarioWall.transform.position + Vector3.forward * zPos;
                m_scenarioBackgroundShape.transform.rotation = scenarioWall.transform.rotation;

                m_lastWidth = toFit;
                m_lastMargin = outMargin;
            }
        }

        private void SetOutOfScreen(bool value)
        {
            m_outOfScreen = value;

            // Only entering the out-of-screen state changes the shape; clearing it leaves the
            // shape as is until LateUpdate, which rebuilds once the fitted width differs from the
            // 90 recorded below.
            if (m_outOfScreen)
            {
                m_scenarioIn.size = 90;
                m_scenarioOut.size = 100;
                m_scenarioIn.SetNeedToUpdate(true);
                m_scenarioOut.SetNeedToUpdate(true);
                m_scenarioBackgroundShape.UpdateVertices();

                ScenarioArea scenarioWall = m_scenarioArea;

                m_scenarioBackgroundShape.transform.position = scenarioWall.transform.position + Vector3.forward * 0.005f;
                m_scenarioBackgroundShape.transform.rotation = scenarioWall.transform.rotation;

                m_lastWidth = 90;
            }
        }

        public override void SetColor(Color color)
        {
            base.SetColor(color);

            // Colours this object's own renderer, not the background shape, which takes its colour
            // from StyleManager in LateUpdate.
            GetComponent<Renderer>().material.color = color;
        }
    }
}
