/*
 * Wraps an arbitrary LemonObject as a button icon. Init parents the object under an intermediate
 * "icon transform" node, hands it to the base Init, and uses the object's own show and hide as the
 * icon's. It also wires a press reaction that scales the node and colour-reaction tweens that
 * recolour the object. SetColor and UpdateColorReact keep the tween endpoints in line with the
 * current base and reaction colours.
 */
using UnityEngine;
using Rewired;
using flatHeroes;
namespace lemon.flat
{
    public class ButtonIconObject: ButtonIcon
    {
        private GameObject m_transformNode;
        private LemonObject m_object;

        private LemonObject.ColorObjectInterpolation m_disappearIconQuick;
        private LemonObject.ColorObjectInterpolation m_colorTextReactIn;
        private LemonObject.ColorObjectInterpolation m_colorTextReactOut;

        public Vector3 iconOffset {
            get{
                return m_object.transform.localPosition;
            }
            set{
                m_object.transform.localPosition = value;
            }
        }

        public static ButtonIconObject GenerateGameObject(LemonObject lemonObject, string buttonCode, Player rewiredPlayer)
        {
            GameObject textObject = new GameObject();
            Object.Destroy(textObject.GetComponent<Collider>());
            textObject.AddComponent<MeshFilter>();
            textObject.AddComponent<MeshRenderer>();
            ButtonIconObject buttonIconLetter = textObject.AddComponent<ButtonIconObject>();
            buttonIconLetter.Init(lemonObject, buttonCode, rewiredPlayer);
            return buttonIconLetter;
        }

        public void Init(LemonObject lemonObject, string buttonCode, Player rewiredPlayer)
        {
            // Press scaling acts on this node rather than on the object, so the press scale and
            // the object's own transform are animated separately.
            m_transformNode = new GameObject("icon transform");
            m_transformNode.transform.parent = transform;
            m_object = lemonObject;
            m_object.transform.parent = m_transformNode.transform;
            m_object.transform.localPosition = Vector3.zero;
            // The object starts fully transparent until it is shown or coloured.
            m_object.color = new Color(0,0,0,0);

            Init(buttonCode, rewiredPlayer, m_object);

            m_disappearIconQuick = new LemonObject.ColorObjectInterpolation(m_object, Color.clear, 0.2f, Ease.InQuartic);
            m_disappearIconQuick.useCurrentValueAsStart = true;
            // Black endpoints are placeholders; UpdateColorReact replaces them with the base and
            // reaction colours.
            m_colorTextReactIn = new LemonObject.ColorObjectInterpolation(m_object, Color.black, Color.black, colorReactTime, Ease.InQuartic);
            m_colorTextReactIn.useCurrentValueAsStart = true;
            m_colorTextReactOut = new LemonObject.ColorObjectInterpolation(m_object, Color.black, new Color(0,0,0,0), colorReactTime, Ease.InQuartic);
            m_colorTextReactOut.useCurrentValueAsStart = true;

            SetShowHideActions(m_object.Show(), m_object.Hide());

            Vector3 normalScale = Vector3.one;
            Vector3 tapScale = normalScale * 0.9f;
            // A press shrinks the node to 90% in 0.2 s and restores it in another 0.2 s.
            AddPressReacionAction(new ScaleInterpolation(m_transformNode.transform, normalScale, tapScale, 0.2f, Ease.OutSin), new ScaleInterpolation(m_transformNode.transform, tapScale, normalScale, 0.2f, Ease.OutSin));
            m_colorReactIn.Add(m_colorTextReactIn);
            m_colorReactOut.Add(m_colorTextReactOut);
        }

        public override Action GetContentFadeIn()
        {
            return m_object.Show();
        }

        public override Action GetContentFadeOut()
        {
            return m_object.Hide();
        }

        public override void SetColor(Color color)
        {
            base.SetColor(color);
            Color endColor = new Color(color.r, color.g, color.b, 0);
            m_object.color = color;
            m_disappearIconQuick.Set(color, endColor);
        }

        protected override void UpdateColorReact(Color reactColor)
        {
            base.UpdateColorReact(reactColor);
            Color ce = m_baseColor;
            // Blends the reaction colour toward the base by reactColorAlpha: a white base, red
            // reaction and 0.5 give (1, 0.5, 0.5). React-in goes from base to blend, and react-out
            // goes back.
            reactColor = Color.Lerp(ce, reactColor, reactColorAlpha);
            m_colorTextReactIn.Set(ce, reactColor);
            m_colorTextReactOut.Set(reactColor, ce);
        }
    }
}
