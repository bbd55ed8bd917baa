/*
 * Gives ConditionalAction a condition read from GameMode.current.automaticRespawn, and passes both
 * actions unchanged to the base constructor.
 */
using UnityEngine;
using lemon;

namespace flatHeroes {

	public class IsSpawnableModeConditinalAction : ConditionalAction {
		public IsSpawnableModeConditinalAction(Action actionA, Action actionB) : base(actionA, actionB) {}

		protected override bool ConditionCheck() {
			return GameMode.current.automaticRespawn;
		}
	}
}
