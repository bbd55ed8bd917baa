using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Sets only the x of the target's position in one step; y and z are kept as they are.
	/// </summary>
	public class SetPositionXAction : Action
	{
		private Transform m_target;
		public float x;
		public bool useLocalValues;

		public SetPositionXAction(Transform target, float x, bool local)
		{
			m_target = target;
			this.x = x;
			useLocalValues = local;
		}

		protected override ActionStatus Step()
		{
			if (useLocalValues)
			{
				Vector3 p = m_target.localPosition;
				m_target.localPosition = new Vector3(x, p.y, p.z);
			}
			else
			{
				Vector3 p = m_target.position;
				m_target.position = new Vector3(x, p.y, p.z);
			}
			return ActionStatus.Stopped;
		}

		public override Action GenerateInverse()
		{
			Action newAction = new SetPositionXAction(m_target, x, useLocalValues);
			newAction.CopyAttributes(this);
			return newAction;
		}
	}
}
