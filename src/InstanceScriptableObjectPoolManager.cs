/// <summary>
/// INSTANCE POOL MANAGER
/// Precarga objetos evitando picos, y los agrega a un stack de inactivos. Si es que ya no hay instancias para usar en el stack de inactivos, se crean nuevas.
/// Al agregarlos al stack de inactivos los llamo
/// Al sacarlo del stack los llamo, y si es que no hay se agregan nuevos
/// El agregado diferido de objetos al stack se realiza durante el LateUpdate
/// </summary>
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using lemon;

/// <summary>
/// Same pooling as the component pool, but ScriptableObjects have no active state, so OnAddInstance
/// and OnGetInstance are the only hooks on return and hand-out.
/// </summary>
public class InstanceScriptableObjectPoolManager<T> : InstanceScriptableObjectPoolManagerBase where T : ScriptableObject 
{	
	public Stack<T> m_instancesInactive;
	
	protected List<T> m_instancesActive;
	protected List<T> m_instancesToRemove;
	
	/// <summary>
	/// One slot per closed generic type; Get returns the last pool of a given T that was
	/// constructed.
	/// </summary>
	static InstanceScriptableObjectPoolManager<T> ms_instance;
	
	public T m_prefab;
	public int allocationSteps = 8;
	public int preloadStepNumber = 4;
	public int optimalNumber = 128;

	public int numInstancesToPregenerate;
	public bool pregenerate;
	public bool clearPregeneratedInstances;
	public T[] pregeneratedInstaces;

	/// <summary>
	/// InitArrays uses the default optimalNumber here, because field initializers run before this
	/// body.
	/// </summary>
	protected InstanceScriptableObjectPoolManager()
	{
		InitArrays();

		ms_instance = this;
	}
	
	void Start()
	{
		Init();
	}
	
	public static InstanceScriptableObjectPoolManager<T> Get()
	{
		return ms_instance;
	}
	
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
		StartCoroutine(PreparePregeneratedInstances());
	}

	IEnumerator PreparePregeneratedInstances()
	{
		int pregeneratedInstancesLength = pregeneratedInstaces.Length;

		// Waits 3 s plus 0.2 s per instance (4 instances give 3.8 s), then re-pools one instance
		// per frame through OnAddInstance.
		yield return new WaitForSeconds(3 + pregeneratedInstancesLength * .2f);

		if (pregeneratedInstaces != null && pregeneratedInstancesLength > 0)
		{
			int numPregeneratedInstances = pregeneratedInstancesLength;
			for (int i = 0; i < numPregeneratedInstances; i++)
			{
				yield return null;
				T instance = pregeneratedInstaces[i];
				OnAddInstance(instance);
				
				m_instancesInactive.Push(instance);
			}
		}
	}

	protected virtual void InitObject( T newObject )
	{}
	
	protected virtual void OnAddInstance( T obj )
	{}
	
	protected virtual void OnGetInstance( T obj )
	{}
	
	private void CreateNewInstances()
	{
		CreateNewInstances(allocationSteps);
	}
	
	public override int CreateNewInstancesPreload()
	{
		int steps = preloadStepNumber;
		// Adds at most preloadStepNumber toward optimalNumber: 4 steps with 125 of 128 inactive
		// makes 3; a stack already above 128 makes 0.
		int numCreated = Mathf.Min(steps, optimalNumber - m_instancesInactive.Count );
		numCreated = Mathf.Max(numCreated, 0);
		
		CreateNewInstances( numCreated );
		
		return numCreated;
	}
	
	private void CreateNewInstances(int numInstances)
	{
		for(int cnt = 0 ; cnt < numInstances ; ++cnt )
		{
			// Unlike the component pool, there is no parenting step, since a ScriptableObject has
			// no transform.
			T newInstance = (T)Instantiate(m_prefab);
			InitObject(newInstance);
			AddInstanceToPoolNow(newInstance, false);
		}
	}
	
	public T GetInstance()
	{
		// Grows by allocationSteps when empty, then pops.
		if( m_instancesInactive.Count == 0)
			CreateNewInstances();
		
		T instance = m_instancesInactive.Pop();
		m_instancesActive.Add(instance);
		
		OnGetInstance(instance);
		
		return instance;
	}

	public override ScriptableObject GetInstanceScriptableObject()
	{
		return GetInstance() as ScriptableObject;
	}

	/// <summary>
	/// The as cast yields null for an object of another type, and that null is queued.
	/// </summary>
	public override void AddInstanceScriptableObjectToPool (ScriptableObject scriptableObject)
	{
		AddInstanceToPool (scriptableObject as T);
	}


	public override void AddInstanceScriptableObjectToPoolNow (ScriptableObject scriptableObject)
	{
		AddInstanceToPoolNow (scriptableObject as T);
	}

	/// <summary>
	/// Deferred: OnAddInstance runs now, but the object reaches the stack only in LateUpdate, so
	/// GetInstance cannot return it before then.
	/// </summary>
	public void AddInstanceToPool( T obj )
	{
		OnAddInstance(obj);
		m_instancesToRemove.Add( obj );
	}
	
	private void AddInstanceToPoolNow( T obj )
	{
		AddInstanceToPoolNow(obj, true);
	}
	
	/// <summary>
	/// removeFromActiveList is false only for freshly created instances, which were never active.
	/// </summary>
	private void AddInstanceToPoolNow( T obj, bool removeFromActiveList)
	{
		OnAddInstance(obj);
		m_instancesInactive.Push(obj);
		if( removeFromActiveList )
			m_instancesActive.Remove(obj);
		
	}

	public void LateUpdate(  )
	{
		RemoveInstancesToRemove();
	}

	/// <summary>
	/// Editor baking from OnDrawGizmos: clears, creates numInstancesToPregenerate objects and
	/// copies the stack, top first, into pregeneratedInstaces.
	/// </summary>
	void PregenerateInstances()
	{
		pregenerate = false;

		ClearPregeneratedInstances();
		CreateNewInstances(numInstancesToPregenerate);

		pregeneratedInstaces = m_instancesInactive.ToArray();
	}

	void ClearPregeneratedInstances()
	{
		clearPregeneratedInstances = false;

		if (m_instancesInactive != null)
		{
			foreach (T instance in m_instancesInactive)
			{
				// Destroys the ScriptableObject itself, since it has no GameObject.
				DestroyImmediate(instance);
			}
		}

		InitArrays();
		m_instancesInactive.Clear();
		m_instancesActive.Clear();
		m_instancesToRemove.Clear();

		pregeneratedInstaces = m_instancesInactive.ToArray();
	}

	/// <summary>
	/// These flags behave as Inspector buttons, each reset by the method it runs.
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

	/// <summary>
	/// Runs each LateUpdate; List.Remove is a linear search, so the cost grows with the active
	/// count.
	/// </summary>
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

	public Action GenerateAddInstanceToPoolAction(T objectToAdd)
	{
		// Returns an Action whose Step calls AddInstanceToPool once.
		return new AddInstanceToScritpableObjectPoolAction<T>(this, objectToAdd);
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
