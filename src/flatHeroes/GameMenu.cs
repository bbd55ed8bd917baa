/*
 * Builds the main menu flow and the animated return to it, around one shared menu action that both
 * classes reach through static members. GameMenu.Init creates that menu action, the transition
 * from menu to player selection, and the "gameMenu" action list that holds them, then relays calls
 * to the menu action. GoMenuTransitionAction, each time it starts, rebuilds a parallel animation
 * from the shared menu state. The animation brings in the title logo and places up to four player
 * squares around the menu icon. Most GameMenu relays dereference the menu action, so Init must
 * have run before them.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes
{
    public class GameMenu
    {
        /// <summary>
        /// Also serves as the "already initialised" flag: Init returns at once while it is
        /// non-null, so repeated Init calls keep the first logo and squares.
        /// </summary>
        private static ActionList m_actionList = null;

        public static MenuToPlayersTransitionAction menuToPlayersTransition;

        private static GameMenuAction m_gameMenuAction;

        public static MenuLockerHijacker menuLockerHijacker;

        public static void Init(FlatHeroesLogo titleLogo, PlayerStats[] playerSquares)
        {
            if (m_actionList != null)
            {
                return;
            }

            // The transition is built before the list so it can be exposed through the public
            // static field and also added as the list's second entry.
            menuToPlayersTransition = new MenuToPlayersTransitionAction(titleLogo, playerSquares);

            m_actionList = new ActionList();
            m_actionList.name = "gameMenu";

            m_gameMenuAction = new GameMenuAction(titleLogo, playerSquares);
            // Added in this order: menu action, menu-to-players transition, then the shared player
            // selection action.
            m_actionList.Add(m_gameMenuAction);
            m_actionList.Add(menuToPlayersTransition);
            m_actionList.Add(PlayerSelectionAction.Get());

            menuLockerHijacker = new MenuLockerHijacker();
        }

        public static ActionList GetAction()
        {
            return m_actionList;
        }

        public static GameMenuAction GetMenuAction()
        {
            return m_gameMenuAction;
        }

        /// <summary>
        /// The survival demo build always returns a fixed pair of labels without touching the menu
        /// action, so this branch works even before Init.
        /// </summary>
        public static List<string> GetSelectedMenuOptions()
        {
            if (Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
            {
                List<string> labels = new List<string>();
                labels.Add("Flat Heroes");
                labels.Add("survival demo");
                return labels;

            }
            else
            {
                return m_gameMenuAction.GetSelectedMenuOptions();
            }
        }

        public static void SetChallengeRank(int levelIndex, int rank)
        {
            // Challenge ranks reach the menu only while its action is active; calls at any other
            // time are dropped.
            if (m_gameMenuAction.isActive)
            {
                m_gameMenuAction.SetChallengeRank(levelIndex, rank);
            }
        }

        /// <summary>
        /// Unlike the guarded relays below, this and ResetValues and GetMenuIconNode throw a
        /// NullReferenceException if Init has not run.
        /// </summary>
        public static float GetMenuOffsetY()
        {
            return m_gameMenuAction.GetMenuOffsetY();
        }

        public static void ResetValues()
        {
            m_gameMenuAction.ResetValues();
        }

        public static void OpenMenuFromDefaultNextTime()
        {
            if (m_gameMenuAction != null)
            {
                m_gameMenuAction.OpenMenuFromDefaultNextTime();
            }
        }

        public static void SetLastPlayedWavesLevel(int worldIndex, int lastPlayedLevel, flatHeroes.CoopWaves.Mode universe)
        {
            if (m_gameMenuAction != null)
            {
                m_gameMenuAction.SetLastPlayedWavesLevel(worldIndex, lastPlayedLevel, universe);
            }
        }

        public static void SetComingFrom(GoMenuTransitionAction.ComeFrom comeFrom)
        {
            if (m_gameMenuAction != null)
            {
                m_gameMenuAction.SetComingFrom(comeFrom);
            }
        }

        public static Transform GetMenuIconNode()
        {
            return m_gameMenuAction.GetMenuIconNode();
        }
    }

    public class GoMenuTransitionAction : ActionList
    {
        public enum ComeFrom
        {
            Intro,
            Game,
            Pause
        }

        /// <summary>
        /// Zero or less adds the title animation without a DelayedAction wrapper.
        /// </summary>
        public float titleAppearDelay = 0;

        public float titleTransitionTime = 0.4f;

        public float delayBetweenPlayerBring = 0.1f;

        public float moveSquaresTime = 0.4f;

        public GoMenuTransitionAction(FlatHeroesLogo titleLogo, PlayerStats[] playerSquares, ComeFrom comeFrom)
        {
            m_titleLogo = titleLogo;
            m_playerSquares = playerSquares;
            m_comeFrom = comeFrom;

            name = "go menu transition";
        }

        protected override void OnStart()
        {
            // Children are cleared and rebuilt on every start, so the same instance can be
            // replayed with the current player count and camera size.
            Clear();

            GameMenu.SetComingFrom(m_comeFrom);

            MusicManager.gamePlayExperience = 0;

            GameMenu.ResetValues();

            int numPlayers = PlayerManager.numPlayers;

            Camera mainCamera = CameraUtils.main;

            float width = mainCamera.pixelWidth;
            float height = mainCamera.pixelHeight;

            float dist = 0.08f;
            float offsetY = 0.05f;

            // The menu centre sits at the middle of the screen, raised by 5% of its height, two
            // units in front of the camera.
            Vector3 menuPos = mainCamera.ScreenToWorldPoint(new Vector3(0.5f * width, (0.5f + offsetY) * height, 2));

            Vector3[] playerPositions = new Vector3[4];

            // Paired by index, the signs give the corners in the order (-1,-1), (-1,1), (1,1),
            // (1,-1). Each is scaled by 0.08 and rotated into the menu icon's frame, so player 2
            // lands at menuPos plus the icon's (0.08, 0.08). With these four-entry arrays, more
            // than four players would index out of range.
            float[] posX = new float[] { -1, -1, 1, 1 };
            float[] posY = new float[] { -1, 1, 1, -1 };

            Transform menuIconNode = GameMenu.GetMenuIconNode();

            for (int i = 0; i < numPlayers; ++i)
            {
                playerPositions[i] = menuPos + menuIconNode.TransformDirection(new Vector3(posX[i] * dist, posY[i] * dist));
            }

            // The title ends at the horizontal centre, 82% of the way up the screen.
            Vector3 titleEndScreenPos = CameraUtils.main.ScreenToWorldPoint(new Vector3(0.5f * width, 0.82f * height, 2));

            float titleStartScale = 0.7f;

            ActionParallelList titleAction = new ActionParallelList();
            titleAction.Add(new ActivateGameObject(m_titleLogo.gameObject, true));

            PositionInterpolation titleMov;

            // Returning from a game, the title drops 0.5 units from above at fixed scale 0.7, and
            // the winner square is placed above it in the palette's special colour. From the intro
            // or pause, the title moves from where it is and scales up with a current-value start.
            if (m_comeFrom == ComeFrom.Game)
            {
                titleMov = new PositionInterpolation(m_titleLogo.transform, titleEndScreenPos + Vector3.up * 0.5f, titleEndScreenPos, titleTransitionTime, Ease.InOutSin);
                m_titleLogo.transform.localScale = Vector3.one * titleStartScale;

                m_titleLogo.winnerSquare.transform.position = titleEndScreenPos + Vector3.up * 0.8f;

                m_titleLogo.winnerSquare.SetColor(StyleManager.currentPalette.special);
            }
            else
            {
                titleMov = new PositionInterpolation(m_titleLogo.transform, titleEndScreenPos, titleTransitionTime, Ease.InOutSin);
                ScaleInterpolation titleScale = new ScaleInterpolation(m_titleLogo.transform, 0.01f, titleStartScale, titleTransitionTime, Ease.InCirc);
                titleScale.useCurrentValueAsStart = true;

                titleAction.Add(titleScale);
            }


            titleAction.Add(titleMov);

            // Players squares
            ActionParallelList playerSquaresAction = new ActionParallelList();
            ActionParallelList playerSquaresScalAction = new ActionParallelList();

            float scaleTime = 0.2f;

            float currDelay = 0;
            float delayPerPlayer = delayBetweenPlayerBring;

            // currDelay grows for every index, active or not, so player i's actions start at i ×
            // 0.1 s by default.
            for (int i = 0; i < numPlayers; ++i)
            {
                // Active squares fly and shrink to their corner after their delay, and drop their
                // team colour and symbols.
                if (Game.playerManager.IsPlayerActive(i))
                {
                    PositionInterpolation movAction = new PositionInterpolation(m_playerSquares[i].transform, playerPositions[i], moveSquaresTime, Ease.InSin);
                    movAction.useLocalValues = false;
                    Action scaleAction = new ScaleInterpolation(m_playerSquares[i].transform, Vector3.one * 0.11f, scaleTime, Ease.InSin);

                    playerSquaresAction.Add(new DelayedAction(movAction, currDelay));
                    playerSquaresScalAction.Add(new DelayedAction(scaleAction, currDelay));

                    m_playerSquares[i].SetTeam(-1, Color.black);

                    m_playerSquares[i].c_playerSymbolsManager.Hide();
                }
                else
                {
                    // Inactive squares are made active, placed on their corner at once as
                    // front-transparent icons, and coloured later. For i = 2 with the defaults,
                    // the colour arrives at 0.2 + 0.4 = 0.6 s.
                    Game.playerManager.AddActivePlayer();
                    m_playerSquares[i].Reparent();
                    // set up
                    m_playerSquares[i].transform.rotation = Quaternion.identity;

                    Color color = StyleManager.Get().GetPlayerColour(m_playerSquares[i].GetPlayerIndex());

                    m_playerSquares[i].allowPaletteRotate = true;

                    m_playerSquares[i].SetColor(color, false);

                    m_playerSquares[i].SetMode(PlayerStats.Mode.Icon);

                    m_playerSquares[i].transform.position = playerPositions[i];
                    m_playerSquares[i].transform.localScale = Vector3.one * 0.11f;

                    Color colour = StyleManager.Get().GetPlayerColour(i);

                    m_playerSquares[i].c_twoSidedMeshControl.SetFrontTransparent();

                    playerSquaresAction.AddWithDelay(new PlayerStats.SetColorAction(m_playerSquares[i], colour), currDelay + moveSquaresTime);
                }

                // Every square's movement is switched off, so none can be steered while the menu
                // animation plays.
                m_playerSquares[i].c_playerMovement.mode = PlayerMovement.Mode.Off;

                currDelay += delayPerPlayer;
            }

            // Title, scaling, movement, the optional label growth and a 0.05 s wait all run
            // together, so the whole lasts as long as its slowest branch.
            ActionParallelList ret = new ActionParallelList();

            if (titleAppearDelay > 0)
            {
                ret.Add(new DelayedAction(titleAction, titleAppearDelay));
            }
            else
            {
                ret.Add(titleAction);
            }

            ret.Add(playerSquaresScalAction);
            ret.Add(playerSquaresAction);

            if (m_titleLogo.labelText != FlatHeroesLogo.LabelText.None)
            {
                ret.Add(new ScaleInterpolation(m_titleLogo.textLabel.transform, 0.09f, 0.4f, Ease.OutQuad));
            }

            // delay for title origin move
            ret.Add(new WaitAction(0.05f));

            Add(ret);

            m_titleLogo.labelPositionOffset = new Vector3(0.032f, -0.072f, 0.0f);

            // Called last so the base list starts with the freshly added parallel action as its
            // only child.
            base.OnStart();
        }

        private FlatHeroesLogo m_titleLogo;

        private PlayerStats[] m_playerSquares;

        private ComeFrom m_comeFrom;
    }

}
