/*
 * A one-step action that writes a transform's rotation, in local space unless the flag asks for
 * world space. The euler-angle constructors convert with Quaternion.Euler.
 */
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Sets the target's rotation in one step, from a quaternion or from euler angles.
	/// </summary>
	[System.Serializable]
	public class SetRotationAction : Action
	{
		protected Transform m_target;
		protected Quaternion m_rotation;
		protected bool m_local;

		/// <summary>
		/// Without the flag, the rotation is applied in local space.
		/// </summary>
		public SetRotationAction(Transform target, Quaternion rotation) : this(target, rotation, true) {}

		public SetRotationAction(Transform target, Quaternion rotation, bool local)
		{
			m_target = target;
			m_rotation = rotation;
			m_local = local;
		}

		public SetRotationAction(Transform target, Vector3 eulerAngles) : this(target, Quaternion.Euler(eulerAngles), true) {}

		public SetRotationAction(Transform target, Vector3 eulerAngles, bool local) : this(target, Quaternion.Euler(eulerAngles), local) {}

		protected override ActionStatus Step()
		{
			// m_local chooses localRotation, relative to the parent, over the world rotation.
			// Returning Stopped ends the action after this step.
			if (m_local)
			{
				m_target.localRotation = m_rotation;
			}
			else
			{
				m_target.rotation = m_rotation;
			}
			return ActionStatus.Stopped;
		}

		public override Action GenerateInverse()
		{
			Action newAction = new SetRotationAction(m_target, m_rotation, m_local);
			newAction.CopyAttributes(this);
			return newAction;
		}
	}
}
