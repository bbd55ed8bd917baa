/*
 * Gives ConditionalAction a condition read from Game.Get().quickStart, and passes both actions
 * unchanged to the base constructor.
 */
using UnityEngine;
using lemon;

namespace flatHeroes {

	public class IsQuickGameStartConditinalAction : ConditionalAction {
		public IsQuickGameStartConditinalAction(Action actionA, Action actionB) : base(actionA, actionB) {}
		protected override bool ConditionCheck() {
			return Game.Get().quickStart;
		}

		/// <summary>
		/// Overridden so that the inverse of this action is always Action.dummy.
		/// </summary>
		public override Action GenerateInverse() {
			return Action.dummy;
		}
	}
}
