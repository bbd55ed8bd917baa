/*
 * Stops another action by calling its Stop during this action's only step.
 */
using UnityEngine;

namespace lemon
{
	public class StopAction : Action {

        public Action action;

        public StopAction(Action action)
        {
            this.action = action;
        }
		
		protected override ActionStatus Step ()
		{
            action.Stop();

			return ActionStatus.Stopped;
		}
	}

}
