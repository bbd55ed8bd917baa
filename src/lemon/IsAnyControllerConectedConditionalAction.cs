/*
 * Supplies a ConditionalAction condition that holds while Rewired counts at least one joystick.
 */
using Rewired;

namespace lemon {
    public class IsAnyControllerConectedConditionalAction : ConditionalAction {
        public IsAnyControllerConectedConditionalAction(Action actionA, Action actionB) : base(actionA, actionB) {}
        protected override bool ConditionCheck()
        {
            // Keyboard and mouse controllers are not counted here.
            return ReInput.controllers.GetControllerCount(ControllerType.Joystick) > 0 ;
        }
    }
}
