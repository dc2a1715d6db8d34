/*
 * Loads assets from Resources. The LoadPrefab overloads prefix Prefabs/ and return a new instance
 * or a component on it, while LoadResource returns the asset itself without instantiating it.
 */
using UnityEngine;

public class ResourceManager : Singleton<ResourceManager>
{
    public ResourceManager()
    {
    }

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

    public GameObject LoadPrefab(string prefab)
    {
        GameObject  asset = Resources.Load("Prefabs/" + prefab) as GameObject;
        if (asset != null)
            return Instantiate(asset) as GameObject;

        return null;
    }

    /// <summary>
    /// Returns null when no prefab was found or the instance has no T component.
    /// </summary>
    public T LoadPrefab<T>(string prefab) where T : MonoBehaviour
    {
        GameObject  obj = LoadPrefab(prefab);
        if (obj != null)
            return obj.GetComponent<T>();

        return null;
    }

    public T LoadPrefab<T>() where T : MonoBehaviour
    {
        // The path is the type's short name, so LoadPrefab<UFO>() instantiates Prefabs/UFO.
        string typeName = typeof(T).Name;
        return LoadPrefab<T>(typeName);
    }

    public T LoadResource<T> (string res) where T : UnityEngine.Object
    {
        return Resources.Load<T>(res);
    }
}
