/*
 * Action that, on its first Step, returns one component to its pool's deferred queue and then
 * reports Stopped.
 */
using UnityEngine;
using lemon;

public class AddInstanceToPoolAction<T> : Action where T : UnityEngine.Component 
{
	private InstancePoolManager<T> m_pool;
	private T m_objectToAdd;

	public AddInstanceToPoolAction(InstancePoolManager<T> pool, T objectToAdd)
	{
		m_pool = pool;
		m_objectToAdd = objectToAdd;
	}

	protected override ActionStatus Step ()
	{
		m_pool.AddInstanceToPool(m_objectToAdd);

		return ActionStatus.Stopped;
	}
}
