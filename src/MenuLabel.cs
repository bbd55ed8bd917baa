/*
 * Animated menu label: a small rotated circle outline and a rounded box outline are joined into
 * one flat Shape that blends between them, with text drawn on top. Init builds the text once,
 * sizes the box from the rendered text width, and on its first run creates the contours, the shape
 * and four parallel action lists for show, hide, expand and unexpand. The base show and hide lists
 * only set a target state. Whenever no transition is running, Update starts the list that moves
 * one step toward that target, so going from Off to Expanded passes through CircleShape.
 */
using UnityEngine;
using flatHeroes;
using lemon;
using lemon.flat;

public class MenuLabel : LemonObject
{
    public lemon.flat.Shape  m_pointToBox;
    lemon.flat.QuadRoundedCornersContour m_labelContour;
    lemon.flat.CircleContour m_pointContour;
    float previousAngleOffset;
    public TextObject text;

    Renderer m_textRenderer;

    ActionParallelList m_actuallyExpand;
    ActionParallelList m_actuallyUnexpand;
    ActionParallelList m_actuallyShow;
    ActionParallelList m_actuallyHide;

    public TimeMode actionsTimeMode;

    /// <summary>
    /// Last value given to labelPositionOffset; the setter moves box and text only by the change
    /// from this value.
    /// </summary>
    public Vector3 m_offset = Vector3.zero;

    /// <summary>
    /// Scales the box contour, and the text gets a tenth of the same value, keeping the 0.1 ratio
    /// Init starts the text with: a label scale of 2 gives the text 0.2.
    /// </summary>
    public Vector3 labelScale
    {
        get
        {
            return m_labelContour.transform.localScale;
        }
        set
        {
            m_labelContour.transform.localScale = value;
            text.transform.localScale = value * 0.1f;
        }
    }
    public Vector3 labelPositionOffset
    {
        get
        {
            return m_offset;
        }
        set
        {
            // Only the difference is applied, so repeated sets don't pile up: going from (1,0,0)
            // to (1.5,0,0) moves box and text by 0.5 in x.
            Vector3 difference = value - m_offset;
            m_labelContour.transform.localPosition += difference;
            text.transform.localPosition += difference;
            m_offset = value;
        }
    }
    public Vector3 textLocalPosition
    {
        get
        {
            return text.transform.localPosition;
        }
        set
        {
            text.transform.localPosition = value;
        }
    }


    /// <summary>
    /// Each factory creates a fresh GameObject, attaches a MenuLabel and runs the matching Init
    /// overload, so the returned label is fully built.
    /// </summary>
    public static MenuLabel GenerateGameObject(string text, FontType fontType)
    {
        GameObject gameObject = new GameObject();
        GameObject.Destroy(gameObject.GetComponent<Collider>());

        MenuLabel out_label = gameObject.AddComponent<MenuLabel>();
        out_label.Init(text, fontType);
        return out_label;
    }

    /// <summary>
    /// Uses the given width and text position instead of measured ones.
    /// </summary>
    public static MenuLabel GenerateGameObject(string text, FontType fontType, float overrideWidth, Vector3 overridelabelPosition)
    {
        GameObject gameObject = new GameObject();
        GameObject.Destroy(gameObject.GetComponent<Collider>());
        
        MenuLabel out_label = gameObject.AddComponent<MenuLabel>();
        out_label.Init(text, fontType, overrideWidth, overridelabelPosition);
        return out_label;
    }


    public static MenuLabel GenerateGameObject(LocalizationManager.FlatHeroesText textId, FontType fontType)
    {
        GameObject gameObject = new GameObject();
        GameObject.Destroy(gameObject.GetComponent<Collider>());

        MenuLabel out_label = gameObject.AddComponent<MenuLabel>();
        out_label.Init(textId, fontType);
        return out_label;
    }

    public void Init(LocalizationManager.FlatHeroesText textId, FontType fontType)
    {
        string text = LocalizationManager.Get().GetTranslatedText(textId).stringText;
        this.Init(text, fontType);
        // Registration has to come after Init, because Init is what creates this.text and its text
        // mesh on the first call.
        LocalizationManager.Get().AddTranslatedTextMesh(this.text.textMesh, textId);
    }

    public void Init(string text, FontType fontType)
    {
        // -1 is the sentinel for "measure the text", checked in the full Init below.
        Init(text, fontType, -1.0f, Vector3.zero);
    }

    public void Init(string text, FontType fontType, float overrideWidth, Vector3 overridePosition)
    {
        // The text object is built only on the first call; later calls reuse it and just replace
        // the string and colour, so Init can be called again to relabel.
        if (this.text == null)
        {
            // creating text
            this.transform.position = Vector3.zero;
            this.text = TextObject.GenerateObject(fontType);
            this.text.transform.localScale = Vector3.one * 0.1f;
            this.text.transform.parent = this.transform;
            this.text.transform.localPosition = new Vector3(-0.298f, 0.637f, -0.1f);
            this.text.GenerateFadeShow(0.3f, 0.2f, Ease.OutCubic, Ease.OutCubic);
            m_textRenderer = this.text.GetComponent<Renderer>();
        }
        this.text.text = text;
        // Text takes the palette background colour, not the label colour; SetColor keeps it that
        // way.
        this.text.SetOpaqueColor(StyleManager.currentPalette.background);


        // Measured after the new string is set, so the width follows the current text.
        float labelWidth = ComputeLabelWidth();

        // Exact comparison with the -1 sentinel; any other value, including 0, overrides both
        // width and text position.
        if (overrideWidth != -1.0f)
        {
            labelWidth = overrideWidth;

            this.text.transform.localPosition = overridePosition;
        }
        // These build settings force a fixed width (5 or 6) and an x of 0 for the text, overriding
        // both the measured and the passed-in width.
        if (TestSettings.Get().initialState == TestSettings.InitialState.TrailerBetterWithFriends)
        {
            labelWidth = 5.0f;
            this.text.transform.localPosition = new Vector3(0.0f, 0.637f, -0.1f);
        }
        else if (TestSettings.Get().initialState == TestSettings.InitialState.TrailerImpossibleIsNothing || Publishing.Get().distribution == Publishing.Distribution.SurvivalDemo)
        {
            labelWidth = 6.0f;
            this.text.transform.localPosition = new Vector3(0.0f, 0.637f, -0.1f);

        }


        // creating contours
        if (m_pointContour == null)
        {
            // Point outline: 32 segments, radius 1 scaled down to 0.25, turned 45 degrees.
            m_pointContour = new lemon.flat.CircleContour();
            m_pointContour.Init();
            m_pointContour.numSegments = 32;
            m_pointContour.radious = 1.0f;
            m_pointContour.transform.Rotate(Vector3.forward * 45.0f);
            m_pointContour.transform.localScale = Vector3.one * 0.25f;
        }
        // Width is written to the contour only when it is created; on later Init calls the box
        // keeps its old width until UpdateWidth runs.
        if (m_labelContour == null)
        {
            m_labelContour = new lemon.flat.QuadRoundedCornersContour();
            m_labelContour.Init();
            m_labelContour.width = labelWidth;
            m_labelContour.height = 1.0f;
            m_labelContour.cornerRadius = 0.2f;
            // With width 2.3 the centre goes to 1.15 - 0.5 = 0.65, so the box's left edge sits at
            // -0.5.
            m_labelContour.transform.position = Vector3.right * ((labelWidth * 0.5f) - 0.5f); // because the height of the point to the box is 0.5f, the position of the box is moved the half point to the right
        }

        // Shape, action lists and the base show/hide hooks are all built under this one null
        // check, so each label gets them once.
        if (m_pointToBox == null)
        {

            m_pointToBox = lemon.flat.Shape.GenerateGameObject();
            m_pointToBox.name = "label shape";

            m_pointToBox.SetOutContours(m_pointContour, m_labelContour);

            Vector3 shrinkedShapeOffset = new Vector3(0.4f, 0.4f, 0.0f);
            m_pointToBox.SetColor(StyleManager.Get().GetSpecialColor());
            m_pointToBox.transform.localScale = Vector3.one * 0.000001f; // hack to avoid a unity bug, it doesn't render the shape the  first frame
            m_pointToBox.transform.parent = this.transform;
            // Shape starts 0.4 down and left of the world origin and inactive; the show list
            // slides it back by the same offset while growing it, and the hide list slides it out
            // again while shrinking it.
            m_pointToBox.transform.position = -shrinkedShapeOffset;
            m_pointToBox.gameObject.SetActive(false);

            m_actuallyExpand = new ActionParallelList();
            m_actuallyUnexpand = new ActionParallelList();
            m_actuallyShow = new ActionParallelList();
            m_actuallyHide = new ActionParallelList();

            // Expand sets the current state to Expanded on its first step, blends the shape toward
            // 1 over animationTime (0.4 s) and shows the text 0.1 s later.
            m_actuallyExpand.Add(new SetStateAction(this, State.Expanded, true));
            m_actuallyExpand.Add(m_pointToBox.GenerateBlendInterpolation(1.0f, animationTime, Ease.OutQuad));
            m_actuallyExpand.AddWithDelay(this.text.Show() , 0.1f);
            

            // Unexpand blends back toward 0 in 0.24 s (0.4 × 0.6) and hides the text at the same
            // time.
            m_actuallyUnexpand.Add(new SetStateAction(this, State.CircleShape, true));
            m_actuallyUnexpand.Add(m_pointToBox.GenerateBlendInterpolation(0.0f, animationTime * 0.6f, Ease.OutQuad));
            m_actuallyUnexpand.Add(this.text.Hide());

            m_actuallyShow.Add(new SetStateAction(this, State.CircleShape, true));
            m_actuallyShow.Add(new ActivateGameObject(m_pointToBox.gameObject, true));
            // Grows the shape from 0.00001 to full size in 0.4 s while moving it by +0.4 in x and
            // y, undoing the starting offset.
            m_actuallyShow.Add(new ScaleInterpolation(m_pointToBox.transform, 0.00001f, 1.0f, 0.4f, Ease.OutQuintic));

            m_actuallyShow.Add(new PositionInterpolationRelative(m_pointToBox.transform, shrinkedShapeOffset, 0.4f, Ease.OutBackStrong));

            m_actuallyHide.Add(new SetStateAction(this, State.Off, true));
            m_actuallyHide.Add(new ActivateGameObject(m_pointToBox.gameObject, true));
            m_actuallyHide.Add(new ScaleInterpolation(m_pointToBox.transform, 1.0f, 0.00001f, 0.2f, Ease.InQuintic));
            m_actuallyHide.Add(new PositionInterpolationRelative(m_pointToBox.transform, -shrinkedShapeOffset, 0.2f, Ease.InBack));

            // These go into the base class lists, so Show() and Hide() only change the target
            // state; Update picks the animation.
            m_show.Add(new SetStateAction(this, State.CircleShape, false));
            m_hide.Add(new SetStateAction(this, State.Off, false));
        }
    }

    /// <summary>
    /// The added action runs alongside every later expansion; Init must have run first, because the
    /// list is created there.
    /// </summary>
    public void AddExpandAction(Action action)
    {
        m_actuallyExpand.Add(action);
    }

    /// <summary>
    /// Re-measures the text and resizes the box; here the box centre is width / 2 - 0.45, so a
    /// width of 2.3 gives 0.7.
    /// </summary>
    public void UpdateWidth()
    {
        float labelWidth = ComputeLabelWidth();
        m_labelContour.width = labelWidth;
        m_labelContour.transform.position = Vector3.right * ((labelWidth * 0.5f) - 0.45f);
    }

    float ComputeLabelWidth()
    {
        // Extents are half the rendered width; dividing by the text's own x scale removes that
        // scale, and 0.3 is added as margin. With extents 0.2 at scale 0.1: 2.0 + 0.3 = 2.3.
        return ((m_textRenderer.bounds.extents.x / this.text.transform.localScale.x) + 0.3f);
    }


    public enum State
    {
        Off,
        CircleShape,
        Expanded,
    }
    /// <summary>
    /// Both state fields start at Off, the enum's first value.
    /// </summary>
    State m_currentState;
    State m_targetState;

    /// <summary>
    /// One-shot action that writes a state and stops on its first step. The flag picks the current
    /// state (used by the transition lists) or the target state (used by Show, Hide and SetState).
    /// </summary>
    class SetStateAction : Action
    {
        MenuLabel m_menuLabel;
        State m_newState;
        bool m_current;
        public SetStateAction(MenuLabel menuLabel, State newState, bool current)
        {
            m_menuLabel = menuLabel;
            m_newState = newState;
            m_current = current;
        }

        protected override ActionStatus Step()
        {
            if (m_current)
            {
                m_menuLabel.m_currentState = m_newState;
            }
            else
            {
                m_menuLabel.m_targetState = m_newState;
            }
            return ActionStatus.Stopped;
        }
    }

    /// <summary>
    /// Returns an action instead of changing the state now; when it runs, Update animates toward
    /// the new target over the following frames.
    /// </summary>
    public Action SetState(State targetState)
    {
        return new SetStateAction(this, targetState, false);
    }

    public State GetCurrentState()
    {
        return m_currentState;
    }
    public State GetTargetState()
    {
        return m_targetState;
    }
    public void SetFollowObject(Transform objectTransform, Vector3 offset)
    {
        this.transform.parent = objectTransform;
        this.transform.localPosition = offset;
    }

    /// <summary>
    /// Expand uses this full duration, unexpand 60% of it; Init reads it when building the lists.
    /// </summary>
    float animationTime = 0.4f;

    /// <summary>
    /// Starts as Action.dummy so Update's isActive check always has an object to read.
    /// </summary>
    public Action m_currentAction = Action.dummy;

    /// <summary>
    /// One-shot flag: Update clears it and runs Show(), so setting this public field from outside
    /// shows the label once.
    /// </summary>
    public bool fireUp;

    void Update()
    {
        // switch between states

        // if there is no current Action and current state doesn't match target state
        if (!m_currentAction.isActive && m_targetState != m_currentState)
        {
            // Off always goes to CircleShape and Expanded always back to CircleShape; only
            // CircleShape looks at the target. From Off with target Expanded, show runs first, and
            // once it finishes a later frame starts expand.
            switch (m_currentState)
            {
                case State.Off:
                    m_currentAction = m_actuallyShow; // off -> circleShape
                    break;
                case State.CircleShape:
                    switch (m_targetState)
                    {
                        case State.Off:
                            m_currentAction = m_actuallyHide;
                            break;
                        case State.Expanded:
                            m_currentAction = m_actuallyExpand;
                            break;
                    }
                    break;
                case State.Expanded:
                    m_currentAction = m_actuallyUnexpand;
                    break;
            }

            // Each transition takes the label's time mode just before it runs, so a change to
            // actionsTimeMode applies from the next transition.
            m_currentAction.timeMode = actionsTimeMode;
            m_currentAction.Execute();
        }

        if (fireUp)
        {
            fireUp = false;

            Show().Execute();
        }
    }

    public override void SetColor(Color color)
    {
        base.SetColor(color);
        // The shape takes the new colour, but the text is reset to the palette background colour.
        m_pointToBox.color = color;
        text.SetOpaqueColor(StyleManager.currentPalette.background);
    }

    public Action GenerateFadeOutAction(float time, Ease easing)
    {
        // Parallel fade of shape and text alpha to 0; it leaves both state fields untouched.
        ActionParallelList out_list = new ActionParallelList();
        out_list.Add(new ColorAlphaObjectInterpolation(m_pointToBox, 0.0f, time, easing));
        out_list.Add(new ColorAlphaObjectInterpolation(text, 0.0f, time, easing));

        return out_list;
    }

}
