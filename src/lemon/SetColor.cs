/*
 * Sets a material color once, when the action starts. The target is either one Renderer, or a
 * GameObject's own renderer optionally with every renderer beneath it. OnStart chooses the branch
 * by whether m_target is null.
 */
using UnityEngine;

namespace lemon
{
    public class SetColor : Action
    {
        private GameObject m_target;
        private Renderer m_renderer;
        private Color m_color;
        private bool m_includeChildrens;

        public SetColor(Renderer renderer, Color color)
        {
            Set(renderer, color);
        }

        public SetColor(GameObject target, Color color, bool includeChildrens)
        {
            Set(target, color, includeChildrens);
        }

        public void Set(Renderer render, Color color)
        {
            m_color = color;
            m_renderer = render;
            // Clearing the other target keeps OnStart from taking the GameObject branch with an
            // object left over from an earlier Set.
            m_includeChildrens = false;
            m_target = null;
        }

        /// <summary>
        /// Changes only the color and keeps whichever target was set before.
        /// </summary>
        public void Set(Color color)
        {
            m_color = color;
        }

        public void Set(GameObject target, Color color, bool includeChildrens)
        {
            m_color = color;
            m_target = target;
            m_includeChildrens = includeChildrens;
            m_renderer = null;
        }

        protected override void OnStart()
        {
            if (m_target != null)
            {
                // Reading material makes a per-renderer material copy; without children the object
                // must have its own Renderer.
                if (!m_includeChildrens)
                    m_target.GetComponent<Renderer>().material.color = m_color;

                if (m_includeChildrens)
                {
                    // GetComponentsInChildren includes the object itself, so its own renderer is
                    // set here.
                    foreach (Renderer r in m_target.GetComponentsInChildren(typeof(Renderer)))
                    {
                        r.material.color = m_color;
                    }
                }
            }
            else
            {
                // Reached after the Renderer overload, since that Set leaves m_target null.
                m_renderer.material.color = m_color;
            }
        }
    }

}
