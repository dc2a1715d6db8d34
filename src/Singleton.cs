using UnityEngine;

/// <summary>
/// One shared instance of T: the component already in the loaded scene, else one made on a new
/// GameObject named after T and kept across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T    _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    GameObject  obj = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(obj);
                    _instance = obj.AddComponent<T>();
                }
            }

            return _instance;
        }
    }
}
