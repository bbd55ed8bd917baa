/*
 * Defines an action holding an optional text whose every step reports Stopped, ending it at once.
 */
using UnityEngine;

namespace lemon
{
	public class DebugLogAction : Action
	{
		private string text;

		public DebugLogAction() : base() {
		}

		public DebugLogAction(string text) : base() {
			this.text = text;
		}

		protected override ActionStatus Step ()
		{
			return ActionStatus.Stopped;
		}
	}
}
