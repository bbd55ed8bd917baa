/*
 * Pre-instantiates sets of GameObjects and Transforms in the editor, then hands them out by enum
 * index at runtime. Ticking refreshArrays or clear in the Inspector runs RefreshArrays or Clear
 * from OnDrawGizmos. These rebuild or remove the instances, which sit under generated parent
 * objects. GetGameObject and GetTransform walk each array with a cursor and fall back to fresh
 * instantiation once the array is used up.
 */
using System;
using lemon;
using UnityEngine;

[ExecuteInEditMode]
public class CommonObjectsLibrary : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake; later instances leave it unchanged.
	/// </summary>
	public static CommonObjectsLibrary main;

	/// <summary>
	/// These values index objectsToGenerateInfo, so its entries must follow this order.
	/// </summary>
	public enum ObjectType
	{
		GameObjectEmpty, GameObjectWithRigidBody, GameObjectWithRigidBodyAndBoxCollider, Circle, Shape, 
	}

	[Serializable]
	public struct ObjectToGenerateInfo
	{
		public GameObject prefab;
		public bool deactivate;
		public int numObjectsNeeded;
		public GameObject[] objectsArray;
		public Transform objectsParent;
		/// <summary>
		/// Cursor into objectsArray: the index of the next object GetGameObject returns.
		/// </summary>
		[HideInInspector]
		public int m_gameObjectsIndex;
		/// <summary>
		/// Counts every request, including those served by new instantiation.
		/// </summary>
		public int m_instancesRequested;
	};
	public ObjectToGenerateInfo[] objectsToGenerateInfo;

	public enum TransformType
	{
		Empty = 0
	}

	[Serializable]
	public struct TransformGenerateInfo
	{
		public Transform prefab;
		public bool deactivate;
		public int numObjectsNeeded;
		public Transform[] objectsArray;
		public Transform objectsParent;
		[HideInInspector]
		public int m_gameObjectsIndex;
		public int m_instancesRequested;
	};
	public TransformGenerateInfo[] transformToGenerateInfo;
	public bool refreshArrays;
	public bool clear;

	void Awake()
	{
		if(main == null)
		{
			main = this;
		}
	}

	/// <summary>
	/// OnDrawGizmos runs in the Scene view, so these boolean fields work as Inspector buttons; each
	/// method resets its own flag.
	/// </summary>
	void OnDrawGizmos()
	{
		if(refreshArrays)
		{RefreshArrays();}
		if(clear)
		{Clear();}
	}

	/// <summary>
	/// DestroyImmediate is used because this runs outside play mode. A destroyed parent compares
	/// equal to null afterwards, so RefreshArrays builds a new one.
	/// </summary>
	private void Clear()
	{
		clear = false;


		for(int i = 0 ; i < objectsToGenerateInfo.Length ; ++i)
		{
			if(objectsToGenerateInfo[i].objectsParent != null)
			{
				for(int j=0;j < objectsToGenerateInfo[i].objectsParent.childCount;++j)
				{DestroyImmediate(objectsToGenerateInfo[i].objectsParent.GetChild(j).gameObject);}
				DestroyImmediate(objectsToGenerateInfo[i].objectsParent.gameObject);
				objectsToGenerateInfo[i].objectsArray = null;
			}
		}

		for(int i = 0 ; i < transformToGenerateInfo.Length ; ++i)
		{
			if(transformToGenerateInfo[i].objectsParent != null)
			{
				for(int j=0;j < transformToGenerateInfo[i].objectsParent.childCount;++j)
				{DestroyImmediate(transformToGenerateInfo[i].objectsParent.GetChild(j).gameObject);}
				DestroyImmediate(transformToGenerateInfo[i].objectsParent.gameObject);
				transformToGenerateInfo[i].objectsArray = null;
			}
		}
	}

	private void RefreshArrays()
	{
		refreshArrays = false;
		// Clearing first means each refresh replaces the existing instances rather than adding to
		// them.
		Clear();

		for(int i = 0 ; i < objectsToGenerateInfo.Length ; ++i)
		{
			// Entries without a prefab, or with a zero count, are skipped and their array is left
			// as it was.
			if(objectsToGenerateInfo[i].prefab != null && objectsToGenerateInfo[i].numObjectsNeeded != 0)
			{
				if(objectsToGenerateInfo[i].objectsParent == null)
				{
					objectsToGenerateInfo[i].objectsParent = new GameObject("Rigidbody Objects Parent").transform;
					objectsToGenerateInfo[i].objectsParent.SetParentAndReset(this.transform);
				}

				objectsToGenerateInfo[i].objectsArray = new GameObject[objectsToGenerateInfo[i].numObjectsNeeded];
				for(int j = 0 ; j < objectsToGenerateInfo[i].numObjectsNeeded ; ++j)
				{
					GameObject gameObject = Instantiate(objectsToGenerateInfo[i].prefab);
					gameObject.name = "rigid body game object " + j;
					gameObject.transform.SetParentAndReset(objectsToGenerateInfo[i].objectsParent);
					// When deactivate is set, instances are stored inactive.
					gameObject.SetActive(!objectsToGenerateInfo[i].deactivate);
					objectsToGenerateInfo[i].objectsArray[j] = gameObject;
				}
			}
		}

		for(int i = 0 ; i < transformToGenerateInfo.Length ; ++i)
		{
			if(transformToGenerateInfo[i].prefab != null && transformToGenerateInfo[i].numObjectsNeeded != 0)
			{
				if(transformToGenerateInfo[i].objectsParent == null)
				{
					transformToGenerateInfo[i].objectsParent = new GameObject("Rigidbody Objects Parent").transform;
					transformToGenerateInfo[i].objectsParent.SetParentAndReset(this.transform);
				}

				transformToGenerateInfo[i].objectsArray = new Transform[transformToGenerateInfo[i].numObjectsNeeded];
				for(int j = 0 ; j < transformToGenerateInfo[i].numObjectsNeeded ; ++j)
				{
					GameObject gameObject = Instantiate(transformToGenerateInfo[i].prefab.gameObject);
					gameObject.name = "rigid body game object " + j;
					gameObject.transform.SetParentAndReset(transformToGenerateInfo[i].objectsParent);
					gameObject.SetActive(!transformToGenerateInfo[i].deactivate);
					transformToGenerateInfo[i].objectsArray[j] = gameObject.transform;
				}
			}
		}
	}

	public GameObject GetGameObject(ObjectType type)
	{
		// typeInfo is a struct copy, so the counters are updated through the array element.
		// Example: with 3 stored objects, the first three calls return them and the fourth
		// instantiates a new, unparented one. objectsArray must already have been filled by
		// RefreshArrays.
		ObjectToGenerateInfo typeInfo = objectsToGenerateInfo[(int)type];
		objectsToGenerateInfo[(int)type].m_instancesRequested++;
		if(typeInfo.m_gameObjectsIndex < typeInfo.objectsArray.Length)
		{
			GameObject objectToReturn = typeInfo.objectsArray[typeInfo.m_gameObjectsIndex];
			objectsToGenerateInfo[(int)type].m_gameObjectsIndex++;
			return objectToReturn;
		}
		GameObject objectToInstantiate = Instantiate(typeInfo.prefab) as GameObject;
		objectToInstantiate.SetActive(!typeInfo.deactivate);
		return objectToInstantiate;
	}

	/// <summary>
	/// Same cursor scheme for Transforms; TransformType declares only Empty, which is index 0.
	/// </summary>
	public Transform GetTransform(TransformType type)
	{
		int index = (int)type;
		transformToGenerateInfo[index].m_instancesRequested++;
		if(transformToGenerateInfo[index].m_gameObjectsIndex < transformToGenerateInfo[index].objectsArray.Length)
		{
			Transform objectToReturn = transformToGenerateInfo[index].objectsArray[transformToGenerateInfo[index].m_gameObjectsIndex];
			transformToGenerateInfo[index].m_gameObjectsIndex++;
			return objectToReturn;
		}
		// Fallback instances are neither parented nor recorded in the array.
		GameObject objectToInstantiate = Instantiate(transformToGenerateInfo[index].prefab.gameObject) as GameObject;
		objectToInstantiate.SetActive(!transformToGenerateInfo[index].deactivate);
		return objectToInstantiate.transform;
	}
}
