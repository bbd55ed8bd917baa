/*
 * Builds and animates a cross icon made of two rounded bars, optionally drawn over a filled disc.
 * GenerateGameObject creates the GameObject with both bar Shapes, and the disc when asked, as
 * reset children. Init must run afterwards to give the bars their contours, rotations and
 * materials and to fill the inherited m_show and m_hide lists. Showing grows both bars from zero
 * width to 1 while fading alpha in, and hiding shrinks them back to zero. SetColor decides which
 * parts take the given colour, depending on whether the disc exists.
 */
using UnityEngine;
using flatHeroes;

namespace lemon.flat
{
    public class ButtonCrossSymbol: LemonObject
    {
        public Shape m_lineA;
        public Shape m_lineB;
        /// <summary>
        /// Created only when hasCircleBackground is true and null otherwise, so every use in this
        /// class is guarded by that flag.
        /// </summary>
        public NewCircle m_backgroundCircle;
        public QuadRoundedCornersContour m_lineContourA;
        public QuadRoundedCornersContour m_lineContourB;

        /// <summary>
        /// Bar height in local units. Init also uses half of it as the corner radius so each bar
        /// ends in full semicircles: 0.08 gives a radius of 0.04.
        /// </summary>
        public float lineThickness = 0.08f;
        public float showTime = 0.2f;
        public float hideTime = 0.2f;

        /// <summary>
        /// Set once by GenerateGameObject; Init and SetColor branch on it.
        /// </summary>
        public bool hasCircleBackground { get; private set; }

        public static ButtonCrossSymbol GenerateGameObject(bool hasCircleBackground)
        {
            GameObject newGameObject = new GameObject();
            newGameObject.name = "Button Cross Symmbol";
            Object.Destroy(newGameObject.GetComponent<Collider>());
            ButtonCrossSymbol buttonCloseSymbol = newGameObject.AddComponent<ButtonCrossSymbol>();
            buttonCloseSymbol.m_lineA = Shape.GenerateGameObject();
            buttonCloseSymbol.m_lineA.transform.SetParentAndReset(buttonCloseSymbol.transform);
            buttonCloseSymbol.m_lineB = Shape.GenerateGameObject();
            buttonCloseSymbol.m_lineB.transform.SetParentAndReset(buttonCloseSymbol.transform);
            buttonCloseSymbol.hasCircleBackground = hasCircleBackground;
            if (hasCircleBackground)
            {
                buttonCloseSymbol.m_backgroundCircle = NewCircle.GenerateGameObject();
                buttonCloseSymbol.m_backgroundCircle.transform.SetParentAndReset(buttonCloseSymbol.transform);
            }
            return buttonCloseSymbol;
        }

        /// <summary>
        /// rotation is in degrees about the z axis. Bar A is turned by it and bar B by 90 more, so
        /// the bars always cross at right angles: 45 gives an X and 0 a plus. Requires the children
        /// created by GenerateGameObject.
        /// </summary>
        public void Init(float rotation)
        {
            //shape outline init
            if (hasCircleBackground)
            {
                m_backgroundCircle.Init();
                m_backgroundCircle.GetComponent<Renderer>().material = new Material(ShaderUtils.transparentDiffuse);
                m_backgroundCircle.numSegments = 32;
                m_backgroundCircle.outRadius = 0.78f;
                m_backgroundCircle.inRadius = 0f;
                // Shifts the disc slightly along z so it does not sit at exactly the bars' depth.
                m_backgroundCircle.transform.localPosition = Vector3.forward * 0.0001f;
            }

            m_lineContourA = new QuadRoundedCornersContour();
            // Width starts at zero, so the bars are invisible until the show animation widens them
            // to 1.
            m_lineContourA.width = 0;
            m_lineContourA.height = lineThickness;
            m_lineContourA.cornerRadius = m_lineContourA.height * 0.5f;
            m_lineContourB = new QuadRoundedCornersContour();
            // Bar B copies A's dimensions so both arms of the cross match.
            m_lineContourB.width = m_lineContourA.width;
            m_lineContourB.height = m_lineContourA.height;
            m_lineContourB.cornerRadius = m_lineContourA.height * 0.5f;

            m_lineA.SetOutContour(m_lineContourA);
            m_lineA.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
            m_lineA.transform.Rotate(Vector3.forward * (rotation));
            m_lineB.SetOutContour(m_lineContourB);
            m_lineB.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
            m_lineB.transform.Rotate(Vector3.forward * (90 + rotation));

            //animations
            if(hasCircleBackground){
                m_show.Add(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourA, 1f, showTime, Ease.OutQuadCubic));
                m_show.Add(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourB, 1f, showTime, Ease.OutQuadCubic));
                // Brings the disc radius back to 0.78 after a hide has collapsed it to 0.
                m_show.Add(new NewCircle.OutRadiusInterpolation(m_backgroundCircle, 0.78f, showTime, Ease.OutBackSuperLight));
                // Alpha reaches 1 in 60% of the show time, 0.12 s with the default 0.2 s, ahead of
                // the width animation.
                m_show.Add(new ColorAlphaObjectInterpolation(this, 1, showTime * 0.6f, Ease.OutQuad));
                m_hide.Add(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourA, 0, hideTime, Ease.OutQuadCubic));
                m_hide.Add(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourB, 0, hideTime, Ease.OutQuadCubic));
                m_hide.Add(new NewCircle.OutRadiusInterpolation(m_backgroundCircle, 0f, hideTime, Ease.OutQuadCubic));
            }
            else
            {
                m_show.Add(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourA, 1f, showTime, Ease.OutQuadCubic));
                m_show.Add(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourB, 1f, showTime, Ease.OutQuadCubic));
                m_show.Add(new ColorAlphaObjectInterpolation(this, 1, showTime * 0.6f, Ease.OutQuad));
                m_hide.Add(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourA, 0, hideTime, Ease.OutQuadCubic));
                m_hide.Add(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourB, 0, hideTime, Ease.OutQuadCubic));
            }

        }

        public override void SetColor(Color color)
        {
            // With a disc, the disc takes the colour and the bars take the palette background
            // colour at the requested alpha, so the cross reads as cut out of the disc while fades
            // stay in step with the argument.
            if(hasCircleBackground){
                m_backgroundCircle.color = color;
                Color backgroundColor = StyleManager.currentPalette.background;
                backgroundColor = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, color.a);
                m_lineA.color = backgroundColor;
                m_lineB.color = backgroundColor;
            }
            else
            {
                m_lineA.color = color;
                m_lineB.color = color;
            }
            base.SetColor(color);
        }
    }
}
