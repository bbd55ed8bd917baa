/*
 * A one-step action that writes isKinematic on a rigidbody.
 */
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Turns a rigidbody kinematic or dynamic in one step.
	/// </summary>
	public class SetKinematicAction : Action
	{
		public Rigidbody target;
		public bool kinematic;

		public SetKinematicAction(Rigidbody target, bool kinematic)
		{
			this.target = target;
			this.kinematic = kinematic;
		}

		protected override ActionStatus Step()
		{
			target.isKinematic = kinematic;
			// Returning Stopped ends the action after its first step.
			return ActionStatus.Stopped;
		}

		/// <summary>
		/// The inverse applies the opposite flag, not the value the body had before.
		/// </summary>
		public override Action GenerateInverse()
		{
			Action newAction = new SetKinematicAction(target, !kinematic);
			newAction.CopyAttributes(this);
			return newAction;
		}
	}
}
