/*
 * Non-generic face of the ScriptableObject pools, so code that does not know the type can get,
 * return and preload instances.
 */
using UnityEngine;

public abstract class InstanceScriptableObjectPoolManagerBase : MonoBehaviour
{
	public PoolPreloadManager.PreloadPriority preloadPriority;
    

    public abstract ScriptableObject GetInstanceScriptableObject();

	public abstract int GetNumActiveInstances();

    public abstract void AddInstanceScriptableObjectToPool(ScriptableObject gameObject);

	public abstract void AddInstanceScriptableObjectToPoolNow(ScriptableObject gameObject);

    public abstract int CreateNewInstancesPreload();
}
