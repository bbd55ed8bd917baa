/*
 * On its single step, turns looping on or off for the target ActionList using the stored flag,
 * then returns Stopped.
 */
using UnityEngine;

namespace lemon
{
    public class SetActionLoopedAction : Action
    {
        public ActionList target;
        public bool looped;

        public SetActionLoopedAction(ActionList target, bool looped)
        {
            this.target = target;
            this.looped = looped;
        }

        protected override ActionStatus Step()
        {
            target.SetLooped(looped);

            return ActionStatus.Stopped;
        }
    }
}
