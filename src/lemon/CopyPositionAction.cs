/*
 * Copies one transform's position onto another, plus a fixed offset, in a single Step that reports
 * Stopped. The local flag decides whether both positions are read and written in parent space or
 * in world space.
 */
using System;
using UnityEngine;

namespace lemon
{
    /// Скопирует положение с другого объекта
    [Serializable]
	public class CopyPositionAction : Action
	{
		public Transform target;
		public Transform copyFrom;
		/// <summary>
		/// Added after the copied position. No constructor or Set assigns it, so it stays zero
		/// unless it is set directly.
		/// </summary>
		public Vector3 offset;
		public bool local;
		
		public CopyPositionAction (Transform target, Transform copyFrom, bool local = false)
		{
			Set (target, copyFrom, local);
		}
		
        // ---------------------------------------------------

		public void Set (Transform target, Transform copyFrom, bool local)
		{
			this.target = target;
			this.copyFrom = copyFrom;
			this.local = local;
		}
		
        // ---------------------------------------------------

		public void Set (Transform copyFrom, bool local = false)
		{
			this.copyFrom = copyFrom;
			this.local = local;
		}
		
        // ---------------------------------------------------

		protected override ActionStatus Step ()
		{
			if (local) {
				target.localPosition = copyFrom.localPosition + offset;
			} else {
				target.position = copyFrom.position + offset;
			}
			return ActionStatus.Stopped;
		}
	
	}

}
