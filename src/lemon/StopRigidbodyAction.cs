using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Clears a rigidbody's linear and angular velocity in one step. A kinematic body is left as
	/// it is, since its velocity cannot be set.
	/// </summary>
	public class StopRigidbodyAction : Action
	{
		public Rigidbody target;

		public StopRigidbodyAction(Rigidbody target)
		{
			this.target = target;
		}

		protected override ActionStatus Step()
		{
			if (!target.isKinematic)
			{
				target.velocity = Vector3.zero;
				target.angularVelocity = Vector3.zero;
			}
			return ActionStatus.Stopped;
		}
	}
}
