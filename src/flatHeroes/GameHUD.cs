/*
 * Drives the in-game heads-up display: four corner panels, one per team, each showing a column of
 * colored player squares and a score text, plus a winner mark that follows the marked player's
 * panel. GameHUD.Init builds the panels and winner marks and must run before UpdateActivePlayers,
 * Update, LateUpdate or Restart, since those index the four panel slots directly. Each frame
 * Update refreshes every panel's score text, color and height, then moves the winner mark.
 * LateUpdate pushes the squares into a shared generated mesh when geometry shaders are available.
 * Small action classes let action sequences block or unblock player attacks, reset stats, restart
 * the game, and branch on game mode or state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using lemon;
using lemon.flat;
using lemon.graphic;

namespace flatHeroes
{
    /// <summary>
    /// Runs one UnBlockAttacks action per active player, all in parallel.
    /// </summary>
    class UnblockActivePlayersAtackAction : lemon.ActionParallelList
    {
        public UnblockActivePlayersAtackAction() { }

        protected override void OnStart()
        {
            // The list is rebuilt on every start so it holds the players active at that moment and
            // does not keep actions from an earlier run.
            this.Clear();

            List<PlayerStats> players = PlayerManager.main.activePlayers;
            for (int i = 0; i < players.Count; i++)
            {
                this.Add(players[i].UnBlockAttacks());
            }

            // Children are added before the base start so they are included when the parallel list
            // begins.
            base.OnStart();
        }
    }

    /// <summary>
    /// Mirror of the class above: runs each active player's BlockAttacks action in parallel.
    /// </summary>
    class BlockActivePlayersAtackAction : lemon.ActionParallelList
    {
        public BlockActivePlayersAtackAction() { }

        protected override void OnStart()
        {
            // Cleared for the same reason as in the unblock action: stale entries from a previous
            // start would run again.
            this.Clear();

            PlayerManager playersManager = PlayerManager.main;
            List<PlayerStats> players = playersManager.activePlayers;
            for (int i = 0; i < players.Count; i++)
            {
                this.Add(players[i].BlockAttacks());
            }

            base.OnStart();
        }
    }

    class ResetPlayersStatsAction : lemon.Action
    {
        public ResetPlayersStatsAction() { }

        /// <summary>
        /// Finishes in a single step: resets every active player's stats and reports Stopped so the
        /// enclosing sequence moves on at once.
        /// </summary>
        protected override ActionStatus Step()
        {
            List<PlayerStats> players = PlayerManager.main.activePlayers;
            for (int i = 0; i < players.Count; i++)
            {
                players[i].ResetStats();
            }
            return ActionStatus.Stopped;
        }
    }
    class RestartGameAction : lemon.Action
    {
        public RestartGameAction() { }

        /// <summary>
        /// One-shot step that asks the game to restart and stops immediately.
        /// </summary>
        protected override ActionStatus Step()
        {
            Game.Get().RestartGame();
            return ActionStatus.Stopped;
        }
    }
    





    /// <summary>
    /// Chooses between the two given actions according to whether the current game mode equals the
    /// stored one; the base class does the choosing from ConditionCheck's result.
    /// </summary>
    public class IsGameModeConditinalAction : lemon.ConditionalAction
    {
        Game.Mode gameMode;

        public IsGameModeConditinalAction(Game.Mode gameMode, lemon.Action actionA, lemon.Action actionB)
            : base(actionA, actionB)
        {
            this.gameMode = gameMode;
        }
        /// <summary>
        /// Read when the action runs, not at construction, so the branch follows the mode current
        /// at that moment.
        /// </summary>
        protected override bool ConditionCheck()
        {
            return Game.Get().GetMode() == gameMode;
        }
    }
	
	/// <summary>
	/// Same pattern as the mode check, comparing the current game state instead.
	/// </summary>
	public class IsGameStateConditinalAction : lemon.ConditionalAction
    {
        Game.State gameState;

        public IsGameStateConditinalAction(Game.State gameState, lemon.Action actionA, lemon.Action actionB)
            : base(actionA, actionB)
        {
            this.gameState = gameState;
        }
        protected override bool ConditionCheck()
        {
            return Game.Get().GetState() == gameState;
        }
    }
	

    /// <summary>
    /// Selects one of the given actions using the numeric value of the current game mode.
    /// </summary>
    public class SwitchGameModeAction : lemon.SwitchAction
    {
        public SwitchGameModeAction(List<lemon.Action> actions) : base(actions)
        { }

        /// <summary>
        /// The value is the enum's integer, so the action list must be ordered to match Game.Mode's
        /// numeric values, with an entry for each mode that can occur.
        /// </summary>
        protected override int SwitchCheck()
        {
            return (int)Game.Get().GetMode();
        }
    }
    public class GameHUD : MonoBehaviour
    {
        /// <summary>
        /// Points shows the score as a whole number with a pulse on each change; Seconds shows one
        /// decimal and a looping pulse while it changes; NoScore hides the text and suppresses the
        /// winner mark.
        /// </summary>
        public enum Mode { Seconds, Points, NoScore };
        public Mode mode;

        /// <summary>
        /// Declared order matters: GameHUD.Init casts the slot index to this enum, so slot 0 is top
        /// left, 1 top right, 2 bottom left, 3 bottom right.
        /// </summary>
        public enum TeamHUDPosition
        {
            TOP_LEFT,
            TOP_RIGHT,
            BOT_LEFT,
            BOT_RIGHT
        }

        /// <summary>
        /// One corner panel: a node under the camera holding the team's squares, a separate score
        /// text, and prebuilt actions that slide it in and out and animate the score.
        /// </summary>
        class TeamHUD
        {
            /// <summary>
            /// Wrapper so showing or hiding a panel can be a step inside an action list.
            /// </summary>
            class SetActiveAction : lemon.Action
            {
                TeamHUD m_target;
                bool m_active;
                public SetActiveAction(TeamHUD playerHUD, bool active)
                {
                    m_target = playerHUD;
                    m_active = active;
                }
                protected override ActionStatus Step()
                {
                    m_target.SetActive(m_active);
                    return ActionStatus.Stopped;
                }
            }
            /// <summary>
            /// Sets the panel's remembered score color as an action step.
            /// </summary>
            class SetNextColorAction : lemon.Action
            {
                TeamHUD m_target;
                Color m_color;
                public SetNextColorAction(TeamHUD hud, Color color)
                {
                    m_target = hud;
                    m_color = color;
                }
                public void Set(Color color)
                {
                    m_color = color;
                }
                protected override ActionStatus Step()
                {
                    m_target.m_lastScoreColor = m_color;

                    return ActionStatus.Stopped;
                }
            }

            GameHUD m_owner;
            /// <summary>
            /// Margins are fractions of screen height, spacing is the distance between stacked
            /// squares, and the text offset is the horizontal gap from the squares.
            /// </summary>
            private static float m_squareSize = 0.1f;
            private static float m_margins = 0.1f;
            private static float m_squareSpacing = 0.115f;
            private static float m_textOffset = 0.1f;

            GameMode.Team m_team;
            bool m_isActive;
            GameObject m_mainNode;
            List<GameObject> m_squares;
            List<int> m_playerIndices;
            TextMesh m_text;
            /// <summary>
            /// -1 works as "no score shown yet", so the next Update treats any real score as a
            /// change.
            /// </summary>
            float m_lastScore = -1;
            TeamHUDPosition m_hudPos;
            lemon.TextMeshColorInterpolation m_colorInterpolation;
            lemon.TextMeshSetColor m_hideColorRestore;
            /// <summary>
            /// Sign per corner; only the y sign is used, to stack squares upward from bottom
            /// corners and downward from top ones.
            /// </summary>
            Vector3 m_localizedAxis;

            PositionInterpolation m_squarePositionAppear;
            ActionList m_appearActionList;
            ActionList m_hideActionList;

            ActionList m_scoreActionPoint;
            ActionList m_scoreActionActive;
            Color m_lastScoreColor;
            TextMeshColorInterpolation m_scoreColorAction;
            FloatInterpolation m_restartInterpolation;

            /// <summary>
            /// Resting height for the node, which Update steers back to after temporary offsets.
            /// </summary>
            float m_initialPositionY;

            public TeamHUD(GameHUD owner, TeamHUDPosition pos)
            {
                Camera camera = CameraUtils.main;

                this.m_owner = owner;
                this.m_isActive = false;

                // The node starts far off at (10,10,10) until the appear action moves it.
                this.m_mainNode = new GameObject("TeamHud Node");
                this.m_mainNode.transform.parent = CameraUtils.main.transform;
                this.m_mainNode.transform.position = Vector3.one * 10f;

                this.m_squares = new List<GameObject>(4);
                this.m_playerIndices = new List<int>(4);

                m_text = GamePrefabs.Get().GenerateTextMeshOpenSansLight(); 
                m_text.name = "hud score text";
                // The text is parented to the camera directly, not to the node, so it does not
                // scale with the score pulses and must be destroyed separately.
                m_text.transform.parent = camera.transform;
                m_text.transform.localScale = Vector3.one * 0.02f;
                // Fully transparent until the appear color animation fades it in.
                m_text.color = new Color(0, 0, 0, 0);
                m_text.text = string.Empty;


                this.m_hudPos = pos;
                switch (this.m_hudPos)
                {
                    case TeamHUDPosition.BOT_LEFT:
                        m_localizedAxis = new Vector3(1f, 1f);
                        break;
                    case TeamHUDPosition.BOT_RIGHT:
                        m_localizedAxis = new Vector3(-1f, 1f);
                        break;
                    case TeamHUDPosition.TOP_LEFT:
                        m_localizedAxis = new Vector3(1f, -1f);
                        break;
                    case TeamHUDPosition.TOP_RIGHT:
                        m_localizedAxis = new Vector3(-1f, -1f);
                        break;
                }

                // Height over width; multiplying x margins by this makes the horizontal margin the
                // same number of pixels as the vertical one. For 1920x1080 it is 0.5625, so xEnd =
                // 0.05625 of the width, 108 px, matching y = 0.1 of the height, 108 px.
                float aspect = 1.0f * Screen.height / Screen.width;

                float xStart = 0;
                float xEnd = 0;
                float y = 0;

                float textOffset = 0;

                // xStart lies just outside the screen edge and xEnd the same distance inside it;
                // the panel slides from the first to the second when it appears. Right corners
                // mirror from 1 and anchor the text on the right so it extends toward the center.
                switch (this.m_hudPos)
                {
                    case TeamHUDPosition.BOT_LEFT:
                        xStart = -m_margins*aspect;
                        xEnd = m_margins*aspect;
                        y = m_margins;
                        textOffset = m_textOffset;

                        m_text.anchor = TextAnchor.MiddleLeft;
                        break;
                    case TeamHUDPosition.BOT_RIGHT:
                        xStart = 1f + m_margins*aspect;
                        xEnd = 1f - m_margins*aspect;
                        y = m_margins;
                         textOffset = -m_textOffset;

                        m_text.anchor = TextAnchor.MiddleRight;

                        break;
                    case TeamHUDPosition.TOP_LEFT:
                        xStart = -m_margins*aspect;
                        xEnd = m_margins*aspect;
                        y = 1f - m_margins;
                         textOffset = m_textOffset;

                        m_text.anchor = TextAnchor.MiddleLeft;

                        break;
                    case TeamHUDPosition.TOP_RIGHT:
                        xStart = 1f + m_margins*aspect;
                        xEnd = 1f - m_margins*aspect;
                        y = 1f - m_margins;
                         textOffset = -m_textOffset;

                        m_text.anchor = TextAnchor.MiddleRight;

                        break;
                }

                // A z of 3 is the distance from the camera at which the screen points are placed.
                Vector3 worldStart = camera.ScreenToWorldPoint(new Vector3(xStart * Screen.width, Screen.height * y, 3f));
                Vector3 worldEnd = camera.ScreenToWorldPoint(new Vector3(xEnd * Screen.width, Screen.height * y, 3f));

                m_initialPositionY = worldStart.y;

                // Named by role in the hide animation: appearPos is the off-screen point and
                // startPos the on-screen one; both are offsets from the camera position.
                Vector3 appearPos = worldStart - camera.transform.position;
                Vector3 startPos = worldEnd - camera.transform.position;


                m_text.transform.localPosition = startPos + Vector3.right * textOffset;

                Color specialColor = StyleManager.Get().GetSpecialColor();
                // Same hue as the special color with zero alpha: the start of the fade-in and the
                // value restored after hiding.
                Color hideColor = new Color(specialColor.r, specialColor.g, specialColor.b, 0);


                m_appearActionList = new lemon.ActionList();
                m_appearActionList.timeMode = TimeMode.Real;
               
				
               

				
				
				// Slides the node on screen with overshoot and fades the text from transparent to
				// the special color, that fade delayed by 0.2 s.
				m_squarePositionAppear  = new PositionInterpolation(m_mainNode.transform, appearPos, startPos, 0.5f, Ease.OutBack);
                m_colorInterpolation = new TextMeshColorInterpolation(m_text, hideColor, specialColor, 0.5f, Ease.OutCirc);
                m_colorInterpolation.SetDelay(0.2f);

                m_appearActionList.Add(m_squarePositionAppear);
                m_appearActionList.Add(m_colorInterpolation);


                // Hide sequence: fade text alpha from its current value to 0, slide back off
                // screen, reset the text to the transparent special color, deactivate the panel,
                // and restore the remembered score color.
                TextMeshColorAlphaInterpolation textAppear = new TextMeshColorAlphaInterpolation(m_text, 0, 0.2f, Ease.OutCirc);
                textAppear.useCurrentValueAsStart = true;
                PositionInterpolation squareRest = new PositionInterpolation(m_mainNode.transform, startPos, appearPos, 0.5f, Ease.OutBack);
                m_hideColorRestore = new lemon.TextMeshSetColor(m_text, hideColor);
                m_hideActionList = new lemon.ActionList();
                m_hideActionList.Add(textAppear);
                m_hideActionList.Add(squareRest);
                m_hideActionList.Add(m_hideColorRestore);
                m_hideActionList.Add(new SetActiveAction(this, false));
                m_hideActionList.Add(new DelegateAction(ResetColors));


                // Point pulse: quickly scale up to 1.2 from whatever scale is current, then settle
                // back to 1.
                ScaleInterpolation scaleInterp = new ScaleInterpolation(m_mainNode.transform, Vector3.one * 1.2f, 0.1f, Ease.Explosion);
                scaleInterp.useCurrentValueAsStart = true;
                m_scoreActionPoint = new ActionList();
                m_scoreActionPoint.name = "score action";
                m_scoreActionPoint.Add(scaleInterp);
                m_scoreActionPoint.Add(new ScaleInterpolation(m_mainNode.transform, Vector3.one * 1.2f, Vector3.one, 0.2f, Ease.OutBack));


                // Looping breathe between 1.05 and 1 for timed scores; Update and SetActive turn
                // the looping off to let it end.
                ScaleInterpolation scaleInterpActive1 = new ScaleInterpolation(m_mainNode.transform, Vector3.one * 1.05f, 0.6f, Ease.InOutCirc);
                scaleInterpActive1.useCurrentValueAsStart = true;
                ScaleInterpolation scaleInterpActive2 = new ScaleInterpolation(m_mainNode.transform, Vector3.one, 0.6f, Ease.InOutCirc);
                scaleInterpActive2.useCurrentValueAsStart = true;

                m_scoreActionActive = new lemon.ActionList();
                m_scoreActionActive.name = "score action time";
                m_scoreActionActive.Add(scaleInterpActive1);
                m_scoreActionActive.Add(scaleInterpActive2);
                m_scoreActionActive.SetLooped(true);

                // The 0 and 20 are placeholders; Reset replaces them with the current and initial
                // score before running it.
                m_restartInterpolation = new FloatInterpolation(0f, 20f, 0.6f, Ease.OutCirc);

                // Reused for every score color change; Update sets its endpoints each time.
                m_scoreColorAction = new TextMeshColorInterpolation(m_text, Color.white, Color.white, 0.2f, Ease.InCubic);


                m_lastScoreColor = StyleManager.Get().GetSpecialColor();
            }


            /// <summary>
            /// Rebuilds the square objects only when the team size differs from the current square
            /// count, otherwise only recolors them. An empty team hides the panel; a non-empty one
            /// shows it and triggers the appear animation if it was hidden.
            /// </summary>
            public void UpdateSquares(GameMode.Team team)
            {
                this.m_team = team;
                // Player indices are refilled from the current members on every call.
                this.m_playerIndices.Clear();
                if (this.m_squares.Count != this.m_team.Count)
                {
                    for (int i = 0; i < this.m_squares.Count; i++)
                    {
                        UnityEngine.Object.Destroy(this.m_squares[i]);
                    }
                    this.m_squares.Clear();
                    int numSquare = this.m_team.Count;
                    for (int i = 0; i < numSquare; i++)
                    {
                        Shape square = Shape.GenerateGameObject();
                        square.SetOutContour(m_owner.m_quadContour);
                        GameObject squareGameObject = square.gameObject;
                        squareGameObject.name = "PlayerHUDSquare";
                        squareGameObject.transform.parent = this.m_mainNode.transform;
                        // Example: in a bottom corner the third square (i = 2) sits at y = 2 *
                        // 0.115 = 0.23 above the node origin; top corners use -0.23.
                        squareGameObject.transform.localPosition = GetSquareRelativePosition(i, numSquare) * m_squareSpacing;
                        squareGameObject.transform.localScale = Vector3.one * m_squareSize;
                        this.m_squares.Add(squareGameObject);
                    }
                }

                for (int i = 0; i < this.m_team.Count; i++)
                {
                    Renderer squareRenderer = m_squares[i].GetComponent<Renderer>();
                    squareRenderer.material.color = m_team[i].GetOriginalColor();
                    // With geometry shaders the square is drawn through the generated mesh in
                    // LateUpdate, so its own renderer is turned off to avoid drawing it twice.
                    if (GeneratedGeometriesManager.geometryShadersAvailable)
                    {
                        squareRenderer.enabled = false;
                    }
                    // Stored per square so LateUpdate can tag each generated quad with the
                    // player's index.
                    this.m_playerIndices.Add(this.m_team[i].GetPlayerIndex());
                }

                m_text.GetComponent<Renderer>().enabled = (m_owner.mode != Mode.NoScore);
                SetActive(this.m_team.Count != 0);
            }

            /// <summary>
            /// The caller multiplies by the spacing; x stays 0 so the squares form a vertical
            /// column.
            /// </summary>
            private Vector3 GetSquareRelativePosition(int squareId, int numSquares)
            {
                return new Vector3(0, m_localizedAxis.y * squareId);
            }

            public Transform GetNodeTransform()
            {
                return this.m_mainNode.transform;
            }

            /// <summary>
            /// Both objects are destroyed because the text is not a child of the node.
            /// </summary>
            public void DestroyNodes()
            {
                UnityEngine.Object.Destroy(m_text.gameObject);
                UnityEngine.Object.Destroy(m_mainNode);
            }

            /// <summary>
            /// Returns the same list object on each call, so callers share it.
            /// </summary>
            public lemon.Action DeactiveAction()
            {
                return m_hideActionList;
            }

            /// <summary>
            /// The appear animation starts only on an inactive-to-active transition, so repeated
            /// calls with true do not restart it. Deactivating stops the pulse loop, clears the
            /// text and resets the last score to -1 so reactivation redraws the score.
            /// </summary>
            public void SetActive(bool active)
            {
                this.m_mainNode.SetActive(active);
                m_text.gameObject.SetActive(active);
                if (!m_isActive && active)
                {
                    m_appearActionList.Start();
                }
                if (!active)
                {
                    m_scoreActionActive.SetLooped(false);
                    m_text.text = string.Empty;
                    m_lastScore = -1;
                }

                this.m_isActive = active;
            }

            public void ResetColors()
            {
                m_lastScoreColor = StyleManager.Get().GetSpecialColor();
            }

            public bool IsActive() { return m_isActive; }

            /// <summary>
            /// The first member stands in for the whole team when reading scores. If the mode
            /// resets scores on restart, the restart interpolation counts the shown value from the
            /// current score to the initial one, and Update displays that value while it runs.
            /// </summary>
            public void Reset()
            {
                if (m_team.Count != 0)
                {
                    float score = GameMode.current.GetTeamOfPlayerScore(m_team[0]);
                    float initailScore = GameMode.current.GetInitialScore(m_team[0]);

                    if (GameMode.current.resetScoreOnRestart)
                    {
                        m_restartInterpolation.Set(score, initailScore);
                        m_restartInterpolation.Execute();
                    }
                }

                m_scoreActionActive.SetLooped(false);
            }


            /// <summary>
            /// Runs every frame: refreshes the score text and text color, and for two corners the
            /// node height.
            /// </summary>
            public void Update()
            {
                if (m_isActive)
                {
                    if (m_owner.mode != Mode.NoScore)
                    {
                        // While the restart count is running, its value replaces the live score.
                        if (m_restartInterpolation.IsActive())
                        {
                            if (m_owner.mode == Mode.Points)
                            {

                                // Truncated, so 12.9 shows as 12.
                                int scoreInt = (int)m_restartInterpolation.val;
                                m_text.text = scoreInt.ToString();
                                m_lastScore = scoreInt;
                            }
                            else if (m_owner.mode == Mode.Seconds)
                            {
                                float scoreFloat = m_restartInterpolation.val;
                                m_text.text = scoreFloat.ToString("0.0");
                                m_lastScore = scoreFloat;
                            }
                        }
                        else
                        {
                            float score = GameMode.current.GetTeamOfPlayerScore(m_team[0]);
                            // Exact float comparison: the loop stays on while the score keeps
                            // changing frame to frame and is unlooped on the first frame it holds
                            // still.
                            if (m_lastScore != score)
                            {
                                if (m_owner.mode == Mode.Points)
                                {

                                    m_text.text = ((int)score).ToString();
                                    m_scoreActionPoint.ExecuteMolon();

                                }
                                else if (m_owner.mode == Mode.Seconds)
                                {
                                    m_scoreActionActive.SetLooped(true);
                                    if (!m_scoreActionActive.isActive)
                                    {
                                        // Started only when not already running, so a cycle in
                                        // progress is not restarted.
                                        m_scoreActionActive.Execute();
                                    }
                                    m_text.text = score.ToString("0.0");

                                }

                            }
                            else
                            {
                                m_scoreActionActive.SetLooped(false);
                            }
                            m_lastScore = score;
                        }

                    }
                    else
                    {
                        m_text.text = string.Empty;
                    }
                }

                // Only RGB is compared, so alpha changes from fading in or out do not start a
                // color transition.
                Color newColor = GetScoreColor();
                if (m_lastScoreColor.r != newColor.r || m_lastScoreColor.g != newColor.g || m_lastScoreColor.b != newColor.b)
                {
                    // Starts from the text's current color, so an interrupted transition continues
                    // from where it is.
                    m_scoreColorAction.Set(m_text.color, newColor);
                    m_scoreColorAction.ExecuteMolon();
                }
                m_lastScoreColor = newColor;

                // Captured before the appear list updates: the height the node had before any
                // movement this frame.
                float lastY = m_mainNode.transform.localPosition.y;

                m_appearActionList.Update();

                // The bottom-left panel rises while fast-forward is active. t maps a time factor
                // from 1 to 1.7 onto 0 to 1 and clamps above: a factor of 1.35 gives t = 0.5
                // before easing, and the eased t times 0.03 is added to the resting height.
                if (m_isActive && m_hudPos == TeamHUDPosition.BOT_LEFT)
                {
                    float finalY = m_initialPositionY;
                    if (FastForwardIconManager.Get().targetAction != null)
                    {
                        float maxFactor = 0.03f;

                        float t = Mathf.Min((FastForwardIconManager.Get().timeFactor - 1f),0.7f) / 0.7f;
                        t = lemon.Easings.OutQuad(t);

                        finalY += t * maxFactor;


                        if (finalY < lastY)
                        {
                            finalY = Mathf.Lerp(finalY, m_initialPositionY, Time.deltaTime * 14f);
                        }

                    }
                    else
                    {
                        // Without fast-forward the target is the resting height; the lerp with
                        // deltaTime * 0.2 applies only when the node sits above it.
                        if (finalY < lastY)
                        {
                            finalY = Mathf.Lerp(finalY, m_initialPositionY,Time.deltaTime * 0.2f);
                        }
                    }


                    Vector3 localPos = m_mainNode.transform.localPosition;
                    m_mainNode.transform.localPosition = new Vector3(localPos.x, finalY, localPos.z);
                }


                // The top-right panel drops 0.15 below its rest height while the challenge total
                // score is shown and eases back up afterwards. Unscaled time keeps the speed
                // independent of the game time scale; at 60 fps a factor of 5 covers about 8% of
                // the remaining distance per frame.
                if (m_isActive && m_hudPos == TeamHUDPosition.TOP_RIGHT)
                {

                    float finalY = m_initialPositionY;
                    bool teamsOutOfScreen = (Game.challengeMode.IsShowingTotalScore());
                    if (teamsOutOfScreen)
                    {
                        float offset = -0.15f;

                        finalY = Mathf.Lerp(lastY, m_initialPositionY+offset, Time.unscaledDeltaTime * 5f);

                    }
                    else if (lastY < m_initialPositionY)
                    {
                        finalY = Mathf.Lerp(lastY, m_initialPositionY, Time.unscaledDeltaTime * 4.5f);
                    }

                    Vector3 localPos = m_mainNode.transform.localPosition;

                    m_mainNode.transform.localPosition = new Vector3(localPos.x, finalY, localPos.z);
                }

            }


            /// <summary>
            /// Adds one rounded quad per square to the shared generated mesh at the square's world
            /// position. Size and corner radius come from the shared contour times the square's
            /// scale, with the x scale used for every corner.
            /// </summary>
            public void LateUpdate()
            {
                if (GeneratedGeometriesManager.geometryShadersAvailable)
                {
                    lemon.graphic.GeometryMeshData meshData = GeneratedGeometriesManager.Get().GetMeshData(GeneratedGeometryObject.Type.GenericQuadRoundedSquares);

                    float width = m_owner.m_quadContour.width;
                    float height = m_owner.m_quadContour.height;
                    float cornerRadius = m_owner.m_quadContour.cornerTopLeftRadius;

                    for (int i = 0; i < m_squares.Count; i++)
                    {
                        Vector3 squareWorldPos = m_squares[i].transform.position;
                        Vector3 scale = m_squares[i].transform.localScale;

                        meshData.AddQuadRoundedCorners(squareWorldPos, width * scale.x, height * scale.y, cornerRadius * scale.x, cornerRadius * scale.x, cornerRadius * scale.x, cornerRadius * scale.x, 0.02f, m_playerIndices[i]);
                    }
                }
            }

            /// <summary>
            /// Returns the special color unless, in one of the listed modes, the team's score is at
            /// or below 20 percent of its initial score, in which case the attack color is used.
            /// Example: initial 100 and score 20 give the attack color; an initial score of -1
            /// never does.
            /// </summary>
            public Color GetScoreColor()
            {
                Color scoreColor = StyleManager.Get().GetSpecialColor();

				// An empty team has no first member to read a score from.
				if(m_team.Count == 0) return scoreColor;
				
                switch (Game.Get().GetMode())
                {
                    case Game.Mode.Zones:
                    case Game.Mode.DeathMatch:
                    case Game.Mode.Catch:
                    case Game.Mode.Runner:
                        {



                            if (GameMode.current.GetTeamOfPlayerScore(m_team[0]) <= GameMode.current.GetInitialScore(m_team[0]) * 0.2f && GameMode.current.GetInitialScore(m_team[0]) != -1)
                            {
                                scoreColor = StyleManager.Get().GetAttackColor(-1);
                            }

                            break;
                        }

                    case Game.Mode.Challenges:
                    case Game.Mode.Coop:
                    case Game.Mode.TrialsSingle:
                        {

                            break;
                        }
                    
                    // Unlisted modes log a warning on each call, and Update calls this every
                    // frame.
                    default:
                        {


                            Debug.LogWarning("Implement hud score");

                            break;
                        }
                }
                return scoreColor;
            }

            /// <summary>
            /// Reapplies the palette: recolors squares, changes the text hue while keeping its
            /// current alpha, and updates the colors inside the appear and hide actions so later
            /// transitions use the new palette.
            /// </summary>
            public void OnPaleteChange()
            {
                // Indexes the team by square index, which relies on UpdateSquares having made both
                // counts equal.
                for (int i = 0; i < m_squares.Count; i++)
                {
                    Renderer squareRenderer = m_squares[i].GetComponent<Renderer>();
                    squareRenderer.material.color = m_team[i].GetOriginalColor();
                }
                Color specialColor = StyleManager.Get().GetSpecialColor();
                Color hideColor = new Color(specialColor.r, specialColor.g, specialColor.b, 0);

                m_text.color = new Color(specialColor.r, specialColor.g, specialColor.b, m_text.color.a);
                // Stored so the next Update sees no RGB change and does not start a transition.
                m_lastScoreColor = m_text.color;

                m_colorInterpolation.Set(hideColor, specialColor, 0.5f, Ease.OutCirc);
                m_hideColorRestore.Set(hideColor);

            }
        }

        /// <summary>
        /// Four panels indexed by TeamHUDPosition; Update also indexes them with a player index.
        /// </summary>
        TeamHUD[] m_playerHuds;
        /// <summary>
        /// One winner mark per player index, created once and reused across Init calls.
        /// </summary>
        WinerSquare[] m_winnerSquares = new WinerSquare[4];
        ActionParallelList m_deactiveAction;
        /// <summary>
        /// Shared by every panel's squares; LateUpdate reads its size and corner radius.
        /// </summary>
        QuadRoundedCornersContour m_quadContour;

        /// <summary>
        /// Only allocates the slots; they stay null until Init fills them.
        /// </summary>
        public GameHUD()
        {
            m_playerHuds = new TeamHUD[4];

        }

        /// <summary>
        /// Creates the winner marks on the first call only, resets them on every call, builds a
        /// fresh shared contour, then replaces all four panels. Existing panels have their objects
        /// destroyed first so repeated Init calls do not leave text and nodes under the camera.
        /// </summary>
        public void Init(PlayerStats[] players)
        {
            if (m_winnerSquares[0] == null)
            {
                for (int i = 0; i < m_winnerSquares.Length; i++)
                {
                    m_winnerSquares[i] = WinerSquare.GenerateGameObject();
                    m_winnerSquares[i].attachedToTarget = true;
                    m_winnerSquares[i].Init();
                    m_winnerSquares[i].followPlayer = false;
                    m_winnerSquares[i].SetTarget(null);
                }
            }

            for (int i = 0; i < m_winnerSquares.Length; i++)
            {
                m_winnerSquares[i].Reset();
            }

            m_quadContour = new QuadRoundedCornersContour();
            m_quadContour.width = 1f;
            m_quadContour.height = 1f;
            m_quadContour.cornerRadius = StyleManager.Get().playerRoundness;
            StyleManager.Get().playerQuadrilaterals.Add(m_quadContour);

            // One parallel action hides every panel and every winner mark together.
            m_deactiveAction = new ActionParallelList();
            for (int i = 0; i < m_playerHuds.Length; i++)
            {
                if (m_playerHuds[i] != null)
                {
                    m_playerHuds[i].DestroyNodes();
                }
                // The slot index becomes the corner.
                m_playerHuds[i] = new TeamHUD(this, (TeamHUDPosition)i);
                m_deactiveAction.Add(m_playerHuds[i].DeactiveAction());
            }


            for (int i = 0; i < m_winnerSquares.Length; i++)
            {
                m_deactiveAction.Add(m_winnerSquares[i].Hide());
            }
        }
        public bool IsCornerEmpty(TeamHUDPosition HUDPosition)
        {
            return !(m_playerHuds[(int)HUDPosition].IsActive());
        }
        /// <summary>
        /// Panel i gets teams[i], so the array needs at least four non-null entries, with an empty
        /// team for each unused corner.
        /// </summary>
        public void UpdateActivePlayers(GameMode.Team[] teams)
        {
            for (int i = 0; i < m_playerHuds.Length; i++)
            {
                m_playerHuds[i].UpdateSquares(teams[i]);
            }
        }

        public lemon.Action DeactiveAction()
        {
            return m_deactiveAction;
        }
        public void Restart()
        {
            for (int i = 0; i < m_playerHuds.Length; i++)
            {
                m_playerHuds[i].Reset();
            }
        }
        /// <summary>
        /// After refreshing the panels, attaches the marked player's winner square to that player's
        /// panel and detaches all others. winnerIndex stays -1 when nobody is marked or scores are
        /// hidden, so every mark is detached.
        /// </summary>
        public void Update()
        {

            for (int i = 0; i < m_playerHuds.Length; i++)
            {
                m_playerHuds[i].Update();

            }
            int winnerIndex = (-1);
            PlayerStats winner = GameMode.current.markedPlayer;
            if (winner != null && mode != Mode.NoScore)
            {
                winnerIndex = winner.GetPlayerIndex();
                if (m_playerHuds[winnerIndex].IsActive())
                {
                    Transform transform = m_playerHuds[winner.GetPlayerIndex()].GetNodeTransform();

                    // The target is set only on the first frame of following, not reassigned every
                    // frame.
                    if (!m_winnerSquares[winnerIndex].followPlayer)
                    {
                        m_winnerSquares[winnerIndex].SetTarget(transform);
                    }

                    m_winnerSquares[winnerIndex].followPlayer = true;
                    m_winnerSquares[winnerIndex].SetScale(0.35f);
                }

            }

            for (int i = 0; i < m_winnerSquares.Length; i++)
            {
                if (i != winnerIndex)
                {
                    m_winnerSquares[i].followPlayer = false;
                    // Cleared only when set, which avoids a SetTarget call on every frame.
                    if (m_winnerSquares[i].m_target != null)
                    {
                        m_winnerSquares[i].SetTarget(null);
                    }
                }
            }
        }
        public void LateUpdate()
        {

            // Same guard as in each panel's LateUpdate.
            if (GeneratedGeometriesManager.geometryShadersAvailable)
            {
                for (int i = 0; i < m_playerHuds.Length; i++)
                {
                    m_playerHuds[i].LateUpdate();
                }
            }
        }

        /// <summary>
        /// The index is a player index; the kill-mark action starts immediately.
        /// </summary>
        public void AddKillWinnerMark(int index)
        {

            m_winnerSquares[index].AddKill().Execute();

        }

        /// <summary>
        /// Forwards the palette change to all four panels.
        /// </summary>
        public void OnPaleteChange()
        {

            for (int i = 0; i < m_playerHuds.Length; i++)
            {
                m_playerHuds[i].OnPaleteChange();
            }
        }



    }
}
