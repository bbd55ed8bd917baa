/*
 * Gives ConditionalAction a condition read from Game.Get().quickStart, and passes both actions
 * unchanged to the base constructor.
 */
using UnityEngine;
using lemon;

namespace flatHeroes {

	public class QuickStartConditionalAction : ConditionalAction {
		public QuickStartConditionalAction(Action actionA, Action actionB) : base(actionA, actionB) {}

		protected override bool ConditionCheck() {
			return Game.Get().quickStart;
		}
	}
}
