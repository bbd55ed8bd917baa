using UnityEngine;
using System;
using System.Linq;

namespace lemon {
	/// <summary>
	/// Running equals Started, so both names mean the same status value.
	/// </summary>
	public enum ActionStatus
	{
		Started,
		Running = Started,
		Finished,
		Stopped,
		Paused
	};
		
	
	
	[Serializable]
	public class Action
	{
		protected ActionStatus m_status;
		protected float m_deltaTime;
		
		float m_delayTime;
		protected float m_acccumTime;
		protected static float m_seekStep = (1f / 20f);
		protected ActionStatus m_statusPreviusPaused;
		
		public string name
		{
			get { return string.Empty;}
			set { }
		}
		
		public TimeMode timeMode;
		
		public bool couldBeDuplicated;
		
		public static Action dummy = new WaitAction(0);
		
		public float timeFactor = 1f;

	    public bool timeOptionsCanBeOverriden = true;
	    
		protected Action()
		{
			m_status = ActionStatus.Stopped;
			m_statusPreviusPaused = m_status;
			m_delayTime = 0;
			m_acccumTime = 0;
		}
		
		
		public ActionStatus status
		{
			get {return m_status;}
		}
		
		public float accumTime
		{
			get {return m_acccumTime;}
		}
		
		/// <summary>
		/// A pause taken while stopped still counts as inactive.
		/// </summary>
		public bool isActive
		{
			get {return m_status != ActionStatus.Stopped &&
                        !(m_status == ActionStatus.Paused && m_statusPreviusPaused == ActionStatus.Stopped);}
		}
		
		public void Execute()
		{	
			ActionTaskManager.Get().ExecuteAction(this);
		}
		
		public void ExecuteNow()
		{
			ActionTaskManager.Get().ExecuteActionNow(this);
		}

        /// <summary>
        /// If the action is not active, it executes it,
        /// otherwise, just restart the action. 
        /// It can be used by graphic popups, for maintaining a graphic entry
        /// but just resetting it.
        /// </summary>
        public void ExecuteMolon()
        {
            // An active action is restarted in place instead of being queued a second time.
            if(!IsActive())
            {
                ActionTaskManager.Get().ExecuteAction(this);
            }
            else
            {
                Start();
            }
        }
		
		/* MANAGER SIDE */
		public void Start()
		{
			m_status = ActionStatus.Started;
			m_statusPreviusPaused = m_status;
			m_acccumTime = 0;
			OnStart();
		}
		
		public void Stop()
		{
			if(m_status != ActionStatus.Stopped)
			{
				OnStop();
			}
			m_status = ActionStatus.Stopped;
			m_statusPreviusPaused = m_status;
		}
		
		public void Pause()
		{
			// A second Pause keeps the status from before the first, so Resume goes back to it and
			// not to Paused.
			if(m_status != ActionStatus.Paused)
			{	m_statusPreviusPaused = m_status;
			}
			
			m_status = ActionStatus.Paused;
		}
		
		public void Resume()
		{
			m_status = m_statusPreviusPaused;
		}
		
		public void Reset()
		{
			m_status = ActionStatus.Stopped;
			m_statusPreviusPaused = m_status;
			m_acccumTime = 0;
		}
		
		public bool IsActive()
		{
			return m_status != ActionStatus.Stopped &&
                   !(m_status == ActionStatus.Paused && m_statusPreviusPaused == ActionStatus.Stopped);
		}
		
		public ActionStatus Status()
		{
			return m_status;
		}
		
		public float GetAccumTime()
		{
			return m_acccumTime;
		}

		public virtual void SetAccumTime(float time)
		{
			m_acccumTime = time;
		}
		
		protected float GetActiveTime()
		{
			// Negative while the action is still inside its delay.
			return m_acccumTime - m_delayTime;
		}
		
		public void SetDelay(float delayTime)
		{
			m_delayTime = delayTime;
		}
		
		public float GetDelay()
		{
			return m_delayTime;
		}
		
		public bool IsDelayed()
		{
			return (m_acccumTime < m_delayTime) && IsActive();
		}
		
		/* EXECUTION SIDE */
		protected virtual ActionStatus Step()				{ return ActionStatus.Stopped;}
		protected virtual void OnStart()					{}
		protected virtual void OnStop()						{}
		protected virtual void OnFinish()			         { Reset();}
		
		public ActionStatus Update()
		{
			if(m_status != ActionStatus.Paused)
			{
				float tmDelta = TimeManager.Get().GetDeltaTime(timeMode);
				m_deltaTime = tmDelta * timeFactor;

                float m_previousAccumTime = m_acccumTime;
				m_acccumTime += m_deltaTime;
				
                // This will work for positive values of m_deltaTime
                if (m_deltaTime > 0)
                {
                    if (m_status == ActionStatus.Started && m_acccumTime >= m_delayTime)
                    {
                        // The action will be running from now on
                        m_status = Step();

                        if (m_status == ActionStatus.Stopped)
                        {
                            OnFinish();
                            m_statusPreviusPaused = ActionStatus.Stopped;
                        }
                    }
                }
                // Backward execution
                else if (m_deltaTime < 0f)
                {
                    if (m_status == ActionStatus.Started)
                    {   
                        // the first time that the action is executed, it starts
                        // executing the 'step' from the end to the beginning.
                        float timeTaken;
                        float timeSeeked = m_acccumTime;
                        // Time is put back before seeking, because Seek restarts the action when
                        // the target is earlier than the accumulated time.
                        m_acccumTime = m_previousAccumTime;

                        m_status = Seek(timeSeeked, out timeTaken);
                    }
                }
			}
			
			return Status();
		}
		
		public void CopyAttributes(Action other)
		{
			timeMode = other.timeMode;
			timeFactor = other.timeFactor;
		}
		
		public virtual ActionStatus Seek(float time, out float timeTaken)
		{
			float timeFactorCache = timeFactor;
			// Seeking runs at the unscaled factor, which is restored before it returns.
			timeFactor = 1f;
			timeTaken = 0;
			bool wasPaused = m_status == ActionStatus.Paused;
			if(m_status == ActionStatus.Stopped || m_statusPreviusPaused == ActionStatus.Stopped ||
                time < m_acccumTime)
			{
				Start();
			}
			
			// Remember -> x	Is the position on the tree (always incremental).
			
			if (time < 0f)
			{	// parallel case. the m_status is changed in the Step method.
				
				OnStart(); // <- it "says" to the subactions that the parallel has been restarted.
				Reset();
				timeFactor = timeFactorCache;
				if(wasPaused)
				{
					Pause();
				}
				
				return m_status;
			}
			
			// The upper bound is time itself, so this only clamps negatives to zero.
			time = Mathf.Clamp(time,0, time); // <- restricting the execution (so that we can't pass over, neither backward).
					
			float originalTime = time;
					
			//			1)	x (original x)	->				A 	delay 			|	B
			//			2)	x (original x)	->				A	delay |			B
			//			3)	x (original x)	->				A					|	B	(delay)
			//			4,5)x (original x)	->				A									|	B
			//						- With the delay the time X starts executing in the B state. 
			//						- Without the delay the time X starts executing in the state A.
			
			
			//	CASE 1)	-> NO DELAY AT ALL
			//	(takes the CASE 1, execute B step and return).
			//		x (original x)->	A |		B		*	=>	A |	B	(done)

			//	CASE 2)	-> THERE IS DELAY
			if(time > GetDelay())
			{	// The top node has delay !!!
				time -= m_acccumTime;

				m_deltaTime = m_seekStep;
				
				// Steps go in fixed 1/20 s slices so stateful steps see the same deltas as in
				// play; the remainder is stepped once at the end.
				while (time > m_deltaTime)
				{	// Taking small steps, so that we can get a better penalty (state machines issues, ...).
					
					m_status = Step();
					
					if(m_status != ActionStatus.Running)
					{	// With this, time NEVER goes over the end of this node.
						// On finishing, the time moves on one fixed step and the loop stops, so
						// the action never goes past its own end.
						m_deltaTime = Time.fixedDeltaTime;
						m_acccumTime += m_deltaTime;
						time -= m_deltaTime;
						break;
					}
					else
					{	
						m_acccumTime += m_deltaTime;
						time -= m_deltaTime;
					}
					
				}

				if (m_status == ActionStatus.Running)
				{	// step the left time !!
					m_deltaTime = time;
					m_acccumTime = originalTime;
					m_status = Step();
				}
			}
			
			// We don't have delay, we just take the whole step.
			else
			{
				m_acccumTime = originalTime;
			}
			
			timeTaken = m_acccumTime;
			if (m_status == ActionStatus.Stopped)
			{
				OnFinish();
				m_statusPreviusPaused = ActionStatus.Stopped;
			}
			
			if(wasPaused)
			{
				Pause();
			}
			timeFactor = timeFactorCache;
			return m_status;
		}

		/// <summary>
		/// Set an action at complete it's fulfillement.
		/// </summary>
		/// <returns>The complete.</returns>
		public virtual void SetComplete()
		{
			if(m_status != ActionStatus.Running)
			{	
				Start();
			}

			m_deltaTime = m_seekStep;
			// Loops until Step returns Stopped; a Step that never stops never returns.
			while(m_status != ActionStatus.Stopped)
			{	m_acccumTime += m_deltaTime;
				m_status = Step();
			}
			
			OnFinish();
		}

		/// <summary>
		/// The base returns null and logs an error, so subclasses that are duplicated must override
		/// it.
		/// </summary>
		public virtual Action Clone() 
		{ 
			Debug.LogError("lemon:  " + this.GetType() + " clone has not been implemented"); 
			return null; 
		}

		public virtual Action GenerateInverse()
		{
			Debug.LogError("Lemon:  " + this.GetType() + " is not invertible action");
			return null;
		}
	}
	
	
}
