using UnityEngine;

/// <summary>
/// Holds two ship references and has no behaviour.
/// </summary>
public class PlayerController : MonoBehaviour
{

    public GameObject ufoLeft;
    public GameObject ofuRight;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
