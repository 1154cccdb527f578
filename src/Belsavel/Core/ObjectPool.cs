using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.Core
{
	public class ObjectPool : Singleton<ObjectPool>
	{
		private const int DEFAULT_LIMIT = 10;

		private Dictionary<string, Stack<GameObject>> _pooledObjects = new Dictionary<string, Stack<GameObject>>();

		public bool AddObject(GameObject pooledObject, string prefabName, int limit = DEFAULT_LIMIT)
		{
			if (pooledObject == null || string.IsNullOrEmpty(prefabName))
			{
				return false;
			}

			Stack<GameObject> pool;
			if (!_pooledObjects.TryGetValue(prefabName, out pool))
			{
				pool = new Stack<GameObject>();
				_pooledObjects.Add(prefabName, pool);
			}
			if (pool.Count >= limit)
			{
				return false;
			}

			pooledObject.SetActive(false);
			pooledObject.transform.SetParent(transform, false);
			pool.Push(pooledObject);
			return true;
		}

		public GameObject InstantiateOnObject(GameObject onObject, string prefabName)
		{
			Stack<GameObject> pool;
			if (string.IsNullOrEmpty(prefabName) || !_pooledObjects.TryGetValue(prefabName, out pool))
			{
				return null;
			}

			while (pool.Count > 0)
			{
				GameObject pooledObject = pool.Pop();
				if (pooledObject == null)
				{
					continue;
				}
				pooledObject.transform.SetParent(onObject != null ? onObject.transform : null, false);
				pooledObject.SetActive(true);
				return pooledObject;
			}
			return null;
		}

		public void Trim(string prefabName, int count)
		{
			Stack<GameObject> pool;
			if (string.IsNullOrEmpty(prefabName) || !_pooledObjects.TryGetValue(prefabName, out pool))
			{
				return;
			}

			while (pool.Count > count)
			{
				GameObject pooledObject = pool.Pop();
				if (pooledObject != null)
				{
					Destroy(pooledObject);
				}
			}
		}
	}
}
