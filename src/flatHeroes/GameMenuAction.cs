/*
 * Builds and runs the main menu as a tree of horizontal option rows. GameMenuAction is a per-frame
 * action: OnStart builds a tree of GameSubMenu rows whose GameMenuOption entries may each point to
 * a child row, and Step forwards input to the root row, which recurses into whichever child is
 * open. Each option holds layout data: paddings, where the four player squares go when it is
 * current, labels, badges and a left bar. The row owns the pooled text objects and their tweens
 * and recomputes every target in AnimateOptionChange. When the root Update returns false,
 * OnOptionSelected turns the chosen index at each depth into a match setup and stores that path so
 * the next OnStart reopens it. Several pieces are static and shared by every row: the icon
 * rotation tween, the onSubMenuOpen event with its reused data object, and the total menu time.
 */
using lemon;
using System.Collections.Generic;
using UnityEngine;

namespace flatHeroes
{
    /// <summary>
    /// Stays running while Step returns Started; Step returns Stopped only after OnOptionSelected
    /// accepts a leaf choice, and OnFinish then tears down the button, texts and badges.
    /// </summary>
    public class GameMenuAction : ActionList
    {
        /// <summary>
        /// One entry in a row: its title, the four player-square targets used while it is the
        /// current entry, horizontal paddings, optional labels, an optional left bar and an
        /// optional child row. An inactive entry is skipped by navigation and left out of the
        /// layout, unless it is still fading in.
        /// </summary>
        private class GameMenuOption
        {
            /// <summary>
            /// Base distance in world units between neighbouring visible entries; GetTextOptionPos
            /// multiplies slot differences by it, and GenerateSetActive starts the padding tween at
            /// its negative.
            /// </summary>
            public static float s_defaultPadding = 2.2f;
            /// <summary>
            /// FlatHeroesText.Count marks a title given as a raw string; InitMenu registers a
            /// translated text mesh only when the id is not Count, so raw titles do not change with
            /// the language.
            /// </summary>
            private LocalizationManager.FlatHeroesText m_textId;
            private string m_translatedTextParameter = string.Empty;
            private string m_optionTitle;
            /// <summary>
            /// Extra gap placed before this entry to split the row into sections; GetTextOptionPos
            /// adds it to every slot that lies beyond this entry, seen from the current one.
            /// </summary>
            private float m_extraPadding;
            /// <summary>
            /// Half the rendered title width, corrected for the parent scale, written by
            /// GameSubMenu.UpdatePaddings; labels and the left bar use it to keep clear of the text
            /// edges.
            /// </summary>
            private float m_wordPadding;
            /// <summary>
            /// Target scale of the left bar quad: it grows to this height on show or hover and
            /// shrinks to zero height on hide, keeping the same width.
            /// </summary>
            private float m_leftbarWidth = 0.015f;
            private float m_leftBarHeight = 0.4f;
            private bool m_showLeftBar;
            private Quadrilateral m_leftBar;
            private float m_textOffsetY;
            /// <summary>
            /// The three per-player arrays hold one slot per player square, indexed 0 to 3.
            /// Positions are offsets from the screen point the rows use as the square centre.
            /// </summary>
            private Vector3[] m_playerPos;
            private float[] m_playerScale;
            private float[] m_playerAnimDelay;
            private GameSubMenu m_subOption;
            private bool m_active;
            /// <summary>
            /// Set by GenerateSetActive and cleared by GetOverridenAlpha once the alpha tween is
            /// running. Until then the entry counts as appearing even though no tween frame has
            /// passed.
            /// </summary>
            private bool m_appearing;
            private FloatInterpolation m_paddingInterpolation;
            private FloatInterpolation m_alphaInterpolation;
            /// <summary>
            /// A single parallel list filled through AddExternalHoverAction; the same instance is
            /// added into every hover action that GetExtraHoverAction builds.
            /// </summary>
            private ActionParallelList m_externalHoverActions = new ActionParallelList();
            /// <summary>
            /// Badge type for an entry. SquareCompleted uses a pooled completion badge. Rank1 to
            /// Rank4 become rank object index value minus one, so Rank1 gives 0 and Rank4 gives 3.
            /// None means no badge.
            /// </summary>
            public enum PowerSquare
            {
                None,
                SquareCompleted,
                Rank1,
                Rank2,
                Rank3,
                Rank4,

                Count
            }
            private PowerSquare m_hasPowerSquare;
            private MenuLabel m_menuLabel;
            private DailyWinnersMenuLabel m_extraMenuLabel;

            /// <summary>
            /// Translates the id right away into the cached title. The entry starts active and not
            /// appearing, with zero paddings, zero delays and every square at the origin with scale
            /// 0.
            /// </summary>
            public GameMenuOption(LocalizationManager.FlatHeroesText textId)
            {
                m_active = true;
                m_textId = textId;
                m_optionTitle = LocalizationManager.Get().GetTranslatedText(textId).stringText;
                m_playerPos = new Vector3[4];
                m_playerScale = new float[4];
                m_playerAnimDelay = new float[4];
                for (int i = 0; i < 4; ++i)
                {
                    m_playerAnimDelay[i] = 0f;
                }
                m_extraPadding = 0f;
                m_wordPadding = 0f;
                m_appearing = false;
            }

            /// <summary>
            /// Keeps the string as the title unchanged and stores textId as Count, so InitMenu
            /// never links this entry to the localisation system.
            /// </summary>
            public GameMenuOption(string textString)
            {
                m_active = true;
                m_textId = LocalizationManager.FlatHeroesText.Count;
                m_optionTitle = textString;
                m_playerPos = new Vector3[4];
                m_playerScale = new float[4];
                m_playerAnimDelay = new float[4];
                for (int i = 0; i < 4; ++i)
                {
                    m_playerAnimDelay[i] = 0f;
                }
                m_extraPadding = 0f;
                m_wordPadding = 0f;
                m_appearing = false;
            }

            public LocalizationManager.FlatHeroesText textId { get { return m_textId; } }

            public string translatedTextParameter { get { return m_translatedTextParameter; } }

            public bool hasLeftBar { get { return m_showLeftBar; } }

            /// <summary>
            /// Stores the parameter so InitMenu can register it with the text mesh, then
            /// re-translates the title. For example, WorldX with "3" gives the title for world 3.
            /// </summary>
            public void SetTranslatedTextParameter(string parameter)
            {
                m_translatedTextParameter = parameter;
                m_optionTitle = LocalizationManager.Get().GetTranslatedTextWithParameter(textId, parameter).stringText;
            }

            /// <summary>
            /// Marks the entry active at once, so navigation and GetOptionIndex count it straight
            /// away; the fade runs only when the returned action runs. Alpha goes from 0 to 1 over
            /// 1 s. Padding goes from -2.2 to extra plus word padding with an OutBack overshoot.
            /// The hover action starts 0.1 s in.
            /// </summary>
            public Action GenerateSetActive()
            {
                SetActive(true);
                m_appearing = true;
                ActionParallelList setNewValueAction = new ActionParallelList();
                m_alphaInterpolation = new FloatInterpolation(0f, 1f, 1f, Ease.InSin);
                m_paddingInterpolation = new FloatInterpolation(-s_defaultPadding, m_extraPadding + m_wordPadding, 1f, Ease.OutBack);
                setNewValueAction.Add(m_alphaInterpolation);
                setNewValueAction.Add(m_paddingInterpolation);
                setNewValueAction.AddWithDelay(GetExtraHoverAction(), 0.1f);
                return setNewValueAction;
            }

            public void SetActive(bool active)
            {
                m_active = active;
            }

            public bool IsActive()
            {
                return m_active;
            }

            /// <summary>
            /// True from GenerateSetActive until the alpha tween ends. Layout and OpenMenu treat an
            /// appearing entry as present, but GetNumActiveOptions does not.
            /// </summary>
            public bool IsAppearing()
            {
                return m_appearing || (m_alphaInterpolation != null && m_alphaInterpolation.isActive);
            }

            public void SetMenuLabel(MenuLabel menuLabel)
            {
                m_menuLabel = menuLabel;
            }

            public void SetExtraMenuLabel(DailyWinnersMenuLabel menuLabel)
            {
                m_extraMenuLabel = menuLabel;
            }

            public MenuLabel GetMenuLabel()
            {
                return m_menuLabel;
            }

            /// <summary>
            /// Hides and pools only the regular label. The hide action it queues also turns the
            /// extra label Off and shrinks the left bar when those exist. The field is cleared at
            /// once, while the removal is still playing, so a later SetMenuLabel can attach a new
            /// label without waiting.
            /// </summary>
            public void RemoveOnlyRegularLabel()
            {
                if(m_menuLabel != null)
                {
                    ActionList removeAction = new ActionList();
                    removeAction.Add(GetExtraHideAction());
                    removeAction.Add(new WaitAction(0.4f));
                    removeAction.Add(new SetParentAction(m_menuLabel.transform, null));
                    // Stops the localisation system from writing into the label text before the
                    // label goes back to the pool and is reused.
                    removeAction.Add(new LocalizationManager.RemoveTranslatedTextMeshAction(m_menuLabel.text.textMesh));
                    removeAction.Add(InstancePoolManager<MenuLabel>.Get().GenerateAddInstanceToPoolAction(m_menuLabel));
                    removeAction.Execute();
                    m_menuLabel = null;
                }
            }
            /// <summary>
            /// Runs one removal chain per label: the shared hide action, a 0.4 s wait, unparent,
            /// then back to the pool. Only the regular label's text mesh is unregistered from
            /// translation. Neither field is cleared, so this is meant for final teardown from
            /// GameSubMenu.DestroyInstances.
            /// </summary>
            public void DestroyMenuLabel()
            {
                if (m_menuLabel != null)
                {
                    ActionList dissapearAction = new ActionList();
                    dissapearAction.Add(GetExtraHideAction());
                    dissapearAction.Add(new WaitAction(0.4f));                    
                    dissapearAction.Add(new SetParentAction(m_menuLabel.transform, null));
                    dissapearAction.Add(new LocalizationManager.RemoveTranslatedTextMeshAction(m_menuLabel.text.textMesh));
                    dissapearAction.Add(InstancePoolManager<MenuLabel>.Get().GenerateAddInstanceToPoolAction(m_menuLabel));
                    dissapearAction.Execute();
                }
                if(m_extraMenuLabel != null)
                {
                    ActionList dissapearAction = new ActionList();                    
                    dissapearAction.Add(GetExtraHideAction());
                    dissapearAction.Add(new WaitAction(0.4f));
                    dissapearAction.Add(new SetParentAction(m_extraMenuLabel.transform, null));
                    dissapearAction.Add(InstancePoolManager<DailyWinnersMenuLabel>.Get().GenerateAddInstanceToPoolAction(m_extraMenuLabel));
                    dissapearAction.Execute();
                }
            }

            /// <summary>
            /// Offsets are relative to the option parent. The regular label sits at x = 0.1 + word
            /// padding, y = 0.25, past the right edge of the title. The extra label sits at x =
            /// -0.4 - word padding, y = -0.053, past the left edge. Both therefore follow the title
            /// width.
            /// </summary>
            public void SetMenuLabelFollowObject(Transform parentObject)
            {
                if (m_menuLabel != null)
                {
                    m_menuLabel.SetFollowObject(parentObject, new Vector3(0.1f + m_wordPadding, 0.25f, 0f));
                }
                if (m_extraMenuLabel != null)
                {
                    m_extraMenuLabel.SetFollowObject(parentObject, new Vector3(-0.4f - m_wordPadding, -0.053f, 0f));
                }
            }

            /// <summary>
            /// Called each frame from GameSubMenu.Update and on each padding refresh. The width is
            /// refreshed and the text colour copied first, so labels fade and recolour with the
            /// title, and then the labels are re-placed against the option parent.
            /// </summary>
            public void UpdateLabel(TwoSidedWithTextControl myTextObject, TextMesh textMesh)
            {
                if (m_menuLabel != null)
                {
                    m_menuLabel.UpdateWidth();
                    m_menuLabel.color = textMesh.color;
                }
                if (m_extraMenuLabel != null)
                {
                    m_extraMenuLabel.UpdateWidth();
                    m_extraMenuLabel.color = textMesh.color;
                }
                SetMenuLabelFollowObject(myTextObject.transform.parent);
            }

            /// <summary>
            /// Brings labels to CircleShape only if they are neither expanded nor heading there, so
            /// a label that a hover is expanding is not collapsed by the later show call. The left
            /// bar grows back to full height over 0.1 s from its current scale.
            /// </summary>
            public Action GetExtraShowAction()
            {
                ActionParallelList sequence = new ActionParallelList();
                if(m_menuLabel != null && m_menuLabel.GetCurrentState() != MenuLabel.State.Expanded && m_menuLabel.GetTargetState()!=MenuLabel.State.Expanded)
                {
                    sequence.Add(m_menuLabel.SetState(MenuLabel.State.CircleShape));
                }
                if (m_extraMenuLabel != null && m_extraMenuLabel.GetCurrentState() != DailyWinnersMenuLabel.State.Expanded && m_extraMenuLabel.GetTargetState() != DailyWinnersMenuLabel.State.Expanded)
                {
                    sequence.Add(m_extraMenuLabel.SetState(DailyWinnersMenuLabel.State.CircleShape));
                }
                if (m_showLeftBar)
                {
                    ScaleInterpolation setLeftBarppearing = new ScaleInterpolation(m_leftBar.transform, new Vector3(m_leftbarWidth, m_leftBarHeight, 1f), 0.1f, Ease.OutQuad);
                    setLeftBarppearing.useCurrentValueAsStart = true;
                    sequence.Add(setLeftBarppearing);
                }
                return sequence;
            }

            /// <summary>
            /// Turns labels Off and shrinks the left bar to zero height, all wrapped in a 0.1 s
            /// delay. Callers that pool labels wait 0.4 s after this action before unparenting.
            /// </summary>
            public Action GetExtraHideAction()
            {
                ActionParallelList sequence = new ActionParallelList();
                if (m_menuLabel != null)
                {
                    sequence.Add(m_menuLabel.SetState(MenuLabel.State.Off));
                }
                if (m_extraMenuLabel != null)
                {
                    sequence.Add(m_extraMenuLabel.SetState(DailyWinnersMenuLabel.State.Off));
                }
                if (m_showLeftBar)
                {
                    ScaleInterpolation setLeftBarppearing = new ScaleInterpolation(m_leftBar.transform, new Vector3(m_leftbarWidth, 0f, 1f), 0.1f, Ease.InQuad);
                    setLeftBarppearing.useCurrentValueAsStart = true;
                    sequence.Add(setLeftBarppearing);
                }
                return new DelayedAction(sequence, 0.1f);
            }

            public void AddExternalHoverAction(Action newExternalHoverAction)
            {
                m_externalHoverActions.Add(newExternalHoverAction);
            }

            /// <summary>
            /// Expands both labels, grows the left bar over 0.2 s and appends the shared external
            /// hover list. With a completion badge, that list spins and pulses the badge on every
            /// hover.
            /// </summary>
            public Action GetExtraHoverAction()
            {
                ActionParallelList sequence = new ActionParallelList();
                if (m_menuLabel != null)
                {
                    sequence.Add(m_menuLabel.SetState(MenuLabel.State.Expanded));
                }
                if (m_extraMenuLabel != null)
                {
                    sequence.Add(m_extraMenuLabel.SetState(DailyWinnersMenuLabel.State.Expanded));
                }
                if (m_showLeftBar)
                {
                    ScaleInterpolation setLeftBarppearing = new ScaleInterpolation(m_leftBar.transform, new Vector3(m_leftbarWidth, m_leftBarHeight, 1f), 0.2f, Ease.OutQuad);
                    setLeftBarppearing.useCurrentValueAsStart = true;
                    sequence.Add(setLeftBarppearing);
                }
                sequence.Add(m_externalHoverActions);
                return sequence;
            }

            /// <summary>
            /// Collapses labels back to CircleShape and leaves the left bar as it is;
            /// AnimateOptionChange pairs it with GetExtraShowAction for entries that are not
            /// current.
            /// </summary>
            public Action GetExtraUnHoverAction()
            {
                ActionParallelList sequence = new ActionParallelList();
                if (m_menuLabel != null)
                {
                    sequence.Add(m_menuLabel.SetState(MenuLabel.State.CircleShape));
                }
                if (m_extraMenuLabel != null)
                {
                    sequence.Add(m_extraMenuLabel.SetState(DailyWinnersMenuLabel.State.CircleShape));
                }
                return sequence;
            }

            /// <summary>
            /// Creates the bar with zero height, so it stays invisible until a show or hover action
            /// grows it. It is registered with the palette changer under the Special colour type so
            /// it recolours with the theme. Calling this twice replaces the reference without
            /// removing the first quad.
            /// </summary>
            public void AddLeftBar()
            {
                m_showLeftBar = true;
                m_leftBar = Quadrilateral.GenerateGameObject();
                m_leftBar.name = "leftBar";
                m_leftBar.AddOffset(-Vector3.up * 0.1f);
                m_leftBar.transform.localScale = new Vector3(m_leftbarWidth, 0f, 1f);
                m_leftBar.color = StyleManager.Get().GetSpecialColor();
                ChangeColorPaletteAction.Get().AddLemonObject(m_leftBar, Palette.ColorType.Special);
            }

            /// <summary>
            /// Parents the bar under the option parent and places it left of the title centre. For
            /// example, extra padding 0.7 and word padding 1.0 give word spacing 0.2, so x = -((2.2
            /// + 0.7) * 0.5 + 0.2) = -1.65.
            /// </summary>
            public void UpdateLeftBar(Transform parentObject)
            {
                if (m_showLeftBar)
                {
                    m_leftBar.transform.parent = parentObject;
                    m_leftBar.transform.localPosition = -Vector3.right * ((s_defaultPadding + m_extraPadding) * 0.5f + GetWordSpacing());
                }
            }

            /// <summary>
            /// Unregisters the bar from palette changes, plays the hide action immediately and
            /// destroys the quad after 1 s, which leaves the 0.1 s delayed shrink time to play.
            /// </summary>
            public void DestroyLeftBar()
            {
                if (m_showLeftBar)
                {
                    ChangeColorPaletteAction.Get().RemoveLemonObject(m_leftBar);
                    GetExtraHideAction().ExecuteMolon();
                    DestroyGameObject des = new DestroyGameObject(m_leftBar.gameObject);
                    des.SetDelay(1f);
                    des.Execute();
                }
            }

            public void SetWordPadding(float padding)
            {
                m_wordPadding = padding;
            }

            public void SetExtraPadding(float padding)
            {
                m_extraPadding = padding;
            }

            /// <summary>
            /// While the entry fades in, returns a quarter of (padding tween value - extra padding
            /// + word padding); otherwise 0. At the start, with value -2.2, extra 0 and word 0.5,
            /// it gives (-2.2 - 0 + 0.5) * 0.25 = -0.425. GetTextOptionPos adds this to the slot
            /// number of every other entry while this one is current.
            /// </summary>
            public float GetAppearingPadding()
            {
                if(m_appearing || (m_paddingInterpolation != null && m_paddingInterpolation.isActive))
                {
                    return (m_paddingInterpolation.val - m_extraPadding + m_wordPadding) * 0.25f;
                }
                return 0f;
            }

            /// <summary>
            /// While appearing, returns the live padding tween value in place of the stored
            /// padding, so the gap opens gradually; OpenMenu also reads this value when passing
            /// padding on.
            /// </summary>
            public float GetExtraPadding()
            {
                if (m_appearing || (m_paddingInterpolation != null && m_paddingInterpolation.isActive))
                {
                    return m_paddingInterpolation.val;
                }
                return m_extraPadding;
            }

            public float GetWordPadding()
            {
                return m_wordPadding;
            }

            /// <summary>
            /// Only the part of the half width above 0.8 counts as extra spacing. For example, 1.1
            /// gives 0.3 and 0.6 gives 0, so only long titles push their neighbours away.
            /// </summary>
            public float GetWordSpacing()
            {
                return Mathf.Max(0f, m_wordPadding - 0.8f);
            }

            /// <summary>
            /// Returns -1 when no override applies; any value of 0 or more replaces the text alpha
            /// and forces the Special colour. The first call while the alpha tween is running
            /// clears m_appearing, so after the tween ends the entry stops counting as appearing.
            /// Before the tween starts, the flag alone keeps the override at the tween's start
            /// value.
            /// </summary>
            public float GetOverridenAlpha()
            {
                if(m_alphaInterpolation != null && m_alphaInterpolation.isActive)
                {
                    m_appearing = false;
                    return m_alphaInterpolation.val;
                }
                if(m_appearing)
                {
                    return m_alphaInterpolation.val;
                }
                return -1f;
            }

            public void SetHasPowerSquare(PowerSquare powerSquareType)
            {
                m_hasPowerSquare = powerSquareType;
            }

            public PowerSquare GetHasPowerSquare()
            {
                return m_hasPowerSquare;
            }

            public string GetTitle()
            {
                return m_optionTitle;
            }

            public void SetOffsetY(float offset)
            {
                m_textOffsetY = offset;
            }

            public float GetOffsetY()
            {
                return m_textOffsetY;
            }

            /// <summary>
            /// Player index 0 to 3; the arrays are fixed at length 4 and no bounds check is done.
            /// </summary>
            public void SetPlayerPos(int i, Vector3 pos)
            {
                m_playerPos[i] = pos;
            }

            public void SetPlayerScale(int i, float scale)
            {
                m_playerScale[i] = scale;
            }

            public void SetPlayerAnimDelay(int i, float delay)
            {
                m_playerAnimDelay[i] = delay;
            }

            public Vector3 GetPlayerPos(int i)
            {
                return m_playerPos[i];
            }

            public float GetPlayerScale(int i)
            {
                return m_playerScale[i];
            }

            public float GetPlayerAnimDelay(int i)
            {
                return m_playerAnimDelay[i];
            }

            /// <summary>
            /// The child row opened when this entry is selected; null makes the entry a leaf, so
            /// selecting it ends the row Update with false.
            /// </summary>
            public void SetSubOption(GameSubMenu subOption)
            {
                m_subOption = subOption;
            }

            public GameSubMenu GetSubOption()
            {
                return m_subOption;
            }
        }

        /// <summary>
        /// A single row of entries. Per entry it owns the parent transform, the pooled two-sided
        /// text, and the position, scale and colour tweens. It also holds the current index, the
        /// open flag and a link to its parent row. The row being navigated is the one with
        /// m_menuOptionOpened set; the rows above it stay closed but keep their current index,
        /// which forms the selected path.
        /// </summary>
        private class GameSubMenu
        {
            /// <summary>
            /// One shared data object is reused for every onSubMenuOpen dispatch; its list is
            /// cleared and refilled each time, so listeners must read it during the dispatch.
            /// </summary>
            private static EventSelectData ms_selectedEventData = new EventSelectData();
            public class EventSelectData : EventData
            {
                public int depth;
                public bool comingFromTop;
                /// <summary>
                /// The chosen index at each depth, from the root down to the row that just opened,
                /// so its length equals depth.
                /// </summary>
                public List<int> selectedOptions = new List<int>(4);
            }

            /// <summary>
            /// Vertical placement of this row; InitMenu and SetYOffset give each child its parent's
            /// value minus 0.5, so every depth sits half a unit lower than the one above.
            /// </summary>
            private float m_yOffset = 0.1f;
            private PlayerStats[] m_playerSquares;
            private string m_subMenuTitle;
            private GameMenuOption[] m_menuOptions;
            /// <summary>
            /// Index into the full entry array, hidden entries included; GetOptionIndex turns it
            /// into the visible slot number.
            /// </summary>
            private int m_currMenuOption;
            private bool m_menuOptionOpened;
            private Transform[] m_optionParent;
            private TwoSidedWithTextControl[] m_optionTexts;
            private MenuMiniRank[] m_optionsMiniRanks;
            private lemon.ActionParallelList m_optionsTextRotationAction;
            private PositionInterpolation[] m_squareInterpolation;
            private ScaleInterpolation[] m_squareScaleInterpolation;
            private PositionInterpolation[] m_optionTextsPosInterpolation;
            private ScaleInterpolation[] m_optionTextsScaleInterpolation;
            private TextMeshColorInterpolation[] m_optionTextsColorInterpolation;
            private ActionParallelList m_changeOptionTextAction;
            private ActionParallelList m_changeOptionSquaresAction;
            private GameSubMenu m_parentMenu;
            private float timeAccum;
            /// <summary>
            /// Created by the first InitMenu of any row and reused by all later rows. It rotates
            /// the parent of the player squares by -90 degrees about z per visible slot, which
            /// turns the whole square cluster.
            /// </summary>
            private static RotationInterpolation m_rotationAction = null;
            /// <summary>
            /// Text scales: the current entry of the open row uses 1.12, other entries of that row
            /// use 0.9, and every entry of a closed row uses 0.7.
            /// </summary>
            private static float scaleOpenSelected = 1.12f;
            private static float scaleOpenNotSelected = 0.9f;
            private static float scaleNotOpen = 0.7f;
            /// <summary>
            /// Shake played when a move hits the end of the row; it is public so OnOptionSelected
            /// can reuse it to shake a locked level number.
            /// </summary>
            public lemon.ActionParallelList m_buzzItAction = new lemon.ActionParallelList();
            /// <summary>
            /// Controller that was holding or releasing Select on the first frame in the row. One
            /// later Select release from that controller is ignored, so the press that opened the
            /// menu does not select an entry; the value goes back to -1 once that controller
            /// releases.
            /// </summary>
            private int controllerIndexInitial = -1;
            private bool firstFrameInMenu = true;
            public GameSubMenu(string menuTitle, PlayerStats[] playerSquares)
            {
                m_subMenuTitle = menuTitle;
                m_playerSquares = playerSquares;
            }

            /// <summary>
            /// Throws if InitMenu has not run, because the entry array is still null.
            /// </summary>
            public GameMenuOption currentOption { get { return m_menuOptions[m_currMenuOption]; } }

            public void SetParentMenu(GameSubMenu parentMenu)
            {
                m_parentMenu = parentMenu;
            }

            /// <summary>
            /// Must run once before any other row method, since they all index m_menuOptions. Child
            /// rows must already be initialised, because SetYOffset walks their entries. The
            /// default index is clamped, so 5 with four entries gives 3. The texts start in the
            /// Special colour with alpha 0, so they are invisible until AnimateOptionChange raises
            /// the alpha.
            /// </summary>
            public void InitMenu(GameMenuOption[] menuOptions, int defaultOption)
            {
                m_menuOptions = menuOptions;
                m_currMenuOption = Mathf.Clamp(defaultOption, 0, menuOptions.Length - 1);
                // Only the first initialised row creates the shared rotation, aimed at the visible
                // slot of its own default entry. The parent of square 0 must already be the icon
                // node, which OnStart ensures.
                if (m_rotationAction == null)
                {
                    Transform iconNode = m_playerSquares[0].transform.parent;
                    m_rotationAction = new RotationInterpolation(iconNode, Vector3.back * (float)GetOptionIndex(m_currMenuOption) * 90f, 0.2f, Ease.InOutQuad);
                    m_rotationAction.useCurrentValueAsStart = true;
                }

                for (int i = 0; i < m_menuOptions.Length; ++i)
                {
                    GameSubMenu subMenu = m_menuOptions[i].GetSubOption();
                    if (subMenu != null)
                    {
                        // Each child is placed 0.5 lower and linked back so OnMenuOpen can walk to
                        // the root and CloseMenuAndOpenParent can climb.
                        subMenu.SetYOffset(m_yOffset - 0.5f);
                        subMenu.SetParentMenu(this);
                    }
                }

                ChangeColorPaletteAction colorChanger = ChangeColorPaletteAction.Get();
                m_optionParent = new Transform[m_menuOptions.Length];
                m_optionTexts = new TwoSidedWithTextControl[m_menuOptions.Length];
                m_optionTextsPosInterpolation = new PositionInterpolation[m_menuOptions.Length];
                m_optionTextsScaleInterpolation = new ScaleInterpolation[m_menuOptions.Length];
                m_optionTextsColorInterpolation = new TextMeshColorInterpolation[m_menuOptions.Length];
                m_optionsMiniRanks = new MenuMiniRank[m_menuOptions.Length];
                m_optionsTextRotationAction = new ActionParallelList();
                m_optionsTextRotationAction.name = "menu text animation";
                m_optionsTextRotationAction.couldBeDuplicated = true;

                Color specialColor = StyleManager.Get().GetSpecialColor();
                Color textColor = new Color(specialColor.r, specialColor.g, specialColor.b, 0f);
                InstancePoolManager<TwoSidedWithTextControl> menuOptionPool = InstancePoolManager<TwoSidedWithTextControl>.Get();
                LocalizationManager localizationManager = LocalizationManager.Get();
                for (int i = 0; i < m_menuOptions.Length; ++i)
                {
                    m_optionParent[i] = new GameObject("optionParent" + i).transform;
                    // Text objects come from a pool; DestroyInstances returns them, unregisters
                    // them from translation, and destroys the option parent afterwards.
                    m_optionTexts[i] = menuOptionPool.GetInstance();
                    m_optionTexts[i].transform.SetParentAndReset(m_optionParent[i]);
                    if(m_menuOptions[i].textId != LocalizationManager.FlatHeroesText.Count)
                    {
                        localizationManager.AddTranslatedTextMesh(m_optionTexts[i].GetTextMesh(), m_menuOptions[i].textId, m_menuOptions[i].translatedTextParameter);
                    }
                    m_optionTexts[i].SetText(m_menuOptions[i].GetTitle());
                    m_optionTexts[i].SetTextColor(textColor);
                    // The three tweens start with zero duration and from the current value;
                    // AnimateOptionChange later sets a real duration and target on these same
                    // objects, so they are never replaced.
                    m_optionTextsPosInterpolation[i] = new PositionInterpolation(m_optionParent[i].transform, GetTextOptionPos(i), 0f, Ease.InCirc);
                    m_optionTextsPosInterpolation[i].useCurrentValueAsStart = true;
                    m_optionTextsScaleInterpolation[i] = new ScaleInterpolation(m_optionTexts[i].transform, Vector3.one * GetTextOptionScale(i), 0f, Ease.InCirc);
                    m_optionTextsScaleInterpolation[i].useCurrentValueAsStart = true;
                    m_optionTextsColorInterpolation[i] = new TextMeshColorInterpolation(m_optionTexts[i].GetTextMesh(), GetTextOptionColor(i), 0f, Ease.InCirc);
                    m_optionTextsColorInterpolation[i].useCurrentValueAsStart = true;
                    colorChanger.AddText(m_optionTexts[i].GetTextMesh());

                    // The rendered width is measured right after SetText so the label offsets and
                    // the left bar start in the right place.
                    m_menuOptions[i].SetWordPadding(GetWordPadding(m_optionTexts[i].GetTextMesh()));
                    switch (m_menuOptions[i].GetHasPowerSquare())
                    {
                        // A completion badge is pooled, recoloured with the palette, and given a
                        // hover effect. The effect spins it 180 degrees over 0.6 s, scales it up
                        // 1.2 times over 0.3 s, then scales it back over 0.24 s starting at 0.3 s.
                        // The effect is wrapped in ExecuteAction so each hover starts it as its
                        // own action.
                        case GameMenuOption.PowerSquare.SquareCompleted:
                            MenuLevelCompleteRank scoreObject = InstancePoolManager<MenuLevelCompleteRank>.Get().GetInstance();
                            scoreObject.Init();
                            scoreObject.AttachToOption(m_optionParent[i], m_optionTexts[i].GetTextMesh());
                            ChangeColorPaletteAction.Get().AddLemonObject(scoreObject, Palette.ColorType.Special);
                            m_optionsMiniRanks[i] = (MenuMiniRank)scoreObject;
                            float initscale = scoreObject.transform.localScale.x;
                            float toScale = initscale * 1.2f;
                            float time = 0.6f;
                            ActionParallelList rotateAndScale = new ActionParallelList();
                            rotateAndScale.Add(new RotationInterpolationEuler(scoreObject.transform, Vector3.zero, Vector3.forward * 180f, time, Ease.OutSin));
                            rotateAndScale.Add(new ScaleInterpolation(scoreObject.transform, initscale, toScale, time * 0.5f, Ease.OutQuad));
                            rotateAndScale.AddWithDelay(new ScaleInterpolation(scoreObject.transform, toScale, initscale, time * 0.4f, Ease.OutSin), time * 0.5f);

                            m_menuOptions[i].AddExternalHoverAction(new ExecuteAction(rotateAndScale));
                            break;
                        case GameMenuOption.PowerSquare.Rank1:
                        case GameMenuOption.PowerSquare.Rank2:
                        case GameMenuOption.PowerSquare.Rank3:
                        case GameMenuOption.PowerSquare.Rank4:
                            // Rank1 to Rank4 map to object index 0 to 3, so Rank3 gives index 2.
                            MenuLevelScoreRank rankObject = MenuLevelScoreRank.GenerateObject((int)m_menuOptions[i].GetHasPowerSquare() - 1);
                            rankObject.AttachToOption(m_optionParent[i], m_optionTexts[i].GetTextMesh());
                            ChangeColorPaletteAction.Get().AddLemonObject(rankObject, Palette.ColorType.Special);
                            m_optionsMiniRanks[i] = rankObject;
                            break;
                    }
                    m_menuOptions[i].SetMenuLabelFollowObject(m_optionParent[i]);

                }

                // All four squares go to the current entry's layout around the screen point at 50%
                // width and 55% height, 2 units from the camera. These two tweens work in local
                // space and are later retargeted, not rebuilt.
                m_squareInterpolation = new PositionInterpolation[4];
                m_squareScaleInterpolation = new ScaleInterpolation[4];
                Camera cam = CameraUtils.main;
                float pixelWidth = cam.pixelWidth;
                float pixelHeight = cam.pixelHeight;
                Vector3 midPosition = cam.ScreenToWorldPoint(new Vector3(0.5f * pixelWidth, 0.55f * pixelHeight, 2f));
                for (int i = 0; i < 4; ++i)
                {
                    Vector3 targetPos = midPosition + m_menuOptions[m_currMenuOption].GetPlayerPos(i);
                    m_squareInterpolation[i] = new PositionInterpolation(m_playerSquares[i].transform, targetPos, 0.1f, Ease.InCirc);
                    m_squareInterpolation[i].SetLocal(true);
                    m_squareScaleInterpolation[i] = new ScaleInterpolation(m_playerSquares[i].transform, Vector3.one * m_menuOptions[m_currMenuOption].GetPlayerScale(i), 0.1f, Ease.InCirc);
                }
                m_changeOptionSquaresAction = new ActionParallelList();
                m_changeOptionSquaresAction.name = "menu text animation";
                m_changeOptionSquaresAction.couldBeDuplicated = true;
                for (int i = 0; i < 4; ++i)
                {
                    m_changeOptionSquaresAction.Add(m_squareInterpolation[i]);
                    m_changeOptionSquaresAction.Add(m_squareScaleInterpolation[i]);
                }

                m_changeOptionTextAction = new ActionParallelList();
                for (int i = 0; i < m_optionTextsPosInterpolation.Length; ++i)
                {
                    m_changeOptionTextAction.Add(m_optionTextsPosInterpolation[i]);
                    m_changeOptionTextAction.Add(m_optionTextsScaleInterpolation[i]);
                    m_changeOptionTextAction.Add(m_optionTextsColorInterpolation[i]);
                }

                // Runs once so the texts take their first position, scale and alpha right away;
                // later calls go through AnimateOptionChange.
                m_changeOptionTextAction.Execute();
            }

            private void UpdatePaddings()
            {
                for (int i = 0; i < m_menuOptions.Length; ++i)
                {
                    UpdatePaddings(i);
                }
            }

            /// <summary>
            /// Measures the text again, since language or parameter changes alter its width, then
            /// moves the labels and the left bar to match the new width.
            /// </summary>
            private void UpdatePaddings(int index)
            {
                TextMesh f = m_optionTexts[index].GetTextMesh();
                m_menuOptions[index].SetWordPadding(GetWordPadding(f));
                m_menuOptions[index].UpdateLabel(m_optionTexts[index], f);
                m_menuOptions[index].UpdateLeftBar(m_optionParent[index]);
            }

            /// <summary>
            /// Half the world width of the text renderer, divided by the local x scale of the text
            /// mesh's parent. For example, extents 0.63 with parent scale 0.9 gives 0.7.
            /// </summary>
            private float GetWordPadding(TextMesh textMesh)
            {
                float extents = textMesh.GetComponent<Renderer>().bounds.extents.x;
                float scale = textMesh.transform.parent.localScale.x;
                extents /= scale;
                return extents;
            }

            /// <summary>
            /// Moves the row and, recursively, its children 0.5 lower per level, then re-animates
            /// so the texts tween to the new height.
            /// </summary>
            public void SetYOffset(float yOffset)
            {
                m_yOffset = yOffset;
                for (int i = 0; i < m_menuOptions.Length; ++i)
                {
                    GameSubMenu subMenu = m_menuOptions[i].GetSubOption();
                    if (subMenu != null)
                    {
                        subMenu.SetYOffset(m_yOffset - 0.5f);
                    }
                }
                AnimateOptionChange();
            }

            /// <summary>
            /// Counts entries up to and including arrayIndex that are active or appearing, minus
            /// one, giving the visible slot. For [A, hidden, C], index 2 gives 1. It gives -1 if no
            /// entry up to that index is visible.
            /// </summary>
            public int GetOptionIndex(int arrayIndex)
            {
                int num = -1;
                for (int i = 0; i <= arrayIndex; ++i)
                {
                    if(m_menuOptions[i].IsActive() || m_menuOptions[i].IsAppearing())
                    {
                        ++num;
                    }
                }
                return num;
            }

            public GameMenuOption GetMenuOptions(int index)
            {
                return m_menuOptions[index];
            }

            /// <summary>
            /// Counts only entries already active; entries still appearing are active too, since
            /// GenerateSetActive sets the flag first.
            /// </summary>
            public int GetNumActiveOptions()
            {
                int i = 0;
                for (int j = 0; j < m_menuOptions.Length; ++j)
                {
                    if (m_menuOptions[j].IsActive())
                    {
                        ++i;
                    }
                }
                return i;
            }

            /// <summary>
            /// Returns true to keep the menu running and false when a leaf entry was selected; the
            /// false travels up through each parent row to GameMenuAction.Step. Each frame at most
            /// one of these runs: movement animation, hold handling, select or back.
            /// </summary>
            public bool Update(bool isInSurvivalStore, bool isInWorldsMenu)
            {
                // Input is ignored entirely while the survival unlock animation plays.
                if(Game.challengeMode.IsUnlockAnimationPlaying())
                {
                    return true;
                }
                // On the first frame in a row, remember which controller holds or just released
                // Select, and restart the row timer.
                if (firstFrameInMenu)
                {
                    controllerIndexInitial = MenuInput.GetButton("Select");
                    if (controllerIndexInitial == -1)
                    {
                        controllerIndexInitial = MenuInput.GetButtonUp("Select");
                    }
                    timeAccum = 0f;
                }
                firstFrameInMenu = false;
                timeAccum += Time.deltaTime;

                GameSubMenu subMenu = m_menuOptions[m_currMenuOption].GetSubOption();
                // An open child row takes all input; this row does nothing else this frame.
                if (subMenu != null && subMenu.IsOpen(true))
                {
                    return subMenu.Update(isInSurvivalStore, isInWorldsMenu);
                }

                int lastMenuOption = m_currMenuOption;
                bool updateText = false;

                int direction = 0; // 1 right, -1 left
                // Right move: find the last active entry, then step right past inactive ones. For
                // [A, B hidden, C] with current 0, the last active is 2; the first step lands on
                // hidden B, so it steps again to C. If the current entry is already the last
                // active one, updateText stays false and the row shakes.
                if(MenuInput.Get().GetJoystickDirection(MenuInput.Joystick.Left, MenuInput.JoystickDirection.Right) || MenuInput.Get().GetJoystickDirection(MenuInput.Joystick.Right, MenuInput.JoystickDirection.Right))
                {
                    direction = 1;
                    int lastActiveLocalOption = m_menuOptions.Length - 1;
                    while (!m_menuOptions[lastActiveLocalOption].IsActive())
                    {
                        --lastActiveLocalOption;
                    }
                    updateText = m_currMenuOption != lastActiveLocalOption;
                    m_currMenuOption = Mathf.Min(m_currMenuOption + 1, lastActiveLocalOption);
                    while (updateText && !m_menuOptions[m_currMenuOption].IsActive())
                    {
                        updateText = m_currMenuOption != lastActiveLocalOption;
                        if(updateText)
                            m_currMenuOption = Mathf.Min(m_currMenuOption + 1, lastActiveLocalOption);
                        else
                            --m_currMenuOption;
                    }

                    // Only the main row turns the icon, and not when the new current entry is the
                    // last (Exit) entry. The turn is -90 degrees per visible slot; a running
                    // rotation is restarted from the current angles instead of started again.
                    if (m_subMenuTitle == "MainMenu" && m_currMenuOption != m_menuOptions.Length - 1)
                    {
                        int index = GetOptionIndex(m_currMenuOption);
                        m_rotationAction.Set(m_playerSquares[0].transform.parent.eulerAngles, Vector3.back * (float)index * 90f, 0.25f, Ease.InOutQuad);
                        if (m_rotationAction.IsActive())
                        {
                            m_rotationAction.Start();
                        }
                        else
                        {
                            m_rotationAction.Execute();
                        }
                    }

                    // End of row reached: shake entries from five before the current one to four
                    // after it. Amplitude is 0.04 scaled by InSin(max(0, 1 - d / 4)), so it is
                    // largest at the current entry and zero from distance 4. Each step of distance
                    // adds 0.055 s of delay, so the shake ripples outward.
                    if (!updateText)
                    {
                        m_buzzItAction.Clear();
                        for (int i = Mathf.Max(m_currMenuOption - 5, 0); i < m_optionTexts.Length && i < m_currMenuOption + 5; ++i)
                        {
                            float ampl = Easings.InSin( Mathf.Max(0f, 1f - Mathf.Abs(m_currMenuOption - i) / 4f)) * 0.04f;
                            float delay = Mathf.Abs(m_currMenuOption - i) * 0.055f;
                            m_buzzItAction.AddWithDelay(new BuzzAction(m_optionTexts[i].GetTextMesh().transform, 0.5f, 4, -Vector3.right, ampl, Ease.InOutSin, true), delay);
                        }
                        m_buzzItAction.Execute();
                    }
                }
                else if(MenuInput.Get().GetJoystickDirection(MenuInput.Joystick.Left, MenuInput.JoystickDirection.Left) || MenuInput.Get().GetJoystickDirection(MenuInput.Joystick.Right, MenuInput.JoystickDirection.Left))
                {
                    // Left move mirrors the right move, stopping at index 0; here the main row
                    // rotation check looks at the entry that was current before the move.
                    direction = -1;
                    updateText = m_currMenuOption != 0;
                    m_currMenuOption = Mathf.Max(m_currMenuOption - 1, 0);
                    while (updateText && !m_menuOptions[m_currMenuOption].IsActive())
                    {
                        updateText = m_currMenuOption != 0;
                        if (updateText)
                            m_currMenuOption = Mathf.Max(m_currMenuOption - 1, 0);
                        else
                            ++m_currMenuOption;
                    }

                    if (m_subMenuTitle == "MainMenu" && lastMenuOption != m_menuOptions.Length - 1)
                    {
                        int index2 = GetOptionIndex(m_currMenuOption);
                        m_rotationAction.Set(m_playerSquares[0].transform.parent.eulerAngles, Vector3.back * (float)index2 * 90f, 0.25f, Ease.InOutQuad);
                        if (m_rotationAction.IsActive())
                        {
                            m_rotationAction.Start();
                        }
                        else
                        {
                            m_rotationAction.Execute();
                        }
                    }

                    if (!updateText)
                    {
                        m_buzzItAction.Clear();
                        // The loop runs from the far right down to the current entry, and the
                        // shake pushes right, the opposite of the right-move case.
                        for (int i = Mathf.Min(m_currMenuOption + 5, m_optionTexts.Length - 1); i >= 0 && i > m_currMenuOption - 5; --i)
                        {
                            float ampl = Easings.InSin(Mathf.Max(0f, 1f - Mathf.Abs(m_currMenuOption - i) / 4f)) * 0.04f;
                            float delay = Mathf.Abs(m_currMenuOption - i) * 0.055f;
                            m_buzzItAction.AddWithDelay(new BuzzAction(m_optionTexts[i].GetTextMesh().transform, 0.5f, 4, Vector3.right, ampl, Ease.InOutSin, true), delay);
                        }
                        m_buzzItAction.Execute();
                    }
                }
                if (updateText)
                {
                    // Pans the move sound across the row: the pan is current / (count - 1) - 0.5,
                    // so the first entry gives -0.5 and the last +0.5. This code runs only after a
                    // real move, which needs at least two entries.
                    AudioSource source = SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.MenuSelectOption);
                    float panStereo = -(1f - ((float)m_currMenuOption / ((float)m_menuOptions.Length - 1)) - 0.5f);
                    source.panStereo = panStereo;
                }
                int buttonIndex = MenuInput.GetButtonUp("Select");
                // Always the root row, so the hijacker sees the path from the top whichever row is
                // running.
                GameMenuAction.GameSubMenu menu = GameMenu.GetMenuAction().m_gameMenu;

                // A move only starts the animation. Otherwise, in order: the locker hijacker, the
                // survival store or the world unlock receives a hold on Select, read as held, not
                // released. Only when none of them applies does a Select release count as a
                // choice.
                if (m_currMenuOption != lastMenuOption)
                {
                    AnimateOptionChange();
                } else if (GameMenu.menuLockerHijacker.WantToHijackThis(menu.GetChosenOptionIfOpen(0), menu.GetChosenOptionIfOpen(1), menu.GetChosenOptionIfOpen(2)))
                {
                    int controllerHeld = MenuInput.GetButton("Select");
                    if (controllerHeld != -1)
                    {
                        GameMenu.menuLockerHijacker.HoldSelectThisFrame();
                    }
                }
                else if (isInSurvivalStore)
                {
                    int controllerHeld = MenuInput.GetButton("Select");
                    if (controllerHeld != -1)
                    {
                        Game.challengeMode.HoldBuyThisFrame();
                    }
                } else if (isInWorldsMenu)
                {
                    int controllerHeld = MenuInput.GetButton("Select");
                    if (controllerHeld != -1)
                    {
                        Game.coopWaves.HoldBuyThisFrame();
                    }
                }
                else if(buttonIndex != -1 && buttonIndex != controllerIndexInitial)
                {
                    GameMenuAction.GameSubMenu sub = m_menuOptions[m_currMenuOption].GetSubOption();
                    if (sub != null)
                    {
                        CloseMenu();
                        sub.OpenMenu(true);
                        AnimateOptionChange();
                        return true;
                    }
                    else
                    {
                        firstFrameInMenu = true;
                        return false;
                    }
                }

                // Back closes this row and reopens the parent row in the backward direction; the
                // root has no parent, so Back does nothing there.
                if (MenuInput.GetButtonUp("Previous") != -1 && m_parentMenu != null)
                {
                    CloseMenu();
                    m_parentMenu.OpenMenu(false);
                    AnimateOptionChange();
                    return true;
                }

                if(controllerIndexInitial == buttonIndex)
                {
                    controllerIndexInitial = -1;
                }

                // Each frame, labels and badges copy the colour of their text, so they follow its
                // fade and palette tweens.
                for (int i = 0; i < m_menuOptions.Length; ++i)
                {
                    TextMesh t = m_optionTexts[i].GetTextMesh();
                    m_menuOptions[i].UpdateLabel(m_optionTexts[i], t);
                    if (m_menuOptions[i].GetHasPowerSquare() != GameMenuOption.PowerSquare.None)
                    {
                        m_optionsMiniRanks[i].color = t.color;
                    }
                }
                return true;
            }

            /// <summary>
            /// Used while the unlock sequence runs instead of Update: positions snap to their
            /// targets each frame, and alpha follows GetTextOptionColorAlpha, so a newly shown
            /// entry fades in through its alpha override.
            /// </summary>
            public void UpdateOptionsUnlocking()
            {
                for (int i = 0; i < m_optionTexts.Length; ++i)
                {
                    m_optionParent[i].transform.position = GetTextOptionPos(i);
                    Color color = m_optionTexts[i].GetTextMesh().color;
                    color = new Color(color.r, color.g, color.b, GetTextOptionColorAlpha(i));
                    m_optionTexts[i].SetTextColor(color);

                }
            }

            /// <summary>
            /// Flips the text of a just-unlocked entry to show at once; OnStart calls it while
            /// building the unlock sequence.
            /// </summary>
            public void UnlockingOption(int optionIndex)
            {
                m_optionTexts[optionIndex].RotateToShowText(TwoSidedMeshControl.RotateDirection.HorizontalDown).Execute();
            }

            /// <summary>
            /// Some row names get special handling on open. World rows clamp the current entry to
            /// the number of unlocked worlds, capped at the last index. Level rows clamp it between
            /// 1 and the number of unlocked levels, keeping focus off speed-run slot 0. For
            /// example, 3 unlocked levels with current 7 gives 3. The waves and dark-world rows
            /// also switch the dark music off or on.
            /// </summary>
            public void OpenMenu(bool comingFromTop)
            {
                if (m_subMenuTitle.StartsWith("WavesModes"))
                {
                    MusicManager.Get().SetDarkAudioEnabled(false);
                }
                else if (m_subMenuTitle.StartsWith("WorldMenu"))
                {
                    m_currMenuOption = Mathf.Clamp(m_currMenuOption, 0, Mathf.Min(Game.coopWaves.GetNumWorldsUnlocked(false), m_menuOptions.Length - 1));
                }
                else if (m_subMenuTitle.StartsWith("LevelNum"))
                {
                    int worldIndex = m_parentMenu.GetChosenOption(0);
                    m_currMenuOption = Mathf.Clamp(m_currMenuOption, 1, Mathf.Min(Game.coopWaves.GetUnlockedLevelsInWorld(worldIndex, false), m_menuOptions.Length - 1));
                }else if (m_subMenuTitle.StartsWith("DarkWorldMenu"))
                {
                    MusicManager.Get().SetDarkAudioEnabled(true);
                    m_currMenuOption = Mathf.Clamp(m_currMenuOption, 0, Mathf.Min(Game.coopWaves.GetNumWorldsUnlocked(true), m_menuOptions.Length - 1));
                }
                else if (m_subMenuTitle.StartsWith("DarkLevelNum"))
                {
                    int worldIndex = m_parentMenu.GetChosenOption(0);
                    m_currMenuOption = Mathf.Clamp(m_currMenuOption, 1, Mathf.Min(Game.coopWaves.GetUnlockedLevelsInWorld(worldIndex, true), m_menuOptions.Length - 1));
                }

                // When an entry carrying extra padding or a left bar is hidden, the next visible
                // entry takes over the larger padding and gets a left bar. This keeps section
                // breaks in place even when the entry that marked them is hidden.
                for (int index = 0; index < m_menuOptions.Length; index++)
                {
                    GameMenuOption option = m_menuOptions[index];
                    if(option.GetExtraPadding() > 0)
                    {
                        if (option.IsActive() || option.IsAppearing())
                        {

                        }
                        else
                        {
                            for (int i = index + 1; i < m_menuOptions.Length; ++i)
                            {
                                GameMenuOption followingOption = m_menuOptions[i];
                                if (followingOption.IsActive() || followingOption.IsAppearing())
                                {
                                    followingOption.SetExtraPadding(Mathf.Max(followingOption.GetExtraPadding(), option.GetExtraPadding()));
                                    break;
                                }
                            }
                        }
                    }
                    if (option.hasLeftBar)
                    {
                        if (option.IsActive() || option.IsAppearing())
                        {

                        }
                        else
                        {
                            for (int i = index + 1; i < m_menuOptions.Length; ++i)
                            {
                                GameMenuOption followingOption = m_menuOptions[i];
                                if (followingOption.IsActive() || followingOption.IsAppearing())
                                {
                                    if (!followingOption.hasLeftBar)
                                    {
                                        followingOption.AddLeftBar();
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }

                // The open flag is set before animating so the scales, colours and square layout
                // use the open values.
                m_menuOptionOpened = true;
                AnimateOptionChange();

                OnMenuOpen(comingFromTop);

            }

            /// <summary>
            /// Re-animates again after 0.3 s to pick up text widths that change after flipping. It
            /// then walks up to the root to find this row's depth and publishes the chosen index at
            /// each level above it. For a level row under Waves, a world and a universe row, depth
            /// is 3 and the list holds three indices.
            /// </summary>
            private void OnMenuOpen(bool comingFromTop)
            {
                new DelayedAction(new DelegateAction(AnimateOptionChange), 0.3f).Execute();
                GameSubMenu topMenu = this;
                int depth = 0;
                while (topMenu.m_parentMenu != null)
                {
                    topMenu = topMenu.m_parentMenu;
                    depth++;
                }

                ms_selectedEventData.selectedOptions.Clear();
                for (int i = 0; i < depth; i++)
                {
                    ms_selectedEventData.selectedOptions.Add(topMenu.GetChosenOption(i));
                }
                ms_selectedEventData.depth = depth;
                ms_selectedEventData.comingFromTop = comingFromTop;

                GameMenuAction.onSubMenuOpen.data = ms_selectedEventData;
                GameMenuAction.onSubMenuOpen.Dispatch();
            }

            /// <summary>
            /// Only clears the flag; callers follow with OpenMenu on another row and
            /// AnimateOptionChange to update the visuals.
            /// </summary>
            private void CloseMenu()
            {
                m_menuOptionOpened = false;
            }

            /// <summary>
            /// If this row is open, step back to its parent; otherwise pass the call down the
            /// current path to the open row. Exit's "No" uses this to return from the confirmation
            /// row.
            /// </summary>
            public void CloseMenuAndOpenParent()
            {
                if (m_menuOptionOpened)
                {
                    if (m_parentMenu != null)
                    {
                        CloseMenu();
                        m_parentMenu.OpenMenu(false);
                        AnimateOptionChange();
                    }
                }
                else
                {
                    m_menuOptions[m_currMenuOption].GetSubOption().CloseMenuAndOpenParent();
                }
            }

            /// <summary>
            /// Level 0 is this row; level n sets the flag on the row n steps down the current path,
            /// and every row passed on the way re-animates.
            /// </summary>
            public void SetOpen(int level, bool open)
            {
                if (level == 0)
                {
                    m_menuOptionOpened = open;
                }
                else
                {
                    m_menuOptions[m_currMenuOption].GetSubOption().SetOpen(level - 1, open);
                }
                AnimateOptionChange();
            }

            /// <summary>
            /// With checkSubMenu, true if this row or any row along the current path is open.
            /// </summary>
            public bool IsOpen(bool checkSubMenu)
            {
                if (m_menuOptionOpened)
                {
                    return true;
                }
                if (checkSubMenu)
                {
                    GameSubMenu sub = m_menuOptions[m_currMenuOption].GetSubOption();
                    if (sub != null)
                    {
                        return sub.IsOpen(true);
                    }
                }
                return false;
            }

            /// <summary>
            /// Sets the current index at the given depth along the current path, with no clamping
            /// and no animation; callers must animate afterwards.
            /// </summary>
            public void SetChosenOption(int level, int option)
            {
                if (level == 0)
                {
                    m_currMenuOption = option;
                }
                else
                {
                    m_menuOptions[m_currMenuOption].GetSubOption().SetChosenOption(level - 1, option);
                }
            }

            /// <summary>
            /// One step of the unlock sequence. It moves focus to the given entry, expands the new
            /// entry's labels unless it is still appearing, collapses the previous entry's labels,
            /// and turns the icon for the main row. It finishes in one step.
            /// </summary>
            private class SetCurrentOption : Action
            {
                private GameSubMenu m_menu;
                private int m_option;

                public SetCurrentOption(GameSubMenu menu, int option)
                {
                    m_menu = menu;
                    m_option = option;
                }

                protected override ActionStatus Step()
                {
                    int prevOptionIndex = m_menu.GetChosenOption(0);
                    m_menu.SetChosenOption(0, m_option);
                    if(!m_menu.m_menuOptions[m_option].IsAppearing())
                    {
                        m_menu.m_menuOptions[m_option].GetExtraHoverAction().Execute();
                    }
                    m_menu.m_menuOptions[prevOptionIndex].GetExtraUnHoverAction().Execute();
                    m_menu.AnimateOptionChange();
                    if (m_menu.m_subMenuTitle == "MainMenu" && m_menu.m_currMenuOption != m_menu.m_menuOptions.Length - 1)
                    {
                        int index = m_menu.GetOptionIndex(m_menu.m_currMenuOption);
                        m_rotationAction.Set(m_menu.m_playerSquares[0].transform.parent.eulerAngles, Vector3.back * (float)index * 90f, 0.25f, Ease.InOutQuad);
                        if (m_rotationAction.IsActive())
                        {
                            m_rotationAction.Start();
                        }
                        else
                        {
                            m_rotationAction.Execute();
                        }
                    }
                    return ActionStatus.Stopped;
                }
            }

            /// <summary>
            /// Re-animates every row along the current path, root first. It stops where the player
            /// squares have no parent, which is the case once OnFinish has reparented them.
            /// </summary>
            public class AnimateAllOptionChanges : Action
            {
                private GameSubMenu m_menu;
                public AnimateAllOptionChanges(GameSubMenu menu)
                {
                    m_menu = menu;
                }

                protected override void OnStart()
                {
                    AnimateOptionRecursive(m_menu);
                }

                private void AnimateOptionRecursive(GameSubMenu menu)
                {
                    if (menu != null && menu.m_playerSquares[0].transform.parent != null)
                    {
                        menu.AnimateOptionChange();
                        if (menu.currentOption != null)
                        {
                            GameSubMenu subMenu = menu.currentOption.GetSubOption();
                            if (subMenu != null)
                            {
                                AnimateOptionRecursive(subMenu);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Builds a chain that moves focus one visible entry at a time, 0.3 s per step. From 0
            /// to 3 with entry 2 hidden, it visits 1 and then 3. The direction is the sign of the
            /// difference.
            /// </summary>
            public Action GenerateChooseOption(int initOption, int optionToChoose)
            {
                ActionList action = new ActionList();
                int dir = Mathf.RoundToInt(Mathf.Sign(optionToChoose - initOption));
                for (int i = initOption + dir; i * dir <= optionToChoose * dir; i += dir)
                {
                    if (m_menuOptions[i].IsActive() || m_menuOptions[i].IsAppearing())
                    {
                        action.Add(new SetCurrentOption(this, i));
                        action.Add(new WaitAction(0.3f));
                    }
                }
                return action;
            }

            /// <summary>
            /// Follows the current path to the open row and returns its current entry; Step scales
            /// the squares from that entry's layout.
            /// </summary>
            public GameMenuOption GetChoosenOptionFromOpen()
            {
                if (m_currMenuOption == -1)
                {
                    return null;
                }
                else if (IsOpen(false))
                {
                    return m_menuOptions[m_currMenuOption];
                }
                else
                {
                    return m_menuOptions[m_currMenuOption].GetSubOption().GetChoosenOptionFromOpen();
                }
            }

            /// <summary>
            /// The current index at the given depth, or -1 when the path ends before that depth;
            /// OnOptionSelected uses that -1 to stop recording the path.
            /// </summary>
            public int GetChosenOption(int level)
            {
                if (level == 0)
                {
                    return m_currMenuOption;
                }
                else
                {
                    if (m_menuOptions[m_currMenuOption].GetSubOption() != null)
                            return m_menuOptions[m_currMenuOption].GetSubOption().GetChosenOption(level - 1);
                }
                return -1;
            }

            /// <summary>
            /// The text transform of entry index in the row at the given depth, or null if the path
            /// ends first; used to shake a locked level.
            /// </summary>
            public Transform GetTransformFromLevel(int level, int index)
            {
                if (level == 0)
                    return m_optionTexts[index].GetTextMesh().transform;
                else
                {
                    if (m_menuOptions[m_currMenuOption].GetSubOption() != null)
                            return m_menuOptions[m_currMenuOption].GetSubOption().GetTransformFromLevel(level - 1, index);
                }
                return null;
            }

            /// <summary>
            /// Like GetChosenOption, but it goes down only into child rows that are open, so closed
            /// rows further down report -1.
            /// </summary>
            public int GetChosenOptionIfOpen(int level)
            {
                GameSubMenu subMenu = m_menuOptions[m_currMenuOption].GetSubOption();
                if (level == 0)
                    return m_currMenuOption;
                else if(subMenu != null && subMenu.IsOpen(true))
                {
                    return m_menuOptions[m_currMenuOption].GetSubOption().GetChosenOptionIfOpen(level - 1);
                }
                return -1;
            }

            private string GetChosenOptionString(int level)
            {
                if (level == 0)
                {
                    return m_optionTexts[m_currMenuOption].GetTextMesh().text;
                }
                else
                {
                    if (m_menuOptions[m_currMenuOption].GetSubOption() != null)
                            return m_menuOptions[m_currMenuOption].GetSubOption().GetChosenOptionString(level - 1);
                }
                return string.Empty;
            }

            /// <summary>
            /// The visible titles along the current path, root first. It stops at the first empty
            /// string, which marks the end of the path, and never reads more than 100 levels.
            /// </summary>
            public List<string> GetSelectedMenuOptions()
            {
                List<string> selectedOptions = new List<string>();
                GameSubMenu lastMenu = this;
                for (int i = 0; i < 100; ++i)
                {
                    string optionString = lastMenu.GetChosenOptionString(i);
                    if (optionString.Length > 0)
                    {
                        selectedOptions.Add(optionString);
                    }
                    else
                    {
                        break;
                    }
                }
                return selectedOptions;
            }

            /// <summary>
            /// Adds the vertical offset of each entry whose child row is open, all the way down;
            /// with the dark world unlocked, the Campaign entry adds 0.25 while its child is open.
            /// </summary>
            public float GetExtraOffsetY()
            {
                if (m_menuOptions != null)
                {
                    GameMenuOption menuOption = m_menuOptions[m_currMenuOption];
                    GameSubMenu subOption = menuOption.GetSubOption();
                    float offsetY = 0f;
                    if (subOption != null && subOption.IsOpen(true))
                    {
                        offsetY += subOption.GetExtraOffsetY() + menuOption.GetOffsetY();
                    }
                    return offsetY;
                }
                return 0f;
            }

            /// <summary>
            /// Final teardown, children first. Each text flips hidden, is unparented, unregistered
            /// from translation and returned to its pool; its option parent is destroyed 1.2 s
            /// later. Completion badges go back to their pool after hiding; rank objects are only
            /// hidden.
            /// </summary>
            public void DestroyInstances()
            {
                m_changeOptionTextAction.Stop();
                m_changeOptionSquaresAction.Stop();
                m_optionsTextRotationAction.Stop();
                ChangeColorPaletteAction colorController = ChangeColorPaletteAction.Get();
                for (int i = 0; i < m_optionTexts.Length; ++i)
                {
                    GameSubMenu subMenu = m_menuOptions[i].GetSubOption();
                    if (subMenu != null)
                    {
                        subMenu.DestroyInstances();
                    }
                    ActionList textAction = new ActionList();
                    textAction.Add(m_optionTexts[i].RotateToHideText(TwoSidedMeshControl.RotateDirection.HorizontalDown));
                    textAction.Add(new SetParentAction(m_optionTexts[i].transform, null));
                    textAction.Add(new LocalizationManager.RemoveTranslatedTextMeshAction(m_optionTexts[i].GetTextMesh()));
                    textAction.Add(InstancePoolManager<TwoSidedWithTextControl>.Get().GenerateAddInstanceToPoolAction(m_optionTexts[i]));
                    textAction.Add(new WaitAction(1.2f));
                    textAction.Add(new DestroyGameObject(m_optionParent[i].gameObject));
                    textAction.ExecuteMolon();
                    m_menuOptions[i].DestroyMenuLabel();
                    m_menuOptions[i].DestroyLeftBar();
                    colorController.RemoveText(m_optionTexts[i].GetTextMesh());

                }
                for (int i=0;i<m_optionsMiniRanks.Length;++i)
                {
                    if(m_optionsMiniRanks[i] != null)
                    {
                        ChangeColorPaletteAction.Get().RemoveLemonObject(m_optionsMiniRanks[i]);
                        ActionList scoreAction = new ActionList();
                        scoreAction.Add(m_optionsMiniRanks[i].Hide());
                        if (m_optionsMiniRanks[i].GetType() == typeof(MenuLevelCompleteRank))
                        {
                            scoreAction.Add(new SetParentAction(m_optionsMiniRanks[i].transform, null));
                            scoreAction.Add(InstancePoolManager<MenuLevelCompleteRank>.Get().GenerateAddInstanceToPoolAction((MenuLevelCompleteRank)m_optionsMiniRanks[i]));
                        }
                        scoreAction.Execute();
                    }
                }
            }

            /// <summary>
            /// Horizontal target for entry i, measured from the current entry. x = (visible slot
            /// difference + appear factor) * 2.2 + right gaps - left gaps, where gaps are the extra
            /// paddings and word spacings of the entries in between. For example, with current 0,
            /// entry 1 padding 0.7 and entry 0 word spacing 0.3, entry 1 sits at 2.2 + 0.7 + 0.3 =
            /// 3.2.
            /// </summary>
            private Vector3 GetTextOptionPos(int i)
            {
                float padding = 0f;
                // Left of the current entry, every visible entry from i + 1 to the current one
                // adds its extra padding and word spacing, and entries from i to just before the
                // current one add their word spacing again. This pushes long titles further apart.
                for (int j = (i + 1); j <= m_currMenuOption; ++j)
                {
                    if (m_menuOptions[j].IsActive())
                    {
                        padding += m_menuOptions[j].GetExtraPadding();
                        padding += m_menuOptions[j].GetWordSpacing();
                    }
                }
                for (int j = i; j < m_currMenuOption; ++j)
                {
                    if (m_menuOptions[j].IsActive())
                    {
                        padding += m_menuOptions[j].GetWordSpacing();
                    }
                }
                float rightPadding = 0f;
                // The mirror of the left sum for entries right of the current one; for i equal to
                // the current entry, both sums are zero.
                for (int j = (m_currMenuOption + 1); j <= i; ++j)
                {
                    if (m_menuOptions[j].IsActive())
                    {
                        rightPadding += m_menuOptions[j].GetExtraPadding();
                        rightPadding += m_menuOptions[j].GetWordSpacing();
                    }
                }
                for (int j = m_currMenuOption; j < i; ++j)
                {
                    if (m_menuOptions[j].IsActive())
                    {
                        rightPadding += m_menuOptions[j].GetWordSpacing();
                    }
                }
                float extraPaddingFactor = 0f;
                // While the current entry is fading in, every other entry is shifted by its
                // changing appear padding, so the neighbours slide apart as it arrives.
                if(i != m_currMenuOption)
                {
                    extraPaddingFactor += m_menuOptions[m_currMenuOption].GetAppearingPadding();
                }
                float pos = GetOptionIndex(i) - GetOptionIndex(m_currMenuOption) + extraPaddingFactor;
                // The y value stacks the row base of -1.7, the depth offset and the global menu
                // offset; the result is placed 16 units in front of the camera.
                Vector3 posVector = new Vector3(pos * GameMenuOption.s_defaultPadding + rightPadding - padding, -1.7f + m_yOffset);
                posVector += Vector3.up * GameMenu.GetMenuOffsetY();
                return posVector + CameraUtils.main.transform.position + Vector3.forward * 16f;
            }

            private float GetTextOptionScale(int i)
            {
                if (IsOpen(false))
                {
                    if (i == m_currMenuOption)
                    {
                        return scaleOpenSelected;
                    }
                    else
                    {
                        return scaleOpenNotSelected;
                    }
                }
                else
                {
                    return scaleNotOpen;
                }
            }

            /// <summary>
            /// The current entry of the open row uses the enemy palette colour and all other
            /// entries the special colour; an entry with an alpha override always uses the special
            /// colour.
            /// </summary>
            private Color GetTextOptionColor(int i)
            {
                Color color;
                if (IsOpen(false))
                {
                    if (i == m_currMenuOption)
                    {
                        color = StyleManager.currentPalette.enemy;
                    }
                    else
                    {
                        color = StyleManager.currentPalette.special;
                    }
                }
                else
                {
                    color = StyleManager.currentPalette.special;
                }
                float overridenAlpha = m_menuOptions[i].GetOverridenAlpha();
                if(overridenAlpha >= 0)
                {
                    color = StyleManager.currentPalette.special;
                }
                return color;
            }

            /// <summary>
            /// Alpha is 1 for the current entry of the open row and 0.5 otherwise; a fading-in
            /// entry's override replaces it.
            /// </summary>
            private float GetTextOptionColorAlpha(int i)
            {
                float colorAlpha = 0f;
                if (IsOpen(false))
                {
                    if (i == m_currMenuOption)
                    {
                        colorAlpha = 1f;
                    }
                    else
                    {
                        colorAlpha = 0.5f;
                    }
                }
                else
                {
                    colorAlpha = 0.5f;
                }
                float overridenAlpha = m_menuOptions[i].GetOverridenAlpha();
                if (overridenAlpha >= 0)
                {
                    colorAlpha = overridenAlpha;
                }
                return colorAlpha;
            }

            /// <summary>
            /// The central refresh, run after every change in focus, open state, offset or palette.
            /// It does nothing unless the menu action is running. It re-measures paddings, then
            /// takes one of two branches and retargets every text tween over 0.18 s.
            /// </summary>
            private void AnimateOptionChange()
            {
                if (!GameMenu.GetMenuAction().isActive)
                {
                    return;
                }
                UpdatePaddings();

                float time = 0.18f;
                Ease ease = Ease.InOutCubic;

                // Open row: the squares move over 0.18 s to the current entry's layout, each after
                // its own delay. The texts flip to show with 0.1 s more delay for each visible
                // slot away from the current one. Badges and label states follow 0.1 s after each
                // text.
                if (IsOpen(false))
                {
                    Camera cam = CameraUtils.main;
                    float pixelWidth = cam.pixelWidth;
                    float pixelHeight = cam.pixelHeight;

                    Vector3 midPosition = cam.ScreenToWorldPoint(new Vector3(0.5f * pixelWidth, 0.55f * pixelHeight, 2f));
                    for(int i = 0; i < 4; ++i)
                    {
                        float delay = m_menuOptions[m_currMenuOption].GetPlayerAnimDelay(i);

                        Vector3 oldPosition = m_playerSquares[i].transform.localPosition;
                        // Subtracting the parent's position converts the world target into the
                        // local space these tweens use.
                        Vector3 targetPos = midPosition + m_menuOptions[m_currMenuOption].GetPlayerPos(i) - m_playerSquares[i].transform.parent.position;
                        m_squareInterpolation[i].Set(oldPosition, targetPos, time, ease);
                        m_squareInterpolation[i].SetDelay(delay);

                        m_squareScaleInterpolation[i].Set(m_playerSquares[i].transform.localScale, Vector3.one * m_menuOptions[m_currMenuOption].GetPlayerScale(i), time, ease);
                        m_squareScaleInterpolation[i].SetDelay(delay);
                    }

                    m_changeOptionSquaresAction.Execute();

                    // The rotation list is stopped and cleared on each refresh, so rapid moves
                    // never stack old flips on new ones.
                    m_optionsTextRotationAction.Stop();
                    m_optionsTextRotationAction.Clear();
                    for (int i = 0; i < m_optionTexts.Length; ++i)
                    {
                        if (m_menuOptions[i].IsActive())
                        {
                            float delay = Mathf.Abs(GetOptionIndex(i) - GetOptionIndex(m_currMenuOption)) * 0.1f;
                            Action action = m_optionTexts[i].RotateToShowText(TwoSidedMeshControl.RotateDirection.HorizontalDown);
                            m_optionsTextRotationAction.AddWithDelay(action, delay);
                            if (!m_menuOptions[i].IsAppearing())
                            {
                                if (m_currMenuOption != i)
                                {
                                    m_optionsTextRotationAction.AddWithDelay(m_menuOptions[i].GetExtraShowAction(), delay + 0.1f);
                                    m_optionsTextRotationAction.AddWithDelay(m_menuOptions[i].GetExtraUnHoverAction(), delay + 0.1f);
                                }
                                else
                                {
                                    m_optionsTextRotationAction.AddWithDelay(m_menuOptions[i].GetExtraHoverAction(), delay + 0.1f);
                                }
                            }
                            if (m_optionsMiniRanks[i] != null && !m_optionsMiniRanks[i].lemonActive)
                            {
                                m_optionsTextRotationAction.AddWithDelay(new ExecuteAction(new ActivateAndShowAction(m_optionsMiniRanks[i])), delay + 0.1f);
                            }
                        }
                    }
                    m_optionsTextRotationAction.Execute();
                }
                else
                {
                    // Closed row: all active texts flip hidden, except the current one when a row
                    // below it is open, which keeps it visible as part of the path. Labels and
                    // left bars hide and visible badges deactivate.
                    m_optionsTextRotationAction.Stop();
                    m_optionsTextRotationAction.Clear();
                    for (int i = 0; i < m_optionTexts.Length; ++i)
                    {
                        if (!m_menuOptions[i].IsActive())
                        {
                            continue;
                        }
                        bool subMenuOpen = IsOpen(true);
                        if (i != m_currMenuOption || !subMenuOpen)
                        {
                            Action actionHideRotate = m_optionTexts[i].RotateToHideText(TwoSidedMeshControl.RotateDirection.HorizontalDown);
                            m_optionsTextRotationAction.Add(actionHideRotate);
                        }
                        else
                        {
                            Action actionShowRotate = m_optionTexts[i].RotateToShowText(TwoSidedMeshControl.RotateDirection.HorizontalDown);
                            m_optionsTextRotationAction.Add(actionShowRotate);
                        }
                        if (!m_menuOptions[i].IsAppearing())
                        {
                            m_optionsTextRotationAction.Add(m_menuOptions[i].GetExtraHideAction());
                        }
                        if(m_optionsMiniRanks[i] != null && m_optionsMiniRanks[i].lemonActive)
                        {
                            new HideAndDeactivateAction(m_optionsMiniRanks[i]).Execute();
                        }
                    }
                    m_optionsTextRotationAction.Execute();
                }

                // Inactive entries keep their last targets; the rest get new targets and run
                // together with the current tween values as start.
                for (int i = 0; i < m_optionTextsPosInterpolation.Length; ++i)
                {
                    if (!m_menuOptions[i].IsActive())
                    {
                        continue;
                    }
                    m_optionTextsPosInterpolation[i].Set(GetTextOptionPos(i), time, ease);
                    m_optionTextsScaleInterpolation[i].Set(Vector3.one * GetTextOptionScale(i), time, ease);
                    m_optionTextsColorInterpolation[i].Set(GetTextOptionColor(i), time, ease);
                }
                m_changeOptionTextAction.ExecuteMolon();
            }
        }

        /// <summary>
        /// Fixed indices into the root row; OnStart sizes the array at 5, which equals Count.
        /// </summary>
        public enum MenuOptions
        {
            Waves,
            Challenges,
            VersusModes,
            Trials,
            Exit,
            Count
        }

        public enum VersusModeSubOptions
        {
            Zones,
            Versus,
            Runner,
            Catch,
            Count
        }

        public enum BonusSubOptions
        {
            FlatBall,
            Count
        }

        /// <summary>
        /// Raised by every row's OnMenuOpen with the shared data object; this class listens to it
        /// for the back-button hints and the waves palette.
        /// </summary>
        public static lemon.Event onSubMenuOpen = new lemon.Event();
        /// <summary>
        /// Static, so it keeps growing across menu visits; the palette hint timer is compared
        /// against it.
        /// </summary>
        private static float ms_totalMenuTime = 0;

        private GoMenuTransitionAction.ComeFrom m_comeFrom;

        private lemon.flat.ButtonIcon m_startButton;
        private Vector3 m_startButtonPos;
        private FlatHeroesLogo m_textTitle;
        private PlayerStats[] m_playerSquares;
        private GameSubMenu m_gameMenu;
        private GameObject m_iconNode;

        /// <summary>
        /// The chosen path, root first, written by OnOptionSelected and SetLastPlayedWavesLevel and
        /// replayed by OnStart, which opens only the deepest row.
        /// </summary>
        private List<int> m_lastSelectedOptions = new List<int>();
        /// <summary>
        /// Options to reveal with the unlock sequence on the next OnStart, which clears the list
        /// afterwards.
        /// </summary>
        private List<MenuOptions> m_optionsJustUnlocked = new List<MenuOptions>();

        private ActionList m_unlockingOptionAction;

        /// <summary>
        /// True while a waves level row is open and the world palette is applied; palette changes
        /// made in this state are not saved as the outside palette.
        /// </summary>
        private bool m_inWavesWorld;
        public bool changedPaletteInWavesWorld;
        public Palette lastSelectedPalette;
        /// <summary>
        /// Spectrum buffer of m_numSamples (64) values, read in four chunks of 16, one chunk per
        /// player square.
        /// </summary>
        private float[] m_musicSamples;
        /// <summary>
        /// The palette hint first appears once total menu time passes 35 s, then every 75 s, and a
        /// manual palette change pushes the next hint back.
        /// </summary>
        private float timeBetweenHints = 75f;
        private float nextShowPaletteHintTimer = 35f;
        private float m_chunkPadding = 0.72f;
        private int m_numSamples = 64;
        private ActionList m_showBackButton = new ActionList();
        public static lemon.Event onMenuOpen = new lemon.Event();
        /// <summary>
        /// Subscribes to palette, submenu-open and language events for the life of the object and
        /// raises onMenuOpen at once.
        /// </summary>
        public GameMenuAction(FlatHeroesLogo titleLogo, PlayerStats[] playerSquares)
        {
            name = "gameMenuAction";
            m_inWavesWorld = false;
            changedPaletteInWavesWorld = false;
            m_textTitle = titleLogo;
            m_playerSquares = playerSquares;
            m_iconNode = new GameObject("menuIcon");
            m_musicSamples = new float[m_numSamples];
            StyleManager.onPaletteChange.Subscribe(OnPaletteChange);
            onSubMenuOpen.Subscribe(OnMenuOpen);
            LocalizationManager.onGameLanguageChange.Subscribe(OnGameLanguageChange);

            onMenuOpen.Dispatch();
        }

        /// <summary>
        /// Order matters in this method. The game is reset to menu state. The squares are placed
        /// under the icon node, which must happen before InitMenu builds the shared rotation. Then
        /// the rows are built and the exit layout set, labels are added, the root is opened, and
        /// the stored path is replayed.
        /// </summary>
        protected override void OnStart()
        {
            GameStats.OnMenuEnter();
            // Outside a waves world, and when not returning in reverse, the current palette is
            // remembered as the one to restore later.
            if (!GameMenu.GetAction().IsReversed() && !m_inWavesWorld)
            {
                lastSelectedPalette = StyleManager.currentPalette;
            }
            PlayerManager.main.readyToPlayPlayers.Clear();
            Game.Get().SetState(Game.State.Menu);
            Game.Get().GetPickUp().gameObject.SetActive(false);
            Game.Get().quickStart = false;
            ScenarioArea.main.c_scenarioPlatforms.reusePlatforms = false;
            LevelManager.Get().UnloadLevel(GameManagersSet.main);
            Game.matchSetup.Reset();
            SongLayer.Type[] soloLayers = new SongLayer.Type[3];
            soloLayers[0] = SongLayer.Type.Intro0;
            MusicManager.Get().ActivateSongLayersSolo(soloLayers);
            MusicManager.Get().SetGameVolume(1f, 0.6f, Ease.InQuad);
            GameMenu.GetAction().SetReverse(false);
            Color specialColor = StyleManager.Get().GetSpecialColor();
            // Adds players until every slot is active, then forces four, so each of the four
            // squares has a player behind it.
            for (int i = Game.playerManager.numActivePlayers; i < PlayerManager.numPlayers; ++i)
            {
                Game.playerManager.AddActivePlayer();
            }
            Game.playerManager.SetNumActivePlayers(4);
            PlayerStats[] allPlayers = Game.playerManager.allPlayers;
            for (int i = 0; i < PlayerManager.numPlayers; ++i)
            {
                allPlayers[i].SetMode(PlayerStats.Mode.Icon);
                allPlayers[i].allowPaletteRotate = true;
                allPlayers[i].Reparent();
                allPlayers[i].transform.rotation = Quaternion.identity;
            }

            Camera cam = CameraUtils.main;
            float pixelWidth = cam.pixelWidth;
            float pixelHeight = cam.pixelHeight;
            // Same screen point that GameSubMenu uses as the square centre, so the icon node and
            // the layouts line up.
            m_iconNode.transform.position = cam.ScreenToWorldPoint(new Vector3(0.5f * pixelWidth, 0.55f * pixelHeight, 2f));

            for (int i=0 ; i<4 ; ++i)
            {
                m_playerSquares[i].transform.parent = m_iconNode.transform;
            }

            m_textTitle.gameObject.SetActive(true);
            if(Publishing.Get().content == Publishing.Content.DaDemo)
            {
                m_textTitle.textLabel.gameObject.SetActive(true);
            }
            Vector3 titlePos = cam.ScreenToWorldPoint(new Vector3(0.5f * pixelWidth, 0.82f * pixelHeight, 2f));
            PositionInterpolation titleInter = new PositionInterpolation(m_textTitle.transform, titlePos, 0.1f, Ease.InCirc);
            titleInter.ExecuteMolon();

            m_startButton = lemon.flat.ButtonIcon.Get(GamePad.Xbox360Button.A, "__", "Select");
            m_startButton.useReactColor = true;
            Vector2 pos = new Vector2(0.5f, 0.08f);
            m_startButtonPos = cam.ScreenToWorldPoint(new Vector3(pos.x * pixelWidth, pos.y * pixelHeight, 2f));
            m_startButton.transform.position = m_startButtonPos;
            m_startButton.transform.localScale = Vector3.one * 0.04f;
            m_startButton.SetColor(specialColor);
            m_startButton.GetComponent<Renderer>().material.color = specialColor;
            ChangeColorPaletteAction.Get().AddButton(m_startButton);
            InterfaceManager.Get().RegisterButton(m_startButton);
            m_startButton.mode = lemon.flat.ButtonIcon.Mode.Press;
            // The start button shows now, unless an unlock sequence will show it at its end;
            // coming back from Pause always shows it now.
            if (m_optionsJustUnlocked.Count == 0 || m_comeFrom == GoMenuTransitionAction.ComeFrom.Pause)
            {
                m_startButton.Show().Execute();
            }

            m_gameMenu = new GameSubMenu("MainMenu", m_playerSquares);
            GameMenuOption[] sectionList = new GameMenuOption[5];
            sectionList[(int)MenuOptions.Waves] = CreateMultiplayerWavesMenu();
            sectionList[(int)MenuOptions.Waves].SetExtraPadding(m_chunkPadding);
            sectionList[(int)MenuOptions.VersusModes] = CreateMultiplayerVersusParentMenu();
            
            sectionList[(int)MenuOptions.Trials] = CreateTrialsSingleMenu();
            sectionList[(int)MenuOptions.Challenges] = CreateChallengesMenu();

            // Trials starts hidden; it can only appear through the unlock list, which fades it in.
            sectionList[(int)MenuOptions.Trials].SetActive(false);
            sectionList[(int)MenuOptions.Exit] = CreateExitMenu();
            sectionList[(int)MenuOptions.Exit].SetExtraPadding(m_chunkPadding);
            sectionList[(int)MenuOptions.Exit].AddLeftBar();
            m_gameMenu.InitMenu(sectionList, 0);

            // Runs after InitMenu because it counts active root entries to choose the exit square
            // direction.
            UpdateExitOffset(sectionList[(int)MenuOptions.Exit]);

            // Unlock sequence: focus starts on the last chosen root entry and the stored path is
            // cut to that entry. For each unlocked option: step focus to it, wait 0.1 s, fade it
            // in, and re-animate every row after 0.1 s. Each text flips to show right away.
            if (m_optionsJustUnlocked.Count > 0)
            {
                int subOption = 0;
                if(m_lastSelectedOptions.Count > 0)
                {
                    subOption = m_lastSelectedOptions[0];
                }
                m_lastSelectedOptions.Clear();
                m_lastSelectedOptions.Add(subOption);

                m_unlockingOptionAction = new ActionList();
                m_unlockingOptionAction.Add(new WaitAction(0.25f));

                for (int i = 0; i < m_optionsJustUnlocked.Count; ++i)
                {
                    Action setOptionActive = sectionList[(int)m_optionsJustUnlocked[i]].GenerateSetActive();
                    m_unlockingOptionAction.Add(m_gameMenu.GenerateChooseOption(subOption, (int)m_optionsJustUnlocked[i]));
                    m_unlockingOptionAction.Add(new WaitAction(0.1f));
                    m_unlockingOptionAction.Add(setOptionActive);
                    m_unlockingOptionAction.Add(new DelayedAction(new GameSubMenu.AnimateAllOptionChanges(m_gameMenu), 0.1f));
                    m_gameMenu.UnlockingOption((int)m_optionsJustUnlocked[i]);
                    subOption = (int)m_optionsJustUnlocked[i];
                }
                m_unlockingOptionAction.Execute();
                // The start button's show is appended to the list after it starts running, so it
                // plays at the end of the sequence.
                if(m_comeFrom != GoMenuTransitionAction.ComeFrom.Pause)
                {
                    m_unlockingOptionAction.Add(m_startButton.Show());
                }

                m_optionsJustUnlocked.Clear();
            }

            // Adds a "New" label to each visible root entry, other than Waves and VersusModes,
            // whose mode is unlocked and never played. Exit maps to no mode and never gets one.
            for (int i = 0; i < sectionList.Length; i++)
            {
                if (i == (int)MenuOptions.Waves || i == (int)MenuOptions.VersusModes)
                {
                    continue;
                }
                if (sectionList[i].IsActive() || sectionList[i].IsAppearing())
                {
                    MenuOptions option = (MenuOptions)i;
                    Game.Mode mode = Game.Mode.Count;
                    Game.MetaMode metamode = Game.MetaMode.Count;
                    bool isLocked = false;
                    switch(option)
                    {
                        case MenuOptions.Waves:
                            mode = Game.Mode.Coop;
                            break;
                        case MenuOptions.Trials:
                            mode = Game.Mode.TrialsSingle;
                            break;
                        case MenuOptions.Challenges:
                            mode = Game.Mode.Challenges;
                            isLocked = UnlockableManager.Get().GetUnlockStatus(UnlockableManager.UnlockItem.GameModeChallenges) == UnlockableManager.UnlockStatus.Locked;
                            break;
                    }
                    if (mode != Game.Mode.Count || metamode != Game.MetaMode.Count)
                    {
                        if(!isLocked && SaveGameManager.Get().GetNumTimesPlayedMode(mode) == 0)
                        {
                            MenuLabel newLabel = CreateMenuLabel(LocalizationManager.FlatHeroesText.New);
                            sectionList[i].SetMenuLabel(newLabel);
                        }
                    }
                }
            }

            m_gameMenu.OpenMenu(true);

            // A waves path is not replayed when its length does not fit the current tree. With the
            // dark world unlocked, a full path has 4 entries, including the universe; without it,
            // 3. So a 3-entry path with the dark world unlocked, or a 4-entry path without it, is
            // skipped.
            bool menuIsSameThanPrevious = false;
            if (m_lastSelectedOptions.Count > 0)
            {
                if(m_lastSelectedOptions[0] == (int)MenuOptions.Waves)
                {
                    if ((m_lastSelectedOptions.Count == 3 && Game.coopWaves.IsDarkWorldUnlocked()) || (m_lastSelectedOptions.Count == 4 && !Game.coopWaves.IsDarkWorldUnlocked()))
                    {
                        menuIsSameThanPrevious = true;
                    }
                }
            }
            if (!menuIsSameThanPrevious)
            {
                // Sets the current entry at each depth and opens only the deepest row, so the menu
                // reopens where the player left it.
                for (int i = 0; i < m_lastSelectedOptions.Count; ++i)
                {
                    m_gameMenu.SetChosenOption(i, m_lastSelectedOptions[i]);
                    m_gameMenu.SetOpen(i, (i == m_lastSelectedOptions.Count - 1));
                }
            }

            ActionList extraActions = new ActionList();
            extraActions.Add(new WaitAction(0.1f));
            extraActions.Execute();

            OptionsMenu.Get().EnableOptionsMenu();
            VersionLabel.Get().Show().Execute();
            base.OnStart();
        }
        /// <summary>
        /// Pooled "New" or rank label at 0.22 scale; GameMenuOption returns it to the pool on
        /// removal.
        /// </summary>
        private MenuLabel CreateMenuLabel(LocalizationManager.FlatHeroesText textId)
        {
            MenuLabel label = InstancePoolManager<MenuLabel>.Get().GetInstance();
            label.Init(textId, FontType.OpenSansRegular);
            label.transform.localScale = Vector3.one * 0.22f;
            return label;
        }
        private MenuLabel CreateMenuLabel(string text)
        {
            MenuLabel label = InstancePoolManager<MenuLabel>.Get().GetInstance();
            label.Init(text, FontType.OpenSansRegular);
            label.transform.localScale = Vector3.one * 0.22f;
            return label;
        }
        /// <summary>
        /// The four square slots form a square: the sign pairs give (-,-), (-,+), (+,+), (+,-), so
        /// with spacing 0.08 the corners sit at ±0.08.
        /// </summary>
        private GameMenuOption CreateQuickMatchMenu()
        {
            GameMenuOption option = new GameMenuOption(LocalizationManager.FlatHeroesText.QuickMatch);
            float playerScale = 0.11f;
            float playerSpace = 0.08f;
            float[] xSigns = new float[] { -1f, -1f, 1f, 1f };
            float[] ySigns = new float[] { -1f, 1f, 1f, -1f };
            for (int i = 0; i < 4; ++i)
            {
                option.SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace));
                option.SetPlayerScale(i, playerScale);
            }
            return option;
        }
        /// <summary>
        /// VersusModes carries a left bar and 0.7 extra padding, marking a section break before it.
        /// Its child row lists the four versus modes, and each unlocked mode that was never played
        /// gets a "New" label.
        /// </summary>
        private GameMenuOption CreateMultiplayerVersusParentMenu()
        {
            GameMenuOption option = new GameMenuOption(LocalizationManager.FlatHeroesText.Versus);
            float playerScale = 0.07f;
            float playerSpace = 0.06f;
            float[] xSigns = new float[] { -1f, -1f, 1f, 1f };
            float[] ySigns = new float[] { -1f, 1f, 1f, -1f };

            option.AddLeftBar();
            option.SetExtraPadding(0.7f);

            for (int i = 0; i < 4; ++i)
            {
                option.SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace));
                option.SetPlayerScale(i, playerScale);
            }
            GameSubMenu subMenu = new GameSubMenu("VerusModes", m_playerSquares);
            GameMenuOption[] menuOptions = new GameMenuOption[(int)VersusModeSubOptions.Count];
            menuOptions[(int)VersusModeSubOptions.Zones] = CreateMultiplayerZonesMenu();
            menuOptions[(int)VersusModeSubOptions.Zones].SetExtraPadding(m_chunkPadding);
            menuOptions[(int)VersusModeSubOptions.Versus] = CreateMultiplayerVersusMenu();
            menuOptions[(int)VersusModeSubOptions.Runner] = CreateMultiplayerRunnerMenu();
            menuOptions[(int)VersusModeSubOptions.Catch] = CreateMultiplayerCatchMenu();
            subMenu.InitMenu(menuOptions, 0);
            option.SetSubOption(subMenu);
            for (int i = 0; i < menuOptions.Length; ++i)
            {
                if (menuOptions[i].IsActive() || menuOptions[i].IsAppearing())
                {
                    VersusModeSubOptions versusOption = (VersusModeSubOptions)i;
                    Game.Mode mode = Game.Mode.Count;
                    Game.MetaMode metamode = Game.MetaMode.Count;
                    bool isLocked = false;
                    switch (versusOption)
                    {
                        case VersusModeSubOptions.Zones:
                            mode = Game.Mode.Zones;
                            isLocked = UnlockableManager.Get().GetUnlockStatus(UnlockableManager.UnlockItem.GameModeZones) == UnlockableManager.UnlockStatus.Locked;
                            break;
                        case VersusModeSubOptions.Versus:
                            mode = Game.Mode.DeathMatch;
                            isLocked = UnlockableManager.Get().GetUnlockStatus(UnlockableManager.UnlockItem.GameModeDeathMatch) == UnlockableManager.UnlockStatus.Locked;
                            break;
                        case VersusModeSubOptions.Runner:
                            mode = Game.Mode.Runner;
                            isLocked = UnlockableManager.Get().GetUnlockStatus(UnlockableManager.UnlockItem.GameModeRunner) == UnlockableManager.UnlockStatus.Locked;
                            break;
                        case VersusModeSubOptions.Catch:
                            mode = Game.Mode.Catch;
                            isLocked = UnlockableManager.Get().GetUnlockStatus(UnlockableManager.UnlockItem.GameModeCatch) == UnlockableManager.UnlockStatus.Locked;
                            break;
                    }
                    if (mode != Game.Mode.Count && !isLocked)
                    {
                        if (SaveGameManager.Get().GetNumTimesPlayedMode(mode) == 0)
                        {
                            MenuLabel newLabel = CreateMenuLabel(LocalizationManager.FlatHeroesText.New);
                            menuOptions[i].SetMenuLabel(newLabel);
                        }
                    }
                }
            }
            return option;
        }
        private GameMenuOption CreateMultiplayerVersusMenu()
        {
            GameMenuOption option = new GameMenuOption(LocalizationManager.FlatHeroesText.Battle);
            float playerScale = 0.07f;
            float playerSpace = 0.06f;
            float[] xSigns = new float[] { -1f, -1f, 1f, 1f };
            float[] ySigns = new float[] { -1f, 1f, 1f, -1f };
            for (int i = 0; i < 4; ++i)
            {
                option.SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace));
                option.SetPlayerScale(i, playerScale);
            }
            return option;
        }
        private GameMenuOption CreateMultiplayerCatchMenu()
        {
            GameMenuOption option = new GameMenuOption(LocalizationManager.FlatHeroesText.Catch);
            float playerScale = 0.07f;
            float playerSpace = 0.06f;
            float[] xSigns = new float[] { -1f, -1f, 1f, 1f };
            float[] ySigns = new float[] { -1f, 1f, 1f, -1f };
            for (int i = 0; i < 4; ++i)
            {
                option.SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace));
                option.SetPlayerScale(i, playerScale);
            }
            return option;
        }
        private GameMenuOption CreateMultiplayerZonesMenu()
        {
            GameMenuOption option = new GameMenuOption(LocalizationManager.FlatHeroesText.Zones);
            float playerScale = 0.07f;
            float playerSpace = 0.06f;
            float[] xSigns = new float[] { -1f, -1f, 1f, 1f };
            float[] ySigns = new float[] { -1f, 1f, 1f, -1f };
            for (int i = 0; i < 4; ++i)
            {
                option.SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace));
                option.SetPlayerScale(i, playerScale);
            }
            return option;
        }
        /// <summary>
        /// A bonus entry with a one-option child row; the FlatBall entry spreads the squares to
        /// ±0.085 at scale 0.14.
        /// </summary>
        private GameMenuOption CreateMultiplayerBonusMenu()
        {
            GameMenuOption option = new GameMenuOption("bonus");
            float playerScale = 0.07f;
            float playerSpace = 0.06f;
            float[] xSigns = new float[] { -1f, -1f, 1f, 1f };
            float[] ySigns = new float[] { -1f, 1f, 1f, -1f };
            for (int i = 0; i < 4; ++i)
            {
                option.SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace));
                option.SetPlayerScale(i, playerScale);
            }

            GameSubMenu subMenu = new GameSubMenu("BonusGame", m_playerSquares);
            GameMenuOption[] menuOptions = new GameMenuOption[(int)BonusSubOptions.Count];
            menuOptions[(int)BonusSubOptions.FlatBall] = new GameMenuOption("flatball");
            playerSpace = 0.085f;
            for (int i = 0; i < 4; ++i)
            {
                menuOptions[(int)BonusSubOptions.FlatBall].SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace));
                menuOptions[(int)BonusSubOptions.FlatBall].SetPlayerScale(i, 0.14f);
            }
            subMenu.InitMenu(menuOptions, (int)BonusSubOptions.FlatBall);
            option.SetSubOption(subMenu);

            return option;
        }
        private GameMenuOption CreateMultiplayerRunnerMenu()
        {
            GameMenuOption option = new GameMenuOption(LocalizationManager.FlatHeroesText.Runner);
            float playerScale = 0.07f;
            float playerSpace = 0.06f;
            float[] xSigns = new float[] { -1f, -1f, 1f, 1f };
            float[] ySigns = new float[] { -1f, 1f, 1f, -1f };
            for (int i = 0; i < 4; ++i)
            {
                option.SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace));
                option.SetPlayerScale(i, playerScale);
            }
            return option;
        }

        /// <summary>
        /// Without the dark world, Campaign leads straight to the world row. With it, an extra row
        /// picks the normal or dark universe, defaulting to the stored "lastWavesMode" (Normal in
        /// the test event). Its 0.25 offset counts in GetExtraOffsetY while that row is open.
        /// </summary>
        private GameMenuOption CreateMultiplayerWavesMenu()
        {
            GameMenuOption option = new GameMenuOption(LocalizationManager.FlatHeroesText.Campaign);
            float playerScale = 0.11f;
            float playerSpace = 0.06f;
            float[] xSigns = new float[] { -1f, -1f, 1f, 1f };
            float[] ySigns = new float[] { -1f, 1f, 1f, -1f };
            for (int i = 0; i < 4; ++i)
            {
                option.SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace));
                option.SetPlayerScale(i, playerScale);
            }

            bool darkWorldUnlocked = Game.coopWaves.IsDarkWorldUnlocked();

            if (darkWorldUnlocked)
            {
                option.SetOffsetY(0.25f);
                GameSubMenu subMenuLight = CreateWorlds(playerScale, playerSpace, xSigns, ySigns, false);
                GameSubMenu subMenuDark = CreateWorlds(playerScale, playerSpace, xSigns, ySigns, true);

                GameSubMenu superMenu = new GameSubMenu("WavesModes", m_playerSquares);
                GameMenuOption[] menuOptions = new GameMenuOption[2];
                menuOptions[0] = new GameMenuOption(LocalizationManager.FlatHeroesText.NormalWorlds);
                menuOptions[0].SetSubOption(subMenuLight);
                menuOptions[1] = new GameMenuOption(LocalizationManager.FlatHeroesText.HeroesWorlds);
                menuOptions[1].SetSubOption(subMenuDark);

                for (int j = 0; j < menuOptions.Length; ++j)
                {
                    for (int i = 0; i < 4; ++i)
                    {
                        menuOptions[j].SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace));
                        menuOptions[j].SetPlayerScale(i, playerScale);
                    }
                }

                // The mode value is used directly as the entry index, so Normal and Dark must
                // match entries 0 and 1 above.
                CoopWaves.Mode lastMode = (CoopWaves.Mode)PlayerPrefs.GetInt("lastWavesMode", (int)CoopWaves.Mode.Normal);
                if (Publishing.Get().content == Publishing.Content.TestEvent)
                {
                    lastMode = CoopWaves.Mode.Normal;
                }
                superMenu.InitMenu(menuOptions, (int)lastMode);

                option.SetSubOption(superMenu);

            }
            else
            {
                GameSubMenu subMenu = CreateWorlds(playerScale, playerSpace, xSigns, ySigns, false);

                option.SetSubOption(subMenu);
            }

            return option;
        }
        /// <summary>
        /// Builds a world row with one entry per world. A world with no levels gets a placeholder
        /// entry that starts inactive. Every other world gets a level row whose entry 0 is the
        /// speed-run slot and whose entries 1 and up are levels 1 to numLevels - 1.
        /// </summary>
        private GameSubMenu CreateWorlds(float playerScale, float playerSpace, float[] xSigns, float[] ySigns, bool darkWorld)
        {
            string name = "WorldMenu";
            if (darkWorld)
                name = "DarkWorldMenu";
            GameSubMenu managerMenu = new GameSubMenu(name, m_playerSquares);

            int numWorlds = Game.coopWaves.GetNumWorlds(darkWorld);
            int hiddenOptions = 0;
            GameMenuOption[] menuOptions = new GameMenuOption[numWorlds + hiddenOptions];

            // The stored last world and level decide the default focus; the test event forces 0
            // for both.
            int wavesCurrentWorld = PlayerPrefs.GetInt("lastWavesWorld", -1);
            int wavesCurrentLevel = PlayerPrefs.GetInt("lastWavesLevel", -1);
            if (Publishing.Get().content == Publishing.Content.TestEvent)
            {
                wavesCurrentWorld = 0;
                wavesCurrentLevel = 0;
            }

            for (int i = 0; i < numWorlds; ++i)
            {
                int numLevelsInWorld = Game.coopWaves.GetNumLevelsInWorld(i, darkWorld);
                if (numLevelsInWorld == 0)
                {
                    menuOptions[i + hiddenOptions] = new GameMenuOption(LocalizationManager.FlatHeroesText.AlmostComplete);
                    menuOptions[i + hiddenOptions].SetActive(false);
                }
                else
                {
                    playerSpace = 0.06f;
                    menuOptions[i + hiddenOptions] = new GameMenuOption(LocalizationManager.FlatHeroesText.WorldX);
                    menuOptions[i + hiddenOptions].SetTranslatedTextParameter((i + 1).ToString());
                    menuOptions[i + hiddenOptions].SetExtraPadding(0.24f);
                    for (int j = 0; j < 4; ++j)
                    {
                        menuOptions[i + hiddenOptions].SetPlayerPos(j, new Vector3(xSigns[j] * playerSpace, ySigns[j] * playerSpace));
                        menuOptions[i + hiddenOptions].SetPlayerScale(j, playerScale);
                    }

                    int levelArrayOffset = 1;

                    string submenuName = "LevelNum";
                    if (darkWorld)
                        submenuName = "DarkLevelNum";
                    GameSubMenu levelMenu = new GameSubMenu(submenuName + i, m_playerSquares);
                    int unlockedLevelsInWorld = Game.coopWaves.GetUnlockedLevelsInWorld(i, darkWorld);
                    // levelArrayOffset is 1, so the array holds numLevels entries: slot 0 and
                    // levels 1 to numLevels - 1.
                    GameMenuOption[] levelOptions = new GameMenuOption[numLevelsInWorld - 1 + levelArrayOffset];

                    levelOptions[0] = new GameMenuOption("speedrun");
                    playerSpace = 0.073f;
                    for (int j = 0; j < 4; ++j)
                    {
                        levelOptions[0].SetPlayerPos(j, new Vector3(xSigns[j] * playerSpace, ySigns[j] * playerSpace));
                        levelOptions[0].SetPlayerScale(j, 0.14f);
                    }

                    bool speedrunUnlocked = false;
                    if (speedrunUnlocked)
                    {
                        switch (SaveGameManager.Get().GetSpeedrunRank(i))
                        {
                            case SaveGameManager.SpeedrunRank.None:
                                MenuLabel newLabel = CreateMenuLabel(LocalizationManager.FlatHeroesText.New);
                                levelOptions[0].SetMenuLabel(newLabel);
                                MenuLabel newClickLabel = CreateMenuLabel(LocalizationManager.FlatHeroesText.New);
                                menuOptions[i + hiddenOptions].SetMenuLabel(newClickLabel);
                                break;
                            case SaveGameManager.SpeedrunRank.Rank1:
                                levelOptions[0].SetHasPowerSquare(GameMenuOption.PowerSquare.Rank1);
                                break;
                            case SaveGameManager.SpeedrunRank.Rank2:
                                levelOptions[0].SetHasPowerSquare(GameMenuOption.PowerSquare.Rank2);
                                break;
                            case SaveGameManager.SpeedrunRank.Rank3:
                                levelOptions[0].SetHasPowerSquare(GameMenuOption.PowerSquare.Rank3);
                                break;
                            case SaveGameManager.SpeedrunRank.Rank4:
                                levelOptions[0].SetHasPowerSquare(GameMenuOption.PowerSquare.Rank4);
                                break;
                        }
                    }
                    // With speedrunUnlocked false, slot 0 starts inactive, so navigation and
                    // layout skip it and no rank badge or left bar is added.
                    levelOptions[0].SetActive(speedrunUnlocked);

                    int lastCompletedLevel = levelArrayOffset;
                    for (int j = 1; j < numLevelsInWorld; ++j)
                    {
                        int jj = j;
                        playerSpace = 0.073f;
                        int lOption = j - 1 + levelArrayOffset;

                        string text;
                        // Unlocked levels show their number; locked ones show a fixed marker and
                        // can still be focused, but OnOptionSelected refuses them.
                        if (jj <= unlockedLevelsInWorld)
                            text = (jj).ToString();
                        else
                            text = "●";
                        levelOptions[lOption] = new GameMenuOption(text);
                        for (int k = 0; k < 4; ++k)
                        {
                            levelOptions[lOption].SetPlayerPos(k, new Vector3(xSigns[k] * playerSpace, ySigns[k] * playerSpace));
                            levelOptions[lOption].SetPlayerScale(k, 0.14f);
                        }
                        if(speedrunUnlocked && jj == 1)
                        {
                            levelOptions[lOption].AddLeftBar();
                            levelOptions[lOption].SetExtraPadding(0.7f);
                        }
                        // Completed levels get the completion badge, and the default focus moves
                        // to the entry after the last completed level.
                        if (Game.coopWaves.IsLevelCompleted(i, jj, darkWorld))
                        {
                            levelOptions[lOption].SetHasPowerSquare(GameMenuOption.PowerSquare.SquareCompleted);
                            lastCompletedLevel = jj + levelArrayOffset;
                        }
                    }

                    // The default is capped at the last index and is replaced by the stored level
                    // for this world. If the result is the last index, focus goes back to level 1.
                    // For example, with 10 entries, completing level 3 gives 4; completing level 9
                    // gives 10, capped to 9, which becomes 1.
                    lastCompletedLevel = Mathf.Min(lastCompletedLevel, numLevelsInWorld - 2 + levelArrayOffset);

                    if(wavesCurrentWorld == i && wavesCurrentLevel != -1)
                    {
                        lastCompletedLevel = wavesCurrentLevel;
                    }
                    if(lastCompletedLevel == numLevelsInWorld - 2 + levelArrayOffset)
                    {
                        lastCompletedLevel = 1;
                    }
                    levelMenu.InitMenu(levelOptions, lastCompletedLevel);

                    menuOptions[i + hiddenOptions].SetSubOption(levelMenu);
                }
            }

            // The stored world index is the default for both the normal and the dark world row;
            // InitMenu clamps it to the entry count.
            int lastCompletedWorld = 0;
            if (wavesCurrentWorld != -1)
            {
                lastCompletedWorld = wavesCurrentWorld;
            }
            managerMenu.InitMenu(menuOptions, lastCompletedWorld);

            return managerMenu;
        }

        /// <summary>
        /// Single-player layout: square 0 sits centred at scale 0.15 and the others shrink to 0.
        /// The child row holds levels 1 to numLevels - 1, with locked ones shown as "X".
        /// </summary>
        private GameMenuOption CreateTrialsSingleMenu()
        {
            GameMenuOption option = new GameMenuOption("trials");
            float playerScale = 0.15f;
            float playerSpace = 0.06f;
            float[] xSigns = new float[] { -1f, -1f, 1f, 1f };
            float[] ySigns = new float[] { -1f, 1f, 1f, -1f };
            option.SetPlayerPos(0, Vector3.zero);
            option.SetPlayerScale(0, playerScale);
            for (int i = 1; i < 4; ++i)
            {
                option.SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace));
                option.SetPlayerScale(i, 0);
            }

            GameSubMenu subMenu = new GameSubMenu("LevelNumTrials", m_playerSquares);
            int numLevels = Game.trialsSingle.levelScheduler.numLevels;
            int unlockedLevels = TrialsSingle.unlockedLevels;
            GameMenuOption[] menuOptions = new GameMenuOption[numLevels - 1];
            int selectedOptions = 0;
            for (int i = 1; i < numLevels; ++i)
            {
                int ii = i;
                string text;
                if (ii <= unlockedLevels)
                    text = (ii).ToString();
                else
                    text = "X";
                menuOptions[i - 1] = new GameMenuOption(text);
                playerScale = 0.17f;
                menuOptions[i - 1].SetPlayerPos(0, Vector3.zero);
                menuOptions[i - 1].SetPlayerScale(0, playerScale);
                for (int j = 1; j < 4; ++j)
                {
                    menuOptions[i - 1].SetPlayerPos(j, new Vector3(xSigns[j] * playerSpace, ySigns[j] * playerSpace));
                    menuOptions[i - 1].SetPlayerScale(j, 0);
                }
            }
            subMenu.InitMenu(menuOptions, selectedOptions);
            option.SetSubOption(subMenu);
            return option;
        }

        /// <summary>
        /// Entry i stands for challenge number i + 1. The first challenge is left out in the test
        /// event. Entry 1 gets a left bar. One-player challenges show only square 0 at scale 0.22.
        /// Entry 0 also gets the daily winners label. Focus starts on entry 1, or on entry 0 when
        /// CanIBuyThis(25) is true.
        /// </summary>
        private GameMenuOption CreateChallengesMenu()
        {
            GameMenuOption option = new GameMenuOption(LocalizationManager.FlatHeroesText.Survival);
            float playerScale = 0.09f;
            float playerSpace = 0.055f;
            float[] xSigns = new float[] { -1f, -1f, 1f, 1f };
            float[] ySigns = new float[] { -1f, 1f, 1f, -1f };
            for (int i = 0; i < 4; ++i)
            {
                option.SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace));
                option.SetPlayerScale(i, playerScale);
            }

            GameSubMenu subMenu = new GameSubMenu("ChallengeNum" + 1, m_playerSquares);
            ChallengeMode challenges = Game.challengeMode;
            int numChallenges = challenges.GetNumChallenges();
            bool prologueEnabled = true;
            if (Publishing.Get().content == Publishing.Content.TestEvent)
            {
                prologueEnabled = false;
            }
            if (!prologueEnabled)
            {
                numChallenges -= 1;
            }
            GameMenuOption[] menuOptions = new GameMenuOption[numChallenges];
            for (int i = 0; i < numChallenges; ++i)
            {
                menuOptions[i] = new GameMenuOption(challenges.GetMenuName(i + 1));
                if(i == 1)
                {
                    menuOptions[i].AddLeftBar();
                }
                if (Game.challengeMode.GetMaxNumPlayersOnLevel(i + 1) == 1)
                {
                    menuOptions[i].SetPlayerPos(0, new Vector3(0f, 0f));
                    menuOptions[i].SetPlayerScale(0, 0.22f);
                    for (int j = 1; j < 4; ++j)
                    {
                        menuOptions[i].SetPlayerPos(j, new Vector3(xSigns[j] * playerSpace, ySigns[j] * playerSpace));
                        menuOptions[i].SetPlayerScale(j, 0);
                    }
                }
                else
                {
                    for (int j = 0; j < 4; ++j)
                    {
                        menuOptions[i].SetPlayerPos(j, new Vector3(xSigns[j] * playerSpace, ySigns[j] * playerSpace));
                        menuOptions[i].SetPlayerScale(j, playerScale);
                    }
                }
                int lastRank = challenges.GetLastKnownRank(i + 1);
                // Sets the rank label from the last known rank while building the row; m_gameMenu
                // is already set at this point because OnStart creates the root first.
                SetChallengeRank(menuOptions[i], option, i, lastRank);
                if(i == 0)
                {
                    DailyWinnersMenuLabel newLabel = InstancePoolManager<DailyWinnersMenuLabel>.Get().GetInstance();
                    newLabel.Init(FontType.OpenSansRegular);
                    newLabel.transform.localScale = Vector3.one * 0.22f;
                    menuOptions[i].SetExtraMenuLabel(newLabel);
                }
            }
            int defaultChallenge = 1;
            if (Game.challengeMode.CanIBuyThis(25))
            {
                defaultChallenge = 0;
            }
            subMenu.InitMenu(menuOptions, defaultChallenge);
            option.SetSubOption(subMenu);
            return option;
        }

        // index begins at 0
        public void SetChallengeRank(int levelIndex, int rank)
        {
            // Finds challenge entry levelIndex inside the Challenges child row, plus the
            // Challenges root entry itself, which may need a "New" label.
            GameMenuOption menuOption = m_gameMenu.GetMenuOptions((int)MenuOptions.Challenges).GetSubOption().GetMenuOptions(levelIndex);
            GameMenuOption challengesOption = m_gameMenu.GetMenuOptions((int)MenuOptions.Challenges);
            SetChallengeRank(menuOption, challengesOption, levelIndex, rank);
        }

        /// <summary>
        /// Does nothing until OnStart has created the root. A positive rank shows "#rank" and
        /// reuses an existing label. A daily survival level with a seed and no rank shows "New",
        /// and the unlocked Challenges root entry gets "New" if it has no label. Otherwise the
        /// regular label is removed.
        /// </summary>
        private void SetChallengeRank(GameMenuOption menuOption, GameMenuOption challengesOption, int levelIndex, int rank)
        {
            if (m_gameMenu != null)
            {
                MenuLabel previousLabel = menuOption.GetMenuLabel();
                if (rank > 0)
                {
                    string rankText = "#" + rank;
                    if (previousLabel == null)
                    {
                        MenuLabel newLabel = CreateMenuLabel(rankText);
                        menuOption.SetMenuLabel(newLabel);
                    }
                    else
                    {
                        previousLabel.text.text = rankText;
                    }
                }
                else if (Game.challengeMode.IsLevelIsRandomSurvival(levelIndex + 1) == ChallengeMode.SurvivalSeed.Daily && Game.challengeMode.GetRandomDailySeed() != -1)
                {
                    string rankText = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.New).stringText;
                    if (previousLabel == null)
                    {
                        MenuLabel newLabel = CreateMenuLabel(rankText);
                        menuOption.SetMenuLabel(newLabel);
                    }
                    else
                    {
                        previousLabel.text.text = rankText;
                    }
                    bool isLocked = UnlockableManager.Get().GetUnlockStatus(UnlockableManager.UnlockItem.GameModeChallenges) == UnlockableManager.UnlockStatus.Locked;
                    if(challengesOption.GetMenuLabel() == null && !isLocked)
                    {
                        MenuLabel newLabel = CreateMenuLabel(LocalizationManager.FlatHeroesText.New);
                        challengesOption.SetMenuLabel(newLabel);
                    }
                }
                else
                {
                    if(previousLabel != null)
                    {
                        menuOption.RemoveOnlyRegularLabel();
                    }
                }
            }
        }

        /// <summary>
        /// Yes/No confirmation with No (index 1) focused first, so a stray press does not quit.
        /// </summary>
        private GameMenuOption CreateExitMenu()
        {
            GameMenuOption option = new GameMenuOption(LocalizationManager.FlatHeroesText.Exit);
            GameSubMenu subMenu = new GameSubMenu("ExitConfirmation", m_playerSquares);
            GameMenuOption[] menuOptions = new GameMenuOption[2];
            menuOptions[0] = new GameMenuOption(LocalizationManager.FlatHeroesText.Yes);
            menuOptions[1] = new GameMenuOption(LocalizationManager.FlatHeroesText.No);
            subMenu.InitMenu(menuOptions, 1);
            option.SetSubOption(subMenu);
            return option;
        }

        /// <summary>
        /// Moves the Exit squares 0.34 units in a direction chosen by the number of active root
        /// entries mod 4. With Waves, Challenges, Versus and Exit active, 4 % 4 = 0 gives right.
        /// The Yes and No layouts scale the squares to 0, each 0.07 s after the previous one, so
        /// they shrink one after another.
        /// </summary>
        private void UpdateExitOffset(GameMenuOption exitOption)
        {
            float playerScale = 0.11f;
            float playerSpace = 0.06f;
            float[] xSigns = new float[] { -1f, -1f, 1f, 1f };
            float[] ySigns = new float[] { -1f, 1f, 1f, -1f };
            float exitButtonDistance = 0.34f;
            Vector3 exitOffset = Vector3.left;

            int numActiveOptions = m_gameMenu.GetNumActiveOptions();
            switch(numActiveOptions % 4)
            {
                case 0:
                    exitOffset = Vector3.right;
                    break;
                case 1:
                    exitOffset = Vector3.up;
                    break;
                case 2:
                    exitOffset = Vector3.left;
                    break;
                case 3:
                    exitOffset = Vector3.down;
                    break;
            }

            for (int i = 0; i < 4; ++i)
            {
                exitOption.SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace) + exitOffset * exitButtonDistance);
                exitOption.SetPlayerScale(i, playerScale);
            }

            GameMenuOption confirmationMenuOption = exitOption.GetSubOption().GetMenuOptions(0);
            GameMenuOption denialMenuOption = exitOption.GetSubOption().GetMenuOptions(1);
            for (int i = 0; i < 4; ++i)
            {
                confirmationMenuOption.SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace) + exitOffset * exitButtonDistance);
                confirmationMenuOption.SetPlayerScale(i, playerScale * 0);
                confirmationMenuOption.SetPlayerAnimDelay(i, i * 0.07f);
            }
            for (int i = 0; i < 4; ++i)
            {
                denialMenuOption.SetPlayerPos(i, new Vector3(xSigns[i] * playerSpace, ySigns[i] * playerSpace) + exitOffset * exitButtonDistance);
                denialMenuOption.SetPlayerScale(i, playerScale * 0);
                denialMenuOption.SetPlayerAnimDelay(i, i * 0.07f);
            }
        }

        /// <summary>
        /// Waits 0.1 s so new translations are in the text meshes before widths are measured again.
        /// </summary>
        private void OnGameLanguageChange(lemon.Event gameEvent)
        {
            new DelayedAction(new GameSubMenu.AnimateAllOptionChanges(m_gameMenu), 0.1f).Execute();
        }

        /// <summary>
        /// Per frame: advance menu time, move the start button, handle palette hint and palette
        /// buttons, scale squares to the music, update the store and world locks, then run the
        /// unlock sequence or the root row.
        /// </summary>
        protected override ActionStatus Step()
        {
            ms_totalMenuTime += Time.deltaTime;
            bool unlockAnimation = Game.challengeMode.IsUnlockAnimationPlaying();
            // During the survival unlock animation, the start button eases 0.5 units below its
            // place; it returns otherwise. Each frame closes a 5 * deltaTime share of the gap.
            if (unlockAnimation)
                m_startButton.transform.position = Vector3.Lerp(m_startButton.transform.position, m_startButtonPos - Vector3.up * 0.5f, Time.deltaTime * 5f);
            else
                m_startButton.transform.position = Vector3.Lerp(m_startButton.transform.position, m_startButtonPos, Time.deltaTime * 5f);

            PaletteChangeHint paletteHint = PaletteChangeHint.Get();
            if (!paletteHint.IsActive() && ms_totalMenuTime > nextShowPaletteHintTimer && !SaveGameManager.Get().GetHaveLearnedToChangePalette())
            {
                if (!m_inWavesWorld)
                {
                    paletteHint.Execute();
                }
                nextShowPaletteHintTimer = ms_totalMenuTime + timeBetweenHints;
            }
            ChangeColorPaletteAction colorChanger = ChangeColorPaletteAction.Get();
            int nextPaletteIndex = MenuInput.GetButtonUp("ChangePaletteRight");
            // A palette change is accepted only when none is in progress; it records the new
            // palette and whether it was picked inside a waves world, and pushes the hint back.
            if (nextPaletteIndex != -1 && !colorChanger.IsActive())
            {
                lastSelectedPalette = StyleManager.Get().GetNextAvailablePalette();
                changedPaletteInWavesWorld = m_inWavesWorld;
                paletteHint.Stop();
                colorChanger.AddChangeRequestNext();
                GameStats.OnHitPaletteChange(Horizontal.Right);
                nextShowPaletteHintTimer = ms_totalMenuTime + timeBetweenHints;
            }
            else if (MenuInput.GetButtonUp("ChangePaletteLeft") != -1 && !colorChanger.IsActive())
            {
                lastSelectedPalette = StyleManager.Get().GetPreviousAvailablePalette();
                changedPaletteInWavesWorld = m_inWavesWorld;
                paletteHint.Stop();
                colorChanger.AddChangeRequestPrevious();
                GameStats.OnHitPaletteChange(Horizontal.Left);
                nextShowPaletteHintTimer = ms_totalMenuTime + timeBetweenHints;
            }

            if(MusicManager.currentSong != null && MusicManager.currentSong.isPlaying)
            {
                // Square i uses bins 16i to 16i + 15, weighted by 50 + i² (50, 51, 54, 59). Each
                // chunk is then scaled by its own factor and the song's spectrum scale times 6.
                // The target is 0.95 of the layout scale plus the heard part. For example, base
                // 0.11, heard 0.01 and factor 1 give 0.1045 + 0.0066 = 0.1111, eased in at 16 *
                // deltaTime.
                MusicManager.currentSong.GetSpectrumData(m_musicSamples, 0, FFTWindow.BlackmanHarris);
                int chunkSize = m_numSamples / 4;
                Song.SpectrumScale scale = MusicManager.currentSong.spectrumScale;
                for (int i = 0; i < 4; ++i)
                {
                    float currentScale = m_gameMenu.GetChoosenOptionFromOpen().GetPlayerScale(i);
                    float hearedScale = 0f;
                    for (int j = 0; j < chunkSize; ++j)
                    {
                        hearedScale += m_musicSamples[i * chunkSize + j] * (50 + i * i);
                    }
                    float spectrumFactor = 0.6f;
                    if (i == 0)
                    {
                        spectrumFactor = scale.a;
                        hearedScale /= chunkSize * 5;
                    }
                    if (i == 1)
                    {
                        spectrumFactor = scale.b;
                        hearedScale /= chunkSize * 2;
                    }
                    if (i == 2)
                    {
                        spectrumFactor = scale.c;
                        hearedScale /= chunkSize * 2;
                    }
                    if (i == 3)
                    {
                        spectrumFactor = scale.d;
                        hearedScale *= 4.2f;
                    }
                    spectrumFactor *= 6f;
                    float guaranteedScale = 0.95f;
                    float newScale = currentScale * guaranteedScale + hearedScale * spectrumFactor * currentScale;
                    Vector3 initialScale = m_playerSquares[i].transform.localScale;
                    Vector3 finalScale = new Vector3(newScale, newScale, newScale);
                    m_playerSquares[i].transform.localScale = Vector3.Lerp(initialScale, finalScale, Time.deltaTime * 16f);
                }
            }
            if (m_acccumTime > 2f)
            {
                PoolPreloadManager.Get().generateEnabled = true;
            }
            // Both must run before the row update, because their results decide whether a held
            // Select goes to the store, to the world lock or to selection.
            bool isInSurvivalStore = UpdateSurvivalStore();
            bool isInWorldsMenu = UpdateLockedWorlds();

            // While the unlock sequence runs, input is ignored and the texts follow it frame by
            // frame.
            if(m_unlockingOptionAction != null && m_unlockingOptionAction.isActive)
            {
                m_gameMenu.UpdateOptionsUnlocking();
                return ActionStatus.Started;
            }

            if (m_gameMenu.Update(isInSurvivalStore, isInWorldsMenu))
            {
                return ActionStatus.Started;
            }
            else
            {
                // Hands the controller that released Select to player selection as the starting
                // player.
                PlayerSelectionAction.Get().startPlayerIndex = MenuInput.GetButtonUp("Select");
                if (OnOptionSelected(m_gameMenu))
                {
                    return ActionStatus.Stopped;
                }
            }
            return ActionStatus.Started;
        }

        /// <summary>
        /// Reports the Challenges row state. During the first second it only returns the open
        /// state; after that it passes the 1-based challenge number, or -1 when the row is closed,
        /// and returns the store's answer.
        /// </summary>
        private bool UpdateSurvivalStore()
        {
            GameMenuOption challengeOption = m_gameMenu.GetMenuOptions((int)MenuOptions.Challenges);
            GameSubMenu subMenu = challengeOption.GetSubOption();
            bool menuOpen = subMenu.IsOpen(true);
            if (m_acccumTime < 1f)
            {
                return menuOpen;
            }
            int currentSelected = -1;
            if (menuOpen)
            {
                currentSelected = subMenu.GetChosenOption(0) + 1;
            }

            return Game.challengeMode.UpdateSurvivalStore(menuOpen, currentSelected);
        }
        /// <summary>
        /// Goes down through the universe row when the dark world exists and the waves path is
        /// open, then reports the world row state with the focused world as a 0-based index.
        /// </summary>
        private bool UpdateLockedWorlds()
        {
            GameMenuOption optionVersus = m_gameMenu.GetMenuOptions((int)MenuOptions.Waves);
            GameSubMenu subMenu = optionVersus.GetSubOption();

            CoopWaves.Mode superMenuChosenOption = CoopWaves.Mode.Normal;
            if(Game.coopWaves.IsDarkWorldUnlocked() && subMenu.IsOpen(true))
            {
                superMenuChosenOption = (CoopWaves.Mode)m_gameMenu.GetChosenOption(1);
                subMenu = subMenu.GetMenuOptions((int)superMenuChosenOption).GetSubOption();
            }
            bool isDarkWorld = superMenuChosenOption == CoopWaves.Mode.Dark;

            bool menuOpen = subMenu.IsOpen(true);
            if (m_acccumTime < 1f)
            {
                return menuOpen;
            }
            int currentSelectedWorld = -1;
            if (menuOpen)
            {
                currentSelectedWorld = subMenu.GetChosenOption(0) + 1;
            }

            return Game.coopWaves.UpdateLockedWorlds(menuOpen, currentSelectedWorld - 1, isDarkWorld);
        }

        /// <summary>
        /// Turns the chosen path into a match. Returns true to end the menu, or false to stay: for
        /// a locked level, and for both Exit choices. It first closes the store, the world locks
        /// and the hijacker, and clears the match setup so no earlier choice carries over.
        /// </summary>
        private bool OnOptionSelected(GameSubMenu menu)
        {
            bool palleteChangeHint = false;
            Game.challengeMode.UpdateSurvivalStore(false, -1);
            Game.coopWaves.UpdateLockedWorlds(false, -1, false);
            GameMenu.menuLockerHijacker.HideEverything();
            LevelManager.Get().ClearExpectedLevel();
            Game.matchSetup.metaMode = Game.MetaMode.Transparent;
            Game.matchSetup.mode = Game.Mode.Count;
            switch (menu.GetChosenOption(0))
            {
                case (int)MenuOptions.VersusModes:
                    {
                        switch (menu.GetChosenOption(1))
                        {
                            case (int)VersusModeSubOptions.Versus:
                                Game.Get().SetMode(Game.Mode.DeathMatch);
                                Game.matchSetup.mode = Game.Mode.DeathMatch;
                                Game.matchSetup.arenaSize = ArenaSize.Dyanmic;
                                break;
                            case (int)VersusModeSubOptions.Catch:
                                Game.Get().SetMode(Game.Mode.Catch);
                                Game.matchSetup.mode = Game.Mode.Catch;
                                Game.matchSetup.arenaSize = ArenaSize.Dyanmic;
                                break;
                            case (int)VersusModeSubOptions.Zones:
                                Game.Get().SetMode(Game.Mode.Zones);
                                Game.matchSetup.mode = Game.Mode.Zones;
                                Game.matchSetup.arenaSize = ArenaSize.Dyanmic;
                                break;
                            case (int)VersusModeSubOptions.Runner:
                                Game.Get().SetMode(Game.Mode.Runner);
                                Game.matchSetup.mode = Game.Mode.Runner;
                                Game.matchSetup.arenaSize = ArenaSize.Dyanmic;
                                break;
                        }
                    }
                    break;
                case (int)MenuOptions.Waves:
                    {
                        // With the dark world unlocked, the universe row adds one level, so world
                        // and level indices are read one depth deeper.
                        int subOptionOffset = 0;
                        CoopWaves.Mode superMenuChosenOption = CoopWaves.Mode.Normal;
                        if (Game.coopWaves.IsDarkWorldUnlocked())
                        {
                            superMenuChosenOption = (CoopWaves.Mode)menu.GetChosenOption(1);
                            subOptionOffset = 1;
                        }

                        Game.Get().SetMode(Game.Mode.Coop);
                        Game.matchSetup.mode = Game.Mode.Coop;

                        Game.coopWaves.SetUniverse(superMenuChosenOption);
                        
                        int chosenWorld = menu.GetChosenOption(subOptionOffset + 1);
                        int chosenLevel = menu.GetChosenOption(subOptionOffset + 2);
                        bool darkWorld = superMenuChosenOption == CoopWaves.Mode.Dark;

                        // A level above the unlocked count is refused with a sound and a shake of
                        // its number, and the menu stays open.
                        if(chosenLevel > Game.coopWaves.GetUnlockedLevelsInWorld(chosenWorld, darkWorld))
                        {
                            SoundEffectPlayer.main.PlaySound(SoundLibrary.EffectList.CantSelectOption);

                            menu.m_buzzItAction.Clear();
                            menu.m_buzzItAction.Add(new BuzzAction(menu.GetTransformFromLevel(subOptionOffset + 2, chosenLevel), 0.3f, 3, Vector3.right, 0.05f, Ease.InOutSin, true));

                            menu.m_buzzItAction.Execute();

                            return false;
                        }
                        else if (chosenLevel == 0)
                        {
                            Game.coopWaves.speedRunMode = true;
                            // Level index is world * 100 + level, so world 2, level 5 gives 205.
                            // Speed run uses level 1 of the chosen world.
                            Game.matchSetup.levelIndex = chosenWorld * 100 + 1;
                            Game.coopWaves.levelScheduler.LoadExpectedLevel(Game.matchSetup.levelIndex, GameManagersSet.main);
                        }
                        else
                        {
                            Game.coopWaves.speedRunMode = false;
                            Game.matchSetup.levelIndex = chosenWorld * 100 + chosenLevel;
                            Game.coopWaves.levelScheduler.LoadExpectedLevel(Game.matchSetup.levelIndex, GameManagersSet.main);
                        }

                        // When the expected level forces its own default song and that song
                        // exists, the game volume fades to 0 over 2.6 s after selection.
                        if (LevelManager.expected != null && LevelManager.expected.hasDefaultSong && LevelManager.expected.forceSong)
                        {
                            if (SongsLibrary.Get().DoesSongExists(LevelManager.expected.songDefault))
                            {
                                palleteChangeHint = true;
                            }
                        }
                    }
                    break;
                case (int)MenuOptions.Trials:
                    {
                        Game.Get().SetMode(Game.Mode.TrialsSingle);
                        Game.matchSetup.mode = Game.Mode.TrialsSingle;
                        int chosenWorld = menu.GetChosenOption(1);
                        // Trials and Challenges use a 1-based level index equal to the chosen
                        // entry + 1.
                        Game.matchSetup.levelIndex = chosenWorld + 1;
                    }
                    break;
                case (int)MenuOptions.Challenges:
                    {
                        Game.Get().SetMode(Game.Mode.Challenges);
                        Game.matchSetup.metaMode = Game.MetaMode.Survival;
                        Game.matchSetup.mode = Game.Mode.Challenges;
                        int chosenWorld = menu.GetChosenOption(1);
                        Game.matchSetup.levelIndex = chosenWorld + 1;
                    }
                    break;
                case (int)MenuOptions.Exit:
                    {
                        switch(menu.GetChosenOption(1))
                        {
                            // Yes saves stats if needed and quits; No returns to the root. Both
                            // return false, so the menu keeps running.
                            case 0:
                                if (!GameStats.saved)
                                {
                                    GameStats.SaveStats();
                                }
                                Application.Quit();
                                return false;
                            case 1:
                                menu.CloseMenuAndOpenParent();
                                return false;
                            default:
                                break;
                        }
                    }
                    break;
            }
            Game.Get().metaMode = Game.matchSetup.metaMode;

            
            // Records the chosen index at each depth until GetChosenOption returns -1, for OnStart
            // to replay.
            m_lastSelectedOptions.Clear();
            int o = 0;
            int i = menu.GetChosenOption(o);
            while (i != -1)
            {
                m_lastSelectedOptions.Add(i);
                ++o;
                i = menu.GetChosenOption(o);
            }

            if (palleteChangeHint)
            {
                MusicManager.Get().SetGameVolume(0f, 2.6f, Ease.InOutQuad);
            }
            return true;
        }

        /// <summary>
        /// Turns the icon node to match the last root choice: its visible slot, plus one if Trials
        /// is unlocked. For example, Exit at visible slot 3 with Trials unlocked gives 4 * 90 = 360
        /// degrees.
        /// </summary>
        public void ResetValues()
        {
            m_iconNode.transform.rotation = Quaternion.identity;
            if(m_lastSelectedOptions.Count > 0 && m_gameMenu != null)
            {
                int finalIndex = m_gameMenu.GetOptionIndex(m_lastSelectedOptions[0]);
                UnlockableManager.UnlockItem[] unlocksArray = new UnlockableManager.UnlockItem[] { UnlockableManager.UnlockItem.GameModeTrials };
                MenuOptions[] menuOptionsArray = new MenuOptions[] { MenuOptions.Trials };
                UnlockableManager unlockManager = UnlockableManager.Get();
                for (int i = 0; i < menuOptionsArray.Length; ++i)
                {
                    UnlockableManager.UnlockStatus unlockStatus = unlockManager.GetUnlockStatus(unlocksArray[i]);
                    if (unlockStatus == UnlockableManager.UnlockStatus.Unlocked)
                    {
                        finalIndex++;
                        break;
                    }
                    
                }
                m_iconNode.transform.Rotate(Vector3.back * (float)finalIndex * 90f);
            }
            
        }

        public Transform GetMenuIconNode()
        {
            return m_iconNode.transform;
        }

        /// <summary>
        /// Clearing the path makes the next OnStart open the root at its default with nothing
        /// expanded.
        /// </summary>
        public void OpenMenuFromDefaultNextTime()
        {
            m_lastSelectedOptions.Clear();
        }

        /// <summary>
        /// Builds the waves path in the same shape as the tree: the universe entry is included only
        /// when the dark world exists. It also stores world, level and mode in PlayerPrefs for the
        /// defaults in CreateWorlds and CreateMultiplayerWavesMenu.
        /// </summary>
        public void SetLastPlayedWavesLevel(int worldIndex, int lastPlayedLevel, CoopWaves.Mode universe)
        {
            m_lastSelectedOptions.Clear();
            m_lastSelectedOptions.Add((int)MenuOptions.Waves);
            if (Game.coopWaves.IsDarkWorldUnlocked())
            {
                m_lastSelectedOptions.Add((int)universe);
            }
            m_lastSelectedOptions.Add(worldIndex);
            m_lastSelectedOptions.Add(lastPlayedLevel);

            PlayerPrefs.SetInt("lastWavesWorld", worldIndex);
            PlayerPrefs.SetInt("lastWavesLevel", lastPlayedLevel);
            PlayerPrefs.SetInt("lastWavesMode", (int)universe);
            PlayerPrefs.Save();
        }

        public void SetComingFrom(GoMenuTransitionAction.ComeFrom comeFrom)
        {
            m_comeFrom = comeFrom;
        }

        /// <summary>
        /// Outside a waves world, every palette change becomes the palette to restore. While the
        /// menu runs, all rows re-animate 0.1 s later to pick up the new colours.
        /// </summary>
        private void OnPaletteChange(lemon.Event caller)
        {
            if(!m_inWavesWorld)
            {
                lastSelectedPalette = StyleManager.currentPalette;
            }
            if (Game.Get().GetState() == Game.State.Menu && GameMenu.GetAction().isActive)
            {
                new DelayedAction(new GameSubMenu.AnimateAllOptionChanges(m_gameMenu), 0.1f).Execute();
            }

        }

        /// <summary>
        /// Handles back-button hints, then the waves palette. At depth 0 from below, the back hint
        /// drops at once. At depth 0 from above, the options hint plays if the back hint is not
        /// active. At depth 1 from above, the options hint is put down, or a 0.2 s wait is used,
        /// before the back hint shows.
        /// </summary>
        private void OnMenuOpen(lemon.Event caller)
        {
            GameSubMenu.EventSelectData data = (GameSubMenu.EventSelectData)caller.data;

            if(data.depth == 0)
            {
                if(!data.comingFromTop)
                {
                    MenuButtonHints.ButtonHint hint = MenuButtonHints.main.GetButtonHint(MenuButtonHints.Hint.Back);
                    hint.activateAndShow.Stop();
                    hint.putDownButtonAndHide.ExecuteNow();
                    m_showBackButton.Stop();
                }
                else
                {
                    MenuButtonHints.ButtonHint hint = MenuButtonHints.main.GetButtonHint(MenuButtonHints.Hint.Back);
                    if(!hint.buttonIcon.lemonActive)
                    {
                        MenuButtonHints.ButtonHint optionsHint = MenuButtonHints.main.GetButtonHint(MenuButtonHints.Hint.Options);
                        optionsHint.showAndHideButton.Execute();
                    }
                }
            }else if(data.depth == 1 && data.comingFromTop)
            {
                m_showBackButton.Clear();
                MenuButtonHints.ButtonHint hintOptions = MenuButtonHints.main.GetButtonHint(MenuButtonHints.Hint.Options);
                if(hintOptions.showAndHideButton.isActive)
                {
                    hintOptions.showAndHideButton.Stop();
                    m_showBackButton.Add(hintOptions.putDownButtonAndHide);
                }
                else
                {
                    m_showBackButton.Add(new WaitAction(0.2f));
                }
                MenuButtonHints.ButtonHint hintBack = MenuButtonHints.main.GetButtonHint(MenuButtonHints.Hint.Back);
                m_showBackButton.Add(hintBack.activateAndShow);
                m_showBackButton.Execute();
            }

            // Backing out to a world row while in a waves world restores the remembered palette
            // with a 1.4 s inverse point change, unless it is already current or palettes are
            // locked.
            if (data.depth > 0 && !data.comingFromTop && m_inWavesWorld)
            {
                if (data.selectedOptions[0] != (int)MenuOptions.Waves)
                    return;
                int subOptionOffset = 0;
                CoopWaves.Mode superMenuChosenOption = CoopWaves.Mode.Normal;
                if (Game.coopWaves.IsDarkWorldUnlocked())
                {
                    superMenuChosenOption = (CoopWaves.Mode)data.selectedOptions[1];
                    subOptionOffset = 1;
                }
                                
                if(data.depth == subOptionOffset + 1)
                {
                    m_inWavesWorld = false;
                    PaletteName lastSelectedPaletteName = StyleManager.Get().GetPaletteName(lastSelectedPalette);
                    Palette outsiderPalette = lastSelectedPalette;
                    if (outsiderPalette != StyleManager.currentPalette && !StyleManager.Get().lockPalette)
                    {
                        ChangeColorPaletteAction.Get().AddChangeRequestSpecific(ChangeColorPaletteAction.ChangeStyle.PointInverse, Vector3.zero, new Vector2(0.5f, 0.08f), 1.4f, lastSelectedPaletteName);
                    }
                    changedPaletteInWavesWorld = false;
                }
                else
                {
                    if (data.depth == 0)
                    {
                        m_inWavesWorld = false;
                    }
                }
            }
            // Opening a level row switches to that world's palette with a 0.6 s point change. Both
            // palette changes centre on the screen point of the start button.
            if (data.depth > 1 && data.comingFromTop)
            {
                if(data.selectedOptions[0] != (int)MenuOptions.Waves)
                    return;
                int subOptionOffset = 0;
                CoopWaves.Mode superMenuChosenOption = CoopWaves.Mode.Normal;
                if(Game.coopWaves.IsDarkWorldUnlocked())
                {
                    superMenuChosenOption = (CoopWaves.Mode)data.selectedOptions[1];
                    subOptionOffset = 1;
                }
                bool darkWorld = superMenuChosenOption == CoopWaves.Mode.Dark;
                if (data.depth == subOptionOffset + 2)
                {
                    int worldIndex = data.selectedOptions[subOptionOffset + 1];
                    m_inWavesWorld = true;
                    changedPaletteInWavesWorld = false;
                    PaletteName paletteNameToChange = Game.coopWaves.GetWorldPalette(worldIndex, darkWorld);
                    Palette nextPalette = StyleManager.Get().GetPalette(paletteNameToChange);
                    Palette outsiderPalette = nextPalette;
                    if (outsiderPalette != StyleManager.currentPalette && !StyleManager.Get().lockPalette)
                    {
                        ChangeColorPaletteAction.Get().AddChangeRequestSpecific(ChangeColorPaletteAction.ChangeStyle.Point, Vector3.zero, new Vector2(0.5f, 0.08f), 0.6f, paletteNameToChange);
                    }
                }
            }
        }
        /// <summary>
        /// Order matters in this method. The options menu and version label are hidden and the hint
        /// aborted. The start button is unregistered, then hidden and dropped with time factor 14
        /// and destroyed. Every row's instances are torn down before the squares are reparented,
        /// and pool preloading stops.
        /// </summary>
        protected override void OnFinish()
        {
            OptionsMenu.Get().DisableOptionsMenu();
            VersionLabel.Get().Hide().Execute();
            GameStats.OnMenuExit();
            PaletteChangeHint.Get().Abort();
            base.OnFinish();
            m_startButton.Show().Stop();
            ChangeColorPaletteAction.Get().RemoveButton(m_startButton);
            InterfaceManager.Get().UnRegisterButton(m_startButton);

            ActionParallelList action = new ActionParallelList();
            action.timeFactor = 14f;
            action.timeOptionsCanBeOverriden = false;
            action.Add(m_startButton.Hide());
            action.Add(new PositionInterpolationRelative(m_startButton.transform, Vector3.down * 0.2f, 5f, Ease.OutQuad));
            ActionList destroyAction = new ActionList();
            destroyAction.Add(action);
            destroyAction.Add(new DestroyGameObject(m_startButton.gameObject));
            destroyAction.Execute();
            m_gameMenu.DestroyInstances();
            for (int i = 0; i < 4; ++i)
            {
                m_playerSquares[i].Reparent();
            }

            PoolPreloadManager.Get().generateEnabled = false;
        }

        public List<string> GetSelectedMenuOptions()
        {
            return m_gameMenu.GetSelectedMenuOptions();
        }

        /// <summary>
        /// Total vertical offset of open child rows along the current path, read through
        /// GetExtraOffsetY.
        /// </summary>
        public float GetMenuOffsetY()
        {
            return m_gameMenu.GetExtraOffsetY();
        }
    }
}
