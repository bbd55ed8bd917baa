/*
 * Pairs a TextObject with a quad underline that keeps playing a loading animation sized to the
 * current text while it is active. Init builds the underline and one ActionList of position and
 * scale tweens. Each frame, Update measures the text renderer, retargets the left and right tweens
 * to the text's half-width, and restarts the list whenever it has finished. SetUndrlineActive
 * switches both the underline and this per-frame work on and off, and ActivateUnderlineAction lets
 * an action sequence do the same.
 */
using UnityEngine;
using lemon;

public class TextObjectWithLoading : LemonObject {

    public TextObject textObject;
    private Quadrilateral m_underline;
    private bool m_underLineActive;

    private Renderer m_textObjectRenderer;
    private Vector3 m_currentExtents;
    private float m_localPosY;
    private Vector3 m_originalScale;

    public static TextObjectWithLoading GenerateObject(FontType font, float maxLength, float width)
    {
        TextObject to = TextObject.GenerateObject(font);

        var container = new GameObject();

        var textObjectWithLoading = container.AddComponent<TextObjectWithLoading>();
        textObjectWithLoading.textObject = to;
        textObjectWithLoading.Init(maxLength, width);

        return textObjectWithLoading;
    }

    public void Init(float maxLength, float width)
    {
        m_textObjectRenderer = textObject.GetComponent<Renderer>();

        m_underline = Quadrilateral.GenerateGameObject();
        m_underline.Init();
        // The quad is shaped from maxLength and width and then scaled by 0.02, the same scale
        // TextObject applies to its text mesh.
        m_underline.SetShapeQuad(maxLength, width);

        m_underline.transform.parent = transform;
        m_underline.transform.localScale = Vector3.one * 0.02f;
        m_underline.transform.localPosition = new Vector3(0, -0.078f, 0);

        // The resting height and scale are stored because every tween below targets them.
        m_localPosY = m_underline.transform.localPosition.y;
        m_originalScale = m_underline.transform.localScale;

        textObject.transform.parent = transform;

        m_actionList = new ActionList();
        // Real mode takes its delta from TimeManager's unscaled frame time, so the animation keeps
        // running when the game time scale is low or zero.
        m_actionList.timeFactor = 0.3f;

        ActionParallelList midOpen = new ActionParallelList();

        // useCurrentValueAsStart makes each tween begin from wherever the underline currently is,
        // so the steps chain without jumps.
        m_midPos = new PositionInterpolation(m_underline.transform, new Vector3(0f, m_localPosY, 0f), 0.15f, lemon.Ease.InSin);
        m_midPos.useLocalValues = true;
        m_midPos.useCurrentValueAsStart = true;
        midOpen.Add(m_midPos);

        m_midScale = new ScaleInterpolation(m_underline.transform, m_originalScale, 0.15f, lemon.Ease.InSin);
        m_midScale.useCurrentValueAsStart = true;
        midOpen.Add(m_midScale);

        ActionParallelList leftOpen = new ActionParallelList();
        // Update later sets this target to the text's left edge, and the right-side target to its
        // right edge, both at the underline's resting height.
        m_leftPos = new PositionInterpolation(m_underline.transform, new Vector3(0, m_localPosY, 0), 0.15f, Ease.OutSin);
        m_leftPos.useLocalValues = true;
        m_leftPos.useCurrentValueAsStart = true;
        leftOpen.Add(m_leftPos);

        m_leftScale = new ScaleInterpolation(m_underline.transform, m_originalScale, 0.1f, Ease.InSin);
        m_leftScale.useCurrentValueAsStart = true;
        leftOpen.Add(m_leftScale);

        ActionParallelList rightOpen = new ActionParallelList();
        m_rightPos = new PositionInterpolation(m_underline.transform, new Vector3(0, m_localPosY, 0), 0.15f, Ease.OutSin);
        m_rightPos.useLocalValues = true;
        m_rightPos.useCurrentValueAsStart = true;
        rightOpen.Add(m_rightPos);

        m_rightScale = new ScaleInterpolation(m_underline.transform, m_originalScale, 0.1f, Ease.InSin);
        m_rightScale.useCurrentValueAsStart = true;
        rightOpen.Add(m_rightScale);

        m_actionList.timeMode = TimeMode.Real;
        // The order is centre, left, centre, right. The line grows back to full width at the
        // centre, shrinks to zero width at the text's left edge, returns to the centre, then
        // shrinks at the right edge. The same midOpen object runs twice.
        m_actionList.Add(midOpen);
        m_actionList.Add(leftOpen);
        m_actionList.Add(midOpen);
        m_actionList.Add(rightOpen);

        // Setting the flag to true first stops SetUndrlineActive from returning early, so the call
        // below really hides the underline.
        m_underLineActive = true;

        SetUndrlineActive(false);

    }

    PositionInterpolation m_midPos;
    ScaleInterpolation m_midScale;

    PositionInterpolation m_leftPos;
    ScaleInterpolation m_leftScale;

    PositionInterpolation m_rightPos;
    ScaleInterpolation m_rightScale;

    ActionList m_actionList;

    public void SetUndrlineActive(bool active)
    {
        // Calling with the state already in effect does nothing.
        if (m_underLineActive == active)
            return;

        m_underLineActive = active;

        if (m_underLineActive)
        {
            m_underline.gameObject.SetActive(true);
        }
        else
        {
            m_underline.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if(m_underLineActive)
        {

            //update width
            var bds = m_textObjectRenderer.bounds;
            // Bounds are in world units; dividing by the container's lossy scale gives half-sizes
            // in the container's local space, where the underline moves. For example, a half-width
            // of 0.5 under a scale of 2 becomes 0.25.
            var p = m_underline.transform.parent.lossyScale;

            var extentsNow = new Vector3(bds.extents.x / p.x, bds.extents.y / p.y, bds.extents.z / p.z);

            // The tweens are retargeted only when the squared size changes by more than 0.0001.
            // m_currentExtents starts at zero, so the first active frame always sets them.
            if(Mathf.Abs(m_currentExtents.sqrMagnitude - extentsNow.sqrMagnitude) > 0.0001f)
            {

                m_currentExtents = extentsNow;
                m_leftPos.Set(new Vector3(-m_currentExtents.x, m_localPosY, 0f));
                m_rightPos.Set(new Vector3(m_currentExtents.x, m_localPosY, 0f));

                m_rightScale.Set(new Vector3(0f, m_originalScale.y, m_originalScale.z));
                // Both side tweens shrink the width to zero while keeping the original height and
                // depth.
                m_leftScale.Set(new Vector3(0f, m_originalScale.y, m_originalScale.z));
            }

            // Restarting whenever the list is idle makes the animation loop for as long as the
            // underline is active.
            if(!m_actionList.isActive)
            {
                m_actionList.ExecuteNow();
            }
        }
    }

    public void SetSortingOrder(int sortingOrder)
    {
        // The underline and the text get the same sorting order.
        m_underline.GetComponent<Renderer>().sortingOrder = sortingOrder;
        textObject.GetComponent<Renderer>().sortingOrder = sortingOrder;
    }

    public override void SetColor(Color color)
    {
        base.SetColor(color);

        textObject.color = color;
        // The full colour, including alpha, goes to both the text and the underline.
        m_underline.color = color;
    }

    public class ActivateUnderlineAction : lemon.Action
    {
        private TextObjectWithLoading m_target;
        private bool m_active;

        public ActivateUnderlineAction(TextObjectWithLoading target, bool active)
        {
            m_target = target;
            m_active = active;
        }

        protected override ActionStatus Step()
        {
            // The toggle happens when the action steps; what it reports afterwards is left to the
            // base Action.
            m_target.SetUndrlineActive(m_active);
            return base.Step();
        }
    }

}
