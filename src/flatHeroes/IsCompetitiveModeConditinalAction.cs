/*
 * Gives ConditionalAction a condition read from GameMode.current.isCompetitive, and passes both
 * actions unchanged to the base constructor.
 */
using UnityEngine;
using lemon;

namespace flatHeroes {

	public class IsCompetitiveModeConditinalAction : ConditionalAction {
		public IsCompetitiveModeConditinalAction(Action actionA, Action actionB) : base(actionA, actionB) {}

		protected override bool ConditionCheck() {
			return GameMode.current.isCompetitive;
		}
	}
}
