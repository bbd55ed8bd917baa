/*
 * WrapAction runs another action inside itself. It starts that action on start, updates it once
 * per step, and stops it when stopped, lending its own time factor and time mode when the inner
 * action allows overriding. RewindAction wraps an action to run it again at the given factor. If
 * the target was running when the rewind was built, it is first sought back to the time it had
 * reached then.
 */
using UnityEngine;

namespace lemon
{
	public class WrapAction : Action {
		
        public Action action;

        protected TimeMode m_previousActionTimeMode;

        public WrapAction(Action action)
        {
            this.action = action;
        }

        public WrapAction()
        {

        }

        public void SetAction(Action action)
        {
            this.action = action;
        }

		protected override void OnStart ()
		{
            action.Start();
		}

        protected override void OnStop()
        {
            OnFinish();

            if(action != null)
                action.Stop();
        }

		protected override ActionStatus Step ()
		{
            // The inner action's own time settings are saved and put back after the update, so the
            // override lasts only for this one call.
            float timeFactor = action.timeFactor;
            TimeMode timeMode = action.timeMode;

            if (action.timeOptionsCanBeOverriden)
            {
                action.timeFactor = this.timeFactor;
                action.timeMode = this.timeMode;
            }

			ActionStatus ret = action.Update();

			// A paused inner action does not make the wrapper itself report Paused.
			if(ret == ActionStatus.Paused)
			{
				ret = ActionStatus.Started;
			}

            action.timeFactor = timeFactor;
            action.timeMode = timeMode;

			return ret;
		}
		
		public override ActionStatus Seek (float time, out float timeTaken)
		{
            // The wrapper's own time is set to the requested time even when nothing is wrapped.
            m_acccumTime = time;

            if (action == null)
            {
                timeTaken = 0;
                return ActionStatus.Stopped;
            }

            ActionStatus ret = action.Seek(time, out timeTaken);

            m_status = ret;

            if(ret == ActionStatus.Stopped)
            {
                OnFinish();
            }

            return ret;
		}

	}



    /// <summary>
    /// A wrapper action that can be used to re-run the target action starting at a fixed time. 
    /// If the target is ActionInterpolation, then the interpolation will start from the current value. Can be used to revert the changes of choseMolon
    /// </summary>
    public class RewindAction : WrapAction
    {
        public float startTime;
        public bool useCurrrentActionTimeAsStart = true;

        public RewindAction(Action target, float rewindFactor) :
            base(target)
        {
            timeFactor = rewindFactor;

            // If the target is running now, its current time is stored, and OnStart later seeks it
            // back to that time.
            if (target.IsActive())
            {
                useCurrrentActionTimeAsStart = false;
                startTime = target.GetAccumTime();
            }
        }

        protected override void OnStart()
        {
            // The wrapper starts its own clock at the target's current time.
            m_acccumTime = action.GetAccumTime();

            // The seek is skipped when the target is already at startTime.
            if (!useCurrrentActionTimeAsStart && startTime != m_acccumTime)
            {
                float timeTaken;
                action.Seek(startTime, out timeTaken);
            }

            if (action.status == ActionStatus.Paused)
            {
                action.Resume();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnFinish()
        {
            base.OnFinish();
        }

        protected override ActionStatus Step()
        {
            return base.Step();
        }

        public override ActionStatus Seek(float time, out float timeTaken)
        {
            ActionStatus ret = base.Seek(time, out timeTaken);

            return ret;

        }
    }


}
