/*
 * Calls Execute on another action during its first step and then returns Stopped. Seek repeats
 * that call only when executeOnSeek is set.
 */
using UnityEngine;

namespace lemon
{
	public class ExecuteAction : Action {

        private Action m_action;
        public bool executeOnSeek = true;

        public ExecuteAction(Action action)
        {
            m_action = action;
            executeOnSeek = true;
        }

        public ExecuteAction(Action action, bool executeOnSeek)
        {
            m_action = action;
            this.executeOnSeek = executeOnSeek;
        }

		protected override ActionStatus Step ()
		{
            m_action.Execute();

			return ActionStatus.Stopped;
		}


        public override ActionStatus Seek(float time, out float timeTaken)
        {
            // Reports no time taken, so seeking through this action uses none of the seek time.
            timeTaken = 0;

            if (executeOnSeek)
            {
                return Step();
            }

            return ActionStatus.Stopped;
        }
	}

}
