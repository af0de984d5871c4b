/*
 * Keeps reusable instances of prefabs loaded from Resources, keyed by name. RegisterObj must run
 * for a key before GetObj, which hands out a free instance (or a new one) and activates it.
 * MBehaviour.Release sends it back through Return, which deactivates it and lists it as free
 * again. all holds every instance of a key, free holds the unused ones, and keys maps an instance
 * back to its key.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
	static ObjectPool mInstance;

	Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	Dictionary<string, System.Func<GameObject, MBehaviour>> getters = new Dictionary<string, System.Func<GameObject, MBehaviour>>();
	Dictionary<string, List<MBehaviour>> all = new Dictionary<string, List<MBehaviour>>();
	Dictionary<string, List<MBehaviour>> free = new Dictionary<string, List<MBehaviour>>();
	Dictionary<MBehaviour, string> keys = new Dictionary<MBehaviour, string>();

	public static ObjectPool instance
	{
		get
		{
			// Builds a host GameObject on first use if none is in the scene.
			if (!mInstance)
				mInstance = new GameObject("ObjectPool").AddComponent<ObjectPool>();
			return mInstance;
		}
	}

	void Awake()
	{
		if (!mInstance)
			mInstance = this;
	}

	public void RegisterObj<T>(string key, string path, int count) where T : MBehaviour
	{
		GameObject prefab = Resources.Load<GameObject>(path + key);
		if (prefab == null)
		{
			Debug.Log("ObjectPool: no prefab " + path + key);
			return;
		}
		// Registering the same key again keeps the first prefab and only tops up the count.
		if (!all.ContainsKey(key))
		{
			prefabs[key] = prefab;
			getters[key] = delegate(GameObject go) {
				T comp = go.GetComponent<T>();
				if (comp == null)
					comp = go.AddComponent<T>();
				return comp;
			};
			all[key] = new List<MBehaviour>();
			free[key] = new List<MBehaviour>();
		}
		// all also counts instances in use, so this adds only the shortfall.
		while (all[key].Count < count)
			free[key].Add(Create(key));
	}

	MBehaviour Create(string key)
	{
		GameObject go = Object.Instantiate(prefabs[key]);
		go.SetActive(false);
		go.name = key;
		go.transform.parent = transform;
		MBehaviour obj = getters[key](go);
		all[key].Add(obj);
		keys[obj] = key;
		return obj;
	}

	public T GetObj<T>(string key) where T : MBehaviour
	{
		if (!all.ContainsKey(key))
			return null;
		List<MBehaviour> list = free[key];
		MBehaviour obj;
		if (list.Count > 0)
		{
			obj = list[0];
			list.RemoveAt(0);
		}
		else
		{
			// An empty free list grows the pool instead of failing.
			obj = Create(key);
		}
		obj.gameObject.SetActive(true);
		T result = obj as T;
		if (result == null)
			result = obj.GetComponent<T>();
		return result;
	}

	public object[] GetList(string key)
	{
		if (!all.ContainsKey(key))
			return new object[0];
		return all[key].ToArray();
	}

	internal void Return(MBehaviour obj)
	{
		string key;
		// Objects the pool did not create are only deactivated.
		if (!keys.TryGetValue(obj, out key))
		{
			obj.gameObject.SetActive(false);
			return;
		}
		obj.gameObject.SetActive(false);
		obj.transform.parent = transform;
		// The check keeps a double Return from listing one object twice.
		if (!free[key].Contains(obj))
			free[key].Add(obj);
	}
}
