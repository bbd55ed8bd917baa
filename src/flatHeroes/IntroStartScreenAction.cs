/*
 * Plays the title-screen intro and then waits for a start press. OnStart builds one timed parallel
 * list that slides the background in, drives the logo animator, fires the fake attack and the
 * circle reveal, and raises the player squares. It then wraps that list with the gamepad prompt
 * and the start button in m_appearSequence. Step runs each frame: it feeds the reveal circle to a
 * global shader vector and handles palette changes. Once the button is active, it latches a Select
 * or StartGame press that ends the action only after m_appearSequence finishes. The constructor
 * must build the circle interpolation before OnStart schedules it, and OnFinish undoes OnStart's
 * registrations.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using static lemon.GamePad;
using System.Collections.Generic;

namespace flatHeroes
{
    public class IntroStartScreenAction : Action
    {
        /// <summary>
        /// Placement presets for the player squares and the title; OnStart switches on m_layout,
        /// which is fixed here at CenteredA.
        /// </summary>
        public enum Layout
        {
            Original,
            CenteredA,
            CenteredB,
            Minimal,
        }

        /// <summary>
        /// Ring thickness at the start of the circle reveal; Step lerps the thickness from this
        /// toward finalThickness as the reveal progresses.
        /// </summary>
        private float initThickness = 0.04f;
        private float finalThickness;

        /// <summary>
        /// Duration of the circle's out-radius interpolation, and also the divisor that turns its
        /// accumTime into a 0..1 fraction for the thickness lerp in Step.
        /// </summary>
        private float explosionAureaTime = 1.2f;
        /// <summary>
        /// Extra gap in the OnStart schedule before the title snap, and part of the 3.4 s offset
        /// (totalIntroTime + 2.4) subtracted before automatic palette changes are counted.
        /// </summary>
        private float totalIntroTime = 1f;
        public float timeBetweenTransition = 5f;

        /// <summary>
        /// Set once the reveal interpolation has run, so Step hides the circle and restores the
        /// title shader only after the reveal, not during the frames before the reveal is scheduled
        /// to begin.
        /// </summary>
        bool discoveredLogo = false;

        private Vector3 logoOffset = new Vector3(-2.11f, 0.01f, 0f);
        private Layout m_layout = Layout.CenteredA;

        FlatHeroesTitle titleLogo;

        NewCircle circle;
        FlatHeroesLogo m_flatHeroesLogo;
        NewCircle.OutRadiusInterpolation m_outRadiusInterpolation;
        /// <summary>
        /// Cached id of the global shader vector _centerAndSize, written with the reveal circle's
        /// centre and inner radius.
        /// </summary>
        int centerAndSizePropertyId;

        /// <summary>
        /// Active-time threshold, measured after the 3.4 s offset, that triggers the next automatic
        /// palette change; it starts at timeBetweenTransition and grows by that amount on each
        /// change.
        /// </summary>
        private float m_nextTransitionGoal;

        private PopUpMessageConnectGamepad m_gamepadMessage;

        private PlayerStats[] m_playerSquares;
        
        /// <summary>
        /// Latches a Select or StartGame press, so a press made while m_appearSequence is still
        /// playing is acted on once the sequence ends.
        /// </summary>
        private bool m_startPressed;
        private ActionList m_appearSequence;
        private TextObject m_pressAButtonText;

        private ButtonIcon m_startButton;

        /// <summary>
        /// Size of the spectrum buffer read each frame in Step; only its lowest quarter is
        /// averaged.
        /// </summary>
        private int m_numSamples = 64;
        private float[] m_musicSamples;

        public IntroStartScreenAction(FlatHeroesLogo titleLogo,PlayerStats[] playerSquares)
        {
            m_flatHeroesLogo = titleLogo;

            m_playerSquares = playerSquares;

            m_musicSamples = new float[m_numSamples];

            // Only the SurvivalDemo distribution shows the press-a-button hint, so the text object
            // exists only there, and every later use sits inside the same distribution check.
            if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
            {
                m_pressAButtonText = TextObject.GenerateObject(FontType.OpenSansLight);
            }
            
            // Builds the reveal circle and its interpolation now, because OnStart schedules
            // m_outRadiusInterpolation directly.
            InitializeAnimatorLogo();
        }
        

        #region implemented abstract members of Action
        /// <summary>
        /// Builds and starts the whole intro: one ActionParallelList holds every timed step, and
        /// m_appearSequence runs it, followed by the optional gamepad prompt and then the start
        /// button or the teaser text. Placement values depend on the camera pixel size read here.
        /// </summary>
        protected override void OnStart ()
        {
            Intro.onStartScreenStart.Dispatch();
            FastForwardIconManager.Get().mode = FastForwardIconManager.Mode.Unity;

            Camera mainCamera = CameraUtils.main;
            
            float width = (float)mainCamera.pixelWidth;
            float height = (float)mainCamera.pixelHeight;

            MusicManager.Get().Play();
            MusicManager.Get().ActivateSongLayerSolo(SongLayer.Type.Intro0);

            m_flatHeroesLogo.fakeAttack.enabled = true;

            float stagger = 0.5f;
            Vector3 offset = Vector3.down*1f;
            Vector3 titleFinalPosition = Vector3.zero;
            
            Vector3[] newPos = new Vector3[4];
            // Although it starts at zero, its position is replaced with titleFinalPosition after
            // the layout switch, before anything executes.
            SetPositionAction setPositionTitleToZeroAction = new SetPositionAction (m_flatHeroesLogo.transform, Vector3.zero);

            ActionParallelList aplist = new ActionParallelList ();

            aplist.timeMode = TimeMode.Real;

            // Running start time in seconds for the scheduled steps. Traced: background at 0,
            // showLogo at 0.44, Attack at 1.64, reveal at 1.84, moveBack at 3.04, and snap plus
            // title placement at 4.04. One second is then taken back, so the squares start from
            // 3.04.
            float scheduleTime = 0f;

            aplist.Add (new SetCameraClearFlags(CameraUtils.main,CameraClearFlags.Skybox));

            aplist.AddWithDelay(new BringBackground(Vector3.right, 0.6f, Ease.OutQuad), scheduleTime);
            scheduleTime += 0.44f;
            aplist.AddWithDelay(new AnimatorSetBoolAction(m_flatHeroesLogo.introAnimator, "showLogo", true), scheduleTime);
            
            scheduleTime += 1.2f;
            aplist.AddWithDelay (new DelegateAction (Attack), scheduleTime);

            scheduleTime += 0.2f;

            // The expanding reveal circle; Step reads its isActive and accumTime to update the
            // shader vector.
            aplist.AddWithDelay(m_outRadiusInterpolation, scheduleTime);

            scheduleTime += 1.2f;

            aplist.AddWithDelay (new AnimatorSetBoolAction (m_flatHeroesLogo.introAnimator, "moveBack", true), scheduleTime);

            // DaDemo content also expands the label and moves the title to a fixed world position,
            // starting together with moveBack at 3.04 s; the label expansion uses its own fixed
            // 1.88 s delay.
            if(Publishing.Get().content == Publishing.Content.DaDemo)
            {
                aplist.AddWithDelay(m_flatHeroesLogo.textLabel.SetState(MenuLabel.State.Expanded), 1.88f);

                var finalTitlePosition = new Vector3(0f,0.06f, -13.8f);
                
                var moveTitleDown = new PositionInterpolation(m_flatHeroesLogo.transform,finalTitlePosition,0.5f,Ease.InOutSin);
                moveTitleDown.useLocalValues = false;

                aplist.AddWithDelay(moveTitleDown,scheduleTime);
            }

            scheduleTime += totalIntroTime;
            aplist.AddWithDelay(new AnimatorSetBoolAction(m_flatHeroesLogo.introAnimator, "doTheSnap", true), scheduleTime);
            // Runs at the same moment as the snap; its target is the titleFinalPosition computed
            // in the layout switch.
            aplist.AddWithDelay (setPositionTitleToZeroAction, scheduleTime);
            // Steps back one second so the squares rise before the snap: with the values above,
            // scheduleTime goes from 4.04 to 3.04.
            scheduleTime--;
              
            // Each case fills newPos with the squares' resting positions, spread evenly by Lerp at
            // i/(n-1), sets titleFinalPosition, and moves the squares down by offset so they can
            // be raised back. newPos has four slots, so at most four squares fit.
            switch (m_layout)
            {
            case Layout.Original:
                {
                    offset = Vector3.down * 1f;
                    float squaresOffsetX = 0.2f;
                    // Squares span 20% to 80% of the screen width at 30% height, 2.5 units in
                    // front of the camera.
                    Vector3 fromSquaresSquare = mainCamera.ScreenToWorldPoint(new Vector3(squaresOffsetX * width, 0.3f * height, 2.5f));
                    Vector3 toSquaresSquare = mainCamera.ScreenToWorldPoint(new Vector3((1 - squaresOffsetX) * width, 0.3f * height, 2.5f));

                    for (var i = 0; i < m_playerSquares.Length; i++)
                    {
                        newPos[i] = Vector3.Lerp(fromSquaresSquare, toSquaresSquare, (1f * i) / (m_playerSquares.Length - 1));
                        m_playerSquares[i].transform.position = newPos[i];
                        m_playerSquares[i].SetColor(StyleManager.Get().GetPlayerColour(i));
                    }

                    // Title x is tied to the first square, shifted right by 0.334.
                    float posx = 0.334f + m_playerSquares[0].transform.position.x;

                    Vector3 tposition = mainCamera.ScreenToWorldPoint(new Vector3(0 * width, 0.75f * Screen.height, 2.5f));

                    titleFinalPosition = new Vector3(posx, tposition.y, tposition.z);

                    var transitions = new PositionInterpolation[m_playerSquares.Length];

                    for (var i = 0; i < m_playerSquares.Length; i++)
                    {
                        m_playerSquares[i].SetColor(StyleManager.Get().GetPlayerColour(i));

                        Vector3 newPosition = newPos[i] + offset;
                        m_playerSquares[i].transform.position = newPosition;
                        
                        aplist.Add(new DelayedAction(transitions[i], scheduleTime + 0.08f * i + 0.1f));
                    }

                    break;
                }

            case Layout.CenteredA:
                {
                    float y = 0.07502569f;

                    if (Publishing.Get().content == Publishing.Content.DaDemo)
                    {
                        y = 0.04f;
                    }

                    offset = Vector3.down * 3f;
                    // For four squares, x falls at -0.950, -0.317, 0.317 and 0.950, at depth -9.
                    Vector3 minCenterPositionSquares = new Vector3(-0.94977690000000005f, y, -9);
                    Vector3 maxCenterPositionSquares = new Vector3(0.94977690000000005f, y, -9);
                                                            
                    for (var i = 0; i < m_playerSquares.Length; i++)
                    {
                        newPos[i] = Vector3.Lerp(minCenterPositionSquares, maxCenterPositionSquares, (1f * i) / (m_playerSquares.Length - 1));
                        m_playerSquares[i].transform.position = newPos[i];
                    }

                    // Title is centred horizontally at 64% of screen height, 3.2 units from the
                    // camera; the two demo builds lift it to 65.8% and 67%.
                    titleFinalPosition = mainCamera.ScreenToWorldPoint(new Vector3(0.5f * width, 0.64f * height, 3.2f)); 
                    
                    if(Publishing.Get().content == Publishing.Content.DaDemo)
                    {
                        titleFinalPosition = mainCamera.ScreenToWorldPoint(new Vector3(0.5f * width, 0.658f * height, 3.2f));
                    }
                    else if(Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
                    {
                        titleFinalPosition = mainCamera.ScreenToWorldPoint(new Vector3(0.5f * width, 0.670f * height, 3.2f));
                    }

                    for (var i = 0; i < m_playerSquares.Length; i++)
                    {
                        m_playerSquares[i].SetColor(StyleManager.Get().GetPlayerColour(i));
                        Vector3 newPosition = newPos[i] + offset;
                        m_playerSquares[i].transform.position = newPosition;
                        // Each square rises from three units below back to newPos[i] over 0.7 s
                        // (stagger 0.5 × 1.4).
                        Action transitions = new PositionInterpolation(m_playerSquares[i].transform, newPosition, newPos[i], stagger * 1.4f, Ease.OutBackSuperSuperLight);
                        // Delayed by 0.04 s per index plus 0.15 s: with scheduleTime at 3.04,
                        // square 0 starts at 3.19 and square 3 at 3.31.
                        aplist.Add(new DelayedAction(transitions, scheduleTime + 0.04f * i + 0.15f));
                    }

                    break;
                }

            case Layout.CenteredB:
                {
                    // Same as CenteredA, but the squares start four units below and rise in 0.6 s,
                    // with no demo-specific height.
                    offset = Vector3.down * 4f;
                    Vector3 minCenterPositionSquares = new Vector3(-0.94977690000000005f, 0.07502569f, -9f);
                    Vector3 maxCenterPositionSquares = new Vector3(0.94977690000000005f, 0.07502569f, -9f);

                    for (var i = 0; i < m_playerSquares.Length; i++)
                    {
                        newPos[i] = Vector3.Lerp(minCenterPositionSquares, maxCenterPositionSquares, (1f * i) / (m_playerSquares.Length - 1));
                        m_playerSquares[i].transform.position = newPos[i];
                    }
                    
                    titleFinalPosition = mainCamera.ScreenToWorldPoint(new Vector3(0.5f * width, 0.64f * height, 3.2f));
                    
                    for (var i = 0; i < m_playerSquares.Length; i++)
                    {
                        m_playerSquares[i].SetColor(StyleManager.Get().GetPlayerColour(i));
                        Vector3 newPosition = newPos[i] + offset;
                        m_playerSquares[i].transform.position = newPosition;
                        Action transitions = new PositionInterpolation(m_playerSquares[i].transform, newPosition, newPos[i], stagger * 1.2f, Ease.OutBackSuperSuperLight);
                        aplist.Add(new DelayedAction(transitions, scheduleTime + 0.04f * i + 0.15f));
                    }

                    break;
                }
            case Layout.Minimal:
                {
                    offset = Vector3.down * 3f;
                    // Squares line up to the right of centre, and the title uses a fixed world
                    // position rather than a screen projection.
                    Vector3 minCenterPositionSquares = new Vector3(0.54f, 0.3f, -8.68f);
                    Vector3 maxCenterPositionSquares = new Vector3(2.2f, 0.3f, -8.68f);

                    for (var i = 0; i < m_playerSquares.Length; i++)
                    {
                        newPos[i] = Vector3.Lerp(minCenterPositionSquares, maxCenterPositionSquares, (1f * i) / (m_playerSquares.Length - 1));
                        m_playerSquares[i].transform.position = newPos[i];
                    }
                    
                    titleFinalPosition = new Vector3(-0.409f, 0.136f, -12.8f);

                    for (var i = 0; i < m_playerSquares.Length; i++)
                    {
                        m_playerSquares[i].SetColor(StyleManager.Get().GetPlayerColour(i));
                        Vector3 newPosition = newPos[i] + offset;
                        m_playerSquares[i].transform.position = newPosition;
                        Action transitions = new PositionInterpolation(m_playerSquares[i].transform, newPosition, newPos[i], stagger * 1.4f, Ease.OutBackSuperSuperLight);
                        aplist.Add(new DelayedAction(transitions, scheduleTime + 0.04f * i + 0.15f));
                    }
       
                    break;
                }
            }

            // This copy becomes the target of the snap-time position action created before the
            // switch.
            Vector3 st = new Vector3(titleFinalPosition.x, titleFinalPosition.y, titleFinalPosition.z);
            setPositionTitleToZeroAction.position = st;
            
            Color specialColor = StyleManager.Get().GetSpecialColor();
            m_flatHeroesLogo.color = specialColor;

            m_startButton = ButtonIcon.Get(Xbox360Button.A, "__", "Select");
            m_startButton.useReactColor = true;
            Vector3 buttonPosition = new Vector3(0.50f,0.08f);
            Vector3 positionMin = mainCamera.ScreenToWorldPoint(new Vector3(buttonPosition.x * width, buttonPosition.y * height, 2f));
            m_startButton.transform.position = positionMin;
            m_startButton.transform.localScale = Vector3.one * 0.04f;
            m_startButton.SetColor(specialColor);
            m_startButton.borderSquare.numSegmentsPerCorner = 128;
            // Registered here and unregistered in OnFinish, as is the palette action's button list
            // entry added next.
            InterfaceManager.Get().RegisterButton(m_startButton);

            ChangeColorPaletteAction.Get().AddButton(m_startButton);

            m_startButton.mode = ButtonIcon.Mode.Press;
            // Added to the intro's destroy list, so the button object is removed along with the
            // other intro objects.
            Intro.Get().destroyIntroObjects.Add(m_startButton.gameObject);

            m_gamepadMessage = PopUpMessageConnectGamepad.GenerateGameObject();
            // Waits one second, then shows the connect-gamepad popup; it is only queued when
            // keyboard play is not allowed.
            ActionList aditionalStart = new ActionList();
            aditionalStart.Add(new WaitAction(1f));
            aditionalStart.Add(m_gamepadMessage.Show());

            m_appearSequence = new ActionList();
            m_appearSequence.name = "Intro animation";
            m_appearSequence.Add(aplist);

            if (!Publishing.Get().allowUseKeyboard)
            {
                // After the intro list ends, runs either nothing or aditionalStart, chosen by
                // whether a controller is connected.
                m_appearSequence.Add(new IsAnyControllerConectedConditionalAction(Action.dummy, aditionalStart));
            }
            
            // The hint text matches the current input and is kept in sync by OnControllerChanged.
            if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
            {
                m_pressAButtonText.name = "button hint";

                if (GamePad.numGamepadsConnected > 0)
                {
                    m_pressAButtonText.text = "press           on your gamepad";
                }
                else
                {
                    m_pressAButtonText.text = "press           on your keyboard";
                }

                m_pressAButtonText.transform.position = new Vector3(-0.222f, -0.405f, -14f);
                m_pressAButtonText.transform.localScale = Vector3.one * 0.007f;
                m_pressAButtonText.SetOpaqueColor(StyleManager.currentPalette.special);
                m_pressAButtonText.GenerateFadeMovementShow(0.4f, 0.2f, Ease.OutQuad, Ease.OutQuad, Vector3.down * 0.02f, Vector3.up * 0.02f);

                GamePad.onControllerConected.Subscribe(OnControllerChanged);
            }
            
            System.DateTime max;
            bool include;
            // GetDateLimit reports whether a cutoff date exists. Without one, the button simply
            // appears after the intro. With one, a date check chooses between showing the button
            // 0.6 s later and showing the teaser-ended text, and include is passed through to that
            // check.
            bool readTimeSucceded = Game.Get().GetDateLimit(out max,out include);

            if (!readTimeSucceded)
            {
                m_appearSequence.Add(m_startButton.Show());
            }
            else
            {
                TextObject comeBackText = TextObject.GenerateObject(FontType.CorbertRegular);
                comeBackText.text = "Sorry, this was a temporary teaser and is no longer playable";
                comeBackText.SetOpaqueColor(StyleManager.currentPalette.special);
                comeBackText.textMesh.anchor = TextAnchor.MiddleCenter;
                comeBackText.transform.position = positionMin + Vector3.up*0.1f;
                comeBackText.transform.localScale = Vector3.one * 0.006f;
                comeBackText.GenerateFadeMovementShow(0.4f, 0.3f, Ease.InQuad, Ease.InQuad, Vector3.up * 0.01f);
                ChangeColorPaletteAction.Get().AddLemonObject(comeBackText);
                m_appearSequence.Add(new IsBeforeThisDateConditionalAction(max, new DelayedAction( m_startButton.Show(),0.6f), comeBackText.Show(), include));
            }

            // Starts the whole sequence; the fast-forward icon follows it except in SurvivalDemo.
            m_appearSequence.Execute();
            if (Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo)
            {
                FastForwardIconManager.Get().SetTarget(m_appearSequence);
            }

            // The first automatic palette change is due 5 s after the 3.4 s offset, at 8.4 s of
            // active time.
            m_nextTransitionGoal = timeBetweenTransition;

            base.OnStart ();
        }

        /// <summary>
        /// Sets up the logo reveal before OnStart. It clears the global centre-and-size vector so
        /// nothing is revealed yet, and sets a global fade colour 40% of the way from the attack
        /// colour to the special colour. It colours the title and the player, then creates a
        /// zero-thickness circle parented to the player, whose out radius is scheduled to grow
        /// sixteenfold over explosionAureaTime.
        /// </summary>
        private void InitializeAnimatorLogo()
        {
            var specialColor = StyleManager.currentPalette.special;

            centerAndSizePropertyId = Shader.PropertyToID("_centerAndSize");
            Shader.SetGlobalVector(centerAndSizePropertyId, Vector4.zero);

            int colorPropertyId = Shader.PropertyToID("_fadeColor");
            Color fadeColor = Color.Lerp(StyleManager.currentPalette.attack, specialColor, 0.4f);
            Shader.SetGlobalColor(colorPropertyId, fadeColor);

            Transform tmpTransform = m_flatHeroesLogo.player.transform;

            m_flatHeroesLogo.title.GetComponent<Renderer>().material.color = specialColor;
            // sharedMaterial changes the material shared by every renderer using it, while the
            // title line above works on that renderer's own material instance.
            tmpTransform.GetComponent<Renderer>().sharedMaterial.color = specialColor;

            m_flatHeroesLogo.fakeAttack.Init(tmpTransform);

            circle = Object.Instantiate<NewCircle>(GamePrefabs.Get().newCirclePrefab);
            circle.Init();
            circle.numSegments = 128;
            // Start radius is 4 × PlayerStats.defaultScale × 1.27858; inRadius equals it, so the
            // ring begins with no thickness.
            circle.outRadius = 4f * PlayerStats.defaultScale * 1.27858f;
            circle.inRadius = circle.outRadius;
            // Parented to the player and reset, so the circle is centred on the player.
            circle.transform.SetParentAndReset(tmpTransform);
            circle.material = new Material(ShaderUtils.diffuse);
            circle.color = specialColor;

            // Grows the out radius to 16 times its start value over 1.2 s with the Explosion ease.
            m_outRadiusInterpolation = new NewCircle.OutRadiusInterpolation(circle, circle.outRadius * 16, explosionAureaTime, Ease.Explosion);
        }

        /// <summary>
        /// Slides the full-screen background fill in from one side. The constructor sizes the fill
        /// to the camera's view area at distance 60 and places it one width away along direction,
        /// then interpolates from there to (0,0,60).
        /// </summary>
        class BringBackground : PositionInterpolation
        {
            public static float bringBackgroundTime = 0.4f;

            public BringBackground(Vector3 direction,float time,Ease ease) : base(BackgroundFill.Get().transform,Vector3.zero,time,ease)
            {
                Transform background = BackgroundFill.Get().transform;
                background.gameObject.SetActive(true);
                Vector2 size = CameraUtils.GetAreaSize2(CameraUtils.main, 60f);
                background.localScale = new Vector3(size.x, size.y, 1f);
                // With Vector3.right, the fill starts one full width to the right, at depth 60.
                background.localPosition = direction * size.x + Vector3.forward*60f;
                // The start is taken from the position set above when the interpolation begins, so
                // only end needs setting.
                useCurrentValueAsStart = true;
                end = Vector3.forward * 60;
            }

            protected override void OnFinish()
            {
                // After the slide, the fill gets a fixed 80 × 40 scale and the calreMexLogo object
                // is destroyed.
                BackgroundFill.Get().transform.localScale = new Vector3(80f,40f,1f);
                Object.Destroy(GamePrefabs.Get().calreMexLogo);
                base.OnFinish();
            }

        }

        /// <summary>
        /// Scheduled through a DelegateAction at 1.64 s, just before the reveal circle starts.
        /// </summary>
        private void Attack()
        {
            m_flatHeroesLogo.fakeAttack.TriggerAttack();
        }


        /// <summary>
        /// Per-frame update. The circle reveal, palette input and time-factor decay run every
        /// frame, and start input is ignored until the start button is active. The button's pulse
        /// to the music runs only after m_appearSequence has ended. The method returns Stopped only
        /// from the start-press branch.
        /// </summary>
        protected override ActionStatus Step ()
		{
            if (m_outRadiusInterpolation.isActive)
            {
                // The inner radius trails the growing out radius by a thickness lerped from
                // initThickness toward finalThickness as accumTime/1.2 goes from 0 to 1, reaching
                // halfway at 0.6 s.
                circle.inRadius = circle.outRadius - Mathf.Lerp(initThickness, finalThickness, m_outRadiusInterpolation.accumTime / explosionAureaTime);

                Vector3 targetPosition = circle.transform.position;
                // The w component is the inner radius scaled to world units by the circle's
                // lossyScale.x, matching the world-space centre in xyz.
                Vector4 centerAndSize = new Vector4(targetPosition.x, targetPosition.y, targetPosition.z, circle.inRadius * circle.transform.lossyScale.x);
                Shader.SetGlobalVector(centerAndSizePropertyId, centerAndSize);

                discoveredLogo = true;
            }
            else if (discoveredLogo && circle.gameObject.activeSelf)
            {
                // Runs once after the reveal: hiding the circle makes the activeSelf check fail on
                // later frames, and the title goes back to its normal shader.
                circle.gameObject.SetActive(false);
                m_flatHeroesLogo.SetTitleNormalShader();
            }
            
            
            var ccpa = ChangeColorPaletteAction.Get();
            // GetButtonUp returns -1 when no player released the button; manual and automatic
            // changes are both blocked while a palette change is already running.
            var leftInput = !ccpa.IsActive() && MenuInput.GetButtonUp("ChangePaletteLeft") != -1;
            var rightInput = !ccpa.IsActive() && MenuInput.GetButtonUp("ChangePaletteRight") != -1;
            // Triggers an automatic change when active time minus 3.4 s passes the goal and the
            // palette is not locked; with the goal at 5, the first fires once active time exceeds
            // 8.4 s.
            var autoChageInput = (GetActiveTime() - (totalIntroTime + 2.4)) > m_nextTransitionGoal && !ccpa.IsActive() && !StyleManager.Get().lockPalette;
            
            if (leftInput || rightInput || autoChageInput)
            {
                // SurvivalDemo and presentation mode never change the palette here. Any trigger,
                // manual or automatic, pushes the goal forward by timeBetweenTransition, so a
                // manual change also delays the next automatic one.
                if (Publishing.Get().distribution != Publishing.Distribution.SurvivalDemo && !Game.Get().isPresentation)
                {
                    m_nextTransitionGoal += timeBetweenTransition;

                    // While the connect-gamepad popup is shown, the goal still advances but no
                    // change is requested.
                    if (!m_gamepadMessage.lemonActive)
                    {
                        if (rightInput)
                            ccpa.AddChangeRequestNext();
                        else if (leftInput)
                            ccpa.AddChangeRequestPrevious();
                        else
                        {
                            // Automatic changes switch to the previous available palette with a
                            // point-style transition; the vector and screen-fraction arguments
                            // position that effect.
                            ccpa.AddChangeRequestSpecific(ChangeColorPaletteAction.ChangeStyle.Point, Vector3.up * -3.6f, new Vector2(0.5f, 0.08f), 0.6f, StyleManager.Get().GetPaletteName(StyleManager.Get().GetPreviousAvailablePalette()));
                        }
                    }
                }
            }


            // Decays the intro time factor by 4% per frame and clamps it to 1..4, so a raised
            // factor falls back toward normal; for example, 4 becomes 3.84 on the next frame, and
            // any value below 1 is lifted to 1.
            Intro.Get().timeFactor *= 0.96f;
            Intro.Get().timeFactor = Mathf.Clamp(Intro.Get().timeFactor, 1f, 4f);

            // No start input is read until the start button's show action has made it active.
            if (!m_startButton.lemonActive)
            {
                return ActionStatus.Started;
            }
            
            int selectIndex = MenuInput.GetButtonDown("Select");
            int startIndex = MenuInput.GetButtonDown("StartGame");

            // When keyboard play is not allowed, any typed key shows the gamepad popup in timer
            // mode instead of starting, unless the popup is already showing.
            if (!Publishing.Get().allowUseKeyboard && Input.inputString.Length > 0)
            {
                if (!m_gamepadMessage.lemonActive && !m_gamepadMessage.Show().isActive)
                {
                    m_gamepadMessage.SetTimerMode();
                    m_gamepadMessage.Show().ExecuteNow();
                }
            }
            else if((m_startPressed || selectIndex != -1 || startIndex != -1) && !m_gamepadMessage.Show().isActive)
            {
                // Latched so the press survives until the intro sequence ends; a visible popup
                // blocks it.
                m_startPressed = true;

                if (!m_appearSequence.IsActive())
                {
                    if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
                    {
                        // The event name uses the session count capped at 25, while the data
                        // carries the uncapped count.
                        int sessionIndex = Mathf.Min(Game.coopWaves.numSessions, 25);

                        string eventStr = "Session Started " + sessionIndex;
                        var data = new Dictionary<string, object> { { "sessions", Game.coopWaves.numSessions } };

                        UnityAnalyticsIntegration.CustomEvent(eventStr, data);

                        if (m_pressAButtonText.lemonActive)
                        {
                            m_pressAButtonText.Show().Stop();
                            m_pressAButtonText.Hide().Execute();
                        }

                        // Select takes precedence when both buttons report a player index.
                        if(selectIndex != -1)
                        {
                            PlayerSelectionAction.Get().startPlayerIndex = selectIndex;
                        }
                        else if (startIndex != -1)
                        {
                            PlayerSelectionAction.Get().startPlayerIndex = startIndex;
                        }
                    }
                    
                    // Stops this action, then animates the button outward: the border grows to 290
                    // over 1.2 s with an in-back ease, and the hide starts after 0.54 s, before
                    // the growth ends.
                    Stop();
                    SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.OnPressStart);
                    m_startButton.mode = ButtonIcon.Mode.Icon;

                    float width = 290f;

                    // With the gamepad icon set, the border is rotated 45 degrees.
                    if(InterfaceManager.Get().IsGamePadIconSet())
                    {
                        m_startButton.borderSquare.transform.Rotate(Vector3.forward * 45f);
                    }


                    RoundedQuad.SizeInterpolation si = m_startButton.borderSquare.GenerateResizeInterpolation(width,width,width + m_startButton.borderSquare.widthThickness,width + m_startButton.borderSquare.heightThickness, 1.2f, 0f, Ease.InBackSuperSuperLight);
                    si.preserveCornerRadius = true;
                    si.Execute();
                    DelayedAction hideButton = new DelayedAction(m_startButton.Hide(),0.54f);
                    hideButton.Execute();

                    return ActionStatus.Stopped;
                }
            }
            else if(Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo && accumTime > 4f && !m_pressAButtonText.lemonActive)
            {
                // In SurvivalDemo, with no start pressed, the hint appears once the action has run
                // for more than 4 s.
                m_pressAButtonText.Show().ExecuteNow();
            }
            
            // After the intro sequence ends, this enables pool preloading, frees the fast-forward
            // icon, and pulses the start button's border with the low end of the music.
            if (!m_appearSequence.IsActive())
            {
                if(!PoolPreloadManager.Get().generateEnabled)
                {
                    PoolPreloadManager.Get().generateEnabled = true;
                }

                FastForwardIconManager.Get().SetNoTarget();
                FastForwardIconManager.Get().gameObject.SetActive(true);

                var audioSources = MusicManager.Get().GetAudioSources(1);
                // Reads the spectrum of channel 0 of the first returned audio source into
                // m_musicSamples.
                audioSources[0].source.GetSpectrumData(m_musicSamples, 0, FFTWindow.BlackmanHarris);

                // Averages only the lowest 16 of 64 bins, then divides by 5; an average of 0.015
                // gives 0.003, which times 330 widens the border by 0.99.
                int numSamples = m_numSamples/4;
                float avLevel = 0f;
                for(var i = 0; i < numSamples; i++)
                {
                    avLevel += m_musicSamples[i];
                }
                avLevel /= numSamples;
                avLevel /= 5;
                
                float buttonSize = 330f;

                bool gamepadIcosSet = InterfaceManager.Get().IsGamePadIconSet();
                float initialWidth;

                // The base inner width depends on the icon set: 1.940703 for gamepad icons and
                // 1.68 otherwise.
                if (gamepadIcosSet)
                {
                    initialWidth = 1.940703f;
                }
                else
                {
                    initialWidth = 1.68f;
                }
                
                float dynamicWidth = initialWidth + avLevel * buttonSize;

                // Moves toward the target by deltaTime × 16 each frame, about 27% per frame at 60
                // fps, which smooths the pulse.
                float newWidth = Mathf.Lerp(m_startButton.borderSquare.inWidth, dynamicWidth, Time.deltaTime * 16f);
                float wt = m_startButton.borderSquare.widthThickness;
                float ht = m_startButton.borderSquare.heightThickness;
                // Automatic vertex updates are turned off, so the four size changes, and the
                // circle conversion for gamepad icons, are applied by the single UpdateVertices
                // call below.
                m_startButton.borderSquare.updateVerticesOnPreopertyChange = false;
                m_startButton.borderSquare.inWidth = newWidth;
                m_startButton.borderSquare.inHeight = newWidth;
                // The outer size adds the border's thickness to the inner size on each axis.
                m_startButton.borderSquare.outWidth = newWidth + wt;
                m_startButton.borderSquare.outHeight = newWidth + ht;
                if (gamepadIcosSet)
                {
                    m_startButton.borderSquare.MakeItCircle();    
                }
                
                m_startButton.borderSquare.UpdateVertices();
            }

			return ActionStatus.Started;
		}
		
		/// <summary>
		/// Undoes OnStart's button registrations, stops the logo animator and fake attack, returns
		/// the fast-forward icon to Action mode with no target, and resets the frame time-scale
		/// override to 1.
		/// </summary>
		protected override void OnFinish()
        {
            ChangeColorPaletteAction.Get().RemoveButton(m_startButton);
            InterfaceManager.Get().UnRegisterButton(m_startButton);

            m_flatHeroesLogo.DisableAnimator();
            m_flatHeroesLogo.fakeAttack.enabled = false;
            
            FastForwardIconManager.Get().mode = FastForwardIconManager.Mode.Action;
            FastForwardIconManager.Get().SetNoTarget();

            TimeManager.Get().overrideFrameScaleTime = 1f;
        }
		
        #endregion


        /// <summary>
        /// Controller connection callback, subscribed in OnStart only for SurvivalDemo; it rewrites
        /// the hint for gamepad or keyboard based on the current connected count.
        /// </summary>
        void OnControllerChanged(lemon.Event caller)
        {
            if (GamePad.numGamepadsConnected > 0)
            {
                m_pressAButtonText.text = "press           on your gamepad";
            }
            else
            {
                m_pressAButtonText.text = "press           on your keyboard";
            }
        }
	}
}
