/*
 * Builds and runs an in-game settings panel that slides in from the right edge of the camera,
 * pauses game time while it is open, and lets a player move up and down a fixed list of rows and
 * change each row's value with a button or with left/right input. Each row is an OptionBase
 * subclass that owns its label, its value widget and prebuilt focus animations; OptionsMenu keeps
 * them in an array indexed by the Options enum. Init must run after Awake, because OptionCredits
 * reads the static instance that Awake sets, and Init loads saved values into both the rows and
 * the systems they drive. Each frame Update reads menu input, asks the focused row for an Action
 * and executes it in real time, then pushes the row's new value to audio, gamepads, camera, screen
 * or style. CloseOptionsMenu writes the values back to the save data.
 */
using System.Collections.Generic;
using UnityEngine;
using lemon;
using Rewired;
using lemon.flat.ui;

namespace flatHeroes
{
    /// <summary>
    /// Single instance registered in Awake. EnableOptionsMenu only arms input handling; the panel
    /// opens later, from Update, when the options button is pressed.
    /// </summary>
    public class OptionsMenu : LemonObject
    {
        /// <summary>
        /// Each value is both the index into m_options and the row number passed to SetupTextMesh,
        /// so the order here sets the on-screen order from top to bottom. Count sizes the array and
        /// bounds the wrap-around in NextOption and PreviousOption. The same values are the keys
        /// used for SaveGameManager option state.
        /// </summary>
        public enum Options
        {
            LockPalette,
            MusicVolume,
            SfxVolume,
            Vibration,
            ScreenShake,
            Resolution,
            FullScreen,
            TwitchChannel,
            Language,
            Credits,
            Count
        }

        public enum LeaderboardId
        {
            Steam,
            Twitter,
            Count
        }

        #region OPTION BASES
        /// <summary>
        /// Common row that wraps the label TextMesh and builds two parallel animations: selected
        /// (grow by textMeshScaleOnSelcted to full alpha with OutBack) and deselected (back to the
        /// base scale at alpha 0.6). Subclasses append their own widget tweens to the same two
        /// lists in their constructors, so a row's label and widget highlight together. The default
        /// virtuals do nothing: no per-frame input capture, and Action.dummy for value changes.
        /// </summary>
        private class OptionBase
        {
            /// <summary>
            /// Shared scale for every label. SetupTextMesh applies it at creation, and the deselect
            /// tween returns each label to exactly this value.
            /// </summary>
            public static float optionsTextMeshScale = 0.0035f;
            public TextMesh optionTextMesh;
            protected Transform m_transform;
            protected ActionParallelList m_selectedAction, m_deselectedAction;
            /// <summary>
            /// Horizontal distance from a label's origin to where its row places the widget. For
            /// list rows it is also the gap between the two arrows, so their midpoint sits 0.105 in
            /// from the left arrow.
            /// </summary>
            protected float optionsRightOffset = 0.21f;
            /// <summary>
            /// A selected label grows to 0.0035 × 1.13 ≈ 0.003955. OnOptionChange divides by this
            /// factor to undo that enlargement when it measures text width.
            /// </summary>
            protected float textMeshScaleOnSelcted = 1.13f;

            protected OptionBase(TextMesh textMesh)
            {
                optionTextMesh = textMesh;
                m_transform = optionTextMesh.transform;

                // Both lists are built once and reused every time the row gains or loses focus;
                // AnimateOptionChange adds them back into its own shared list each time.
                m_selectedAction = new ActionParallelList();
                m_selectedAction.Add(new ScaleInterpolation(m_transform, Vector3.one * optionsTextMeshScale * textMeshScaleOnSelcted, 0.2f, Ease.OutBack));
                m_selectedAction.Add(new TextMeshColorAlphaInterpolation(optionTextMesh, 1f, 0.2f, Ease.OutBack));

                m_deselectedAction = new ActionParallelList();
                m_deselectedAction.Add(new ScaleInterpolation(m_transform, Vector3.one * optionsTextMeshScale, 0.2f, Ease.OutSin));
                m_deselectedAction.Add(new TextMeshColorAlphaInterpolation(optionTextMesh, 0.6f, 0.2f, Ease.OutSin));
            }

            public Transform transform { get { return m_transform; } }

            /// <summary>
            /// Called on every row by OpenOptionsMenu each time the panel opens.
            /// </summary>
            public virtual void OnMenuOpen() {}
            /// <summary>
            /// Returning true tells Update that the row has taken over input this frame. That
            /// suppresses navigation, auto-close and the options and previous buttons.
            /// </summary>
            public virtual bool UpdateIfActive() { return false; }
            public virtual void SetColor(Color color) { optionTextMesh.color = color; }
            public virtual Action GetSelectAction() { return m_selectedAction; }
            public virtual Action GetDeselectAction() { return m_deselectedAction; }
            /// <summary>
            /// Action run when Select is pressed, and also when the previous button is pressed
            /// while the row captures input. Action.dummy means the button does nothing for this
            /// row.
            /// </summary>
            public virtual Action GetChangeOnButtonAction() { return Action.dummy; }
            /// <summary>
            /// Action run on left/right input. Update calls it on every frame a direction is
            /// reported, so rows guard against restarting while their previous change is still
            /// animating.
            /// </summary>
            public virtual Action GetChangeOnDirectionAction(Horizontal direction) { return Action.dummy; }
        }

        /// <summary>
        /// On/off row: a Toggle widget beside the label, flipped by the Select button.
        /// </summary>
        private class OptionToggle : OptionBase
        {
            public Toggle toggle;

            public OptionToggle(TextMesh textMesh, bool defaultValue) : base(textMesh)
            {
                // The toggle is parented next to the label at 2.5× the label's scale and shown at
                // once. Only a true default runs the turn-on action; false leaves the toggle as
                // Show leaves it.
                toggle = Toggle.GenerateGameObject();
                toggle.transform.parent = optionTextMesh.transform.parent;
                toggle.transform.localScale = optionTextMesh.transform.localScale * 2.5f;
                toggle.transform.localPosition = optionTextMesh.transform.localPosition + Vector3.right * optionsRightOffset;
                toggle.Show().Execute();
                if (defaultValue)
                    toggle.GetTurnOnAction().Execute();

                // Both scale targets are taken from the toggle's scale as set in the constructor:
                // selected is 1.4× that scale and deselected restores it. These lines must
                // therefore stay after the localScale assignment.
                m_selectedAction.Add(new ScaleInterpolation(toggle.transform, toggle.transform.localScale * 1.4f, 0.2f, Ease.OutBack));
                m_selectedAction.Add(new ColorAlphaObjectInterpolation(toggle, 1f, 0.2f, Ease.OutBack));

                m_deselectedAction.Add(new ScaleInterpolation(toggle.transform, toggle.transform.localScale, 0.2f, Ease.OutSin));
                m_deselectedAction.Add(new ColorAlphaObjectInterpolation(toggle, 0.6f, 0.2f, Ease.OutSin));
            }

            public override void SetColor(Color color)
            {
                base.SetColor(color);
                toggle.color = color;
            }

            /// <summary>
            /// Returns the transition opposite to the current status. Any other status yields the
            /// dummy action, so pressing Select in that state does nothing.
            /// </summary>
            public override Action GetChangeOnButtonAction()
            {
                switch (toggle.status)
                {
                    case Toggle.Status.On:
                        return toggle.GetTurnOffAction();
                    case Toggle.Status.Off:
                        return toggle.GetTurnOnAction();
                    default:
                        return base.GetChangeOnButtonAction();
                }
            }
        }

        /// <summary>
        /// Stepped-value row shown as ProgressionSquares: left decreases and right increases.
        /// OptionsMenu reads the chosen value back through progressionSquares.value and value01.
        /// </summary>
        private class OptionProgressive : OptionBase
        {
            public ProgressionSquares progressionSquares;
            /// <summary>
            /// The last change action handed out. It starts as Action.dummy so the first input is
            /// never blocked.
            /// </summary>
            private Action m_currentAction = Action.dummy;

            public OptionProgressive(TextMesh textMesh, int defaultValue) : base(textMesh)
            {
                // Placed and scaled like the toggle: 2.5× the label scale, optionsRightOffset to
                // the right of the label, and shown at once with the saved step.
                progressionSquares = ProgressionSquares.GenerateGameObject(1f, 3, defaultValue);
                progressionSquares.transform.parent = optionTextMesh.transform.parent;
                progressionSquares.transform.localScale = optionTextMesh.transform.localScale * 2.5f;
                progressionSquares.transform.localPosition = optionTextMesh.transform.localPosition + Vector3.right * optionsRightOffset;
                progressionSquares.Show().Execute();

                m_selectedAction.Add(new ScaleInterpolation(progressionSquares.transform, progressionSquares.transform.localScale * 1.4f, 0.2f, Ease.OutBack));
                m_selectedAction.Add(new ColorAlphaObjectInterpolation(progressionSquares, 1f, 0.2f, Ease.OutBack));
                m_deselectedAction.Add(new ScaleInterpolation(progressionSquares.transform, progressionSquares.transform.localScale, 0.2f, Ease.OutSin));
                m_deselectedAction.Add(new ColorAlphaObjectInterpolation(progressionSquares, 0.6f, 0.2f, Ease.OutSin));
            }

            public override Action GetChangeOnDirectionAction(Horizontal direction)
            {
                // While the previous step animation is still active, further input gets the dummy
                // action, so a held direction cannot stack steps mid-animation. The new action is
                // stored so the next call can test it.
                if (m_currentAction.isActive)
                    return Action.dummy;

                if (direction == Horizontal.Left)
                    m_currentAction = progressionSquares.GetDecreaseAction();
                else
                    m_currentAction = progressionSquares.GetIncreaseAction();

                return m_currentAction;
            }

            public override void SetColor(Color color)
            {
                base.SetColor(color);
                progressionSquares.color = color;
            }
        }

        /// <summary>
        /// Free-text row. Select toggles an editing mode in which characters typed via
        /// Input.inputString build m_rawText, shown with a blinking cursor. When not editing, an
        /// empty value is shown as the placeholder m_emptyStringValue and flagged by
        /// usingEmptyString, so GetText can report an empty string instead of the placeholder.
        /// </summary>
        private class OptionTextField : OptionBase
        {
            /// <summary>
            /// Working copy of the text during editing. It is set when editing starts and stripped
            /// of spaces when editing ends.
            /// </summary>
            private string m_rawText;
            protected TextObject textObject;
            int m_charLimit;
            bool m_editing;
            string m_emptyStringValue;
            bool usingEmptyString;

            public OptionTextField(TextMesh textMesh, string defaultValue, int maxCharacters, string emptyStringValue) : base(textMesh)
            {
                textObject = TextObject.GenerateObject(FontType.OpenSansRegular);
                textObject.textMesh.anchor = TextAnchor.MiddleRight;
                textObject.transform.parent = optionTextMesh.transform.parent;
                // The text object uses its own small fixed scale (0.00127) rather than the 2.5×
                // label scale of the other widgets. It is anchored on its right, so text grows
                // leftward from the widget position.
                textObject.transform.localScale = Vector3.one * 0.00127f;
                textObject.transform.localPosition = optionTextMesh.transform.localPosition + Vector3.right * optionsRightOffset;

                m_charLimit = maxCharacters;
                m_emptyStringValue = emptyStringValue;
                // A saved empty string shows the placeholder; in every other case usingEmptyString
                // keeps its default of false.
                if (defaultValue.Length > 0)
                    textObject.text = defaultValue;
                else
                {
                    textObject.text = m_emptyStringValue;
                    usingEmptyString = true;
                }

                m_selectedAction.Add(new ScaleInterpolation(textObject.transform, textObject.transform.localScale * 1.15f, 0.2f, Ease.OutBack));
                m_selectedAction.Add(new ColorAlphaObjectInterpolation(textObject, 1f, 0.2f, Ease.OutBack));
                m_deselectedAction.Add(new ScaleInterpolation(textObject.transform, textObject.transform.localScale, 0.2f, Ease.OutSin));
                m_deselectedAction.Add(new ColorAlphaObjectInterpolation(textObject, 0.6f, 0.2f, Ease.OutSin));
            }

            public override void SetColor(Color color)
            {
                base.SetColor(color);
                textObject.color = color;
            }

            public override bool UpdateIfActive()
            {
                bool basicUpdateResult = base.UpdateIfActive();

                // While editing, the row claims input every frame and returns true, so Update
                // skips navigation and closing.
                if (m_editing)
                {
                    basicUpdateResult = true;
                    string inputString = Input.inputString;
                    // Handles each character typed this frame in order. Backspace deletes one
                    // character; enter or return ends editing at once and drops any remaining
                    // characters; anything else is appended only while under m_charLimit. For
                    // example, with the limit of 25, a 26th character is ignored.
                    for (int c = 0; c < inputString.Length; c++)
                    {
                        char letter = inputString[c];
                        if (letter == '\b')
                        {
                            if (m_rawText.Length > 0)
                                m_rawText = m_rawText.Remove(m_rawText.Length - 1);
                        }
                        else if (letter == '\n' || letter == '\r')
                        {
                            SetEditing(false);
                            // Returning false lets Update handle the rest of this frame normally,
                            // since editing has ended.
                            return false;
                        }
                        else
                        {
                            if (m_rawText.Length < m_charLimit)
                                m_rawText += letter;
                        }
                    }

                    // The display is rebuilt from m_rawText every frame, so the cursor and markup
                    // never build up in the working text.
                    textObject.text = m_rawText;
                    // The cursor appears only while another character still fits. Mathf.Repeat of
                    // the real clock over 1 second keeps it visible for 0.6 s and hidden for 0.4
                    // s. The hidden phase writes a fully transparent bar so the text width does
                    // not jump.
                    if (m_rawText.Length < m_charLimit)
                    {
                        if (Mathf.Repeat(Time.realtimeSinceStartup, 1f) < 0.6f)
                            textObject.text += "|";
                        else
                            textObject.text += "<color=#00000000>|</color>";
                    }
                    // Bold and italic rich text mark the field as being edited. Leaving edit mode
                    // rewrites textObject.text without them.
                    textObject.text = string.Format("<b><i>{0}</i></b>", textObject.text);
                }

                return basicUpdateResult;
            }

            public override Action GetChangeOnButtonAction()
            {
                // A new delegate is created on each press; it flips editing on or off.
                return new DelegateAction(ToggleEditing);
            }

            public string GetText()
            {
                // Outside editing this returns the displayed text; the placeholder itself is never
                // returned.
                if (usingEmptyString)
                    return string.Empty;
                else
                    return textObject.text;
            }

            private void ToggleEditing()
            {
                SetEditing(!m_editing);
            }

            private void SetEditing(bool newValue)
            {
                // Editing starts from the current value, or from an empty string when the
                // placeholder is showing, so the placeholder is never edited.
                m_editing = newValue;
                if (m_editing)
                {
                    if (usingEmptyString)
                        m_rawText = string.Empty;
                    else
                        m_rawText = textObject.text;
                }
                else
                {
                    // Leaving edit mode removes every space; for example, "my channel" becomes
                    // "mychannel". If nothing remains, the placeholder comes back and
                    // usingEmptyString is set again.
                    m_rawText = m_rawText.Replace(" ", string.Empty);

                    if (m_rawText.Length > 0)
                    {
                        textObject.text = m_rawText;
                        usingEmptyString = false;
                    }
                    else
                    {
                        textObject.text = m_emptyStringValue;
                        usingEmptyString = true;
                    }
                }
            }
        }

        /// <summary>
        /// Row that cycles through a list of strings with left/right, showing the current entry in
        /// the label mesh itself between two arrows. On focus, the text slides to the midpoint
        /// between the arrows while the arrows fade in and spread out from the centre. On a change,
        /// the old text slides out to one side, is replaced, and the new text slides in from the
        /// other side; then the unfocused resting position is recomputed for the new width.
        /// </summary>
        private class OptionSelfList : OptionBase
        {
            /// <summary>
            /// Index into m_optionsList that wraps in both directions. OptionsMenu reads it
            /// directly for the resolution row.
            /// </summary>
            public int currentIndex { get; protected set; }

            /// <summary>
            /// The constructor accepts null and leaves this unset until SetOptions supplies a list.
            /// </summary>
            protected string[] m_optionsList;

            /// <summary>
            /// Positions in local space: the left arrow sits at the label's original origin and the
            /// right arrow optionsRightOffset further right. The centre is their midpoint, where
            /// the focused text sits.
            /// </summary>
            protected Vector3 m_leftArrowPosition, m_rightArrowPosition;
            protected Vector3 m_centerPosition;

            /// <summary>
            /// Reused parallel list that holds the arrow pulse and text swap of the latest change.
            /// Its isActive state blocks overlapping changes.
            /// </summary>
            ActionParallelList m_changeTextAction;
            /// <summary>
            /// m_moveToSide is kept as a field so its target can be updated whenever the text width
            /// changes.
            /// </summary>
            PositionInterpolation m_moveToSide, m_moveToCenter;

            Arrow m_leftArrow, m_rightArrow;
            float m_arrowsScale = 0.015f;

            public OptionSelfList(TextMesh textMesh, string[] optionsList, int defaultIndex) : base(textMesh)
            {
                if (optionsList != null)
                {
                    m_optionsList = optionsList;
                    currentIndex = defaultIndex;
                    // The list entry replaces the label text, which is why Init creates these rows
                    // without registering their mesh for translation.
                    textMesh.text = optionsList[defaultIndex];
                }

                m_leftArrowPosition = optionTextMesh.transform.localPosition;
                m_rightArrowPosition = optionTextMesh.transform.localPosition + Vector3.right * optionsRightOffset;
                m_centerPosition = (m_leftArrowPosition + m_rightArrowPosition) * 0.5f;

                m_leftArrow = GenerateArrow();
                m_leftArrow.transform.localPosition = m_leftArrowPosition;
                m_leftArrow.transform.Rotate(0, 0, 90);
                m_rightArrow = GenerateArrow();
                m_rightArrow.transform.localPosition = m_rightArrowPosition;
                m_rightArrow.transform.Rotate(0, 0, -90);
                
                // The mesh was anchored MiddleLeft. Moving it right by half its rendered width and
                // switching to MiddleCenter leaves the text visually in place, while later moves
                // now position its centre. This step runs after the arrow positions were taken
                // from the unshifted origin.
                optionTextMesh.transform.position += Vector3.right * optionTextMesh.GetComponent<Renderer>().bounds.extents.x;
                optionTextMesh.anchor = TextAnchor.MiddleCenter;

                // Both focus tweens start from wherever the text currently is and work in local
                // space, so an interrupted animation carries on smoothly.
                m_moveToCenter = new PositionInterpolation(optionTextMesh.transform, m_centerPosition, 0.2f, Ease.OutBackSuperLight);
                m_moveToCenter.useCurrentValueAsStart = true;
                m_moveToCenter.useLocalValues = true;
                m_selectedAction.Add(m_moveToCenter);
                m_selectedAction.Add(new ColorAlphaMaterialInterpolation(m_leftArrow.GetComponent<Renderer>().material, 1f, 0.2f, Ease.InSin));
                m_selectedAction.Add(new ColorAlphaMaterialInterpolation(m_rightArrow.GetComponent<Renderer>().material, 1f, 0.2f, Ease.InSin));
                // On focus, the arrows move outward from the centre to their own positions while
                // fading in. On unfocus they only fade and stay where they are.
                m_selectedAction.Add(new PositionInterpolation(m_leftArrow.transform, m_centerPosition, m_leftArrowPosition, 0.2f, Ease.OutSin));
                m_selectedAction.Add(new PositionInterpolation(m_rightArrow.transform, m_centerPosition, m_rightArrowPosition, 0.2f, Ease.OutSin));
                // The unfocused target is the shifted position computed above. OnOptionChange and
                // SetOptions replace it whenever the entry width changes.
                m_moveToSide = new PositionInterpolation(optionTextMesh.transform, optionTextMesh.transform.localPosition, 0.2f, Ease.OutSin);
                m_moveToSide.useCurrentValueAsStart = true;
                m_moveToSide.useLocalValues = true;
                m_deselectedAction.Add(m_moveToSide);
                m_deselectedAction.Add(new ColorAlphaMaterialInterpolation(m_leftArrow.GetComponent<Renderer>().material, 0f, 0.2f, Ease.OutSin));
                m_deselectedAction.Add(new ColorAlphaMaterialInterpolation(m_rightArrow.GetComponent<Renderer>().material, 0f, 0.2f, Ease.OutSin));

                m_changeTextAction = new ActionParallelList();
            }

            public int GetCurrentOption()
            {
                return currentIndex;
            }

            /// <summary>
            /// Creates a small arrow under the label's parent with a transparent shader, so the
            /// alpha tweens can fade it. The caller sets its rotation and position.
            /// </summary>
            Arrow GenerateArrow()
            {
                Arrow arrow = Arrow.GenerateObject();
                arrow.height = 0.26f;
                arrow.transform.parent = optionTextMesh.transform.parent;
                arrow.transform.localScale = Vector3.one * m_arrowsScale;
                arrow.topPos = 0f;
                arrow.downPos = -0.1f;
                arrow.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
                return arrow;
            }

            public override void SetColor(Color color)
            {
                base.SetColor(color);
                // The arrows are hidden entirely when the list has no entries or only one, since
                // there is nothing to cycle to.
                if (m_optionsList != null && m_optionsList.Length > 1)
                {
                    m_leftArrow.GetComponent<Renderer>().enabled = true;
                    m_rightArrow.GetComponent<Renderer>().enabled = true;
                    m_leftArrow.GetComponent<Renderer>().material.color = color;
                    m_rightArrow.GetComponent<Renderer>().material.color = color;
                }
                else
                {
                    m_leftArrow.GetComponent<Renderer>().enabled = false;
                    m_rightArrow.GetComponent<Renderer>().enabled = false;
                }
            }

            public override Action GetChangeOnDirectionAction(Horizontal direction)
            {
                // Returns the dummy action while a previous change is still animating, or when the
                // list has a single entry. Otherwise the index wraps first, so the text action
                // built afterward already shows the new entry. For example, with 3 entries, Right
                // from 2 gives 0 and Left from 0 gives 2.
                if (m_changeTextAction.isActive)
                    return Action.dummy;

                if (m_optionsList.Length == 1)
                    return Action.dummy;

                if (direction == Horizontal.Right)
                {
                    currentIndex++;
                    if (currentIndex >= m_optionsList.Length)
                        currentIndex = 0;
                }
                else if (direction == Horizontal.Left)
                {
                    currentIndex--;
                    if (currentIndex <= -1)
                        currentIndex = m_optionsList.Length - 1;
                }

                // Arrow pulse on the pressed side: the arrow scales from m_arrowsScale to 1.3× in
                // 0.1 s, then back in 0.1 s, in sequence.
                ActionList actList = new ActionList();
                ActionParallelList parrList1 = new ActionParallelList();
                if (direction == Horizontal.Right)
                    parrList1.Add(new ScaleInterpolation(m_rightArrow.transform, m_arrowsScale, m_arrowsScale * 1.3f, 0.1f, Ease.InQuad));
                else
                    parrList1.Add(new ScaleInterpolation(m_leftArrow.transform, m_arrowsScale, m_arrowsScale * 1.3f, 0.1f, Ease.InQuad));

                ActionParallelList parrList2 = new ActionParallelList();
                if (direction == Horizontal.Right)
                    parrList2.Add(new ScaleInterpolation(m_rightArrow.transform, m_arrowsScale * 1.3f, m_arrowsScale, 0.1f, Ease.OutSin));
                else
                    parrList2.Add(new ScaleInterpolation(m_leftArrow.transform, m_arrowsScale * 1.3f, m_arrowsScale, 0.1f, Ease.OutSin));

                actList.Add(parrList1);
                actList.Add(parrList2);

                // The pulse and the text swap run in parallel inside the reused list. The list is
                // cleared first so earlier children are not replayed.
                m_changeTextAction.Clear();
                m_changeTextAction.Add(actList);
                m_changeTextAction.Add(GenerateChangeTextAction(direction));

                return m_changeTextAction;
            }

            /// <summary>
            /// Chooses the slide sides from the direction. For Right, the old text leaves toward
            /// the right arrow and the new text enters from the left arrow; for Left it is the
            /// reverse.
            /// </summary>
            protected virtual Action GenerateChangeTextAction(Horizontal direction)
            {
                Vector3 inPosition = m_rightArrowPosition;
                Vector3 outPosition = m_leftArrowPosition;
                if (direction == Horizontal.Left)
                {
                    inPosition = m_leftArrowPosition;
                    outPosition = m_rightArrowPosition;
                }

                return GenerateMoveOutAndInActions(optionTextMesh, m_centerPosition, outPosition, inPosition, m_optionsList[currentIndex]);
            }

            /// <summary>
            /// Runs in sequence: over 0.1 s the text moves from m_centerPosition to outPosition
            /// while fading to alpha 0; the new text is set; over 0.1 s the text moves from
            /// inPosition back to m_centerPosition while fading to 1; finally OnOptionChange is
            /// called.
            /// </summary>
            protected Action GenerateMoveOutAndInActions(TextMesh textMesh, Vector3 center, Vector3 inPosition, Vector3 outPosition, string newText)
            {
                ActionParallelList parallelOut = new ActionParallelList();
                PositionInterpolation pInOut = new PositionInterpolation(textMesh.transform, m_centerPosition, outPosition, 0.1f, Ease.InSin);
                pInOut.useLocalValues = true;
                parallelOut.Add(pInOut);
                parallelOut.Add(new TextMeshColorAlphaInterpolation(textMesh, 0f, 0.1f, Ease.InSin));

                ActionParallelList parallelIn = new ActionParallelList();
                PositionInterpolation pIn = new PositionInterpolation(textMesh.transform, inPosition, m_centerPosition, 0.1f, Ease.OutSin);
                pIn.useLocalValues = true;
                parallelIn.Add(pIn);
                parallelIn.Add(new TextMeshColorAlphaInterpolation(textMesh, 1f, 0.1f, Ease.OutSin));

                ActionList changeTextAction = new ActionList();
                changeTextAction.Add(parallelOut);
                changeTextAction.Add(new TextMeshSetText(textMesh, newText));
                changeTextAction.Add(parallelIn);
                changeTextAction.Add(new DelegateAction(OnOptionChange));

                return changeTextAction;
            }

            /// <summary>
            /// Replaces the list and keeps the index in range by modulo; for example, index 3 on a
            /// new 2-entry list becomes 1. It then shows the entry, moves the text so its left edge
            /// starts at the left arrow, updates the unfocused target, and reruns SetColor so arrow
            /// visibility matches the new count.
            /// </summary>
            protected void SetOptions(string[] newOptions)
            {
                m_optionsList = newOptions;
                currentIndex = currentIndex % m_optionsList.Length;
                optionTextMesh.text = m_optionsList[currentIndex];

                Vector3 newPos = m_leftArrowPosition + Vector3.right * optionTextMesh.GetComponent<Renderer>().bounds.extents.x;
                optionTextMesh.transform.position = newPos;
                m_moveToSide.Set(newPos);

                SetColor(optionTextMesh.color);
            }

            void OnOptionChange()
            {
                // Runs at the end of a change, while the row is focused and its text is scaled up
                // by textMeshScaleOnSelcted. Dividing the measured half-width by that factor gives
                // the unfocused half-width, which places the centred text so its left edge meets
                // the left arrow once the row loses focus. For example, a half-width of 0.113
                // while focused gives 0.1 at rest.
                Vector3 newPos = m_leftArrowPosition + Vector3.right * optionTextMesh.GetComponent<Renderer>().bounds.extents.x / textMeshScaleOnSelcted;
                m_moveToSide.Set(newPos);

            }
        }

        /// <summary>
        /// List row for the game language. The entry index doubles as the
        /// LocalizationManager.Language value, so the list order must follow that enum.
        /// </summary>
        private class LanguageOption : OptionSelfList
        {
            public LanguageOption(TextMesh textMesh, string[] optionsList, int defaultIndex) : base(textMesh, optionsList, defaultIndex)
            {
            }

            protected override Action GenerateChangeTextAction(Horizontal direction)
            {
                Vector3 inPosition = m_rightArrowPosition;
                Vector3 outPosition = m_leftArrowPosition;
                if (direction == Horizontal.Left)
                {
                    inPosition = m_leftArrowPosition;
                    outPosition = m_rightArrowPosition;
                }

                ActionParallelList parallel = new ActionParallelList();
                parallel.Add(GenerateMoveOutAndInActions(optionTextMesh, m_centerPosition, outPosition, inPosition, m_optionsList[currentIndex]));
                // The language switch for the other text meshes is delayed 0.1 s, the length of
                // the slide-out. That way the labels change at the same moment this row's text is
                // replaced.
                parallel.AddWithDelay(LocalizationManager.Get().GenerateChangeAllTextMeshesLanguage((LocalizationManager.Language)currentIndex), 0.1f);
                return parallel;
            }
        }

        private class LeaderboardIdOption : OptionSelfList
        {
            List<LeaderboardId> m_leaderboardNames;
            int m_defaultOptionIndex;

            public LeaderboardIdOption(TextMesh textMesh, int defaultIndex) : base(textMesh, null, defaultIndex)
            {
                m_defaultOptionIndex = defaultIndex;
            }

            public override void OnMenuOpen()
            {
                m_leaderboardNames = new List<LeaderboardId>();

                List<string> actualIds = new List<string>();

                //STEAM always
                AddLeaderboardOption(actualIds, "Steam", LeaderboardId.Steam);

                //TWITTER only if it has Id
                if (FHPlayerID.general.twitterID != null)
                    AddLeaderboardOption(actualIds, "Twitter", LeaderboardId.Twitter);

                if (m_defaultOptionIndex != -1)
                {
                    LeaderboardId theId = (LeaderboardId)m_defaultOptionIndex;
                    for (int i = 0; i < m_leaderboardNames.Count; i++)
                    {
                        if (m_leaderboardNames[i] == theId)
                        {
                            currentIndex = i;
                            break;
                        }
                    }
                    m_defaultOptionIndex = -1;
                }
                SetOptions(actualIds.ToArray());

                base.OnMenuOpen();
            }

            public LeaderboardId GetCurrentLeaderboardId()
            {
                if (m_defaultOptionIndex != -1)
                    return (LeaderboardId)m_defaultOptionIndex;

                int index = GetCurrentOption();
                return m_leaderboardNames[index];
            }

            void AddLeaderboardOption(List<string> leaderboardIds, string optionText, LeaderboardId leaderboardIdEnum)
            {
                string text = LocalizationManager.Get().GetTranslatedTextWithParameter(LocalizationManager.FlatHeroesText.LeaderboardId, optionText).stringText;
                leaderboardIds.Add(text);
                m_leaderboardNames.Add(leaderboardIdEnum);
            }
        }

        /// <summary>
        /// Row whose Select runs a short pulse (deselect, then select), waits, closes the menu,
        /// waits again and opens the skippable credits. OptionsMenu.Get() and CreditsScreen.Get()
        /// must already return instances when Init builds this row.
        /// </summary>
        private class OptionCredits : OptionBase
        {
            CreditsScreen m_creditsScreen;
            ActionList m_closeOptionsAndOpenCredits;
            public OptionCredits(TextMesh textMesh) : base(textMesh)
            {
                m_creditsScreen = CreditsScreen.Get();

                m_closeOptionsAndOpenCredits = new ActionList();
                // Reuses the row's own focus animations, run one after the other rather than in
                // parallel.
                m_closeOptionsAndOpenCredits.Add(m_deselectedAction);
                m_closeOptionsAndOpenCredits.Add(m_selectedAction);
                m_closeOptionsAndOpenCredits.Add(new WaitAction(0.1f));
                m_closeOptionsAndOpenCredits.Add(new DelegateAction(OptionsMenu.Get().CloseOptionsMenu));
                m_closeOptionsAndOpenCredits.Add(new WaitAction(0.2f));
                m_closeOptionsAndOpenCredits.Add(new DelegateAction(m_creditsScreen.OpenCreditsSkippable));
            }

            public override Action GetChangeOnButtonAction()
            {
                // Further presses during the sequence get the dummy action, so the credits cannot
                // be started twice.
                if (m_closeOptionsAndOpenCredits.isActive)
                    return Action.dummy;

                return m_closeOptionsAndOpenCredits;
            }
        }

        #endregion



        /// <summary>
        /// The dim quad covers the view behind the panel; the menu background is the sliding panel
        /// that parents the title and every row.
        /// </summary>
        Quadrilateral m_menuBackground, m_dimBackground;
        /// <summary>
        /// Seconds without any input before an open menu closes itself. Only used when autoHideMenu
        /// is true.
        /// </summary>
        public float autoHideNoInputTime = 20f;
        public bool autoHideMenu = false;
        /// <summary>
        /// Accumulated with unscaled time, because game time is multiplied by 0 while the menu is
        /// open.
        /// </summary>
        float m_timeWithNoInput;
        /// <summary>
        /// Set by EnableOptionsMenu. While false, Update does nothing and the menu cannot be
        /// opened.
        /// </summary>
        bool m_isEnabled;

        /// <summary>
        /// How far the panel slides left from its off-screen start, in camera-local units.
        /// </summary>
        float m_menuWidth = 0.385f;

        float m_titleTextMeshScale = 0.007f;
        TextMesh m_optionsTitleTextMesh;

        /// <summary>
        /// One row per Options value, indexed by the enum; m_currentOption is the index of the
        /// focused row.
        /// </summary>
        OptionBase[] m_options;
        int m_currentOption;

        /// <summary>
        /// Shared animation list, rebuilt by AnimateOptionChange on every focus change.
        /// </summary>
        ActionParallelList m_optionsChangeAction;

        public Player rewiredPlayer;

        ActionParallelList m_vibrationActiveFeedback;
        ActionParallelList m_screenShakeActiveFeedback;

        MenuButtonHints.ButtonHint m_menuButtonHint;

        /// <summary>
        /// Resolutions offered by the resolution row, in the same order as its text entries, so the
        /// row's currentIndex picks the Resolution to apply.
        /// </summary>
        List<Resolution> m_resolutionsInfo;
        /// <summary>
        /// The alpha of 0.5 is the dim quad's target opacity when the panel is shown.
        /// </summary>
        Color backgroundColor = new Color(0.1f, 0.1f, 0.1f, 0.5f);

        public bool allowResolutionsOnlyWithTheSameAspectRatioAsInitial = true;

        /// <summary>
        /// Guard against the menu toggling on the press that enabled it. Update ignores input until
        /// the options button reads as released at least 0.5 s after enabling.
        /// </summary>
        bool m_haveButtonsBeenUp;
        float m_timeEnabled = -1f;

        static OptionsMenu ms_instance;

        /// <summary>
        /// Returns the instance set in Awake, so it is null before Awake has run.
        /// </summary>
        public static OptionsMenu Get()
        {
            return ms_instance;
        }

        protected override void Awake()
        {
            base.Awake();
            ms_instance = this;
        }

        /// <summary>
        /// Builds every visual and row and applies the saved settings. It is meant to run once,
        /// after Awake. The order matters: the panel must exist before SetupTextMesh parents rows
        /// to it, and the rows must exist before the feedback actions reference them.
        /// </summary>
        public void Init()
        {
            Camera cam = CameraUtils.main;
            float pixelWidth = cam.pixelWidth;
            float pixelHeight = cam.pixelHeight;
            Shader materialShader = Shader.Find("Transparent/Diffuse");

            //SETUP DIM BACKGROUND
            m_dimBackground = Quadrilateral.GenerateGameObject();
            m_dimBackground.name = "options dim background";
            // A 100×100 quad placed 1.5 units in front of the camera and parented to it so it
            // follows the view. It starts inactive and fully transparent, with the dim colour at
            // alpha 0, so the show fade only changes alpha.
            m_dimBackground.transform.localScale = new Vector3(100, 100, 1);
            m_dimBackground.transform.parent = cam.transform;
            m_dimBackground.transform.localPosition = Vector3.forward * 1.5f;
            m_dimBackground.GetComponent<Renderer>().material.shader = materialShader;
            m_dimBackground.GetComponent<Renderer>().material.color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, 0);
            m_dimBackground.gameObject.SetActive(false);
            
            //SETUP MENU BACKGROUND
            Vector3 startPosition = cam.ScreenToWorldPoint(new Vector3(pixelWidth * 1.1f, pixelHeight * 0.5f, 1f));
            // The start position is just past the right edge (1.1 × screen width, mid height, 1
            // unit deep). It is converted to camera-local space because the panel is a camera
            // child; the open position is m_menuWidth to the left of it.
            startPosition = cam.transform.InverseTransformPoint(startPosition);//convert to local space
            Vector3 endPosition = startPosition - Vector3.right * m_menuWidth;
            
            m_menuBackground = Quadrilateral.GenerateGameObject();
            m_menuBackground.name = "options menu background";
            // The 20-unit square is offset 20 units to the right of its transform, so the panel
            // extends rightward from its pivot and sliding it left by m_menuWidth brings that
            // strip on screen.
            m_menuBackground.SetShapeSquare(20);
            m_menuBackground.AddOffset(Vector3.right * 20f);
            m_menuBackground.transform.parent = cam.transform;
            m_menuBackground.transform.localScale = Vector3.one;
            m_menuBackground.transform.localPosition = startPosition;
            Renderer quadRenderer = m_menuBackground.GetComponent<Renderer>();
            quadRenderer.material.shader = materialShader;
            // This is only the initial colour; UpdateColors replaces it with a lightened one each
            // time the menu opens.
            quadRenderer.material.color = StyleManager.Get().GetBackgroundColour();
            m_menuBackground.gameObject.SetActive(false);

            //SETUP TITLE AND ITEMS
            TextMesh prefabTextMeshUsed = StyleManager.useComicSansWithoutControl ? GamePrefabs.Get().textMeshComicSans : GamePrefabs.Get().textMeshCorbetRegular;
            // Spawned far to the right, then parented and placed in panel-local space at y 0.2,
            // above the first row at 0.15.
            m_optionsTitleTextMesh = Instantiate(prefabTextMeshUsed, Vector3.right * 1000, Quaternion.identity);
            m_optionsTitleTextMesh.fontSize = 40;
            m_optionsTitleTextMesh.anchor = TextAnchor.MiddleLeft;
            LocalizationManager.TranslatedText text = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.Options);
            LocalizationManager.Get().AddTranslatedTextMesh(m_optionsTitleTextMesh, LocalizationManager.FlatHeroesText.Options);
            m_optionsTitleTextMesh.text = text.stringText;
            m_optionsTitleTextMesh.transform.localScale = Vector3.one * m_titleTextMeshScale;
            m_optionsTitleTextMesh.transform.parent = m_menuBackground.transform;
            m_optionsTitleTextMesh.transform.localPosition = new Vector3(0.01f, 0.2f, -0.1f);

            // Sized by Count. Every slot is filled below, and the getters and Update cast each
            // slot back to the concrete type assigned here.
            m_options = new OptionBase[(int)Options.Count];

            // Each setting is read with a default as the second argument (music and SFX 2,
            // vibration and screen shake on) and pushed to its system immediately, so the game
            // reflects saved settings even if the menu is never opened.
            bool lockPalette = SaveGameManager.Get().GetOptionState(Options.LockPalette, 0) == 1;
            m_options[(int)Options.LockPalette] = new OptionToggle(SetupTextMesh(prefabTextMeshUsed, LocalizationManager.FlatHeroesText.LockPalette, (int)Options.LockPalette), lockPalette);
            StyleManager.Get().lockPalette = lockPalette;

            int musicVolume = SaveGameManager.Get().GetOptionState(Options.MusicVolume, 2);
            OptionProgressive musicOption = new OptionProgressive(SetupTextMesh(prefabTextMeshUsed, LocalizationManager.FlatHeroesText.MusicVolume, (int)Options.MusicVolume), musicVolume);
            m_options[(int)Options.MusicVolume] = musicOption;
            // Music volume is value01 × 0.35, the same mapping Update uses; in presentation mode
            // music is muted instead.
            if (!Game.Get().isPresentation)
                MusicManager.Get().userVolume = musicOption.progressionSquares.value01 * 0.35f;
            else
                MusicManager.Get().userVolume = 0f;

            int sfxVolume = SaveGameManager.Get().GetOptionState(Options.SfxVolume, 2);
            OptionProgressive sfxOption = new OptionProgressive(SetupTextMesh(prefabTextMeshUsed, LocalizationManager.FlatHeroesText.SfxVolume, (int)Options.SfxVolume), sfxVolume);
            m_options[(int)Options.SfxVolume] = sfxOption;
            SoundEffectPlayer.mainVolume = sfxOption.progressionSquares.value01;

            bool vibration = SaveGameManager.Get().GetOptionState(Options.Vibration, 1) == 1;
            m_options[(int)Options.Vibration] = new OptionToggle(SetupTextMesh(prefabTextMeshUsed, LocalizationManager.FlatHeroesText.Vibration, (int)Options.Vibration), vibration);
            GamePad.AllowVibrate(vibration);

            bool screenShake = SaveGameManager.Get().GetOptionState(Options.ScreenShake, 1) == 1;
            m_options[(int)Options.ScreenShake] = new OptionToggle(SetupTextMesh(prefabTextMeshUsed, LocalizationManager.FlatHeroesText.Screenshake, (int)Options.ScreenShake), screenShake);
            CameraManager.Get().SetShakeState(screenShake);

            Debug.Log("Current Resolution: " + Screen.currentResolution.ToString());
            Debug.Log("Current Widht and H: " + Screen.width + " x " + Screen.height);
            // Only resolutions close to the current window's aspect ratio are listed. The current
            // window size picks the starting index, or 0 if it is not in the list.
            m_resolutionsInfo = ResolutionUtils.GetSimilarAspectResolutions(Screen.width, Screen.height, true, 0.01f);
            string[] resolutionTexts = new string[m_resolutionsInfo.Count];
            int currentResolution = 0;
            for (int r = 0; r < resolutionTexts.Length; r++)
            {
                Resolution res = m_resolutionsInfo[r];
                resolutionTexts[r] = res.width.ToString() + " x " + res.height.ToString();
                if (res.width == Screen.width && res.height == Screen.height)
                    currentResolution = r;
            }
            // Runs once per install, guarded by a PlayerPrefs flag. When the game starts in full
            // screen, the highest listed resolution is applied and preselected; if the helper
            // returns -1, the index falls back to 0.
            bool firstResolutionSetup = PlayerPrefs.GetInt("resolutionSet", 0) == 0;
            if (firstResolutionSetup)
            {
                PlayerPrefs.SetInt("resolutionSet", 1);
                if (Screen.fullScreen)
                {
                    currentResolution = ResolutionUtils.GetHighestResolution(m_resolutionsInfo);
                    if (currentResolution != -1)
                    {
                        Resolution highest = m_resolutionsInfo[currentResolution];
                        Screen.SetResolution(highest.width, highest.height, Screen.fullScreen);
                    }
                    else
                        currentResolution = 0;
                }
            }
            // The resolution and language rows pass false to SetupTextMesh because their mesh text
            // is replaced by the list entry instead of staying a translated label.
            m_options[(int)Options.Resolution] = new OptionSelfList(SetupTextMesh(prefabTextMeshUsed, LocalizationManager.FlatHeroesText.Resolution, (int)Options.Resolution, false), resolutionTexts, currentResolution);
            m_options[(int)Options.FullScreen] = new OptionToggle(SetupTextMesh(prefabTextMeshUsed, LocalizationManager.FlatHeroesText.FullScreen, (int)Options.FullScreen), Screen.fullScreen);
            // The Twitch channel is stored in PlayerPrefs under the text id's name, not in the
            // save data. The field allows 25 characters and shows a placeholder when empty.
            string channel = PlayerPrefs.GetString(LocalizationManager.FlatHeroesText.TwitchChannel.ToString());
            m_options[(int)Options.TwitchChannel] = new OptionTextField(SetupTextMesh(prefabTextMeshUsed, LocalizationManager.FlatHeroesText.TwitchChannel, (int)Options.TwitchChannel), channel, 25, "[channel name]");
            // One entry for each LocalizationManager.Language value from 0 to 26, each holding the
            // LanguageItself text in that language. The saved index picks the starting entry.
            string[] texts = new string[27];
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i] = LocalizationManager.Get().GetTranslatedText(LocalizationManager.FlatHeroesText.LanguageItself, (LocalizationManager.Language)i).stringText;
            }
            int langOption = SaveGameManager.Get().GetOptionState(Options.Language, 0);
            m_options[(int)Options.Language] = new LanguageOption(SetupTextMesh(prefabTextMeshUsed, LocalizationManager.FlatHeroesText.LanguageItself, (int)Options.Language, false), texts, langOption);
            m_options[(int)Options.Credits] = new OptionCredits(SetupTextMesh(prefabTextMeshUsed, LocalizationManager.FlatHeroesText.Credits, (int)Options.Credits));
            // GetComponentsInChildren includes the panel's own renderer, so every renderer is set
            // to 6 and the panel is then lowered to 5 to draw beneath its contents.
            foreach (Renderer rend in m_menuBackground.GetComponentsInChildren<Renderer>())
                rend.sortingOrder = 6;
            quadRenderer.sortingOrder = 5;

            m_menuButtonHint = MenuButtonHints.main.GetButtonHint(MenuButtonHints.Hint.Options);

            // Show and hide run in real time because opening the menu multiplies game time by 0.
            SetShowTimeMode(TimeMode.Real);
            //SETUP SHOW AND HIDE ACTIONS
            m_show.Clear();
            // Show sequence: activate the panel, slide it from wherever it is to the open position
            // over 0.2 s, raise the options button hint, then activate the dim quad and fade it to
            // alpha 0.5.
            PositionInterpolation backgroundShow = new PositionInterpolation(m_menuBackground.transform, endPosition, 0.2f, Ease.OutSin);
            backgroundShow.useCurrentValueAsStart = true;
            backgroundShow.useLocalValues = true;
            m_show.Add(new ActivateGameObject(m_menuBackground.gameObject, true));
            m_show.Add(backgroundShow);
            m_show.Add(m_menuButtonHint.bringUpButton);
            ColorAlphaMaterialInterpolation backgroundDimShow = new ColorAlphaMaterialInterpolation(m_dimBackground.GetComponent<Renderer>().material, backgroundColor.a, 0.2f, Ease.InQuad);
            m_show.Add(new ActivateGameObject(m_dimBackground.gameObject, true));
            m_show.Add(backgroundDimShow);

            m_hide.Clear();
            // Hide sequence: slide the panel back to the off-screen start in 0.15 s, lower the
            // hint, and fade the dim quad to 0 before deactivating it.
            PositionInterpolation backgroundHide = new PositionInterpolation(m_menuBackground.transform, startPosition, 0.15f, Ease.InBackLight);
            backgroundHide.useCurrentValueAsStart = true;
            backgroundHide.useLocalValues = true;
            ActionList backgroundHideList = new ActionList();
            backgroundHideList.Add(backgroundHide);
            backgroundHideList.Add(new ActivateGameObject(m_dimBackground.gameObject, false));
            m_hide.Add(backgroundHideList);
            m_hide.Add(m_menuButtonHint.putDownButton);
            ActionList dimHideList = new ActionList();
            dimHideList.Add(new ColorAlphaMaterialInterpolation(m_dimBackground.GetComponent<Renderer>().material, 0f, 0.15f, Ease.InQuad));
            dimHideList.Add(new ActivateGameObject(m_dimBackground.gameObject, false));
            m_hide.Add(dimHideList);

            // Real time, so focus animations play while game time is stopped.
            m_optionsChangeAction = new ActionParallelList();
            m_optionsChangeAction.name = "options animate change";
            m_optionsChangeAction.timeMode = TimeMode.Real;

            // Feedback played when screen shake or vibration is switched on: a short horizontal
            // buzz of the screen shake label, and 0.2 s of vibration on both rotors of every
            // gamepad.
            m_screenShakeActiveFeedback = new ActionParallelList();
            m_screenShakeActiveFeedback.timeMode = TimeMode.Real;
            m_screenShakeActiveFeedback.Add(new BuzzAction(m_options[(int)Options.ScreenShake].optionTextMesh.transform, 0.2f, 2, Vector3.right, 0.005f, Ease.OutQuintic));

            m_vibrationActiveFeedback = new ActionParallelList();
            m_vibrationActiveFeedback.timeMode = TimeMode.Real;
            m_vibrationActiveFeedback.Add(new VibrateAllGamePads(VibrateRotor.Weak, 0.5f, 1f, 0.2f, Ease.Linear));
            m_vibrationActiveFeedback.Add(new VibrateAllGamePads(VibrateRotor.Strong, 0.5f, 1f, 0.2f, Ease.Linear));
        }

        /// <summary>
        /// Arms the menu without opening it. Repeat calls are ignored; each real enable restarts
        /// the release check in Update from the current real time.
        /// </summary>
        public void EnableOptionsMenu()
        {
            if (m_isEnabled)
                return;

            m_isEnabled = true;
            m_haveButtonsBeenUp = false;
            m_timeEnabled = Time.realtimeSinceStartup;

        }

        /// <summary>
        /// Stops the options button hint and hides its icon. If the panel is open it is also
        /// closed, which saves the settings.
        /// </summary>
        public void DisableOptionsMenu()
        {
            if (!m_isEnabled)
                return;

            m_isEnabled = false;
            m_menuButtonHint.showAndHideButton.Stop();
            new HideAndDeactivateAction(m_menuButtonHint.buttonIcon).Execute();
            if (lemonActive)
                CloseOptionsMenu();
        }

        /// <summary>
        /// These getters read the live widget state of their rows and rely on Init having stored
        /// the matching subclass in each slot.
        /// </summary>
        public bool GetLockPaletteEnabled()
        {
            OptionToggle opt = m_options[(int)Options.LockPalette] as OptionToggle;
            return opt.toggle.status == Toggle.Status.On;
        }

        public int GetMusicVolume()
        {
            OptionProgressive opt = m_options[(int)Options.MusicVolume] as OptionProgressive;
            // Returns the integer step: the same form that is saved and later passed back as the
            // row's default.
            return opt.progressionSquares.value;
        }

        public int GetSfxVolume()
        {
            OptionProgressive opt = m_options[(int)Options.SfxVolume] as OptionProgressive;
            return opt.progressionSquares.value;
        }

        public bool GetVibrationEnabled()
        {
            OptionToggle opt = m_options[(int)Options.Vibration] as OptionToggle;
            return opt.toggle.status == Toggle.Status.On;
        }

        public bool GetScreenShakeEnabled()
        {
            OptionToggle opt = m_options[(int)Options.ScreenShake] as OptionToggle;
            return opt.toggle.status == Toggle.Status.On;
        }

        public LeaderboardId GetLeaderboardId()
        {
            return LeaderboardId.Steam;
        }

        public string GetTwitchChannel()
        {
            OptionTextField opt = m_options[(int)Options.TwitchChannel] as OptionTextField;
            // Returns an empty string while the field shows its placeholder.
            return opt.GetText();
        }

        public LocalizationManager.Language GetLanguageOption()
        {
            LanguageOption opt = m_options[(int)Options.Language] as LanguageOption;

            // The list index is cast directly to the language enum, which matches the order used
            // to build the list in Init.
            return (LocalizationManager.Language)opt.GetCurrentOption();
        }


        /// <summary>
        /// Per-frame input loop, in priority order: the release guard; the focused row's own input
        /// capture; then auto-close, open/close, back, navigation and value changes; and finally
        /// applying the changed value to the game. Each branch that opens or closes the menu
        /// returns, so no further input is handled that frame.
        /// </summary>
        void Update()
        {
            if (!m_isEnabled)
                return;

            if (Game.Get().isPresentation)
                return;

            //wait for the menu button to be released, otherwise the menu opens and closes on the same frame
            if (!m_haveButtonsBeenUp)
            {
                // For example, if the menu is enabled at real time 10.0, the button is only
                // checked from 10.5 onward, and it must read -1 once to unlock the menu.
                float timeDiff = Time.realtimeSinceStartup - m_timeEnabled;
                if (timeDiff > 0.5f)
                {
                    //do the test only after half a second
                    if (MenuInput.GetButton("OptionsMenu") == -1)
                        m_haveButtonsBeenUp = true;
                }
                return;
            }


            bool optionIsActive = false;
            // lemonActive serves as the menu's open state, so rows only capture input while the
            // panel is shown.
            if (lemonActive)
                optionIsActive = m_options[m_currentOption].UpdateIfActive();

            // While a row captures input, the previous button (indices 0 to 3) still reaches the
            // row's button action; for the text field, that turns editing off.
            if (optionIsActive)
            {
                int prev = MenuInput.GetButtonDown("Previous", rewiredPlayer);
                if (prev >= 0 && prev < 4)//skip backstab button and grab
                {
                    ActionParallelList list = new ActionParallelList();
                    list.timeMode = TimeMode.Real;
                    list.Add(m_options[m_currentOption].GetChangeOnButtonAction());
                    list.Execute();
                }
            }

            if (!optionIsActive)
            {
                //autoclose:
                List<PlayerStats> players = PlayerManager.main.activePlayers;
                // Any key pressed this frame, or any active player's controller input from last
                // frame, counts as activity and resets the idle timer.
                bool hasPlayerInputted = Input.anyKeyDown;
                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i].c_playerController.gotInputLastFrame)
                    {
                        hasPlayerInputted = true;
                        break;
                    }
                }
                if (!hasPlayerInputted)
                    m_timeWithNoInput += Time.unscaledDeltaTime;
                else
                    m_timeWithNoInput = 0f;

                if (autoHideMenu && lemonActive && m_timeWithNoInput > autoHideNoInputTime)
                {
                    m_timeWithNoInput = 0f;
                    CloseOptionsMenu();
                    return;
                }

                //option toggle
                if (MenuInput.GetButtonDown("OptionsMenu", rewiredPlayer) != -1)
                {
                    if (lemonActive)
                        CloseOptionsMenu();
                    else
                        OpenOptionsMenu();
                    return;
                }

                //previous button
                if (MenuInput.GetButtonDown("Previous", rewiredPlayer) != -1)
                {
                    if (lemonActive)
                    {
                        CloseOptionsMenu();
                        return;
                    }
                }

                //general update calls            
                if (lemonActive)
                {
                    // Up and down on either stick move focus. These checks run before value
                    // changes, so a value change in the same frame applies to the newly focused
                    // row.
                    if (MenuInput.Get().GetJoystickDirection(MenuInput.Joystick.Left, MenuInput.JoystickDirection.Up)
                        || MenuInput.Get().GetJoystickDirection(MenuInput.Joystick.Right, MenuInput.JoystickDirection.Up))
                    {
                        PreviousOption();
                    }
                    else if (MenuInput.Get().GetJoystickDirection(MenuInput.Joystick.Left, MenuInput.JoystickDirection.Down)
                        || MenuInput.Get().GetJoystickDirection(MenuInput.Joystick.Right, MenuInput.JoystickDirection.Down))
                    {
                        NextOption();
                    }

                    // Set whenever Select or a horizontal direction was pressed, even when the row
                    // returned the dummy action. The switch below then reapplies the row's current
                    // value.
                    bool changedValue = false;
                    if (MenuInput.GetButtonDown("Select", rewiredPlayer) != -1)
                    {
                        ActionParallelList list = new ActionParallelList();
                        list.timeMode = TimeMode.Real;
                        list.Add(m_options[m_currentOption].GetChangeOnButtonAction());
                        list.Execute();
                        changedValue = true;
                    }

                    if (MenuInput.Get().GetJoystickDirection(MenuInput.Joystick.Left, MenuInput.JoystickDirection.Right)
                        || MenuInput.Get().GetJoystickDirection(MenuInput.Joystick.Right, MenuInput.JoystickDirection.Right))
                    {
                        ActionParallelList list = new ActionParallelList();
                        list.timeMode = TimeMode.Real;
                        list.Add(m_options[m_currentOption].GetChangeOnDirectionAction(Horizontal.Right));
                        list.Execute();
                        changedValue = true;
                    }
                    else if (MenuInput.Get().GetJoystickDirection(MenuInput.Joystick.Left, MenuInput.JoystickDirection.Left)
                        || MenuInput.Get().GetJoystickDirection(MenuInput.Joystick.Right, MenuInput.JoystickDirection.Left))
                    {
                        ActionParallelList list = new ActionParallelList();
                        list.timeMode = TimeMode.Real;
                        list.Add(m_options[m_currentOption].GetChangeOnDirectionAction(Horizontal.Left));
                        list.Execute();
                        changedValue = true;
                    }

                    //special options update calls
                    if (changedValue)
                    {
                        // Pushes the focused row's new value to the system it controls. The Twitch
                        // channel, language and credits rows have no case here: language switches
                        // through its own action, and the channel is read when the menu closes.
                        switch ((Options)m_currentOption)
                        {
                            case Options.SfxVolume:
                                OptionProgressive optionSfx = m_options[m_currentOption] as OptionProgressive;
                                SoundEffectPlayer.mainVolume = optionSfx.progressionSquares.value01;
                                break;
                            case Options.MusicVolume:
                                OptionProgressive optionMusic = m_options[m_currentOption] as OptionProgressive;
                                MusicManager.Get().userVolume = optionMusic.progressionSquares.value01 * 0.35f;
                                break;
                            case Options.Vibration:
                                OptionToggle optionVibration = m_options[m_currentOption] as OptionToggle;
                                GamePad.AllowVibrate(optionVibration.toggle.status == Toggle.Status.On);
                                if (optionVibration.toggle.status == Toggle.Status.On)
                                    m_vibrationActiveFeedback.Execute();
                                break;
                            case Options.ScreenShake:
                                OptionToggle optionShake = m_options[m_currentOption] as OptionToggle;
                                CameraManager.Get().SetShakeState(optionShake.toggle.status == Toggle.Status.On);
                                if (optionShake.toggle.status == Toggle.Status.On)
                                    m_screenShakeActiveFeedback.Execute();
                                break;
                            case Options.Resolution:
                                OptionSelfList optionResolution = m_options[m_currentOption] as OptionSelfList;
                                // currentIndex is updated synchronously in
                                // GetChangeOnDirectionAction, so it already names the new
                                // resolution even while the slide animation is still running.
                                Resolution res = m_resolutionsInfo[optionResolution.currentIndex];
                                Screen.SetResolution(res.width, res.height, Screen.fullScreen, res.refreshRate);
                                break;
                            case Options.FullScreen:
                                OptionToggle optionFS = m_options[m_currentOption] as OptionToggle;
                                Screen.fullScreen = optionFS.toggle.status == Toggle.Status.On;
                                break;
                            case Options.LockPalette:
                                OptionToggle optionLP = m_options[m_currentOption] as OptionToggle;
                                StyleManager.Get().lockPalette = optionLP.toggle.status == Toggle.Status.On;
                                break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Focus always starts on the first row. Colours are refreshed from the current style
        /// before the focus animation, so rows animate in their new colour. Game time is multiplied
        /// by 0 for this object, and music stops following the time scale so it keeps playing.
        /// </summary>
        void OpenOptionsMenu()
        {
            m_currentOption = 0;
            m_timeWithNoInput = 0f;
            UpdateColors();
            AnimateOptionChange().Execute();
            TimeManager.Get().MultiplyTime(this, 0f);
            Show().Execute();
            MusicManager.Get().followTimeScale = false;
            for (int i = 0; i < (int)Options.Count; i++)
            {
                // Each row gets OnMenuOpen after the show animation has started.
                m_options[i].OnMenuOpen();
            }
        }

        /// <summary>
        /// Ends this object's time multiplier, hides the panel and saves the settings. Resolution
        /// and full screen are not written here; they are applied to Screen as they change.
        /// </summary>
        void CloseOptionsMenu()
        {
            TimeManager.Get().FinishMultiplier(this);
            Hide().Execute();

            SaveGameManager.Get().SetOptionState(Options.LockPalette, GetLockPaletteEnabled() ? 1 : 0);
            SaveGameManager.Get().SetOptionState(Options.MusicVolume, GetMusicVolume());
            SaveGameManager.Get().SetOptionState(Options.SfxVolume, GetSfxVolume());
            SaveGameManager.Get().SetOptionState(Options.Vibration, GetVibrationEnabled() ? 1 : 0);
            SaveGameManager.Get().SetOptionState(Options.ScreenShake, GetScreenShakeEnabled() ? 1 : 0);
            SaveGameManager.Get().SetOptionState(Options.Language, (int)GetLanguageOption());
            SaveGameManager.Get().SaveData();
            PlayerPrefs.SetString(LocalizationManager.FlatHeroesText.TwitchChannel.ToString(), GetTwitchChannel());
            MusicManager.Get().followTimeScale = true;
        }

        void NextOption()
        {
            // Wraps forward; for example, from Credits (9) to LockPalette (0), since Count is 10.
            m_currentOption = (m_currentOption + 1) % (int)Options.Count;
            AnimateOptionChange().Execute();
        }

        void PreviousOption()
        {
            // Wraps backward, from 0 to Count - 1 (Credits).
            m_currentOption--;
            if (m_currentOption == -1)
                m_currentOption = (int)Options.Count - 1;
            AnimateOptionChange().Execute();
        }

        Action AnimateOptionChange()
        {
            // The shared list is stopped and emptied before it is rebuilt, so a quick second move
            // replaces the running animation. Every row gets either its select or its deselect
            // action, so unfocused rows settle back even if they were not the previous focus.
            m_optionsChangeAction.Stop();
            m_optionsChangeAction.Clear();

            for (int i = 0; i < m_options.Length; i++)
            {
                if (i == m_currentOption)
                    m_optionsChangeAction.Add(m_options[i].GetSelectAction());
                else
                    m_optionsChangeAction.Add(m_options[i].GetDeselectAction());
            }

            return m_optionsChangeAction;
        }

        void UpdateColors()
        {
            //colors:
            m_menuBackground.GetComponent<Renderer>().material.color = Color.Lerp(StyleManager.Get().GetBackgroundColour(), Color.white, 0.15f);
            Color optionColor = StyleManager.Get().GetSpecialColor();
            m_optionsTitleTextMesh.color = optionColor;
            for (int i = 0; i < m_options.Length; i++)
            {
                m_options[i].SetColor(optionColor);
            }
        }

        /// <summary>
        /// Creates a row label under the panel at the shared scale and stacks rows by index with y
        /// = 0.15 − (optionNum / 10) × 0.2, so rows are 0.02 apart: row 0 sits at 0.15, row 5 at
        /// 0.05 and row 9 at −0.03. When addToTranslatedTextList is true, the mesh is registered
        /// with the localization manager under textId.
        /// </summary>
        TextMesh SetupTextMesh(TextMesh textMeshPrefab, LocalizationManager.FlatHeroesText textId, int optionNum, bool addToTranslatedTextList = true)
        {
            string text = LocalizationManager.Get().GetTranslatedText(textId).stringText;
            TextMesh optionTextMesh = Instantiate(textMeshPrefab, Vector3.right * 1000, Quaternion.identity);
            optionTextMesh.fontSize = 40;
            optionTextMesh.anchor = TextAnchor.MiddleLeft;
            optionTextMesh.text = text;
            optionTextMesh.transform.localScale = Vector3.one * OptionBase.optionsTextMeshScale;
            optionTextMesh.transform.parent = m_menuBackground.transform;
            float height = 0.2f;
            float yPosition = optionNum / 10f;
            optionTextMesh.transform.localPosition = new Vector3(0.01f, 0.15f - yPosition * height, -0.1f);
            if (addToTranslatedTextList)
                LocalizationManager.Get().AddTranslatedTextMesh(optionTextMesh, textId);
            return optionTextMesh;
        }

    }
}
