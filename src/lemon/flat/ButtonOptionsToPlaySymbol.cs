/*
 * Draws three thin rounded lines that animate in and out and can move between two layouts.
 * GenerateGameObject creates the lines as reset children. Init sets their contours and resting
 * positions and fills the inherited show and hide lists with staggered width tweens. It also
 * builds two parallel action lists: one moves the lines into the play layout and one moves them
 * back to the positions they had at Init. Each layout list first stops the other, and its tweens
 * start from the lines' current pose, so a switch can interrupt one in progress.
 */
using UnityEngine;

namespace lemon.flat
{
    public class ButtonOptionsToPlaySymbol: LemonObject
    {
        public Shape m_lineA;
        public Shape m_lineB;
        public Shape m_lineC;

        public QuadRoundedCornersContour m_lineContourA;
        public QuadRoundedCornersContour m_lineContourB;
        public QuadRoundedCornersContour m_lineContourC;
        /// <summary>
        /// Both lists target the same three transforms, and each one's first action stops the
        /// other.
        /// </summary>
        private ActionParallelList m_transformToPlayIcon;
        private ActionParallelList m_transformToOptionsIcon;

        public float showTime = 0.2f;
        public float hideTime = 0.2f;

        public static ButtonOptionsToPlaySymbol GenerateGameObject()
        {
            GameObject newGameObject = new GameObject();
            Object.Destroy(newGameObject.GetComponent<Collider>());
            ButtonOptionsToPlaySymbol buttonCloseSymbol = newGameObject.AddComponent<ButtonOptionsToPlaySymbol>();
            buttonCloseSymbol.m_lineA = Shape.GenerateGameObject();
            buttonCloseSymbol.m_lineA.transform.SetParentAndReset(buttonCloseSymbol.transform);
            buttonCloseSymbol.m_lineB = Shape.GenerateGameObject();
            buttonCloseSymbol.m_lineB.transform.SetParentAndReset(buttonCloseSymbol.transform);
            buttonCloseSymbol.m_lineC = Shape.GenerateGameObject();
            buttonCloseSymbol.m_lineC.transform.SetParentAndReset(buttonCloseSymbol.transform);
            return buttonCloseSymbol;
        }

        public void Init()
        {
            //shape outline init
            m_lineContourA = new QuadRoundedCornersContour();
            m_lineContourA.width = 0;
            // 0.01 is the line thickness; half of it rounds the ends fully, giving a radius of
            // 0.005.
            m_lineContourA.height = 0.01f;
            m_lineContourA.cornerRadius = m_lineContourA.height * 0.5f;
            m_lineContourB = new QuadRoundedCornersContour();
            m_lineContourB.width = m_lineContourA.width;
            m_lineContourB.height = m_lineContourA.height;
            m_lineContourB.cornerRadius = m_lineContourB.height * 0.5f;
            m_lineContourC = new QuadRoundedCornersContour();
            m_lineContourC.width = m_lineContourA.width;
            m_lineContourC.height = m_lineContourA.height;
            m_lineContourC.cornerRadius = m_lineContourB.height * 0.5f;

            m_lineA.SetOutContour(m_lineContourA);
            m_lineA.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
            // Places the top edge of the 0.01-thick line at y = 1, so its centre sits at 0.995.
            // Line B keeps its reset position.
            m_lineA.transform.localPosition = new Vector3(0, 1f - m_lineContourA.height * 0.5f);
            m_lineB.SetOutContour(m_lineContourB);
            m_lineB.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;

            m_lineC.SetOutContour(m_lineContourC);
            m_lineC.GetComponent<Renderer>().material.shader = ShaderUtils.transparentDiffuse;
            m_lineC.transform.localPosition = new Vector3(0, 1f - m_lineContourA.height * 0.5f);
            

            float lineDelayStep = 0.02f;
            float height = 0.6f;
            // height here is the target width: each line grows to 0.6.
            m_show.Add(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourA, height, showTime, Ease.OutQuadCubic));
            // Lines start 0.02 s apart, so the three tweens begin at 0, 0.02 and 0.04 s.
            m_show.AddWithDelay(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourB, height, showTime, Ease.OutQuadCubic), lineDelayStep);
            m_show.AddWithDelay(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourC, height, showTime, Ease.OutQuadCubic), lineDelayStep * 2);
            
            float lineHideDelayStep = 0.02f;
            m_hide.Add(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourA, 0, hideTime, Ease.OutQuadCubic));
            m_hide.AddWithDelay(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourB, 0, hideTime, Ease.OutQuadCubic), lineHideDelayStep);
            m_hide.AddWithDelay(new QuadRoundedCornersContour.WidthInterpolation(m_lineContourC, 0, hideTime, Ease.OutQuadCubic), lineHideDelayStep * 2);

            m_transformToPlayIcon = new ActionParallelList();
            m_transformToOptionsIcon = new ActionParallelList();

            // Stopping the opposite list first keeps two lists from driving the same transforms at
            // once.
            m_transformToPlayIcon.Add(new StopAction(m_transformToOptionsIcon));
            // Play layout: A moves to (0, 0.8), B to (-0.5, 0) and C to (0, 0.2), all unrotated,
            // in 0.2 s.
            GeneratePositionInterpolationAndRotate(m_transformToPlayIcon, m_lineA.transform, new Vector3(0, 0.8f), Quaternion.identity, 0.2f);
            GeneratePositionInterpolationAndRotate(m_transformToPlayIcon, m_lineB.transform, new Vector3(-0.5f, 0), Quaternion.identity, 0.2f);
            GeneratePositionInterpolationAndRotate(m_transformToPlayIcon, m_lineC.transform, new Vector3(0, 0.2f), Quaternion.identity, 0.2f);

            m_transformToOptionsIcon.Add(new StopAction(m_transformToPlayIcon));
            // The targets are the positions and rotations the lines have right now, after Init
            // placed them, so this list returns them to the resting layout.
            GeneratePositionInterpolationAndRotate(m_transformToOptionsIcon, m_lineA.transform, m_lineA.transform.localPosition, m_lineA.transform.localRotation, 0.2f);
            GeneratePositionInterpolationAndRotate(m_transformToOptionsIcon, m_lineB.transform, m_lineB.transform.localPosition, m_lineB.transform.localRotation, 0.2f);
            GeneratePositionInterpolationAndRotate(m_transformToOptionsIcon, m_lineC.transform, m_lineC.transform.localPosition, m_lineC.transform.localRotation, 0.2f);
        }

        private void GeneratePositionInterpolationAndRotate(ActionParallelList listToAdd, Transform targetTrasnform, Vector3 finalLocalPosition, Quaternion finalRotation, float time)
        {
            // This is a PositionInterpolation, so finalLocalPosition is applied as a position target.
            PositionInterpolation s1 = new PositionInterpolation(targetTrasnform, finalLocalPosition, time, Ease.OutQuad);
            s1.useCurrentValueAsStart = true;
            listToAdd.Add(s1);
            // Rotation uses the same duration and ease so each line moves and turns together.
            // Starting from the current value lets a reversal pick up mid-way.
            RotationInterpolation r1 = new RotationInterpolation(targetTrasnform, finalRotation, time, Ease.OutQuad);
            r1.useCurrentValueAsStart = true;
            listToAdd.Add(r1);
        }

        public override void SetColor(Color color)
        {
            m_lineA.color = color;
            m_lineB.color = color;
            m_lineC.color = color;
            base.SetColor(color);
        }
    }
}
