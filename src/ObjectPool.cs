/*
 * A pool of reusable GameObjects keyed by the source object's name. Spawning reactivates a pooled
 * instance, or adds one, and moves it into place; returning deactivates it and parks it away from
 * the scene. Callers use the static wrappers, which depend on instance, and instance is only set
 * in Awake. Each pooled copy is renamed to the source name, so a pooled copy can itself be passed
 * back as a key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour 
{
	public static ObjectPool instance;
	
	private Dictionary<string, List<GameObject>> pooledObjects;
	/// <summary>
	/// Inactive pooled objects are moved to this position when they are returned.
	/// </summary>
	private Vector3 outVector = new Vector3(150.0f, 0, 0);

	public bool isReady;

	private void Awake()
	{
		instance = this;
		pooledObjects = new Dictionary<string, List<GameObject>>();
	}
	
	/// <summary>
	/// Adds count inactive copies to the list for this name, creating the list on first use. A
	/// count of zero or less adds nothing.
	/// </summary>
	private void AddObjectToPool(GameObject objectToAdd, int count)
	{
		if(count <= 0)
			return;
		
		if(!pooledObjects.ContainsKey(objectToAdd.name))
		{
			pooledObjects[objectToAdd.name] = new List<GameObject>();
			for(int i = 0; i < count; i++)
			{
				GameObject prefabInstance = GameObject.Instantiate(objectToAdd);
				prefabInstance.SetActive(false); 
				prefabInstance.name = objectToAdd.name;
				pooledObjects[objectToAdd.name].Add(prefabInstance);
			}
		}
		else
		{
			for(int i = 0; i < count; i++)
			{
				GameObject prefabInstance = GameObject.Instantiate(objectToAdd);
				prefabInstance.SetActive(false);
				prefabInstance.name = objectToAdd.name;
				pooledObjects[objectToAdd.name].Add(prefabInstance);
			}
		}
	}
	
	public static void SetObjectCapacity(GameObject obj, int newCapacity)
	{
		instance.SetObjectCapacity2(obj, newCapacity);
	}
	
	/// <summary>
	/// Grows the pool up to newCapacity but never shrinks it. With 3 pooled copies, a capacity of 5
	/// adds 2, and a capacity of 2 gives -1, which adds nothing.
	/// </summary>
	private void SetObjectCapacity2(GameObject obj, int newCapacity)
	{
		if(pooledObjects.ContainsKey(obj.name))
		{
			AddObjectToPool(obj, newCapacity - pooledObjects[obj.name].Count);
		}
		else
		{
			AddObjectToPool(obj, newCapacity);
		}
	}
	
	public static GameObject InstantiateObjectInPool(GameObject obj, Vector3 position, Quaternion rotation)
	{
		return instance.InstantiateObjectInPool2(obj, position, rotation);
	}
	
	/// <summary>
	/// The scan keeps the last inactive copy it finds. If none is free, or the name is new, the
	/// pool grows by one and the newly appended copy is used.
	/// </summary>
	private GameObject InstantiateObjectInPool2(GameObject objectToInstantiate, Vector3 position, Quaternion rotation)
	{
		GameObject result = null;
		
		if(pooledObjects.ContainsKey(objectToInstantiate.name))
		{
			for(int i = 0; i < pooledObjects[objectToInstantiate.name].Count; i++)
			{
				if(!pooledObjects[objectToInstantiate.name][i].activeInHierarchy)
				{
					result = pooledObjects[objectToInstantiate.name][i];
				}
			}
		}
		
		if(result == null)
		{
			AddObjectToPool(objectToInstantiate, 1);
			result = pooledObjects[objectToInstantiate.name][pooledObjects[objectToInstantiate.name].Count - 1];
		}
		// Position and rotation are set before SetActive(true), so OnEnable handlers such as the
		// SW weapons already see the new location.
		result.transform.position = position;
		result.transform.rotation = rotation;
		result.SetActive(true);
		
		return result;
	}
	
	public static void DestroyObjectInPool(GameObject obj)
	{
		instance.DestroyObjectInPool2(obj);
	}
	
	/// <summary>
	/// The object stays in its list. Deactivating it fires OnDisable, which lets components such as
	/// PoolableObject reset their state.
	/// </summary>
	private void DestroyObjectInPool2(GameObject obj)
	{
		obj.SetActive(false);
		obj.transform.position = outVector;
	}
}
