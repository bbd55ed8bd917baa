/*
 * Sequences built on ActionList. DelayedAction holds a WaitAction at index 0 followed by the
 * action at index 1, and DelayedFrameAction puts Action.dummy first instead of a wait. delayTime
 * and both SetAction methods rely on those fixed positions, casting or replacing by index.
 */
using UnityEngine;

namespace lemon
{
    public class DelayedAction : ActionList
    {
        public DelayedAction()
        {
            Add(new WaitAction(0f));
            Add(Action.dummy);
        }

        public DelayedAction(Action action, float delay)
        {
            Add(new WaitAction(delay));
            Add(action);
        }

        public float delayTime
        {
            get{ return ((WaitAction)Get(0)).waitTime; }
            set { ((WaitAction)Get(0)).waitTime = value;}
        }

        public void SetAction(Action action)
        {
            Set(1, action);
        }
    }
    

    public class DelayedFrameAction : ActionList
    {
        public DelayedFrameAction(Action action)
        {
            Add(Action.dummy);
            Add(action);
        }

        public void SetAction(Action action)
        {
            Set(1, action);
        }
    }
}
