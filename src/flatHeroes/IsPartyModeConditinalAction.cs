/*
 * Gives ConditionalAction a condition that never depends on game state, and passes both actions
 * unchanged to the base.
 */
using UnityEngine;
using lemon;

namespace flatHeroes {

	public class IsPartyModeConditinalAction : ConditionalAction {
		public IsPartyModeConditinalAction(Action actionA, Action actionB) : base(actionA, actionB) {}

		protected override bool ConditionCheck() {
			// Constant result: the check always reports false.
			return false;
		}
	}
}
