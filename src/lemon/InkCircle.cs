/*
 * Drives a two-circle effect. A main circle at the object shrinks while an auxiliary circle placed
 * at moveTo grows, both set every frame from alpha. GenerateGameObject creates the object and both
 * child circles, and Start configures them through Init. Update feeds alpha to MoveToInkStyle.
 * SwapCircles exchanges the two circles' roles, and colour and segment count are forwarded to
 * both.
 */
using UnityEngine;
using System;
using lemon;

namespace lemon
{
    public class InkCircle : LemonObject 
    {
        /// <summary>
        /// Must be assigned before Start or the numSegments setter runs, as GenerateGameObject
        /// does, since both use it directly.
        /// </summary>
        public Circle mainCircle;

        private Circle auxiliaryCircle;

        [UnityEngine.Range(0.0f, 1.0f)]
        public float alpha = 0;

        public float outRadius = 1.0f;
        
        private int m_numSegments = 32;

        public Vector3 moveTo = new Vector3(2, 0, 0);

        public int numSegments
        {
            get {return m_numSegments;}
            // Writes the count to both child circles, so both must already exist.
            set {m_numSegments = value; mainCircle.numSegments = m_numSegments; auxiliaryCircle.numSegments = m_numSegments;}
        }
    
        public static InkCircle GenerateGameObject()
        {
            GameObject inkCircleGO = new GameObject();
            Transform parentTransform = inkCircleGO.transform;
            inkCircleGO.name = "ink circle";

            InkCircle inkCircle = inkCircleGO.AddComponent<InkCircle>();
            inkCircle.mainCircle = Circle.GenerateGameObject();
            inkCircle.mainCircle.transform.SetParentAndReset(parentTransform);
            
            inkCircle.auxiliaryCircle = Circle.GenerateGameObject();
            inkCircle.auxiliaryCircle.transform.SetParentAndReset(parentTransform);
            
            return inkCircle;
        }

        private void Start()
        {
            Init();

            color = ColorUtils.FromHex(0xF3A358);
            color = ColorUtils.FromHex(0x37324A);
        }

        private void Init()
        {
            mainCircle.outRadius = outRadius;
            mainCircle.inRadius = 0;
            mainCircle.numSegments = m_numSegments;
            mainCircle.Init();

            auxiliaryCircle.inRadius = 0;
            auxiliaryCircle.numSegments = m_numSegments;
            auxiliaryCircle.Init();
            // The auxiliary circle is hidden here and is shown again by the first MoveToInkStyle
            // call, which also sets its radius.
            auxiliaryCircle.gameObject.SetActive(false);
        }

        public void MoveToInkStyle(float alpha)
        {
            // These are ease-out and ease-in curves. At alpha 0.5 both aux and main are 0.75 ×
            // outRadius. At alpha 0 main is full and aux is zero, and at alpha 1 it is the
            // reverse.
            float aux = (1 - (1 - alpha)*(1 - alpha)) * outRadius;
            float main = (1 - (alpha*alpha)) * outRadius;

            auxiliaryCircle.gameObject.SetActive(true);

            auxiliaryCircle.transform.position = moveTo;
            
            auxiliaryCircle.outRadius = aux;
            mainCircle.outRadius = main;
        }

        private void Update()
        {
            // Runs every frame, so from the first Update on the auxiliary circle is active,
            // positioned and sized from alpha.
            MoveToInkStyle(alpha);
        }

        public void SwapCircles()
        {
            float aux = mainCircle.outRadius;
            // After the swap, the circle now referenced as main holds the full outRadius and the
            // other keeps the radius the auxiliary one had. The next Update recomputes both from
            // alpha.
            mainCircle.outRadius = auxiliaryCircle.outRadius;
            auxiliaryCircle.outRadius = outRadius;
            
            Circle swap = mainCircle;
            mainCircle = auxiliaryCircle;
            auxiliaryCircle = swap;
        }

        /// <summary>
        /// Stores the colour on the base object, then copies it to both children.
        /// </summary>
        public override void SetColor(Color color)
        {
            base.SetColor(color);

            mainCircle.color = color;
            auxiliaryCircle.color = color;
        }
    }
}
