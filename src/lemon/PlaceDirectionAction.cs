using System.Collections.Generic;
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Places a list of objects in a row in one step: the first at startPosition and each next
	/// one spaceBetweenObjects further along placeDirection, in world space. The list is held, not
	/// copied, so the placement follows later adds and removes.
	/// </summary>
	public class PlaceDirectionAction<T> : Action where T : Component
	{
		public Vector3 startPosition;
		public Vector3 placeDirection;
		public float spaceBetweenObjects;

		private List<T> m_objects;

		public PlaceDirectionAction(List<T> objects)
		{
			m_objects = objects;
		}

		protected override ActionStatus Step()
		{
			Vector3 dir = placeDirection.normalized;
			for (int i = 0; i < m_objects.Count; ++i)
			{
				m_objects[i].transform.position = startPosition + dir * (spaceBetweenObjects * i);
			}
			return ActionStatus.Stopped;
		}
	}
}
