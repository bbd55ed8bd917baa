/*
 * Base for one-step actions that change a setting on another action, which SetAction can swap.
 * SetActionTimeFactor writes actionTimeFactor into that action's timeFactor on its first step and
 * then stops.
 */
using UnityEngine;

namespace lemon
{
    public abstract class SetActionPropety : Action
    {
        protected Action m_action;

        public SetActionPropety(Action action)
        {
            m_action = action;
        }

        public void SetAction(Action action)
        {
            m_action = action;
        }
    }

    public class SetActionTimeFactor : SetActionPropety
    {
        public float actionTimeFactor;

        public SetActionTimeFactor(Action action, float timeFactor) : base (action)
        {
            actionTimeFactor = timeFactor;
        }
	
        protected override ActionStatus Step()
        {
            m_action.timeFactor = actionTimeFactor;
            return ActionStatus.Stopped;
        }
    }
}
