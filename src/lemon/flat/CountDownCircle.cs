/*
 * Shows a count-down number inside a ring whose arc follows the stage, and animates each stage
 * change by sliding the old number out while the new one slides in. Two TextMesh labels alternate
 * roles: m_currentText is the one in front, and m_backgroundText receives the next number. Every
 * stage change swaps them and flips the conditions of the show and color-react actions. Callers
 * set currentStage and then call UpdateCountDown, which reconfigures and returns one reusable
 * parallel action, or GenerateUpdateCountDown, which builds a new one. Init creates the labels and
 * actions that the stage, color and show members use.
 */
using System;
using UnityEngine;

namespace lemon.flat {
    public class CountDownCircle : LemonObject {
        public enum BorderMode { ToEmpty, ToFill }
        Circle m_borderCircle;
        TextMesh m_textA;
        TextMesh m_textB;
        TextMesh m_currentText;
        TextMesh m_backgroundText;
        /// <summary>
        /// The old number leaves in this direction when the stage decreases, and in the reverse
        /// direction when it increases; the new number arrives from the opposite side.
        /// </summary>
        public Vector3 appearDirection = Vector3.right;
        public float appearOffset = 0.06f;
        /// <summary>
        /// Duration of each tint step in the color react.
        /// </summary>
        public float colorReactTime = 0.08f;
        public BorderMode borderMode = BorderMode.ToFill;
        /// <summary>
        /// Stages count down from this value. It is also the divisor of the ring's arc, so zero
        /// gives a non-finite angle.
        /// </summary>
        public int numStages = 3;

        /* Internal variables */
        int m_currentStage;
        /// <summary>
        /// Stage shown by the last animated change; it starts at the int default 0.
        /// </summary>
        int m_previousStage;

        /* Actions */
        ActionParallelList m_updateCountDownAnimation;
        /// <summary>
        /// Alpha fades whose target label is reassigned on each UpdateCountDown.
        /// </summary>
        TextMeshColorAlphaInterpolation m_dissapearText;
        TextMeshColorAlphaInterpolation m_apearText;
        PositionInterpolation m_elevateOutText;
        PositionInterpolation m_elevateInText;
        /// <summary>
        /// Shared by the count-down animation and by Show, so Show animates to whatever range was
        /// last set.
        /// </summary>
        Circle.SpaceInterpolation m_borderAction;
        GenericConditinalAction m_showForegroundText;
        GenericConditinalAction m_reactColor;
        /// <summary>
        /// "In" steps tint toward the react color, and "Out" steps return to the base color given
        /// to SetColor.
        /// </summary>
        TextMeshColorInterpolation m_colorReactTextInA;
        TextMeshColorInterpolation m_colorReactTextInB;
        TextMeshColorInterpolation m_colorReactTextOutA;
        TextMeshColorInterpolation m_colorReactTextOutB;
        ColorMaterialInterpolation m_colorReactInCircle;
        ColorMaterialInterpolation m_colorReactOutCircle;

        //properties
        public Circle borderCircle { get { return m_borderCircle; } }
        /// <summary>
        /// Reads or writes whichever label is in front at the moment.
        /// </summary>
        public string text { get { return m_currentText.text; } set { m_currentText.text = value; } }
        /// <summary>
        /// Callers set this before UpdateCountDown, which clamps it into 0..numStages.
        /// </summary>
        public int currentStage { get { return m_currentStage; } set { m_currentStage = value; } }

        /// <summary>
        /// Builds a GameObject with a mesh filter and renderer, adds this component and runs Init,
        /// which loads the border ring from Resources.
        /// </summary>
        public static CountDownCircle GenerateObject() {
            GameObject go = new GameObject();
            Destroy(go.GetComponent<Collider>());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            CountDownCircle cdc = go.AddComponent<CountDownCircle>();
            cdc.Init();
            return cdc;
        }

        public void Init() {
            Circle circlePrefab = Resources.Load("circle", typeof(Circle)) as Circle;
            m_borderCircle = Instantiate(circlePrefab) as Circle;
            m_borderCircle.name = "Count down border circle";
            // A thin full ring: width 0.04 - 0.0386 = 0.0014, with space 2π covering the whole
            // circle.
            m_borderCircle.outRadius = 0.04f;
            m_borderCircle.inRadius = 0.0386f;
            m_borderCircle.numSegments = 64;
            m_borderCircle.space = 2 * Mathf.PI;
            m_borderCircle.Init();
            m_borderCircle.transform.parent = transform;
            m_borderCircle.transform.ResetLocal();
            // Init(Circle) below sets this color to white again.
            m_borderCircle.color = flatHeroes.StyleManager.currentPalette.special;
            Init(m_borderCircle);
        }

        public void Init(Circle borderCircle) {
            //initialize internal variables
            m_currentStage = numStages;

            // Spawned far away at x = 1000, then parented and moved to the local origin, fully
            // transparent. Label A starts in front with numStages - 1, for example 2 for three
            // stages.
            m_textA = Instantiate(Resources.Load("simple3DTextFancyFont", typeof(TextMesh)), 1000 * Vector3.right, Quaternion.identity) as TextMesh;
            m_textA.color = new Color(0, 0, 0, 0);
            m_textA.text = (numStages - 1).ToString();
            m_textA.fontSize = 60;
            // A large font at 0.01 scale keeps glyphs sharp at a small world size.
            m_textA.transform.localScale = Vector3.one * 0.01f;
            m_textA.transform.parent = transform;
            m_textA.transform.localPosition = Vector3.zero;
            m_currentText = m_textA;

            m_textB = Instantiate(Resources.Load("simple3DTextFancyFont", typeof(TextMesh)), 1000 * Vector3.right, Quaternion.identity) as TextMesh;
            m_textB.color = new Color(0, 0, 0, 0);
            m_textB.text = string.Empty;
            m_textB.fontSize = 60;
            m_textB.transform.localScale = Vector3.one * 0.01f;
            m_textB.transform.parent = transform;
            m_textB.transform.localPosition = Vector3.zero;
            m_backgroundText = m_textB;

            m_borderCircle = borderCircle;
            m_borderCircle.GetComponent<Renderer>().material.shader = Shader.Find("Diffuse");
            m_borderCircle.color = Color.white;

            //prepare interpolation actions
            m_borderAction = new Circle.SpaceInterpolation(m_borderCircle, 2 * Mathf.PI, 0.3f, Ease.OutCubic);
            m_apearText = new TextMeshColorAlphaInterpolation(m_textA, 1.0f, 0.2f, Ease.InQuad);
            m_dissapearText = new TextMeshColorAlphaInterpolation(m_textB, 0.0f, 0.2f, Ease.InQuad);
            // Both slides start bound to label A with a zero range; UpdateCountDown rebinds each
            // one to the right label and sets its offsets.
            m_elevateOutText = new PositionInterpolation(m_currentText.transform, Vector3.zero, Vector3.zero, 0.3f, Ease.OutSin);
            m_elevateInText = new PositionInterpolation(m_currentText.transform, Vector3.zero, Vector3.zero, 0.3f, Ease.OutSin);

            // All five run together, so one change lasts as long as the longest part, 0.3 s.
            m_updateCountDownAnimation = new ActionParallelList();
            m_updateCountDownAnimation.Add(m_borderAction);
            m_updateCountDownAnimation.Add(m_elevateOutText);
            m_updateCountDownAnimation.Add(m_dissapearText);
            m_updateCountDownAnimation.Add(m_elevateInText);
            m_updateCountDownAnimation.Add(m_apearText);

            //hide action
            m_hide.Add(new Circle.SpaceInterpolation(m_borderCircle, 2 * Mathf.PI, 0.2f, Ease.OutSin));
            // Both labels fade out because either one may be in front, while the ring animates
            // back to full.
            m_hide.Add(new TextMeshColorAlphaInterpolation(m_textA, 0.0f, 0.2f, Ease.InQuad));
            m_hide.Add(new TextMeshColorAlphaInterpolation(m_textB, 0.0f, 0.2f, Ease.InQuad));

            //show action
            m_showForegroundText = new GenericConditinalAction(new TextMeshColorAlphaInterpolation(m_textB, 1.0f, 0.2f, Ease.InQuad),
                new TextMeshColorAlphaInterpolation(m_textA, 1.0f, 0.2f, Ease.InQuad));
            // Show fades in the label that this condition picks. Each stage change toggles the
            // condition, and SetNumStages sets it back to true.
            m_showForegroundText.condition = true;
            m_show.Add(m_borderAction);
            m_show.Add(m_showForegroundText);

            //prepare color reaction
            m_colorReactInCircle = new ColorMaterialInterpolation(GetComponent<Renderer>().material, Color.red, colorReactTime, Ease.InQuartic);
            // Each color step starts from the color it has when it begins, so the react works from
            // any current color.
            m_colorReactInCircle.useCurrentValueAsStart = true;
            m_colorReactTextInA = new TextMeshColorInterpolation(m_textA, Color.red, colorReactTime, Ease.InQuartic);
            m_colorReactTextInA.useCurrentValueAsStart = true;
            m_colorReactTextInB = new TextMeshColorInterpolation(m_textB, Color.red, colorReactTime, Ease.InQuartic);
            m_colorReactTextInB.useCurrentValueAsStart = true;

            m_colorReactOutCircle = new ColorMaterialInterpolation(GetComponent<Renderer>().material, Color.red, colorReactTime, Ease.InQuartic);
            m_colorReactOutCircle.useCurrentValueAsStart = true;
            m_colorReactTextOutA = new TextMeshColorInterpolation(m_textA, Color.red, colorReactTime, Ease.InQuartic);
            m_colorReactTextOutA.useCurrentValueAsStart = true;
            m_colorReactTextOutB = new TextMeshColorInterpolation(m_textB, Color.red, colorReactTime, Ease.InQuartic);
            m_colorReactTextOutB.useCurrentValueAsStart = true;

            // Each group tints a label at once and the circle material after 0.04 s. That material
            // belongs to this object's renderer, not the border ring.
            ActionParallelList reactColorInA = new ActionParallelList();
            reactColorInA.Add(m_colorReactTextInA);
            reactColorInA.Add(new DelayedAction(m_colorReactInCircle, 0.04f));
            ActionParallelList reactColorInB = new ActionParallelList();
            reactColorInB.Add(m_colorReactTextInB);
            reactColorInB.Add(new DelayedAction(m_colorReactInCircle, 0.04f));
            ActionParallelList reactColorOutA = new ActionParallelList();
            reactColorOutA.Add(m_colorReactTextOutA);
            reactColorOutA.Add(new DelayedAction(m_colorReactOutCircle, 0.04f));
            ActionParallelList reactColorOutB = new ActionParallelList();
            reactColorOutB.Add(m_colorReactTextOutB);
            reactColorOutB.Add(new DelayedAction(m_colorReactOutCircle, 0.04f));

            // Tint, hold 0.1 s, then tint back. With the default 0.08 that takes 0.08 + 0.04 + 0.1
            // + 0.08 + 0.04 = 0.34 s.
            ActionList colorReactionSequenceA = new ActionList();
            colorReactionSequenceA.Add(reactColorInA);
            colorReactionSequenceA.Add(new WaitAction(0.1f));
            colorReactionSequenceA.Add(reactColorOutA);
            ActionList colorReactionSequenceB = new ActionList();
            colorReactionSequenceB.Add(reactColorInB);
            colorReactionSequenceB.Add(new WaitAction(0.1f));
            colorReactionSequenceB.Add(reactColorOutB);
            // The two sequences differ only in which label they tint; the condition picks one and
            // is toggled with each label swap.
            m_reactColor = new GenericConditinalAction(colorReactionSequenceA, colorReactionSequenceB);
        }

        public void SetPosition2D(float x, float y) {
            // Screen coordinates become a world point 2 units in front of the camera.
            transform.position = CameraUtils.main.ScreenToWorldPoint(new Vector3(x, y, 2));
        }

        //Actions
        public override Action Show() {
            // Show, Hide and ColorReact return the same shared action objects on every call.
            return m_show;
        }
        public override Action Hide() {
            return m_hide;
        }
        public Action ColorReact() {
            return m_reactColor;
        }

        //Utils
        public override void SetColor(Color color) {
            // In the trailer setting the labels take the full color, including alpha. Otherwise
            // each label keeps its current alpha, so hidden labels stay hidden. The Out steps are
            // retargeted so that the react returns to this color.
            base.SetColor(color);
            if (flatHeroes.TestSettings.Get().trailerStageHowTo) {
                m_textA.color = color;
                m_textB.color = color;
            } else {
                m_textA.color = color.CopyWithAlpha(m_textA.color.a);
                m_textB.color = color.CopyWithAlpha(m_textB.color.a);
            }
            m_borderCircle.color = color;
            m_colorReactOutCircle.Set(color);
            m_colorReactTextOutA.Set(color);
            m_colorReactTextOutB.Set(color);
        }

        /// <summary>
        /// Changes only the tint target of the In steps.
        /// </summary>
        public void UpdateReactColor(Color color) {
            m_colorReactInCircle.Set(color);
            m_colorReactTextInA.Set(color);
            m_colorReactTextInB.Set(color);
        }

        /// <summary>
        /// Returns to the starting layout: stage = stages, label A in front holding stages - 1,
        /// both labels transparent, full ring and both conditions true.
        /// </summary>
        public void SetNumStages(int stages) {
            numStages = stages;
            //reset
            m_currentStage = numStages;
            m_textA.text = (numStages - 1).ToString();
            m_borderCircle.space = 2 * Mathf.PI;
            //reset show
            m_showForegroundText.condition = true;
            //reset react
            m_reactColor.condition = true;
            //reset positions
            m_textA.transform.localPosition = Vector3.zero;
            m_textA.color = new Color(m_textA.color.r, m_textA.color.g, m_textA.color.b, 0f);
            m_textB.color = new Color(m_textB.color.r, m_textB.color.g, m_textB.color.b, 0f);
            m_currentText = m_textA;
            m_backgroundText = m_textB;
            // The ring is redrawn after its space was assigned directly above.
            m_borderCircle.UpdateVertices();
        }

        public void UpdateForegroundText() {
            // Stage 0 shows no number.
            if (m_currentStage == 0) {
                m_currentText.text = string.Empty;
            }
            else {
                m_currentText.text = m_currentStage.ToString();
            }
        }

        public Action UpdateCountDown() {
            // Compares the raw, unclamped stage with the previous one. When they are equal, the
            // stage is clamped and the animation is returned as it was last configured, with no
            // label change.
            int newStage = Mathf.Clamp(m_currentStage, 0, numStages);
            if (m_currentStage == m_previousStage) {
                m_currentStage = newStage;
                return m_updateCountDownAnimation;
            }

            m_currentStage = newStage;

            //border animation
            float angle = 0;
            // For example, with 3 stages and stage 2: ToFill gives 2π/3 · 2 = 4π/3 and ToEmpty
            // gives 2π/3 · 1 = 2π/3.
            switch (borderMode) {
                case BorderMode.ToEmpty:
                    angle = (2 * Mathf.PI / numStages) * (numStages - m_currentStage);
                    break;
                case BorderMode.ToFill:
                    angle = (2 * Mathf.PI / numStages) * m_currentStage;
                    break;
            }
            // Animates from the ring's present arc to the new angle.
            m_borderAction.Set(m_borderCircle.space, angle);

            //text action
            Vector3 direction = m_currentStage < m_previousStage ? appearDirection : -appearDirection;
            // update stage text
            m_elevateOutText.Set(m_currentText.transform);
            // The front label slides from the center to direction · appearOffset and fades out.
            // Going from 3 to 2 with the defaults, it moves 0.06 along +x.
            m_elevateOutText.Set(Vector3.zero, direction * appearOffset); //go down / go up
            m_dissapearText.target = m_currentText;

            //update aux text
            m_elevateInText.Set(m_backgroundText.transform);
            // The back label slides in from the opposite side to the center and fades in.
            m_elevateInText.Set(-direction * appearOffset, Vector3.zero); // come from up / come from down
            m_apearText.target = m_backgroundText;

            //set new texts
            if (m_currentStage == 0) {
                // The new text is written now, before the animation runs.
                m_backgroundText.text = string.Empty;
            }
            else {
                m_backgroundText.text = m_currentStage.ToString();
            }
            
            //swap text labels
            TextMesh tmp = m_currentText;
            // The swap happens after the actions were bound, so the animation still moves the old
            // pair while the fields now name the label that shows the new number.
            m_currentText = m_backgroundText;
            m_backgroundText = tmp;
           
            //toggle conditionals for show and color react actions
            m_showForegroundText.condition = !m_showForegroundText.condition;
            // Keeps the show and react choices on the label now in front.
            m_reactColor.condition = !m_reactColor.condition;

            // A repeated call with an unchanged stage then takes the early branch.
            m_previousStage = m_currentStage;
            return m_updateCountDownAnimation;
        }

        /// <summary>
        /// Works like UpdateCountDown but builds new action objects on each call and returns
        /// Action.dummy when the stage is unchanged.
        /// </summary>
        public Action GenerateUpdateCountDown() {
            int newStage = Mathf.Clamp(m_currentStage, 0, numStages);
            if(m_currentStage == m_previousStage) {
                m_currentStage = newStage;
                return Action.dummy;
            }
            
            m_currentStage = newStage;

            //border animation
            ActionParallelList action = new ActionParallelList();
            // The arc is always proportional to the stage, as in ToFill, whatever borderMode is
            // set to.
            float angle = (2 * Mathf.PI / numStages) * m_currentStage;
            action.Add(new Circle.SpaceInterpolation(m_borderCircle, m_borderCircle.space, angle, 0.3f, Ease.OutCubic));

            //text action
            Vector3 direction = m_currentStage < m_previousStage ? appearDirection : -appearDirection;
            action.Add(new PositionInterpolation(m_currentText.transform, Vector3.zero, direction * appearOffset,
                0.3f, Ease.OutSin)); //go down / go up
            action.Add(new TextMeshColorAlphaInterpolation(m_currentText, 0.0f, 0.2f, Ease.InQuad));

            //aux text
            action.Add(new PositionInterpolation(m_backgroundText.transform, -direction * appearOffset, Vector3.zero,
                0.3f, Ease.OutSin)); // come from up / come from down
            action.Add(new TextMeshColorAlphaInterpolation(m_backgroundText, 1.0f, 0.2f, Ease.InQuad));
            if (m_currentStage == 0) {
                // The text is set by an action in the list, so it changes when the action runs
                // rather than now.
                action.Add(new TextMeshSetText(m_backgroundText, string.Empty));
            }
            else {
                action.Add(new TextMeshSetText(m_backgroundText, m_currentStage.ToString()));
            }

            //swap text labels
            TextMesh tmp = m_currentText;
            // Fields are swapped immediately, although the returned action still targets the
            // labels as they were before the swap.
            m_currentText = m_backgroundText;
            m_backgroundText = tmp;
           
            //toggle conditionals for show and color react actions
            m_showForegroundText.condition = !m_showForegroundText.condition;
            m_reactColor.condition = !m_reactColor.condition;

            m_previousStage = m_currentStage;
            return action;
        }
    }
}
