/*
 * Fades a renderer's material alpha toward end, starting from the alpha the material has when the
 * action is constructed. Each step and the finish rewrite the material color with the new alpha
 * and keep its red, green and blue.
 */
using UnityEngine;

namespace lemon
{
    public class TransparencyInterpolation : FloatInterpolation
    {
        private Renderer m_target;

        public TransparencyInterpolation(Renderer target, float end, float time, Ease style)
            : base(target.material.color.a, end, time, style)
        {
            m_target = target;
        }

        protected override void OnFinish()
        {
            base.OnFinish();

            m_target.material.color = new Color(m_target.material.color.r, m_target.material.color.g, m_target.material.color.b, val);
        }

        protected override ActionStatus Step()
        {
            ActionStatus ret = base.Step();

            m_target.material.color = new Color(m_target.material.color.r, m_target.material.color.g, m_target.material.color.b, val);

            return ret;
        }
    }
}
