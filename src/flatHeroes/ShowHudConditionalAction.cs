/*
 * Gives ConditionalAction a condition read from Game.Get().showHud, and passes the given actions
 * unchanged to the base constructor.
 */
using UnityEngine;
using lemon;

namespace flatHeroes {

	public class ShowHudConditionalAction : ConditionalAction {
		/// <summary>
		/// With only one action given, the second action slot is filled with Action.dummy.
		/// </summary>
		public ShowHudConditionalAction(Action actionA) : base(actionA, Action.dummy) {}
		public ShowHudConditionalAction(Action actionA, Action actionB) : base(actionA, actionB) {}

		protected override bool ConditionCheck() {
			return Game.Get().showHud;
		}
	}
}
