/*
 * Non-generic face of the component pools, letting callers such as PoolPreloadManager handle any
 * pool through GameObjects and counts.
 */
using UnityEngine;

public abstract class InstancePoolManagerBase : MonoBehaviour
{
	public PoolPreloadManager.PreloadPriority preloadPriority;
    

    public abstract GameObject GetInstanceObject();

	public abstract int GetNumActiveInstances();

    public abstract void AddInstanceObjectToPool(GameObject gameObject);

	public abstract void AddInstanceObjectToPoolNow(GameObject gameObject);

    public abstract int CreateNewInstancesPreload();
}
