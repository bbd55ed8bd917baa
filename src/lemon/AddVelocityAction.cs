using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Adds a velocity to what the rigidbody already has, in one step.
	/// </summary>
	public class AddVelocityAction : Action
	{
		public Rigidbody target;
		public Vector3 velocity;

		public AddVelocityAction(Rigidbody target, Vector3 velocity)
		{
			this.target = target;
			this.velocity = velocity;
		}

		protected override ActionStatus Step()
		{
			target.velocity += velocity;
			return ActionStatus.Stopped;
		}

		public override Action GenerateInverse()
		{
			Action newAction = new AddVelocityAction(target, -velocity);
			newAction.CopyAttributes(this);
			return newAction;
		}
	}
}
