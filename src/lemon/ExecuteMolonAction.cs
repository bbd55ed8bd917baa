/*
 * Calls ExecuteMolon on a wrapped action during its one step and then returns Stopped. Seek does
 * the same when executeOnSeek is true and otherwise only reports Stopped; in both cases it takes
 * no time.
 */
using UnityEngine;

namespace lemon
{
	public class ExecuteMolonAction : Action {

        private Action m_action;
        public bool executeOnSeek = true;

        public ExecuteMolonAction(Action action)
        {
            m_action = action;
            executeOnSeek = true;
        }

        public ExecuteMolonAction(Action action, bool executeOnSeek)
        {
            m_action = action;
            this.executeOnSeek = executeOnSeek;
        }

		protected override ActionStatus Step ()
		{
            m_action.ExecuteMolon();

			return ActionStatus.Stopped;
		}


        public override ActionStatus Seek(float time, out float timeTaken)
        {
            timeTaken = 0;

            if (executeOnSeek)
            {
                return Step();
            }

            return ActionStatus.Stopped;
        }
	}

}
