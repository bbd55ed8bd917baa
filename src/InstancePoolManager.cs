/// <summary>
/// INSTANCE POOL MANAGER
/// Precarga objetos evitando picos, y los agrega a un stack de inactivos. Si es que ya no hay instancias para usar en el stack de inactivos, se crean nuevas.
/// Al agregarlos al stack de inactivos los desactivo y los llamo
/// Al sacarlo del stack los prendo, y si es que no hay se agregan nuevos
/// El agregado diferido de objetos al stack se realiza durante el LateUpdate
/// </summary>
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using lemon;

/// <summary>
/// GetInstance pops from the inactive stack and lists the object as active; AddInstanceToPool hides
/// it at once but only makes it reusable in LateUpdate.
/// </summary>
public class InstancePoolManager<T> : InstancePoolManagerBase where T : UnityEngine.Component 
{	
	public Stack<T> m_instancesInactive;
	
	protected List<T> m_instancesActive;
	protected List<T> m_instancesToRemove;
	
	/// <summary>
	/// Generic statics exist once per closed type, so all pools of the same T share this slot and
	/// the last one constructed wins.
	/// </summary>
	static InstancePoolManager<T> ms_instance;
	
	public T m_prefab;
	public int allocationSteps = 8;
	public int preloadStepNumber = 4;
	public int optimalNumber = 128;

	public int numInstancesToPregenerate;
	public bool pregenerate;
	public bool clearPregeneratedInstances;
	public T[] pregeneratedInstaces;

	/// <summary>
	/// Field initializers run before this body, so InitArrays sizes the collections with the
	/// default optimalNumber, 128.
	/// </summary>
	protected InstancePoolManager()
	{
		InitArrays();

		ms_instance = this;
	}
	
	void Start()
	{
		Init();
	}
	
	public static InstancePoolManager<T> Get()
	{
		return ms_instance;
	}
	
	/// <summary>
	/// The null guard keeps the existing collections on a second call.
	/// </summary>
	protected void InitArrays()
	{
		if( m_instancesActive == null)
		{
			m_instancesInactive = new Stack<T>( optimalNumber );
			
			m_instancesActive = new List<T>(optimalNumber);
			m_instancesToRemove = new List<T>(optimalNumber);
		}
	}
	
	protected virtual void Init()
	{
		if(preloadPriority != PoolPreloadManager.PreloadPriority.None)
		   PoolPreloadManager.Get().RegisterPool( this );

		StartCoroutine(PreparePregeneratedInstances());
	}

	IEnumerator PreparePregeneratedInstances()
	{
		int pregeneratedInstancesLength = pregeneratedInstaces.Length;

		// Waits 3 s plus 0.2 s per instance (for ten instances, 3 + 2 = 5 s), then restores one
		// instance per frame.
		yield return new WaitForSeconds(3 + pregeneratedInstancesLength * .2f);

		if (pregeneratedInstaces != null && pregeneratedInstancesLength > 0)
		{
			int numPregeneratedInstances = pregeneratedInstancesLength;
			for (int i = 0; i < numPregeneratedInstances; i++)
			{
				yield return null;
				T instance = pregeneratedInstaces[i];
				instance.gameObject.SetActive(true);
				BeforeDeactivate(instance);
				instance.gameObject.SetActive(false);
				
				m_instancesInactive.Push(instance);
			}
		}
	}

	protected virtual void InitObject( T newObject )
	{}
	
	protected virtual void BeforeDeactivate( T obj )
	{}
	
	protected virtual void BeforeActivate( T obj )
	{}
	
	protected virtual void AfterActivate( T obj )
	{}
	
	private void CreateNewInstances()
	{
		CreateNewInstances(allocationSteps);
	}
	
	public override int CreateNewInstancesPreload()
	{
		int steps = preloadStepNumber;
		// Tops up toward optimalNumber: with 4 steps, 128 optimal and 126 inactive, min(4, 2) = 2
		// are made; 130 inactive gives -2, which is clamped to 0.
		int numCreated = Mathf.Min(steps, optimalNumber - m_instancesInactive.Count );
		numCreated = Mathf.Max(numCreated, 0);
		
		CreateNewInstances( numCreated );
		
		return numCreated;
	}
	
	private void CreateNewInstances(int numInstances)
	{
		for(int cnt = 0 ; cnt < numInstances ; ++cnt )
		{
			T newInstance = (T)Instantiate(m_prefab);
			newInstance.transform.parent = this.transform;
			InitObject(newInstance);
			// New instances were never handed out, so the active list is left alone.
			AddInstanceToPoolNow(newInstance, false);
		}
	}
	
	public T GetInstance()
	{
		// An empty stack first grows by allocationSteps, 8 by default.
		if( m_instancesInactive.Count == 0)
			CreateNewInstances();
		
		T instance = m_instancesInactive.Pop();
		// BeforeActivate runs while the object is still inactive, and AfterActivate runs once it
		// is active.
		m_instancesActive.Add(instance);
		
		BeforeActivate(instance);
		instance.gameObject.SetActive(true);
		AfterActivate(instance);
		
		return instance;
	}

	public override GameObject GetInstanceObject()
	{
		return GetInstance().gameObject;
	}

	public override void AddInstanceObjectToPool (GameObject gameObject)
	{
		AddInstanceToPool (gameObject.GetComponent<T> ());
	}


	public override void AddInstanceObjectToPoolNow (GameObject gameObject)
	{
		AddInstanceToPoolNow (gameObject.GetComponent<T> ());
	}

	/// <summary>
	/// Deferred: the object waits in m_instancesToRemove, so GetInstance cannot return it before
	/// LateUpdate. Nothing checks for duplicates; adding the same object twice pushes it twice.
	/// </summary>
	public void AddInstanceToPool( T obj )
	{
		BeforeDeactivate(obj);
		obj.gameObject.SetActive(false);
		m_instancesToRemove.Add( obj );
	}
	
	private void AddInstanceToPoolNow( T obj )
	{
		AddInstanceToPoolNow(obj, true);
	}
	
	private void AddInstanceToPoolNow( T obj, bool removeFromActiveList)
	{
		BeforeDeactivate(obj);
		obj.gameObject.SetActive(false);
		m_instancesInactive.Push(obj);
		if( removeFromActiveList )
			m_instancesActive.Remove(obj);
		
	}

	public void LateUpdate(  )
	{
		RemoveInstancesToRemove();
	}

	/// <summary>
	/// Triggered from OnDrawGizmos: rebuilds the pool and snapshots the stack, top first, into
	/// pregeneratedInstaces for the Start coroutine to read.
	/// </summary>
	void PregenerateInstances()
	{
		pregenerate = false;

		ClearPregeneratedInstances();
		CreateNewInstances(numInstancesToPregenerate);

		pregeneratedInstaces = m_instancesInactive.ToArray();
	}

	/// <summary>
	/// Destroys only the instances on the inactive stack, then empties all collections and the
	/// snapshot array.
	/// </summary>
	void ClearPregeneratedInstances()
	{
		clearPregeneratedInstances = false;

		if (m_instancesInactive != null)
		{
			foreach (T instance in m_instancesInactive)
			{
				DestroyImmediate(instance.gameObject);
			}
		}

		InitArrays();
		m_instancesInactive.Clear();
		m_instancesActive.Clear();
		m_instancesToRemove.Clear();

		pregeneratedInstaces = m_instancesInactive.ToArray();
	}

	/// <summary>
	/// Each flag acts as an Inspector button and is reset by the method it triggers.
	/// </summary>
	void OnDrawGizmos()
	{
		if(pregenerate)
		{
			PregenerateInstances();
		}
		if (clearPregeneratedInstances)
		{
			ClearPregeneratedInstances();
		}
	}

	protected void RemoveInstancesToRemove()
	{
		if(m_instancesToRemove.Count > 0)
		{
			for(int cnt = 0 ; cnt < m_instancesToRemove.Count ; ++cnt )
			{
				T obj = m_instancesToRemove[cnt];
				m_instancesActive.Remove(obj);
				m_instancesInactive.Push(obj);
			}
			m_instancesToRemove.Clear();
		}
	}

	/// <summary>
	/// Wraps AddInstanceToPool in an Action that calls it on its first Step.
	/// </summary>
	public Action GenerateAddInstanceToPoolAction(T objectToAdd)
	{
		return new AddInstanceToPoolAction<T>(this, objectToAdd);
	}

	/// <summary>
	/// Returns the live list, not a copy.
	/// </summary>
	public List<T> GetActiveInstances()
	{return m_instancesActive;}

	public override int GetNumActiveInstances ()
	{
		return m_instancesActive.Count;
	}
} 
