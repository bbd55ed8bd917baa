/*
 * Builds an Enter-key arrow from a vertical stem, a horizontal bar and a triangular head, and
 * animates the pieces in sequence. Init creates them and records their three renderers for
 * SetColor and ActivateRenderer. It queues a show that draws stem, then bar, then head, and a hide
 * that removes them in reverse. Init must run before SetColor or ActivateRenderer, since both
 * index the renderer array it fills.
 */
using UnityEngine;

namespace lemon.flat
{
    public class EnterKeySymbol : LemonObject
    {
        public float showAnimationTime = 0.4f;
        public float hideAnimationTime = 0.4f;

        private Renderer[] m_renderers;
        private GameObject mainLine;
        private PivotedObject verticalLine;
        private PivotedObject horizontalLine;
        private float thickness = 0.18f;
        private float mainLineSize = 4f;
        public static EnterKeySymbol GenerateGameObject()
        {
            GameObject g = new GameObject();
            EnterKeySymbol ekSymbol = g.AddComponent<EnterKeySymbol>();
            Destroy(g.GetComponent<Collider>());
            return ekSymbol;
        }


        

        public void Init()
        {
            name = "Enter Key Symbol";
            m_renderers = new Renderer[3];
            float tHalf =  thickness * 0.5f;

            // The quad sits 0.5 below its pivot, and the pivot is placed at y = 0.5, so the stem
            // spans 0.5 to -0.5 and y-scaling grows it downward from the top. x = 1.91 puts it at
            // the right end of the 4-unit width.
            verticalLine = PivotedObject.GenerateGameObjectQuad(new Vector3(thickness, 1f, 1f), new Vector3(0, -0.5f, 0));
            verticalLine.transform.SetParentAndReset(transform);
            verticalLine.transform.localPosition = new Vector3(mainLineSize * 0.5f - tHalf, 0.5f, 0);
            verticalLine.transform.localScale = new Vector3(1, 0, 1);
            Destroy(verticalLine.GetComponent<Collider>());
            m_renderers[0] = verticalLine.target.GetComponent<Renderer>();
            m_renderers[0].material.shader = ShaderUtils.transparentDiffuse;

            // The pivot sits at the bar's right end, at the stem's foot (y = -0.41), so x-scaling
            // grows the 3.82-unit bar leftward to x = -1.91.
            horizontalLine = PivotedObject.GenerateGameObjectQuad(new Vector3(mainLineSize - thickness, thickness, 1f), new Vector3(-mainLineSize * 0.5f + tHalf, 0f));
            horizontalLine.transform.SetParentAndReset(transform);
            horizontalLine.transform.localPosition = new Vector3(mainLineSize * 0.5f - tHalf, -0.5f + tHalf, 0);
            horizontalLine.transform.localScale = new Vector3(0, 1, 1);
            Destroy(horizontalLine.GetComponent<Collider>());
            m_renderers[1] = horizontalLine.target.GetComponent<Renderer>();
            m_renderers[1].material.shader = ShaderUtils.transparentDiffuse;

            Triangle triangleRes = Resources.Load("triangle", typeof(Triangle)) as Triangle;
            Triangle newTriangle = GameObject.Instantiate(triangleRes) as Triangle;
            newTriangle.transform.SetParentAndReset(transform);
            newTriangle.Init();
            
            // Sets the world position, not the local one, at the bar's height 1.2 units left of
            // centre; the head is then rotated 90° about z.
            newTriangle.transform.position = new Vector3(-mainLineSize * 0.3f, -0.5f + tHalf, 0f);
            newTriangle.transform.Rotate(Vector3.forward*90f);
            newTriangle.transform.localScale = Vector3.one * 5.78286f;
            newTriangle.topPos = 0;
            newTriangle.downPos = 0;
            newTriangle.overture = Mathf.PI*0.3f;
            newTriangle.UpdateVertices();
            m_renderers[2] = newTriangle.GetComponent<Renderer>();
            m_renderers[2].material.shader = ShaderUtils.transparentDiffuse;

            ActionParallelList show = new ActionParallelList();
            // With the default 0.4 s, the stem runs 0–0.16 s, the bar 0.12–0.28 s and the head
            // 0.24–0.4 s, overlapping slightly.
            show.Add(new ScaleInterpolation(verticalLine.transform, new Vector3(1, 0, 1), new Vector3(1, 1, 1), showAnimationTime * 0.4f, Ease.OutSin));
            show.AddWithDelay(new ScaleInterpolation(horizontalLine.transform, new Vector3(0, 1, 1), new Vector3(1, 1, 1), showAnimationTime * 0.4f, Ease.OutSin), showAnimationTime * 0.3f);
            show.AddWithDelay(newTriangle.MoveTop(0.21f, showAnimationTime * 0.4f, Ease.OutQuad), showAnimationTime * 0.6f);
            m_show.Add(show);

            ActionParallelList hide = new ActionParallelList();
            // The hide runs in reverse with the default times: the head collapses first, then the
            // bar at 0.12 s and the stem at 0.24 s.
            hide.Add(new Triangle.InterpolateEdgeAction(newTriangle, Vertical.Top, 0f, hideAnimationTime * 0.4f, Ease.OutQuad));
            hide.AddWithDelay(new ScaleInterpolation(horizontalLine.transform, new Vector3(1, 1, 1), new Vector3(1, 0, 1), hideAnimationTime * 0.4f, Ease.OutSin), showAnimationTime * 0.3f);
            hide.AddWithDelay(new ScaleInterpolation(verticalLine.transform, new Vector3(1, 1, 1), new Vector3(1, 0, 1), hideAnimationTime * 0.4f, Ease.OutSin), showAnimationTime * 0.6f);
            m_hide.Add(hide);

            // Called last because SetColor walks m_renderers, which is filled above.
            SetColor(Color.cyan);

        }

        public void SetPosition2D(float x, float y)
        {
            // x and y are screen coordinates in pixels; z = 2 puts the symbol 2 world units in
            // front of the camera.
            transform.position = CameraUtils.main.ScreenToWorldPoint(new Vector3(x, y, 2f));
        }

 
        public override void SetColor(Color color)
        {
            base.SetColor(color);
            for(int i = 0; i< m_renderers.Length; i++){
                m_renderers[i].material.color = color;
            }
        }

        public override void ActivateRenderer(bool active)
        {
            for(int i = 0; i< m_renderers.Length; i++){
                m_renderers[i].enabled = active;
            }
            base.ActivateRenderer(active);
        }
    }
}
