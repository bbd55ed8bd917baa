/*
 * Button icon whose controller symbol is a texture and whose keyboard symbol is either the
 * space-key symbol or a bordered text key. Init calls the base Init with no content object and
 * stores the texture symbol in the public field. The fade accessors return the show or hide action
 * of whichever icon set is current.
 */
using System;
using UnityEngine;
using Rewired;
using flatHeroes;
namespace lemon.flat
{
    public class ButtonIconTexture: ButtonIcon
    {
        public ButtonIcon.Symbol symbol;

        private TextMesh m_text;
        private GameObject m_quadObject;

        private ColorAlphaMaterialInterpolation m_appearIcon;
        private ColorAlphaMaterialInterpolation m_disappearIcon;
        private ColorAlphaMaterialInterpolation m_disappearIconQuick;
        private SetMaterialRGBColorAction m_resetTextureColor;
        private ColorMaterialInterpolation m_colorTextureReactIn;
        private ColorMaterialInterpolation m_colorTextureReactOut;
        private ScaleInterpolation m_pressIn;
        private ScaleInterpolation m_pressOut;
        private SetScaleAction m_initialScaleSet;

        /// <summary>
        /// Both properties read and write the symbol of the active icon set, which is not
        /// necessarily the texture symbol stored in symbol.
        /// </summary>
        public Vector3 textureOffset {
            get{
                return m_symbols[currentIconSet].symbolOffset;
            }
            set{
                m_symbols[currentIconSet].symbolOffset = value;
            }
        }

        public Vector3 textureScale {
            get{
                return m_symbols[currentIconSet].symbolScale;
            }
            set{
                m_symbols[currentIconSet].symbolScale = value;
            }

        }

        public static ButtonIconTexture GenerateGameObject(Texture2D texture, string buttonCode, string keyLetter, Player rewiredPlayer)
        {
            GameObject textObject = new GameObject();
            UnityEngine.Object.Destroy(textObject.GetComponent<Collider>());
            textObject.AddComponent<MeshFilter>();
            textObject.AddComponent<MeshRenderer>();
            ButtonIconTexture buttonIconTexture = textObject.AddComponent<ButtonIconTexture>();
            buttonIconTexture.Init(texture, buttonCode, keyLetter, rewiredPlayer);
            return buttonIconTexture;
        }

        public void Init(Texture2D texture, string buttonCode, string keyLetter, Player rewiredPlayer)
        {
            Init(buttonCode, rewiredPlayer, null);
            symbol = AddTextureSymbol(texture, InterfaceManager.IconSet.Xbox360Controller);
            // keyLetter must not be null; "__" selects the space-key symbol instead of a text key.
            if (keyLetter.Equals("__"))
            {
                AddSymbol(KeyCode.Space);
            }
            else
            {
                // Uses the same 1.8 × 1.8 frame with 0.3 corner radii and a 0.12 border as
                // ButtonIconLetter, but without its ApplyBorderSettings call or per-key scale.
                ButtonIcon.Symbol s = AddTextSymbol(keyLetter, InterfaceManager.IconSet.KeyboardAndMouse);
                s.outCornersRadius = 0.3f;
                s.inCornersRadius = 0.3f;
                s.width = 1.8f;
                s.height = 1.8f;
                s.borderThickness = 0.12f;
            }
        }

        /// <summary>
        /// Returns the action stored on the current symbol, so the result follows currentIconSet.
        /// </summary>
        public override Action GetContentFadeIn()
        {
            return m_symbols[currentIconSet].showAction;
        }

        public override Action GetContentFadeOut()
        {
            return m_symbols[currentIconSet].hideAction;
        }


        private void UpdatePressIn(Vector3 scale)
        {
            m_pressOut.end = scale;
            m_initialScaleSet.scale = scale;
        }

    }
}
