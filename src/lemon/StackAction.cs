using System.Collections.Generic;

namespace lemon
{
	/// <summary>
	/// Runs its actions one after another in the order they were added; actions may be added
	/// while it runs and start when reached. A finished action is taken out, except the first
	/// persitenceActions ones, which stay and run again on every start.
	/// </summary>
	public class StackAction : Action
	{
		public int persitenceActions;

		private List<Action> m_actions = new List<Action>();
		private int m_current;

		public void Add(Action action)
		{
			m_actions.Add(action);
		}

		public void Clear()
		{
			if (IsActive() && m_current < m_actions.Count && m_actions[m_current].isActive)
				m_actions[m_current].Stop();
			m_actions.Clear();
			m_current = 0;
		}

		public int Count()
		{
			return m_actions.Count;
		}

		protected override void OnStart()
		{
			m_current = 0;
			if (m_actions.Count > 0)
				m_actions[0].Start();
		}

		protected override void OnStop()
		{
			if (m_current < m_actions.Count && m_actions[m_current].isActive)
				m_actions[m_current].Stop();
		}

		/// <summary>
		/// One action advances per update, with this action's time factor and mode, as in
		/// ActionList.
		/// </summary>
		protected override ActionStatus Step()
		{
			if (m_current >= m_actions.Count)
				return ActionStatus.Stopped;

			Action current = m_actions[m_current];
			if (!current.isActive)
				current.Start();

			float factorBk = current.timeFactor;
			TimeMode timeModeBk = current.timeMode;
			if (current.timeOptionsCanBeOverriden)
			{
				current.timeFactor *= timeFactor;
				current.timeMode = timeMode;
			}
			ActionStatus status = current.Update();
			current.timeFactor = factorBk;
			current.timeMode = timeModeBk;

			if (status != ActionStatus.Stopped)
				return ActionStatus.Running;

			if (m_current < persitenceActions)
				++m_current;
			else
				m_actions.RemoveAt(m_current);

			return m_current < m_actions.Count ? ActionStatus.Running : ActionStatus.Stopped;
		}
	}
}
