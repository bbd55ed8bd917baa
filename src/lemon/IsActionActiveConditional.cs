/*
 * A ConditionalAction whose condition is whether another action is active, read from its isActive
 * property. actionA and actionB are passed to the base.
 */
using UnityEngine;

namespace lemon
{
    public class IsActionActiveConditional : ConditionalAction
    {
        Action m_actionToCheck;

        public IsActionActiveConditional(Action actionToCheck, Action actionA, Action actionB) : base(actionA, actionB)
        {
            m_actionToCheck = actionToCheck;
        }

        protected override bool ConditionCheck()
        {
            return m_actionToCheck.isActive;
        }
    }
}
