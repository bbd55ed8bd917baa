/*
 * On its single step, calls Execute on the wrapped action only when that action is not already
 * active, so a running action is left as it is. It then returns Stopped.
 */
using UnityEngine;

namespace lemon
{
    public class ExecuteIfNotActicve : Action
    {

        private Action action;
        public bool executeOnSeek = true;

        public ExecuteIfNotActicve(Action action)
        {
            this.action = action;
            executeOnSeek = true;
        }

        public ExecuteIfNotActicve(Action action, bool executeOnSeek)
        {
            this.action = action;
            this.executeOnSeek = executeOnSeek;
        }

        protected override ActionStatus Step()
        {
            if(!action.isActive)
            {
                action.Execute();
            }

            return ActionStatus.Stopped;
        }


        public override ActionStatus Seek(float time, out float timeTaken)
        {
            // Seeking takes no time. With executeOnSeek false, Seek just reports Stopped without
            // checking the wrapped action.
            timeTaken = 0;

            if (executeOnSeek)
            {
                return Step();
            }

            return ActionStatus.Stopped;
        }
    }
}
