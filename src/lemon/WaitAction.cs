/*
 * Actions that do nothing but stay running. WaitAction stays Started until its accumulated time
 * reaches waitTime, and WaitUntilSatisfyConditionAction until its delegate returns true. Both end
 * early once Abort is called.
 */
using UnityEngine;

namespace lemon
{
	public class WaitAction : Action {

		public float waitTime;

        /// <summary>
        /// Cleared in OnStart, so an Abort called before the action starts is undone and only an
        /// Abort during the run ends it.
        /// </summary>
        bool m_abort;

        public WaitAction()
        {
            waitTime = 0;
        }

        public WaitAction(float time)
        {
            waitTime = time;
        }

        public void Set(float time)
        {
            waitTime = time;
        }

        public void Abort()
        {
            m_abort = true;
        }

        protected override void OnStart()
        {
            m_abort = false;
        }

        protected override ActionStatus Step()
        {
            // A waitTime of 0 or less stops on the first step.
            return (GetAccumTime() >= waitTime || m_abort) ? ActionStatus.Stopped : ActionStatus.Started;
        }

        public override Action GenerateInverse()
        {
            // A wait is its own inverse: the same wait time, with attributes copied.
            Action inverseAction = new WaitAction(waitTime);
            inverseAction.CopyAttributes(this);

            return inverseAction;
        }

        public override ActionStatus Seek(float seekTime, out float timeTaken)
        {
            // Clamp the time so that it does not step past the beginning 
            // of the interpolation at the negative end or the end of the 
            // interpolation at the positive end

            m_acccumTime = Mathf.Clamp(seekTime, 0, waitTime);
            // A seek of 3 into a wait of 2 reports 2 taken and returns Stopped.
            timeTaken = m_acccumTime;

            return m_acccumTime >= waitTime ? ActionStatus.Stopped : ActionStatus.Started;
        }
	}


    public class WaitUntilSatisfyConditionAction : Action 
    {
        public BoolDelegate conditionDelegate;

        bool m_abort;

        public WaitUntilSatisfyConditionAction(BoolDelegate conditionDelegate)
        {
            this.conditionDelegate = conditionDelegate;
        }

        public void Abort()
        {
            m_abort = true;
        }

        protected override void OnStart()
        {
            m_abort = false;
        }

        protected override ActionStatus Step()
        {
            return (conditionDelegate.Invoke() || m_abort) ? ActionStatus.Stopped : ActionStatus.Started;
        }
    }
}
