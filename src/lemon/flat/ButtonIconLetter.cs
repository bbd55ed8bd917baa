/*
 * Supplies a colour tween that drives a ButtonIcon, and a ButtonIcon subclass whose symbols are
 * text letters. ButtonIconLetter registers a text symbol for the controller icon set. For the
 * keyboard set it registers either a space-key symbol or a bordered text key, and it exposes the
 * offset and scale of whichever set is current.
 */
using UnityEngine;
using Rewired;
using flatHeroes;
namespace lemon.flat
{
    /// <summary>
    /// Tweens only the RGB of a ButtonIcon: each step and the finish write the interpolated colour
    /// back while keeping the icon's current alpha. The start colour is read from the icon at
    /// construction, or again at start when useCurrentValue is set.
    /// </summary>
    public class IconColorInterpolationAction: ColorInterpolation
    {
        private ButtonIcon m_target;
        public bool useCurrentValue = false;
        public IconColorInterpolationAction(ButtonIcon buttonIcon, Color end, float time, Ease style): base(buttonIcon.GetColor(), end, time, style)
        {
            m_target = buttonIcon;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (useCurrentValue) {
                m_start = m_target.color;
            }
        }

        protected override void OnFinish()
        {
            base.OnFinish();
            m_target.SetColor(new Color(val.r, val.g, val.b, m_target.color.a));
        }

        protected override ActionStatus Step()
        {
            ActionStatus actionStatus = base.Step();
            m_target.SetColor(new Color(val.r, val.g, val.b, m_target.color.a));
            return actionStatus;
        }

        /// <summary>
        /// Builds the return tween with the same duration and the opposite ease, ending at this
        /// action's start colour.
        /// </summary>
        public override Action GenerateInverse ()
        {
            Ease inverseEase = Easings.GetOpposite(m_ease);
            Action newAction = new IconColorInterpolationAction(m_target, m_start, GetTime(), inverseEase);
            newAction.CopyAttributes(this);
            return newAction;
        }
    }

    public class ButtonIconLetter: ButtonIcon
    {

        private ButtonIcon.Symbol m_symbol;
        private TextMesh m_text;

        private TextMeshColorInterpolation m_appearIcon;
        private TextMeshColorInterpolation m_disappearIcon;
        private TextMeshColorInterpolation m_disappearIconQuick;
        private TextMeshColorInterpolation m_colorTextReactIn;
        private TextMeshColorInterpolation m_colorTextReactOut;

        /// <summary>
        /// Reads and writes only the symbol of the active icon set, so switching sets changes which
        /// symbol this affects.
        /// </summary>
        public Vector3 letterOffset {
            get{
                return m_symbols[currentIconSet].symbolOffset;
            }
            set{
                m_symbols[currentIconSet].symbolOffset = value;
            }
        }

        public Vector3 letterScale {
            get{
                return m_symbols[currentIconSet].symbolScale;
            }
            set{
                m_symbols[currentIconSet].symbolScale = value;
            }
        }

        public static ButtonIconLetter GenerateGameObject(string buttonLetter, string buttonCode, string keyLetter, Player rewiredPlayer)
        {
            GameObject textObject = new GameObject();
            Object.Destroy(textObject.GetComponent<Collider>());
            textObject.AddComponent<MeshFilter>();
            textObject.AddComponent<MeshRenderer>();
            ButtonIconLetter buttonIconLetter = textObject.AddComponent<ButtonIconLetter>();
            buttonIconLetter.Init(buttonLetter, keyLetter, buttonCode, rewiredPlayer);
            return buttonIconLetter;
        }

        /// <summary>
        /// keyLetter must not be null, since Equals is called on it. The value "__" selects the
        /// space-key symbol instead of text.
        /// </summary>
        public void Init(string buttonLetter, string keyLetter, string buttonCode, Player rewiredPlayer)
        {
            Init(buttonCode, rewiredPlayer);
            AddTextSymbol(buttonLetter, InterfaceManager.IconSet.Xbox360Controller);
            if (keyLetter.Equals("__")) {
                AddSymbol(KeyCode.Space);
            }else {
                ButtonIcon.Symbol s = AddTextSymbol(keyLetter, InterfaceManager.IconSet.KeyboardAndMouse);
                s.outCornersRadius = 0.3f;
                s.inCornersRadius = 0.3f;
                // Keyboard keys get a 1.8 × 1.8 rounded frame with 0.3 corner radii and a 0.12
                // border.
                s.width = 1.8f;
                s.height = 1.8f;
                s.borderThickness = 0.12f;
                ApplyBorderSettings();
                // "Esc" is drawn at scale 0.05, smaller than the 0.08 used for other keys.
                if (keyLetter == "Esc") {
                    s.symbolScale = Vector3.one * 0.05f;
                }else{
                    s.symbolScale = Vector3.one * 0.08f;
                }
            }
        }

        protected override void UpdateColorReact(Color reactColor)
        {
            base.UpdateColorReact(reactColor);
            Color ce = m_baseColor;
            reactColor = Color.Lerp(ce, reactColor, reactColorAlpha);
        }
    }
}
