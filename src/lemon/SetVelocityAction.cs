/*
 * A one-step action that writes a rigidbody's velocity.
 */
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Sets a rigidbody's velocity in one step.
	/// </summary>
	public class SetVelocityAction : Action
	{
		public Rigidbody target;
		public Vector3 velocity;

		public SetVelocityAction(Rigidbody target, Vector3 velocity)
		{
			Set(target, velocity);
		}

		/// <summary>
		/// Lets the instance be retargeted and reused without allocating a new action.
		/// </summary>
		public void Set(Rigidbody target, Vector3 velocity)
		{
			this.target = target;
			this.velocity = velocity;
		}

		protected override ActionStatus Step()
		{
			// Overwrites the whole velocity, and returning Stopped ends the action at once.
			target.velocity = velocity;
			return ActionStatus.Stopped;
		}

		public override Action GenerateInverse()
		{
			Action newAction = new SetVelocityAction(target, velocity);
			newAction.CopyAttributes(this);
			return newAction;
		}
	}
}
