/*
 * Holds one-step actions that set a transform's localScale: either the whole vector, or a single
 * axis while keeping the other two live components. Each Step writes once and reports Stopped.
 * Each GenerateInverse returns a copy with the same target and value, carrying shared attributes
 * over with CopyAttributes.
 */
using UnityEngine;

#pragma warning disable 0618

namespace lemon
{
    /// Сделает и оставит трансформацию масштаб неизменной
	[System.Serializable]
	public class SetScaleAction : Action
	{
		/// <summary>
		/// Private, so the target changes only through Set or the constructors.
		/// </summary>
		private Transform m_target;
		public Vector3 scale;

		public SetScaleAction (Transform target, Vector3 scale)
		{
			Set (target, scale);
		}

		/// <summary>
		/// A float becomes a uniform scale, so 2 gives (2,2,2).
		/// </summary>
		public SetScaleAction (Transform target, float scale)
		{
			Set (target, Vector3.one * scale);
		}

        // ---------------------------------------------------

		public void Set (Transform target, Vector3 scale)
		{
			m_target = target;
			this.scale = scale;
		}

		protected override ActionStatus Step ()
		{
            m_target.localScale = scale;
			return ActionStatus.Stopped;
		}

		public override Action GenerateInverse ()
		{
			// The inverse sets the same scale, so it does not restore the earlier one.
			Action newAction = new SetScaleAction (m_target, scale);
			newAction.CopyAttributes (this);
			return newAction;
		}
	}
	
    /// Сделает и оставит трансформацию x масштаб неизменной
    [System.Serializable]
    public class SetScaleXAction : Action
    {
        public Transform target;
        public float scaleX;

        public SetScaleXAction(Transform target, float scaleX)
        {
            this.target = target;
            this.scaleX = scaleX;
        }

        // ---------------------------------------------------

        protected override ActionStatus Step()
        {
            // Reads the current scale so that y and z are kept; for example, (1,2,3) with scaleX 5
            // becomes (5,2,3).
            Vector3 scale = target.localScale;
            target.localScale = new Vector3(scaleX, scale.y, scale.z);
            return ActionStatus.Stopped;
        }

        public override Action GenerateInverse()
        {
            Action newAction = new SetScaleXAction(target, scaleX);
            newAction.CopyAttributes(this);
            return newAction;
        }
    }

    /// Сделает и оставит трансформацию y масштаб неизменной
	[System.Serializable]
	public class SetScaleYAction : Action
	{
		public Transform target;
		public float scaleY;
		
		public SetScaleYAction (Transform target, float scaleY)
		{
			this.target = target;
			this.scaleY = scaleY;
		}
	
        // ---------------------------------------------------

		protected override ActionStatus Step ()
		{
			// For example, (1,2,3) with scaleY 5 becomes (1,5,3).
			Vector3 scale = target.localScale;
			target.localScale = new Vector3 (scale.x, scaleY, scale.z);
			return ActionStatus.Stopped;
		}

		public override Action GenerateInverse ()
		{
			Action newAction = new SetScaleYAction (target, scaleY);
			newAction.CopyAttributes (this);
			return newAction;
		}
	}
	
    /// Сделает и оставит трансформацию z масштаб неизменной
	[System.Serializable]
	public class SetScaleZAction : Action
	{
		public Transform target;
		public float scaleZ;
		
		public SetScaleZAction (Transform target, float scaleZ)
		{
			this.target = target;
			this.scaleZ = scaleZ;
		}

        // ---------------------------------------------------

		protected override ActionStatus Step ()
		{
			// For example, (1,2,3) with scaleZ 5 becomes (1,2,5).
			Vector3 scale = target.localScale;
			target.localScale = new Vector3 (scale.x, scale.y, scaleZ);
			return ActionStatus.Stopped;
		}

		public override Action GenerateInverse ()
		{
			Action newAction = new SetScaleZAction (target, scaleZ);
			newAction.CopyAttributes (this);
			return newAction;
		}
	}
}
