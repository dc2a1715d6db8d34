using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Base type for input sources; GameManager turns them on and off by activating their GameObjects.
/// </summary>
public class InputController : MonoBehaviour
{
    public InputController()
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
}
