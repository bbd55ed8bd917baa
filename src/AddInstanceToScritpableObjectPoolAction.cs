/*
 * Action that, on its first Step, passes one ScriptableObject to its pool's deferred
 * AddInstanceToPool and then reports Stopped.
 */
using UnityEngine;
using lemon;

public class AddInstanceToScritpableObjectPoolAction<T> : Action where T : ScriptableObject 
{
	private InstanceScriptableObjectPoolManager<T> m_pool;
	private T m_objectToAdd;

	public AddInstanceToScritpableObjectPoolAction(InstanceScriptableObjectPoolManager<T> pool, T objectToAdd)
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
