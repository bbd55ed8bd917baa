/*
 * Gives ConditionalAction a condition read from GameMode.current.lateMoveInPlayers, and passes
 * both actions straight to the base constructor.
 */
using UnityEngine;
using lemon;

namespace flatHeroes {
	public class IsLatePlatyersSpawnModeConditinalAction : ConditionalAction {
		public IsLatePlatyersSpawnModeConditinalAction(Action actionA, Action actionB) : base(actionA, actionB) {}
		protected override bool ConditionCheck() {
			return GameMode.current.lateMoveInPlayers;
		}

		/// <summary>
		/// Overridden so that the inverse of this action is always Action.dummy.
		/// </summary>
		public override Action GenerateInverse() {
			return Action.dummy;
		}
	}
}
