/*
 * Picks one action from a list at start, by the index SwitchCheck returns, and runs it through the
 * wrapping base.
 */
using System.Collections.Generic;
using UnityEngine;

namespace lemon
{
	public abstract class SwitchAction : WrapAction
	{
		List<Action> m_actions;
		Action m_selectedAction;

		protected abstract int SwitchCheck();

		public SwitchAction(List<Action> actions) {
			m_actions = actions;
		}

		protected override void OnStart() {
			m_selectedAction = m_actions[SwitchCheck()];
			if (m_selectedAction != null) {
				SetAction(m_selectedAction);
				base.OnStart();
			}
		}

		protected override ActionStatus Step () {
			// A null list entry skipped SetAction at start, so the switch stops instead of
			// stepping the wrapper.
			if(m_selectedAction == null) {
				return ActionStatus.Stopped;
			}
			return base.Step();
		}
	}
}
