/*
 * Supplies a line contour whose height is one sine taken over [minValue, maxValue]. The default
 * range is a half period, so the line goes 0, 1, 0 across its width.
 */
using UnityEngine;
using System;

namespace lemon.flat
{
    [Serializable]
    public class FormulaeLineContour : LineContour
    {
        public float minValue = 0;
        public float maxValue = Mathf.PI;

        private float m_topRowFactor = 1;
        private float m_bottomRowFactor = 1;

        public float topRowFactor
        {
            get {return m_topRowFactor;}
            // Flags an update only when the value changes. Neither row factor is read by
            // EvaluateValue.
            set {SetNeedToUpdate(m_topRowFactor != value); m_topRowFactor = value;} 
        }

        public float bottomRowFactor
        {
            get {return m_bottomRowFactor;}
            set {SetNeedToUpdate(m_bottomRowFactor != value); m_bottomRowFactor = value;}
        }
        
        public override float EvaluateValue(float alpha)
        {
            // With the default range, alpha 0.5 gives localX π/2 and a result of 1.
            float localX = Mathf.Lerp(minValue, maxValue, alpha);

            float result = Mathf.Sin(localX);

            return result;
        }
    }
}
