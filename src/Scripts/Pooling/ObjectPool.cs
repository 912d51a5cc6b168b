/*
 * Generic pool base for subclasses. InitPoolingSystem loads a prefab by name from Resources.
 * CreatePoolingObject instantiates it under the pool, adds a new T and leaves it inactive.
 * GetPoolingObject hands out the first inactive object and grows the list when all are in use.
 * Active state is the only in-use marker.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class ObjectPool<T> : MonoBehaviour where T : Component
{
	GameObject resource_ = null;
    List<T> poolingList_ = new List<T>();
    protected int maxSize_;

    protected ObjectPool()
    {
    }

	protected bool InitPoolingSystem(string _resourceName)
	{
		resource_ = Resources.Load(Defines.STATIC_DATA.RESOURCE_PATH + _resourceName) as GameObject;
		// The list is emptied before the load result is checked, so it is cleared even when
		// loading fails.
		poolingList_.RemoveRange(0, poolingList_.Count);
		if (resource_ == null)
			return false;

		return true;
	}

	protected T CreatePoolingObject()
	{
		GameObject obj = Instantiate<GameObject>(resource_);
		T comp = obj.AddComponent<T>();
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
		obj.gameObject.SetActive(false);

		poolingList_.Add(comp);
		return comp;
	}

	protected T GetPoolingObject()
	{
		// An empty pool returns null instead of growing, so a subclass needs at least one
		// CreatePoolingObject call first.
		if (poolingList_.Count == 0)
			return null;
		T visibleObject = poolingList_.Find(delegate(T t) { return !t.gameObject.activeSelf; });
		if (visibleObject == null)
		{
			visibleObject = CreatePoolingObject();
		}

		return visibleObject;
	}


	/// <summary>
	/// Passing true returns the objects in use; passing false returns the idle ones.
	/// </summary>
	protected List<T> FindVisibleObjectList(bool _active)
	{
		return poolingList_.FindAll(delegate(T t) { return t.gameObject.activeSelf == _active; });
	}

	protected T FindVisibleObject(bool _active)
	{
		return poolingList_.Find(delegate(T t) { return t.gameObject.activeSelf == _active; });
	}

}
