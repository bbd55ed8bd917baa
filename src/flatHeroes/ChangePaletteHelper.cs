/*
 * Handles palette-change input. Each frame, Update either fills two screen-edge gauges while a
 * change button is held, or reacts to single presses, and queues next or previous palette requests
 * on ChangeColorPaletteAction. The constructor builds two rounded-quad loader shapes parented to
 * the main camera. UpdateSideLoad animates one loader from its hold time by shrinking the inner
 * side radius from defaultLoaderRadius toward goalLoaderRadius. When a radius reaches the goal,
 * Update queues the change and switches to the immediate path, which grows the radius back and
 * hides the loader. Create must run while Camera.main exists, Reset picks the loader colours and
 * the starting path, and Get returns the shared instance.
 */
using UnityEngine;
using lemon;
using lemon.flat;

namespace flatHeroes
{
    public class ChangePaletteHelper
    {
        /// <summary>
        /// Direct lets a single press change the palette, while Loader requires holding until a
        /// gauge fills. Only Reset reads mode, so a new value takes effect at the next Reset.
        /// </summary>
        public enum Mode
        {
            Direct,
            Loader
        }

        public Mode mode;

        /// <summary>
        /// Hold time in seconds for each gauge. The next time belongs to the left loader and the
        /// previous time to the right one, and UpdateSideLoad accumulates and decays both.
        /// </summary>
        float nextPalleteTimePressed = 0;
        float previousPalleteTimePressed = 0;
        /// <summary>
        /// Set while a press is being played out, so a short tap keeps adding time after release
        /// until minumunTime is reached.
        /// </summary>
        bool hasToReachMinimumPointLeft = false;
        bool hasToReachMinimumPointRight = false;

        /// <summary>
        /// Hold time that fills a gauge. Holding trips it after 0.6 s, while a tap alone only runs
        /// to minumunTime (0.45) and then decays, so it never trips.
        /// </summary>
        public float timeGoal = 0.6f;
        float minumunTime = 0.45f;

        QuadCircledContour m_roundedQuadRight;
        Shape m_changePaletteLoaderRight;
        QuadCircledContour m_roundedQuadLeft;
        Shape m_changePaletteLoaderLeft;
        /// <summary>
        /// Both radii are derived from the loader height: with a height of 10 the idle radius is
        /// 500 and the goal is 20.
        /// </summary>
        float defaultLoaderRadius;
        float goalLoaderRadius;

        /// <summary>
        /// When true, Update skips the gauges and takes single presses instead. Reset sets it from
        /// mode, and a filled gauge sets it to true.
        /// </summary>
        bool allowInmediateChange;

        /// <summary>
        /// One shared action that runs both loader hide sequences side by side;
        /// GetHideLoadersAction hands out this same instance.
        /// </summary>
        ActionParallelList m_hideLoaders;

        /// <summary>
        /// Holds the single instance built by Create.
        /// </summary>
        static ChangePaletteHelper ms_instance = null;

        public ChangePaletteHelper()
        {
            m_roundedQuadRight = new QuadCircledContour();
            m_roundedQuadRight.sideRadius = 0.0f;
            m_roundedQuadRight.width = 0.0f;
            m_roundedQuadRight.numSegmentsPerSide = 32;
            // Both loaders start inactive and are shown only while their gauge has hold time.
            m_changePaletteLoaderRight = Shape.GenerateGameObject();
            m_changePaletteLoaderRight.name = "right palette loaded";
            m_changePaletteLoaderRight.SetOutContour(m_roundedQuadRight);
            m_changePaletteLoaderRight.gameObject.SetActive(false);

            m_roundedQuadLeft = new QuadCircledContour();
            m_roundedQuadLeft.sideRadius = 0.0f;
            m_roundedQuadLeft.width = 0.0f;
            m_roundedQuadLeft.numSegmentsPerSide = 32;
            m_changePaletteLoaderLeft = Shape.GenerateGameObject();
            m_changePaletteLoaderLeft.name = "left palette loaded";
            m_changePaletteLoaderLeft.SetOutContour(m_roundedQuadLeft);
            m_changePaletteLoaderLeft.gameObject.SetActive(false);


            // Both loaders are children of the main camera at depth Z = 4, so Camera.main must
            // exist when this constructor runs.
            Camera cam = Camera.main;
            float Z = 4;
            m_changePaletteLoaderRight.transform.SetParentAndReset(cam.transform);
            m_changePaletteLoaderLeft.transform.SetParentAndReset(cam.transform);

           // Each loader is as tall as the camera area at that depth, as reported by
           // GetAreaSizeWRONG.
           float roundedQuadHeight = CameraUtils.GetAreaSizeWRONG(cam, Z).y;
            m_roundedQuadRight.height = roundedQuadHeight;
            m_roundedQuadLeft.height = roundedQuadHeight;

            defaultLoaderRadius = m_roundedQuadRight.height * 50;
            goalLoaderRadius = m_roundedQuadRight.height * 2;

            m_roundedQuadRight.leftSideRadius = defaultLoaderRadius;
            m_roundedQuadLeft.rightSideRadius = defaultLoaderRadius;

            // Takes the screen point at the right edge and vertical middle, converted at distance
            // Z minus the camera z. The left loader uses the same point mirrored across world x =
            // 0.
            Vector3 pos = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth, cam.pixelHeight * 0.5f, Z - cam.transform.position.z));

            m_changePaletteLoaderRight.transform.position = pos;
            m_changePaletteLoaderLeft.transform.position = new Vector3(-pos.x, pos.y, pos.z);

            // Each hide sequence interpolates its loader's inner side radius with OutQuad easing
            // and then deactivates that loader.
            ActionList rightLoaderAction = new ActionList();
            rightLoaderAction.Add(new QuadCircledContour.SideRadiusInterpolation(m_roundedQuadRight, QuadCircledContour.Side.Left, 0.0f, 0.2f, Ease.OutQuad));
            rightLoaderAction.Add(new ActivateGameObject(m_changePaletteLoaderRight.gameObject, false));


            ActionList leftLoaderAction = new ActionList();
            leftLoaderAction.Add(new QuadCircledContour.SideRadiusInterpolation(m_roundedQuadLeft, QuadCircledContour.Side.Right, 0.0f, 0.2f, Ease.OutQuad));
            leftLoaderAction.Add(new ActivateGameObject(m_changePaletteLoaderLeft.gameObject, false));

            m_hideLoaders = new ActionParallelList();
            m_hideLoaders.Add(rightLoaderAction);
            m_hideLoaders.Add(leftLoaderAction);

        }

        public static void Create()
        {
            // Builds the instance only once; later calls keep the first one.
            if (ms_instance == null)
                ms_instance = new ChangePaletteHelper();
        }

        public static ChangePaletteHelper Get()
        {
            // Returns null until Create has run.
            return ms_instance;
        }

        public void Reset()
        {
            // Direct mode starts on the immediate path and Loader mode starts on the gauge path.
            allowInmediateChange = mode == Mode.Direct;
            // Each loader takes the background of the palette it requests: the left loader
            // requests next and the right loader requests previous.
            m_changePaletteLoaderLeft.color = StyleManager.Get().GetNextAvailablePalette().background;
            m_changePaletteLoaderRight.color = StyleManager.Get().GetPreviousAvailablePalette().background;
            m_roundedQuadRight.leftSideRadius = defaultLoaderRadius;
            m_roundedQuadLeft.rightSideRadius = defaultLoaderRadius;
            nextPalleteTimePressed = 0;
            previousPalleteTimePressed = 0;
        }

        /// <summary>
        /// Advances one gauge by a frame. It copies the side's fields into locals, updates them and
        /// writes them back at the end, so the fields carry the result to the next frame. The right
        /// side reads the ChangePaletteLeft button and the previous time; the left side reads
        /// ChangePaletteRight and the next time.
        /// </summary>
        void UpdateSideLoad(Horizontal side)
        {
            string input;
            QuadCircledContour quad;
            Shape loader;
            bool hasToReachMinimumPoint;
            float palleteTimePressed;
            if (side== Horizontal.Right)
            {
                input = "ChangePaletteLeft";
                quad = m_roundedQuadRight;
                loader = m_changePaletteLoaderRight;
                hasToReachMinimumPoint = hasToReachMinimumPointRight;
                palleteTimePressed = previousPalleteTimePressed;
            }
            else
            {
                input = "ChangePaletteRight";
                quad = m_roundedQuadLeft;
                loader = m_changePaletteLoaderLeft;
                hasToReachMinimumPoint = hasToReachMinimumPointLeft;
                palleteTimePressed = nextPalleteTimePressed;
            }

            // MenuInput.GetButton returns -1 when the button is not held.
            bool isPressed = MenuInput.GetButton(input) != -1;
            // While the button is held, or while a tap is still being played out, time grows by
            // the frame time and the loader is shown.
            if (isPressed || hasToReachMinimumPoint)
            {
                palleteTimePressed += Time.deltaTime;
                hasToReachMinimumPoint = true;
                if (!loader.gameObject.activeSelf)
                    loader.gameObject.SetActive(true);
                // The tap lock is released only once the button is up and the time has reached
                // minumunTime; this frame's time is still added.
                if (!isPressed && palleteTimePressed >= minumunTime)
                    hasToReachMinimumPoint = false;
            }
            else
            {
                hasToReachMinimumPoint = false;
                // Decay scales by 0.88 per 1/60 s of frame time, so the value shrinks at any
                // frame rate.
                palleteTimePressed *= Mathf.Pow(0.88f, Time.deltaTime * 60f);
            }

            // The multiplicative decay never reaches zero by itself, so below 0.005 the time snaps
            // to zero and the loader is hidden. For example, 0.45 s decaying at 60 fps falls under
            // 0.005 after 36 frames.
            if (palleteTimePressed < 0.005f)
            {
                palleteTimePressed = 0.0f;
                loader.gameObject.SetActive(false);
            }

            // Mathf.Lerp clamps its fraction to [0, 1], so the radius never goes past
            // goalLoaderRadius. With a height of 10, a fraction of 0.5 gives 500 + (20 - 500) *
            // 0.5 = 260.
            float radiusValue = Easings.OutCubic(palleteTimePressed / timeGoal);
            if (side == Horizontal.Right)
            {
                quad.leftSideRadius = Mathf.Lerp(defaultLoaderRadius, goalLoaderRadius, radiusValue);
                hasToReachMinimumPointRight = hasToReachMinimumPoint;
                previousPalleteTimePressed = palleteTimePressed;
            }
            else
            {
                quad.rightSideRadius = Mathf.Lerp(defaultLoaderRadius, goalLoaderRadius, radiusValue);
                hasToReachMinimumPointLeft = hasToReachMinimumPoint;
                nextPalleteTimePressed = palleteTimePressed;
            }
            quad.SetNeedToUpdate(true);
            
        }

        /// <summary>
        /// The gauge path runs unless immediate changes are already allowed or the distribution is
        /// SurvivalDemo; otherwise the immediate path runs.
        /// </summary>
        public void Update()
        {
            ChangeColorPaletteAction cpAction = ChangeColorPaletteAction.Get();
            if (!allowInmediateChange && Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo)
            {
                UpdateSideLoad(Horizontal.Left);
                UpdateSideLoad(Horizontal.Right);

                
                // A gauge counts as filled once its radius has come down to the goal. The two
                // checks are separate, so both sides can queue a request in the same frame. After
                // either fires, allowInmediateChange keeps the gauges off until Reset runs.
                if (m_roundedQuadRight.leftSideRadius <= goalLoaderRadius)
                {
                    allowInmediateChange = true;
                    previousPalleteTimePressed = 0;
                    var menuAction = GameMenu.GetMenuAction();
                    // In coop, the chosen palette is also recorded on the menu action.
                    if (Game.Get().GetMode() == Game.Mode.Coop)
                    {
                        // The right gauge queues and stores the previous palette, and the left
                        // gauge below does the same with the next one. The immediate branch pairs
                        // next with next and previous with previous.
                        menuAction.lastSelectedPalette = StyleManager.Get().GetPreviousAvailablePalette();
                        menuAction.changedPaletteInWavesWorld = true;
                    }
                    cpAction.AddChangeRequestPrevious();

                    GameStats.OnHitPaletteChange(Horizontal.Right);
                }

                if (m_roundedQuadLeft.rightSideRadius <= goalLoaderRadius)
                {
                    allowInmediateChange = true;
                    nextPalleteTimePressed = 0;
                    var menuAction = GameMenu.GetMenuAction();
                    if (Game.Get().GetMode() == Game.Mode.Coop)
                    {
                        menuAction.lastSelectedPalette = StyleManager.Get().GetNextAvailablePalette();
                        menuAction.changedPaletteInWavesWorld = true;
                    }
                    cpAction.AddChangeRequestNext();

                    GameStats.OnHitPaletteChange(Horizontal.Left);
                }
            }
            else
            {
                // Grows the radius back towards the default by a factor of 1.4 per 1/60 s of frame
                // time, so it grows at any frame rate.
                float desiredRightRadius = m_roundedQuadRight.leftSideRadius * Mathf.Pow(1.4f, Time.deltaTime * 60f);
                // The radius is capped at defaultLoaderRadius, and the exact equality check below
                // hides the loader once the cap is hit. Starting from a goal of 20 with a default
                // of 500, growth of 1.4 per frame at 60 fps reaches the cap in 10 frames.
                m_roundedQuadRight.leftSideRadius =  Mathf.Min(desiredRightRadius, defaultLoaderRadius);
                if (m_roundedQuadRight.leftSideRadius == defaultLoaderRadius)
                    m_changePaletteLoaderRight.gameObject.SetActive(false);

                float desiredLeftRadius = m_roundedQuadLeft.rightSideRadius * Mathf.Pow(1.4f, Time.deltaTime * 60f);
                m_roundedQuadLeft.rightSideRadius = Mathf.Min(desiredLeftRadius, defaultLoaderRadius);
                if (m_roundedQuadLeft.rightSideRadius == defaultLoaderRadius)
                    m_changePaletteLoaderLeft.gameObject.SetActive(false);

                // Only one press is handled per frame, with ChangePaletteRight checked first. No
                // press is handled while a palette change is still active, and GetButtonDown
                // returns -1 when nothing was pressed.
                if (MenuInput.GetButtonDown("ChangePaletteRight") != -1 && !cpAction.IsActive())
                {
                    var menuAction = GameMenu.GetMenuAction();
                    if (Game.Get().GetMode() == Game.Mode.Coop)
                    {
                        menuAction.lastSelectedPalette = StyleManager.Get().GetNextAvailablePalette();
                        menuAction.changedPaletteInWavesWorld = true;
                    }
                    cpAction.AddChangeRequestNext();

                    GameStats.OnHitPaletteChange(Horizontal.Right);
                }
                else if (MenuInput.GetButtonDown("ChangePaletteLeft") != -1 && !cpAction.IsActive())
                {
                    var menuAction = GameMenu.GetMenuAction();
                    if (Game.Get().GetMode() == Game.Mode.Coop )
                    {
                        menuAction.lastSelectedPalette = StyleManager.Get().GetPreviousAvailablePalette();
                        menuAction.changedPaletteInWavesWorld = true;
                    }
                    cpAction.AddChangeRequestPrevious();

                    GameStats.OnHitPaletteChange(Horizontal.Left);
                }
            }
        }

        /// <summary>
        /// Returns the same shared action on every call.
        /// </summary>
        public Action GetHideLoadersAction()
        {
            return m_hideLoaders;
        }
    }
}
