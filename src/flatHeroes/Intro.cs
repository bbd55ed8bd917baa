/*
 * Builds the game's opening as one timed action sequence, run as a singleton: an intro animation,
 * the title screen that waits for a start press, then the move into the menu or player selection.
 * Create makes the one instance, and the private constructor wires every step up front. Each
 * nested step class is a lemon action whose constructor or OnStart queues its own child actions
 * with delays. Those actions move transforms, switch camera clear flags and set shader globals.
 * The publishing distribution and content values pick the title label, the screen layout tweaks
 * and which steps follow the title screen. Objects the steps create are destroyed by the step
 * itself or by the shared destroyIntroObjects list.
 */
using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using lemon;
using lemon.flat;

namespace flatHeroes
{


/// <summary>
/// Runs the steps added in the private constructor one after another, in order. Other code reaches
/// the single instance through Get once Create has run.
/// </summary>
public class Intro : lemon.ActionList
{
    /// <summary>
    /// Returns null until Create has run. ShowStartScreenAction.OnStart uses this to reach
    /// destroyIntroObjects, so that step needs the instance to exist by the time it starts.
    /// </summary>
    public static Intro Get()
    {
        return ms_instance;
    }

    /// <summary>
    /// Later calls do nothing while an instance exists, so the whole sequence is built only once.
    /// The instance is assigned only after the constructor returns, so anything that calls Get must
    /// run later than construction, for example in a step's OnStart.
    /// </summary>
    public static void Create()
    {
        if(ms_instance == null)
        {
            ms_instance = new Intro();
            
        }
    }

    /// <summary>
    /// Dispatched at the start of ShowStartScreenAction.OnStart. Being static, a subscriber can
    /// register before the intro exists.
    /// </summary>
    public static lemon.Event onStartScreenStart = new lemon.Event();
	private static Intro ms_instance = null;

    #region Step classes
    /// <summary>
    /// Shows a logo in front of the camera, then ends with the background slide that destroys the
    /// logo. Every child is timed from construction, so Camera.main and the background fill must
    /// already exist when this is built.
    /// </summary>
    private class ShowGalroRenLogo : lemon.ActionParallelList
    {
        private lemon.flat.CalreMexLogo m_logo;
        /// <summary>
        /// Sets the length of the whole step. The logo's move, the closing wait and the start of
        /// the background slide are all derived from it.
        /// </summary>
        public float logoTime = 4.5f;
        public Color backgroundColor = Color.white;

        public ShowGalroRenLogo()
        {
            // Both positions are local to the main camera, since the logo is parented to it. The
            // logo eases from 3.53 to 4.31 units in front of the camera.
            Vector3 logoStartPos = new Vector3(0f, 0f, 3.53f);
            Vector3 logoEndPos = new Vector3(0f, 0f, 4.31f);

            m_logo = lemon.flat.CalreMexLogo.GenerateGameObject(CalreMexLogo.Version.v0);
            m_logo.transform.SetParentAndReset(Camera.main.transform);
            // Gives the logo a local position of 8 units forward. The interpolation below
            // overwrites this with its start value once it runs.
            m_logo.transform.localPosition = Vector3.forward * 8f;

            // These locals are built but are not added to this list. Only the SetCameraClearFlags,
            // SetCameraBackgroundColor, position, show, wait and delayed slide actions are queued.
            GameObject backgroundFill = BackgroundFill.Get().gameObject;
            lemon.ActionList backgroundTransitionAndDestroyLogo = new ChangeBackgroundPosAndReset(m_logo.gameObject);
            lemon.ActionParallelList backgroundActivationAndInitialBiteAction = new lemon.ActionParallelList();
            backgroundActivationAndInitialBiteAction.Add(new lemon.ActivateGameObject(backgroundFill, true));
            backgroundActivationAndInitialBiteAction.Add(backgroundTransitionAndDestroyLogo);
            Add(new lemon.SetCameraClearFlags(Camera.main, CameraClearFlags.SolidColor));
            Add(new lemon.SetCameraBackgroundColor(Camera.main, backgroundColor));

            // The move lasts logoTime - 0.2 = 4.3 s and starts at once. The logo only appears 0.2
            // s in, so the move and the visible logo both end at 4.5 s.
            Add(new lemon.PositionInterpolation(m_logo.transform, logoStartPos, logoEndPos, logoTime - 0.2f, lemon.Ease.OutCubic));
            AddWithDelay(m_logo.Show(), 0.2f);
            // Sets how long this parallel list lasts, so the next step waits the full 4.5 s.
            Add(new lemon.WaitAction(logoTime));
            // Starts the 0.4 s slide at 4.5 - 0.4 = 4.1 s, so the slide ends together with the 4.5
            // s wait.
            AddWithDelay(backgroundTransitionAndDestroyLogo, logoTime - ChangeBackgroundPosAndReset.bringBackgroundTime);
        }
    }

    /// <summary>
    /// Slides the background fill up into view, then returns the camera flags and the fill's
    /// position to what they were when this action was built. Used both after the logo and, with no
    /// object to destroy, as the opening step.
    /// </summary>
    private class ChangeBackgroundPosAndReset : lemon.ActionList
    {
        /// <summary>
        /// Static so that ShowGalroRenLogo can time the start of the slide before it builds the
        /// instance.
        /// </summary>
        public static float bringBackgroundTime = 0.4f;

        public ChangeBackgroundPosAndReset() : this(null)
        {
        }
        public ChangeBackgroundPosAndReset(GameObject objectToDestroy)
        {
            // Read at construction, not when the action runs. The position restored at the end is
            // wherever the fill was when this object was made.
            GameObject backgroundFill = BackgroundFill.Get().gameObject;

            Vector3 backgroundStartPos = backgroundFill.transform.localPosition;
            // Rises 1.09 units in y, from -40.55 to -39.46, at a fixed z of 2. It starts from this
            // point and not from the fill's current position.
            Vector3 backgroundBiteStartPos = new Vector3(0f, -40.55f, 2f);

            Vector3 backgroundInStagePos = new Vector3(0f, -39.46f, 2f);

            // Clear flags are also read at construction. A change made by an earlier step, such as
            // the SolidColor set in ShowGalroRenLogo, is undone when line 89 restores this value.
            CameraClearFlags initialClearType = Camera.main.clearFlags;

            Add(new lemon.PositionInterpolation(backgroundFill.transform, backgroundBiteStartPos, backgroundInStagePos, bringBackgroundTime, lemon.Ease.OutQuad));
            // The parameterless constructor passes null, which skips the destroy step entirely.
            if (objectToDestroy != null) 
            {
                Add(new lemon.DestroyGameObject(objectToDestroy));
            }

            Add(new lemon.SetCameraClearFlags(Camera.main, initialClearType));
            // Runs last, right after the slide, so the fill snaps back to its captured position
            // when the step ends.
            Add(new lemon.SetPositionAction(backgroundFill.transform, backgroundStartPos, true));
        }

    }

    /// <summary>
    /// Plays the title reveal in real time: the logo animation, then a fake attack, then a ring
    /// that expands from the player and drives the shader globals. Step feeds the ring's inner edge
    /// to shaders each frame while it grows, then hides it.
    /// </summary>
    private class ShowTitleSceneAction : lemon.ActionParallelList
    {
        public ShowTitleSceneAction()
        {
            // The palette's special colour is used for the logo, the ring and, mixed with the
            // attack colour, the fade colour.
            Color titleColor = StyleManager.currentPalette.special;

            // Zeroed at construction so that shaders reading it start from a zero vector, before
            // the ring sets a real centre and size in Step.
            centerAndSizePropertyId = Shader.PropertyToID("_centerAndSize");
            Shader.SetGlobalVector(centerAndSizePropertyId, Vector4.zero);

            int fadeColor = Shader.PropertyToID("_fadeColor");
            // t = 0.4 is 40% of the way from the attack colour toward the title colour.
            Color fadeColorValue = Color.Lerp(StyleManager.currentPalette.attack, titleColor, 0.4f);
            Shader.SetGlobalColor(fadeColor, fadeColorValue);

            //instatiate things
            flatHeroesLogo = GameObject.Instantiate(GamePrefabs.Get().showLogo);

            Transform player = flatHeroesLogo.player.transform;

            

            flatHeroesLogo.color = titleColor;

            // Aims the fake attack at the logo's own player. Attack later triggers it, and OnStart
            // enables it.
            flatHeroesLogo.fakeAttack.Init(player);

            circle = GameObject.Instantiate(GamePrefabs.Get().newCirclePrefab);
            circle.Init();
            circle.numSegments = 128;

            // Equal inner and outer radii give a ring of zero thickness until Step subtracts a
            // thickness from the outer radius.
            circle.outRadius = 4f * PlayerStats.defaultScale * 1.27858f;
            circle.inRadius  = circle.outRadius;

            // The ring is parented to the player and centred on it, so its world position and
            // lossyScale follow the player.
            circle.transform.SetParentAndReset(player);
            circle.material = new Material(lemon.ShaderUtils.diffuse);
            circle.color = titleColor;

            // Grows the outer radius to 16 times its start over explosionAureaTime (1.2 s). Step
            // reads this action's state to work out the thickness and to detect the end.
            m_outRadiusInterpolation = new lemon.flat.NewCircle.OutRadiusInterpolation(circle, circle.outRadius * 16f, explosionAureaTime, lemon.Ease.Explosion);

            //build sequence!
            float currentTime = 0f;

            // Timeline: clear flags at 0 s, logo animator bool at 0.44 s, attack at 1.64 s, ring
            // growth and the 140 s wait at 1.84 s.
            Add(new lemon.SetCameraClearFlags(Camera.main, CameraClearFlags.SolidColor));

            currentTime += 0.44f;
            AddWithDelay(new lemon.AnimatorSetBoolAction(flatHeroesLogo.introAnimator, "showLogo", true), currentTime);
            currentTime += 1.20f;


            AddWithDelay(new lemon.DelegateAction(Attack), currentTime);
            currentTime += 0.2f;

            AddWithDelay(m_outRadiusInterpolation, currentTime);

            // Starts with the ring growth and keeps this parallel list running for 140 s after it.
            AddWithDelay(new lemon.WaitAction(140f), currentTime);

            // The timing follows real time rather than scaled game time.
            timeMode = lemon.TimeMode.Real;
        }



        /// <summary>
        /// Music and the attack are started only when the step runs, not at construction, so
        /// building the intro early does not play sound.
        /// </summary>
        protected override void OnStart()
        {
            MusicManager.Get().Play();
            MusicManager.Get().ActivateSongLayerSolo(SongLayer.Type.Intro0);

            flatHeroesLogo.fakeAttack.enabled = true;

            base.OnStart();
        }

        private void Attack()
        {
            flatHeroesLogo.fakeAttack.TriggerAttack();
        }

        /// <summary>
        /// While the ring grows, its thickness goes from initThickness toward finalThickness as the
        /// growth progresses. Example: halfway through, 0.6 s of 1.2 s, the thickness is Lerp(0.04,
        /// finalThickness, 0.5).
        /// </summary>
        protected override lemon.ActionStatus Step()
        {
            if (m_outRadiusInterpolation.isActive)
            {
                // The inner radius is the outer radius minus the current thickness, so the band
                // stays thin while the outer edge expands.
                circle.inRadius = circle.outRadius - Mathf.Lerp(initThickness, finalThickness, m_outRadiusInterpolation.accumTime / explosionAureaTime);
                Vector3 pos = circle.transform.position;
                // Packs the centre in world xyz and the inner radius scaled to world units by
                // lossyScale.x into one vector, which shaders read through the _centerAndSize
                // global.
                Vector4 posSize = new Vector4(pos.x, pos.y, pos.z, circle.inRadius * circle.transform.lossyScale.x);
                Shader.SetGlobalVector(centerAndSizePropertyId, posSize);

            }
            else
            {
                // Runs once after the growth ends (its value holds the start until then and is left
                // at the end): the circle is hidden and the title switches back to its normal
                // shader, and activeSelf keeps this from repeating.
                if (circle.gameObject.activeSelf && m_outRadiusInterpolation.val == m_outRadiusInterpolation.end)
                {
                    circle.gameObject.SetActive(false);

                    flatHeroesLogo.SetTitleNormalShader();
                }
            }

            // The status returned by base.Step is discarded and Started is returned instead.
            base.Step();
            return lemon.ActionStatus.Started;
        }

        protected override void OnFinish()
        {
            base.OnFinish();
        }

        //my stuff-----

        float finalThickness;
        FlatHeroesTitle titleLogo;

        lemon.flat.NewCircle circle;

        FlatHeroesLogo flatHeroesLogo;

        /// <summary>
        /// Ring thickness in local radius units at the moment the growth begins.
        /// </summary>
        float initThickness = 0.04f;

        /// <summary>
        /// Sets the duration of the ring growth. It also divides accumTime in Step to turn elapsed
        /// time into a 0 to 1 progress.
        /// </summary>
        float explosionAureaTime = 1.2f;
        Vector3 logoOffset = new Vector3(-2.11f, 0.01f, 0f);

        lemon.flat.NewCircle.OutRadiusInterpolation m_outRadiusInterpolation;

        /// <summary>
        /// The property id is cached at construction so that Step can set the vector every frame
        /// without looking the name up again.
        /// </summary>
        int centerAndSizePropertyId;
    }



    /// <summary>
    /// Shows three name labels under three icons in a wave, then drifts them all upward. Everything
    /// is built in OnStart from the camera's pixel size at that moment, and OnFinish destroys it
    /// all.
    /// </summary>
    private class ShowInitCreditsAction : lemon.ActionList
    {
        public ShowInitCreditsAction()
        {
            // Loaded once, at construction. OnStart clones it three times.
            m_textPrefab = Resources.Load("simple3DTextLight", typeof(TextMesh)) as TextMesh;
        }

        protected override void OnStart()
        {
            Color targetColor = StyleManager.Get().GetSpecialColor();
            // The labels start fully transparent and are faded to the opaque colour by the colour
            // interpolations below.
            Color targetColorZeroAlpha = new Color(targetColor.r, targetColor.g, targetColor.b, 0f);
            float offsetHorizontal = 0.36f;
            float heightDivision = 0.58f;

            float iconRadii = 0.35f;

            Vector3 iconAncherOffset = Vector3.down * 0.32f;
            Vector3 textAncherOffset = new Vector3(0f, -0.08f, 0f);

            Vector3 staggerOffset = new Vector3(0f, 2f, 0f);

            // Labels are spawned 1000 units away on every axis so they stay out of view until
            // their position interpolations move them under the icons.
            Vector3 currentOutPos = Vector3.one * 1000f;

            float intervalTime = 0.5f;
            lemon.Ease positionEase = lemon.Ease.OutCubic;

            //start music!
            MusicManager.Get().Play();
            MusicManager.Get().ActivateSongLayerSolo(SongLayer.Type.Intro0);

            // The arrays, the slots and the three icons below all assume exactly three entries.
            int numRefPeople = 3;

            m_awesomeGuys = new TextMesh[numRefPeople];

            m_awesomeGuys[0] = (TextMesh)GameObject.Instantiate(m_textPrefab, currentOutPos, Quaternion.identity);
            m_awesomeGuys[0].text = "@RalneVio";
            m_awesomeGuys[0].color = targetColorZeroAlpha;
            m_awesomeGuys[0].transform.localScale = Vector3.one * 0.016f;

            m_awesomeGuys[1] = (TextMesh)GameObject.Instantiate(m_textPrefab, currentOutPos, Quaternion.identity);
            m_awesomeGuys[1].text = "@EldeVia";
            m_awesomeGuys[1].color = targetColorZeroAlpha;
            m_awesomeGuys[1].transform.localScale = Vector3.one * 0.016f;

            m_awesomeGuys[2] = (TextMesh)GameObject.Instantiate(m_textPrefab, currentOutPos, Quaternion.identity);
            m_awesomeGuys[2].text = "@Valrivel";
            m_awesomeGuys[2].color = targetColorZeroAlpha;
            m_awesomeGuys[2].transform.localScale = Vector3.one * 0.016f;

            float w = Camera.main.pixelWidth;
            float h = Camera.main.pixelHeight;
            float horizontalMargin = w * 0.04f;
            // Splits the width left after the two 4% margins into numRefPeople + 1 slots, and puts
            // an icon at the border after each of the first three slots. At 1920 px: margin 76.8,
            // slot 441.6, so x = 518.4, 960 and 1401.6, which centres the middle icon.
            float wPerSlot = (w - horizontalMargin * 2f) / (numRefPeople + 1);

            m_ralneVioIcon = RalneVioIcon.GenerateGameObject();
            // The icons are placed 4.5 world units in front of the camera, at 58% of the screen
            // height.
            m_ralneVioIcon.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(w * offsetHorizontal, h * heightDivision, 4.5f));
            m_ralneVioIcon.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(horizontalMargin + wPerSlot, h * heightDivision, 4.5f));
            m_ralneVioIcon.transform.localScale = Vector3.one * iconRadii * 1.14f;

            m_eldeViaIcon = EldeViaIcon.GenerateGameObject(EldeViaIcon.Version.v1);
            m_eldeViaIcon.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(w - w * offsetHorizontal, h * heightDivision, 4.5f));
            m_eldeViaIcon.transform.position = Camera.main.ScreenToWorldPoint(new Vector3( horizontalMargin+ wPerSlot*2f, h * heightDivision, 4.5f));
            m_eldeViaIcon.transform.localScale = Vector3.one * iconRadii * 1.04f;

            m_valrivelIcon = ValrivelIcon.GenerateGameObject(ValrivelIcon.Version.v1);
            m_valrivelIcon.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(horizontalMargin + wPerSlot * 3f, h * heightDivision, 4.5f));
            m_valrivelIcon.transform.localScale = Vector3.one * iconRadii * 1.08f;

            // Each label eases from 0.40 below its icon's centre to 0.32 below, the sum of both
            // offsets and then the icon offset alone. So it rises 0.08 while it fades in.
            Vector3 iconStartAnchorPos = m_ralneVioIcon.transform.position + textAncherOffset + iconAncherOffset;
            Vector3 iconStartAnchorPos2 = m_eldeViaIcon.transform.position + textAncherOffset + iconAncherOffset;
            Vector3 iconStartAnchorPos3 = m_valrivelIcon.transform.position + textAncherOffset + iconAncherOffset;


            Vector3 iconEndAnchorPos = m_ralneVioIcon.transform.position + iconAncherOffset;
            Vector3 iconEndAnchorPos2 = m_eldeViaIcon.transform.position + iconAncherOffset;
            Vector3 iconEndAnchorPos3 = m_valrivelIcon.transform.position + iconAncherOffset;

            lemon.PositionInterpolation[] positionInterpolation = new lemon.PositionInterpolation[numRefPeople];


            positionInterpolation[0] = new lemon.PositionInterpolation(m_awesomeGuys[0].transform, iconStartAnchorPos, iconEndAnchorPos, intervalTime, positionEase);
            positionInterpolation[1] = new lemon.PositionInterpolation(m_awesomeGuys[1].transform, iconStartAnchorPos2, iconEndAnchorPos2, intervalTime, positionEase);
            positionInterpolation[2] = new lemon.PositionInterpolation(m_awesomeGuys[2].transform, iconStartAnchorPos3, iconEndAnchorPos3, intervalTime, positionEase);


            lemon.WaitAction inBetweenWait = new lemon.WaitAction(0.8f);

            lemon.Ease staggerEase = lemon.Ease.InQuad;

            // The icons lift after 0.038 s and the labels after 0.088 s. Each moves 2 units up
            // over 0.5 s with an InQuad ease, so the labels trail their icons slightly.
            float delayToStagger = 0.0080f;
            lemon.ActionParallelList staggerAction = new lemon.ActionParallelList();
            staggerAction.AddWithDelay(new lemon.PositionInterpolation(m_ralneVioIcon.transform, m_ralneVioIcon.transform.position, m_ralneVioIcon.transform.position + staggerOffset, 0.5f, staggerEase), 0.030f + delayToStagger);
            staggerAction.AddWithDelay(new lemon.PositionInterpolation(m_eldeViaIcon.transform, m_eldeViaIcon.transform.position, m_eldeViaIcon.transform.position + staggerOffset, 0.5f, staggerEase), 0.03f + delayToStagger);
            staggerAction.AddWithDelay(new lemon.PositionInterpolation(m_valrivelIcon.transform, m_valrivelIcon.transform.position, m_valrivelIcon.transform.position + staggerOffset, 0.5f, staggerEase), 0.03f + delayToStagger);

            staggerAction.AddWithDelay(new lemon.PositionInterpolation(m_awesomeGuys[0].transform, iconEndAnchorPos, iconEndAnchorPos + staggerOffset, 0.5f, staggerEase), 0.08f + delayToStagger);
            staggerAction.AddWithDelay(new lemon.PositionInterpolation(m_awesomeGuys[1].transform, iconEndAnchorPos2, iconEndAnchorPos2 + staggerOffset, 0.5f, staggerEase), 0.08f + delayToStagger);
            staggerAction.AddWithDelay(new lemon.PositionInterpolation(m_awesomeGuys[2].transform, iconEndAnchorPos3, iconEndAnchorPos3 + staggerOffset, 0.5f, staggerEase), 0.08f + delayToStagger);

            lemon.ActionParallelList animationWaveAction = new lemon.ActionParallelList();
                        
            // The delays add up into a stagger. Without the splash screen: icon 1 at 0.04 s, label
            // 1 at 0.44 s, icon 2 at 0.74 s, label 2 at 1.14 s, icon 3 at 1.44 s, label 3 at 1.84
            // s. With it, a colour swap takes 0.04 s and everything after it moves 0.3 s later.
            float animIntervalTime = 0.04f;
            if(Game.Get().unitySplashScreenActive)
            {
                SwapBackgroundColor colorSwap = new SwapBackgroundColor();
                colorSwap.paletteA = null;
                colorSwap.paletteB = StyleManager.currentPalette;

                animationWaveAction.Add(new lemon.DelayedAction(colorSwap, animIntervalTime));
                animIntervalTime += 0.300f;
            }

            animationWaveAction.Add(new lemon.DelayedAction(m_ralneVioIcon.Show(), animIntervalTime));
            animIntervalTime += 0.400f;

            animationWaveAction.Add(new lemon.DelayedAction(positionInterpolation[0], animIntervalTime));
            animationWaveAction.Add(new lemon.DelayedAction(new lemon.TextMeshColorInterpolation(m_awesomeGuys[0], targetColorZeroAlpha, targetColor, intervalTime, positionEase), animIntervalTime));
            animIntervalTime += 0.300f;

            animationWaveAction.Add(new lemon.DelayedAction(m_eldeViaIcon.Show(), animIntervalTime));
            animIntervalTime += 0.400f;
            animationWaveAction.Add(new lemon.DelayedAction(positionInterpolation[1], animIntervalTime));
            animationWaveAction.Add(new lemon.DelayedAction(new lemon.TextMeshColorInterpolation(m_awesomeGuys[1], targetColorZeroAlpha, targetColor, intervalTime, positionEase), animIntervalTime));
            animIntervalTime += 0.300f;

            animationWaveAction.Add(new lemon.DelayedAction(m_valrivelIcon.Show(), animIntervalTime));
            animIntervalTime += 0.400f;
            animationWaveAction.Add(new lemon.DelayedAction(positionInterpolation[2], animIntervalTime));
            animationWaveAction.Add(new lemon.DelayedAction(new lemon.TextMeshColorInterpolation(m_awesomeGuys[2], targetColorZeroAlpha, targetColor, intervalTime, positionEase), animIntervalTime));

            animIntervalTime += 0.400f;
            
        

            // The wave, a 0.8 s pause and the upward drift run one after another, since this is a
            // sequential list.
            Add(animationWaveAction);
            Add(inBetweenWait);
            Add(staggerAction);

            Add(new lemon.SetCameraClearFlags(Camera.main, CameraClearFlags.SolidColor));

            // Called after the Add calls, so the children queued in this method are in place when
            // the base start runs.
            base.OnStart();
        }

        /// <summary>
        /// The icons and labels exist only from OnStart on, so this relies on OnStart having run
        /// before the step finishes.
        /// </summary>
        protected override void OnFinish()
        {
            base.OnFinish();

            GameObject.Destroy(m_ralneVioIcon.gameObject);
            GameObject.Destroy(m_eldeViaIcon.gameObject);
            GameObject.Destroy(m_valrivelIcon.gameObject);

            foreach (var obj in m_awesomeGuys)
            { 
                GameObject.Destroy(obj.gameObject);
            }
        }

        //---stuff
        TextMesh m_textPrefab;

        TextMesh[] m_awesomeGuys;

        RalneVioIcon m_ralneVioIcon;
        EldeViaIcon m_eldeViaIcon;
        ValrivelIcon m_valrivelIcon;
        
    }

    /// <summary>
    /// The title screen. It moves the title and four player squares into place, shows the start
    /// button and then, each frame, handles palette changes, the start press and the button's pulse
    /// to the music. Returning Stopped after a valid press ends the step.
    /// </summary>
    private class ShowStartScreenAction : lemon.Action
    {
        public enum Layout
        {
            Original,
            CenteredA,
            CenteredB,
            Minimal,
        }

        /// <summary>
        /// Seconds between automatic palette changes. Step pushes the next goal forward by this
        /// amount, giving goals at 5 s, 10 s and so on.
        /// </summary>
        public float timeBetweenTransition = 5f;

        /// <summary>
        /// Fixed at CenteredA and not set anywhere else in this class, so only the CenteredA branch
        /// of OnStart runs.
        /// </summary>
        Layout m_layout = Layout.CenteredA;

        public ShowStartScreenAction(FlatHeroesTitle titleLogo, PlayerStats[] playerSquares)
        {
            m_textTitle = titleLogo;
            m_playerSquares = playerSquares;

            // The field initialiser runs before this body, so the buffer gets m_numSamples (64)
            // entries.
            m_musicSamples = new float[m_numSamples];

            // The hint text exists only for the SurvivalDemo distribution. Every later use of it
            // sits behind the same check, or inside a handler subscribed only under it.
            if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
                m_pressAButtonText = TextObject.GenerateObject(FontType.OpenSansLight);
        }

        protected override void OnStart()
        {
            Intro.onStartScreenStart.Dispatch();

            Camera cam = Camera.main;
            float w = cam.pixelWidth;
            float h = cam.pixelHeight;

            float talkingHeadInTime = 0.5f;
            Vector3 titleMovementOffset = Vector3.down * (1f);
            Vector3 startPosTextOffset = Vector3.up * 0f;
            Vector3[] startPositions = new Vector3[4];

            m_textTitle.gameObject.SetActive(true); // Usually this title is hidden, so we need to activate it.
            // Built with a placeholder end of zero and told to start from the title's current
            // position. Its end is set further down, once the layout has picked the text position.
            lemon.PositionInterpolation tilteInPosInterpolation = new lemon.PositionInterpolation(m_textTitle.transform, startPosTextOffset, talkingHeadInTime, lemon.Ease.OutCubic);
            tilteInPosInterpolation.useCurrentValueAsStart = true;

            // Registers the title's two-sided mesh so that palette changes recolour it too.
            ChangeColorPaletteAction.Get().AddTwoSided(m_textTitle.winnerSquare.sidedMesh);

            lemon.ActionParallelList introStep = new lemon.ActionParallelList();

            introStep.Add(tilteInPosInterpolation);

            switch(m_layout)
            {
                case Layout.Original:
                {
                    titleMovementOffset = Vector3.down * (1f);

                    float horizontalMargin = 0.2f;

                    Vector3 startPos = cam.ScreenToWorldPoint(new Vector3(horizontalMargin*w, 0.30f * h, 2.5f));
                    Vector3 endPos = cam.ScreenToWorldPoint(new Vector3( (1f-horizontalMargin) * w, 0.30f * h, 2.5f));

                    for (int i = 0; i < 4; i++)
                    {
                        startPositions[i] = Vector3.Lerp(startPos, endPos, 1f * i / 3f);
                        m_playerSquares[i].transform.position = startPositions[i];
                        m_playerSquares[i].SetColor(StyleManager.Get().GetPlayerColour(i));

                    }

                    float titlePressOffsetX = m_playerSquares[0].transform.position.x + 0.334f;
                    Vector3 titlePressOffsetPos = Camera.main.ScreenToWorldPoint(new Vector3(0f, 0.75f * Screen.height, 2.5f));

                    startPosTextOffset = new Vector3(titlePressOffsetX, titlePressOffsetPos.y, titlePressOffsetPos.z);

                    lemon.PositionInterpolation[] staggeredIn = new lemon.PositionInterpolation[4];
                    for (int i = 0; i < 4; i++)
                    {
                        m_playerSquares[i].SetColor(StyleManager.Get().GetPlayerColour(i));

                        Vector3 startSquarePos = startPositions[i] + titleMovementOffset;
                        m_playerSquares[i].transform.position = startSquarePos;

                        introStep.Add(new lemon.DelayedAction(staggeredIn[i], 0.08f * i + 0.10f));
                    }
                    break;
                }

                case Layout.CenteredA:
                {
                    // The title and the squares start 3 units below their targets and rise into
                    // place.
                    titleMovementOffset = Vector3.down * (3f);

                    float verticalOffset = 0.07502569f;

                    if (Publishing.Get().content == Publishing.Content.DaDemo)
                        verticalOffset = 0.04f;

                    // Lerp with i / 3 spaces the four squares evenly: x = -0.950, -0.317, 0.317,
                    // 0.950, about 0.633 apart.
                    Vector3 startPos = new Vector3(-0.9497769f, verticalOffset, -9f);
                    Vector3 endPos = new Vector3(0.9497769f, verticalOffset, -9f);

                    for (int i = 0; i < 4; i++)
                    {
                        startPositions[i] = Vector3.Lerp(startPos, endPos, 1f * i / 3f);
                        m_playerSquares[i].transform.position = startPositions[i];
                    }

                    // The title's target is the screen centre at 64% of the height, 3.2 units
                    // deep. DaDemo raises this to 65.8% and SurvivalDemo to 67%.
                    Vector3 titlePressOffsetPos = cam.ScreenToWorldPoint(new Vector3(0.5f * w, 0.64f * h, 3.2f));
                    if (Publishing.Get().content == Publishing.Content.DaDemo)
                        titlePressOffsetPos = cam.ScreenToWorldPoint(new Vector3(0.5f * w, 0.658f * h, 3.2f));
                    else if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
                        titlePressOffsetPos = cam.ScreenToWorldPoint(new Vector3(0.5f * w, 0.670f * h, 3.2f));

                    startPosTextOffset = titlePressOffsetPos;

                    //Selection squares
                    for (int i = 0; i < 4; i++)
                    {
                        m_playerSquares[i].SetColor(StyleManager.Get().GetPlayerColour(i));

                        Vector3 startSquarePos = startPositions[i] + titleMovementOffset;
                        m_playerSquares[i].transform.position = startSquarePos;
                        // Each square rises over 0.5 × 1.4 = 0.7 s with a slight overshoot. The
                        // starts are staggered at 0.15, 0.19, 0.23 and 0.27 s.
                        lemon.Action staggeredIn = new lemon.PositionInterpolation(m_playerSquares[i].transform, startSquarePos, startPositions[i], talkingHeadInTime * 1.4f, lemon.Ease.OutBackSuperSuperLight);

                        introStep.Add(new lemon.DelayedAction(staggeredIn, 0.04f * i + 0.15f));
                    }

                    break;
                }
                case Layout.CenteredB:
                {
                    titleMovementOffset = Vector3.down * (4f);

                    Vector3 startPos = new Vector3(-0.9497769f, 0.07502569f, -9f);
                    Vector3 endPos = new Vector3(0.9497769f, 0.07502569f, -9f);

                    for (int i = 0; i < 4; i++)
                    {
                        startPositions[i] = Vector3.Lerp(startPos, endPos, 1f * i / 3f);
                        m_playerSquares[i].transform.position = startPositions[i];
                    }

                    Vector3 titlePressOffsetPos = cam.ScreenToWorldPoint(new Vector3(0.5f * w, 0.64f * h, 3.2f));

                    startPosTextOffset = titlePressOffsetPos;

                    //Selection squares
                    for (int i = 0; i < 4; i++)
                    {
                        m_playerSquares[i].SetColor(StyleManager.Get().GetPlayerColour(i));

                        Vector3 startSquarePos = startPositions[i] + titleMovementOffset;
                        m_playerSquares[i].transform.position = startSquarePos;
                        // Same pattern as CenteredA but with a 4-unit drop, a 0.6 s rise and no
                        // publishing-specific offsets.
                        lemon.Action staggeredIn = new lemon.PositionInterpolation(m_playerSquares[i].transform, startSquarePos, startPositions[i], talkingHeadInTime * 1.2f, lemon.Ease.OutBackSuperSuperLight);

                        introStep.Add(new lemon.DelayedAction(staggeredIn, 0.04f * i + 0.15f));
                    }

                    break;
                }

                case Layout.Minimal:
                {
                    titleMovementOffset = Vector3.down * (3f);

                    // Puts the squares in a row from x 0.54 to 2.20 at fixed world coordinates,
                    // rather than ones derived from the screen.
                    Vector3 startPos = new Vector3(0.54f, 0.3f,  -8.68f);
                    Vector3 endPos = new Vector3(2.20f, 0.30f, -8.68f);

                    for (int i = 0; i < 4; i++)
                    {
                        startPositions[i] = Vector3.Lerp(startPos, endPos, 1f * i / 3f);
                        m_playerSquares[i].transform.position = startPositions[i];
                    }

                    startPosTextOffset = new Vector3(-0.409f, 0.136f, -12.8f);

                    //Selection squares
                    for (int i = 0; i < 4; i++)
                    {
                        m_playerSquares[i].SetColor(StyleManager.Get().GetPlayerColour(i));

                        Vector3 startSquarePos = startPositions[i] + titleMovementOffset;
                        m_playerSquares[i].transform.position = startSquarePos;
                        lemon.Action staggeredIn = new lemon.PositionInterpolation(m_playerSquares[i].transform, startSquarePos, startPositions[i], talkingHeadInTime * 1.4f, lemon.Ease.OutBackSuperSuperLight);

                        introStep.Add(new lemon.DelayedAction(staggeredIn, 0.04f * i + 0.15f));
                    }

                    break;
                }
            }

            // Expands the title's text label once the title has settled: after 0.76 s for DaDemo,
            // or 0.8 + 0.7 × 0.85 = 1.395 s for SurvivalDemo.
            if(Publishing.Get().content == Publishing.Content.DaDemo) 
            {
                introStep.AddWithDelay(m_textTitle.textLabel.SetState(MenuLabel.State.Expanded), 0.76f);
            }
            else if(Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo) 
            {
                float animDuration = 0.7f;

                introStep.AddWithDelay(m_textTitle.textLabel.SetState(MenuLabel.State.Expanded), 0.8f + animDuration*0.85f);
            }

            
            // The title starts at its target plus the layout's downward offset, and the
            // interpolation's end is set to the target. In CenteredA the title therefore rises 3
            // units over 0.5 s.
            m_textTitle.transform.position = startPosTextOffset + titleMovementOffset;
            tilteInPosInterpolation.end = startPosTextOffset;

            Color buttonColor = StyleManager.Get().GetSpecialColor();
            m_startButton = ButtonIcon.Get(lemon.GamePad.Xbox360Button.A, "__", "Select");
            m_startButton.useReactColor = true;
            // Only x and y are kept. The button sits at mid-width, 8% up the screen, 2 units in
            // front of the camera.
            Vector2 buttonPosition = new Vector3(0.5f, 0.08f);
            Vector3 buttonWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(buttonPosition.x * w, buttonPosition.y * h, 2f));
            m_startButton.transform.position = buttonWorldPosition;
            m_startButton.transform.localScale = Vector3.one * 0.04f;
            m_startButton.SetColor(buttonColor);
            m_startButton.borderSquare.numSegmentsPerCorner = 128;

        
            // Registered with both managers here and unregistered in OnFinish, so the two calls
            // must stay paired.
            InterfaceManager.Get().RegisterButton(m_startButton);
            ChangeColorPaletteAction.Get().AddButton(m_startButton);


            m_startButton.mode = ButtonIcon.Mode.Press;

            // Passes the button to the intro's shared destroy list, so it is removed with the
            // other intro objects rather than by this step.
            Intro.Get().destroyIntroObjects.Add(m_startButton.gameObject);

            
            m_gamepadMessage = PopUpMessageConnectGamepad.GenerateGameObject();

            lemon.ActionList gamepadMessageStep = new lemon.ActionList();
            gamepadMessageStep.Add(new lemon.WaitAction(1f));
            gamepadMessageStep.Add(m_gamepadMessage.Show());

            // Runs the entrance, then the optional gamepad check, then the button reveal, one
            // after another. Step waits for this sequence to finish before it accepts the start or
            // begins the music pulse.
            m_appearSequence = new lemon.ActionList();
            m_appearSequence.name = "Intro animation";
            m_appearSequence.Add(introStep);

            if (Publishing.Get().allowUseKeyboard == false)
            {
                // With keyboard play off, this shows the connect-gamepad message after 1 s when no
                // controller is connected. Otherwise it runs the dummy action and goes straight
                // on.
                m_appearSequence.Add(new lemon.IsAnyControllerConectedConditionalAction(lemon.Action.dummy, gamepadMessageStep));
            }

            if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
            {
                m_pressAButtonText.name = "button hint";
                if (lemon.GamePad.numGamepadsConnected > 0)
                    m_pressAButtonText.text = "press           on your gamepad";
                else
                    m_pressAButtonText.text = "press           on your keyboard";

                m_pressAButtonText.transform.position = new Vector3(-0.222f, -0.405f, -14f);
                m_pressAButtonText.transform.localScale = Vector3.one * 0.007f;
                m_pressAButtonText.SetOpaqueColor(StyleManager.currentPalette.special);

                float duration = 0.4f;
                m_pressAButtonText.GenerateFadeMovementShow(duration, 0.2f, lemon.Ease.OutQuad, lemon.Ease.OutQuad, Vector3.down * 0.02f, Vector3.up * 0.02f);

                // Keeps the hint's wording matched to whether a gamepad is connected. This is only
                // subscribed when the hint exists.
                lemon.GamePad.onControllerConected.Subscribe(OnControllerChanged);
               
            }

            // When GetDateLimit reports a limit, whether the button or the notice text is shown is
            // decided by comparing the current time with dueDate at the point the sequence reaches
            // that action.
            DateTime dueDate;
            bool isGMTime;
            bool isUnderLimitDate = Game.Get().GetDateLimit(out dueDate, out isGMTime);
            if(!isUnderLimitDate)
            {
                m_appearSequence.Add(m_startButton.Show());
            }
            else
            {
                TextObject text = TextObject.GenerateObject(FontType.CorbertRegular);
                text.text = "Sorry, this was a temporary teaser and is no longer playable";
                text.SetOpaqueColor(StyleManager.currentPalette.special);
                text.textMesh.anchor = TextAnchor.MiddleCenter;
                text.transform.position = buttonWorldPosition + Vector3.up * 0.10f;
                text.transform.localScale = Vector3.one * 0.006f;
                text.GenerateFadeMovementShow(0.4f, 0.3f, lemon.Ease.InQuad, lemon.Ease.InQuad, Vector3.up * 0.01f);

                ChangeColorPaletteAction.Get().AddLemonObject(text);

                // Before the due date the button appears after 0.6 s. Otherwise the notice text is
                // shown in its place.
                m_appearSequence.Add(new lemon.IsBeforeThisDateConditionalAction(dueDate, new lemon.DelayedAction(m_startButton.Show(), 0.60f), text.Show(), isGMTime));
            }

            // The sequence runs on its own, outside this action's children, and its progress is
            // checked through IsActive in Step.
            m_appearSequence.Execute();

            if(Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo)
                FastForwardIconManager.Get().SetTarget(m_appearSequence, false);

            // The first automatic palette change comes timeBetweenTransition seconds after the
            // step starts.
            m_nextTransitionGoal = timeBetweenTransition;

            base.OnStart();
        }

        protected override lemon.ActionStatus Step()
        {
            // A palette change can be asked for with the left or right button, or happens on its
            // own once the active time passes the goal. Nothing is asked for while a change is
            // already running.
            ChangeColorPaletteAction cpAction = ChangeColorPaletteAction.Get();

            bool leftPalette = (!cpAction.IsActive()) && lemon.MenuInput.GetButtonUp("ChangePaletteLeft") != -1;
            bool rightPalette = (!cpAction.IsActive()) && lemon.MenuInput.GetButtonUp("ChangePaletteRight") != -1;
            bool transition = GetActiveTime() > m_nextTransitionGoal && !cpAction.IsActive() && !StyleManager.Get().lockPalette;

            if (leftPalette || rightPalette || transition)
            {
                if (Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo && !Game.Get().isPresentation)
                {
                    // The goal moves forward even when the request is a manual press, or is
                    // dropped because the gamepad message is open. So manual presses also postpone
                    // the next automatic change.
                    m_nextTransitionGoal += timeBetweenTransition;


                    if (!m_gamepadMessage.lemonActive)
                    {
                        if (rightPalette)
                        {
                            cpAction.AddChangeRequestNext();
                        }
                        else if (leftPalette)
                        {
                            cpAction.AddChangeRequestPrevious();
                        }
                        else
                        {
                            // Automatic changes step to the previous available palette. The Point
                            // style is centred on (0.5, 0.08) in screen terms, the same point as
                            // the start button.
                            cpAction.AddChangeRequestSpecific(ChangeColorPaletteAction.ChangeStyle.Point, Vector3.up * -3.6f, new Vector2(0.5f, 0.08f), 0.6f, StyleManager.Get().GetPaletteName(StyleManager.Get().GetPreviousAvailablePalette()));
                        }
                    }

                    
                }
            }
            // Makes the intro's time factor decay by 4% per frame and then clamps it to 1..4, so a
            // raised value sinks back to 1. For example, 4 becomes 3.84 and then 3.69.
            Intro.Get().timeFactor *= 0.96f;
            Intro.Get().timeFactor = Mathf.Clamp(Intro.Get().timeFactor, 1f, 4f);


            // Input is ignored until the start button has been shown, which is also the only case
            // where the date notice appears instead.
            if(!m_startButton.lemonActive)
                return lemon.ActionStatus.Started;

            // A return of -1 means no player pressed the button. Any other value is the index of
            // the player who did.
            int player = lemon.MenuInput.GetButtonDown("Select");
            int playerStart = lemon.MenuInput.GetButtonDown("StartGame");

            // When keyboard play is off, any typed key opens the gamepad message in timer mode.
            // Pressing start is handled only when no keys are being typed.
            if (Publishing.Get().allowUseKeyboard == false && !Input.inputString.Equals(""))
            {
                if (!m_gamepadMessage.lemonActive && !m_gamepadMessage.Show().isActive)
                {
                    m_gamepadMessage.SetTimerMode();
                    m_gamepadMessage.Show().ExecuteNow();
                }
            }
            else
            {
                // m_startPressed latches the first press, so a press made during the entrance is
                // acted on as soon as the entrance sequence ends.
                if ((m_startPressed || player != -1 || playerStart != -1) && !m_gamepadMessage.Show().isActive) 
                {
                    m_startPressed = true;

                    if (!m_appearSequence.IsActive())
                    {
                        if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
                        {
                            // The event name caps the session count at 25, while the dictionary
                            // keeps the real count. For example, 30 sessions sends "Session
                            // Started 25" with sessions = 30.
                            int aux = Mathf.Min(Game.coopWaves.numSessions, 25); ;

                            string sessionEventName = "Session Started " + aux;
                            var eventDictionary = new System.Collections.Generic.Dictionary<string, object>();
                            eventDictionary.Add("sessions", Game.coopWaves.numSessions);
                            UnityAnalyticsIntegration.CustomEvent(sessionEventName, eventDictionary);

                            if (m_pressAButtonText.lemonActive)
                            {
                                m_pressAButtonText.Show().Stop();
                                m_pressAButtonText.Hide().Execute();
                            }

                            // Select takes precedence over StartGame when both were pressed in the
                            // same frame.
                            if (player != -1)
                            {
                                PlayerSelectionAction.Get().startPlayerIndex = player;
                            }
                            else if (playerStart != -1)
                            {
                                PlayerSelectionAction.Get().startPlayerIndex = playerStart;
                            }
                        }

                        Stop();
                        SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.OnPressStart);
                        m_startButton.mode = lemon.flat.ButtonIcon.Mode.Icon;

                        float defaultValue = 290;
                        if (InterfaceManager.Get().IsGamePadIconSet())
                            m_startButton.borderSquare.transform.Rotate(Vector3.forward * 45f);


                        // Grows the border from 290 by its thickness over 1.2 s with a slight
                        // ease. The button is hidden 0.54 s in, partway through the growth.
                        RoundedQuad.SizeInterpolation exitAnimation = m_startButton.borderSquare.GenerateResizeInterpolation(defaultValue, defaultValue, defaultValue + m_startButton.borderSquare.widthThickness, defaultValue + m_startButton.borderSquare.heightThickness, 1.2f, 0f, lemon.Ease.InBackSuperSuperLight);
                        exitAnimation.preserveCornerRadius = true;
                        exitAnimation.Execute();

                        new lemon.DelayedAction(m_startButton.Hide(), 0.54f).Execute();
                        // Returns Stopped right after Stop, so the transition animations started
                        // above run on their own.
                        return lemon.ActionStatus.Stopped;
                    }
                }
                else
                {
                    // In SurvivalDemo, shows the hint once the step has been active for more than
                    // 4 s and nothing has been pressed.
                    if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo && accumTime > 4f && !m_pressAButtonText.lemonActive)
                    {
                        m_pressAButtonText.Show().ExecuteNow();
                    }
                }
            }

            // Once the entrance is done, this turns on pool preloading and clears the fast-forward
            // target. From then on it pulses the button's border each frame.
            if(!m_appearSequence.IsActive())
            {
                if(!PoolPreloadManager.Get().generateEnabled)
                { 
                    PoolPreloadManager.Get().generateEnabled = true;
                }

                FastForwardIconManager.Get().SetNoTarget();

                var availableMusics = MusicManager.Get().GetAudioSources(1);
                // Unity requires the spectrum buffer length to be a power of two, which the 64
                // entries satisfy.
                MusicManager.Get().GetAudioSources(1)[0].source.GetSpectrumData(m_musicSamples, 0, FFTWindow.BlackmanHarris);
                // Only the lowest quarter of the bins is summed, 16 of 64. The sum is divided by
                // 16 × 5 = 80. For example, a sum of 0.4 gives 0.005, and a target size of 1.68 +
                // 0.005 × 330 = 3.33 with the keyboard icon.
                int numAuxSamples = m_numSamples / 4;
                float spectrumValue = 0f;
                for (int i = 0; i < numAuxSamples; i++)
                {
                    spectrumValue += m_musicSamples[i];
                }
                spectrumValue /= numAuxSamples * 5;
                
                float maxReaction = 330;
                bool isControllerIcon = InterfaceManager.Get().IsGamePadIconSet();
                float minReaction = isControllerIcon ? 1.940703f : 1.68f;
                // Each frame the current size moves a fraction deltaTime × 16 of the way toward
                // the target, about 27% at 60 fps. This smooths out frame-to-frame spectrum noise.
                float finalBorderSize = Mathf.Lerp(m_startButton.borderSquare.inWidth, minReaction + spectrumValue * maxReaction, Time.deltaTime * 16f);

                float offsetHeightWidth = m_startButton.borderSquare.widthThickness;
                float offsetHeight = m_startButton.borderSquare.heightThickness;

                // Automatic rebuilds are turned off while the four sizes are set, so the mesh is
                // rebuilt once by the UpdateVertices call below rather than once per property.
                m_startButton.borderSquare.updateVerticesOnPreopertyChange = false;

                m_startButton.borderSquare.inWidth = finalBorderSize;
                m_startButton.borderSquare.inHeight = finalBorderSize;
                m_startButton.borderSquare.outWidth = finalBorderSize+offsetHeightWidth;
                m_startButton.borderSquare.outHeight = finalBorderSize + offsetHeight;
                if(isControllerIcon)
                {
                    // With the gamepad icon set, the border is made circular before its vertices
                    // are rebuilt.
                    m_startButton.borderSquare.MakeItCircle();
                }

                m_startButton.borderSquare.UpdateVertices();

                
            }

            return lemon.ActionStatus.Started;
        }

        /// <summary>
        /// Undoes the two registrations made in OnStart.
        /// </summary>
        protected override void OnFinish()
        {
            ChangeColorPaletteAction.Get().RemoveButton(m_startButton);
            InterfaceManager.Get().UnRegisterButton(m_startButton);
        }

        private void OnControllerChanged(lemon.Event caller)
        {
            //Text change when the usage of IO devices changes
            if (lemon.GamePad.numGamepadsConnected > 0)
                m_pressAButtonText.text = "press           on your gamepad";
            else
                m_pressAButtonText.text = "press           on your keyboard";
        }

        /// <summary>
        /// The active time, in seconds, at which the next automatic palette change is due.
        /// </summary>
        float m_nextTransitionGoal;

        FlatHeroesTitle m_textTitle;
        PopUpMessageConnectGamepad m_gamepadMessage;

        PlayerStats[] m_playerSquares;
        /// <summary>
        /// Stays true after the first start press until the step stops, so the press is not lost
        /// while the entrance is still running.
        /// </summary>
        bool m_startPressed;

        lemon.ActionList m_appearSequence;

        TextObject m_pressAButtonText;

        ButtonIcon m_startButton;

        float[] m_musicSamples;

        /// <summary>
        /// Read by the constructor to size the spectrum buffer, so a new value must still be a
        /// power of two that Unity accepts.
        /// </summary>
        int m_numSamples = 64;
    }
    #endregion

    /// <summary>
    /// Builds the whole sequence up front: title logo, player squares, intro animation, title
    /// screen, then the branch for the publishing variant. The logo and squares it prepares are
    /// shared with the player selection, the menu and the palette system.
    /// </summary>
    private Intro() 
    {
        name = "intro";

        // Each branch instantiates the same prefab. SurvivalDemo and DaDemo set their own label
        // text before Init, and DaDemo also sets the label follow factor.
        if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
        {
            animatedTitleLogo = ((FlatHeroesLogo)GameObject.Instantiate(GamePrefabs.Get().showLogo)).GetComponent<FlatHeroesLogo>();
            animatedTitleLogo.labelText = FlatHeroesLogo.LabelText.SurvivalDemo;
            animatedTitleLogo.Init();
        }
        else
        {
            if (Publishing.Get().content == Publishing.Content.DaDemo)
            {
                animatedTitleLogo = ((FlatHeroesLogo)GameObject.Instantiate(GamePrefabs.Get().showLogo)).GetComponent<FlatHeroesLogo>();
                animatedTitleLogo.labelFollowFactor = 8f;
                animatedTitleLogo.labelText = FlatHeroesLogo.LabelText.DaDemo;
                animatedTitleLogo.Init();
            }
            else
            {
                animatedTitleLogo = ((FlatHeroesLogo)GameObject.Instantiate(GamePrefabs.Get().showLogo)).GetComponent<FlatHeroesLogo>();
                animatedTitleLogo.Init();
            }
        }

        // Hidden here. The title screen later activates the title and registers its two-sided
        // mesh.
        animatedTitleLogo.winnerSquare.gameObject.SetActive(false);

        //Prepare players-----------------
        PlayerStats[] playerSquares = Game.playerManager.allPlayers;
        // Assumes allPlayers holds at least four entries. Each one becomes an icon that palette
        // rotations can recolour.
        for(int i=0; i<4; i++)
        {
            playerSquares[i].SetMode(PlayerStats.Mode.Icon);
            playerSquares[i].allowPaletteRotate = true;
            playerSquares[i].Reparent();


        }

        // Steps fill this list while they run, for example with the start button. The wrapped, 1 s
        // delayed destroy is added as a sequence step in each branch below.
        destroyIntroObjects = new lemon.DestroyBunchOfGameObjects();
        lemon.Action destroyIntroObjectsDelayed = new lemon.ExecuteAction(new lemon.DelayedAction(destroyIntroObjects, 1f));
        lemon.Action emptyStep = new lemon.ActionParallelList();

        // The game state is switched to Menu as the very first step.
        Add(new Game.SetStateAction(Game.State.Menu));
        PlayerSelectionAction.Create(animatedTitleLogo, playerSquares);
        GameMenu.Init(animatedTitleLogo, playerSquares);
        ChangeColorPaletteAction.Get().SetPlayers(playerSquares);
        ChangeColorPaletteAction.Get().AddLemonObject(animatedTitleLogo);

        // Adds 3.9 + 0.3 = 4.2 s to the title screen delay when the splash screen is active and
        // the Daka animation is skipped. Elsewhere it feeds only into that case.
        float showEntitiesDelayTime = Game.Get().unitySplashScreenActive ? 0.3f : 0f;

        bool PlayPushIdentityAnimation = true;
        bool PlayGalroRenAnimation = true;
        bool PlayShowDakaAnimation = true;

        float currentTimeAcum = 0f;
        if (!PlayShowDakaAnimation)
        {
            currentTimeAcum += 3.9f + showEntitiesDelayTime;
        }
        float masterColorsDelay = 0f;

        // The camera effect is disabled and its global weight zeroed now. The action below
        // re-enables it and fades the weight to the palette's value over 0.8 s.
        DropShadowAndPerpetua perpetua = Camera.main.GetComponent<DropShadowAndPerpetua>();
        perpetua.enabled = false;
        Shader.SetGlobalFloat(StyleManager.Get().perpetuaWeightPropertyId, 0f);
        lemon.ActionList perpetuaActiveAnimation = new lemon.ActionList();
        perpetuaActiveAnimation.Add(new lemon.ActivateScript(perpetua, true));
        perpetuaActiveAnimation.Add(new lemon.ShaderGlobalFloatInterpolation(StyleManager.Get().perpetuaWeightPropertyId, 0f, StyleManager.currentPalette.perpetuaWeight, 0.8f, lemon.Ease.OutQuad));

        lemon.ActionParallelList startIntroAnimation = new lemon.ActionParallelList();

        {
    
            // With all three flags true, the background slide opens the intro. The effect fades in
            // at 0.3 + 0.2 = 0.5 s and the title screen starts at 0.3 s. Without the push-identity
            // slide, the logo step runs instead: both delays become 4.5 × 0.9 = 4.05 s, and the
            // effect starts at 4.25 s.
            if (PlayGalroRenAnimation)
            {
                if (PlayPushIdentityAnimation)
                {
                    ChangeBackgroundPosAndReset bringBackgroundInAndReset = new ChangeBackgroundPosAndReset();
       
                    startIntroAnimation.Add(bringBackgroundInAndReset);

                    masterColorsDelay = 0.3f;

                    currentTimeAcum += masterColorsDelay;
                }
                else
                {
                    ShowGalroRenLogo galroRen = new ShowGalroRenLogo();
                    startIntroAnimation.Add(galroRen);

                    masterColorsDelay = galroRen.logoTime * 0.90f;
                    currentTimeAcum += masterColorsDelay;
                }
            }

            startIntroAnimation.AddWithDelay(perpetuaActiveAnimation, masterColorsDelay + 0.2f);

            startIntroAnimation.AddWithDelay(new IntroStartScreenAction(animatedTitleLogo, playerSquares), currentTimeAcum);
        }
        // The parallel intro and a 0.4 s pause run before the variant-specific steps.
        Add(startIntroAnimation);
        Add(new lemon.WaitAction(0.4f));

        if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo) 
        {
            
            // SurvivalDemo hides the title label and goes straight from the title screen to player
            // selection instead of the menu.
            Add(animatedTitleLogo.textLabel.Hide());
            {
                Add(GameMenu.menuToPlayersTransition);
                Add(destroyIntroObjectsDelayed);
                Add(emptyStep);

                Add(PlayerSelectionAction.Get());
            }
            // Runs at construction, not as a queued step, so the logo is already in TextLabel mode
            // before the sequence starts.
            animatedTitleLogo.SetMode(FlatHeroesLogo.Mode.TextLabel);
        }
        else if (Publishing.Get().content == Publishing.Content.DaDemo) 
        {
            // DaDemo goes to the menu and also lets palette changes recolour the title's text
            // label.
            Add(new GoMenuTransitionAction(animatedTitleLogo, playerSquares, GoMenuTransitionAction.ComeFrom.Intro));
            Add(destroyIntroObjectsDelayed);
            Add(onEnterMenu);
            Add(GameMenu.GetAction());

            animatedTitleLogo.SetMode(FlatHeroesLogo.Mode.TextLabel);
            ChangeColorPaletteAction.Get().AddLemonObject(animatedTitleLogo.textLabel);
        }
        else
        {
            Add(new GoMenuTransitionAction(animatedTitleLogo, playerSquares, GoMenuTransitionAction.ComeFrom.Intro));
            Add(destroyIntroObjectsDelayed);
            // In builds other than Release, this adds a step that shows the new-version message
            // before the menu.
            if (Publishing.Get().build != Publishing.Build.Release)
                Add(new PopUpMessageNewVersion.ShowUpdateMessage());
            Add(onEnterMenu);
            Add(GameMenu.GetAction());
        }

        if(Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo)
        { 
            FastForwardIconManager.Get().SetTarget(this);
        }
    }

    /// <summary>
    /// Runs just before the menu action in the DaDemo and default branches. It is public, so other
    /// code can add actions to it before it runs.
    /// </summary>
    public lemon.ActionParallelList onEnterMenu = new lemon.ActionParallelList();

    /// <summary>
    /// Collects intro objects for a single delayed destruction. It is public so that steps reached
    /// through Get can add to it while they run.
    /// </summary>
    public lemon.DestroyBunchOfGameObjects destroyIntroObjects;

    /// <summary>
    /// The title logo shared with player selection, the menu and the palette system, all set up in
    /// the constructor.
    /// </summary>
    public FlatHeroesLogo animatedTitleLogo;
}
}
