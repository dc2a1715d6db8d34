using UnityEngine;

/// <summary>
/// Shown before a round and hidden when it starts; it holds no logic.
/// </summary>
public class HintsPanel : MonoBehaviour
{
    public HintsPanel()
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
