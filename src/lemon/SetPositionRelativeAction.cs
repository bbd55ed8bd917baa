using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Moves the target by an offset from wherever it is when the action runs, in one step.
	/// </summary>
	public class SetPositionRelativeAction : Action
	{
		private Transform m_target;
		public Vector3 offset;
		public bool useLocalValues;

		public SetPositionRelativeAction(Transform target, Vector3 offset)
		{
			m_target = target;
			this.offset = offset;
			useLocalValues = true;
		}

		protected override ActionStatus Step()
		{
			if (useLocalValues)
			{
				m_target.localPosition += offset;
			}
			else
			{
				m_target.position += offset;
			}
			return ActionStatus.Stopped;
		}

		public override Action GenerateInverse()
		{
			// Undoing a relative move is the opposite move.
			SetPositionRelativeAction newAction = new SetPositionRelativeAction(m_target, -offset);
			newAction.useLocalValues = useLocalValues;
			newAction.CopyAttributes(this);
			return newAction;
		}
	}
}
