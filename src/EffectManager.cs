/*
 * Spawns named effect prefabs as children of a given object and returns a chosen component from
 * each new instance. Prefabs are loaded from Resources under Prefabs/Effects and cached by path
 * after the first successful load, so later spawns of the same effect only instantiate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EffectManager : Singleton<EffectManager>
{
    Dictionary<string, GameObject> loadedPrefabs = new Dictionary<string, GameObject>();
    readonly object loadPrefabLock = new object();

    /// <summary>
    /// Throws ArgumentException when the prefab is missing or cannot be instantiated. The child's
    /// local transform is then zeroed so it sits exactly on the parent.
    /// </summary>
    public T PlayEffect<T> (GameObject parent, string effectName) where T : MonoBehaviour
    {
        string prefabName = "Prefabs/Effects/" + effectName;

        GameObject prefab = LoadPrefab(prefabName);
        if (prefab == null)
            throw new ArgumentException("effectName");

        GameObject effect = Instantiate(prefab) as GameObject;
        if (effect == null)
            throw new ArgumentException("effectName");

        effect.transform.parent = parent.transform;
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localEulerAngles = Vector3.zero;
        effect.transform.localScale = Vector3.one;

        return effect.GetComponent<T>();
    }

	void Start ()
    {
	
	}

	void Update ()
    {
	
	}

    /// <summary>
    /// The cache is checked both before and inside the lock, so two callers cannot load the same
    /// path twice. Failed loads are never cached, so a missing prefab is looked up again on every
    /// call.
    /// </summary>
    GameObject LoadPrefab(string prefabName)
    {
        GameObject prefab;
        if (loadedPrefabs.TryGetValue(prefabName, out prefab))
            return prefab;

        lock (loadPrefabLock)
        {
            if (loadedPrefabs.TryGetValue(prefabName, out prefab))
                return prefab;

            prefab = Resources.Load(prefabName) as GameObject;
            if (prefab != null)
                loadedPrefabs[prefabName] = prefab;
        }

        return prefab;
    }
}
