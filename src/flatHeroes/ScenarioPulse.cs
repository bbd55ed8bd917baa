/*
 * Drives one expanding square-outline pulse. Init instantiates a "squareLines" resource under this
 * object and shows it at once. Reset shrinks it back to the origin. GeneratePulseAnimation builds,
 * but does not run, a parallel action that grows the outline while fading its alpha out.
 */
using UnityEngine;
using lemon;
using lemon.flat;
using lemon.graphic;

namespace flatHeroes {
    public class ScenarioPulse : MonoBehaviour {

        SquareLines m_squareLines;
        float m_thickness = 0.01f;
        /// <summary>
        /// Multiplier for the pulse's end scale relative to its start scale.
        /// </summary>
        const float flymeFactor = 1.5f;

        public void Init() {
            // Init must run before Reset or GeneratePulseAnimation, because both use
            // m_squareLines.
            SquareLines squareLines = Resources.Load( "squareLines", typeof( SquareLines ) ) as SquareLines;

            m_squareLines = Instantiate( squareLines ) as SquareLines;
            m_squareLines.name = "scenarioPulse";
            m_squareLines.thickness = m_thickness;
            // A generate time of zero lets Show appear immediately.
            m_squareLines.generateTime = 0;
            m_squareLines.transform.parent = transform;
            m_squareLines.Init();
            m_squareLines.Show().Execute();

            Reset();
        }

        public void Reset() {

            // Collapses the outline to a tiny scale, so it is effectively invisible until an
            // animation sets its start scale.
            m_squareLines.transform.localScale = Vector3.one * 0.01f;
            m_squareLines.transform.localPosition = Vector3.zero;
            m_squareLines.transform.localRotation = Quaternion.identity;
        }

        public Action GeneratePulseAnimation( float scenarioSize, float thickness ) {

            // Thickness is the base 0.01 times the caller's factor; for example, a factor of 2
            // gives 0.02.
            m_squareLines.thickness = m_thickness * thickness;
            m_squareLines.color = StyleManager.Get().GetSpecialColor();

            const float endScale = flymeFactor;
            const float animationTime = 0.8f;
            float size = scenarioSize;

            ActionParallelList paralell = new ActionParallelList();
            // Scales from the scenario size to 1.5 times that size over 0.8 s; for example, 10
            // grows to 15.
            paralell.Add( new ScaleInterpolation( m_squareLines.transform,
                                                  Vector3.one * size,
                                                  Vector3.one * size * endScale,
                                                  animationTime,
                                                  Ease.OutSin ) );
            // In parallel, alpha falls from 0.2 to 0 over the same time, so the outline fades as
            // it grows.
            paralell.Add( new LemonObject.ColorAlphaObjectInterpolation( m_squareLines,
                                                                         0.2f,
                                                                         0,
                                                                         animationTime,
                                                                         Ease.OutSin ) );

            return paralell;
        }
    }
}
