/*
 * Sets a random z rotation. Each OnStart draws an angle between min and max, rounds it down to a
 * multiple of step and stores the result in m_rotation, so each start picks a fresh angle.
 */
using UnityEngine;

namespace lemon
{
    /// Повернет объект по оси Z на случайный угол с шагом step относительно min и max
    [System.Serializable]
	public class SetRandomZRotationAction : SetRotationAction
	{
		public float min;
		public float step = 0.01f;
		public float max = 360.0f;

		public SetRandomZRotationAction(Transform target, bool local) : base(target, Quaternion.identity, local) {}

		public SetRandomZRotationAction(Transform target, float step, bool local) : base(target, Quaternion.identity, local)
		{
			this.step = step;
		}

        // ---------------------------------------------------

		protected override void OnStart()
		{
			float rz = Random.Range(min, max);
			// For example, 97.347 with step 15 gives floor(6.49)*15 = 90; with the default step of
			// 0.01 it gives 97.34.
			rz = Mathf.Floor(rz / step) * step;
			m_rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, rz));
		}

        // ---------------------------------------------------

        public override Action GenerateInverse()
        {
            // The inverse draws its own angle from the same range and step.
            SetRandomZRotationAction newAction = new SetRandomZRotationAction(m_target, step, m_local);
            newAction.step = step;
            newAction.min = min;
            newAction.max = max;
            newAction.CopyAttributes(this);
            return newAction;
        }
	}
}
