/*
 * A one-step action that writes a transform's position, in local space by default.
 */
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Places the target at a fixed position in a single step, in local or world space.
	/// </summary>
	public class SetPositionAction : Action
	{
		protected Transform m_target;
		public Vector3 position;
		public bool useLocalValues;

		public SetPositionAction(Transform target, Vector3 position) : this(target, position, true) {}

		public SetPositionAction(Transform target, Vector3 position, bool local)
		{
			m_target = target;
			this.position = position;
			useLocalValues = local;
		}

		/// <summary>
		/// Lets one instance be reused for another position or space without allocating a new
		/// action.
		/// </summary>
		public void Set(Vector3 position, bool local)
		{
			this.position = position;
			useLocalValues = local;
		}

		protected override ActionStatus Step()
		{
			// useLocalValues picks localPosition, relative to the parent, over the world position.
			if (useLocalValues)
			{
				m_target.localPosition = position;
			}
			else
			{
				m_target.position = position;
			}
			// Returning Stopped ends the action on its first step.
			return ActionStatus.Stopped;
		}

		public override Action GenerateInverse()
		{
			Action newAction = new SetPositionAction(m_target, position, useLocalValues);
			newAction.CopyAttributes(this);
			return newAction;
		}
	}
}
