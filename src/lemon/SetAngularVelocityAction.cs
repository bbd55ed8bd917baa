using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Sets a rigidbody's angular velocity in one step.
	/// </summary>
	public class SetAngularVelocityAction : Action
	{
		public Rigidbody target;
		public Vector3 angularVelocity;

		public SetAngularVelocityAction(Rigidbody target, Vector3 angularVelocity)
		{
			this.target = target;
			this.angularVelocity = angularVelocity;
		}

		protected override ActionStatus Step()
		{
			target.angularVelocity = angularVelocity;
			return ActionStatus.Stopped;
		}
	}
}
