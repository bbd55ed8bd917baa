/*
 * Abstract asset for a line profile. Subclasses define EvaluateValue over alpha,
 * GenerateLinePoints caches samples of it in points, and subclasses can set changedThisFrame.
 */
using UnityEngine;

namespace lemon.flat
{
    public abstract class LineShape : ScriptableObject
    {
        /// <summary>
        /// points stays null until GenerateLinePoints runs, so reading this earlier throws.
        /// </summary>
        public int numPoints {get {return points.Length;}}

        public float[] points
        {
            get;
            private set;
        }

        public bool changedThisFrame
        {
            get;
            protected set;
        }

        public LineShape() : base()
        {
            changedThisFrame = false;
        }
        
        public abstract float EvaluateValue(float alpha);

        public void GenerateLinePoints(int numPoints)
        {            
            // The step is 1/numPoints, so samples cover [0, 1) and never reach 1. With 4 points,
            // alpha is 0, 0.25, 0.5 and 0.75.
            float step = 1.0f / numPoints;
            float alpha = 0;

            // The array is reused when its length already matches.
            if (points == null || points.Length != numPoints)
            {
                points = new float[numPoints];
            }

            for (int i = 0; i < numPoints; i++)
            {
                points[i] = EvaluateValue(alpha);
                alpha += step;
            }
        }
    }
}
