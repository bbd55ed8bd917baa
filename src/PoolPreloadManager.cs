using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tops pools up a few instances per frame while generateEnabled is on (loading screens, menus),
/// so instances are not created in bursts during play. Priority pools (those a loaded level will
/// need) go first; then registered pools by preloadPriority, highest first. One pool step per
/// frame.
/// </summary>
public class PoolPreloadManager : MonoBehaviour
{
	public enum PreloadPriority
	{
		None,
		Low,
		Medium,
		High
	}

	public bool generateEnabled;

	private static PoolPreloadManager ms_instance;

	private List<InstancePoolManagerBase> m_pools = new List<InstancePoolManagerBase>();
	private List<InstancePoolManagerBase> m_priorityPools = new List<InstancePoolManagerBase>();

	/// <summary>
	/// Set by Awake; null before any manager has woken.
	/// </summary>
	public static PoolPreloadManager Get()
	{
		return ms_instance;
	}

	void Awake()
	{
		ms_instance = this;
	}

	public void RegisterPool(InstancePoolManagerBase pool)
	{
		if (m_pools.Contains(pool))
			return;
		// Kept sorted by priority, highest first; equal priorities keep their registration order.
		int index = m_pools.FindIndex(p => p.preloadPriority < pool.preloadPriority);
		m_pools.Insert(index < 0 ? m_pools.Count : index, pool);
	}

	public void AddPriorityPool(InstancePoolManagerBase pool)
	{
		if (pool != null && !m_priorityPools.Contains(pool))
			m_priorityPools.Add(pool);
	}

	void Update()
	{
		if (!generateEnabled)
			return;

		// A priority pool leaves the list once it is full (creates nothing more).
		while (m_priorityPools.Count > 0)
		{
			if (m_priorityPools[0] != null && m_priorityPools[0].CreateNewInstancesPreload() > 0)
				return;
			m_priorityPools.RemoveAt(0);
		}

		for (int i = 0; i < m_pools.Count; ++i)
		{
			if (m_pools[i] != null && m_pools[i].CreateNewInstancesPreload() > 0)
				return;
		}
	}
}
