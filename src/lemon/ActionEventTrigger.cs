/*
 * Subscribes to an event and runs an action when it fires, after skipping numTimesToExecute
 * firings; with justOnce set, the action runs at most once.
 */
using System;
using UnityEngine;


namespace lemon
{
    public class ActionEventTrigger
    {
        public Action action;

        int m_numExecutions;
        public int numTimesToExecute;

        int m_eventTimeCounter;

        public bool justOnce = true;

        public ActionEventTrigger(Event lemonEvent, Action action)
        {
            this.action = action;

            lemonEvent.Subscribe(new EventDelegate(OnEvent));
        }

        protected void OnEvent(Event gameEvent)
        {
            // With numTimesToExecute at 2, the first and second firings are skipped and the third
            // runs the action.
            if (m_eventTimeCounter >= numTimesToExecute)
            {
                if (!justOnce || m_numExecutions < 1)
                {
                    action.Execute();
                    m_numExecutions++;   
                }
            }

            m_eventTimeCounter++;
        }
    }

}
